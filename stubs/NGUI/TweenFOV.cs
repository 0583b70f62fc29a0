// Stand-in for NGUI's TweenFOV (changes its camera's field of view).
using UnityEngine;

public class TweenFOV : UITweener
{
    public float from = 45f;
    public float to = 45f;

    public float value
    {
        get { Camera c = GetComponent<Camera>(); return c != null ? c.fieldOfView : from; }
        set { Camera c = GetComponent<Camera>(); if (c != null) c.fieldOfView = value; }
    }

    protected override void OnUpdate(float f) { value = from + (to - from) * f; }
    public override void SetStartToCurrentValue() { from = value; }
}
