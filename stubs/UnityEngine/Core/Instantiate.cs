// Stand-in for Unity's Instantiate: clones a hierarchy with its components' serialized fields, references into it redirected.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly stubs = typeof(Object).Assembly;

        internal static T Instantiate<T>(T original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
            where T : Object
        {
            GameObject source = original is GameObject g ? g : (original as Component)?.go;
            if (source == null) throw new ArgumentException("Instantiate takes a GameObject or a Component");
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            GameObject clone = Build(source, map, pairs);
            clone.name = source.name + "(Clone)";
            foreach ((Component from, Component to) in pairs) CopyFields(from, to, map);

            Transform t = clone.t;
            if (parent != null)
            {
                t.parentT = parent;
                parent.children.Add(t);
                if (position == null && worldPositionStays) { t.position = source.t.position; t.rotation = source.t.rotation; }
            }
            if (position != null) { t.position = position.Value; t.rotation = rotation.Value; }

            foreach (GameObject part in clone.Walk(false))
                foreach (Component c in part.components.ToArray()) Lifecycle.Wake(c);
            return (T)map[original];
        }

        // New objects and component instances (field initializers run), in the original's order; fields come later.
        static GameObject Build(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.active = source.active;
            if (source.t is RectTransform) copy.UseRectTransform();
            copy.t.CopyFrom(source.t);
            map[source] = copy;
            map[source.t] = copy.t;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                if (c is Behaviour b) ((Behaviour)cc).isEnabled = b.isEnabled;
                map[c] = cc;
                pairs.Add((c, cc));
            }
            foreach (Transform child in source.t.children)
            {
                GameObject cc = Build(child.go, map, pairs);
                cc.t.parentT = copy.t;
                copy.t.children.Add(cc.t);
            }
            return copy;
        }

        static bool IsStub(Type t) => t.Assembly == stubs;

        // The game's scripts keep what Unity serializes; the stand-ins' own types keep every field.
        static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) &&
            (f.IsPublic || f.IsDefined(typeof(SerializeField)));

        // Types the game's fields are copied for: those Unity serializes.
        static bool Serializable(Type t)
        {
            // Every value type counts as serializable here, while Unity serializes only its
            // built-in structs and structs marked [Serializable].
            if (t.IsPrimitive || t.IsEnum || t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return PlainClass(t);
        }

        static bool PlainClass(Type t) =>
            t.IsClass && !typeof(Delegate).IsAssignableFrom(t) && (IsStub(t) || (t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true));

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsStub(t) && !(Serialized(f) && Serializable(f.FieldType))) continue;
                    f.SetValue(to, Copy(f.GetValue(from), map, depth));
                }
        }

        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                // A null field stays null here, while Unity's serializer gives a null field of a
                // plain serializable class a new default instance in the clone.
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _: case ValueType _: case Delegate _: return value;
                case Array a:
                    Array array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(Copy(a.GetValue(i), map, depth), i);
                    return array;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) list.Add(Copy(item, map, depth));
                return list;
            }
            // Past this depth a plain class instance is shared with the original rather than
            // copied, while Unity's serializer stops at its own depth limit.
            if (!PlainClass(type) || depth > 8) return value;
            object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, copy, map, depth + 1);
            return copy;
        }
    }
}
