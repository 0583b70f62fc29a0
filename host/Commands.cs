/*
 * Turns each typed line into one action on the built scene and returns the text to print, which is
 * empty for most commands. Run splits the line into words and dispatches on the first one. Most
 * commands locate a target with Find, by path, path tail, name or component class, send it a
 * message and step one engine frame. Screen lists label texts, slider values and HUD texts under
 * the paths PathOf builds, so Find accepts its output back.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

// The player's typed input: one command a line, run against the scene the host built.
public class Commands
{
    public bool Quit { get; private set; }

    public string Run(string line)
    {
        // Words, or "quoted words" for names with spaces.
        string[] words = Regex.Matches(line ?? "", "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
        if (words.Length == 0) return "";
        // rest(i) rejoins the words from i with single spaces, so runs of spaces collapse and
        // quotes are gone.
        string rest(int i) => string.Join(" ", words.Skip(i));
        var ci = CultureInfo.InvariantCulture;
        switch (words[0])
        {
            case "quit": Quit = true; return "";
            // Runs the engine for the given seconds, parsed with the invariant culture.
            case "wait": EngineHost.Run(float.Parse(words[1], ci)); return "";
            case "screen": return Screen();
            case "prefs": PlayerPrefs.Save(); string f = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "prefs.json"; return File.Exists(f) ? File.ReadAllText(f).Trim() : "{}";
            case "call":
                // With a fourth word, everything after the method name becomes one argument typed
                // by Arg. Otherwise the message carries no argument, and DontRequireReceiver lets
                // a method no component has pass silently.
                if (words.Length > 3) Find(words[1]).SendMessage(words[2], Arg(rest(3)), SendMessageOptions.DontRequireReceiver);
                else Find(words[1]).SendMessage(words[2], SendMessageOptions.DontRequireReceiver);
                break;
            case "click": Find(words[1]).SendMessage("OnClick", SendMessageOptions.DontRequireReceiver); break;
            case "press": Find(words[1]).SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver); break;
            case "release": Find(words[1]).SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver); break;
            case "type": // an input's text, or a slider dragged to a value
                GameObject o = Find(words[1]);
                // A slider takes a float; any other target must carry a UIInput, which receives
                // the rest of the line as its text.
                if (o.GetComponent<UISlider>() != null) o.GetComponent<UISlider>().value = float.Parse(words[2], ci);
                else o.GetComponent<UIInput>().value = rest(2);
                break;
            case "key": EngineHost.KeyDown(Enum.Parse<KeyCode>(words[1], true)); break;
            case "stick": UltimateJoystick.SetPosition("Movement", new Vector2(float.Parse(words[1], ci), float.Parse(words[2], ci))); break;
            default: return "unknown command: " + words[0];
        }
        // Only the commands that break out of the switch reach this line and advance one frame;
        // quit, wait, screen, prefs and unknown words return first. A missing word or object
        // throws, and the caller reports it.
        EngineHost.Frame();
        return "";
    }

    static object Arg(string s)
    {
        // The tries run in order, so "3" is an int, "3.5" a float, "true" or "False" a bool, the
        // literal null is null and anything else stays a string.
        if (s == "null") return null;
        if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
        if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return f;
        if (bool.TryParse(s, out bool b)) return b;
        return s;
    }

    /// <summary>
    /// A sliderMusic object under Settings under GUI gives GUI/Settings/sliderMusic, and a root
    /// gives just its name.
    /// </summary>
    public static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    // A scene object by path, by the end of its path, by name or by a component's class name;
    // active objects first, then inactive ones.
    public static GameObject Find(string name)
    {
        // Inactive objects are included, and the stable sort puts active ones first while keeping
        // each group's order. Each test scans the whole list before the next one is tried, so an
        // exact path beats an active object that only matches by name. The tail test needs a slash
        // before the tail: Settings/sliderMusic matches GUI/Settings/sliderMusic.
        var all = UnityEngine.Object.FindObjectsOfType<Transform>(true).OrderBy(t => t.gameObject.activeInHierarchy ? 0 : 1).ToList();
        Func<Transform, bool>[] tests =
        {
            t => PathOf(t) == name, t => PathOf(t).EndsWith("/" + name), t => t.name == name || t.name == name + "(Clone)",
            t => t.GetComponents<Component>().Any(c => c != null && c.GetType().Name == name)
        };
        foreach (var test in tests)
        {
            Transform hit = all.FirstOrDefault(test);
            if (hit != null) return hit.gameObject;
        }
        throw new ArgumentException("no object " + name);
    }

    // The active labels (path: text), sliders (path = value) and the HUD texts shown.
    public static string Screen()
    {
        var sb = new StringBuilder();
        foreach (UILabel l in UnityEngine.Object.FindObjectsOfType<UILabel>())
            if (l.enabled && l.text != "") sb.AppendLine(PathOf(l.transform) + ": " + l.text.Replace("\n", "\\n"));
        foreach (UISlider s in UnityEngine.Object.FindObjectsOfType<UISlider>())
            sb.AppendLine(PathOf(s.transform) + " = " + s.value.ToString("0.##", CultureInfo.InvariantCulture));
        foreach (HUDText h in UnityEngine.Object.FindObjectsOfType<HUDText>())
            foreach (string t in h.ShownTexts) sb.AppendLine(PathOf(h.transform) + " > " + t);
        return sb.ToString().TrimEnd();
    }
}
