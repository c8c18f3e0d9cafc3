// Stand-in for the engine: GameObject, a named object holding components, with the old per-object `active` flag.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> sAll = new List<GameObject>();
        internal readonly List<Component> mComponents = new List<Component>();
        private Transform mTransform;
        private bool mActive = true;
        // a prefab asset: kept inactive itself, its copies are made active as the engine makes them
        internal bool mPrefab;
        private string mTag = "Untagged";
        /// <summary>
        /// A plain field that takes any number, unlike Unity, where layer is a property whose
        /// setter rejects values outside 0 to 31 with an error.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sAll.Add(this);
            mTransform = new Transform();
            mTransform.Attach(this);
            mComponents.Add(mTransform);
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        // a copy made by Instantiate: components are added without waking them
        private GameObject(string name, bool active)
        {
            this.name = name;
            mActive = active;
            sAll.Add(this);
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return mTransform; }
        }

        /// <summary>
        /// Any string is kept as the tag and CompareTag below is a plain string comparison; Unity
        /// throws for a tag not defined in its Tag Manager, and CompareTag logs an error for an
        /// undefined tag.
        /// </summary>
        public string tag
        {
            get { return mTag; }
            set { mTag = value; }
        }

        public bool CompareTag(string inTag)
        {
            return mTag == inTag;
        }

        // The engine's old activity flag: it belongs to this object alone (SetActiveRecursively reaches the children).
        public bool active
        {
            get { return mActive && !mDestroyed; }
            set
            {
                if (mActive == value) return;
                mActive = value;
                foreach (Component c in mComponents.ToArray())
                {
                    if (value) c.OnOwnerActivated();
                    else c.OnOwnerDeactivated();
                }
            }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        /// <summary>
        /// Returns only this object's own flag and ignores the parents, unlike Unity, where
        /// activeInHierarchy is false whenever any ancestor is inactive.
        /// </summary>
        public bool activeInHierarchy
        {
            get { return active; }
        }

        public void SetActive(bool value)
        {
            active = value;
        }

        public void SetActiveRecursively(bool state)
        {
            active = state;
            foreach (Transform child in mTransform.Children())
            {
                child.gameObject.SetActiveRecursively(state);
            }
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + componentType + "' is not a component type");
                return null;
            }
            if (componentType == typeof(Transform)) return mTransform;
            Component c = (Component)Activator.CreateInstance(componentType, true);
            InitSerializedFields(c, 0);
            c.Attach(this);
            mComponents.Add(c);
            if (active) c.OnOwnerActivated();
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(string className)
        {
            Type t = FindType(className);
            if (t == null)
            {
                Debug.LogError("AddComponent: no script named '" + className + "'");
                return null;
            }
            return AddComponent(t);
        }

        // The engine's serializer leaves no serialized string, array, list or serializable class of a script null.
        internal static void InitSerializedFields(object target, int depth)
        {
            if (depth > 4) return;
            for (Type t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || f.GetValue(target) != null) continue;
                    if (!f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0) continue;
                    Type ft = f.FieldType;
                    object value = null;
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray && ft.GetArrayRank() == 1) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
                    else if (ft.IsClass && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                        && ft.GetConstructor(Type.EmptyTypes) != null && ft != target.GetType())
                    {
                        value = Activator.CreateInstance(ft);
                        InitSerializedFields(value, depth + 1);
                    }
                    if (value != null) f.SetValue(target, value);
                }
            }
        }

        private static readonly Dictionary<string, Type> sTypeCache = new Dictionary<string, Type>();

        // Finds a component class by name in the loaded assemblies (the game's scripts first).
        internal static Type FindType(string className)
        {
            Type found;
            if (sTypeCache.TryGetValue(className, out found) && found != null) return found;
            found = null;
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            for (int pass = 0; pass < 2 && found == null; pass++)
            {
                foreach (Assembly a in assemblies)
                {
                    if ((pass == 0) == (a == typeof(Object).Assembly)) continue;
                    Type t = null;
                    try
                    {
                        t = a.GetType(className, false);
                        if (t == null) t = a.GetType("UnityEngine." + className, false);
                    }
                    catch (Exception)
                    {
                    }
                    if (t != null && typeof(Component).IsAssignableFrom(t))
                    {
                        found = t;
                        break;
                    }
                }
            }
            sTypeCache[className] = found;
            return found;
        }

        public Component GetComponent(Type type)
        {
            if (type == null) return null;
            foreach (Component c in mComponents)
            {
                if (!c.mDestroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in mComponents)
            {
                if (!c.mDestroyed && c.GetType().Name == type) return c;
            }
            // as the engine does, a script of a class derived from the one named (a UiInterface's screen)
            foreach (Component c in mComponents)
            {
                for (Type t = c.GetType().BaseType; t != null && !c.mDestroyed; t = t.BaseType)
                {
                    if (t.Name == type) return c;
                }
            }
            return null;
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in mComponents)
            {
                if (!c.mDestroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }

        public T[] GetComponents<T>() where T : Component
        {
            return Array.ConvertAll(GetComponents(typeof(T)), c => (T)c);
        }

        public Component GetComponentInChildren(Type type)
        {
            if (active)
            {
                Component c = GetComponent(type);
                if (c != null) return c;
            }
            foreach (Transform child in mTransform.Children())
            {
                Component c = child.gameObject.GetComponentInChildren(type);
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return (T)GetComponentInChildren(typeof(T));
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return GetComponentsInChildren(type, false);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(type, includeInactive, list);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return Array.ConvertAll(GetComponentsInChildren(typeof(T), false), c => (T)c);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)c);
        }

        private void CollectInChildren(Type type, bool includeInactive, List<Component> list)
        {
            if (active || includeInactive) list.AddRange(GetComponents(type));
            foreach (Transform child in mTransform.Children())
            {
                child.gameObject.CollectInChildren(type, includeInactive, list);
            }
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (active)
            {
                foreach (Component c in mComponents.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.mDestroyed && mb.CallMessage(methodName, value, true)) received = true;
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>
        /// The options argument is ignored: every object up the parent chain is sent the message
        /// with DontRequireReceiver, so no error is logged when nothing receives it, unlike Unity
        /// with RequireReceiver.
        /// </summary>
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            for (Transform t = mTransform; t != null; t = t.parent)
            {
                t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
            }
        }

        public void BroadcastMessage(string methodName)
        {
            BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, object parameter)
        {
            BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            BroadcastMessage(methodName, null, options);
        }

        /// <summary>
        /// Every object in the tree is sent the message with DontRequireReceiver whatever options
        /// says, so, unlike Unity with RequireReceiver, no error is logged when no component
        /// receives it.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
            foreach (Transform child in mTransform.Children())
            {
                child.gameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
            }
        }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') >= 0)
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in sAll.ToArray())
                {
                    if (!go.active || go.transform.parent != null || go.name != rootName) continue;
                    if (slash < 0) return go;
                    Transform t = go.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.active) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in sAll.ToArray())
            {
                if (go.active && go.name == name) return go;
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives null here, since any string is compared, unlike Unity,
        /// which throws for a tag missing from its Tag Manager; the same holds for
        /// FindGameObjectsWithTag, which gives an empty array.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in sAll.ToArray())
            {
                if (go.active && go.mTag == tag) return go;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindWithTag(tag);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return sAll.FindAll(go => go.active && go.mTag == tag).ToArray();
        }

        // copies this object, its components and its children; fields are remapped by the caller once the tree stands
        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(name, mActive || mPrefab);
            copy.mTag = mTag;
            copy.layer = layer;
            map[this] = copy;
            foreach (Component c in mComponents)
            {
                if (c.mDestroyed) continue;
                Component cc;
                if (c is Transform)
                {
                    cc = new Transform();
                    copy.mTransform = (Transform)cc;
                }
                else
                {
                    cc = (Component)Activator.CreateInstance(c.GetType(), true);
                }
                cc.name = c.name;
                cc.Attach(copy);
                Behaviour b = c as Behaviour;
                if (b != null) ((Behaviour)cc).mEnabled = b.mEnabled;
                copy.mComponents.Add(cc);
                map[c] = cc;
            }
            copy.mTransform.CopyLocal(mTransform);
            foreach (Transform child in mTransform.Children())
            {
                GameObject childCopy = child.gameObject.CloneTree(map);
                childCopy.transform.SetParentLocal(copy.mTransform);
            }
            return copy;
        }

        public Animation animation { get { return GetComponent(typeof(Animation)) as Animation; } }
        public Camera camera { get { return GetComponent(typeof(Camera)) as Camera; } }
        public Collider collider { get { return GetComponent(typeof(Collider)) as Collider; } }
        public Renderer renderer { get { return GetComponent(typeof(Renderer)) as Renderer; } }
        public Rigidbody rigidbody { get { return GetComponent(typeof(Rigidbody)) as Rigidbody; } }
        public Light light { get { return GetComponent(typeof(Light)) as Light; } }
        public GUIText guiText { get { return GetComponent(typeof(GUIText)) as GUIText; } }
        public GUITexture guiTexture { get { return GetComponent(typeof(GUITexture)) as GUITexture; } }
        public AudioSource audio { get { return GetComponent(typeof(AudioSource)) as AudioSource; } }
        public ParticleEmitter particleEmitter { get { return GetComponent(typeof(ParticleEmitter)) as ParticleEmitter; } }
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}
