// Stand-in for Unity's UnityEngine.GameObject: components, activation, layer/tag, scene membership,
// GetComponent(InChildren), AddComponent, SendMessage and Find.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Engine.SceneData scene;   // set on roots only; null for assets
        internal readonly bool isAsset;
        bool m_Active = true;

        /// <summary>
        /// Any int is kept as the layer here. Unity accepts only layers 0 to 31 and logs an error
        /// for any other value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here. Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false)
        {
            Engine.PlaceRoot(this, Engine.CreationScene());
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            isAsset = Engine.InAssetMode;
            Engine.Attach(this, rect ? new RectTransform() : new Transform());
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)components[0]; } }

        public bool activeSelf { get { return m_Active; } }

        public bool activeInHierarchy
        {
            get { var p = transform.parentT; return m_Active && (p is null || p.go.activeInHierarchy); }
        }

        internal void SetActiveRaw(bool value) { m_Active = value; }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            Engine.RefreshTree(this);
        }

        internal GameObject Root { get { var t = transform; while (!(t.parentT is null)) t = t.parentT; return t.go; } }
        internal Engine.SceneData Scene { get { return Root.scene; } }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default(T);
        }

        internal T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default(T);
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (var child in transform.children)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                Engine.MakeRect(this);
                return transform;
            }
            if (typeof(UI.Graphic).IsAssignableFrom(type)) Engine.MakeRect(this);
            var c = (Component)Activator.CreateInstance(type, true);
            Engine.Attach(this, c);
            if (c is MonoBehaviour) Engine.RefreshTree(this, false);
            return c;
        }

        /// <summary>Calls the method on every MonoBehaviour of this object that has it, as Unity does.</summary>
        public void SendMessage(string methodName, object value)
        {
            if (activeInHierarchy && !Deliver(methodName, value))
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal bool Deliver(string methodName, object value)
        {
            bool received = false;
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.destroyed) continue;
                MethodInfo m = Engine.FindMethod(c.GetType(), methodName, value);
                if (m == null) continue;
                received = true;
                Engine.Invoke(mb, m, new[] { value });
            }
            return received;
        }

        /// <summary>The first active object of that name in the loaded scenes.</summary>
        public static GameObject Find(string name)
        {
            foreach (var root in Engine.SceneRoots())
            {
                var found = FindActive(root, name);
                if (found != null) return found;
            }
            return null;
        }

        static GameObject FindActive(GameObject go, string name)
        {
            if (!go.activeSelf) return null;
            if (go.name == name) return go;
            foreach (var child in go.transform.children)
            {
                var found = FindActive(child.gameObject, name);
                if (found != null) return found;
            }
            return null;
        }
    }
}
