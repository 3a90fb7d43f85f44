// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Transform, Behaviour, MonoBehaviour, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine;

public partial class Object
{
    string _name;
    internal bool dead;
    public string name { get => this is Component c ? c.gameObject._name : _name; set { if (this is Component c) c.gameObject._name = value; else _name = value; } }
    static bool Null(Object o) => o is null || o.dead;
    public static bool operator ==(Object a, Object b) => Null(a) ? Null(b) : (object)a == b;
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !Null(o);
    public override bool Equals(object o) => o is Object x ? this == x : o is null && dead;
    public override int GetHashCode() => base.GetHashCode();
    public static T Instantiate<T>(T original) where T : Object => Clone(original, null, null, default);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, null, default);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object => Clone(original, parent, position, rotation);
    public static void Destroy(Object obj, float t = 0f) { if (obj) Engine.destroys.Add(new Engine.Timer { owner = obj, at = Engine.scaled + t * 60 }); }
    /// <summary>
    /// A child is handled by marking its root as kept; Unity only accepts root objects and warns
    /// for any other.
    /// </summary>
    public static void DontDestroyOnLoad(Object target)
    {
        var t = (target as GameObject)?.transform ?? (target as Component)?.transform;
        while (t?.p is not null) t = t.p;
        if (t) t.gameObject.keep = true;
    }
    public static T FindObjectOfType<T>() where T : Object => Engine.All<T>().FirstOrDefault();
    public static Object FindObjectOfType(Type type) => Engine.All<Object>().FirstOrDefault(type.IsInstanceOfType);
    public static T[] FindObjectsOfType<T>() where T : Object => Engine.All<T>().ToArray();

    // As Unity copies: serialized fields (public, [SerializeField], all of engine types'), plain [Serializable] objects deep.
    static Dictionary<Object, Object> map;
    static T Clone<T>(T o, Transform parent, Vector3? pos, Quaternion rot) where T : Object
    {
        // Any other Object is copied shallowly by MemberwiseClone, so its reference fields stay
        // shared, unlike Unity's serialized copy.
        if (o is not GameObject && o is not Component) { var k = (Object)o.MemberwiseClone(); k.name += "(Clone)"; return (T)k; }
        var src = (o as GameObject)?.transform ?? (o as Component).transform;
        map = new();
        Transform t;
        Engine.hold++;
        try
        {
            t = Copy(src);
            foreach (var p in map) if (p.Key is Component a && a is not Transform) Fields(a, (Component)p.Value);
            t.gameObject.name += "(Clone)";
            if (parent) t.SetParent(parent, false);
            else { t.position = src.position; t.rotation = src.rotation; }
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot; }
        }
        finally { Engine.hold--; }
        t.gameObject.WakeTree();
        return (T)map[o];
    }
    static Transform Copy(Transform a)
    {
        var s = a.gameObject;
        var g = new GameObject(s.name) { tag = s.tag, layer = s.layer, active = s.active };
        var b = g.transform;
        b.localPosition = a.localPosition; b.localRotation = a.localRotation; b.localScale = a.localScale;
        map[s] = g; map[a] = b;
        foreach (var c in s.comps) if (c is not Transform) g.Attach((Component)(map[c] = (Component)Activator.CreateInstance(c.GetType(), true)));
        foreach (var c in a.children) { var k = Copy(c); k.p = b; b.children.Add(k); }
        return b;
    }
    static void Fields(Component a, Component b)
    {
        if (a is Behaviour x) ((Behaviour)b).enabled = x.enabled;
        for (var t = a.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) Fields(t, a, b, 0);
    }
    static void Fields(Type t, object a, object b, int d)
    {
        foreach (var f in t.GetFields(Engine.BF))
            if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Namespace?.StartsWith("UnityEngine") == true) && Ser(f.FieldType))
                f.SetValue(b, Dup(f.GetValue(a), d));
    }
    static bool Ser(Type t) => t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsArray ? Ser(t.GetElementType())
        : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? Ser(t.GetGenericArguments()[0])
        : t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System") && !typeof(Delegate).IsAssignableFrom(t));
    static object Dup(object v, int d)
    {
        if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
        if (v is null || v is string || v.GetType().IsValueType || d > 9) return v;
        if (v is Array a) { var r = (Array)a.Clone(); for (int i = 0; i < a.Length; i++) r.SetValue(Dup(a.GetValue(i), d), i); return r; }
        var t = v.GetType();
        if (v is IList l) { var r = (IList)Activator.CreateInstance(t); foreach (var e in l) r.Add(Dup(e, d)); return r; }
        var k = RuntimeHelpers.GetUninitializedObject(t);
        t.GetConstructor(Engine.BF, Type.EmptyTypes)?.Invoke(k, null);
        for (; t != typeof(object); t = t.BaseType) Fields(t, v, k, d + 1);
        return k;
    }
}

