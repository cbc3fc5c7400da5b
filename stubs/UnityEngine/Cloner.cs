// Stand-in for Unity's Instantiate: clones a GameObject hierarchy, copying serialized fields and pointing references
// into the original hierarchy at their clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (sourceGo == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            PlayerLoop.Suspend();
            try
            {
                bool wasAsset = PlayerLoop.creatingAsset;
                PlayerLoop.creatingAsset = false;
                GameObject clone = CloneTree(sourceGo, map);
                PlayerLoop.creatingAsset = wasAsset;
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component && !(pair.Key is Transform)) { CopyFields(pair.Key, pair.Value, map, 0); ((Component)pair.Value).EngineCloned((Component)pair.Key); }
                clone.name = sourceGo.name + "(Clone)";
                if (position.HasValue) clone.transform.position = position.Value;
                if (rotation.HasValue) clone.transform.rotation = rotation.Value;
                PlayerLoop.Refresh(clone);
                return map[original];
            }
            finally { PlayerLoop.Resume(); }
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name);
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.tag = source.tag;
            clone.layer = source.layer;
            if (!source.activeSelf) clone.SetActive(false);
            clone.transform.CopyLocalFrom(source.transform);
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childClone = CloneTree(child.gameObject, map);
                childClone.transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        // The fields Unity serializes: public or [SerializeField], not [NonSerialized]; all fields of engine components.
        static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] found;
            if (fieldCache.TryGetValue(type, out found)) return found;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly && t.Namespace == "UnityEngine";
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!engineType && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (!Serializable(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            if (type == typeof(Behaviour) || type.IsSubclassOf(typeof(Behaviour)))
                list.Add(typeof(Behaviour).GetField("m_Enabled", Fields));
            return fieldCache[type] = list.ToArray();
        }

        static bool Serializable(Type t)
        {
            // Every value type passes this check, so a struct without [Serializable] is still
            // copied on clone, while Unity's serializer skips custom structs that lack the
            // attribute.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace != "System"
                && !(t.Namespace ?? "").StartsWith("System.");
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
                f.SetValue(target, Remap(f.GetValue(source), map, depth));
        }

        // A copy of a serialized value: engine objects of the cloned hierarchy become their clones; arrays,
        // lists and plain serializable classes are copied (Unity stops nesting at depth 7).
        static object Remap(object value, Dictionary<Object, Object> map, int depth)
        {
            // Null stays null for every field here; Unity's serializer keeps no null for fields of
            // serializable plain classes, arrays or lists, so in a Unity clone those come back as
            // new empty or default values.
            if (value == null) return null;
            Object obj = value as Object;
            if (obj != null)
            {
                Object clone;
                return map.TryGetValue(obj, out clone) ? clone : value;
            }
            Type t = value.GetType();
            // Structs come back as they are, so an engine object referenced from inside a struct
            // field still points into the original hierarchy, whereas Unity remaps such references
            // inside serializable structs to their clones.
            if (t.IsValueType || t == typeof(string)) return value;
            if (t.IsArray)
            {
                Array src = (Array)value;
                Array copy = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) copy.SetValue(Remap(src.GetValue(i), map, depth), i);
                return copy;
            }
            if (value is IList && t.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) copy.Add(Remap(item, map, depth));
                return copy;
            }
            if (depth >= 7) return null;
            object plain = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            CopyPlain(value, plain, map, depth + 1);
            return plain;
        }

        static void CopyPlain(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = source.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || !Serializable(f.FieldType)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    f.SetValue(target, Remap(f.GetValue(source), map, depth));
                }
        }
    }
}
