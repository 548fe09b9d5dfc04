using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Gives a script's unassigned serialized fields what the engine's scene loader would give them:
/// a blank object named after the field for each UnityEngine.Object reference, an empty list or
/// array, a fresh instance of a [Serializable] plain class.
/// </summary>
public static class Filler
{
    public static void Fill(Component c)
    {
        for (Type t = c.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!IsSerialized(f) || !IsNull(f.GetValue(c))) continue;
                object value = Blank(f.FieldType, f.Name, c.transform);
                if (value != null) f.SetValue(c, value);
            }
        }
    }

    static bool IsSerialized(FieldInfo f)
    {
        if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
        return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
    }

    static bool IsNull(object value)
    {
        if (value is UnityEngine.Object o) return o == null;
        return value == null;
    }

    /// <summary>A blank value of type t named name; GameObjects and components go under parent.</summary>
    public static object Blank(Type t, string name, Transform parent)
    {
        if (t == typeof(GameObject))
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }
        if (typeof(Component).IsAssignableFrom(t))
        {
            // A blank script would run its own lifecycle; those references are the builder's to set.
            if (t.IsAbstract || t.Assembly != typeof(GameObject).Assembly) return null;
            GameObject go = new GameObject(name);
            if (IsUI(t) && t != typeof(RectTransform)) go.AddComponent<RectTransform>();
            go.transform.SetParent(parent, false);
            Component existing = go.GetComponent(t);
            return existing != null ? existing : go.AddComponent(t);
        }
        if (typeof(UnityEngine.Object).IsAssignableFrom(t))
        {
            if (t.IsAbstract) return null;
            UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(t, true);
            asset.name = name;
            return asset;
        }
        if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
        if (typeof(IList).IsAssignableFrom(t) && t.IsGenericType) return Activator.CreateInstance(t);
        if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null)
            return Activator.CreateInstance(t);
        return null;
    }

    static bool IsUI(Type t)
    {
        return t.Namespace == "UnityEngine.UI" || t == typeof(RectTransform) || t == typeof(Canvas) || t == typeof(CanvasGroup);
    }
}
