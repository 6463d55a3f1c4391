/*
 * Runs the game headless from a script read on standard input. Main registers the scenes, loads
 * scene 0, then for each script line echoes it and hands it to Act. After each action Settle lets
 * a newly loaded level run its first frame, and Report prints what changed. Act turns each word
 * into a UI call, a gesture message or mouse input, and runs frames of fixed length. Report keeps
 * the last snapshot of panel states and texts in _panels and _texts and prints only the
 * differences, so each printout covers exactly one script line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

// The host's part: registers the scenes, loads the splash, runs frames and feeds the player's actions read from standard input,
// printing the game's log and what the player sees change (panels shown or hidden, texts and sprites shown).
static class Program
{
    /// <summary>
    /// Length in seconds of every frame the host runs here.
    /// </summary>
    const float Step = 0.02f;
    static TextWriter Out;
    /// <summary>
    /// _logShown counts the log entries already printed. _level starts at -1, so the first Settle
    /// runs a frame and the first Report prints the level header.
    /// </summary>
    static int _logShown, _level = -1;
    static Dictionary<GameObject, bool> _panels = new Dictionary<GameObject, bool>();
    static Dictionary<Component, string> _texts = new Dictionary<Component, string>();

    static void Main(string[] args)
    {
        // Without an argument a fresh temporary folder is used and deleted on exit. A folder given
        // as an argument is kept.
        string root = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "metro-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(root, "data"));
        Out = Console.Out;
        // Anything the game writes to the console is dropped; only the saved writer Out reaches
        // the real output.
        Console.SetOut(TextWriter.Null);
        EngineHost.Reset(Path.Combine(root, "data"));
        EngineHost.Seed(1);
        Scenes.Register();
        EngineHost.LoadScene(0);
        Settle();
        Report();
        string line;
        while (!EngineHost.QuitRequested && (line = Console.In.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without being echoed.
            if (line == "" || line.StartsWith("#")) continue;
            Out.WriteLine("> " + line);
            if (line == "quit") break;
            // An ArgumentException, such as Find's "nothing named" error, is printed as a problem
            // with the input. Any other exception goes to the game log, unwrapped one level when
            // it carries an inner exception.
            try { Act(line); }
            catch (ArgumentException e) { Out.WriteLine("  ? " + e.Message); }
            catch (Exception e) { Debug.LogException(e.InnerException ?? e); }
            Settle();
            Report();
        }
        if (args.Length == 0) Directory.Delete(root, true);
    }

    static void Act(string line)
    {
        // At most three parts, so the last keeps its spaces: "drag Billete 0 150" gives w[2] = "0
        // 150", and "type Input_Nombre Ana Ruiz" types "Ana Ruiz".
        string[] w = line.Split(' ', 3);
        // Only type, click, tap and drag need a target. Type and drag take the name from the
        // second word. Click and tap take the whole rest of the line, so "click Nueva partida"
        // finds "Nueva partida".
        GameObject target = Array.IndexOf(new[] { "type", "click", "tap", "drag" }, w[0]) < 0 ? null : Find(w[0] == "type" || w[0] == "drag" ? w[1] : line.Substring(w[0].Length + 1), w[0] == "click");
        switch (w[0])
        {
            case "type":
                // An input field gets the text after the name, or an empty string if there is
                // none. Any other target must have a Slider, and the third word is parsed as its
                // value.
                if (target.GetComponent<InputField>() != null) target.GetComponent<InputField>().text = w.Length > 2 ? w[2] : "";
                else target.GetComponent<Slider>().value = Num(w[2]);
                break;
            case "click":
                Button button = target.GetComponent<Button>();
                Toggle toggle = target.GetComponent<Toggle>();
                // A button that is not interactable is passed over. The toggle is flipped only
                // when there is no interactable button.
                if (button != null && button.interactable) button.onClick.Invoke();
                else if (toggle != null && toggle.interactable) toggle.isOn = !toggle.isOn;
                break;
            case "tap":
                Gesture("OnTap", new TapGesture { Selection = target, State = GestureRecognitionState.Ended });
                break;
            case "drag":
                string[] d = w[2].Split(' ');
                // A drag is three messages one frame apart: Started and Ended with zero movement,
                // and InProgress carrying the whole delta at once.
                foreach (GestureRecognitionState s in new[] { GestureRecognitionState.Started, GestureRecognitionState.InProgress, GestureRecognitionState.Ended })
                {
                    Vector2 move = s == GestureRecognitionState.InProgress ? new Vector2(Num(d[0]), Num(d[1])) : Vector2.zero;
                    Gesture("OnDrag", new DragGesture { Selection = target, State = s, DeltaMove = move });
                    EngineHost.RunFrame(Step);
                }
                break;
            case "point":
                // A click on the screen at pixel coordinates, not over the UI. The button is held
                // for one frame, and its release is seen in the frame at the end of Act.
                EngineHost.PointerOverUI = false;
                EngineHost.SetMousePosition(new Vector3(Num(w[1]), Num(w[2]), 0f));
                EngineHost.SetMouseButton(0, true);
                EngineHost.RunFrame(Step);
                EngineHost.SetMouseButton(0, false);
                break;
            case "wait":
                // Returns early, so no extra frame follows the waited seconds.
                EngineHost.RunSeconds(Num(w[1]), Step);
                return;
            default:
                Out.WriteLine("  ? unknown action");
                return;
        }
        // One more frame lets the effects of the action, such as a listener's SetActive, appear
        // before Report.
        EngineHost.RunFrame(Step);
    }

    // A newly loaded level starts in the next frame.
    static void Settle()
    {
        if (Application.loadedLevel != _level) EngineHost.RunFrame(Step);
    }

    static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    // A click acts on the named object that is a button or a toggle.
    static GameObject Find(string name, bool control)
    {
        // For a click, the name must belong to an object with a Button or Toggle. This way a label
        // with the same name cannot be picked instead of the control.
        GameObject g = !control ? GameObject.Find(name) : Array.Find(UnityEngine.Object.FindObjectsOfType<GameObject>(),
            o => o.name == name && (o.GetComponent<Button>() != null || o.GetComponent<Toggle>() != null));
        if (g == null) throw new ArgumentException("nothing named '" + name + "' on screen");
        return g;
    }

    // The gesture recognizers send their message to the objects listening for it.
    static void Gesture(string message, object gesture)
    {
        // Sent to every object. Objects without a handler for the message are skipped without
        // error.
        foreach (GameObject g in UnityEngine.Object.FindObjectsOfType<GameObject>())
            g.SendMessage(message, gesture, SendMessageOptions.DontRequireReceiver);
    }

    static void Report()
    {
        IReadOnlyList<string> log = EngineHost.Log;
        // Continuation lines of a multi-line log entry are indented under the text after "  log:
        // ".
        for (; _logShown < log.Count; _logShown++) Out.WriteLine("  log: " + log[_logShown].Replace("\n", "\n       "));
        if (Application.loadedLevel != _level)
        {
            _level = Application.loadedLevel;
            Out.WriteLine("  == level " + _level + " (" + Application.loadedLevelName + ")");
        }
        Dictionary<GameObject, bool> panels = new Dictionary<GameObject, bool>();
        Dictionary<Component, string> texts = new Dictionary<Component, string>();
        HashSet<Transform> roots = new HashSet<Transform>();
        // Roots are collected from all found transforms. GetComponentsInChildren(true) then also
        // reaches inactive objects under those roots.
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>()) roots.Add(t.root);
        foreach (Transform root in roots)
        {
            foreach (RectTransform r in root.GetComponentsInChildren<RectTransform>(true))
            {
                GameObject g = r.gameObject;
                bool was;
                panels[g] = g.activeSelf;
                // A known object prints when its activeSelf flipped. A new one prints only if it
                // is active and a direct child of a Canvas, so a fresh menu lists Panel_Inicio but
                // not the hidden Panel_Dificultad.
                if (_panels.TryGetValue(g, out was) ? was != g.activeSelf : g.activeSelf && r.parent != null && r.parent.GetComponent<Canvas>() != null)
                    Out.WriteLine("  panel " + (g.activeSelf ? "+ " : "- ") + g.name);
            }
            foreach (Text t in root.GetComponentsInChildren<Text>(true)) Seen(texts, t, t.text);
            foreach (TextMesh t in root.GetComponentsInChildren<TextMesh>(true)) Seen(texts, t, t.text);
            foreach (SpriteRenderer s in root.GetComponentsInChildren<SpriteRenderer>(true)) Seen(texts, s, s.sprite == null ? "" : s.sprite.name, "sprite");
        }
        // Replacing the snapshots forgets destroyed objects, so an object seen again after that
        // counts as new.
        _panels = panels;
        _texts = texts;
    }

    static void Seen(Dictionary<Component, string> texts, Component c, string text, string kind = "text")
    {
        string was;
        texts[c] = text;
        // The value is stored even while the object is hidden, so a text set while its panel is
        // inactive is not printed later when the panel is shown.
        if ((_texts.TryGetValue(c, out was) ? was != text : !string.IsNullOrEmpty(text)) && c.gameObject.activeInHierarchy)
            Out.WriteLine("  " + kind + " " + c.name + ": " + text);
    }
}
