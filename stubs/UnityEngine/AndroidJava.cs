// Stand-in for Unity's Java bridge (AndroidJavaClass, AndroidJavaObject, AndroidJavaRunnable): a Java class
// "a.b.c.Name" is the C# stand-in class AndroidBridge.Name (stubs/Android); calls reach its members by
// reflection, and an AndroidJavaObject wraps a C# object (there is no Java reference to release on Dispose).
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic;
        internal readonly Type type;
        internal readonly object target;

        internal AndroidJavaObject(Type type, object target)
        {
            this.type = type;
            this.target = target;
        }

        public void Dispose() { }

        public void Call(string methodName, params object[] args) { Invoke(methodName, BindingFlags.Instance, args); }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Convert<ReturnType>(Invoke(methodName, BindingFlags.Instance, args)); }
        public void CallStatic(string methodName, params object[] args) { Invoke(methodName, BindingFlags.Static, args); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Convert<ReturnType>(Invoke(methodName, BindingFlags.Static, args)); }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            FieldInfo f = type.GetField(fieldName, Any | BindingFlags.Static);
            PropertyInfo p = f == null ? type.GetProperty(fieldName, Any | BindingFlags.Static) : null;
            // Here a static property also counts; Unity's GetStatic reads only Java static fields.
            if (f == null && p == null) throw new MissingFieldException(type.Name, fieldName);
            return Convert<FieldType>(f != null ? f.GetValue(null) : p.GetValue(null));
        }

        object Invoke(string methodName, BindingFlags kind, object[] args)
        {
            args = args ?? new object[0];
            var plain = Array.ConvertAll(args, a => a is AndroidJavaObject j ? j.target : a);
            foreach (var m in type.GetMethods(Any | kind))
            {
                if (m.Name != methodName || !Fits(m.GetParameters(), plain)) continue;
                try { return m.Invoke(kind == BindingFlags.Static ? null : target, plain); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            // Unity throws AndroidJavaException for a missing method; this stub throws
            // MissingMethodException, and it rethrows the called member's own exception unwrapped.
            throw new MissingMethodException(type.Name, methodName);
        }

        static bool Fits(ParameterInfo[] ps, object[] args)
        {
            if (ps.Length != args.Length) return false;
            for (int i = 0; i < ps.Length; i++)
                if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
            return true;
        }

        static T Convert<T>(object value)
        {
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)))
                return value == null ? default(T) : (T)(object)new AndroidJavaObject(value.GetType(), value);
            return value == null ? default(T) : (T)value;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(Find(className), null) { }

        static Type Find(string className)
        {
            string simple = className.Substring(className.LastIndexOf('.') + 1);
            // Unity throws AndroidJavaException for an unknown class; this stub throws
            // TypeLoadException.
            return typeof(AndroidJavaClass).Assembly.GetType("AndroidBridge." + simple)
                ?? throw new TypeLoadException("java.lang.ClassNotFoundException: " + className);
        }
    }
}
