// Stand-in for Unity's UnityEngine.Component, Behaviour, Transform and RectTransform: the hierarchy, local and
// world position/scale/euler (translation and scale only, as 2D needs), SetParent, GetChild, Find.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal long order;   // creation order

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour) Engine.RefreshTree(go, false);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return this is MonoBehaviour mb ? mb.onEnabled : m_Enabled && go.activeInHierarchy && !go.isAsset; }
        }
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Vector3 localScl = Vector3.one;
        internal Vector3 localEuler;

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }

        internal Vector3 lossyScale
        {
            get
            {
                Vector3 s = localScl;
                for (var p = parentT; p != null; p = p.parentT) s = Scale(s, p.localScl);
                return s;
            }
        }

        public Vector3 position
        {
            get { return parentT == null ? localPos : parentT.TransformPoint(localPos); }
            set { localPos = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Vector3 eulerAngles
        {
            // Parent and local angles add axis by axis, which agrees with Unity only when all
            // rotation is about z.
            get { return Wrap(parentT == null ? localEuler : parentT.eulerAngles + localEuler); }
            set { localEuler = parentT == null ? value : value - parentT.eulerAngles; }
        }

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return children.Count; } }

        /// <summary>
        /// Past the end this throws ArgumentOutOfRangeException from the list, where Unity throws
        /// UnityException.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>A child by name, or a path of names separated by '/'.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        /// <summary>
        /// Adds the angles axis by axis; Unity composes rotations, and the two agree only when all
        /// rotation is about z.
        /// </summary>
        public void Rotate(Vector3 eulerAngles) { localEuler = localEuler + eulerAngles; }
        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == parentT) return;
            for (var p = parent; p != null; p = p.parentT) if (p == this) return;
            Vector3 pos = position, scale = lossyScale, euler = eulerAngles;
            bool wasActive = go.activeInHierarchy;
            Engine.SceneData scene = go.Scene;
            if (parentT != null) parentT.children.Remove(this);
            else scene?.roots.Remove(go);
            parentT = parent;
            if (parent == null) Engine.PlaceRoot(go, scene);
            else { parent.children.Add(this); go.scene = null; }
            if (worldPositionStays)
            {
                position = pos;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
                eulerAngles = euler;
            }
            if (wasActive != go.activeInHierarchy) Engine.RefreshTree(go);
        }

        internal Vector3 TransformPoint(Vector3 local) { return position + Scale(local, lossyScale); }

        internal Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 d = world - position, s = lossyScale;
            return new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
        }

        static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
        static float Wrap(float a) { a %= 360f; return a < 0 ? a + 360f : a; }
        static Vector3 Wrap(Vector3 e) { return new Vector3(Wrap(e.x), Wrap(e.y), Wrap(e.z)); }
    }

    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 m_SizeDelta;

        /// <summary>The local x and y (anchors and pivot at the centre).</summary>
        public Vector2 anchoredPosition
        {
            get { return localPos; }
            set { localPos = new Vector3(value.x, value.y, localPos.z); }
        }

        public Vector3 anchoredPosition3D { get { return localPos; } set { localPos = value; } }
        /// <summary>
        /// Only stored here; no rect is derived from it as in Unity.
        /// </summary>
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
    }
}
