// The title screen, language, graphics settings, credits and quit, the pause menu.
using Xunit;

public class MenuTests
{
    const string TitleButtons = "look: button Start\nlook: button Settings\nlook: button Credits\nlook: button Quit\n";

    // The K figure falls in with the title music; Start fades out and then loads Flat.
    [Fact]
    public void TitleFallsInAndStartLoadsFlat()
    {
        var steps = Play.Steps("ClearScene", "look", "wait 2\nlook", "button Start\nwait 1.5\nlook", "wait 1");
        Play.InOrder(steps[0], "scene: ClearScene", "sound: Music_Title");
        Assert.True(Play.At(steps[0], "K").y > Play.At(steps[1], "K").y + 500);
        Play.InOrder(steps[2], "sound: UI_Click", "look: elsewhere: K");
        Assert.DoesNotContain("scene:", steps[2]);
        Assert.DoesNotContain("look: button", steps[2]);
        Assert.StartsWith("scene: Flat", steps[3]);
    }

    // Each language button switches the language and disables itself; prologue pages and
    // dialogue lines then come in that language, in later scenes too.
    [Fact]
    public void LanguageButtonsSwitchTheTexts()
    {
        var czech = Play.Run("ClearScene", "wait 0.1\nlook\nbutton Czech\nlook\nbutton Start\nwait 4\nkey LeftControl+F\nwait 1\n"
            + "wait 3\nclick\nclick\nwait 3\nclick\nclick\nwait 5\ndrag Player Judge\nwait 1");
        Play.InOrder(czech, "look: button English (not interactable)\nlook: button Czech\n",
            "look: button English\nlook: button Czech (not interactable)\n", "text: Josef K. se probudil ráno svých třicátých narozenin.",
            "scene: Courtroom", "text: Soud ho předvolal", "text: Konečně. Měl jste tu být před hodinou.");
        var english = Play.Run("ClearScene", "button Czech\nbutton English\nlook\nbutton Start\nwait 5");
        Play.InOrder(english, "look: button English (not interactable)\nlook: button Czech\n",
            "text: Josef K. woke up on the morning of his thirtieth birthday.");
    }

    // Settings shows the presets with the current one disabled; each keeps its quality
    // level and post-processing, seen on reopening; DisableForQuality's dust shows at level 0 only.
    [Fact]
    public void GraphicsPresetsSetQualityAndPostProcessing()
    {
        var low = Play.Steps("ClearScene", "button Settings\nlook", "button Low\nbutton Back\nbutton Settings\nlook",
            "button Medium\nbutton Back\nbutton Settings\nlook", "button Back\nlook\nbutton Start\nwait 3\nlook");
        Assert.EndsWith("look: button High (not interactable)\nlook: button Medium\nlook: button Low\nlook: button Back\n", low[0]);
        Assert.EndsWith("look: button High\nlook: button Medium\nlook: button Low (not interactable)\nlook: button Back\n", low[1]);
        Assert.EndsWith("look: button High\nlook: button Medium (not interactable)\nlook: button Low\nlook: button Back\n", low[2]);
        Play.InOrder(low[3], TitleButtons, "scene: Flat", "look: on RoomJosefK: ");
        Assert.DoesNotContain("Dust", low[3]);
        var high = Play.Steps("ClearScene", "button Settings\nbutton Medium\nbutton High\nbutton Back\nbutton Settings\nlook",
            "button Back\nbutton Start\nwait 3\nlook");
        Assert.EndsWith("look: button High (not interactable)\nlook: button Medium\nlook: button Low\nlook: button Back\n", high[0]);
        Assert.Matches("look: on RoomJosefK: .*Dust", high[1]);
    }

    // Credits open over the menu and close again; Quit ends the program.
    [Fact]
    public void CreditsOpenAndCloseAndQuitEnds()
    {
        var steps = Play.Steps("ClearScene", "button Credits\nlook", "button Close\nlook", "button Quit\nlook");
        Play.InOrder(steps[0], "sound: UI_Click", "look: text", "\"A story in chapters, after Franz Kafka\"", "look: button Close");
        Play.InOrder(steps[1], "sound: UI_Click", TitleButtons);
        Assert.DoesNotContain("Kafka", steps[1]);
        Assert.DoesNotContain("Close", steps[1]);
        Assert.Equal("sound: UI_Click\nquit\n", steps[2]);
    }

    // Escape pauses a chapter (time stops, the menu shows); Continue and Escape resume;
    // "to menu" loads the title screen; Exit ends the program.
    [Fact]
    public void PauseMenuStopsTimeAndLeaves()
    {
        const string Menu = "look: button Continue\nlook: button ToMenu\nlook: button Exit\n";
        var steps = Play.Steps("Flat", "wait 0.2\nkey Escape\nwait 3\nlook", "button Continue\nwait 3\nlook",
            "click\nclick\nwait 3\nclick\nclick\nwait 3\nclick\nkey Escape\nwait 3\nlook", "key Escape\nwait 3\nlook",
            "key Escape\nbutton ToMenu\nwait 1", "button Start\nwait 3\nkey Escape\nbutton Exit\nlook");
        Assert.EndsWith(Menu, steps[0]);
        Assert.DoesNotContain("text:", steps[0]);
        Assert.Contains("text: Josef K. woke up", steps[1]);
        Assert.DoesNotContain("Continue", steps[1]);
        Play.InOrder(steps[2], "sound: G_O_Falldown_K", Menu);
        Assert.DoesNotContain("Prologue_End", steps[2]);
        Play.InOrder(steps[3], "sound: Prologue_End", "sound: Music_Flat");
        Assert.DoesNotContain("Continue", steps[3]);
        Assert.StartsWith("scene: ClearScene", steps[4]);
        Play.InOrder(steps[5], "scene: Flat", "quit\n");
        Assert.EndsWith("quit\n", steps[5]);
    }
}
