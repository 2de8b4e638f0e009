// Stand-in for the Unity engine: objects, game objects, components, behaviours and transforms, with
// the messages (Awake, OnEnable, Start, Update, OnDisable), coroutines and Invoke that scripts rely on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string sName;
        internal bool bDestroyed;

        /// <summary>
        /// A component's name is its game object's.
        /// </summary>
        public string name
        {
            get { return this is Component c ? c.go.name : sName; }
            set { if (this is Component c) c.go.name = value; else sName = value; }
        }

        static bool IsNull(Object _o) { return ReferenceEquals(_o, null) || _o.bDestroyed; }
        public static bool operator ==(Object _a, Object _b) { return IsNull(_a) || IsNull(_b) ? IsNull(_a) && IsNull(_b) : ReferenceEquals(_a, _b); }
        public static bool operator !=(Object _a, Object _b) { return !(_a == _b); }
        public static implicit operator bool(Object _o) { return !IsNull(_o); }
        public override bool Equals(object _o) { return _o is Object o ? this == o : _o == null && bDestroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // The rotation argument is ignored in this stub, unlike Unity, which gives the clone
            // that rotation.
            T clone = Instantiate(original, null);
            GameObjectOf(clone).transform.position = position;
            return clone;
        }

        /// <summary>
        /// Copies the whole tree with its components and their field values; references inside the
        /// tree point at the copies. The copy wakes once it is in place.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            EngineHost.iLoading++;
            GameObject go = CloneTree(GameObjectOf(original), map);
            EngineHost.iLoading--;
            foreach (KeyValuePair<Object, Object> p in map.ToList())
            {
                if (p.Key is Component c) CopyFields(c, (Component)p.Value, map);
            }
            go.name = original.name + "(Clone)";
            go.transform.SetParent(parent);
            EngineHost.Wake(go);
            return (T)map[original];
        }

        static GameObject GameObjectOf(Object _o) { return _o as GameObject ?? ((Component)_o).gameObject; }

        static GameObject CloneTree(GameObject _src, Dictionary<Object, Object> _map)
        {
            GameObject go = new GameObject(_src.name);
            go.bActiveSelf = _src.bActiveSelf;
            _map[_src] = go;
            _map[_src.transform] = go.transform;
            foreach (Component c in _src.listComponents.Skip(1))
            {
                _map[c] = go.AddComponent(c.GetType());
            }
            foreach (Transform child in _src.transform)
            {
                CloneTree(child.gameObject, _map).transform.SetParent(go.transform);
            }
            return go;
        }

        // Script fields are copied when public, as Unity serializes them; the engine's own components
        // copy all their state but a transform's place in the tree. Bookkeeping in Component, Behaviour and MonoBehaviour is not copied.
        static void CopyFields(Component _from, Component _to, Dictionary<Object, Object> _map)
        {
            for (Type t = _from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // This stub copies only the public fields of scripts, while Unity also copies
                    // their private fields marked with SerializeField.
                    if (f.IsPublic || (t.Assembly == typeof(Object).Assembly && t != typeof(Transform)))
                    {
                        f.SetValue(_to, Remap(f.GetValue(_from), _map));
                    }
                }
            }
        }

        static object Remap(object _value, Dictionary<Object, Object> _map)
        {
            if (_value is Object o)
            {
                return _map.TryGetValue(o, out Object copy) ? copy : o;
            }
            if (_value is Array arr)
            {
                Array copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(arr.GetValue(i), _map), i);
                return copy;
            }
            if (_value is IList list && _value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(_value.GetType());
                foreach (object item in list) copy.Add(Remap(item, _map));
                return copy;
            }
            // Other values, such as instances of plain serializable classes, are shared between
            // original and clone here, whereas Unity gives the clone its own copy of serialized
            // class fields.
            return _value;
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            EngineHost.listDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // A child is handled by marking its root here, while Unity applies DontDestroyOnLoad
            // only to root objects and warns for others.
            Transform t = GameObjectOf(target).transform;
            while (t.parent != null) t = t.parent;
            t.gameObject.bKeep = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> listComponents = new List<Component>();
        internal bool bActiveSelf = true;
        internal bool bKeep;

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here, where Unity gives non-UI objects a plain
            // Transform.
            listComponents.Add(new RectTransform { go = this });
            EngineHost.listRoots.Add(this);
        }

        public RectTransform transform { get { return (RectTransform)listComponents[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return bActiveSelf; } }
        public bool activeInHierarchy { get { return bActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (bActiveSelf == value) return;
            bool bWas = activeInHierarchy;
            bActiveSelf = value;
            if (bWas && !value) EngineHost.Sleep(this);
            if (!bWas && activeInHierarchy) EngineHost.Wake(this);
        }

        public T GetComponent<T>()
        {
            return listComponents.Where(c => !c.bDestroyed).OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return listComponents.Where(c => !c.bDestroyed).OfType<T>().ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type _type)
        {
            foreach (RequireComponent r in _type.GetCustomAttributes<RequireComponent>(true))
            {
                if (listComponents.All(c => !r.m_Type0.IsInstanceOfType(c))) AddComponent(r.m_Type0);
            }
            Component c = (Component)Activator.CreateInstance(_type);
            c.go = this;
            listComponents.Add(c);
            if (c is MonoBehaviour mb && EngineHost.iLoading == 0 && activeInHierarchy) EngineHost.Wake(mb);
            return c;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// Only one required type is held here; Unity's RequireComponent can also name a second and
        /// third.
        /// </summary>
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
    }

    /// <summary>
    /// Behaviour has no enabled flag in this stub, unlike Unity's, so a script is switched off only
    /// by deactivating its game object.
    /// </summary>
    public class Behaviour : Component
    {
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal string sName;
        internal float fResumeTime;
        internal int iResumeFrame;
    }

    public class WaitForSeconds
    {
        internal float fSeconds;
        public WaitForSeconds(float seconds) { fSeconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool bAwoken, bOn, bStarted;
        internal List<Coroutine> listCoroutines = new List<Coroutine>();

        internal void Send(string _message)
        {
            for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(_message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    m.Invoke(this, null);
                    return;
                }
            }
        }

        /// <summary>
        /// The first step runs at once; the rest run in later frames.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return StartCoroutine((IEnumerator)m.Invoke(this, null), methodName);
        }

        Coroutine StartCoroutine(IEnumerator _routine, string _sName)
        {
            Coroutine co = new Coroutine { routine = _routine, sName = _sName };
            listCoroutines.Add(co);
            EngineHost.Step(this, co);
            return co;
        }

        public void StopCoroutine(string methodName)
        {
            listCoroutines.RemoveAll(c => c.sName == methodName);
        }

        public void Invoke(string methodName, float time)
        {
            EngineHost.listInvokes.Add(new KeyValuePair<float, Action>(Time.time + time, () =>
            {
                if (this) GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null);
            }));
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal List<Transform> listChildren = new List<Transform>();
        /// <summary>
        /// Position is a plain value that neither SetParent nor moving the parent changes, unlike
        /// Unity, where a child follows its parent.
        /// </summary>
        public Vector3 position;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parentTransform; } }
        public int childCount { get { return listChildren.Count; } }
        public Transform GetChild(int index) { return listChildren[index]; }
        public IEnumerator GetEnumerator() { return listChildren.ToList().GetEnumerator(); }

        public void SetParent(Transform p)
        {
            bool bWas = go.activeInHierarchy;
            if (parentTransform != null) parentTransform.listChildren.Remove(this);
            else EngineHost.listRoots.Remove(go);
            parentTransform = p;
            if (p != null) p.listChildren.Add(this);
            else EngineHost.listRoots.Add(go);
            if (bWas && !go.activeInHierarchy) EngineHost.Sleep(go);
            if (!bWas && go.activeInHierarchy) EngineHost.Wake(go);
        }
    }

    public class RectTransform : Transform
    {
    }
}
