// Stand-in for the Unity engine's Android Java bridge (UnityEngine): AndroidJavaObject/AndroidJavaClass call by name
// into the Android host stand-in (AndroidHost.cs, where each Java object is a plain C# object); AndroidJavaProxy
// subclasses (listeners the app hands to Java) are called back by method name through reflection.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal readonly AndroidHost.JavaObject Target;

        public AndroidJavaObject(string className, params object[] args) : this(AndroidHost.New(className, args, true))
        {
        }

        internal AndroidJavaObject(AndroidHost.JavaObject target) => Target = target;

        public void Call(string methodName, params object[] args) => AndroidHost.Invoke(Target, methodName, args, false);

        public T Call<T>(string methodName, params object[] args) => AndroidHost.To<T>(AndroidHost.Invoke(Target, methodName, args, true));

        public void CallStatic(string methodName, params object[] args) => Call(methodName, args);

        public T CallStatic<T>(string methodName, params object[] args) => Call<T>(methodName, args);

        public T Get<T>(string fieldName) => AndroidHost.To<T>(AndroidHost.GetField(Target, fieldName));

        public void Set<T>(string fieldName, T val) => AndroidHost.SetField(Target, fieldName, val);

        public T GetStatic<T>(string fieldName) => Get<T>(fieldName);

        public override string ToString() => Target.Name;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(AndroidHost.New(className, new object[0], false))
        {
        }
    }

    public class AndroidJavaProxy
    {
        internal readonly string InterfaceName;

        public AndroidJavaProxy(string javaInterface) => InterfaceName = javaInterface;

        // The host calls the listener's method of that name (public or not), converting the arguments.
        public virtual object Invoke(string methodName, object[] args)
        {
            args = args ?? new object[0];
            foreach (MethodInfo m in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                         .Where(m => m.Name == methodName && m.GetParameters().Length == args.Length))
                if (AndroidHost.TryConvert(args, m.GetParameters(), out object[] converted)) return m.Invoke(this, converted);
            Debug.LogError($"No such proxy method: {InterfaceName}.{methodName}");
            return null;
        }
    }
}
