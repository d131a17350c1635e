// The command interpreter of the console host: turns typed commands into frames, pointer and key
// input, and prints what a player would see. Program.cs and the tests drive it the same way.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Each Session works through the shared Host and Input statics and keeps only the Ended flag
/// itself; the constructor calls Host.Reset before loading, so a new session starts over whatever
/// an earlier one left.
/// </summary>
public class Session
{
    static readonly Vector2 ScreenCentre = new Vector2(960, 540);
    /// <summary>
    /// Drag runs its loop for i = 1 to 18; the lerp factor is min(1, i / 12), so frame 6 is
    /// halfway, frame 12 reaches the target, and frames 13 to 18 hold the press there.
    /// </summary>
    const int DragSteps = 12;
    const int DragHoldFrames = 6;
    /// <summary>
    /// Game time run after an ordinary drop before the next command.
    /// </summary>
    const float AfterDropTime = 0.25f;
    // Longer than GameManager's 0.8 s guard after a stage switch, so the next drop counts.
    const float AfterStageSwitchTime = 0.85f;

    /// <summary>
    /// True when the scene name was unknown or after any command that leaves Host.QuitRequested
    /// set; from then on Execute ignores every line.
    /// </summary>
    public bool Ended { get; private set; }

    public Session(string scene)
    {
        Host.Reset();
        if (!Host.Scenes.ContainsKey(scene))
        {
            Host.Print("error: no scene " + scene + " (scenes: " + string.Join(" ", Host.Scenes.Keys) + ")");
            Ended = true;
            return;
        }
        Host.LoadScene(scene);
    }

    public void Execute(string commandLine)
    {
        // Splitting is on spaces only; blank lines and lines whose first word starts with # do
        // nothing.
        var words = commandLine.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (Ended || words.Length == 0 || words[0].StartsWith("#"))
        {
            return;
        }
        // Any exception is printed as one error line, so a script of commands carries on past a
        // failing one.
        try
        {
            Run(words[0], words.Skip(1).ToArray(), commandLine.Trim());
        }
        catch (Exception e)
        {
            Error(e.GetType().Name + ": " + e.Message);
        }
        // Updated after every command, failed ones included.
        Ended = Host.QuitRequested;
    }

