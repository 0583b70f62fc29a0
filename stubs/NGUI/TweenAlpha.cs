// Stand-in for NGUI's TweenAlpha (fades the widgets on its object).
using UnityEngine;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    public float value
    {
        get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.alpha : 1f; }
        set { foreach (UIWidget w in GetComponents<UIWidget>()) w.alpha = value; }
    }

    protected override void OnUpdate(float f) { value = from + (to - from) * f; }
    public override void SetStartToCurrentValue() { from = value; }
}
