// Stand-in for Unity's object model (UnityEngine): objects, the hierarchy, components and the
// MonoBehaviour life cycle, with only the members the project's scripts, the host and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = source.CloneTree(map);
            copy.name = source.name + "(Clone)";
            foreach (Object clone in map.Values)
            {
                clone.Remap(map);
            }
            GameObject.Refresh(copy);
            return map[original];
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null) Engine.destroys.Add(obj);
        }

        internal virtual void DestroyNow()
        {
            destroyed = true;
        }

        /// <summary>Points the clone's references into the copied hierarchy; UI events start empty.</summary>
        internal void Remap(Dictionary<Object, Object> map)
        {
            for (Type t = GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(this);
                    Object mapped;
                    if (value is UnityEventBase) f.SetValue(this, Activator.CreateInstance(f.FieldType));
                    else if (value is Object && map.TryGetValue((Object)value, out mapped)) f.SetValue(this, mapped);
                }
            }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object ? this == (Object)other : base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
            // Every object gets a RectTransform here, even outside a canvas, where Unity's new
            // GameObject gets a plain Transform.
            components.Add(new RectTransform { gameObject = this });
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            active = value;
            Refresh(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T) return (T)(object)c;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public Component GetComponent(string type)
        {
            return components.FirstOrDefault(c => c.GetType().Name == type);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.type) == null) AddComponent(required.type);
            }
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            Refresh(this);
            return c;
        }

        /// <summary>Finds an active object by name, or by a path from a root object.</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Split(new[] { '/' }, 2);
            foreach (GameObject go in all.ToArray())
            {
                if (!go.activeInHierarchy || go.name != parts[0]) continue;
                if (parts.Length == 1) return go;
                Transform t = go.transform.parent == null ? go.transform.Find(parts[1]) : null;
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { active = active };
            RectTransform from = (RectTransform)transform, to = (RectTransform)copy.transform;
            to.localPosition = from.localPosition;
            to.sizeDelta = from.sizeDelta;
            to.pivot = from.pivot;
            map[this] = copy;
            map[from] = to;
            foreach (Component c in components.Skip(1))
            {
                Component clone = c.CloneFor(copy);
                copy.components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in transform)
            {
                child.gameObject.CloneTree(map).transform.Attach(to);
            }
            return copy;
        }

        /// <summary>Runs Awake, OnEnable and OnDisable where the object's state asks for them.</summary>
        internal static void Refresh(GameObject go)
        {
            bool on = go.activeInHierarchy && !go.destroyed;
            foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>().ToArray())
            {
                m.SetLive(on);
            }
            foreach (Transform child in go.transform)
            {
                Refresh(child.gameObject);
            }
        }

        /// <summary>
        /// Neither this nor Component.DestroyNow calls OnDestroy: a script that was live gets only
        /// OnDisable, through SetLive, whereas Unity also calls OnDestroy on each awoken script.
        /// </summary>
        internal override void DestroyNow()
        {
            foreach (Transform t in transform.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.destroyed = true;
                all.Remove(t.gameObject);
                t.gameObject.components.ForEach(c => c.destroyed = true);
            }
            Refresh(this);
            transform.SetParent(null, false);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public Component GetComponent(string type) { return gameObject.GetComponent(type); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(transform, includeInactive, list);
            return list.ToArray();
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            list.AddRange(t.gameObject.components.OfType<T>());
            foreach (Transform child in t)
            {
                Collect(child, includeInactive, list);
            }
        }

        internal virtual Component CloneFor(GameObject go)
        {
            // MemberwiseClone shares reference-type fields such as lists with the original, where
            // Unity's Instantiate gives the clone its own copies of serialized fields.
            var c = (Component)MemberwiseClone();
            c.gameObject = go;
            return c;
        }

        internal override void DestroyNow()
        {
            destroyed = true;
            (this as MonoBehaviour)?.SetLive(false);
            gameObject.components.Remove(this);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
        public int childCount { get { return children.Count; } }

        /// <summary>
        /// worldPositionStays is ignored and localPosition never changes, where Unity with true
        /// recomputes it so the world position is kept.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Attach(p);
            GameObject.Refresh(gameObject);
        }

        /// <summary>Moves the transform under p without running the life cycle.</summary>
        internal void Attach(Transform p)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = p;
            if (p != null) p.children.Add(this);
        }

        public Transform GetChild(int index) { return children[index]; }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Transform FindChild(string path) { return Find(path); }

        /// <summary>
        /// An index past the last child throws here, and so does a transform without a parent;
        /// Unity accepts both.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(index, this);
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                (this as MonoBehaviour)?.SetLive(gameObject.activeInHierarchy);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, live;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            Engine.coroutines.Add(c);
            // Unity refuses to start a coroutine on an inactive object and logs an error; this
            // starts it and runs it to its first yield, and the next Resume drops it.
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            Engine.coroutines.Remove(routine);
        }

        internal void SetLive(bool goActive)
        {
            if (goActive && !awoken && !destroyed)
            {
                awoken = true;
                Call("Awake");
            }
            bool on = goActive && enabled && !destroyed;
            if (on == live) return;
            live = on;
            Call(on ? "OnEnable" : "OnDisable");
        }

        internal void Call(string method)
        {
            MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                m?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                // This and Coroutine.Step log a script exception as LogType.Error, so log handlers
                // see Error where Unity reports LogType.Exception.
                Debug.LogError(e.InnerException.ToString());
            }
        }

        internal override Component CloneFor(GameObject go)
        {
            var m = (MonoBehaviour)base.CloneFor(go);
            m.awoken = m.started = m.live = false;
            return m;
        }
    }

    public sealed class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal bool endOfFrame;
        internal int frame;

        /// <summary>Runs to the next yield; a yielded IEnumerator runs nested until it ends.</summary>
        internal void Step()
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                try
                {
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                    break;
                }
                if (top.Current is IEnumerator)
                {
                    stack.Push((IEnumerator)top.Current);
                    continue;
                }
                // Any other yielded value, a Coroutine from StartCoroutine included, waits one
                // frame here; Unity waits for a yielded Coroutine to finish.
                endOfFrame = top.Current is WaitForEndOfFrame;
                frame = Engine.frame;
                return;
            }
            Engine.coroutines.Remove(this);
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type) { this.type = type; }
    }

    public class CanvasGroup : Behaviour
    {
        /// <summary>
        /// Nothing reads this flag, so Buttons and Toggles below stay clickable, where Unity's
        /// CanvasGroup makes them non-interactable.
        /// </summary>
        public bool interactable { get; set; } = true;
    }
}
