// The host's one generic helper for inspector references: Unity's scenes set them; here a null field of a
// UnityEngine.Object type gets the owner's own engine component of that type, else a blank object of that type
// (art, UI parts, clips), a game component on the owner's object, under it or on its parents (as within one prefab),
// else None, as the scene leaves it (the builders set those that come from another object). The values a scene or asset sets on a game object come from
// Resources/Data/<Type>.json where one exists. A blank GameObject is a UI element with the parts the game
// looks up on such references, and a label child; an empty array of blank parts gets ArtCount of them. ScriptableObjects are created and, where
// Resources/Data/<Type>.json exists, filled from it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Placeholders
{
    static readonly Assembly Engine = typeof(Object).Assembly;
    const int ArtCount = 12;
    static readonly Type[] UiParts = { typeof(RectTransform), typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Slider),
        typeof(UnityEngine.UI.Button), typeof(UnityEngine.UI.Scrollbar), typeof(Animator) };

    /// <summary>Fills the null inspector references of every game component under root.</summary>
    public static void Fill(GameObject root)
    {
        foreach (var owner in root.GetComponentsInChildren<Component>())
        {
            if (owner is Transform || owner.GetType().Assembly == Engine) continue;
            Overwrite(owner);
            FillFields(owner, owner.transform);
        }
    }

    /// <summary>Object fields, Object arrays and lists (null elements; art arrays left empty get one), and the
    /// fields of serializable classes inside.</summary>
    static void FillFields(object holder, Transform parent)
    {
        foreach (var field in SerializedFields(holder.GetType()))
        {
            var type = field.FieldType;
            var value = field.GetValue(holder);
            var element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (value as Object == null) field.SetValue(holder, Make(type, field.Name, parent));
            }
            else if (element != null && value is System.Collections.IList list)
            {
                if (typeof(Object).IsAssignableFrom(element))
                {
                    if (list.Count == 0 && IsArt(element))
                    {
                        if (type.IsArray) field.SetValue(holder, list = Array.CreateInstance(element, ArtCount));
                        else for (int i = 0; i < ArtCount; i++) list.Add(null);
                    }
                    for (int i = 0; i < list.Count; i++)
                        if (list[i] as Object == null) list[i] = Make(element, field.Name + i, parent);
                }
                else if (element.IsClass && element.IsDefined(typeof(SerializableAttribute)))
                    foreach (var item in list) if (item != null) FillFields(item, parent);
            }
            else if (value != null && type.IsClass && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute)))
                FillFields(value, parent);
        }
    }

    static bool IsArt(Type type) => type.Assembly == Engine && type != typeof(GameObject) && !typeof(ScriptableObject).IsAssignableFrom(type);

    static IEnumerable<FieldInfo> SerializedFields(Type type)
    {
        for (var t = type; t != null && t.Assembly != Engine && t != typeof(object); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsNotSerialized)
                    yield return f;
    }

    static Object Make(Type type, string name, Transform parent)
    {
        if (type == typeof(GameObject)) return Child(name, parent);
        if (type == typeof(Transform)) return Child(name, parent).transform;
        if (typeof(ScriptableObject).IsAssignableFrom(type)) return Asset(Concrete(type));
        if (typeof(Component).IsAssignableFrom(type))
        {
            if (type.Assembly != Engine) return Near(parent, type);
            if (parent.GetComponents<Component>().FirstOrDefault(type.IsInstanceOfType) is Component own) return own;
            var go = Child(name, parent);
            return go.GetComponents<Component>().FirstOrDefault(type.IsInstanceOfType) ?? go.AddComponent(Concrete(type));
        }
        var blank = (Object)Activator.CreateInstance(Concrete(type), true);
        blank.name = name;
        return blank;
    }

    /// <summary>A game component of that type on the owner's object or under it, else on its parents (as one prefab holds them).</summary>
    static Component Near(Transform owner, Type type)
    {
        var found = owner.GetComponentsInChildren<Component>().FirstOrDefault(type.IsInstanceOfType);
        for (var t = owner.parent; found == null && t != null; t = t.parent) found = t.GetComponents<Component>().FirstOrDefault(type.IsInstanceOfType);
        return found;
    }

    /// <summary>A part the scene holds for that owner (a blank UI element with that game component), where Fill finds it.</summary>
    public static void Part(Transform owner, Type type) => Child(type.Name, owner).AddComponent(type);

    static GameObject Child(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        foreach (var part in UiParts) go.AddComponent(part);
        var label = new GameObject("Label");
        label.transform.SetParent(go.transform, false);
        label.AddComponent<UnityEngine.UI.Image>();
        label.AddComponent<UnityEngine.UI.Text>();
        label.AddComponent<TMPro.TextMeshProUGUI>();
        return go;
    }

    /// <summary>A ScriptableObject as the project's asset would be: its JSON data from Resources/Data, if any.</summary>
    public static ScriptableObject Asset(Type type)
    {
        var method = typeof(ScriptableObject).GetMethod(nameof(ScriptableObject.CreateInstance), Type.EmptyTypes).MakeGenericMethod(type);
        var asset = (ScriptableObject)method.Invoke(null, null);
        asset.name = type.Name;
        Overwrite(asset);
        return asset;
    }

    /// <summary>The values the scene or asset sets on this object, from Resources/Data/&lt;Type&gt;.json if there is one.</summary>
    static void Overwrite(Object target)
    {
        var data = Resources.Load<TextAsset>("Data/" + target.GetType().Name);
        if (data != null) JsonUtility.FromJsonOverwrite(data.text, target);
    }

    static Type Concrete(Type type) => !type.IsAbstract ? type
        : type.Assembly.GetTypes().First(t => !t.IsAbstract && type.IsAssignableFrom(t));
}
