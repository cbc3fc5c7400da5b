// Stand-in for the Unity Animation that SmoothMoves' BoneAnimation exposes as `animation`: the clip states by name.
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves
{
    public class BoneAnimationStateSet : IEnumerable<BoneAnimationState>
    {
        internal readonly Dictionary<string, BoneAnimationState> states = new Dictionary<string, BoneAnimationState>();

        /// <summary>The state of a clip; an unknown name logs a warning and gives a state that belongs to no clip.</summary>
        public BoneAnimationState this[string name]
        {
            get
            {
                BoneAnimationState s;
                if (name != null && states.TryGetValue(name, out s))
                {
                    return s;
                }
                Debug.LogWarning("BoneAnimation has no clip '" + name + "'");
                return new BoneAnimationState(name, 0f, WrapMode.Once);
            }
        }

        public bool Contains(string name)
        {
            return name != null && states.ContainsKey(name);
        }

        public IEnumerator<BoneAnimationState> GetEnumerator() { return states.Values.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
