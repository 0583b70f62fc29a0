// Stand-in for NGUI's UIWidget (base of the UI kit's widgets).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;
    public int depth;
    int nativeWidth, nativeHeight;

    public float alpha { get { return color.a; } set { color.a = value; } }

    // Art is blank, so the native size is the size the widget was made with.
    public void MakePixelPerfect()
    {
        if (nativeWidth == 0) { nativeWidth = width; nativeHeight = height; }
        width = nativeWidth;
        height = nativeHeight;
    }
}
