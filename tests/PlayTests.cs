// Dragging, dialogue, prologue pages, sound and floating decorations.
using System.Linq;
using System.Reflection;
using Xunit;

public class PlayTests
{
    // Flat's three prologue pages: each shown, then a tap turns it and a tap finishes the next one.
    public const string FlatPrologue = "wait 3\nclick\nclick\nwait 3\nclick\nclick\nwait 3\nclick\nclick\nwait 5\n";
    // The first guard's dialogue after the phone rings, with the second answer chosen; he goes next door.
    public const string FirstGuard = "wait 6\nclick\nwait 2\nclick\nwait 2\nclick\nwait 2\nchoose 2\nwait 1\nclick\nwait 2\nclick\nwait 2\nclick\nwait 8\n";

    // A drop on a target fires both sides' interactions (the target's, then the dragged
    // one's); an object on another stage is not picked; the player dragged past the edge moves on.
    [Fact]
    public void DragsPickDropAndChangeStage()
    {
        var steps = Play.Steps("Flat", FlatPrologue, "drag Phone Player", FirstGuard + "look", "drag Guard2 Player",
            "drag Player right\nlook", "drag Player Guard1\nwait 1");
        Play.InOrder(steps[1], "sound: UI_O_Pick", "sound: UI_O_Drop", "sound: F_O_Phone");
        Play.InOrder(steps[2], "look: visible stages RoomJosefK LivingRoom", "look: on LivingRoom: Guard2");
        Assert.DoesNotContain("UI_O_Pick", steps[3]);
        Play.InOrder(steps[4], "sound: UI_O_Pick", "sound: G_O_Light_switch", "sound: UI_O_Drop", "look: active stage LivingRoom");
        Assert.Matches("look: on LivingRoom: .*Player", steps[4]);
        Assert.Contains("log: starting LivingRoomIntro", steps[5]);
    }

    // Harmless mistakes: a drop on nothing returns the object; a drag on empty space picks
    // nothing and the stage centres again; a disabled (walking) character is not picked.
    [Fact]
    public void DragMistakesChangeNothing()
    {
        var steps = Play.Steps("Flat", FlatPrologue + "look", "drag Phone 300,300\nlook", "drag 300,700 1500,700\nlook",
            "drag Player Phone\nwait 1", "look\ndrag Guard1 300,300");
        var phone = Play.At(steps[0], "Phone");
        Play.InOrder(steps[1], "sound: UI_O_Pick", "sound: UI_O_Drop", "look: ");
        Assert.DoesNotContain("F_O_Phone", steps[1]);
        Assert.Equal(phone, Play.At(steps[1], "Phone"));
        Assert.DoesNotContain("UI_O_Pick", steps[2]);
        Assert.Equal(phone, Play.At(steps[2], "Phone"));
        Assert.Contains("sound: F_O_Phone", steps[3]);
        Assert.Matches("Guard1 [0-9]+,[0-9]+ \\(disabled\\)", steps[4]);
        Assert.DoesNotContain("UI_O_Pick", steps[4]);
    }

    // Lines are bubbles over their speakers; a click during the text only finishes it, then a
    // click or Space advances; the chosen option's branch follows; the camera takes the dialogue
    // angle and returns.
    [Fact]
    public void DialogueBubblesAdvanceAndChoose()
    {
        var steps = Play.Steps("Flat", FlatPrologue + "look", "drag Player Phone\nwait 6\nlook", "click", "click", "key Space",
            "wait 2\nclick\nwait 2\nlook", "choose 2\nwait 1\nclick\nwait 2", "click\nwait 2\nclick\nwait 3\nlook");
        var phone = Play.At(steps[0], "Phone");
        Assert.Contains("text: Good morning, Mr K. Please don't get up.", steps[1]);
        var bubble = Play.At(steps[1], "text");
        var guard = Play.At(steps[1], "Guard1");
        Assert.InRange(bubble.x - guard.x, -30, 30);
        Assert.True(bubble.y > guard.y + 100);
        Assert.NotEqual(phone, Play.At(steps[1], "Phone"));
        Play.InOrder(steps[2], "sound: UI_O_Bubble_click", "text: Where is my breakfast? Who let you in?");
        Assert.DoesNotContain("text:", steps[3]);
        Assert.DoesNotContain("Bubble_click", steps[3]);
        Assert.Contains("text: No breakfast today. You are under arrest.", steps[4]);
        Play.InOrder(steps[5], "look: option 1 \"Arrested? What for?\"", "look: option 2 \"Is this meant as a joke?\"");
        Assert.Contains("text: The office does not joke, Mr K.", steps[6]);
        Assert.DoesNotContain("We don't know", steps[6]);
        Assert.Contains("text: Come to the living room.", steps[7]);
        Assert.Equal(phone, Play.At(steps[7], "Phone"));
    }

    // Prologue pages are tapped through one by one (a tap during a page's text only finishes
    // it), with the tap hint on the first prologue; then the player falls onto the stage. A fall-in
    // shows no text.
    [Fact]
    public void ProloguePagesThenFall()
    {
        // A fresh run of the game has not shown the tap hint yet.
        typeof(PrologueManager).GetField("_seenTutorial", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        var steps = Play.Steps("Courtroom", "wait 3\nlook", "click", "click\nlook", "click\nwait 4\nlook");
        Play.InOrder(steps[0], "text: The court summoned him for Sunday.", "look: elsewhere: Player", "look: tap hint");
        Assert.Contains("text: The hall was in the attic", steps[1]);
        Play.InOrder(steps[2], "look: text", "The hall was in the attic");
        Assert.DoesNotContain("Falldown", steps[2]);
        Assert.Contains("sound: G_O_Falldown_K", steps[3]);
        Assert.Matches("look: on Courtroom: .*Player", steps[3]);
        Assert.DoesNotContain("look: text", steps[3]);
        var fallIn = Play.Run("LawAdvocate", "wait 3\nlook");
        Assert.Contains("sound: G_O_Falldown_man", fallIn);
        Assert.Matches("look: on Law2: .*Player", fallIn);
        Assert.DoesNotContain("text", fallIn);
    }

    // Prologue music, then the level music; environment and UI sounds by their ids; random
    // stage sounds and music accents in time.
    [Fact]
    public void SoundsPlayByIdAndAtRandom()
    {
        var steps = Play.Steps("Flat", FlatPrologue, "drag Phone 300,300", "wait 60");
        Play.InOrder(steps[0], "sound: Prologue_Loop", "sound: Prologue_Ambient", "text: Josef K.", "sound: G_O_Falldown_K",
            "sound: Prologue_End", "sound: Music_Flat");
        Play.InOrder(steps[1], "sound: UI_O_Pick", "sound: UI_O_Drop");
        Assert.Contains("sound: Ambience_RoomJosefK", steps[2]);
        Assert.Contains("sound: Music_Accent", steps[2]);
    }

    // Floating decorations bob up and down around the point where the scene put them.
    [Fact]
    public void DecorationsBobAroundTheirPlace()
    {
        var looks = Play.Steps("Flat", new[] { "look", FlatPrologue + "look" }.Concat(Enumerable.Repeat("wait 0.5\nlook", 16)).ToArray());
        foreach (var name in new[] { "Lamp", "Clock" })
        {
            var start = Play.At(looks[0], name);
            var at = looks.Skip(1).Select(look => Play.At(look, name)).ToList();
            Assert.All(at, p => Assert.Equal(start.x, p.x));
            Assert.InRange(start.y, at.Min(p => p.y), at.Max(p => p.y));
            Assert.InRange(at.Max(p => p.y) - at.Min(p => p.y), 10, 80);
        }
    }
}
