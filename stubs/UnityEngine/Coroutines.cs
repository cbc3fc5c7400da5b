// Stand-in for Unity's coroutine scheduler: steps each coroutine when what it yielded is satisfied.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Coroutines
    {
        internal enum Wait { NextFrame, Seconds, FixedUpdate, EndOfFrame, Coroutine, Async, Www }
        internal enum Phase { FixedUpdate, Update, EndOfFrame }

        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static void Clear() { running.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            running.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running.ToArray())
                if (c.owner == (object)owner) Finish(c, false);
        }

        // Runs the coroutine up to its next yield.
        static void Advance(Coroutine c)
        {
            if (c.done) return;
            bool more = false;
            bool ok = Messages.Guard(() => more = c.routine.MoveNext());
            if (!ok || !more) { Finish(c, true); return; }
            SetWait(c, c.routine.Current);
        }

        static void SetWait(Coroutine c, object y)
        {
            c.waitOn = y;
            c.yieldFrame = Time.frameCount;
            if (y is WaitForSeconds) { c.wait = Wait.Seconds; c.resumeTime = Time.timeExact + ((WaitForSeconds)y).seconds; }
            else if (y is WaitForFixedUpdate) c.wait = Wait.FixedUpdate;
            else if (y is WaitForEndOfFrame) c.wait = Wait.EndOfFrame;
            else if (y is Coroutine) c.wait = Wait.Coroutine;
            else if (y is IEnumerator) { c.wait = Wait.Coroutine; c.waitOn = Start(c.owner, (IEnumerator)y); }
            else if (y is AsyncOperation) c.wait = Wait.Async;
            else if (y is WWW) c.wait = Wait.Www;
            else c.wait = Wait.NextFrame;
        }

        static bool Ready(Coroutine c, Phase phase)
        {
            switch (c.wait)
            {
                case Wait.FixedUpdate: return phase == Phase.FixedUpdate;
                case Wait.EndOfFrame: return phase == Phase.EndOfFrame;
                case Wait.NextFrame: return phase == Phase.Update && Time.frameCount > c.yieldFrame;
                case Wait.Seconds: return phase == Phase.Update && Time.frameCount > c.yieldFrame && Time.timeExact >= c.resumeTime - 1e-9;
                case Wait.Coroutine: return phase == Phase.Update && (c.waitOn == null || ((Coroutine)c.waitOn).done);
                case Wait.Async: return phase == Phase.Update && ((AsyncOperation)c.waitOn).isDone;
                case Wait.Www: return phase == Phase.Update && ((WWW)c.waitOn).isDone;
            }
            return false;
        }

        static void Finish(Coroutine c, bool resumeWaiters)
        {
            if (c.done) return;
            c.done = true;
            running.Remove(c);
            if (!resumeWaiters) return;
            // A coroutine waiting on this one carries on straight away, as in Unity.
            foreach (Coroutine w in running.ToArray())
                if (!w.done && w.wait == Wait.Coroutine && w.waitOn == c && Alive(w)) Advance(w);
        }

        static bool Alive(Coroutine c) { return c.owner && c.owner.gameObject.activeInHierarchy; }

        // Steps every coroutine whose wait ends in this phase; coroutines started during the pass wait for the next.
        internal static void Run(Phase phase)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done) continue;
                if (!Alive(c)) { Finish(c, false); continue; }
                if (Ready(c, phase)) Advance(c);
            }
        }
    }
}
