// Stand-in for Unity's UI components (UnityEngine.UI and CanvasGroup), which hold their state and draw nothing:
// Graphic, Text, Image, RawImage, Selectable, Button, Toggle (onValueChanged) and ToggleGroup, Slider,
// InputField, Scrollbar.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        /// <summary>
        /// Gives null when no material is set, unlike Unity, which then returns the graphic's
        /// default material.
        /// </summary>
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        /// <summary>The placeholder sprites have no pixel size, so the rect keeps its size.</summary>
        public void SetNativeSize() { }
    }

    public class RawImage : Graphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0, 0, 1, 1);

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Image m_Image;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Animator animator { get { return GetComponent<Animator>(); } }

        /// <summary>The target graphic; by default the Image on the same object, as the editor sets it.</summary>
        public Image image { get { return m_Image != null ? m_Image : GetComponent<Image>(); } set { m_Image = value; } }
    }

    /// <summary>
    /// Has no onClick event here, unlike Unity's Button, so no click listener can be added.
    /// </summary>
    public class Button : Selectable
    {
    }

    public class Toggle : Selectable
    {
        /// <summary>
        /// Listeners can only be added and invoked here, unlike Unity's event, which can also
        /// remove them.
        /// </summary>
        public sealed class ToggleEvent
        {
            readonly List<Action<bool>> listeners = new List<Action<bool>>();
            public void AddListener(Action<bool> call) { listeners.Add(call); }
            public void Invoke(bool value) { foreach (var call in listeners.ToArray()) call(value); }
        }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        readonly ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleGroup group { get { return m_Group; } set { m_Group = value; } }
        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } }

        /// <summary>A change raises onValueChanged at once; turning a grouped toggle on first turns the group's other
        /// active toggles off (each raising its own).</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            // Any grouped toggle can be turned off here, unlike Unity, which keeps a toggle on
            // when it is the group's last one on and the group does not allow switching off.
            set
            {
                if (value == m_IsOn) return;
                m_IsOn = value;
                if (value && m_Group != null)
                    foreach (var t in m_Group.Toggles()) if (t != this) t.isOn = false;
                m_OnValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal List<Toggle> Toggles()
        {
            var list = new List<Toggle>();
            foreach (var mb in Engine.behaviours)
                if (mb is Toggle t && t.group == this && t.isActiveAndEnabled) list.Add(t);
            return list;
        }

        public void SetAllTogglesOff() { foreach (var t in Toggles()) t.isOn = false; }
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_Value;
        /// <summary>Kept within the default range 0..1.</summary>
        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] float m_Value;
        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}
