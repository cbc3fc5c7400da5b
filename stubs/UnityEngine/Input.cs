// Stand-in for UnityEngine.Input: touches and keys as the player or a test queues them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly Queue<Touch[]> queuedFrames = new Queue<Touch[]>();
        static Touch[] frameTouches = new Touch[0];
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), pendingDown = new HashSet<KeyCode>();

        // ---- test and player side ----
        // The touches of one coming frame; each call queues one frame, used in turn (no touches when none is queued).
        public static void QueueTouch(params Touch[] touchesOfOneFrame) { queuedFrames.Enqueue((Touch[])touchesOfOneFrame.Clone()); }
        // GetKeyDown is true during the next frame.
        public static void PressKey(KeyCode key) { pendingDown.Add(key); }

        // ---- game side ----
        public static int touchCount { get { return frameTouches.Length; } }
        public static Touch GetTouch(int index) { return frameTouches[index]; }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }

        static KeyCode KeyFromName(string name)
        {
            KeyCode key;
            if (Enum.TryParse(name.Trim().Replace(" ", ""), true, out key)) return key;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        // ---- frame loop ----
        internal static void BeginFrame()
        {
            frameTouches = queuedFrames.Count > 0 ? queuedFrames.Dequeue() : new Touch[0];
            down.UnionWith(pendingDown);
            pendingDown.Clear();
        }

        internal static void EndFrame()
        {
            down.Clear();
        }

        internal static void Reset()
        {
            frameTouches = new Touch[0];
            queuedFrames.Clear();
            down.Clear(); pendingDown.Clear();
        }
    }
}
