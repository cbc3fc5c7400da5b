// Stand-in for UnityEngine.MonoBehaviour: the base of the game's scripts, with coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;
        [NonSerialized] bool bound;
        [NonSerialized] Action updateFn, fixedUpdateFn, lateUpdateFn;

        internal override void EngineAwake() { Messages.Call(this, "Awake"); }
        internal override void EngineEnable(bool on) { Messages.Call(this, on ? "OnEnable" : "OnDisable"); }

        internal void CallStart() { started = true; Messages.Call(this, "Start"); }
        internal void CallUpdate() { Bind(); if (updateFn != null) Messages.Guard(updateFn); }
        internal void CallFixedUpdate() { Bind(); if (fixedUpdateFn != null) Messages.Guard(fixedUpdateFn); }
        internal void CallLateUpdate() { Bind(); if (lateUpdateFn != null) Messages.Guard(lateUpdateFn); }
        void Bind()
        {
            if (bound) return;
            bound = true;
            updateFn = Messages.Bind(this, "Update");
            fixedUpdateFn = Messages.Bind(this, "FixedUpdate");
            lateUpdateFn = Messages.Bind(this, "LateUpdate");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException("routine");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }
    }
}
