// Small working replacement for LeanTween (tweening library): the calls the game makes, tweened each frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only these nine curves exist here; the real LeanTweenType has more, such as easeOutBounce and
/// easeInOutElastic.
/// </summary>
public enum LeanTweenType
{
    linear, easeInQuad, easeOutQuad, easeInOutQuad, easeOutCubic, easeInBack, easeInSine, easeOutSine, easeInOutSine
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    /// <summary>
    /// Ids here are plain counters from 1, and reset() starts them again; real LeanTween packs a
    /// slot index and a counter into each id.
    /// </summary>
    static int lastId;

    // Called by the engine once per frame, after the coroutines.
    public static void update()
    {
        // Real LeanTween runs its update from the Update of its own hidden component; here the
        // engine calls it, so tweens advance only while the engine steps frames.
        float dt = Time.deltaTime, unscaled = Time.unscaledDeltaTime;
        foreach (LTDescr d in tweens.ToArray())
        {
            bool dropped = d.owner == null;
            if (!dropped && d.Step(d.estimated ? unscaled : dt))
            {
                dropped = true;
                if (d.destroyOnComplete) UnityEngine.Object.Destroy(d.owner);
            }
            if (dropped) tweens.Remove(d);
        }
    }

    public static void reset() { tweens.Clear(); lastId = 0; }

    public static void cancel(int id) { tweens.RemoveAll(d => d.id == id); }

    public static void cancel(GameObject go) { tweens.RemoveAll(d => d.owner == go); }

    // Positions: a RectTransform moves its anchoredPosition (a Vector3 target also sets local z);
    // a GameObject moves its world position (a Vector2 target keeps z).
    public static LTDescr move(GameObject go, Vector3 to, float time) =>
        Add(go, time, to, () => go.transform.position, v => go.transform.position = v);

    public static LTDescr move(GameObject go, Vector2 to, float time) =>
        Add(go, time, new Vector3(to.x, to.y, 0f), () => go.transform.position,
            v => go.transform.position = new Vector3(v.x, v.y, go.transform.position.z));

    public static LTDescr move(RectTransform rt, Vector3 to, float time) =>
        Add(Owner(rt), time, to, () => new Vector3(rt.anchoredPosition.x, rt.anchoredPosition.y, rt.localPosition.z), v =>
        {
            Vector3 p = rt.localPosition;
            rt.localPosition = new Vector3(p.x, p.y, v.z);
            rt.anchoredPosition = new Vector2(v.x, v.y);
        });

    public static LTDescr move(RectTransform rt, Vector2 to, float time) =>
        Add(Owner(rt), time, new Vector3(to.x, to.y, 0f), () => new Vector3(rt.anchoredPosition.x, rt.anchoredPosition.y, 0f),
            v => rt.anchoredPosition = new Vector2(v.x, v.y));

    public static LTDescr moveX(GameObject go, float to, float time) =>
        Add(go, time, to, () => go.transform.position.x, x => { Vector3 p = go.transform.position; go.transform.position = new Vector3(x, p.y, p.z); });

    public static LTDescr moveY(GameObject go, float to, float time) =>
        Add(go, time, to, () => go.transform.position.y, y => { Vector3 p = go.transform.position; go.transform.position = new Vector3(p.x, y, p.z); });

    public static LTDescr moveX(RectTransform rt, float to, float time) =>
        Add(Owner(rt), time, to, () => rt.anchoredPosition.x, x => rt.anchoredPosition = new Vector2(x, rt.anchoredPosition.y));

