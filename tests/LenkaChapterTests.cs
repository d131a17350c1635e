// Lenka's chapters and the endings, played with the commands a player types; the long
// command lists are in Data/Lenka, split into steps by `#` lines.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class LenkaChapterTests
{
    // Lenka's branch declined, then confirmed; the boxes merge, the player jumps in: LawLenka.
    [Fact]
    public void LenkaBranchMergesBoxesAndLoadsLawLenka()
    {
        var steps = Steps("Advocate", "LenkaBranch.txt");
        Assert.Contains("text: Shall we run away together?", steps[0]);
        Assert.DoesNotContain("text: Let's run away together.", steps[0]);
        Play.InOrder(steps[1], "text: Shall we run away together?", "text: Let's run away together.",
            "sound: A_O_Box_combine_s1", "sound: A_O_Box_combine_s2", "sound: A_O_Box_open_big", "scene: LawLenka");
    }

    // LawLenka: the doors lead in circles, Lenka hints after four walks, the paintings merge: LawLenka2.
    [Fact]
    public void LawLenkaDoorsAndPaintingsLoadLawLenka2()
    {
        var output = Steps("LawLenka", "LawLenka.txt")[0];
        Play.InOrder(output, "text: We are in the court offices.", "sound: L_O_Door_out", "look: active stage Law1",
            "sound: L_O_Door_out", "sound: L_O_Door_out", "sound: L_O_Door_out",
            "text: The doors lead you in circles. Join the paintings.", "sound: L_O_Picture_combine_s1",
            "sound: L_O_Picture_combine_s2", "sound: L_O_enter_ink", "scene: LawLenka2");
    }

    // LawLenka2: Lenka eats eleven piles of files, then she ends the chapter: LenkaDecision.
    [Fact]
    public void LenkaEatsElevenPilesAndLoadsLenkaDecision()
    {
        var output = Steps("LawLenka2", "LawLenka2.txt")[0];
        Assert.Equal(11, Regex.Matches(output, "sound: L_O_Paper_eat").Count);
        Play.InOrder(output, "text: So many files! And I am so hungry.", "sound: L_O_Paper_eat",
            "text: I can't any more. I'm so heavy.", "scene: LenkaDecision");
    }

    // Lenka's decision: the other object declined, this one declined, then confirmed.
    [Theory]
    [InlineData("LenkaAdvocates.txt", "text: Will you confess?", "text: Shall I type?",
        "text: The small advocates have hidden.", "sound: A_O_Confession_transition")]
    [InlineData("LenkaConfession.txt", "text: Shall I type?", "text: Will you confess?",
        "sound: A_O_Confession_transition", "text: The small advocates have hidden.")]
    public void LenkaDecisionDeclinedKeepsObjectsConfirmedLeads(string file, string other, string chosen,
        string result, string otherResult)
    {
        var steps = Steps("LenkaDecision", file, 3);
        Assert.Contains(other, steps[0]);
        Assert.Contains(chosen, steps[1]);
        Assert.DoesNotContain(result, steps[1]);
        Play.InOrder(steps[2], chosen, result);
        Assert.DoesNotContain(otherResult, string.Concat(steps));
    }

    // Lenka's small advocates: the bed lifted, six figures on their room's hooks: CrazyTown (Lenka's advocates).
    [Fact]
    public void SmallAdvocatesOnHooksLoadCrazyTown()
    {
        var output = Steps("LenkaDecision", "LenkaAdvocates.txt")[3];
        Play.InOrder(output, "sound: A_O_Hook_put", "text: I have one more objection!",
            "sound: A_O_Hook_put", "text: I'll file a complaint!", "sound: A_O_Hook_put", "text: The hourly rate is running!",
            "sound: A_O_Hook_put", "text: Section three, paragraph two!", "sound: A_O_Bed_pick",
            "sound: A_O_Hook_put", "text: Duly noted!", "sound: A_O_Hook_put", "text: I'll appeal!",
            "text: All six are hanging. Now they will let us go.", "scene: CrazyTown",
            "text: The small advocates are everywhere.");
    }

    // Lenka's confession: four testimonies in the courtroom: CrazyTown (Lenka's confession).
    [Fact]
    public void ConfessionTestimoniesLoadCrazyTown()
    {
        var output = Steps("LenkaDecision", "LenkaConfession.txt")[3];
        Play.InOrder(output, "text: Josef was always kind. He just worked too much.",
            "text: The accused has confessed. The court appreciates it.", "text: He always paid the rent on time.",
            "text: In the morning he wore a nightshirt. But then he dressed.", "scene: CrazyTown",
            "text: Everyone testified. Your file is thick now.");
    }

    // CrazyTown for each ending: the confusion, the explanations, one door declined twice (it
    // stays in play), the other confirmed: Execution, whose prologue names who led K. and the door taken.
    [Theory]
    [InlineData("LenkaAdvocates", "text: The small advocates are everywhere.", "text: Postponement. Go in?",
        "text: Apparent acquittal. Go in?", "text: Lenka led him", "text: He was free. On paper at least")]
    [InlineData("LenkaConfession", "text: Everyone testified.", "text: Apparent acquittal. Go in?",
        "text: Actual acquittal. Go in?", "text: Lenka led him", "text: He was truly acquitted.")]
    [InlineData("AdvocateLaw", "text: I ate all the files.", "text: Apparent acquittal. Go in?",
        "text: Postponement. Go in?", "text: The advocate shook his hand.", "text: The trial was postponed.")]
    [InlineData("AdvocateConfession", "text: I must confess.", "text: The door of guilt. Go in?",
        "text: The door of innocence. Go in?", "text: The advocate shook his hand.", "text: No verdict waited")]
    public void CrazyTownDoorsLoadExecution(string ending, string start, string declined, string confirmed,
        string who, string door)
    {
        var output = Steps("CrazyTown", "CrazyTown" + ending + ".txt", ending: ending)[0];
        Play.InOrder(output, "text: Josef K. fell and fell.", start, declined, declined, confirmed, "scene: Execution",
            who, door);
    }

    // Execution: the prologue, the guards, the refused door, the hat, the door, the epilogue,
    // the final message: ClearScene.
    [Fact]
    public void ExecutionEndsAtTheTitle()
    {
        var output = Steps("Execution", "Execution.txt", ending: "Advocate,Postponed")[0];
        Play.InOrder(output, "text: The advocate shook his hand.", "text: The trial was postponed.", "text: A year went by.",
            "text: Good evening, Mr K.", "text: Without a hat? One doesn't go out like that.", "sound: E_O_Hat_put",
            "sound: G_O_Door_open_K", "text: They led him silently through the town", "text: There he had to kneel.",
            "sound: E_O_Kneel_down", "text: The trial was over. The file was closed.", "sound: Music_FinalTitle",
            "text: The End", "text: after Franz Kafka", "scene: ClearScene");
    }

    // The guards drop onto the execution ground inside the characters' wrapper, wherever the scene puts it.
    [Fact]
    public void ExecutionGuardsLandInTheirWrapper()
    {
        Scenes.Register();
        var build = Host.Scenes["Execution"];
        Host.Scenes["ExecutionMovedWrapper"] = () =>
        {
            build();
            UnityEngine.Object.FindObjectOfType<ExecutionDirector>().CharactersWrapper.position = new Vector3(3, 0, 0);
        };
        Scenes.Ending = "Advocate,Postponed";
        Play.Run("ExecutionMovedWrapper", Play.FileSteps("Lenka/Execution.txt")[0].Split("wait 14")[0] + "wait 14");
        var guard = GameManager.Instance.GetObjectByType(ObjectType.Guard1).transform.localPosition;
        Assert.Equal(-0.7f, guard.x, 3);
        Assert.Equal(-1.82f, guard.y, 3);
    }

    // Plays the first `count` steps of a command file, starting with an ending as Program.cs does.
    static string[] Steps(string scene, string file, int count = int.MaxValue, string ending = null)
    {
        Scenes.Ending = ending;
        return Play.Steps(scene, Play.FileSteps("Lenka/" + file).Take(count).ToArray());
    }
}