public sealed partial class GameObject : Object
{
    internal List<Component> comps = new();
    internal bool active = true, asset, keep;
    public string tag = "Untagged";
    public int layer;
    public Transform transform { get; }
    public GameObject gameObject => this;
    public GameObject(string name = "New Game Object") { this.name = name; Attach(transform = new Transform()); Engine.objects.Add(this); }
    public bool activeSelf => active;
    public bool activeInHierarchy => active && (transform.p is null || transform.p.gameObject.activeInHierarchy);
    public void SetActive(bool value) { if (active == value) return; bool was = activeInHierarchy; active = value; Changed(was); }
    internal void Changed(bool was) { if (activeInHierarchy != was) foreach (var g in Tree().ToList()) foreach (var m in g.comps.OfType<MonoBehaviour>().ToList()) if (was) m.Sleep(true); else m.Wake(); }
    internal void WakeTree() => Changed(false);
    internal IEnumerable<GameObject> Tree() => transform.children.ToList().SelectMany(c => c.gameObject.Tree()).Prepend(this);
    internal void ToAsset() { foreach (var g in Tree()) { g.asset = true; Engine.objects.Remove(g); } }
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    /// <summary>
    /// RequireComponent is not honoured here; Unity adds the required components first.
    /// </summary>
    public Component AddComponent(Type componentType) { var c = (Component)Activator.CreateInstance(componentType, true); Attach(c); (c as MonoBehaviour)?.Wake(); return c; }
    internal void Attach(Component c) { c.gameObject = this; comps.Add(c); }
    public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
    public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);
    public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
    public T GetComponentInChildren<T>(bool includeInactive = false) => Tree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.comps.OfType<T>()).FirstOrDefault();
    public bool CompareTag(string tag) => this.tag == tag;
    /// <summary>
    /// A name that no component defines is ignored silently; Unity's default RequireReceiver option
    /// logs an error.
    /// </summary>
    public void SendMessage(string methodName, object value = null) { if (activeInHierarchy && !asset) foreach (var m in comps.OfType<MonoBehaviour>().ToList()) m.Call(methodName, value); }
    /// <summary>
    /// Matches the whole name only; Unity also treats a name containing '/' as a path.
    /// </summary>
    public static GameObject Find(string name) => Engine.Live().FirstOrDefault(g => g.name == name);
    /// <summary>
    /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
    /// </summary>
    public static GameObject FindGameObjectWithTag(string tag) => Engine.Live().FirstOrDefault(g => g.tag == tag);
    public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Live().Where(g => g.tag == tag).ToArray();
}

public partial class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag { get => gameObject.tag; set => gameObject.tag = value; }
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public Component GetComponent(Type type) => gameObject.GetComponent(type);
    public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
    public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
}

