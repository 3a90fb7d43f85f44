// Stand-in for the Unity engine (UnityEngine): frame loop, Time, Resources, PlayerPrefs, Screen, Debug; Engine holds the hooks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

// Not Unity's: the hooks by which the example and tests play the engine's part.
public static partial class Engine
{
    internal class Timer { internal Object owner; internal double at; internal Action act; }
    internal const BindingFlags BF = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    internal static List<GameObject> objects = new();
    internal static List<MonoBehaviour> behaviours = new();
    internal static List<Coroutine> routines = new();
    internal static List<Timer> timers = new(), destroys = new();
    internal static Dictionary<string, Object> assets = new();
    static Dictionary<string, Action> scenes = new();
    static Dictionary<(Type, string), MethodInfo> methods = new();
    // Time in 1/60 s frames (scaled: times timeScale), so it cannot drift.
    internal static int frames, hold;
    internal static double scaled, step = 1, fixedT;
    internal static bool inFixed;
    internal static string scene = "", pending;
    public static string[] Layers = ("Default,TransparentFX,Ignore Raycast,,Water,UI" + new string(',', 26)).Split(',');
    public static void RegisterScene(string name, Action build) => scenes[name] = build;
    public static void RegisterAsset(string path, Object asset) => assets[path] = asset;
    public static GameObject CreatePrefab(string name) { var g = new GameObject(name); g.ToAsset(); return g; }
    public static void Run(float seconds) { for (int n = (int)Math.Ceiling(seconds * 60 - 1e-3); n > 0; n--) Step(); }
    /// <summary>
    /// Every frame lasts exactly 1/60 s times timeScale, unlike Unity's measured frame time; in
    /// order come Start on the first Tick, as many FixedUpdate steps as the scaled clock allows,
    /// Update, due Invoke timers, LateUpdate, due Destroy calls, then a pending scene load.
    /// </summary>
    public static void Step()
    {
        frames++; step = Time.timeScale; scaled += step;
        Tick(null);
        while (fixedT + Time.fixedDeltaTime <= scaled / 60 + 1e-6)
        {
            fixedT += Time.fixedDeltaTime; inFixed = true;
            Tick("FixedUpdate"); Physics.Simulate(Time.fixedDeltaTime); Pump(1);
            inFixed = false;
        }
        Tick("Update"); Pump(0);
        foreach (var t in timers.ToList()) if (scaled >= t.at - 1e-3 && timers.Remove(t) && t.owner) t.act();
        Tick("LateUpdate"); Pump(2);
        routines.RemoveAll(c => c.done);
        foreach (var t in destroys.ToList()) if (scaled >= t.at - 1e-3 && destroys.Remove(t)) DestroyNow(t.owner);
        if (pending != null) { var n = pending; pending = null; Load(n); }
    }
    public static void Reset()
    {
        pending = null;
        for (int i = 0; i < 3; i++) foreach (var g in objects.ToList()) if (g.transform.p is null) DestroyNow(g);
        objects.Clear(); behaviours.Clear(); routines.Clear(); timers.Clear(); destroys.Clear(); Physics.ignored.Clear();
        frames = hold = 0; scaled = fixedT = 0; step = 1; inFixed = false; scene = "";
        Time.timeScale = 1; Time.fixedDeltaTime = 0.02f; Screen.SetResolution(1920, 1080, true);
    }
    static void Tick(string n) { foreach (var m in behaviours.ToList()) m.Tick(n); }
    internal static IEnumerable<GameObject> Live() => objects.Where(g => g.activeInHierarchy);
    internal static IEnumerable<T> All<T>() => Live().SelectMany(g => g.comps.Prepend<object>(g)).OfType<T>();
    // A message by name, public or private, most derived first; exceptions are logged as in Unity.
    internal static object Call(MonoBehaviour m, string n, object arg)
    {
        var k = (m.GetType(), n);
        if (!methods.TryGetValue(k, out var f))
            for (var t = k.Item1; f == null && t != typeof(MonoBehaviour); t = t.BaseType)
                methods[k] = f = t.GetMethods(BF).FirstOrDefault(x => x.Name == n && x.GetParameters().Length < 2);
        if (f == null) return null;
        try { return f.Invoke(m, f.GetParameters().Length == 1 ? new[] { arg } : null); }
        catch (Exception e) { Debug.LogError(e is TargetInvocationException t ? t.InnerException : e); return null; }
    }
    internal static Coroutine Start(MonoBehaviour m, IEnumerator e)
    {
        if (e == null) return null;
        if (!m.gameObject.activeInHierarchy || m.gameObject.asset) { Debug.LogError("Coroutine couldn't be started: " + m.name + " is inactive"); return null; }
        var c = new Coroutine { owner = m, e = e };
        routines.Add(c); Resume(c); return c;
    }
    static void Resume(Coroutine c)
    {
        bool more = false;
        if (c.owner && c.owner.gameObject.activeInHierarchy) try { more = c.e.MoveNext(); } catch (Exception x) { Debug.LogError(x); }
        // The one waiting for it goes on at once.
        if (!more || c.done) { c.done = true; foreach (var p in routines.ToList()) if (p.wait == c && !p.done) Resume(p); return; }
        var y = c.e.Current;
        c.wait = y is IEnumerator ie ? Start(c.owner, ie) : y;
        c.frame = frames;
        c.until = y is WaitForSeconds w ? scaled + w.t * 60 : y is WaitForSecondsRealtime r ? frames + r.t * 60 : 0;
    }
    // Phase 0: after Update; 1: after a fixed step's physics; 2: end of frame.
    static void Pump(int ph) { foreach (var c in routines.ToList()) if (!c.done && Due(c, ph)) Resume(c); }
    static bool Due(Coroutine c, int ph) => c.wait switch
    {
        WaitForFixedUpdate => ph == 1,
        WaitForEndOfFrame => ph == 2,
        Coroutine k => ph == 0 && k.done,
        WaitForSecondsRealtime => ph == 0 && frames > c.frame && frames >= c.until - 1e-3,
        WaitForSeconds => ph == 0 && frames > c.frame && scaled >= c.until - 1e-3,
        _ => ph == 0 && frames > c.frame
    };
    internal static void DestroyNow(Object o)
    {
        if (!o) return;
        if (o is GameObject g)
        {
            var tree = g.Tree().ToList();
            foreach (var x in tree) foreach (var m in x.comps.OfType<MonoBehaviour>().ToList()) m.Sleep(true);
            foreach (var x in tree) { foreach (var c in x.comps.ToList()) Kill(c); x.dead = true; objects.Remove(x); }
            g.transform.p?.children.Remove(g.transform);
        }
        else if (o is Component c) { if (c is Transform) return; (c as MonoBehaviour)?.Sleep(true); Kill(c); c.gameObject.comps.Remove(c); }
        else o.dead = true;
    }
    static void Kill(Component c) { if (c is MonoBehaviour m) { if (m.awoken) m.Call("OnDestroy"); behaviours.Remove(m); } c.dead = true; }
    internal static void LoadLater(string n) { if (!scenes.ContainsKey(n)) throw new ArgumentException("Scene '" + n + "' couldn't be loaded: it is not registered"); pending = n; }
    static void Load(string n)
    {
        foreach (var g in objects.ToList()) if (g.transform.p is null && !g.keep) DestroyNow(g);
        scene = n; hold++;
        try { scenes[n](); } finally { hold--; }
        foreach (var g in objects.ToList()) if (g.transform.p is null) g.WakeTree();
    }
}