    public static LTDescr moveY(RectTransform rt, float to, float time) =>
        Add(Owner(rt), time, to, () => rt.anchoredPosition.y, y => rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, y));

    public static LTDescr moveLocal(GameObject go, Vector3 to, float time) =>
        Add(go, time, to, () => go.transform.localPosition, v => go.transform.localPosition = v);

    public static LTDescr moveLocalX(GameObject go, float to, float time) =>
        Add(go, time, to, () => go.transform.localPosition.x, x => { Vector3 p = go.transform.localPosition; go.transform.localPosition = new Vector3(x, p.y, p.z); });

    public static LTDescr moveLocalY(GameObject go, float to, float time) =>
        Add(go, time, to, () => go.transform.localPosition.y, y => { Vector3 p = go.transform.localPosition; go.transform.localPosition = new Vector3(p.x, y, p.z); });

    public static LTDescr moveLocalZ(GameObject go, float to, float time) =>
        Add(go, time, to, () => go.transform.localPosition.z, z => { Vector3 p = go.transform.localPosition; go.transform.localPosition = new Vector3(p.x, p.y, z); });

    // Rotations tween euler angles the short way round and end exactly on the target.
    public static LTDescr rotate(GameObject go, Vector3 to, float time) =>
        Angles(Add(go, time, to, () => go.transform.eulerAngles, v => go.transform.eulerAngles = v));

    public static LTDescr rotateLocal(GameObject go, Vector3 to, float time) =>
        Angles(Add(go, time, to, () => go.transform.localEulerAngles, v => go.transform.localEulerAngles = v));

    public static LTDescr rotateY(GameObject go, float to, float time) =>
        Angles(Add(go, time, to, () => go.transform.eulerAngles.y, y => { Vector3 e = go.transform.eulerAngles; go.transform.eulerAngles = new Vector3(e.x, y, e.z); }));

    public static LTDescr rotateZ(GameObject go, float to, float time) =>
        Angles(Add(go, time, to, () => go.transform.eulerAngles.z, z => { Vector3 e = go.transform.eulerAngles; go.transform.eulerAngles = new Vector3(e.x, e.y, z); }));

    // Local scale; a Vector2 target keeps z.
    public static LTDescr scale(GameObject go, Vector3 to, float time) => Scale(go, go != null ? go.transform : null, to, true, time);
    public static LTDescr scale(GameObject go, Vector2 to, float time) => Scale(go, go != null ? go.transform : null, to, false, time);
    public static LTDescr scale(RectTransform rt, Vector3 to, float time) => Scale(Owner(rt), rt, to, true, time);
    public static LTDescr scale(RectTransform rt, Vector2 to, float time) => Scale(Owner(rt), rt, to, false, time);

    // Colour alpha of the Graphic / SpriteRenderer / CanvasGroup: a GameObject's and its children's,
    // a RectTransform's own only.
    public static LTDescr alpha(GameObject go, float to, float time) =>
        Add(go, time, to, () => GetAlpha(go, true) ?? 1f, a => SetAlpha(go, a, true));

    public static LTDescr alpha(RectTransform rt, float to, float time) =>
        Add(Owner(rt), time, to, () => GetAlpha(Owner(rt), false) ?? 1f, a => SetAlpha(Owner(rt), a, false));

    // A plain number from 'from' to 'to', handed to setOnUpdate's callback.
    public static LTDescr value(GameObject go, float from, float to, float time)
    {
        LTDescr d = null;
        d = Add(go, time, to, () => from, v => d.onUpdate?.Invoke(v));
        return d;
    }

    static GameObject Owner(Component c) => c != null ? c.gameObject : null;

    static LTDescr Angles(LTDescr d) { d.angles = true; return d; }

    static LTDescr Scale(GameObject owner, Transform t, Vector3 to, bool withZ, float time) =>
        Add(owner, time, to, () => t.localScale, v => t.localScale = new Vector3(v.x, v.y, withZ ? v.z : t.localScale.z));

    static LTDescr Add(GameObject owner, float time, float to, Func<float> get, Action<float> set) =>
        Add(owner, time, new Vector3(to, 0f, 0f), () => new Vector3(get(), 0f, 0f), v => set(v.x));

    static LTDescr Add(GameObject owner, float time, Vector3 to, Func<Vector3> get, Action<Vector3> set)
    {
        var d = new LTDescr { id = ++lastId, owner = owner, time = time, to = to, get = get, set = set };
        tweens.Add(d);
        return d;
    }

    static float? GetAlpha(GameObject go, bool children)
    {
        Graphic g = go.GetComponent<Graphic>();
        if (g != null) return g.color.a;
        SpriteRenderer s = go.GetComponent<SpriteRenderer>();
        if (s != null) return s.color.a;
        CanvasGroup c = go.GetComponent<CanvasGroup>();
        if (c != null) return c.alpha;
        for (int i = 0; children && i < go.transform.childCount; i++)
        {
            float? a = GetAlpha(go.transform.GetChild(i).gameObject, true);
            if (a.HasValue) return a;
        }
        return null;
    }

    static void SetAlpha(GameObject go, float a, bool children)
    {
        Graphic g = go.GetComponent<Graphic>();
        if (g != null) { Color col = g.color; col.a = a; g.color = col; }
        SpriteRenderer s = go.GetComponent<SpriteRenderer>();
        if (s != null) { Color col = s.color; col.a = a; s.color = col; }
        CanvasGroup c = go.GetComponent<CanvasGroup>();
        if (c != null) c.alpha = a;
        for (int i = 0; children && i < go.transform.childCount; i++) SetAlpha(go.transform.GetChild(i).gameObject, a, true);
    }
}
