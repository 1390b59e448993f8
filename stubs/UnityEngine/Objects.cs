// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform); renders nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string _name = "";
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object other) { return ReferenceEquals(this, other); }

        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        /// <summary>
        /// Only the name is returned here. Unity's Object.ToString adds the type in brackets after
        /// the name.
        /// </summary>
        public override string ToString() { return name; }

        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.name = name + "(Clone)";
            return copy;
        }

        public static Object Instantiate(Object original) { return Engine.Instantiate(original, null); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original, null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Instantiate(original, parent); }

        public static void Destroy(Object obj) { if (!ReferenceEquals(obj, null)) Engine.destroyQueue.Add(obj); }

        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            List<T> list = new List<T>();
            foreach (GameObject go in Engine.objects.ToArray())
                if (includeInactive ? go.root() != null : go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T) return go as T;
                foreach (Component c in go.components)
                    if (c is T && !c.destroyed) return c as T;
            }
            return null;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool isAsset;
        private readonly Transform _transform;
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            _transform = new Transform();
            _transform.go = this;
            components.Add(_transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get { return _transform; } }

        /// <summary>The scene root above this object, or null for a prefab.</summary>
        internal GameObject root()
        {
            Transform p = _transform.parentRaw;
            return p == null ? (isAsset ? null : this) : p.go.root();
        }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!active || destroyed) return false;
                Transform p = _transform.parentRaw;
                return p == null ? !isAsset : p.go.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            Engine.ChangeHierarchy(this, () => active = value);
        }

        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (activeInHierarchy) Engine.Activate(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t && !c.destroyed) return t;
            return default(T);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.active) return;
            foreach (Component c in go.components)
                if (c is T t && !c.destroyed) list.Add(t);
            foreach (Transform child in go.transform.children.ToArray())
                Collect(child.go, list, includeInactive);
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }

        public bool CompareTag(string t) { return go.tag == t; }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb && go.activeInHierarchy) Engine.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.Pending(this, methodName, time)); }
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        internal Transform parentRaw;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 lp = Vector3.zero, ls = Vector3.one;
        private Quaternion lr = Quaternion.identity;

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public bool IsChildOf(Transform other) { return ReferenceEquals(this, other) || (parentRaw != null && parentRaw.IsChildOf(other)); }

        public Transform parent
        {
            get { return parentRaw; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (ReferenceEquals(newParent, null) ? parentRaw == null : ReferenceEquals(newParent, parentRaw)) return;
            Vector3 p = position, s = lossyScale;
            Quaternion r = rotation;
            Engine.ChangeHierarchy(go, () =>
            {
                if (parentRaw != null) parentRaw.children.Remove(this);
                parentRaw = newParent;
                if (newParent != null) newParent.children.Add(this);
            });
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
                Vector3 ps = parentRaw == null ? Vector3.one : parentRaw.lossyScale;
                ls = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
            }
        }

        private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Vector3 position
        {
            get { return parentRaw == null ? lp : parentRaw.TransformPoint(lp); }
            set { lp = parentRaw == null ? value : parentRaw.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentRaw == null ? lr : parentRaw.rotation * lr; }
            set { lr = parentRaw == null ? value : Quaternion.Inverse(parentRaw.rotation) * value; }
        }

        public Vector3 lossyScale { get { return parentRaw == null ? ls : Vector3.Scale(parentRaw.lossyScale, ls); } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = lp + lr * Vector3.Scale(ls, p);
            return parentRaw == null ? inParent : parentRaw.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentRaw == null ? p : parentRaw.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(lr) * (inParent - lp);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.World ? translation : rotation * translation;
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) lr = lr * Quaternion.Euler(eulers);
            else rotation = Quaternion.Euler(eulers) * rotation;
        }
    }
}
