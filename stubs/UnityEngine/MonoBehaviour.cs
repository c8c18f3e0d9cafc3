// Stand-in for the engine: MonoBehaviour, the game's scripts, with their messages, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Stands in for the engine's script base class. Message methods are found by reflection and
    /// cached per type and name. They are called through CallMessage, which starts a coroutine when
    /// the method returns IEnumerator and sends exceptions to PlayerLoop.ReportException.
    /// Activation, enabling and removal of the owner drive Awake, OnEnable, OnDisable and
    /// OnDestroy. The mAwoken and mEnableSent flags keep Awake from repeating and pair each
    /// OnEnable with one OnDisable. Coroutine and Invoke state is held by PlayerLoop, keyed by the
    /// owning script.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken;
        internal bool mStarted;
        internal bool mEnableSent;
        public bool useGUILayout = true;

        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> sMethods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        // the most derived method of that name the script declares, public or not; null if none
        internal MethodInfo FindMethod(string methodName)
        {
            Type type = GetType();
            Dictionary<string, MethodInfo> cache;
            if (!sMethods.TryGetValue(type, out cache))
            {
                cache = new Dictionary<string, MethodInfo>();
                sMethods[type] = cache;
            }
            MethodInfo found;
            if (cache.TryGetValue(methodName, out found)) return found;
            found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == methodName && m.GetParameters().Length <= 1 && !m.IsAbstract && !m.ContainsGenericParameters)
                    {
                        if (found == null || m.GetParameters().Length == 0) found = m;
                    }
                }
            }
            cache[methodName] = found;
            return found;
        }

        internal bool HasMethod(string methodName)
        {
            return FindMethod(methodName) != null;
        }

        // Calls a message on this script: a method that returns IEnumerator runs as a coroutine, as in the engine.
        internal bool CallMessage(string methodName, object value, bool passValue)
        {
            MethodInfo m = FindMethod(methodName);
            if (m == null) return false;
            ParameterInfo[] pars = m.GetParameters();
            object[] args = null;
            if (pars.Length == 1)
            {
                object arg = passValue ? value : null;
                if (arg == null && pars[0].ParameterType.IsValueType) arg = Activator.CreateInstance(pars[0].ParameterType);
                args = new object[] { arg };
            }
            try
            {
                object result = m.Invoke(this, args);
                IEnumerator routine = result as IEnumerator;
                if (routine != null) StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                PlayerLoop.ReportException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                PlayerLoop.ReportException(e);
            }
            return true;
        }

        internal override void OnOwnerActivated()
        {
            if (!mAwoken)
            {
                mAwoken = true;
                PlayerLoop.Register(this);
                CallMessage("Awake", null, false);
                if (mDestroyed || !gameObject.active) return;
            }
            if (mEnabled && !mEnableSent)
            {
                mEnableSent = true;
                CallMessage("OnEnable", null, false);
            }
        }

        internal override void OnOwnerDeactivated()
        {
            if (mEnableSent)
            {
                mEnableSent = false;
                CallMessage("OnDisable", null, false);
            }
            PlayerLoop.StopCoroutines(this, null);
        }

        internal override void OnEnabledChanged()
        {
            if (mDestroyed || gameObject == null || !gameObject.active) return;
            if (mEnabled) OnOwnerActivated();
            else if (mEnableSent)
            {
                mEnableSent = false;
                CallMessage("OnDisable", null, false);
            }
        }

        internal override void OnRemoved()
        {
            if (mEnableSent)
            {
                mEnableSent = false;
                CallMessage("OnDisable", null, false);
            }
            if (mAwoken) CallMessage("OnDestroy", null, false);
            PlayerLoop.StopCoroutines(this, null);
            PlayerLoop.CancelInvoke(this, null);
        }

        internal bool IsLive
        {
            get { return !mDestroyed && mAwoken && mEnabled && gameObject != null && gameObject.active; }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            return PlayerLoop.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = FindMethod(methodName);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 1 ? new object[] { value } : null;
            IEnumerator routine = m.Invoke(this, args) as IEnumerator;
            return routine == null ? null : PlayerLoop.StartCoroutine(this, routine, methodName);
        }

        public Coroutine StartCoroutine_Auto(IEnumerator routine)
        {
            return StartCoroutine(routine);
        }

        public void StopCoroutine(string methodName)
        {
            PlayerLoop.StopCoroutines(this, methodName);
        }

        public void StopAllCoroutines()
        {
            PlayerLoop.StopCoroutines(this, null);
        }

        public void Invoke(string methodName, float time)
        {
            PlayerLoop.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            PlayerLoop.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            PlayerLoop.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            PlayerLoop.CancelInvoke(this, methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return PlayerLoop.IsInvoking(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float mSeconds;

        public WaitForSeconds(float seconds)
        {
            mSeconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mOwner;
        internal IEnumerator mRoutine;
        internal string mMethodName;
        internal bool mDone;
        internal object mWaitFor;
        internal float mResumeAt;
        internal int mLastStepFrame = -1;
        internal readonly List<Coroutine> mWaiters = new List<Coroutine>();
    }
}
