// Stand-in for the Unity engine: copying objects for Instantiate. The whole hierarchy is copied with
// every serialised field of each script (public or [SerializeField], of a type the engine
// serialises) and every field of the engine's own components; references into the copied
// hierarchy are pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 7;

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject;
            if (source == null && original is Component) source = ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (source == null)
            {
                // For an object that is neither a GameObject nor a component, every declared field
                // is copied, private and non-serialised ones too. Unity clones such an asset from
                // its serialised data only.
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, original.GetType(), false, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            GameObject root = CopyTree(source.transform, null, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                Component from = pair.Key as Component;
                if (from != null) CopyComponent(from, (Component)pair.Value, map);
            }
            foreach (Object o in map.Values)
                if (o is MonoBehaviour) Engine.Register((MonoBehaviour)o);

            // Placed while held inactive, then woken as a whole.
            bool activeSelf = root.m_ActiveSelf;
            root.m_ActiveSelf = false;
            if (parent != null) root.transform.SetParent(parent, worldPositionStays);
            else
            {
                SceneData scene = SceneManager.SceneForNewObjects();
                root.ownScene = scene;
                scene.roots.Add(root);
            }
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            root.m_ActiveSelf = activeSelf;
            Engine.ActivityChanged(root, false);
            return map[original];
        }

        static GameObject CopyTree(Transform src, Transform parentCopy, Dictionary<Object, Object> map)
        {
            GameObject from = src.gameObject;
            GameObject go = new GameObject(null, from.name, src.GetType());
            go.layer = from.layer;
            go.tag = from.tag;
            go.hideFlags = from.hideFlags;
            go.m_ActiveSelf = from.m_ActiveSelf;
            map[from] = go;
            go.transform.CopyFrom(src);
            map[src] = go.transform;
            if (parentCopy != null)
            {
                go.transform.m_Parent = parentCopy;
                parentCopy.children.Add(go.transform);
            }
            foreach (Component c in from.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.children) CopyTree(child, go.transform, map);
            return go;
        }

        static void CopyComponent(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Transform) return;
            to.hideFlags = from.hideFlags;
            if (from is Behaviour) ((Behaviour)to).m_Enabled = ((Behaviour)from).m_Enabled;
            CopyFields(from, to, from.GetType(), from is MonoBehaviour, map, 0);
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(object) || t == typeof(ValueType);
        }

        static bool IsEngineType(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal); }

        // Copies the declared fields of type and its bases below the engine's own base classes. For
        // scripts only the serialised fields; for engine types all of them.
        static void CopyFields(object from, object to, Type type, bool script, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                bool rules = script && !IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsLiteral || (rules && !IsSerialized(f))) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, script, map, depth));
                }
            }
        }

        // A script added to an object gets empty lists and arrays for its serialised ones, as the
        // engine's serialiser gives it.
        internal static void FillSerializedLists(Component c)
        {
            if (!(c is MonoBehaviour)) return;
            for (Type t = c.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                    if (!f.IsLiteral && (f.FieldType.IsArray || IsListType(f.FieldType)) && IsSerialized(f) && f.GetValue(c) == null)
                        f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
            return IsSerializableType(f.FieldType);
        }

        static bool IsListType(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray || IsListType(t))
            {
                Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                return (!t.IsArray || t.GetArrayRank() == 1) && !e.IsArray && !IsListType(e) && IsSerializableType(e);
            }
            return IsSerializableValueClass(t);
        }

        // A [Serializable] class or struct of the game, or a data type of the engine.
        static bool IsSerializableValueClass(Type t)
        {
            // Any generic type is refused here, unlike Unity, which also serialises fields whose
            // type is a closed generic [Serializable] class.
            if (t.IsInterface || t.IsAbstract || t.IsGenericType || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (IsEngineType(t)) return true;
            if (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal)) return false;
            return (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        static object CopyValue(object v, Type declared, bool script, Dictionary<Object, Object> map, int depth)
        {
            if (v == null)
            {
                // The engine never leaves a serialised class field of a script empty.
                if (script && depth == 0 && !declared.IsValueType && !declared.IsArray && !IsListType(declared)
                    && !typeof(Object).IsAssignableFrom(declared) && IsSerializableValueClass(declared)
                    && declared.GetConstructor(Type.EmptyTypes) != null)
                    return Activator.CreateInstance(declared);
                // For a script, a null serialised array or list stays null in the copy, and so
                // does a null serialised class field nested below the top level. Unity's
                // serialiser gives an empty array or list and a new instance in those places.
                return null;
            }
            Object obj = v as Object;
            if (!ReferenceEquals(obj, null))
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal || v is Delegate || v is Type) return v;
            if (depth >= MaxDepth) return script ? null : v;

            Array array = v as Array;
            if (array != null)
            {
                if (array.Rank != 1) return array.Clone();
                Type e = t.GetElementType();
                Array copy = Array.CreateInstance(e, array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), e, script, map, depth + 1), i);
                return copy;
            }
            if (IsListType(t))
            {
                Type e = t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) list.Add(CopyValue(item, e, script, map, depth + 1));
                return list;
            }
            IDictionary dict = v as IDictionary;
            if (dict != null && t.GetConstructor(Type.EmptyTypes) != null)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry entry in dict)
                    copy[CopyValue(entry.Key, typeof(object), script, map, depth + 1)] = CopyValue(entry.Value, typeof(object), script, map, depth + 1);
                return copy;
            }
            if (IsSerializableValueClass(t))
            {
                object copy = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                    ? RuntimeHelpers.GetUninitializedObject(t)
                    : Activator.CreateInstance(t, true);
                CopyFields(v, copy, t, script, map, depth + 1);
                return copy;
            }
            return v;
        }
    }
}
