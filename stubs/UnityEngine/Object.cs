// Stand-in for the engine: UnityEngine.Object, the base of every engine object (name, destroy, instantiate, find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int sNextId = 1;
        private int mInstanceId = sNextId++;
        private string mName = "";
        internal bool mDestroyed;
        internal bool mKeepOnLoad;

        public virtual string name
        {
            // A destroyed object still gives its name here; Unity throws a
            // MissingReferenceException.
            get { return mName; }
            set { mName = value; }
        }

        public int GetInstanceID()
        {
            return mInstanceId;
        }

        public override string ToString()
        {
            // The short type name is used, so a GameObject shows as "Cube (GameObject)", where
            // Unity writes the full name, "Cube (UnityEngine.GameObject)".
            return name + " (" + GetType().Name + ")";
        }

        public override bool Equals(object o)
        {
            // Only references are compared, so a destroyed object never Equals(null) here, though
            // == says it is null; in Unity both treat it as null.
            return ReferenceEquals(this, o);
        }

        public override int GetHashCode()
        {
            return mInstanceId;
        }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.mDestroyed;
        }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null), bn = ReferenceEquals(b, null);
            if (an && bn) return true;
            if (bn) return a.mDestroyed;
            if (an) return b.mDestroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            PlayerLoop.QueueDestroy(obj, Time.time + t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!obj) return;
            PlayerLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (!target) return;
            GameObject go = target as GameObject;
            Component c = target as Component;
            if (c != null) go = c.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.mKeepOnLoad = true;
            }
            target.mKeepOnLoad = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in GameObject.sAll.ToArray())
            {
                if (!go || !go.active) continue;
                if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
                foreach (Component c in go.mComponents.ToArray())
                {
                    if (c && type.IsInstanceOfType(c)) found.Add(c);
                }
            }
            return found.ToArray();
        }

        public static Object Instantiate(Object original)
        {
            return Instantiate(original, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Instantiate(original, (Vector3?)position, (Quaternion?)rotation);
        }

        private static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The thing you want to instantiate is null.");
            }
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (comp != null) go = comp.gameObject;
            if (go == null)
            {
                Object copy = (Object)original.MemberwiseClone();
                copy.mInstanceId = sNextId++;
                copy.mDestroyed = false;
                copy.mKeepOnLoad = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = go.CloneTree(map);
            clone.name = go.name + "(Clone)";
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            clone.transform.RemapFields(map);
            clone.transform.WakeTree();
            if (comp != null) return map[comp];
            return clone;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        // Copies the values of serialized fields (public or [SerializeField]) as the engine does, remapping
        // references to objects of the copied tree.
        internal static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || depth > 8) return value;
            Object uo = value as Object;
            if (!ReferenceEquals(uo, null))
            {
                Object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : uo;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            Array arr = value as Array;
            if (arr != null)
            {
                Array copy = (Array)arr.Clone();
                if (arr.Rank == 1)
                {
                    for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            IList list = value as IList;
            if (list != null && t.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object o in list) copy.Add(CopyValue(o, map, depth + 1));
                return copy;
            }
            if (t.IsValueType || t.IsSerializable && !(value is Delegate))
            {
                object copy = t.IsValueType ? value : CloneObject(value);
                if (!t.IsValueType)
                {
                    CopyFields(value, copy, map, depth + 1);
                }
                return copy;
            }
            return value;
        }

        private static object CloneObject(object o)
        {
            MethodInfo clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            return clone.Invoke(o, null);
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Behaviour) && t != typeof(MonoBehaviour)
                && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                // the engine's own types keep all their state; the game's keep their serialized fields
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!engineType && !f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
                }
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}
