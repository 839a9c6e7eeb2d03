// Stand-in for the game's Unity Cloud Build manifest reader (UnityCloudBuildManifest): builds made
// here are not Cloud Builds, so the info text is the application's own version.
using UnityEngine;

public static class UnityCloudBuildManifest
{
    public static string GetInfoText()
    {
        return "v" + Application.version;
    }
}
