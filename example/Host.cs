// The example host's part of the engine: feeds typed input to the stand-in loop one frame a line,
// and prints the scene as it stands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

public static class Host
{
    // one frame a line, "N*" repeating it N times; at least the first frame runs
    public static void Run(IEnumerable<string> lines)
    {
        List<string> frames = lines.ToList();
        // a gamepad named anywhere in the input is plugged in before the first frame, as before a game starts
        if (frames.SelectMany(Tokens).Any(t => t.StartsWith("pad:")) && Gamepad.current == null)
        {
            InputSystem.devices.Add(new Gamepad("Gamepad"));
        }
        foreach (string line in frames.Count == 0 ? new List<string> { "" } : frames)
        {
            Frame(line);
        }
    }

    // a line lists what is held, split by commas: KeyCode names and "pad:" with a button's name
    public static void Frame(string line)
    {
        Match repeat = Repeat.Match(line);
        string[] tokens = Tokens(line).ToArray();
        List<string> buttons = tokens.Where(t => t.StartsWith("pad:")).Select(t => t.Substring(4).Trim()).ToList();
        List<KeyCode> keys = tokens.Where(t => !t.StartsWith("pad:")).Select(t => Enum.Parse<KeyCode>(t, true)).ToList();
        for (int i = 0; i < (repeat.Success ? int.Parse(repeat.Groups[1].Value) : 1); i++)
        {
            Input.held.Clear();
            Input.held.UnionWith(keys);
            Gamepad.current?.Hold(buttons);
            Engine.RunFrame();
        }
    }

    static readonly Regex Repeat = new Regex(@"^\s*(\d+)\s*\*");

    // what a line holds, after its "N*"
    static IEnumerable<string> Tokens(string line) =>
        line.Substring(Repeat.Match(line).Length).Split(',').Select(t => t.Trim()).Where(t => t != "");

    // every active object as an indented tree
    public static string Screen()
    {
        var text = new StringBuilder();
        foreach (GameObject root in Engine.objects.Where(g => g.transform.parent == null))
        {
            Print(root, "", text);
        }
        return text.ToString();
    }

    static void Print(GameObject obj, string indent, StringBuilder text)
    {
        if (!obj.activeSelf)
        {
            return;
        }
        Transform t = obj.transform;
        text.Append(indent).Append(obj.name).Append(' ').Append(t.position);
        if (t.localScale != Vector3.one)
        {
            text.Append(" scale ").Append(t.localScale);
        }
        Texture texture = obj.GetComponent<Renderer>()?.material.mainTexture;
        if (texture != null)
        {
            text.Append(" texture ").Append(texture.name);
        }
        if (obj.GetComponent<SpriteRenderer>() is SpriteRenderer sprite)
        {
            text.Append(" colour ").Append(sprite.color);
        }
        text.AppendLine();
        foreach (string line in (obj.GetComponent<TMP_Text>()?.text ?? "").Split('\n').Where(l => l != ""))
        {
            text.Append(indent).Append("  | ").AppendLine(line);
        }
        foreach (Transform child in t)
        {
            Print(child.gameObject, indent + "  ", text);
        }
    }
}
