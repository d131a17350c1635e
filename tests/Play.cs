// Test helper: plays a scene with the host's own commands and returns what a player saw and heard.
using System;
using System.IO;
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
        var output = new StringWriter();
        Host.Out = output;
        Scenes.Register();
        var session = new Session(scene);
        foreach (var line in commands.Split('\n'))
        {
            session.Execute(line);
        }
        Host.Out = Console.Out;
        return output.ToString();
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
