// Stand-in for SmoothMoves' BoneAnimation: no drawing; plays registered clips in game time, calls user-trigger delegates, records texture swaps.
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves
{
    [RequireComponent(typeof(MeshRenderer))]
    public class BoneAnimation : MonoBehaviour
    {
        public BoneAnimationData animationData = new BoneAnimationData();
        /// <summary>The clip Play() plays; the first clip added unless set.</summary>
        public string defaultClipName;
        /// <summary>Bone texture swaps in force, in the order made (RestoreBoneTexture removes a bone's).</summary>
        public readonly List<BoneTextureSwap> TextureSwaps = new List<BoneTextureSwap>();

        protected readonly BoneAnimationStateSet clips = new BoneAnimationStateSet();
        protected readonly List<UserTriggerDelegate> userTriggerDelegates = new List<UserTriggerDelegate>();

        /// <summary>The clip states by name, like Unity's Animation: animation["Attack"].wrapMode.</summary>
        public BoneAnimationStateSet animation { get { return clips; } }

        /// <summary>Registers a clip of the given length (seconds) with its user triggers (time in seconds, tag).</summary>
        public BoneAnimationState AddClip(string clipName, float length, WrapMode wrapMode, params (float time, string tag)[] userTriggers)
        {
            BoneAnimationState s = new BoneAnimationState(clipName, length, wrapMode);
            foreach ((float time, string tag) t in userTriggers)
            {
                s.userTriggers.Add(new KeyValuePair<float, string>(t.time, t.tag));
            }
            clips.states[clipName] = s;
            if (string.IsNullOrEmpty(defaultClipName))
            {
                defaultClipName = clipName;
            }
            return s;
        }

        // A copy (Instantiate) has the clips of its prefab, stopped.
        internal override void EngineCloned(Component source)
        {
            foreach (BoneAnimationState s in ((BoneAnimation)source).clips)
            {
                BoneAnimationState copy = AddClip(s.name, s.length, s.wrapMode);
                copy.layer = s.layer;
                copy.speed = s.speed;
                copy.userTriggers.AddRange(s.userTriggers);
            }
        }

        public void RegisterUserTriggerDelegate(UserTriggerDelegate d)
        {
            userTriggerDelegates.Add(d);
        }

        public void UnregisterUserTriggerDelegate(UserTriggerDelegate d)
        {
            userTriggerDelegates.Remove(d);
        }

        public bool IsPlaying(string clipName)
        {
            return clips.Contains(clipName) && clips[clipName].enabled;
        }

        /// <summary>Plays the default clip.</summary>
        public bool Play()
        {
            return Play(defaultClipName, PlayMode.StopSameLayer);
        }

        public bool Play(string clipName)
        {
            return Play(clipName, PlayMode.StopSameLayer);
        }

        /// <summary>Starts the clip (from its start unless it is already playing) and stops the others of its layer, or all.</summary>
        public bool Play(string clipName, PlayMode mode)
        {
            BoneAnimationState s = Find(clipName);
            if (s == null)
            {
                return false;
            }
            foreach (BoneAnimationState other in clips)
            {
                if (other != s && (mode == PlayMode.StopAll || other.layer == s.layer))
                {
                    StopState(other);
                }
            }
            StartState(s);
            return true;
        }

        /// <summary>Fades to the clip: with nothing drawn, the same as Play (the fade length has no effect).</summary>
        public void CrossFade(string clipName, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
        {
            Play(clipName, mode);
        }

        /// <summary>Plays the clip over the others, which keep playing (with nothing drawn, the weight has no effect).</summary>
        public void Blend(string clipName, float targetWeight = 1f, float fadeLength = 0.3f)
        {
            BoneAnimationState s = Find(clipName);
            if (s != null)
            {
                StartState(s);
            }
        }

        /// <summary>Stops and rewinds every clip.</summary>
        public void Stop()
        {
            foreach (BoneAnimationState s in clips) { StopState(s); }
        }

        /// <summary>Rebuilds the bone mesh at once in SmoothMoves; there is no mesh here, and the swaps are already in TextureSwaps.</summary>
        public void FrameUpdate()
        {
        }

        /// <summary>The transform of the named bone (a descendant GameObject of that name), null if none.</summary>
        public Transform GetBoneTransform(string boneName)
        {
            return FindDescendant(transform, boneName);
        }

        /// <summary>The bone shows newTexture of newAtlas in place of originalTexture of originalAtlas.</summary>
        public void SwapBoneTexture(string boneName, string originalAtlasName, string originalTextureName, string newAtlasName, string newTextureName)
        {
            TextureSwaps.RemoveAll(w => w.boneName == boneName && w.originalAtlasName == originalAtlasName && w.originalTextureName == originalTextureName);
            TextureSwaps.Add(new BoneTextureSwap
            {
                boneName = boneName, originalAtlasName = originalAtlasName, originalTextureName = originalTextureName,
                newAtlasName = newAtlasName
            });
        }

        /// <summary>The bone shows its own textures again.</summary>
        public void RestoreBoneTexture(string boneName)
        {
            TextureSwaps.RemoveAll(w => w.boneName == boneName);
        }

        protected BoneAnimationState Find(string clipName)
        {
            if (clips.Contains(clipName))
            {
                return clips[clipName];
            }
            Debug.LogWarning(name + ": BoneAnimation has no clip '" + clipName + "' to play");
            return null;
        }

        protected static void StartState(BoneAnimationState s)
        {
            if (!s.enabled)
            {
                s.time = 0f;
                s.enabled = true;
            }
        }

        protected static void StopState(BoneAnimationState s)
        {
            s.enabled = false;
            s.time = 0f;
        }

        protected static Transform FindDescendant(Transform parent, string childName)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform c = parent.GetChild(i);
                if (c.name == childName)
                {
                    return c;
                }
                Transform found = FindDescendant(c, childName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>Advances the playing clips by the game time and calls the delegates for each trigger passed.</summary>
        protected void Update()
        {
            List<BoneAnimationState> playing = new List<BoneAnimationState>();
            foreach (BoneAnimationState s in clips) { if (s.enabled) { playing.Add(s); } }
            foreach (BoneAnimationState s in playing)
            {
                if (!s.enabled)
                {
                    continue; // stopped by a trigger handler
                }
                float start = s.time;
                float end = s.time + Time.deltaTime * s.speed;
                if (s.Loops && s.length > 0f)
                {
                    while (end >= s.length && s.enabled)
                    {
                        FireTriggers(s, start, s.length, false);
                        start = 0f;
                        end -= s.length;
                    }
                    FireTriggers(s, start, end, false);
                    if (s.enabled) { s.time = end; }
                }
                else if (end >= s.length)
                {
                    FireTriggers(s, start, s.length, true);
                    if (s.wrapMode == WrapMode.ClampForever)
                    {
                        s.time = s.length;
                    }
                    else
                    {
                        StopState(s);
                    }
                }
                else
                {
                    FireTriggers(s, start, end, false);
                    if (s.enabled) { s.time = end; }
                }
            }
        }

        /// <summary>Calls the delegates for the clip's triggers in [from, to) (or [from, to] at the clip's end).</summary>
        protected void FireTriggers(BoneAnimationState s, float from, float to, bool includeEnd)
        {
            foreach (KeyValuePair<float, string> t in s.userTriggers)
            {
                if (t.Key >= from && (t.Key < to || (includeEnd && t.Key <= to)) && (from < to || includeEnd))
                {
                    UserTriggerEvent e = new UserTriggerEvent
                    {
                        tag = t.Value
                    };
                    foreach (UserTriggerDelegate d in userTriggerDelegates.ToArray())
                    {
                        d(e);
                    }
                }
            }
        }
    }
}
