// Stand-in for the iTween tweening library: MoveTo, ScaleTo and ShakePosition run in game time on
// the engine's frame loop, with the keys x, y, time, delay, islocal and the easings the scripts use.
using System;
using System.Collections;
using UnityEngine;

public static class iTween
{
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    static float Get(Hashtable h, string key, float fallback) => h.ContainsKey(key) ? Convert.ToSingle(h[key]) : fallback;

    static float Ease(string type, float t)
    {
        switch (type)
        {
            case "easeOutExpo": return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
            case "easeInExpo": return t <= 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
            case "linear": return t;
            default: return t * t * (3 - 2 * t);
        }
    }

    static readonly System.Collections.Generic.Dictionary<(GameObject, string), int> latest = new System.Collections.Generic.Dictionary<(GameObject, string), int>();
    static int count;

    /// <summary>A new tween of the same kind on the same object ends the one running there.</summary>
    static void Run(GameObject target, Hashtable h, Action<float> apply, [System.Runtime.CompilerServices.CallerMemberName] string kind = "")
    {
        int id = latest[(target, kind)] = ++count;
        float time = Get(h, "time", 1), delay = Get(h, "delay", 0), t = -delay;
        string ease = h.ContainsKey("easetype") ? h["easetype"].ToString() : "easeOutExpo";
        Engine.AddTween(() =>
        {
            if (target == null || latest[(target, kind)] != id) return true;
            t += Time.deltaTime;
            if (t < 0) return false;
            apply(Ease(ease, Math.Min(1, time <= 0 ? 1 : t / time)));
            return t >= time;
        });
    }

    public static void MoveTo(GameObject target, Hashtable h)
    {
        bool local = h.ContainsKey("islocal") && (bool)h["islocal"];
        Vector3 from = local ? target.transform.localPosition : target.transform.position, to = from;
        if (h.ContainsKey("x")) to.x = Get(h, "x", 0);
        if (h.ContainsKey("y")) to.y = Get(h, "y", 0);
        Run(target, h, e =>
        {
            var p = from + (to - from) * e;
            if (local) target.transform.localPosition = p; else target.transform.position = p;
        });
    }

    public static void ScaleTo(GameObject target, Hashtable h)
    {
        Vector3 from = target.transform.localScale, to = from;
        if (h.ContainsKey("x")) to.x = Get(h, "x", 0);
        if (h.ContainsKey("y")) to.y = Get(h, "y", 0);
        Run(target, h, e => target.transform.localScale = from + (to - from) * e);
    }

    /// <summary>Shakes around the start position for the time, then puts the object back.</summary>
    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
        Vector3 start = target.transform.localPosition;
        Run(target, Hash("time", time, "easetype", "linear"), (float e) =>
        {
            var shake = new Vector3(UnityEngine.Random.Range(-1f, 1f) * amount.x, UnityEngine.Random.Range(-1f, 1f) * amount.y, 0) * (1 - e);
            target.transform.localPosition = e >= 1 ? start : start + shake;
        });
    }
}
