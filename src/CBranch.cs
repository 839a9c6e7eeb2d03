/*
 * Starts a Branch session when the component starts. The callback writes either the error or, when
 * the link has control parameters, the link object and link properties as JSON to the console.
 */
using UnityEngine;
using System;

public class CBranch : MonoBehaviour
{
    void Start()
    {
        Branch.initSession(CallbackWithBranchUniversalObject);
    }

    void CallbackWithBranchUniversalObject(BranchUniversalObject buo, BranchLinkProperties linkProps, string error)
    {
        if (error != null)
        {
            // Handle error
            System.Console.WriteLine("Error : " + error);
        }
        else if (linkProps.controlParams.Count > 0)
        {
            System.Console.WriteLine("Deeplink params : " + buo.ToJsonString() + linkProps.ToJsonString());
        }
    }

}
