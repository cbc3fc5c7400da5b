// Stand-in for the clip state behind SmoothMoves' BoneAnimation (Unity's AnimationState): length, wrap mode, layer, speed, time and user triggers.
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves
{
    public class BoneAnimationState
    {
        public readonly string name;
        public float length;
        public WrapMode wrapMode;
        public int layer;
        public float speed = 1f;
        /// <summary>Seconds into the clip.</summary>
        public float time;
        /// <summary>True while the clip plays.</summary>
        public bool enabled;
        /// <summary>User triggers: time in seconds and tag.</summary>
        public readonly List<KeyValuePair<float, string>> userTriggers = new List<KeyValuePair<float, string>>();

        public BoneAnimationState(string name, float length, WrapMode wrapMode)
        {
            this.name = name;
            this.length = length;
            this.wrapMode = wrapMode;
        }

        public bool Loops { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; } }
    }
}
