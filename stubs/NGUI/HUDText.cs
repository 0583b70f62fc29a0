// Stand-in for NGUI HUD Text's HUDText (floating texts that stay shown for a while).
using System;
using System.Collections.Generic;
using UnityEngine;

public class HUDText : MonoBehaviour
{
    readonly List<KeyValuePair<string, float>> entries = new List<KeyValuePair<string, float>>();

    public string[] ShownTexts
    {
        get { Prune(); return entries.ConvertAll(e => e.Key).ToArray(); }
    }

    // Numbers show with their sign (zero is not shown); anything else as its text.
    public void Add(object obj, Color c, float stayDuration)
    {
        string s;
        if (obj is int || obj is float || obj is double || obj is long)
        {
            float v = Convert.ToSingle(obj);
            if (v == 0f) return;
            s = (v > 0f ? "+" : "") + Mathf.RoundToInt(v);
        }
        else s = obj == null ? "" : obj.ToString();
        entries.Add(new KeyValuePair<string, float>(s, Time.time + stayDuration));
    }

    void Update() { Prune(); }

    void Prune() { entries.RemoveAll(e => Time.time >= e.Value); }
}
