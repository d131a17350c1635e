// The advocate's chapters, played with the commands a player types. Each chapter's
// commands are in Data/Advocate, split into steps by `#` lines; a chapter that goes on from an
// earlier one in the same scene plays the earlier chapters' files first.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class AdvocateChapterTests
{
    const string Helpers = "text: Good. Your case needs helpers.";

    // Lenka, the welcome (a plate breaks), Lenka and the plate; both choices declined stay open, the advocate's confirmed.
    [Fact]
    public void IntroDeclinedChoicesStayOpenAdvocateConfirmed()
    {
        var steps = Steps("Advocate", "Intro");
        Play.InOrder(steps[0], "text: You are Mr K.? The advocate is expecting you.", "text: Ah, Mr K. I have heard of your trial.",
            "sound: A_O_Plate_brake", "text: I broke it on purpose.", "text: So you will entrust me with your case?",
            "text: Shall we run away together?", "text: Shall we run away together?");
        Assert.DoesNotContain(Helpers, steps[0]);
        Assert.DoesNotContain("text: Let's run away together.", string.Concat(steps));
        Play.InOrder(steps[1], "text: So you will entrust me with your case?", Helpers);
    }

    // Ten small advocates drop in, containers and the bed give up theirs, ten go into the holes; the decision starts.
    [Fact]
    public void SmallAdvocatesIntoHolesThenDecision()
    {
        var output = Steps("Advocate", "Intro", "SmallAdvocates").Last();
        Assert.Equal(10, Regex.Matches(output, "sound: A_O_LittleLawyer_drop").Count);
        Assert.Equal(10, Regex.Matches(output, "sound: A_O_LittleLayer_suck").Count);
        Play.InOrder(output, "text: Catch them and throw them into the holes. All ten.", "sound: A_O_Cabinet_open",
            "sound: A_O_Fridge_open", "sound: A_O_Bed_pick", "sound: A_O_Cupboard_up_open", "sound: A_O_Cupboard_down_open",
            "text: The case is in good hands!", "text: That was the last one. Excellent.",
            "text: The helpers are on their way. Now we have two options.");
    }

    // The typewriter and the warden's connections, each declined, then confirmed.
    [Theory]
    [InlineData("DecisionTypewriter", "text: Shall I start typing?", "text: The petition needs four witnesses.", "text: Good. I'll lead you")]
    [InlineData("DecisionConnections", "text: Shall we trust the warden?", "text: Good. I'll lead you", "text: The petition needs")]
    public void DecisionDeclinedThenConfirmed(string file, string question, string chosen, string other)
    {
        var steps = Steps("Advocate", "Intro", "SmallAdvocates", file);
        Assert.Contains(question, steps[^2]);
        Assert.DoesNotContain(chosen, steps[^2]);
        Play.InOrder(steps[^1], question, chosen);
        Assert.DoesNotContain(other, steps[^1]);
    }

    // Four witnesses hung and moved between hooks with their quotes; sending declined, then confirmed: CrazyTown (confession).
    [Fact]
    public void TypewriterHooksThenCrazyTownConfession()
    {
        var steps = Steps("Advocate", "Intro", "SmallAdvocates", "DecisionTypewriter", "Typewriter");
        Play.InOrder(steps[^2], "text: “The accused turned up. That counts.” (the judge)",
            "text: “Slept in pyjamas till nine. Suspicious.” (the guard)", "text: “He insulted the court. I have it noted.” (the judge)",
            "text: “We ate his breakfast and he never grumbled.” (the guard)", "text: “Josef is a good man. He just works all the time.” (Elsa)",
            "text: “I always knew he would come to a bad end.” (his father)", "text: The petition is ready. Shall I send it?");
        Assert.Equal(6, Regex.Matches(steps[^2], "sound: A_O_Hook_put").Count);
        Assert.DoesNotContain("scene: CrazyTown", steps[^2]);
        Play.InOrder(steps[^1], "text: The petition is ready. Shall I send it?", "scene: CrazyTown", "text: I must confess.");
    }

    // The small doors merge (a door with itself does not), the right doors connect, the final door: LawAdvocate.
    [Fact]
    public void DoorsMergeIntoFinalDoorThenLawAdvocate()
    {
        var output = Steps("Advocate", "Intro", "SmallAdvocates", "DecisionConnections", "Doors").Last();
        Assert.Single(Regex.Matches(output, "sound: A_O_Door_combine_s1"));
        Play.InOrder(output, "sound: A_O_Door_mini_open", "sound: A_O_Door_combine_s1", "sound: A_O_Door_combine_s2",
            "sound: L_O_Door_out", "sound: G_O_Fall_start_door", "scene: LawAdvocate");
        Assert.DoesNotContain("error:", output);
    }

    // LawAdvocate: four door walks, then the advocate's help; the paintings merge, the player walks in: LawAdvocate2.
    [Fact]
    public void DoorWalksHelpPaintingsThenLawAdvocate2()
    {
        var output = Steps("LawAdvocate", "LawAdvocate")[0];
        Play.InOrder(output, "text: Only one way leads out. Look for it.", "sound: L_O_Door_out", "sound: L_O_Door_out",
            "sound: L_O_Door_out", "sound: L_O_Door_out", "text: You are walking in circles. Try joining the paintings.",
            "sound: L_O_Picture_combine_s1", "sound: L_O_Picture_combine_s2", "sound: L_O_enter_ink", "scene: LawAdvocate2");
    }

    // LawAdvocate2: the advocate eats twelve piles and grows, the floor opens: CrazyTown (the advocate's law).
    [Fact]
    public void AdvocateEatsPilesGrowsThenCrazyTownLaw()
    {
        var steps = Steps("LawAdvocate2", "LawAdvocate2");
        Assert.Equal(12, Regex.Matches(steps[1], "sound: L_O_Paper_eat").Count);
        Assert.True(Play.At(steps[1], "Advocate").y > Play.At(steps[0], "Advocate").y + 50, "the advocate did not grow");
        Play.InOrder(steps[2], "text: The last file. I feel rather heavy.", "sound: G_O_Fall_start", "scene: CrazyTown",
            "text: I ate all the files.");
    }

    // Plays the files' commands from the scene's start; returns what each step printed (a file, or a
    // part of one between `#` lines).
    static string[] Steps(string scene, params string[] files)
    {
        return Play.Steps(scene, Play.FileSteps(files.Select(f => "Advocate/" + f + ".txt").ToArray()));
    }
}
