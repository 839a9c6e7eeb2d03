/// <summary>
/// Holds shared static settings: two display flags and one string key.
/// </summary>
public static class Config
{
    #region> General
    public static bool SimulateIphoneX;
    public static bool WideAspectRatio;
    #endregion



    #region> PlayFab
    public static string PFAuthKey;
    #endregion



}
