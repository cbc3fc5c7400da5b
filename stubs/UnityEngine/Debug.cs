// Stand-in for UnityEngine.Debug: log lines go to the console and to Debug.Messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        // Every line logged since the last PlayerLoop.Reset, as printed (e.g. "[Warning] text").
        public static readonly List<string> Messages = new List<string>();

        static void Write(string prefix, object message)
        {
            string line = prefix + (message == null ? "Null" : message.ToString());
            lock (Messages) Messages.Add(line);
            Console.Out.WriteLine(line);
        }

        public static void Log(object message) { Write("[Log] ", message); }
        public static void LogWarning(object message) { Write("[Warning] ", message); }
        public static void LogError(object message) { Write("[Error] ", message); }
        public static void LogException(Exception exception) { Write("[Exception] ", exception); }
    }
}
