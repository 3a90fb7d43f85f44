// Stand-in for the Unity engine (UnityEngine): Animator, Camera, CanvasGroup, Renderer, audio, assets, curves, attributes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

// Parameters are kept to be read back; a trigger or Play makes that name the current state.
public partial class Animator : Behaviour
{
    public bool applyRootMotion;
    Dictionary<int, object> values = new();
    Dictionary<int, int> counts = new();
    List<(string trigger, AnimationEvent e)> events = new();
    string state = "";
    static Dictionary<int, string> names = new();
    // FNV-1a, stable across runs.
    public static int StringToHash(string name) { uint h = 2166136261; foreach (char c in name) h = (h ^ c) * 16777619; names[(int)h] = name; return (int)h; }
    public void SetTrigger(string name) => SetTrigger(StringToHash(name));
    public void SetTrigger(int id)
    {
        counts[id] = counts.GetValueOrDefault(id) + 1;
        if (!names.TryGetValue(id, out var n)) return;
        Play(n);
        foreach (var (t, e) in events)
            if (t == n) Engine.timers.Add(new Engine.Timer { owner = this, at = Engine.scaled + e.time * 60, act = () => { if (enabled && gameObject.activeInHierarchy) SendMessage(e.functionName); } });
    }
    public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
    /// <summary>
    /// Does nothing here; in Unity it clears a trigger that is set but not yet consumed.
    /// </summary>
    public void ResetTrigger(int id) { }
    // Not Unity's: how many times a trigger was set.
    public int TriggerCount(string name) => counts.GetValueOrDefault(StringToHash(name));
    public void SetBool(string name, bool value) => values[StringToHash(name)] = value;
    public void SetBool(int id, bool value) => values[id] = value;
    public void SetFloat(string name, float value) => values[StringToHash(name)] = value;
    public void SetFloat(int id, float value) => values[id] = value;
    public void SetInteger(string name, int value) => values[StringToHash(name)] = value;
    public void SetInteger(int id, int value) => values[id] = value;
    public bool GetBool(string name) => Get<bool>(StringToHash(name));
    public bool GetBool(int id) => Get<bool>(id);
    public float GetFloat(string name) => Get<float>(StringToHash(name));
    public float GetFloat(int id) => Get<float>(id);
    public int GetInteger(string name) => Get<int>(StringToHash(name));
    public int GetInteger(int id) => Get<int>(id);
    T Get<T>(int id) => values.TryGetValue(id, out var v) && v is T t ? t : default;
    public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => state = stateName;
    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state);
    // Not Unity's: a clip's event; setting the trigger sends e.functionName here after e.time (scaled).
    public void AddEvent(string trigger, AnimationEvent e) => events.Add((trigger, e));
}

public struct AnimatorStateInfo
{
    readonly string n;
    internal AnimatorStateInfo(string n) => this.n = n;
    /// <summary>
    /// Only the exact state name matches here; Unity also accepts the full path with the layer
    /// name.
    /// </summary>
    public bool IsName(string name) => n == name;
}

[Serializable]
public partial class AnimationEvent
{
    public string functionName;
    public float time;
}

public partial class Camera : Behaviour
{
    public float fieldOfView = 60f;
    public static Camera main => Engine.All<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
}

public partial class CanvasGroup : Behaviour
{
    public float alpha = 1f;
    public bool interactable = true, blocksRaycasts = true;
}

public partial class Renderer : Behaviour
{
    /// <summary>
    /// Always true here; in Unity it is true only while some camera renders the object.
    /// </summary>
    public bool isVisible => true;
}

// A device: what it plays is printed as "[audio] NAME".
public partial class AudioSource : Behaviour
{
    public AudioClip clip;
    public void Play() => Out(clip);
    public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => Out(clip);
    public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) => Out(clip);
    static void Out(AudioClip c) { if (c) Console.Out.WriteLine("[audio] " + c.name); }
}

public partial class AudioClip : Object
{
    public static AudioClip Create(string name, int lengthSamples = 1, int channels = 1, int frequency = 44100, bool stream = false) => new AudioClip { name = name };
}

public partial class Sprite : Object { }

public partial class TextAsset : Object
{
    public TextAsset(string text = "") => this.text = text;
    public string text { get; }
    public override string ToString() => text;
}

public partial class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    /// <summary>
    /// Only the constructor runs here; Unity also calls the new instance's Awake and OnEnable.
    /// </summary>
    public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
}

[Serializable]
public partial class Gradient { }

public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

[Serializable]
public partial struct Keyframe
{
    public float time, value, inTangent, outTangent;
    public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
}

[Serializable]
public partial class AnimationCurve
{
    public Keyframe[] keys;
    public WrapMode preWrapMode, postWrapMode;
    public AnimationCurve(params Keyframe[] keys) => this.keys = keys;
}

[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
public class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8f) { } }
public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute { public RequireComponent(Type type, Type type2 = null, Type type3 = null) { } }