public static partial class Time
{
    public static float timeScale { get; set; } = 1f;
    public static float fixedDeltaTime { get; set; } = 0.02f;
    public static int frameCount => Engine.frames;
    public static float deltaTime => Engine.inFixed ? fixedDeltaTime : (float)(Engine.step / 60);
    /// <summary>
    /// Always 1/60 here, whereas Unity reports the real duration of the last frame.
    /// </summary>
    public static float unscaledDeltaTime => 1f / 60;
    public static float time => (float)(Engine.scaled / 60);
    public static float unscaledTime => Engine.frames / 60f;
    /// <summary>
    /// Counts frames at 1/60 s each, unlike Unity, which reads wall-clock time since startup.
    /// </summary>
    public static float realtimeSinceStartup => Engine.frames / 60f;
}

public static partial class Debug
{
    public static void Log(object message) => Console.Out.WriteLine(message);
    public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + message);
    /// <summary>
    /// Prints to standard output with a prefix, unlike Unity, which sends messages to its console
    /// and log.
    /// </summary>
    public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);
}

public static partial class Resources
{
    /// <summary>
    /// Only paths given to Engine.RegisterAsset are found, by exact string; Unity loads from
    /// Resources folders in the project.
    /// </summary>
    public static Object Load(string path) => Engine.assets.TryGetValue(path, out var a) ? a : null;
    public static Object Load(string path, Type systemTypeInstance) { var a = Load(path); return systemTypeInstance.IsInstanceOfType(a) ? a : null; }
    public static T Load<T>(string path) where T : Object => Load(path) as T;
}

public static partial class Screen
{
    public static int width { get; private set; } = 1920;
    public static int height { get; private set; } = 1080;
    /// <summary>
    /// fullscreen is ignored in this stub; Unity applies it as well.
    /// </summary>
    public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
}

// Kept in the file at FilePath (escaped "type key value" lines), written on each change; memory only when null.
public static partial class PlayerPrefs
{
    static Dictionary<string, object> d = new();
    static string path;
    static readonly CultureInfo C = CultureInfo.InvariantCulture;
    public static string FilePath
    {
        get => path;
        set
        {
            path = value; d.Clear();
            if (value != null && File.Exists(value))
                foreach (var p in File.ReadAllLines(value).Select(l => l.Split('\t')).Where(p => p.Length == 3))
                {
                    var v = Uri.UnescapeDataString(p[2]);
                    d[Uri.UnescapeDataString(p[1])] = p[0] == "i" ? int.Parse(v, C) : p[0] == "f" ? float.Parse(v, C) : v;
                }
        }
    }
    /// <summary>
    /// Each change is written to the file at once, whereas Unity writes PlayerPrefs to disk on Save
    /// or on quit.
    /// </summary>
    static void Put(string k, object v) { d[k] = v; Save(); }
    public static void Save()
    {
        if (path == null) return;
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        File.WriteAllLines(path, d.Select(p => (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(Convert.ToString(p.Value, C))));
    }
    public static void SetInt(string key, int value) => Put(key, value);
    public static void SetFloat(string key, float value) => Put(key, value);
    public static void SetString(string key, string value) => Put(key, value ?? "");
    public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
    public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
    public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
    static T Get<T>(string k, T v) => d.TryGetValue(k, out var o) && o is T t ? t : v;
    public static bool HasKey(string key) => d.ContainsKey(key);
    public static void DeleteKey(string key) { d.Remove(key); Save(); }
    public static void DeleteAll() { d.Clear(); Save(); }
}
