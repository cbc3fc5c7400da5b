// Stand-in for UnityEngine's yield instructions: YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame,
// WaitForFixedUpdate and AsyncOperation.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    // Waits that long in scaled game time (Time.time).
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    // A running coroutine; yielding it waits until it has finished.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal Coroutines.Wait wait;
        internal object waitOn;
        internal double resumeTime;
        internal int yieldFrame;
        internal Coroutine() { }
    }

    // A background operation (scene loading, unloading); done when the engine finishes it.
    public class AsyncOperation : YieldInstruction
    {
        internal Action work;
        public bool isDone { get; internal set; }

        // Completes now, running the work (if any).
        internal void Complete()
        {
            if (isDone) return;
            Action w = work;
            work = null;
            if (w != null) w();
            isDone = true;
        }
    }
}
