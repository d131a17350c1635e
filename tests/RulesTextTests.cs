// Rules of TextEffect, PrologueManager and I2LocalizedLineProvider.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using Xunit;
using Yarn.Unity;

public class RulesTextTests : RulesBase
{
    static (TMP_Text Text, TextEffect Effect) MakeText(string s)
    {
        var canvas = new GameObject("Canvas").AddComponent<Canvas>();
        var text = Rig.Text("Text", canvas.transform, Vector2.zero, new Vector2(1400, 300), s);
        text.ForceMeshUpdate();
        return (text, text.gameObject.AddComponent<TextEffect>());
    }

    static byte Alpha(TMP_Text text, int character)
    {
        return text.textInfo.meshInfo[0].colors32[text.textInfo.characterInfo[character].vertexIndex].a;
    }

    static void Tap()
    {
        Host.Click(new Vector2(960, 540));
    }

    // Each space starts a part; the first shows at once, part i fades in from 0.15 i s over 0.3 s.
    [Fact]
    public void TextEffectFadesInAPartPerSpace()
    {
        var (text, effect) = MakeText("one two three four");
        effect.AnimIn(Color.white);
        Host.Frame();
        Assert.True(effect.IsAnimating);
        Assert.Equal(255, Alpha(text, 0));
        Assert.Equal(0, Alpha(text, 14));
        Host.Run(0.65f);
        Assert.True(effect.IsAnimating);
        Host.Run(0.15f);
        Assert.False(effect.IsAnimating);
        Assert.InRange(Alpha(text, 14), 250, 255);
    }

    // A single word takes its colour at once, StopAnim has nothing to stop, and AnimOut fades the whole text in 0.2 s.
    [Fact]
    public void TextEffectShowsASingleWordAtOnce()
    {
        var (text, effect) = MakeText("Hello");
        effect.AnimIn(Color.white);
        Assert.False(effect.IsAnimating);
        Assert.Equal(1f, text.color.a);
        effect.StopAnim();
        effect.AnimOut();
        Host.Run(0.25f);
        Assert.Equal(0f, text.color.a, 3);
    }

    // StopAnim puts every part in place at full colour at once; AnimOut then fades all letters together; AnimIn fades in again.
    [Fact]
    public void TextEffectStopSnapsAndOutFadesAll()
    {
        var (text, effect) = MakeText("one two three four");
        var restY = text.textInfo.meshInfo[0].vertices[56].y;
        effect.AnimIn(Color.white);
        Host.Frame();
        effect.StopAnim();
        Assert.False(effect.IsAnimating);
        Assert.Equal(255, Alpha(text, 14));
        Assert.Equal(restY, text.textInfo.meshInfo[0].vertices[56].y);
        effect.AnimOut();
        Host.Run(0.1f);
        Assert.Equal(Alpha(text, 0), Alpha(text, 14));
        Assert.InRange(Alpha(text, 0), 1, 254);
        Host.Run(0.15f);
        Assert.Equal(0, Alpha(text, 14));
        effect.AnimIn(Color.white);
        Host.Frame();
        Assert.Equal(0, Alpha(text, 14));
        Assert.Equal(255, Alpha(text, 0));
    }

    // Each term is a page; a tap mid-animation only completes it, the next turns it; then the player lands, music starts.
    [Fact]
    public void PrologueTurnsPagesByTaps()
    {
        LoadRig();
        Show(StageName.Kitchen);
        var prologue = Rig.Prologue;
        var effect = prologue.Text.GetComponent<TextEffect>();
        Probe.StartCoroutine(prologue.Prologue(new[] { "Trial/prologue_start_lenka", "Trial/prologue_guilty" }, StageName.Kitchen));
        Host.Run(1.1f);
        const string first = "Lenka led him as far as the door. She could go no further.";
        Assert.Equal(first, prologue.Text.text);
        Assert.True(effect.IsAnimating);
        Tap();
        Host.Frame();
        Assert.Equal(first, prologue.Text.text);
        Assert.False(effect.IsAnimating);
        Tap();
        Host.Frame();
        Assert.StartsWith("No verdict waited", prologue.Text.text);
        Host.Run(3f);
        Assert.DoesNotContain("sound: Music_Probe", Out.ToString());
        Tap();
        Host.Run(3f);
        Assert.False(prologue.gameObject.activeSelf);
        Assert.True(Rig[StageName.Kitchen].Contains(Rig.Characters[ObjectType.Player]));
        Assert.Contains("sound: Music_Probe", Out.ToString());
    }

    // The epilogue steps twice a page from 2 (after the animation, 3 s pause at step 4), a tap a page, then ends.
    [Fact]
    public void EpilogueStepsPerPage()
    {
        LoadRig();
        var steps = new List<(int Step, float Time)>();
        var ended = false;
        Probe.StartCoroutine(Rig.Prologue.Epilogue("Trial/epilogue_execution", i => steps.Add((i, Time.time)), () => ended = true));
        Host.Run(4f);
        Tap();
        Host.Run(6f);
        Tap();
        Host.Run(4f);
        Assert.False(ended);
        Tap();
        Host.Run(1f);
        Assert.True(ended);
        Assert.Equal(new[] { 2, 3, 4, 5, 6, 7 }, steps.Select(s => s.Step));
        Assert.True(steps[1].Time - steps[0].Time > 1f);
        Assert.True(steps[3].Time - steps[2].Time > 3f);
    }

    // Czech lines come from the script, other languages from the "yarn_proces/" term, or the script when it is blank.
    [Fact]
    public void LineProviderTakesScriptOrTable()
    {
        var table = LocalizationManager.TablePath;
        LocalizationManager.TablePath = Path.GetTempFileName();
        try
        {
            File.WriteAllText(LocalizationManager.TablePath, "Key,English [en],Czech [cs]\nyarn_proces/line_a,A: table,A: tabulka\nyarn_proces/line_b,,B: tabulka\n");
            Host.Reset();
            var lines = new GameObject("Lines").AddComponent<I2LocalizedLineProvider>();
            lines.YarnProject = Script("title: T\n---\nA: skript #line:a\nB: skript #line:b\nC: skript #line:c\n===\n");
            string Say(string id) => lines.GetLocalizedLine(new Yarn.Line { ID = "line:" + id }).RawText;
            LocalizationManager.CurrentLanguage = "Czech";
            Assert.Equal(new[] { "A: skript", "B: skript" }, new[] { Say("a"), Say("b") });
            LocalizationManager.CurrentLanguage = "English";
            Assert.Equal(new[] { "A: table", "B: skript", "C: skript" }, new[] { Say("a"), Say("b"), Say("c") });
        }
        finally
        {
            File.Delete(LocalizationManager.TablePath);
            LocalizationManager.TablePath = table;
            Host.Reset();
        }
    }
}
