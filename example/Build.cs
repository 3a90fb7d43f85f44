using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Helpers that the scene builders share: they make objects the way Unity's editor would.
public static class Build
{
    public static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        return Go(name, parent, active).AddComponent<T>();
    }

    public static Text Text(string name, Transform parent, string text = "")
    {
        var t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    public static Button Button(string name, Transform parent, UnityAction onClick)
    {
        var b = Add<Button>(name, parent);
        b.onClick.AddListener(onClick);
        return b;
    }

    public static CanvasGroup Panel(string name, Transform parent, bool active = true)
    {
        return Add<CanvasGroup>(name, parent, active);
    }
}
