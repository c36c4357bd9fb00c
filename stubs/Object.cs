// Stand-in for the Unity engine's UnityEngine.Object: instance ids, names, the "destroyed equals
// null" rule, Instantiate (a hierarchy clone that copies the fields Unity serializes), Destroy,
// DestroyImmediate and FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        // Every live object in creation order; ids come from a counter that EngineLoop.Clear resets.
        internal static readonly List<Object> registry = new List<Object>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static int lastId;

        private readonly int id;
        private string m_Name = "";
        internal bool destroyed;
        internal bool dying;

        public Object()
        {
            id = ++lastId;
            registry.Add(this);
        }

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) => m_Name = value ?? "";

        public int GetInstanceID() => id;
        public override int GetHashCode() => id;

        public override bool Equals(object other) => other == null ? !this : other is Object o && this == o;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public static bool operator ==(Object a, Object b) => !a || !b ? !a && !b : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static Object Instantiate(Object original) => Cloner.Clone(original);

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original);

        // Deferred: the object goes at the end of the current frame (the next EngineLoop.Step when
        // called between frames).
        public static void Destroy(Object obj)
        {
            if (obj && !pendingDestroy.Contains(obj))
            {
                pendingDestroy.Add(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj)
            {
                obj.DestroyNow();
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object o in registry)
            {
                if (o is T t && !o.destroyed && (!(o is Component c) || (c.gameObject != null && c.gameObject.activeInHierarchy)))
                {
                    return t;
                }
            }
            return null;
        }

        internal virtual void DestroyNow() => MarkDestroyed();

        internal void MarkDestroyed()
        {
            destroyed = true;
            registry.Remove(this);
        }

        internal static void FlushDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch)
                {
                    DestroyImmediate(o);
                }
            }
        }
    }

#pragma warning disable SYSLIB0050 // the Serializable / NonSerialized flags are what Unity reads
    // Instantiate's copy. Fields copied as Unity serializes them: instance fields, public or
    // [SerializeField], not [NonSerialized]/readonly/const, of a serializable type; references into
    // the cloned hierarchy are pointed at the clones, other references are kept.
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (source is null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                // The copy keeps the original's name unchanged; Unity's Instantiate appends
                // "(Clone)" to the name of the object it returns.
                copy.name = original.name;
                map[original] = copy;
                CopyFields(original, copy, map);
                if (copy is ScriptableObject so)
                {
                    so.Wake();
                }
                return copy;
            }
            // The root is built inactive so nothing wakes before every field is in place.
            GameObject root = CopyTree(source, null, map);
            Transform rt = root.transform;
            rt.m_LocalPosition = source.transform.position;
            rt.m_LocalRotation = source.transform.rotation;
            rt.m_LocalScale = source.transform.localScale;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            if (source.activeSelf)
            {
                root.SetActive(true);
            }
            return map[original];
        }

        private static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            // Every GameObject built here keeps its source's name, the root included; Unity's
            // Instantiate appends "(Clone)" to the root's name, and only the children keep their
            // names.
            GameObject go = new GameObject(src.name, parent != null && src.activeSelf);
            go.layer = src.layer;
            map[src] = go;
            map[src.transform] = go.transform;
            if (parent != null)
            {
                go.transform.AttachRaw(parent);
                go.transform.m_LocalPosition = src.transform.m_LocalPosition;
                go.transform.m_LocalRotation = src.transform.m_LocalRotation;
                go.transform.m_LocalScale = src.transform.m_LocalScale;
            }
            foreach (Component c in src.components)
            {
                if (!(c is Transform))
                {
                    Component n = go.AddRaw(c.GetType());
                    if (c is Behaviour b)
                    {
                        ((Behaviour)n).m_Enabled = b.m_Enabled;
                    }
                    map[c] = n;
                }
            }
            foreach (Transform child in src.transform.children)
            {
                CopyTree(child.gameObject, go.transform, map);
            }
            return go;
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
            {
                f.SetValue(dst, Copy(f.GetValue(src), map, 0));
            }
        }

        private static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null)
            {
                return null;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out Object c) ? c : o;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && t.Assembly == typeof(Object).Assembly))
            {
                return v;
            }
            if (depth > 10)
            {
                return null;
            }
            if (v is Array a)
            {
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    r.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                }
                return r;
            }
            if (v is IList list)
            {
                IList r = (IList)Activator.CreateInstance(t);
                foreach (object e in list)
                {
                    r.Add(Copy(e, map, depth + 1));
                }
                return r;
            }
            // A [Serializable] struct (already a fresh boxed copy) or class (a new instance).
            object n = v;
            if (!t.IsValueType)
            {
                n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(t, true)
                    : RuntimeHelpers.GetUninitializedObject(t);
            }
            foreach (FieldInfo f in Fields(t))
            {
                f.SetValue(n, Copy(f.GetValue(v), map, depth + 1));
            }
            return n;
        }

        private static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached))
            {
                return cached;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsLiteral && (f.Attributes & FieldAttributes.NotSerialized) == 0
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        && Serializable(f.FieldType))
                    {
                        list.Add(f);
                    }
                }
            }
            return fieldCache[type] = list.ToArray();
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform);
        }

        private static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            }
            if (t.IsGenericType)
            {
                return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.Assembly == typeof(object).Assembly)
            {
                return false;
            }
            return t.Assembly == typeof(Object).Assembly ? t.IsValueType : (t.Attributes & TypeAttributes.Serializable) != 0;
        }
    }
#pragma warning restore SYSLIB0050
}
