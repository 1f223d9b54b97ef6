/*
 * Creates GameObjects with their components and puts each under a parent at a local position, so
 * the scene builders can nest calls the way the hierarchy nests. Node is the base step. UI puts a
 * RectTransform ahead of the requested components. Text, Image, Button and Particles build on UI
 * or Node and return the component they asked for. Text and Button attach a LocalizedText with the
 * key when one is given; with a null key the text stays as written.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Small helpers that make the scene builders read like a hierarchy.</summary>
public static class Build
{
    /// <summary>
    /// A null parent leaves the object at the scene root. Passing false to SetParent keeps local
    /// values, so the position set next is relative to the parent.
    /// </summary>
    public static GameObject Node(string name, Transform parent, float x = 0, float y = 0, float z = 0, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    public static GameObject UI(string name, Transform parent, float x = 0, float y = 0, params Type[] components)
    {
        // Example: UI("Icon", p, 0, 0, typeof(Image)) builds the array [RectTransform, Image], so
        // RectTransform always comes first.
        var all = new Type[components.Length + 1];
        all[0] = typeof(RectTransform);
        components.CopyTo(all, 1);
        return Node(name, parent, x, y, 0, all);
    }

    public static T Add<T>(this GameObject go) where T : Component => go.AddComponent<T>();

    public static GameObject Hidden(this GameObject go) { go.SetActive(false); return go; }

    public static Text Text(string name, Transform parent, string text = "", string key = null, float y = 0)
    {
        var t = UI(name, parent, 0, y, typeof(Text)).GetComponent<Text>();
        t.text = text;
        // Only a non-null key adds a LocalizedText; an empty string still counts as a key.
        if (key != null) t.gameObject.AddComponent<LocalizedText>().key = key;
        return t;
    }

    public static Image Image(string name, Transform parent, float x = 0, float y = 0) => UI(name, parent, x, y, typeof(Image)).GetComponent<Image>();

    public static Sprite Sprite(string name) => Resources.Load<Sprite>(name);

    public static ParticleSystem Particles(string name, Transform parent) => Node(name, parent, 0, 0, 0, typeof(ParticleSystem)).GetComponent<ParticleSystem>();

    public static Button Button(string name, Transform parent, string key = null)
    {
        var go = UI(name, parent, 0, 0, typeof(Image), typeof(Button));
        // With a key, the button gets a child named "Text" that starts empty and carries the key.
        // Without a key it has no text child at all.
        if (key != null) Text("Text", go.transform, "", key);
        return go.GetComponent<Button>();
    }

    /// <summary>Up from 0 to 1 at the middle and back to 0.</summary>
    public static AnimationCurve Bump() => new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
}
