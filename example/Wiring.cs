using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// What Unity's inspector does for the scene: sets a component's serialized fields by name, private
/// ones and [field: SerializeField] properties included, and reads them back.
/// </summary>
public static class Wiring
{
    private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>Adds a component and sets the fields named by the properties of <paramref name="fields"/>.</summary>
    public static T Add<T>(this GameObject gameObject, object fields = null) where T : Component => Set(gameObject.AddComponent<T>(), fields);

    public static T Set<T>(T target, object fields)
    {
        if (fields == null) return target;
        foreach (PropertyInfo property in fields.GetType().GetProperties()) Field(target.GetType(), property.Name).SetValue(target, property.GetValue(fields));
        return target;
    }

    public static T Peek<T>(object target, string name) => (T)Field(target.GetType(), name).GetValue(target);

    private static FieldInfo Field(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo field = t.GetField(name, Flags) ?? t.GetField($"<{name}>k__BackingField", Flags);
            if (field != null) return field;
        }
        throw new MissingFieldException(type.Name, name);
    }
}
