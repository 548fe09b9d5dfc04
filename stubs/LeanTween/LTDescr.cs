// Small working replacement for LeanTween's LTDescr: one running tween and its settings.
using System;
using UnityEngine;

public class LTDescr
{
    public int id;

    internal GameObject owner;        // the tween is dropped once this is destroyed
    internal float time, delay, passed;
    internal bool started, estimated, destroyOnComplete, angles;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Func<Vector3> get;       // reads the property (floats use x)
    internal Action<Vector3> set;     // writes the property
    internal Vector3 from, to;
    internal Action<float> onUpdate;

    /// <summary>
    /// Only these five setters exist here; the real LTDescr has many more, such as setOnComplete
    /// and setLoopPingPong.
    /// </summary>
    public LTDescr setEase(LeanTweenType type) { ease = type; return this; }
    public LTDescr setDelay(float seconds) { delay = seconds; return this; }
    public LTDescr setDestroyOnComplete(bool destroy) { destroyOnComplete = destroy; return this; }
    public LTDescr setUseEstimatedTime(bool useEstimatedTime) { estimated = useEstimatedTime; return this; }
    public LTDescr setOnUpdate(Action<float> callback) { onUpdate = callback; return this; }

    // Advances the tween by dt seconds; true when it has finished.
    internal bool Step(float dt)
    {
        if (!started)
        {
            delay -= dt;
            if (delay > 0f) return false;
            started = true;
            passed = -delay;
            from = get();
        }
        else passed += dt;

        float ratio = time <= 0f ? 1f : Math.Min(1f, passed / time);
        if (ratio >= 1f) { set(to); return true; }
        float e = Ease(ease, ratio);
        set(new Vector3(Lerp(from.x, to.x, e), Lerp(from.y, to.y, e), Lerp(from.z, to.z, e)));
        return false;
    }

    float Lerp(float a, float b, float e)
    {
        float d = b - a;
        if (angles) { d %= 360f; if (d > 180f) d -= 360f; else if (d < -180f) d += 360f; }
        return a + d * e;
    }

    static float Ease(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return t * (2f - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case LeanTweenType.easeOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
            case LeanTweenType.easeInBack: return 2.70158f * t * t * t - 1.70158f * t * t;
            case LeanTweenType.easeInSine: return 1f - MathF.Cos(t * MathF.PI / 2f);
            case LeanTweenType.easeOutSine: return MathF.Sin(t * MathF.PI / 2f);
            case LeanTweenType.easeInOutSine: return (1f - MathF.Cos(t * MathF.PI)) / 2f;
            default: return t;
        }
    }
}
