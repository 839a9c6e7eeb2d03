// Stand-in for Fabric Crashlytics (Fabric.Crashlytics.Crashlytics): keeps the log lines and the user
// name that a crash report would carry; nothing is sent.
using System.Collections.Generic;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static readonly List<string> Logs = new List<string>();

        public static string UserName { get; private set; }

        public static void Log(string message)
        {
            Logs.Add(message);
        }

        public static void SetUserName(string name)
        {
            UserName = name;
        }
    }
}