public partial class Transform : Component
{
    internal Transform p;
    internal List<Transform> children = new();
    public Vector3 localPosition, localScale = Vector3.one;
    public Quaternion localRotation = Quaternion.identity;
    public Transform parent { get => p; set => SetParent(value); }
    public void SetParent(Transform parent, bool worldPositionStays = true)
    {
        bool was = gameObject.activeInHierarchy;
        Vector3 pos = position; Quaternion rot = rotation;
        p?.children.Remove(this);
        (p = parent)?.children.Add(this);
        if (worldPositionStays) { position = pos; rotation = rot; }
        if (parent?.gameObject.asset == true) gameObject.ToAsset();
        gameObject.Changed(was);
    }
    public Vector3 position { get => p is null ? localPosition : p.TransformPoint(localPosition); set => localPosition = p is null ? value : p.InverseTransformPoint(value); }
    public Quaternion rotation { get => p is null ? localRotation : p.rotation * localRotation; set => localRotation = p is null ? value : Quaternion.Inverse(p.rotation) * value; }
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 lossyScale => p is null ? localScale : Vector3.Scale(p.lossyScale, localScale);
    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;
    public Vector3 TransformPoint(Vector3 position) { var v = localPosition + localRotation * Vector3.Scale(localScale, position); return p is null ? v : p.TransformPoint(v); }
    public Vector3 InverseTransformPoint(Vector3 position)
    {
        var v = Quaternion.Inverse(localRotation) * ((p is null ? position : p.InverseTransformPoint(position)) - localPosition);
        return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
    }
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    /// <summary>
    /// Looks only at direct children with that exact name; Unity also accepts a path such as "a/b".
    /// </summary>
    public Transform Find(string name) => children.Find(c => c.name == name);
}

public partial class Behaviour : Component
{
    bool on = true;
    public bool enabled { get => on; set { if (on == value) return; on = value; if (this is MonoBehaviour m) { if (value) m.Wake(); else m.Sleep(false); } } }
}

public partial class MonoBehaviour : Behaviour
{
    internal bool awoken, live, started;
    // Awake at first activation (even if disabled), then OnEnable; not while a scene builds, not on prefab assets.
    internal void Wake()
    {
        if (Engine.hold > 0 || dead || gameObject.asset || !gameObject.activeInHierarchy) return;
        if (!awoken) { awoken = true; Engine.behaviours.Add(this); Call("Awake"); if (dead || !gameObject.activeInHierarchy) return; }
        if (enabled && !live) { live = true; Call("OnEnable"); }
    }
    internal void Sleep(bool stop) { if (live) { live = false; Call("OnDisable"); } if (stop) StopAllCoroutines(); }
    // An object destroyed before its first frame (a second SaveController) gets no Start.
    internal void Tick(string n) { if (!live) return; if (!started) { started = true; if (!Engine.destroys.Exists(t => t.at <= Engine.scaled + 1e-3 && (ReferenceEquals(t.owner, this) || ReferenceEquals(t.owner, gameObject)))) Call("Start"); } if (n != null && live) Call(n); }
    internal object Call(string n, object arg = null) => Engine.Call(this, n, arg);
    public Coroutine StartCoroutine(IEnumerator routine) => Engine.Start(this, routine);
    public Coroutine StartCoroutine(string methodName, object value = null) => Engine.Start(this, Call(methodName, value) as IEnumerator);
    public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
    public void StopCoroutine(IEnumerator routine) => Stop(routine);
    public void StopAllCoroutines() => Stop(null);
    void Stop(IEnumerator e) { foreach (var c in Engine.routines) if (ReferenceEquals(c.owner, this) && (e == null || c.e == e)) c.done = true; }
    public void Invoke(string methodName, float time) => Engine.timers.Add(new Engine.Timer { owner = this, at = Engine.scaled + time * 60, act = () => Call(methodName) });
    public void CancelInvoke() => Engine.timers.RemoveAll(t => ReferenceEquals(t.owner, this));
}

public class YieldInstruction { }
public sealed class Coroutine : YieldInstruction { internal MonoBehaviour owner; internal IEnumerator e; internal object wait; internal double until; internal int frame; internal bool done; }
public sealed class WaitForSeconds : YieldInstruction { internal float t; public WaitForSeconds(float seconds) => t = seconds; }
public class WaitForSecondsRealtime : YieldInstruction { internal float t; public WaitForSecondsRealtime(float time) => t = time; }
public sealed class WaitForEndOfFrame : YieldInstruction { }
public sealed class WaitForFixedUpdate : YieldInstruction { }