    void Run(string command, string[] args, string commandLine)
    {
        switch (command)
        {
            // Each case needs its guard to match; "wait -1" or "wait x" falls through to the
            // unknown-command error. Invariant culture makes "0.5" parse the same in every locale.
            case "wait" when args.Length == 1 && float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) && seconds >= 0:
                Host.Run(seconds);
                break;
            case "drag" when args.Length == 2:
                Drag(args[0], args[1]);
                break;
            case "click" when args.Length == 0:
                Click(ScreenCentre);
                break;
            case "choose" when args.Length == 1 && int.TryParse(args[0], out var number):
                Choose(number);
                break;
            case "key" when args.Length == 1:
                Key(args[0]);
                break;
            case "button" when args.Length == 1:
                PressButton(args[0]);
                break;
            case "look" when args.Length == 0:
                Look();
                break;
            default:
                Error("unknown command '" + commandLine + "' (wait S, drag A B, click, choose N, key K, button NAME, look)");
                break;
        }
    }

    static void Error(string message)
    {
        Host.Print("error: " + message);
    }

    // Press on A, move to B over a few frames (following B if it moves), hold, release.
    void Drag(string from, string to)
    {
        if (!TryPoint(from, out var start))
        {
            return;
        }
        // "Left" and "RIGHT" both become the edge keywords; other targets keep their case because
        // name lookup ignores case anyway.
        to = to.ToLowerInvariant() == "left" || to.ToLowerInvariant() == "right" ? to.ToLowerInvariant() : to;
        bool edge = to == "left" || to == "right";
        // For an edge drag the target starts at the press point and is replaced inside the loop.
        Vector2 target = start;
        if (!edge && !TryPoint(to, out target))
        {
            return;
        }
        Input.mousePosition = start;
        Input.SetMouseButton(0, true);
        // The first frame presses at the start point without moving, so the press lands on the
        // object there.
        Host.Frame();
        for (int i = 1; i <= DragSteps + DragHoldFrames; i++)
        {
            if (edge)
            {
                // 8 pixels in from the left or right border, at the height of the press point.
                target = new Vector2(to == "left" ? 8 : Screen.width - 8, start.y);
            }
            else if (ScreenPoint(to) is Vector2 moved)
            {
                // The named target is looked up again every frame; if it is no longer found, the
                // last position found is kept.
                target = moved;
            }
            Input.mousePosition = Vector2.Lerp(start, target, Mathf.Min(1f, i / (float)DragSteps));
            Host.Frame();
        }
        Input.SetMouseButton(0, false);
        Host.Frame();
        // Edge drags switch stage, so they wait the longer time.
        Host.Run(edge ? AfterStageSwitchTime : AfterDropTime);
    }

    // Mouse down one frame and up the next; the UI gets the click on the release.
    static void Click(Vector2 point)
    {
        Input.mousePosition = point;
        Input.SetMouseButton(0, true);
        Host.Frame();
        Input.SetMouseButton(0, false);
        // Host.Click is sent between the button release and the release frame.
        Host.Click(point);
        Host.Frame();
    }

    void Choose(int number)
    {
        var shown = ShownOptions();
        // Numbers are 1-based, matching the list that look prints.
        if (number < 1 || number > shown.Count)
        {
            Error("no option " + number + " shown (" + shown.Count + " shown)");
            return;
        }
        Click(RectCentre((RectTransform)shown[number - 1].transform));
    }

    static List<OptionsBubble> ShownOptions()
    {
        // Collects the options of every OptionsManager, leaving out null entries and inactive
        // bubbles; the order here is the numbering used by choose and look.
        return Object.FindObjectsOfType<OptionsManager>().SelectMany(m => m.Options)
            .Where(o => o != null && o.gameObject.activeInHierarchy).ToList();
    }

    void Key(string spec)
    {
        // All names are parsed before any key goes down, so "LeftShift+Q" with a bad second name
        // presses nothing; a good combination holds every key for one frame, then releases them
        // together.
        var keys = new KeyCode[0];
        foreach (var name in spec.Split('+'))
        {
            if (!Enum.TryParse<KeyCode>(name, true, out var key))
            {
                Error("unknown key " + name);
                return;
            }
            keys = keys.Append(key).ToArray();
        }
        foreach (var key in keys)
        {
            Input.SetKey(key, true);
        }
        Host.Frame();
        foreach (var key in keys)
        {
            Input.SetKey(key, false);
        }
        Host.Frame();
    }

    void PressButton(string name)
    {
        // Names match without regard to case; among several buttons with the name, the first
        // interactable one is pressed.
        var buttons = Object.FindObjectsOfType<Button>().Where(b => Same(b.name, name)).ToList();
        var button = buttons.FirstOrDefault(b => b.interactable);
        if (button == null)
        {
            // The error says whether a matching button exists but is not interactable, or none was
            // found.
            Error(buttons.Count > 0 ? "button " + name + " is not interactable" : "no button " + name + " shown");
            return;
        }
        button.onClick.Invoke();
        Host.Frame();
    }

    void Look()
    {
        var manager = Object.FindObjectOfType<StageManager>();
        // Stages are listed in order of world x, left to right.
        var stages = Object.FindObjectsOfType<Stage>().OrderBy(s => s.transform.position.x).ToList();
        if (manager != null)
        {
            Host.Print("look: active stage " + (manager.ActiveStage != null ? manager.ActiveStage.name : "none"));
            Host.Print("look: visible stages " + string.Join(" ", stages.Select(s => s.name)));
        }
        foreach (var stage in stages)
        {
            // Transforms without a parent are left out, such as a stage that is itself a root
            // object.
            PrintObjects("on " + stage.name, stage.GetComponentsInChildren<Transform>().Where(t => t.parent != null));
        }
        // Draggables that sit under no Stage at all.
        PrintObjects("elsewhere", Object.FindObjectsOfType<DraggableObject>()
            .Where(d => d.GetComponentInParent<Stage>() == null).Select(d => d.transform));
        // Texts inside option bubbles are skipped here because they appear below as numbered
        // options.
        foreach (var text in Object.FindObjectsOfType<TMP_Text>().Where(t => !string.IsNullOrEmpty(t.text)
            && t.GetComponentInParent<OptionsBubble>() == null))
        {
            Host.Print("look: text " + Format(text.transform.position) + " \"" + text.text.Replace("\n", "\\n") + "\"");
        }
        var options = ShownOptions();
        for (int i = 0; i < options.Count; i++)
        {
            Host.Print("look: option " + (i + 1) + " \"" + options[i].Text.text + "\"");
        }
        foreach (var hint in Object.FindObjectsOfType<TouchIcon>())
        {
            Host.Print("look: tap hint " + Format(hint.transform.position));
        }
        foreach (var button in Object.FindObjectsOfType<Button>())
        {
            Host.Print("look: button " + button.name + (button.interactable ? "" : " (not interactable)"));
        }
    }

    // Draggables, floaters and quality-dependent objects with their screen position.
    static void PrintObjects(string where, IEnumerable<Transform> transforms)
    {
        // Keeps rank 0 and rank 2: draggables, floaters and quality-dependent objects; plain
        // colliders and everything else are not printed.
        var shown = transforms.Where(t => Rank(t) != 1 && Rank(t) < 3).Select(Describe).ToList();
        if (shown.Count > 0)
        {
            Host.Print("look: " + where + ": " + string.Join(", ", shown));
        }
    }

    static string Describe(Transform t)
    {
        var text = t.name + " " + Format(ScreenPoint(t));
        var draggable = t.GetComponent<DraggableObject>();
        // Disabled is reported in place of fixed when both apply.
        if (draggable != null && draggable.Disabled)
        {
            text += " (disabled)";
        }
        else if (draggable != null && !draggable.Draggable)
        {
            text += " (fixed)";
        }
        return text;
    }

    static string Format(Vector2 p)
    {
        return Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.y);
    }

    // An object's name, or a screen point "x,y".
    static bool TryPoint(string spec, out Vector2 point)
    {
        var found = ScreenPoint(spec);
        // On failure the point is (0,0) and an error is printed; callers return at once.
        point = found ?? default;
        if (found == null)
        {
            Error("nothing named " + spec + " on screen (look lists the names)");
        }
        return found != null;
    }

    static Vector2? ScreenPoint(string spec)
    {
        // "x,y" is tried first, so an object whose name parses as two numbers is read as a screen
        // point instead.
        var parts = spec.Split(',');
        if (parts.Length == 2 && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
            && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
        {
            return new Vector2(x, y);
        }
        // Among objects with the typed name, the lowest rank wins; rank 3 objects cannot be named
        // at all.
        var found = Object.FindObjectsOfType<Transform>().Where(t => Same(t.name, spec) && Rank(t) < 3).OrderBy(Rank).FirstOrDefault();
        return found == null ? null : ScreenPoint(found);
    }

    static bool Same(string name, string typed)
    {
        return string.Equals(name, typed, StringComparison.OrdinalIgnoreCase);
    }

    // Draggables first, then other colliders, then the decorations look lists.
    static int Rank(Transform t)
    {
        return t.GetComponent<DraggableObject>() != null ? 0 : t.GetComponent<Collider>() != null ? 1
            : t.GetComponent<Floater>() != null || t.GetComponent<DisableForQuality>() != null ? 2 : 3;
    }

    // The centre of the object's box collider (its pivot without one), seen by the main camera.
    static Vector2 ScreenPoint(Transform t)
    {
        var box = t.GetComponent<BoxCollider>();
        var world = box != null ? t.TransformPoint(box.center) : t.position;
        // With no main camera every object reports (0,0).
        return Camera.main != null ? (Vector2)Camera.main.WorldToScreenPoint(world) : Vector2.zero;
    }

    static Vector2 RectCentre(RectTransform rect)
    {
        var size = Vector2.Scale(rect.sizeDelta, rect.lossyScale);
        // Shifts from the pivot to the middle of the scaled rect: pivot (0,0), size 200x100, scale
        // 1, position (100,100) gives (200,150).
        return (Vector2)rect.position + Vector2.Scale(new Vector2(0.5f, 0.5f) - rect.pivot, size);
    }
}
