// Stand-in for UnityEngine.ParticleSystem: play state over game time (no particles are drawn). A non-looping system
// plays for duration + startLifetime; playOnAwake starts it when its object first becomes active.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float startLifetime { get; set; } = 5f;
        public float emissionRate { get; set; } = 10f;

        enum State { Stopped, Playing, Paused }
        [NonSerialized] State state;
        [NonSerialized] double startedAt;     // game time at which 'time' was 0
        [NonSerialized] double pausedTime;
        [NonSerialized] double emittedUntil;  // game time when the last Emit()ted particles die

        double Now { get { return Time.timeExact; } }

        // Seconds into the current play-through.
        public float time { get { return (float)(state == State.Paused ? pausedTime : state == State.Playing ? Now - startedAt : 0); } }

        public bool isPlaying
        {
            get
            {
                if (state == State.Playing && !loop && Now - startedAt >= duration + startLifetime) state = State.Stopped;
                return state == State.Playing;
            }
        }
        public bool isPaused { get { return state == State.Paused; } }
        public bool isStopped { get { return !isPlaying && !isPaused && Now >= emittedUntil; } }

        internal override void EngineAwake() { if (playOnAwake) Play(false); }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            if (state == State.Paused) startedAt = Now - pausedTime;
            else if (!isPlaying) startedAt = Now;
            state = State.Playing;
            if (withChildren) ForChildren(p => p.Play(false));
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            state = State.Stopped;
            if (withChildren) ForChildren(p => p.Stop(false));
        }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren)
        {
            emittedUntil = 0;
            if (withChildren) ForChildren(p => p.Clear(false));
        }
        // Emits particles at once; they live startLifetime seconds (the system is not stopped until they die).
        public void Emit(int count)
        {
            if (count > 0) emittedUntil = Now + startLifetime;
        }
        // Fast-forwards by t seconds and leaves the system paused there.
        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            double at = restart || state == State.Stopped ? 0 : time;
            pausedTime = at + t;
            state = State.Paused;
            if (withChildren) ForChildren(p => p.Simulate(t, false, restart));
        }

        void ForChildren(Action<ParticleSystem> act)
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
                if (p != this) act(p);
        }
    }
}
