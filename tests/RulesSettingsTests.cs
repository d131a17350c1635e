// Rules of SettingsManager: the presets and the one shown on opening.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RulesSettingsTests : RulesBase
{
    // The settings on an inactive object with the three buttons, high first.
    static (SettingsManager Settings, Button[] Buttons) Make()
    {
        var go = new GameObject("Settings");
        go.SetActive(false);
        var settings = go.AddComponent<SettingsManager>();
        var buttons = new[] { "High", "Medium", "Low" }.Select(n => Rig.Button(n, Rig.Ui("Buttons", null), Vector2.zero, () => { })).ToArray();
        (settings.HighButton, settings.MediumButton, settings.LowButton) = (buttons[0], buttons[1], buttons[2]);
        return (settings, buttons);
    }

    // High is level 0 with post-processing, Medium level 1 with it, Low level 1 without; each turns off only its own button.
    [Fact]
    public void PresetsSetLevelPostProcessAndButtons()
    {
        var (settings, buttons) = Make();
        settings.SetLow();
        Assert.Equal((1, false), (QualitySettings.GetQualityLevel(), SettingsManager.EnablePostProcess));
        Assert.Equal(new[] { true, true, false }, buttons.Select(b => b.interactable));
        settings.SetHigh();
        Assert.Equal((0, true), (QualitySettings.GetQualityLevel(), SettingsManager.EnablePostProcess));
        Assert.Equal(new[] { false, true, true }, buttons.Select(b => b.interactable));
        settings.SetMedium();
        Assert.Equal((1, true), (QualitySettings.GetQualityLevel(), SettingsManager.EnablePostProcess));
        Assert.Equal(new[] { true, false, true }, buttons.Select(b => b.interactable));
    }

    // Opening shows High for level 0 with post-processing, Low for level 1 without, Medium for anything else.
    [Theory]
    [InlineData(0, true, 0)]
    [InlineData(1, false, 2)]
    [InlineData(1, true, 1)]
    [InlineData(0, false, 1)]
    public void OpeningShowsThePresetOfTheState(int level, bool postProcess, int shown)
    {
        var (settings, buttons) = Make();
        QualitySettings.SetQualityLevel(level);
        SettingsManager.EnablePostProcess = postProcess;
        settings.gameObject.SetActive(true);
        Assert.Equal(Enumerable.Range(0, 3).Select(i => i != shown), buttons.Select(b => b.interactable));
    }
}
