// Stands in for Stan's Assets' SA_Singleton<T> (global and SA.Common.Util): one plain instance of T, made on first use.
using UnityEngine;

public abstract class SA_Singleton<T> where T : class, new()
{
    static T current;

    static SA_Singleton()
    {
        Engine.Resetting += () => current = null;
    }

    public static T Instance
    {
        get
        {
            if (current == null) current = new T();
            return current;
        }
    }

    [System.Obsolete("Use Instance")]
    public static T instance
    {
        get { return Instance; }
    }
}

namespace SA.Common.Util
{
    public abstract class SA_Singleton<T> where T : class, new()
    {
        public static T Instance
        {
            get { return global::SA_Singleton<T>.Instance; }
        }
    }
}

// The game imports this namespace and uses nothing from it; a namespace exists in an assembly only through a type.
namespace UnionAssets.FLE
{
    static class Nothing
    {
    }
}
