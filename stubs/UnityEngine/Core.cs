// Stand-in for the Unity engine's object model: Object, GameObject, Component, Transform, Behaviour and
// MonoBehaviour, with the engine rules the game's scripts rely on (destroyed objects equal null, Destroy at the
// end of the frame, Instantiate deep-clones a hierarchy, messages found by name, Invoke and coroutines).
// The host (example, tests) builds scenes in code and steps frames through Host (Host.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type t) { } public RequireComponent(Type t, Type u) { } }
    [AttributeUsage(AttributeTargets.Class)] public class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; public int order; }

    public class Object
    {
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] internal bool m_DestroyQueued;
        [NonSerialized] private string m_Name;
        static int s_NextId = 1;
        [NonSerialized] private int m_Id = s_NextId++;

        public virtual string name { get { return m_Name ?? ""; } set { m_Name = value; } }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && m_Destroyed;
        public override int GetHashCode() => m_Id;
        public override string ToString() => name;

        public static void Destroy(Object obj) { Destroy(obj, 0); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj) || obj.m_DestroyQueued) return;
            if (t <= 0) { obj.m_DestroyQueued = true; Host.QueueDestroy(obj, -1); }
            else Host.QueueDestroy(obj, Time.time + t);
        }
        public static void DontDestroyOnLoad(Object obj) { GameObject g = obj as GameObject ?? (obj as Component)?.gameObject; if (g != null) g.transform.root.gameObject.m_DontDestroy = true; }

        public static T Instantiate<T>(T original) where T : Object => (T)Host.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Host.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldSpace) where T : Object => (T)Host.Clone(original, parent, worldSpace, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Host.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Host.Clone(original, parent, true, position, rotation);

        public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));
        public static Object[] FindObjectsOfType(Type t)
        {
            var list = new List<Object>();
            foreach (GameObject g in Host.Objects)
            {
                if (!g.activeInHierarchy) continue;
                if (t.IsInstanceOfType(g)) list.Add(g);
                foreach (Component c in g.m_Components) if (t.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) list.Add(c);
            }
            Array arr = Array.CreateInstance(t, list.Count);
            for (int i = 0; i < list.Count; i++) arr.SetValue(list[i], i);
            return (Object[])arr;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> m_Components = new List<Component>();
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal bool m_DontDestroy;
        [NonSerialized] internal bool m_Asset;
        public int layer;
        public string tag = "Untagged";

        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool register)
        {
            this.name = name;
            var t = new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            if (register) Host.Register(this);
        }

        public Transform transform => (Transform)m_Components[0];
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && !m_Destroyed && !m_Asset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            m_ActiveSelf = value;
            Host.RefreshActivation(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t)
        {
            if (t == typeof(Transform)) return transform;
            var c = (Component)Activator.CreateInstance(t);
            c.m_GameObject = this;
            Host.FillSerializedCollections(c);
            m_Components.Add(c);
            Host.RefreshComponent(c);
            return c;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type t) { foreach (Component c in m_Components) if (t.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)transform.FindInChildren(typeof(T), includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var l = new List<T>(); transform.CollectInChildren(l, includeInactive); return l.ToArray(); }
        public T GetComponentInParent<T>() { for (Transform t = transform; t != null; t = t.parent) { Component c = t.gameObject.GetComponent(typeof(T)); if (c != null) return (T)(object)c; } return default; }

    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set { if (m_Enabled == value) return; m_Enabled = value; Host.RefreshComponent(this); }
        }
        public bool isActiveAndEnabled => m_Enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class Coroutine : YieldInstruction
    {
        internal IEnumerator m_Routine;
        internal float m_WaitUntil;
        internal bool m_NextFrame, m_Done;
        internal MonoBehaviour m_Owner;
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken, m_Started, m_On;
        [NonSerialized] internal List<Coroutine> m_Coroutines = new List<Coroutine>();
        [NonSerialized] internal List<(string name, float at)> m_Invokes = new List<(string, float)>();


        public static void print(object message) => Debug.Log(message);

        public void Invoke(string methodName, float time) { m_Invokes.Add((methodName, Time.time + Math.Max(0, time))); }
        public void CancelInvoke() { m_Invokes.Clear(); }
        public bool IsInvoking(string methodName) => m_Invokes.Any(i => i.name == methodName);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (!gameObject.activeInHierarchy) throw new Exception("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
            var co = new Coroutine { m_Owner = this };
            co.m_Routine = routine;
            m_Coroutines.Add(co);
            Host.Advance(co);
            return co;
        }
        public void StopCoroutine(Coroutine co) { if (co == null) return; co.m_Done = true; m_Coroutines.Remove(co); }
        public void StopAllCoroutines() { foreach (Coroutine c in m_Coroutines) c.m_Done = true; m_Coroutines.Clear(); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T));
    }

    public sealed class Transform : Component
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal List<Transform> m_Children = new List<Transform>();
        [SerializeField] private Vector3 m_LocalPosition;
        [SerializeField] private Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] private Vector3 m_LocalScale = Vector3.one;

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation;
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            p?.m_Children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
            if (gameObject != null) Host.RefreshActivation(gameObject);
        }
        public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount => m_Children.Count;
        public Transform GetChild(int i) => m_Children[i];
        public Transform Find(string n) => m_Children.FirstOrDefault(c => c.name == n);

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);
        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, l = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : l.x / s.x, s.y == 0 ? 0 : l.y / s.y, s.z == 0 ? 0 : l.z / s.z);
        }

        internal Component FindInChildren(Type t, bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) return null;
            Component c = gameObject.GetComponent(t);
            if (c != null) return c;
            foreach (Transform ch in m_Children) { c = ch.FindInChildren(t, includeInactive); if (c != null) return c; }
            return null;
        }
        internal void CollectInChildren<T>(List<T> into, bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) return;
            into.AddRange(gameObject.GetComponents<T>());
            foreach (Transform ch in m_Children) ch.CollectInChildren(into, includeInactive);
        }
    }
}
