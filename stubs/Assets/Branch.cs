// Stand-in for the Branch deep-link SDK for Unity (Branch, BranchUniversalObject,
// BranchLinkProperties): no deep link is ever created or opened, so a
// session starts as for an app opened without a link.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public delegate void BranchCallbackWithBranchUniversalObject(BranchUniversalObject universalObject, BranchLinkProperties linkProperties, string error);

public class Branch : MonoBehaviour
{
    /// <summary>Answers on the next frame with an empty object and link (no link opened the app).</summary>
    public static void initSession(BranchCallbackWithBranchUniversalObject callback)
    {
        EngineLoop.Post(() => callback(new BranchUniversalObject(), new BranchLinkProperties(), null));
    }
}

public class BranchUniversalObject
{
    public string canonicalIdentifier = "";
    public string title = "";
    public string contentDescription = "";

    public string ToJsonString()
    {
        return JsonConvert.SerializeObject(this);
    }
}

public class BranchLinkProperties
{
    public string feature = "";
    public string channel = "";
    public Dictionary<string, string> controlParams = new Dictionary<string, string>();

    public string ToJsonString()
    {
        return JsonConvert.SerializeObject(this);
    }
}
