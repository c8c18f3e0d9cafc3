// Stand-in for the engine: the frame loop that runs the scripts (Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate,
// OnGUI, destruction at frame end, level loads), with a fixed time step and input from the input script.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Drives the scripts in place of the engine. RunFrame advances time by FrameStep, then calls
    /// Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate, OnPreRender and OnGUI in that
    /// order. After that come a second coroutine pass for WaitForEndOfFrame, due destroys and any
    /// level load. The behaviour, coroutine, invoke and destroy lists are static and shared by all
    /// objects until Reset clears them. The message passes call only scripts for which IsLive
    /// holds. Each pass walks a copy of its list, so scripts may create or destroy objects while it
    /// runs.
    /// </summary>
    public static class PlayerLoop
    {
        private class PendingInvoke
        {
            public MonoBehaviour mOwner;
            public string mMethod;
            public float mTime;
            public float mRepeat;
        }

        private class PendingDestroy
        {
            public Object mTarget;
            public float mTime;
        }

        private static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        private static readonly List<PendingInvoke> sInvokes = new List<PendingInvoke>();
        private static readonly List<PendingDestroy> sDestroys = new List<PendingDestroy>();
        private static bool sInFrame;

        /// <summary>Seconds of game time each frame adds.</summary>
        public static float FrameStep = 1f / 30f;

        /// <summary>Exceptions thrown by scripts: the engine logs them and goes on.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static bool InFrame
        {
            get { return sInFrame; }
        }

        internal static void Register(MonoBehaviour mb)
        {
            sBehaviours.Add(mb);
        }

        internal static void ReportException(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        /// <summary>Runs frames until the input script has no more frames to cover.</summary>
        public static int RunScript(InputScript script)
        {
            int frames = 0;
            Input.sScript = script;
            while (!script.Finished)
            {
                RunFrame();
                frames++;
            }
            return frames;
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) RunFrame();
        }

        /// <summary>Runs frames until the condition holds or the limit passes; true if it held.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                RunFrame();
            }
            return condition();
        }

        public static void RunFrame()
        {
            sInFrame = true;
            try
            {
                Time.Advance(FrameStep);
                Input.BeginFrame();
                Animation.StepAll(true);

                ForEachLive(mb =>
                {
                    if (!mb.mStarted)
                    {
                        mb.mStarted = true;
                        mb.CallMessage("Start", null, false);
                    }
                });
                // one physics step a frame: the fixed step is the frame step
                ForEachLive(mb => { if (mb.mStarted) mb.CallMessage("FixedUpdate", null, false); });
                ForEachLive(mb =>
                {
                    if (!mb.mStarted)
                    {
                        mb.mStarted = true;
                        mb.CallMessage("Start", null, false);
                    }
                    if (mb.IsLive) mb.CallMessage("Update", null, false);
                });
                StepCoroutines(false);
                RunInvokes();
                Animation.StepAll(false);
                ForEachLive(mb => { if (mb.mStarted) mb.CallMessage("LateUpdate", null, false); });
                // each camera renders: the scripts on its object hear of it first (rendering itself draws nothing)
                ForEachLive(mb =>
                {
                    if (!mb.mStarted || !mb.HasMethod("OnPreRender")) return;
                    Camera cam = mb.GetComponent(typeof(Camera)) as Camera;
                    if (cam != null && cam.enabled) mb.CallMessage("OnPreRender", null, false);
                });
                GUI.BeginFrame();
                ForEachLive(mb => { if (mb.mStarted) mb.CallMessage("OnGUI", null, false); });
                StepCoroutines(true);
                RunDestroys();
                Application.FinishLevelLoad();
            }
            finally
            {
                sInFrame = false;
            }
        }

        private static void ForEachLive(Action<MonoBehaviour> call)
        {
            sBehaviours.RemoveAll(mb => mb.mDestroyed);
            foreach (MonoBehaviour mb in sBehaviours.ToArray())
            {
                if (mb.IsLive) call(mb);
            }
        }

        internal static IEnumerable<MonoBehaviour> Behaviours()
        {
            sBehaviours.RemoveAll(mb => mb.mDestroyed);
            return sBehaviours.ToArray();
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine();
            co.mOwner = owner;
            co.mRoutine = routine;
            co.mMethodName = methodName;
            sCoroutines.Add(co);
            Step(co);
            return co;
        }

        // runs the coroutine to its next yield and notes what it waits for
        private static void Step(Coroutine co)
        {
            if (co.mDone) return;
            co.mLastStepFrame = Time.frameCount;
            bool more;
            try
            {
                more = co.mRoutine.MoveNext();
            }
            catch (Exception e)
            {
                ReportException(e);
                more = false;
            }
            if (!more)
            {
                Finish(co);
                return;
            }
            object current = co.mRoutine.Current;
            co.mWaitFor = current;
            WaitForSeconds wait = current as WaitForSeconds;
            if (wait != null) co.mResumeAt = Time.time + wait.mSeconds;
            IEnumerator nested = current as IEnumerator;
            if (nested != null) co.mWaitFor = current = StartCoroutine(co.mOwner, nested, null);
            Coroutine inner = current as Coroutine;
            if (inner != null)
            {
                if (inner.mDone) co.mWaitFor = null;
                else inner.mWaiters.Add(co);
            }
        }

        private static void Finish(Coroutine co)
        {
            co.mDone = true;
            sCoroutines.Remove(co);
            foreach (Coroutine waiter in co.mWaiters.ToArray())
            {
                // the engine resumes a coroutine that waited on a finished one in the same frame
                if (!waiter.mDone && waiter.mWaitFor == co) Step(waiter);
            }
            co.mWaiters.Clear();
        }

        private static bool IsReady(Coroutine co, bool endOfFrame)
        {
            object w = co.mWaitFor;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (co.mLastStepFrame == Time.frameCount) return false;
            if (w == null) return true;
            if (w is WaitForSeconds) return Time.time >= co.mResumeAt;
            if (w is Coroutine) return ((Coroutine)w).mDone;
            WWW www = w as WWW;
            if (www != null) return www.isDone;
            AsyncOperation op = w as AsyncOperation;
            if (op != null) return op.isDone;
            // A WaitForFixedUpdate ends up here, so it resumes in the next frame's coroutine pass
            // after Update; the engine resumes it right after the physics step instead.
            return true;
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in sCoroutines.ToArray())
            {
                if (co.mDone) continue;
                if (co.mOwner == null || co.mOwner.mDestroyed)
                {
                    co.mDone = true;
                    sCoroutines.Remove(co);
                    continue;
                }
                if (IsReady(co, endOfFrame)) Step(co);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in sCoroutines.ToArray())
            {
                if (co.mOwner == owner && (methodName == null || co.mMethodName == methodName))
                {
                    co.mDone = true;
                    sCoroutines.Remove(co);
                }
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            PendingInvoke p = new PendingInvoke();
            p.mOwner = owner;
            p.mMethod = method;
            p.mTime = Time.time + delay;
            p.mRepeat = repeat;
            sInvokes.Add(p);
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            sInvokes.RemoveAll(p => p.mOwner == owner && (method == null || p.mMethod == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return sInvokes.Exists(p => p.mOwner == owner && p.mMethod == method);
        }

        private static void RunInvokes()
        {
            foreach (PendingInvoke p in sInvokes.ToArray())
            {
                if (p.mOwner.mDestroyed)
                {
                    sInvokes.Remove(p);
                    continue;
                }
                if (Time.time < p.mTime || !sInvokes.Contains(p)) continue;
                if (p.mRepeat > 0f) p.mTime += p.mRepeat;
                else sInvokes.Remove(p);
                if (p.mOwner.gameObject.active) p.mOwner.CallMessage(p.mMethod, null, false);
            }
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object target, float time)
        {
            PendingDestroy p = new PendingDestroy();
            p.mTarget = target;
            p.mTime = time;
            sDestroys.Add(p);
            // Outside a frame, a destroy that is already due happens at once in this stub; the
            // engine always waits until the end of the current frame.
            if (!sInFrame && time <= Time.time) RunDestroys();
        }

        private static void RunDestroys()
        {
            foreach (PendingDestroy p in sDestroys.ToArray())
            {
                if (p.mTime > Time.time) continue;
                sDestroys.Remove(p);
                DestroyNow(p.mTarget);
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (ReferenceEquals(target, null) || target.mDestroyed) return;
            GameObject go = target as GameObject;
            Component c = target as Component;
            if (go != null)
            {
                foreach (Transform child in go.transform.Children())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component comp in go.mComponents.ToArray())
                {
                    if (comp is Transform) continue;
                    RemoveComponent(comp);
                }
                go.transform.SetParentLocal(null);
                go.mDestroyed = true;
                go.transform.mDestroyed = true;
                GameObject.sAll.Remove(go);
            }
            else if (c != null)
            {
                if (c is Transform)
                {
                    DestroyNow(c.gameObject);
                    return;
                }
                RemoveComponent(c);
            }
            else
            {
                target.mDestroyed = true;
            }
        }

        private static void RemoveComponent(Component c)
        {
            if (c.mDestroyed) return;
            if (c.gameObject.active) c.OnRemoved();
            else
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.mAwoken) c.OnRemoved();
            }
            c.mDestroyed = true;
            c.gameObject.mComponents.Remove(c);
        }

        /// <summary>Destroys every object and resets time, random numbers, input and levels: a fresh start of the engine.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.sAll.ToArray())
            {
                if (go.transform.parent == null) DestroyNow(go);
            }
            GameObject.sAll.Clear();
            sBehaviours.Clear();
            sCoroutines.Clear();
            sInvokes.Clear();
            sDestroys.Clear();
            Exceptions.Clear();
            Time.Reset();
            Random.Reset();
            Animation.Reset();
            Input.Reset();
            Application.Reset();
        }
    }
}
