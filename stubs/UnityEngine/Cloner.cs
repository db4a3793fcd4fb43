// Stand-in for the Unity engine: what Unity's serializer does for Instantiate and for new components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies objects the way Instantiate does: a GameObject's whole tree is rebuilt with fresh
    /// components first, then each component's serialized fields are copied, with references into
    /// the tree remapped to their clones and other Objects kept.
    /// </summary>
    internal static class Cloner
    {
        private const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Scripts (and [Serializable] classes) keep public and [SerializeField] fields; engine components keep
        /// every field. [NonSerialized], readonly and delegate fields are never copied.
        /// </summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var types = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) types.Insert(0, t);
            foreach (Type t in types)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(FIELDS))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (f.IsDefined(typeof(CompilerGeneratedAttribute))) continue;
                    if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField))) yield return f;
                }
            }
        }

        private static bool IsSerializableClass(Type t)
        {
            return t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && !t.IsArray && !t.IsGenericType;
        }

        /// <summary>Serialized fields of a new script are never null: events, [Serializable] classes, lists.</summary>
        internal static void InitSerializedFields(object o, int depth = 0)
        {
            if (depth > 5) return;
            foreach (FieldInfo f in SerializedFields(o.GetType()))
            {
                if (f.GetValue(o) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(o, "");
                else if (t.IsArray && !typeof(Object).IsAssignableFrom(t.GetElementType())) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(t));
                else if (IsSerializableClass(t) || IsEvent(t))
                {
                    object v = Activator.CreateInstance(t, true);
                    InitSerializedFields(v, depth + 1);
                    f.SetValue(o, v);
                }
            }
        }

        private static bool IsEvent(Type t)
        {
            for (; t != null; t = t.BaseType)
                if (t == typeof(Events.UnityEvent) || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Events.UnityEvent<>))) return true;
            return false;
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
                copy.mId = Object.NextId();
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            GameObject clone = null;
            Host.Build(() =>
            {
                clone = CloneTree(source, map);
                clone.name = source.name + "(Clone)";
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
                if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
            });
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.mActiveSelf = source.mActiveSelf;
            go.tag = source.tag;
            map[source] = go;
            foreach (Component c in source.mComponents)
            {
                if (c.mDestroyed) continue;
                Component copy;
                if (c is Transform)
                {
                    if (c is RectTransform) go.AddComponent<RectTransform>();
                    copy = go.transform;
                }
                else
                {
                    copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    go.Attach(copy);
                }
                map[c] = copy;
            }
            foreach (Transform child in source.transform.mChildren)
            {
                GameObject childClone = CloneTree(child.gameObject, map);
                childClone.transform.SetParent(go.transform, false);
            }
            return go;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, 0));
        }

        private static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth)
        {
            // Every UnityEvent field comes out as a new empty event, so persistent listeners set
            // on the original are lost, unlike Unity, which copies them.
            if (v == null) return IsEvent(declared) ? Activator.CreateInstance(declared, true) : null;
            Type t = v.GetType();
            if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (IsEvent(t)) return Activator.CreateInstance(t, true);
            if (t.IsArray)
            {
                var src = (Array)v;
                var dst = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) dst.SetValue(CopyValue(src.GetValue(i), t.GetElementType(), map, depth), i);
                return dst;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var dst = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) dst.Add(CopyValue(item, t.GetGenericArguments()[0], map, depth));
                return dst;
            }
            if (IsSerializableClass(t) && depth < 8)
            {
                object copy = Activator.CreateInstance(t, true);
                foreach (FieldInfo f in SerializedFields(t))
                    f.SetValue(copy, CopyValue(f.GetValue(v), f.FieldType, map, depth + 1));
                return copy;
            }
            // Any other reference in a serialized field, such as a public Dictionary or a class
            // without [Serializable], is shared with the original here, whereas Unity does not
            // serialize such fields and the clone keeps its own initial value.
            return v;
        }
    }
}
