// Stand-in for the iTween plug-in, in the form that the scripts call it: each call adds a tween to
// the object, which moves or scales it over `time` after `delay` and ends on the target.
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EasingType { linear, easeOutBack, easeInOutBack }

    bool scale;
    bool local;
    float time, delay, elapsed;
    Vector3 from;
    Vector3[] path;
    bool running;

    public static void moveTo(GameObject target, float time, float delay, Vector3 position, EasingType easing = EasingType.linear)
    {
        Add(target, time, delay, false, false, position);
    }

    public static void scaleTo(GameObject target, float time, float delay, Vector3 scale)
    {
        Add(target, time, delay, true, true, scale);
    }

    // Along the curve from where the object is through the points, in its parent's space.
    public static void moveToBezier(GameObject target, float time, float delay, Vector3[] points)
    {
        Add(target, time, delay, false, true, points);
    }

    static void Add(GameObject target, float time, float delay, bool scale, bool local, params Vector3[] path)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.time = time;
        tween.delay = delay;
        tween.scale = scale;
        tween.local = local;
        tween.path = path;
    }

    Vector3 Value
    {
        get { return scale ? transform.localScale : local ? transform.localPosition : transform.position; }
        set
        {
            if (scale) transform.localScale = value;
            else if (local) transform.localPosition = value;
            else transform.position = value;
        }
    }

    void Update()
    {
        if (!running)
        {
            delay -= Time.deltaTime;
            if (delay > 0) return;
            running = true;
            from = Value;
        }
        elapsed += Time.deltaTime;
        float t = time <= 0 ? 1 : Mathf.Clamp01(elapsed / time);
        Vector3 a = Vector3.Lerp(from, path[0], t);
        for (int i = 1; i < path.Length; i++)
            a = Vector3.Lerp(a, Vector3.Lerp(path[i - 1], path[i], t), t);
        Value = a;
        if (t >= 1) Destroy(this);
    }
}
