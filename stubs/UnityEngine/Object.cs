// Stand-in for Unity's UnityEngine.Object: Unity's null semantics (a destroyed object equals null), name,
// instance ids, Instantiate, Destroy (at the end of the frame) and FindObjectOfType; plus the serialization
// attributes and UnityException.
using System;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal static void ResetIds() { lastId = 0; }

        readonly int id = ++lastId;
        string m_Name = "";
        internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject.name : m_Name; }
            set { if (this is Component c) c.gameObject.name = value; else m_Name = value; }
        }

        public int GetInstanceID() { return id; }

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static implicit operator bool(Object exists) { return Alive(exists); }

        public static bool operator ==(Object x, Object y)
        {
            bool xl = Alive(x), yl = Alive(y);
            return xl && yl ? ReferenceEquals(x, y) : xl == yl;
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !Alive(this); }
        public override int GetHashCode() { return id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null); }

        /// <summary>
        /// The rotation is not passed on here, unlike Unity, where the clone also gets the given
        /// rotation.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, position);
        }

        /// <summary>Takes effect at the end of the current frame, as in Unity.</summary>
        public static void Destroy(Object obj) { Engine.QueueDestroy(obj); }

        public static Object FindObjectOfType(Type type) { return Engine.FindInScenes(type); }

        public static T FindObjectOfType<T>() where T : Object { return (T)Engine.FindInScenes(typeof(T)); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    /// <summary>
    /// Only a parameterless constructor exists here, unlike Unity's UnityException, which can also
    /// take a message and an inner exception.
    /// </summary>
    public class UnityException : Exception
    {
        public UnityException() { }
    }
}
