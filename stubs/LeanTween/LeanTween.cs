// Stand-in for LeanTween (global namespace): LeanTween/LTDescr tweens stepped each frame by a hidden LeanTween component.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// One tween. It starts after its delay (taking its start value then), moves linearly with
/// Time.deltaTime, and at the end sets the final value and calls the completion action. A tween
/// whose target was destroyed is dropped without callbacks.
/// </summary>
public class LTDescr
{
    internal Object target;
    internal float time;
    internal float delay;
    internal float elapsed;
    internal int loops = 1;
    internal bool pingPong;
    internal bool done;
    internal Action onComplete;
    internal Func<Action<float>> setup;
    Action<float> apply;

    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setLoopCount(int loopCount) { loops = loopCount; return this; }

    /// <summary>Goes back and forth without end.</summary>
    public LTDescr setLoopPingPong()
    {
        pingPong = true;
        loops = -1;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

    internal void Advance(float dt)
    {
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f) return;
            dt = -delay;
            delay = 0f;
        }
        apply = apply ?? setup();
        elapsed += dt;
        if (time <= 0f || (loops > 0 && elapsed >= time * loops))
        {
            apply(pingPong && loops > 0 && loops % 2 == 0 ? 0f : 1f);
            done = true;
            if (onComplete != null) onComplete();
            return;
        }
        int loop = (int)(elapsed / time);
        float p = (elapsed - loop * time) / time;
        apply(pingPong && loop % 2 == 1 ? 1f - p : p);
    }
}

public class LeanTween : MonoBehaviour
{
    static readonly List<LTDescr> live = new List<LTDescr>();
    static LeanTween driver;

    void Update()
    {
        foreach (LTDescr d in live.ToArray())
        {
            if (d.done) continue;
            if (d.target == null)
            {
                d.done = true;
                continue;
            }
            d.Advance(Time.deltaTime);
        }
        live.RemoveAll(d => d.done);
    }

    public static void init(int maxSimultaneousTweens)
    {
        // No fixed pool here: tweens are kept in a list of any length.
    }

    /// <summary>Drops the object's tweens without their callbacks.</summary>
    public static void cancel(GameObject gameObject)
    {
        // Only tweens whose target is this GameObject itself match, so tweens from size and
        // alphaCanvas, which target a component, are not cancelled here, whereas LeanTween matches
        // those by their component's GameObject.
        foreach (LTDescr d in live)
            if (d.target == gameObject) d.done = true;
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Vector(gameObject, time, () => t.position, v => t.position = v, to);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Vector(gameObject, time, () => t.localPosition, v => t.localPosition = v, to);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Value(gameObject, time, () => t.localPosition.y,
            y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z), to);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Vector(gameObject, time, () => t.localScale, v => t.localScale = v, to);
    }

    public static LTDescr size(RectTransform rectTrans, Vector2 to, float time)
    {
        return Vector(rectTrans, time, () => rectTrans.sizeDelta, v => rectTrans.sizeDelta = v, to);
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        return Value(canvasGroup, time, () => canvasGroup.alpha, a => canvasGroup.alpha = a, to);
    }

    /// <summary>Fades the object's SpriteRenderer, or else its UI Image.</summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        SpriteRenderer sprite = gameObject.GetComponent<SpriteRenderer>();
        Image image = gameObject.GetComponent<Image>();
        Func<Color> get = () => sprite != null ? sprite.color : image != null ? image.color : Color.white;
        Action<Color> set = c =>
        {
            if (sprite != null) sprite.color = c;
            else if (image != null) image.color = c;
        };
        return Value(gameObject, time, () => get().a, a => set(new Color(get().r, get().g, get().b, a)), to);
    }

    static LTDescr Vector(Object target, float time, Func<Vector3> get, Action<Vector3> set, Vector3 to)
    {
        return Add(target, time, () =>
        {
            Vector3 from = get();
            return p => set(from + (to - from) * p);
        });
    }

    static LTDescr Value(Object target, float time, Func<float> get, Action<float> set, float to)
    {
        return Add(target, time, () =>
        {
            float from = get();
            return p => set(from + (to - from) * p);
        });
    }

    static LTDescr Add(Object target, float time, Func<Action<float>> setup)
    {
        if (driver == null)
        {
            GameObject go = new GameObject("~LeanTween");
            DontDestroyOnLoad(go);
            driver = go.AddComponent<LeanTween>();
        }
        LTDescr d = new LTDescr { target = target, time = time, setup = setup };
        live.Add(d);
        return d;
    }
}
