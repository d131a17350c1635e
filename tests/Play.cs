// Test helper: plays a scene with the host's own commands and returns what a player saw and heard.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    /// <summary>
    /// Starts the scene as `dotnet run --project example -- scene` does and runs the commands, one a
    /// line; returns every printed line.
    /// </summary>
    public static string Run(string scene, string commands)
    {
        return string.Concat(Steps(scene, commands));
    }

    /// <summary>
    /// As Run, with the commands given in steps; returns what each step printed (the first step
    /// also holds what the scene printed on start), so a step can be checked on its own.
    /// </summary>
    public static string[] Steps(string scene, params string[] steps)
    {
        var output = new StringWriter();
        Host.Out = output;
        Scenes.Register();
        var session = new Session(scene);
        var printed = new string[steps.Length];
        var at = 0;
        for (int i = 0; i < steps.Length; i++)
        {
            foreach (var line in steps[i].Split('\n'))
            {
                session.Execute(line);
            }
            var all = output.ToString();
            printed[i] = all.Substring(at);
            at = all.Length;
        }
        Host.Out = Console.Out;
        return printed;
    }

    /// <summary>
    /// The commands of command files under tests/Data, split into steps at each `#` line; each file
    /// begins a new step.
    /// </summary>
    public static string[] FileSteps(params string[] paths)
    {
        var commands = string.Join("\n#\n", paths.Select(p =>
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", p)).Replace("\r", "")));
        return Regex.Split(commands, "^#.*$", RegexOptions.Multiline);
    }

    /// <summary>
    /// The screen position `look` printed for the name (an object, or `text` for a text shown).
    /// </summary>
    public static Vector2 At(string output, string name)
    {
        var match = Regex.Match(output, "look: .*\\b" + Regex.Escape(name) + " (-?\\d+),(-?\\d+)");
        Assert.True(match.Success, "look shows no " + name + "\n---\n" + output);
        return new Vector2(int.Parse(match.Groups[1].Value), int.Parse(match.Groups[2].Value));
    }

    /// <summary>
    /// Asserts that the lines appear in this order in the output.
    /// </summary>
    public static void InOrder(string output, params string[] lines)
    {
        var at = 0;
        foreach (var line in lines)
        {
            var next = output.IndexOf(line, at, StringComparison.Ordinal);
            Assert.True(next >= 0, "missing after position " + at + ": " + line + "\n---\n" + output);
            at = next + line.Length;
        }
    }
}
