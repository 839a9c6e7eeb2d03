/*
 * Forwards a message to the Crashlytics log through a single static method.
 */
using Fabric.Crashlytics;
using UnityEngine;

public class CrashlyticsLogger
{
    public static void Log(string message)
    {
        Crashlytics.Log(message);
    }
}
