// Stand-in for the engine: Animation and its clips, states and events. It moves nothing, but keeps time: each frame a
// playing state's time moves by speed x deltaTime; a Once/Default state plays until its time leaves [0, clip length]
// (still playing in the frame it leaves), a looping one until Stop or another Play. The default clip plays by itself
// when the object's first frame begins (playAutomatically). No event is sent.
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
        // every Animation made, stepped by the frame loop while its object is active
        private static readonly List<Animation> sAll = new List<Animation>();

        private AnimationClip mClip;
        private WrapMode mWrapMode = WrapMode.Default;
        private bool mPlayAutomatically = true;
        private List<AnimationState> mStates = new List<AnimationState>();
        // set once the default clip has played by itself, or the game played something first
        [NonSerialized]
        private bool mStarted;

        public Animation()
        {
            sAll.Add(this);
        }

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

        public bool playAutomatically
        {
            get { return mPlayAutomatically; }
            set { mPlayAutomatically = value; }
        }

        public bool isPlaying
        {
            get { return mStates.Exists(s => s.mPlaying); }
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = Find(name);
            return state != null && state.mPlaying;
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

        // Starts the named state from the time it holds and stops the others.
        public bool Play(string animation)
        {
            Touch(animation);
            mStarted = true;
            foreach (AnimationState state in mStates)
            {
                if (state.name == animation)
                {
                    state.mPlaying = true;
                    state.mEnded = false;
                }
                else if (state.mPlaying)
                {
                    state.Stop();
                }
            }
            return true;
        }

        public void CrossFade(string animation)
        {
            Play(animation);
        }

        public void CrossFade(string animation, float fadeLength)
        {
            Play(animation);
        }

        // Stops every state and rewinds it.
        public void Stop()
        {
            foreach (AnimationState state in mStates)
            {
                state.Stop();
            }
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

        // The frame loop's step: a new object's default clip starts (beginning of its first frame); playing states move
        // on by deltaTime, and a state that left its clip last step stops.
        internal static void StepAll(bool startOnly)
        {
            sAll.RemoveAll(a => a.mDestroyed);
            foreach (Animation anim in sAll.ToArray())
            {
                if (anim.gameObject == null || !anim.gameObject.active)
                {
                    continue;
                }
                if (!anim.mStarted)
                {
                    anim.mStarted = true;
                    foreach (AnimationState state in anim.mStates)
                    {
                        state.mPlaying = false;
                    }
                    if (anim.mPlayAutomatically && anim.mClip != null)
                    {
                        anim.Play(anim.mClip.name);
                    }
                }
                if (!startOnly && anim.mEnabled)
                {
                    foreach (AnimationState state in anim.mStates)
                    {
                        state.Step(anim.mWrapMode);
                    }
                }
            }
        }

        internal static void Reset()
        {
            sAll.Clear();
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
        internal bool mPlaying;
        // left its clip in the last step: still playing in this frame, stopped by the next step
        internal bool mEnded;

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

        internal void Stop()
        {
            mPlaying = false;
            mEnded = false;
            time = 0f;
        }

        // one frame of play; Default takes the Animation's wrap mode, and Once or Default stop at the clip's ends
        internal void Step(WrapMode animationWrapMode)
        {
            if (!mPlaying)
            {
                return;
            }
            if (mEnded)
            {
                Stop();
                return;
            }
            time = mTime + mSpeed * Time.deltaTime;
            WrapMode mode = mWrapMode != WrapMode.Default ? mWrapMode : animationWrapMode;
            if ((mode == WrapMode.Once || mode == WrapMode.Default) && (mTime < 0f || mTime > length))
            {
                mEnded = true;
            }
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

        // Kept on the clip; no event is sent.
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
