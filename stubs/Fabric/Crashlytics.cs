// Stand-in for Fabric Crashlytics (Fabric.Crashlytics.Crashlytics): keeps the log lines that a crash
// report would carry; nothing is sent.
using System.Collections.Generic;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static readonly List<string> Logs = new List<string>();

        public static void Log(string message)
        {
            Logs.Add(message);
        }

        public static void SetUserName(string name)
        {
        }
    }
}
