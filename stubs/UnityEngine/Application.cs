// Stand-in for UnityEngine.Application, Debug and AndroidJavaClass (host settings, log lines, recorded native calls).
using System;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get { return Host.DataPath; }
        }

        public static SystemLanguage systemLanguage
        {
            // Always English in this stub, whatever the device language.
            get { return SystemLanguage.English; }
        }

        public static string version
        {
            // Fixed in this stub; Unity takes the version from the player settings.
            get { return "1.0"; }
        }

        public static void Quit()
        {
            Host.QuitRequested = true;
        }

        // Printed, nothing is opened.
        public static void OpenURL(string url)
        {
            Host.Log("OpenURL " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Host.Log(message?.ToString());
        }

        public static void LogError(object message)
        {
            Host.Log("Error: " + message);
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        // Recorded in Host.Notifications as "method(args)" and logged.
        public void CallStatic(string methodName, params object[] args)
        {
            string call = methodName + "(" + string.Join(", ", args) + ")";
            Host.Notifications.Add(call);
            Host.Log("Android " + call);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }
}
