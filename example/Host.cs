/*
 * Drives the game without a screen, from text commands. Start resets Engine, builds the start
 * scene, runs one frame and prints its texts. Run then reads lines, echoes each one and hands it
 * to Execute. Execute splits the line and carries out one command: it finds objects by paths from
 * Engine.Roots, or calls scene scripts through reflection. It then runs a frame and calls
 * PrintChanges, which compares every active Text with the shown dictionary so that each command
 * prints only what it altered.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Fungus;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays Unity's part: builds the scenes, runs frames and carries out one command a line, then
/// prints the texts that changed.
/// </summary>
public static class Host
{
    /// <summary>
    /// Simulated time per frame; Wait steps by it, so one second of waiting runs about 20 frames.
    /// </summary>
    public const float FrameSeconds = 0.05f;
    /// <summary>
    /// Last recorded text of each Text component, the baseline PrintChanges compares against; keyed
    /// by component, so it only holds meaning for the current scenes.
    /// </summary>
    private static readonly Dictionary<Text, string> shown = new Dictionary<Text, string>();

    public static void Start()
    {
        Engine.Reset();
        // Starts the baseline empty so every text of the freshly built scene prints once after the
        // first frame.
        shown.Clear();
        Engine.SceneBuilder = Scenes.Build;
        Scenes.Build("StartGame");
        Engine.Frame(FrameSeconds);
        PrintChanges();
    }

    public static void Run(TextReader input)
    {
        Start();
        string line;
        // Stops at end of input or once the game asks to quit; blank lines and lines starting with
        // # are skipped without being echoed.
        while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            Execute(line);
        }
    }

    /// <summary>Carries out one command, runs a frame and prints what changed.</summary>
    public static void Execute(string line)
    {
        // The line must hold at least one word, since words[0] is read here and again after the
        // try.
        List<string> words = Split(line);
        string[] args = words.Skip(1).ToArray();
        try
        {
            // Missing arguments or bad paths throw inside the try, so a faulty command is reported
            // and the frame below still runs.
            switch (words[0])
            {
                case "call": Call(args[0], args.Skip(1).ToArray()); break;
                case "flow": Flow(Find(args[0]).GetComponent<Flowchart>(), args[1], args.Skip(2).ToArray()); break;
                case "click": Click(Find(args[0]), args[0]); break;
                // With no text given, the field is emptied.
                case "type": Find(args[0]).GetComponent<InputField>().text = args.Length > 1 ? args[1] : ""; break;
                case "set": Set(Find(args[0]), args[1], args.Length > 2 ? args[2] : null); break;
                case "var": Find(args[0]).GetComponent<Flowchart>().SetStringVariable(args[1], args[2]); break;
                case "open": Find(args[0]).SetActive(true); break;
                case "close": Find(args[0]).SetActive(false); break;
                // Key names must match KeyCode members exactly, for example key Return.
                case "key": Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), args[0])); break;
                case "wait": Wait(float.Parse(args[0], CultureInfo.InvariantCulture)); break;
                case "show": Show(Find(args[0]).transform, ""); break;
                default: Console.WriteLine("unknown command: " + words[0] + " (call, flow, click, type, set, var, open, close, key, wait, show)"); break;
            }
        }
        catch (Exception e)
        {
            // Reflection wraps a handler's own exception in TargetInvocationException; the inner
            // one is reported so the real cause shows.
            Engine.Report(e is TargetInvocationException t ? t.InnerException : e);
        }
        // wait has already run its own frames, so it gets no extra one.
        if (words[0] != "wait") Engine.Frame(FrameSeconds);
        PrintChanges();
    }

    /// <summary>Words split on spaces; "double quotes" keep a phrase together.</summary>
    private static List<string> Split(string line)
    {
        var words = new List<string>();
        var word = new StringBuilder();
        bool quoted = false, any = false;
        foreach (char c in line)
        {
            // A quote toggles phrase mode and counts as content, so "" yields an empty word: flow
            // Chart "a b" "" gives flow, Chart, a b and an empty word. Runs of spaces outside
            // quotes produce no empty words.
            if (c == '"') { quoted = !quoted; any = true; }
            else if (c == ' ' && !quoted) { if (any) words.Add(word.ToString()); word.Clear(); any = false; }
            else { word.Append(c); any = true; }
        }
        if (any) words.Add(word.ToString());
        return words;
    }

    public static void Wait(float seconds)
    {
        // Runs about seconds / FrameSeconds frames and stops early if quit is requested; zero or
        // negative seconds runs none.
        for (float t = 0; t < seconds && !Engine.QuitRequested; t += FrameSeconds) Engine.Frame(FrameSeconds);
    }

    /// <summary>Calls a handler of the scene's scripts by name, whatever its access, as a button or a flowchart would.</summary>
    private static void Call(string name, string[] args)
    {
        // Searches scripts under every root, inactive ones included, but only types from the
        // game's own assembly. The first script whose type has a method with this name and
        // argument count gets the call, and no other script does.
        foreach (MonoBehaviour script in Engine.Roots.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)).Where(s => s.GetType().Assembly == typeof(GameManager).Assembly))
        {
            MethodInfo m = Engine.FindMethod(script.GetType(), name, args.Length);
            if (m == null) continue;
            ParameterInfo[] ps = m.GetParameters();
            // Each text argument is converted in order to its parameter's type.
            m.Invoke(script, ps.Select((p, i) => Convert(args[i], p.ParameterType)).ToArray());
            return;
        }
        Console.WriteLine("no handler " + name + " with " + args.Length + " arguments");
    }

    /// <summary>Calls a handler as the chart's Call Method: it runs inside that chart's executing block.</summary>
    private static void Flow(Flowchart chart, string name, string[] args)
    {
        // Executing is reset in finally, so a throwing handler does not leave the chart marked as
        // running.
        chart.Executing = true;
        try { Call(name, args); }
        finally { chart.Executing = false; }
    }

    /// <summary>Clicks a button that is shown; a hidden one can't be clicked, as on a screen.</summary>
    private static void Click(GameObject go, string path)
    {
        // A button whose own object or any ancestor is inactive only prints a message.
        if (go.activeInHierarchy) go.GetComponent<Button>().onClick.Invoke();
        else Console.WriteLine("not shown, can't be clicked: " + path);
    }

    private static object Convert(string value, Type type)
    {
        if (type == typeof(string)) return value;
        // A GameObject parameter is given as a path and resolved through Find.
        if (type == typeof(GameObject)) return Find(value);
        // Invariant culture, so "1.5" parses as 1.5 whatever the machine's locale; a failed
        // conversion throws and Execute reports it.
        return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    /// <summary>A dropdown also takes the label of the chosen option, which the scene's option list held.</summary>
    private static void Set(GameObject go, string value, string label)
    {
        // Slider is tried first, then dropdown, both searched among children including inactive
        // ones. Otherwise go itself must carry a Toggle, and bool.Parse takes true or false in any
        // letter case.
        if (go.GetComponentsInChildren<Slider>(true).FirstOrDefault() is Slider s) s.value = float.Parse(value, CultureInfo.InvariantCulture);
        else if (go.GetComponentsInChildren<Dropdown>(true).FirstOrDefault() is Dropdown d)
        {
            d.value = int.Parse(value);
            if (label != null) d.captionText.text = label;
        }
        else go.GetComponent<Toggle>().isOn = bool.Parse(value);
    }

    /// <summary>A path of names from a root; "#N" picks child N.</summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/');
        // The first part names a root. For example, Canvas/StoryPanel/#0 takes root Canvas, its
        // child named StoryPanel, then that child's first child. Among duplicate names the first
        // match wins.
        Transform t = Engine.Roots.FirstOrDefault(r => r.name == parts[0])?.transform;
        foreach (string part in parts.Skip(1))
        {
            if (t == null) break;
            // An index past the child count makes GetChild throw rather than give null.
            t = part.StartsWith("#") ? t.GetChild(int.Parse(part.Substring(1)))
                : t.Cast<Transform>().FirstOrDefault(c => c.name == part);
        }
        // A part that matches nothing leaves null, reported with the whole path.
        if (t == null) throw new ArgumentException("nothing at " + path);
        return t.gameObject;
    }

    private static string PathOf(Transform t)
    {
        var sb = new StringBuilder(t.name);
        // Prepends each ancestor, giving paths like Canvas/StoryPanel/Text.
        for (Transform p = t.parent; p != null; p = p.parent) sb.Insert(0, p.name + "/");
        return sb.ToString();
    }

    private static void Show(Transform t, string indent)
    {
        // Only a Text on this object itself, active or not, is printed beside its name; children
        // print on their own indented lines.
        string text = t.gameObject.GetComponentsInChildren<Text>(true).FirstOrDefault(x => x.gameObject == t.gameObject)?.text;
        // The (hidden) mark follows activeSelf, so a child of a hidden parent is unmarked unless
        // it is inactive itself.
        Console.WriteLine(indent + t.name + (t.gameObject.activeSelf ? "" : " (hidden)") + (string.IsNullOrEmpty(text) ? "" : ": " + text));
        foreach (Transform child in t) Show(child, indent + "  ");
    }

    /// <summary>Prints each shown text that is new or changed since the last command.</summary>
    public static void PrintChanges()
    {
        // Only texts active in the hierarchy are compared. A hidden text keeps its recorded value,
        // so when it reappears it prints only if it changed meanwhile.
        foreach (Text text in Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Text>()).Where(x => x.gameObject.activeInHierarchy))
        {
            if (shown.TryGetValue(text, out string old) && old == text.text) continue;
            shown[text] = text.text;
            // Empty texts are recorded but not printed.
            if (text.text.Length > 0) Console.WriteLine(PathOf(text.transform) + ": " + text.text);
        }
    }
}
