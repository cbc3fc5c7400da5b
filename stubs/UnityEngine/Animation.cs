// Stand-in for UnityEngine.Animation and UnityEngine.AnimationState (legacy animation): per-clip states by name
// (created on first use, as no clip assets exist here) and which clip plays on which layer.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationState
    {
        public string name { get; internal set; }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public bool enabled { get; set; }
    }

    public class Animation : Behaviour
    {
        [System.NonSerialized] readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState { name = name, wrapMode = wrapMode };
                return s;
            }
        }

        public bool isPlaying { get { foreach (AnimationState s in states.Values) if (s.enabled) return true; return false; } }
        public bool IsPlaying(string name) { AnimationState s; return states.TryGetValue(name, out s) && s.enabled; }

        public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
        public bool Play(string name, PlayMode mode)
        {
            AnimationState target = this[name];
            foreach (AnimationState s in states.Values)
                if (s != target && (mode == PlayMode.StopAll || s.layer == target.layer)) { s.enabled = false; s.weight = 0f; }
            target.enabled = true;
            target.weight = 1f;
            return true;
        }
        public void CrossFade(string name) { Play(name, PlayMode.StopSameLayer); }
        public void Blend(string name, float targetWeight = 1f)
        {
            AnimationState s = this[name];
            s.enabled = targetWeight > 0f;
            s.weight = targetWeight;
        }
        public void Stop() { foreach (AnimationState s in states.Values) { s.enabled = false; s.weight = 0f; } }
        public void Stop(string name) { AnimationState s; if (states.TryGetValue(name, out s)) { s.enabled = false; s.weight = 0f; } }
    }
}
