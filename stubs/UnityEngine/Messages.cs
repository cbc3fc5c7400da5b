// Stand-in for Unity's native message dispatch: finds script methods by name (any access level) and calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Methods of that name declared by the script's own classes (not the engine's), most derived first.
        internal static MethodInfo[] Find(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!cache.TryGetValue(type, out byName)) cache[type] = byName = new Dictionary<string, MethodInfo[]>();
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found)) return found;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Flags))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !list.Exists(o => Same(o, m)))
                        list.Add(m);
            return byName[name] = list.ToArray();
        }

        static bool Same(MethodInfo a, MethodInfo b)
        {
            // An override is found once: keep the most derived declaration only.
            return a.GetBaseDefinition() == b.GetBaseDefinition() && a.GetParameters().Length == b.GetParameters().Length;
        }

        static MethodInfo Pick(MethodInfo[] methods, object arg, bool hasArg)
        {
            if (hasArg && arg != null)
                foreach (MethodInfo m in methods)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(arg)) return m;
                }
            foreach (MethodInfo m in methods)
                if (m.GetParameters().Length == 0) return m;
            return null;
        }

        // Calls the named method on one script; returns false if it has none. IEnumerator results run as coroutines.
        internal static bool Call(MonoBehaviour target, string name, object arg = null, bool hasArg = false)
        {
            MethodInfo m = Pick(Find(target.GetType(), name), arg, hasArg);
            if (m == null) return false;
            object result = null;
            bool ok = Guard(() => result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }));
            if (ok && result is IEnumerator && !target.destroyed) target.StartCoroutine((IEnumerator)result);
            return true;
        }

        // Runs engine-called script code the way Unity does: an exception is logged and the frame goes on.
        internal static bool Guard(Action action)
        {
            try { action(); return true; }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Debug.LogException(e);
                // Unity logs an exception from script code and goes on with the frame; this stub
                // does the same unless PlayerLoop.RethrowExceptions is set, in which case it logs
                // the exception and then rethrows it with its original stack trace.
                if (PlayerLoop.RethrowExceptions) ExceptionDispatchInfo.Capture(e).Throw();
                return false;
            }
        }

        internal static Action Bind(MonoBehaviour target, string name)
        {
            MethodInfo m = Pick(Find(target.GetType(), name), null, false);
            if (m == null) return null;
            if (m.ReturnType == typeof(void)) return (Action)Delegate.CreateDelegate(typeof(Action), target, m);
            return () => Call(target, name);
        }

        internal static void Send(IEnumerable<GameObject> targets, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in targets)
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.destroyed && Call(mb, name, value, value != null)) received = true;
                }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }
    }
}
