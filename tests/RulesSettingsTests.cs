// Rules of SettingsManager: the preset shown on opening.
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesSettingsTests : RulesBase
{
    // A state that is neither High nor Low, level 0 without post-processing, opens as Medium.
    [Fact]
    public void OpeningShowsOtherStatesAsMedium()
    {
        var go = new GameObject("Settings");
        go.SetActive(false);
        var settings = go.AddComponent<SettingsManager>();
        var buttons = new[] { "High", "Medium", "Low" }.Select(n => Rig.Button(n, Rig.Ui("Buttons", null), Vector2.zero, () => { })).ToArray();
        (settings.HighButton, settings.MediumButton, settings.LowButton) = (buttons[0], buttons[1], buttons[2]);
        QualitySettings.SetQualityLevel(0);
        SettingsManager.EnablePostProcess = false;
        go.SetActive(true);
        Assert.Equal(new[] { true, false, true }, buttons.Select(b => b.interactable));
    }
}
