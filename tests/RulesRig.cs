// Helper of the Rules tests: the common rig with a probe director and a small script, and captured output.
using System;
using System.Collections;
using System.IO;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Yarn.Unity;

public abstract class RulesBase : IDisposable
{
    const string Nodes = "title: Yes\n---\n<<signal_yes>>\n===\ntitle: YesNo\n---\n<<signal_yes>>\n<<signal_no>>\n===\n" +
        "title: Silent\n---\n===\ntitle: Twice\n---\n<<signal>>\n<<signal>>\n===\n";
    // Read once: a project is not changed by the dialogues it runs.
    static YarnProject _nodes;

    protected readonly StringWriter Out = new StringWriter();
    protected Rig Rig;
    protected RulesProbe Probe;

    protected RulesBase()
    {
        Host.Reset();
        Host.Out = Out;
    }

    public void Dispose()
    {
        Host.Out = Console.Out;
        SettingsManager.EnablePostProcess = true;
        LocalizationManager.CurrentLanguage = "English";
    }

    /// <summary>Loads the rig with the probe as start director; extra adds objects before the game starts.</summary>
    protected void LoadRig(Action<Rig> extra = null)
    {
        Host.Scenes["RulesProbe"] = () =>
        {
            Rig = Rig.Build("Music_Probe");
            Probe = Rig.Director<RulesProbe>();
            Rig.Dialogue.DialogueRunner.yarnProject = _nodes ??= Script(Nodes);
            extra?.Invoke(Rig);
        };
        Host.LoadScene("RulesProbe");
        Host.Frame();
    }

    /// <summary>The project of one script, read from a folder as the game's own scripts are.</summary>
    protected static YarnProject Script(string text)
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(folder, "Script.yarn"), text);
        var project = YarnProject.FromFolder(folder);
        Directory.Delete(folder, true);
        return project;
    }

    /// <summary>Shows the stages in this order and activates the first.</summary>
    protected void Show(params StageName[] names)
    {
        Rig.StageManager.SetStages(names);
        Rig.StageManager.ActivateStage(names[0]);
    }

    protected static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 1e-3f, $"expected {expected}, got {actual}");
    }
}

/// <summary>A director that does nothing by itself and opens its protected helpers to the tests.</summary>
public class RulesProbe : Director
{
    public void ResetOf(DraggableObject who) => ResetActions(who);
    public IEnumerator Decide(string node, UnityAction<bool> done) => DecisionDialog(node, done);
    public IEnumerator TalkThen(string node, UnityAction done) => Dialogue(node, done);
    public IEnumerator TalkThenRun(string node, Func<IEnumerator> done) => Dialogue(node, done);
    public void OnSignal(Func<IEnumerator> action) => AddYarnSignalAction(action);
}
