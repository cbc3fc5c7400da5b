// Stand-in for UnityEngine.Input: touches, keys and the mouse as the player or a test queues them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly Queue<Touch[]> queuedFrames = new Queue<Touch[]>();
        static Touch[] heldTouches = new Touch[0];
        static Touch[] frameTouches = new Touch[0];
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pendingDown = new HashSet<KeyCode>(), pendingUp = new HashSet<KeyCode>();
        static Vector3 mouse;

        // ---- test and player side ----
        // The touches of one coming frame; each call queues one frame, used in turn before the held touches.
        public static void QueueTouch(params Touch[] touchesOfOneFrame) { queuedFrames.Enqueue((Touch[])touchesOfOneFrame.Clone()); }
        // Touches seen every frame (when no queued frame is waiting) until changed.
        public static void SetTouches(params Touch[] touches) { heldTouches = (Touch[])touches.Clone(); frameTouches = heldTouches; }
        public static void ClearTouches() { heldTouches = new Touch[0]; frameTouches = heldTouches; queuedFrames.Clear(); }
        // GetKeyDown is true during the next frame; GetKey until ReleaseKey, then GetKeyUp for a frame.
        public static void PressKey(KeyCode key) { pendingDown.Add(key); }
        public static void ReleaseKey(KeyCode key) { pendingUp.Add(key); }
        public static void SetMousePosition(Vector3 position) { mouse = position; }

        // ---- game side ----
        public static int touchCount { get { return frameTouches.Length; } }
        public static Touch GetTouch(int index) { return frameTouches[index]; }

        public static bool GetKey(KeyCode key) { return held.Contains(key) || down.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }

        public static Vector3 mousePosition { get { return mouse; } }

        static KeyCode KeyFromName(string name)
        {
            KeyCode key;
            string n = name.Trim();
            if (n.Length == 1 && char.IsDigit(n[0])) return KeyCode.Alpha0 + (n[0] - '0');
            if (Enum.TryParse(n.Replace(" ", ""), true, out key)) return key;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        // ---- frame loop ----
        internal static void BeginFrame()
        {
            frameTouches = queuedFrames.Count > 0 ? queuedFrames.Dequeue() : heldTouches;
            foreach (KeyCode k in pendingDown) { down.Add(k); held.Add(k); }
            foreach (KeyCode k in pendingUp) { up.Add(k); held.Remove(k); }
            pendingDown.Clear();
            pendingUp.Clear();
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }

        internal static void Reset()
        {
            ClearTouches();
            held.Clear(); down.Clear(); up.Clear(); pendingDown.Clear(); pendingUp.Clear();
            mouse = Vector3.zero;
        }
    }
}
