// Stand-in for the Unity engine: message dispatch by name. A message is an instance method of a
// MonoBehaviour at any visibility; the most derived declaration wins. An exception thrown by a
// message is logged and the caller goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, Type), MethodInfo> cache = new Dictionary<(Type, string, Type), MethodInfo>();

        // Finds the method that takes no argument or one that accepts argType (null: none given).
        static MethodInfo Find(Type type, string name, Type argType)
        {
            var key = (type, name, argType);
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo noArg = null, oneArg = null;
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0) noArg = m;
                    else if (ps.Length == 1 && argType != null && ps[0].ParameterType.IsAssignableFrom(argType)) oneArg = m;
                    else if (ps.Length == 1 && argType == null && oneArg == null) oneArg = m;
                }
                found = argType != null ? (oneArg ?? noArg) : (noArg ?? oneArg);
            }
            cache[key] = found;
            return found;
        }

        // Calls a life-cycle message; a message returning IEnumerator runs as a coroutine.
        internal static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = Find(mb.GetType(), name, null);
            if (m != null && m.GetParameters().Length == 0) Invoke(mb, m, null);
        }

        // SendMessage: true when the object has a method of that name.
        internal static bool Send(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = Find(mb.GetType(), name, value == null ? null : value.GetType());
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                args = new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            Invoke(mb, m, args);
            return true;
        }

        internal static IEnumerator CallForCoroutine(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = Find(mb.GetType(), name, value == null ? null : value.GetType());
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) return null;
            object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
            try { return (IEnumerator)m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e, mb); return null; }
        }

        static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            object result;
            try { result = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e, mb); return; }
            IEnumerator routine = result as IEnumerator;
            if (routine != null && !mb.destroyed) mb.StartCoroutine(routine);
        }
    }
}
