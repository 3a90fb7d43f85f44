// Stand-in for the Unity engine (UnityEngine.UI): plain UI state; the caller clicks with onClick.Invoke().
using UnityEngine.Events;

namespace UnityEngine.UI;

public partial class Graphic : MonoBehaviour { public Color color = Color.white; }

public partial class Text : Graphic { public string text = ""; }

public partial class Image : Graphic
{
    public Sprite sprite;
    Sprite over;
    public Sprite overrideSprite { get => over ? over : sprite; set => over = value; }
    public float fillAmount = 1f;
}

public partial class Selectable : MonoBehaviour { public bool interactable = true; }

public partial class Button : Selectable
{
    public ButtonClickedEvent onClick = new();
    public class ButtonClickedEvent : UnityEvent { }
}

public partial class Slider : Selectable
{
    float v;
    public float minValue, maxValue = 1f;
    /// <summary>
    /// Setting value only clamps here; Unity's Slider also raises onValueChanged.
    /// </summary>
    public float value { get => v; set => v = Mathf.Clamp(value, minValue, maxValue); }
}

// Setting value raises onValueChanged when it changes.
public partial class Dropdown : Selectable
{
    int v;
    public DropdownEvent onValueChanged = new();
    public int value { get => v; set { if (v == value) return; v = value; onValueChanged.Invoke(v); } }
    public class DropdownEvent : UnityEvent<int> { }
}
