/*
 * Reads and writes serialized objects for offline use, and reads the Android device ID. Saves go
 * to the persistent data folder. Reads try that folder first and then fall back to a copy shipped
 * in streaming assets, so a saved file takes precedence over the bundled one.
 */
using System.IO;
using Midelio;
using UnityEngine;

public class PFHelpers : MonoBehaviour
{
    public static bool AreWeOnline = true;

    /// <summary>
    /// Returns null when neither location has the file.
    /// </summary>
    public static T GetFile<T>(string pathName) where T : MidelioSerializableObject
    {
        var path = string.Format("{0}/{1}", Application.persistentDataPath, pathName);

        if (File.Exists(path))
        {
            return Serializer.LoadSerializableObjectFromFile<T>(path);
        }

        path = GetPath("/" + pathName);
        if (File.Exists(path))
        {
            return Serializer.LoadSerializableObjectFromFile<T>(path);
        }

        return null;
    }

    public static void SaveForOffline<T>(string pathName, T objToSave) where T : MidelioSerializableObject
    {
        var path = string.Format("{0}/{1}", Application.persistentDataPath, pathName);
        Serializer.SaveSerializableObjectToFile(objToSave, path);
    }

    /// <summary>
    /// On Android the streaming assets path is inside the package, so the file is fetched through
    /// WWW, blocking until done, and copied to the persistent folder. The copy's path is returned
    /// even when the fetch failed, and the caller's File.Exists check then rejects it.
    /// </summary>
    private static string GetPath(string relativePath)
    {
        var path = string.Empty;
        if (Application.platform == RuntimePlatform.Android)
        {
            var filePath = string.Empty;
            var bundlePath = Application.streamingAssetsPath + relativePath;
            var ww = new WWW(bundlePath);

            while (!ww.isDone);

            filePath = Application.persistentDataPath + relativePath;
            if (string.IsNullOrEmpty(ww.error)) File.WriteAllBytes(filePath, ww.bytes);
            path = filePath;
        }
        else
        {
            path = Application.streamingAssetsPath + relativePath;
        }

        return path;
    }

    /// <summary>
    /// Returns the Settings.Secure android_id value through JNI calls, so it needs an Android
    /// player.
    /// </summary>
    public static string GetDeviceId()
    {
        var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        var resolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
        var secure = new AndroidJavaClass("android.provider.Settings$Secure");

        return secure.CallStatic<string>("getString", resolver, "android_id");
    }


}
