// Rules of the Director helpers and the dialogue speaker list.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesDirectorTests : RulesBase
{
    // ResetActions empties the object's own list and, of the player's list, drops only the entries aimed at it.
    [Fact]
    public void ResetActionsSparesThePlayersOtherEntries()
    {
        LoadRig();
        var player = Rig.Characters[ObjectType.Player];
        var lenka = Rig.Characters[ObjectType.Lenka];
        var judge = Rig.Characters[ObjectType.Judge];
        player.Actions.Interactions.Add(new Interaction { Target = lenka, Invokable = () => { } });
        player.Actions.Interactions.Add(new Interaction { Target = judge, Invokable = () => { } });
        lenka.Actions.Interactions.Add(new Interaction { Target = player, Invokable = () => { } });
        Probe.ResetOf(lenka);
        Assert.Empty(lenka.Actions.Interactions);
        player.RemoveMarkedForDeleteInteractions();
        Assert.Same(judge, player.Actions.Interactions.Single().Target);
        Probe.ResetOf(player);
        Assert.Empty(player.Actions.Interactions);
    }

    // DecisionDialog answers by the last yes or no signal, no when no signal came, and leaves no handler behind.
    [Fact]
    public void DecisionDialogAnswersNoWithoutSignal()
    {
        LoadRig();
        var answers = new List<bool>();
        foreach (var node in new[] { "Yes", "Silent", "YesNo" })
        {
            Probe.StartCoroutine(Probe.Decide(node, answers.Add));
            Host.Run(1.2f);
        }
        Assert.Equal(new[] { true, false, false }, answers);
        Rig.Dialogue.DialogueRunner.StartDialogue("Yes");
        Host.Run(0.1f);
        Assert.Contains("error: No command handler for <<signal_yes>>", Out.ToString());
    }

    // A dialogue blocks input while it runs; a plain callback still runs blocked, a coroutine callback after input is back.
    [Fact]
    public void DialogueCallbacksRunBlockedOrAfter()
    {
        LoadRig();
        bool? during = null, plain = null, routine = null;
        Rig.Manager.SetCanInteract(true);
        Probe.StartCoroutine(Probe.TalkThen("Silent", () => plain = Rig.Manager.CanInteract));
        Host.Run(0.2f);
        during = Rig.Manager.CanInteract;
        Host.Run(1f);
        IEnumerator After()
        {
            routine = Rig.Manager.CanInteract;
            yield break;
        }
        Probe.StartCoroutine(Probe.TalkThenRun("Silent", After));
        Host.Run(1.2f);
        Assert.False(during);
        Assert.False(plain);
        Assert.True(routine);
        Assert.True(Rig.Manager.CanInteract);
    }

    // A signal action runs once though the dialogue signals twice: the handlers go before it starts.
    [Fact]
    public void SignalActionRunsOnce()
    {
        LoadRig();
        var count = 0;
        IEnumerator Act()
        {
            count++;
            yield break;
        }
        Probe.OnSignal(Act);
        Rig.Dialogue.DialogueRunner.StartDialogue("Twice");
        Host.Run(0.2f);
        Assert.Equal(1, count);
        Assert.Contains("error: No command handler for <<signal>>", Out.ToString());
    }

    // A speaker is its ObjectType's character or stand-in; an unknown name is nobody, placed at the player.
    [Fact]
    public void SpeakersByObjectTypeName()
    {
        LoadRig();
        var speakers = Rig.Dialogue.Characters;
        Assert.Same(Rig.Characters[ObjectType.Lenka], speakers.GetDraggable("Lenka"));
        Assert.Null(speakers.GetDraggable("Nobody"));
        var standIn = Rig.Obj("StandIn", StageName.Kitchen, Vector3.zero, Vector3.one);
        standIn.ObjectType = ObjectType.Lenka;
        Rig.Manager.ChangeCharacter(standIn);
        Assert.Same(standIn, speakers.GetDraggable("Lenka"));
        Show(StageName.Kitchen);
        Rig.Manager.SetCharacter(ObjectType.Player, StageName.Kitchen);
        Near(new Vector3(0, 1.8f, -2f), speakers.GetPosition("Nobody"));
    }
}
