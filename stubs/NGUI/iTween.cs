// Stand-in for iTween (tweening library): moves, scales, punches and shakes over time in game time.
using UnityEngine;

public class iTween : MonoBehaviour
{
    enum Kind { MoveTo, ScaleTo, PunchScale, ShakePosition, ShakeScale }
    Kind kind;
    Vector3 start, end;
    float time, elapsed;
    bool done;

    public static void MoveTo(GameObject target, Vector3 position, float time) { Launch(target, Kind.MoveTo, position, time); }
    public static void ScaleTo(GameObject target, Vector3 scale, float time) { Launch(target, Kind.ScaleTo, scale, time); }
    public static void PunchScale(GameObject target, Vector3 amount, float time) { Launch(target, Kind.PunchScale, amount, time); }
    public static void ShakePosition(GameObject target, Vector3 amount, float time) { Launch(target, Kind.ShakePosition, amount, time); }
    public static void ShakeScale(GameObject target, Vector3 amount, float time) { Launch(target, Kind.ShakeScale, amount, time); }

    public static void ScaleFrom(GameObject target, Vector3 scale, float time)
    {
        Vector3 original = target.transform.localScale;
        target.transform.localScale = scale;
        Launch(target, Kind.ScaleTo, original, time);
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween t in target.GetComponents<iTween>()) { t.done = true; Destroy(t); }
    }

    // A new tween of a kind replaces the running one; a punch or shake puts its value back first.
    static void Launch(GameObject target, Kind kind, Vector3 end, float time)
    {
        foreach (iTween old in target.GetComponents<iTween>())
        {
            if (old.done || old.kind != kind) continue;
            if (kind >= Kind.PunchScale) old.Set(old.start);
            old.done = true;
            Destroy(old);
        }
        iTween t = target.AddComponent<iTween>();
        t.kind = kind;
        t.end = end;
        t.time = time;
        t.start = t.Get();
    }

    bool OnPosition { get { return kind == Kind.MoveTo || kind == Kind.ShakePosition; } }
    Vector3 Get() { return OnPosition ? transform.position : transform.localScale; }
    void Set(Vector3 v) { if (OnPosition) transform.position = v; else transform.localScale = v; }

    void Update()
    {
        if (done) return;
        elapsed += Time.deltaTime;
        float p = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
        if (kind == Kind.MoveTo || kind == Kind.ScaleTo) Set(start + (end - start) * p);
        else if (kind == Kind.PunchScale) Set(start + end * (Mathf.Sin(p * Mathf.PI * 3f) * (1f - p)));
        else Set(start + new Vector3(end.x * Random.Range(-1f, 1f), end.y * Random.Range(-1f, 1f), end.z * Random.Range(-1f, 1f)) * (1f - p));
        if (p >= 1f) { done = true; Destroy(this); }
    }
}
