// Stand-in for NGUI's UI2DSprite (a widget drawing an engine Sprite).
using UnityEngine;

public class UI2DSprite : UIWidget
{
    public Sprite sprite2D;
    public float fillAmount = 1f;
}
