/*
 * Runs scenes from text commands read line by line on standard input. Main sets the invariant
 * culture, loads the menu and runs one frame, then passes each line to Execute until input ends or
 * the application quits. Load swaps scenes through the engine's destroy, begin and end calls, and
 * a scene change requested during a frame waits until that frame is over. Commands find objects by
 * name or slash path, send pointer events, set text, press keys, feed platform weights or advance
 * time, and most run a frame afterwards. Show prints the object tree with a short state per
 * component from Describe.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using SolviraDevelopment.PlatformPackage.StaticVR;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: builds each scene's objects, runs frames of a fixed 1/60 s and carries out the
/// typed commands (see README.md).
/// </summary>
public static class Player
{
    /// <summary>
    /// One simulated frame lasts 1/60 s, so one second of waiting is 60 frames.
    /// </summary>
    public const float FrameTime = 1f / 60f;
    /// <summary>
    /// Set by RequestLoad and consumed by Frame after the engine's frame.
    /// </summary>
    private static string _pendingScene;

    public static string CurrentScene { get; private set; }

    public static void Main(string[] args)
    {
        // Both new threads and the current thread use the invariant culture, so numbers in
        // commands and output use a point as decimal separator whatever the machine's settings.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Load("menu");
        Frame();
        string line;
        // The loop stops at end of input, when ReadLine returns null, or when Execute returns
        // false after a quit.
        while ((line = Console.ReadLine()) != null)
        {
            if (!Execute(line))
                break;
        }
    }

    public static void Load(string scene)
    {
        // The name is resolved before anything is destroyed, so an unknown scene throws
        // ArgumentException and leaves the current scene in place; Execute prints the message.
        Action build = scene switch
        {
            "menu" => MenuScene.Build,
            "exercise" => ExerciseScene.Build,
            "files" => FilesScene.Build,
            _ => throw new ArgumentException($"No scene named '{scene}' (menu, exercise, files)."),
        };
        // The steps run in the order destroy, begin, build, end. CurrentScene changes only after
        // the build has finished.
        Engine.DestroyScene();
        Engine.BeginLoad();
        build();
        Engine.EndLoad();
        CurrentScene = scene;
        Console.WriteLine($"Scene '{scene}' loaded.");
    }

    /// <summary>Loads the scene once the current frame is over, as the engine does.</summary>
    public static void RequestLoad(string scene) => _pendingScene = scene;

    public static void Frame()
    {
        Engine.RunFrame(FrameTime);
        if (_pendingScene != null)
        {
            // The pending name is cleared before Load. A load that throws is then not retried
            // every frame, and a RequestLoad made while the new scene builds stays pending for the
            // next frame.
            string scene = _pendingScene;
            _pendingScene = null;
            Load(scene);
        }
    }

    public static void Wait(float seconds)
    {
        // Rounds to whole frames, with at least one. Wait 0.5 runs 30 frames, wait 0.01 rounds 0.6
        // up to 1, and wait 0 still runs 1.
        for (int i = 0; i < Mathf.Max(1, (int)Math.Round(seconds / FrameTime)); i++)
            Frame();
    }

    /// <summary>The object of that name (or path of names, `Popup/Root`), active in the hierarchy, in hierarchy order.</summary>
    public static GameObject Find(string name) => Find(name, activeOnly: true);

    /// <summary>The object of that name or path, active or not.</summary>
    public static GameObject FindAny(string name) => Find(name, activeOnly: false);

    /// <summary>
    /// Walk yields an object, then its descendants depth first. With activeOnly, an object whose
    /// own active flag is off is skipped together with its whole subtree.
    /// </summary>
    private static GameObject Find(string path, bool activeOnly)
    {
        IEnumerable<GameObject> Walk(Transform t)
        {
            if (activeOnly && !t.gameObject.activeSelf) yield break;
            yield return t.gameObject;
            foreach (Transform child in t)
                foreach (GameObject o in Walk(child)) yield return o;
        }
        IEnumerable<GameObject> scope = Engine.Objects.Where(o => o.transform.parent == null).SelectMany(o => Walk(o.transform));
        GameObject found = null;
        // Each path segment is searched below the previous match. For "Popup/Root", the first
        // "Popup" anywhere is found, then the first "Root" among its descendants. With duplicate
        // names, only the first in hierarchy order can be reached without a path.
        foreach (string name in path.Split('/'))
        {
            found = scope.FirstOrDefault(o => o.name == name);
            if (found == null) return null;
            scope = found.transform.Cast<Transform>().SelectMany(Walk);
        }
        return found;
    }

    /// <summary>Carries out one command line; false once the application has quit.</summary>
    public static bool Execute(string line)
    {
        // Splitting drops empty entries, so repeated spaces collapse: "click  Button   Front"
        // names "Button Front".
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # are skipped, and reading continues.
        if (words.Length == 0 || words[0].StartsWith("#"))
            return true;
        try
        {
            return Execute(words[0], string.Join(' ', words.Skip(1)), words);
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
        {
            Console.WriteLine(e.Message);
            return true;
        }
    }

    private static bool Execute(string command, string rest, string[] words)
    {
        switch (command)
        {
            case "load":
                Load(rest);
                Frame();
                break;
            case "click":
                // An optional point inside the object, in fractions of its size from the lower-left corner.
                Vector2? point = null;
                // Coordinates need at least four words. "click GraphArea 0.25 0.75" clicks a
                // quarter across and three quarters up, while in "click TareButton 0" the "0"
                // stays part of the name. The last two words are read as a point only when the
                // name left without them finds an active object.
                if (words.Length >= 4 && float.TryParse(words[^2], NumberStyles.Float, CultureInfo.InvariantCulture, out float x) &&
                    float.TryParse(words[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y) && Find(string.Join(' ', words[1..^2])) != null)
                {
                    point = new Vector2(x, y);
                    rest = string.Join(' ', words[1..^2]);
                }
                // Handlers that also take pointer-down receive it just before the click.
                Send<IPointerClickHandler>(rest, (h, d) => { if (h is IPointerDownHandler down) down.OnPointerDown(d); h.OnPointerClick(d); }, point);
                break;
            case "hover":
                Send<IPointerEnterHandler>(rest, (h, d) => h.OnPointerEnter(d));
                break;
            case "leave":
                Send<IPointerExitHandler>(rest, (h, d) => h.OnPointerExit(d));
                break;
            case "type":
                TypeText(words.Skip(1).ToArray());
                break;
            case "key":
                // The key name is matched ignoring case. An unknown name throws ArgumentException,
                // which the caller reports.
                UnityEngine.Input.PressKey(Enum.Parse<KeyCode>(rest, true));
                Frame();
                break;
            case "platform":
                // The weights are read in the order the error message gives, and any count other
                // than eight is refused.
                float[] weights = words.Skip(1).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                if (weights.Length != 8)
                    throw new FormatException("platform takes eight weights: LFL LFR LRL LRR RFL RFR RRL RRR.");
                StaticVR_Manager.Input.Feed(weights);
                Frame();
                break;
            case "wait":
                Wait(float.Parse(rest, CultureInfo.InvariantCulture));
                break;
            case "show":
                // An empty rest becomes null, which prints every root of the scene.
                Console.Write(Show(rest == "" ? null : rest));
                break;
            case "quit":
                Application.Quit();
                // Runs up to 600 frames (10 s of simulated time) for the quit to complete, then
                // returns false once hasQuit is set.
                for (int i = 0; i < 600 && !Application.hasQuit; i++)
                    Frame();
                return !Application.hasQuit;
            default:
                Console.WriteLine($"Unknown command '{command}': load, click, hover, leave, type, key, platform, wait, show, quit.");
                break;
        }
        return !Application.hasQuit;
    }

    private static void Send<T>(string name, Action<T, PointerEventData> send, Vector2? point = null)
    {
        GameObject target = Find(name);
        if (target == null)
        {
            Console.WriteLine($"No active object named '{name}'.");
            return;
        }
        Vector2 fractions = point ?? new Vector2(0.5f, 0.5f);
        // The position is ScreenPivot plus the rect's lower-left corner plus its size scaled by
        // the fractions; (0.5, 0.5) gives the rect's center. Objects without a RectTransform get
        // zero.
        var data = new PointerEventData { position = target.transform is RectTransform rect ? rect.ScreenPivot + rect.rect.min + Vector2.Scale(rect.rect.size, fractions) : Vector2.zero };
        foreach (T handler in target.GetComponents<T>())
        {
            // An exception from one handler is logged, so the other handlers still get the event
            // and the frame still runs.
            try { send(handler, data); }
            catch (Exception e) { Debug.LogException(e); }
        }
        Frame();
    }

    private static void TypeText(string[] words)
    {
        // Tries the longest name first and always leaves at least one word of text. For the words
        // HeightText 172 cm, it tries "HeightText 172", then "HeightText", and sets the text to
        // "172 cm".
        for (int split = words.Length - 1; split >= 1; split--)
        {
            GameObject target = Find(string.Join(' ', words.Take(split)));
            if (target == null) continue;
            // GetComponentInChildren checks the object itself before its children, so the first
            // Text found on it or below receives the text.
            Text text = target.GetComponentInChildren<Text>();
            if (text == null)
            {
                Console.WriteLine($"type NAME TEXT: '{target.name}' has no text.");
                return;
            }
            text.text = string.Join(' ', words.Skip(split));
            Frame();
            return;
        }
        Console.WriteLine("type NAME TEXT: no active object of that name.");
    }

    /// <summary>The object (or every root of the scene) as a tree, with what a person would see of it.</summary>
    public static string Show(string name = null)
    {
        var text = new StringBuilder();
        void Print(GameObject o, int depth)
        {
            // Each component is described, and those Describe returns null for are left out.
            string state = string.Join(", ", o.GetComponents<Component>().Select(Describe).Where(d => d != null));
            text.AppendLine($"{new string(' ', depth * 2)}{o.name}{(o.activeSelf ? "" : " (inactive)")}{(state == "" ? "" : ": " + state)}");
            // Children of an inactive object are not printed, except under the object Show was
            // asked for.
            if (o.activeSelf || depth == 0)
                foreach (Transform child in o.transform) Print(child.gameObject, depth + 1);
        }
        // A named object is found with FindAny, so inactive objects can be shown too.
        IEnumerable<GameObject> roots = name == null ? Engine.Objects.Where(o => o.transform.parent == null) : new[] { FindAny(name) }.Where(o => o != null);
        foreach (GameObject root in roots) Print(root, 0);
        if (text.Length == 0) text.AppendLine($"No object named '{name}'.");
        return text.ToString();
    }

    private static string Describe(Component c)
    {
        // Converts to Color32 and prints red, green, blue and alpha as two hex digits each; opaque
        // white is #FFFFFFFF.
        string Hex(Color col) => $"#{((Color32)col).r:X2}{((Color32)col).g:X2}{((Color32)col).b:X2}{((Color32)col).a:X2}";
        // The first matching case wins, so the disabled-behaviour case applies only to components
        // that none of the earlier cases matched.
        switch (c)
        {
            case Text t: return $"text=\"{t.text.Replace("\n", "\\n")}\"";
            case Toggle t: return $"isOn={t.isOn}" + (t.interactable ? "" : " (not interactable)");
            case Button b: return $"interactable={b.interactable}";
            case Dropdown d: return $"value={d.value} ({d.options.ElementAtOrDefault(d.value)?.text})";
            case RawImage r: return r.texture == null ? "texture=none" : $"texture={r.texture.width}x{r.texture.height}";
            case Image i: return $"color={Hex(i.color)}" + (i.enabled ? "" : " (hidden)");
            case SpriteRenderer s: return $"color={Hex(s.color)}";
            case LineRenderer l: return $"points={l.positionCount}";
            // An Animator with no bools or triggers is left out. Otherwise it prints its bools as
            // name=value, then its triggers followed by "!".
            case Animator a: return a.bools.Count + a.triggers.Count == 0 ? null : "animator=" + string.Join(" ", a.bools.Select(p => $"{p.Key}={p.Value}").Concat(a.triggers.Select(t => t + "!")));
            case AudioSource s: return s.isPlaying ? "playing" : null;
            case CustomToggle t: return $"toggled={t.IsToggled}" + (t.Disabled ? " (disabled)" : "");
            case ToggleLock l: return l.Toggled ? "locked" : "unlocked";
            case ProgressBar p: return $"progress={p.Progress:F2}";
            // A bar's height is read from its anchorMax.y and printed with two decimals.
            case Bar bar: return "height=" + ((RectTransform)bar.transform).anchorMax.y.ToString("F2", CultureInfo.InvariantCulture);
            case BarChart chart:
                // _values is private to BarChart and read by reflection. DualBarChart charts also
                // land in this case, since they derive from BarChart.
                var values = (List<float>)typeof(BarChart).GetField("_values", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(chart);
                return "values=[" + string.Join(" ", values.Select(v => v.ToString("0.##", CultureInfo.InvariantCulture))) + "]";
            case Behaviour b when !b.enabled: return $"{b.GetType().Name} disabled";
            default: return null;
        }
    }
}
