// Stands in for the Unity engine: audio and legacy animation (nothing is heard or moved; play state and timing are kept).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Sound is art, which is missing here: a clip lasts no time.
    public sealed class AudioClip : Object
    {
        public float length
        {
            get { return 0f; }
        }
    }

    public sealed class AudioListener : Behaviour
    {
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;

        public void Play()
        {
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            PlayClipAtPoint(clip, position, 1f);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
        }
    }

    public sealed class AnimationClip : Object
    {
        public float length
        {
            get { return 0f; }
        }
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public enum AnimationCullingType
    {
        AlwaysAnimate = 0
    }

    public sealed class AnimationState
    {
        internal readonly string Name_;
        internal AnimationClip Clip_;
        internal float StartedAt_ = -1f;

        internal AnimationState(string name, AnimationClip clip)
        {
            Name_ = name;
            Clip_ = clip;
            wrapMode = WrapMode.Default;
        }

        public WrapMode wrapMode { get; set; }

        public int layer { get; set; }

        public float length
        {
            get { return Clip_ == null ? 0f : Clip_.length; }
        }

        internal bool Playing
        {
            get
            {
                if (StartedAt_ < 0f)
                {
                    return false;
                }
                return wrapMode == WrapMode.Loop || wrapMode == WrapMode.ClampForever
                    || Time.time < StartedAt_ + length;
            }
        }

        public static implicit operator bool(AnimationState state)
        {
            return state != null;
        }
    }

    // Clips are art, which is missing: on a placeholder object every asked-for clip exists (with length 0);
    // elsewhere only clips added by code exist.
    public sealed class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> States_ = new Dictionary<string, AnimationState>();

        public AnimationCullingType cullingType { get; set; }

        public AnimationState this[string name]
        {
            get { return State(name); }
        }

        AnimationState State(string name)
        {
            if (name == null)
            {
                return null;
            }
            AnimationState s;
            if (!States_.TryGetValue(name, out s) && (Placeholder_ || (GameObject_ != null && GameObject_.Placeholder_)))
            {
                AnimationClip clip = new AnimationClip();
                clip.name = name;
                s = new AnimationState(name, clip);
                States_[name] = s;
            }
            return s;
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in States_.Values)
                {
                    if (s.Playing)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool Play()
        {
            foreach (AnimationState s in States_.Values)
            {
                return Play(s.Name_);
            }
            return false;
        }

        public bool Play(string animation)
        {
            AnimationState s = State(animation);
            if (s == null)
            {
                return false;
            }
            foreach (AnimationState other in States_.Values)
            {
                if (other.layer == s.layer)
                {
                    other.StartedAt_ = -1f;
                }
            }
            s.StartedAt_ = Time.time;
            return true;
        }

        public void CrossFade(string animation, float fadeLength)
        {
            CrossFade(animation, fadeLength, PlayMode.StopSameLayer);
        }

        public void CrossFade(string animation, float fadeLength, PlayMode mode)
        {
            AnimationState s = State(animation);
            if (s == null)
            {
                return;
            }
            if (mode == PlayMode.StopAll)
            {
                Stop();
            }
            Play(animation);
        }

        public void Stop()
        {
            foreach (AnimationState s in States_.Values)
            {
                s.StartedAt_ = -1f;
            }
        }

        public void Stop(string name)
        {
            AnimationState s;
            if (States_.TryGetValue(name, out s))
            {
                s.StartedAt_ = -1f;
            }
        }
    }
}
