// Stand-in for NGUI's UITweener (base of the tweens: a 0..1 factor moving over duration in game time).
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }
    public Style style = Style.Once;
    public float delay;
    public float duration = 1f;
    float factor, direction = 1f, startTime;
    bool started;

    protected abstract void OnUpdate(float factor);
    public abstract void SetStartToCurrentValue();

    void Update()
    {
        float delta = Time.deltaTime;
        if (!started) { delta = 0f; started = true; startTime = Time.time + delay; }
        if (Time.time < startTime) return;
        factor += duration > 0f ? direction * delta / duration : direction;
        if (style == Style.Loop && factor > 1f) factor -= Mathf.Floor(factor);
        else if (style == Style.PingPong && factor > 1f) { factor = 1f - (factor - Mathf.Floor(factor)); direction = -1f; }
        else if (style == Style.PingPong && factor < 0f) { factor = -factor - Mathf.Floor(-factor); direction = 1f; }
        if (style == Style.Once && (duration <= 0f || factor >= 1f || factor <= 0f))
        {
            factor = Mathf.Clamp01(factor);
            OnUpdate(factor);
            if ((direction > 0f && factor == 1f) || (direction < 0f && factor == 0f)) enabled = false;
        }
        else OnUpdate(factor);
    }

    public void Play(bool forward)
    {
        direction = forward ? 1f : -1f;
        if (!enabled) { enabled = true; started = false; }
        Update();
    }

    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }
}
