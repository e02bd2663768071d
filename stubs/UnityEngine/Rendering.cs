// Stand-in for Unity's rendering and animation components, which hold their values and draw nothing:
// Renderer (SpriteRenderer, MeshRenderer), Material, Sprite, Texture, Animator (remembers its parameters and
// the state last played; no clip runs, but a state's clip may show or hide objects and send its animation event),
// RuntimeAnimatorController and ParticleSystem.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object { }

    public class Sprite : Object { }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    /// <summary>A controller, reduced to what the scene's clips do: playing a state whose name starts with a clip's
    /// state sets the clip's object active or inactive, or sends the clip's animation event (a method name) to the
    /// Animator's object. Placeholders have no clips.</summary>
    public class RuntimeAnimatorController : Object
    {
        public readonly List<(string state, GameObject target, bool active)> clips = new List<(string, GameObject, bool)>();
        public readonly List<(string state, string method)> events = new List<(string, string)>();
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] int m_SortingOrder;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] Material m_Material;
        bool instanced;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }

        /// <summary>This renderer's own material: a copy of the shared one, made on first use as in Unity.</summary>
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    var shared = m_Material;
                    m_Material = new Material { name = shared == null ? "Default-Material (Instance)" : shared.name + " (Instance)" };
                    if (shared != null) m_Material.color = shared.color;
                    instanced = true;
                }
                return m_Material;
            }
            set { m_Material = value; instanced = true; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController m_Controller;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }

        /// <summary>The state last played (for the player to read); null before any Play.</summary>
        public string playedState { get; private set; }

        public bool GetBool(string name) { return bools.TryGetValue(name, out bool value) && value; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public void Play(string stateName)
        {
            playedState = stateName;
            if (m_Controller == null) return;
            foreach (var clip in m_Controller.clips)
                if (stateName.StartsWith(clip.state, System.StringComparison.Ordinal) && clip.target) clip.target.SetActive(clip.active);
            foreach (var clip in m_Controller.events)
                if (stateName.StartsWith(clip.state, System.StringComparison.Ordinal)) gameObject.SendMessage(clip.method, null);
        }

        public void Play(string stateName, int layer, float normalizedTime) { Play(stateName); }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
