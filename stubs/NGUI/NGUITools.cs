// Stand-in for NGUI's NGUITools (helper functions of the UI kit).
using System;
using UnityEngine;

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = UnityEngine.Object.Instantiate(prefab);
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    public static int RandomRange(int min, int max)
    {
        return min == max ? min : UnityEngine.Random.Range(min, max + 1);
    }

    // Sound is a device: nothing is played.
    public static AudioSource PlaySound(AudioClip clip, float volume) { return null; }

    // Raises the depths of go's widgets above every other widget in the scene.
    public static void BringForward(GameObject go)
    {
        UIWidget[] mine = go.GetComponentsInChildren<UIWidget>(true);
        if (mine.Length == 0) return;
        int top = int.MinValue, low = int.MaxValue;
        foreach (UIWidget w in UnityEngine.Object.FindObjectsOfType<UIWidget>())
            if (Array.IndexOf(mine, w) < 0) top = Math.Max(top, w.depth);
        foreach (UIWidget w in mine) low = Math.Min(low, w.depth);
        if (top == int.MinValue || low > top) return;
        foreach (UIWidget w in mine) w.depth += top + 1 - low;
    }
}
