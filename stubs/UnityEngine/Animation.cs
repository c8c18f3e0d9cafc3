// Stand-in for the engine: Animation and its clips, states and events. It moves nothing: a played animation is
// done at once (isPlaying is false afterwards), and its states keep the time, speed and wrap mode set on them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
        ClampForever = 8
    }

    public class Animation : Behaviour, IEnumerable
    {
        private AnimationClip mClip;
        private WrapMode mWrapMode = WrapMode.Default;
        private List<AnimationState> mStates = new List<AnimationState>();

        // The default clip; setting it adds a state for it (a level sets its clips up this way).
        public AnimationClip clip
        {
            get { return mClip; }
            set
            {
                mClip = value;
                if (value != null && Find(value.name) == null)
                {
                    mStates.Add(new AnimationState(value.name, value));
                }
            }
        }

        public WrapMode wrapMode
        {
            get { return mWrapMode; }
            set { mWrapMode = value; }
        }

        // The state of a clip added or a name played, else null.
        public AnimationState this[string name]
        {
            get { return Find(name); }
        }

        public bool isPlaying
        {
            get { return false; }
        }

        public bool IsPlaying(string name)
        {
            return false;
        }

        // Plays the default clip; false if there is none.
        public bool Play()
        {
            if (mClip == null)
            {
                return false;
            }
            return Play(mClip.name);
        }

        public bool Play(string animation)
        {
            Touch(animation);
            return true;
        }

        public void CrossFade(string animation)
        {
            Touch(animation);
        }

        public void CrossFade(string animation, float fadeLength)
        {
            Touch(animation);
        }

        public void Stop()
        {
        }

        public IEnumerator GetEnumerator()
        {
            return mStates.ToArray().GetEnumerator();
        }

        private AnimationState Find(string name)
        {
            foreach (AnimationState state in mStates)
            {
                if (state.name == name)
                {
                    return state;
                }
            }
            return null;
        }

        // A name played has a state from then on.
        private void Touch(string name)
        {
            if (Find(name) == null)
            {
                AnimationClip named = mClip != null && mClip.name == name ? mClip : null;
                mStates.Add(new AnimationState(name, named));
            }
        }
    }

    [Serializable]
    public sealed class AnimationState
    {
        private string mName;
        private AnimationClip mClip;
        private float mTime;
        private float mNormalizedTime;
        private float mSpeed = 1f;
        private WrapMode mWrapMode = WrapMode.Default;

        internal AnimationState(string name, AnimationClip clip)
        {
            mName = name;
            mClip = clip;
        }

        public string name
        {
            get { return mName; }
        }

        public float length
        {
            get { return mClip != null ? mClip.length : 0f; }
        }

        public float time
        {
            get { return mTime; }
            set
            {
                mTime = value;
                mNormalizedTime = length > 0f ? value / length : 0f;
            }
        }

        // time over length; with no length it keeps what is set
        public float normalizedTime
        {
            get { return length > 0f ? mTime / length : mNormalizedTime; }
            set
            {
                mNormalizedTime = value;
                mTime = value * length;
            }
        }

        public float speed
        {
            get { return mSpeed; }
            set { mSpeed = value; }
        }

        public WrapMode wrapMode
        {
            get { return mWrapMode; }
            set { mWrapMode = value; }
        }
    }

    public class AnimationClip : Object
    {
        private float mLength;
        private List<AnimationEvent> mEvents = new List<AnimationEvent>();

        public AnimationClip()
        {
        }

        // a clip of the given length, as the level's art would hold
        public AnimationClip(string name, float length)
        {
            this.name = name;
            mLength = length;
        }

        public float length
        {
            get { return mLength; }
        }

        // Kept on the clip; nothing plays, so no event is sent.
        public void AddEvent(AnimationEvent evt)
        {
            mEvents.Add(evt);
        }
    }

    public sealed class AnimationEvent
    {
        private string mFunctionName = "";
        private float mTime;
        private string mData = "";

        public string functionName
        {
            get { return mFunctionName; }
            set { mFunctionName = value; }
        }

        public float time
        {
            get { return mTime; }
            set { mTime = value; }
        }

        public string data
        {
            get { return mData; }
            set { mData = value; }
        }

        // The state that sent the event; events are never sent here, so it stays null.
        public AnimationState animationState
        {
            get { return null; }
        }
    }
}
