// Rules of DraggableObject and Interaction: matching, firing, removal, selection, walking, front quad.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class RulesDraggableTests : RulesBase
{
    DraggableObject Box, Player, Lenka;

    void Load()
    {
        LoadRig(rig => Box = rig.Obj("Box", StageName.Kitchen, new Vector3(1, 0, -1), Vector3.one));
        Player = Rig.Characters[ObjectType.Player];
        Lenka = Rig.Characters[ObjectType.Lenka];
    }

    static Interaction To(DraggableObject target, UnityAction action = null)
    {
        return new Interaction { Target = target, Invokable = action ?? (() => { }) };
    }

    // An interaction holds from either side, for its exact target or, untargeted, for any object of its type.
    [Fact]
    public void HasInteractionWithEitherSideAndByType()
    {
        Load();
        var advocate = Rig.Characters[ObjectType.Advocate];
        Player.Actions.Interactions.Add(To(Box));
        Assert.True(Player.HasInteractionWith(Box));
        Assert.True(Box.HasInteractionWith(Player));
        Assert.False(Lenka.HasInteractionWith(Player));
        Lenka.Actions.Interactions.Add(new Interaction { TargetType = ObjectType.Advocate, Invokable = () => { } });
        Assert.True(Lenka.HasInteractionWith(advocate));
        Assert.True(advocate.HasInteractionWith(Lenka));
        Assert.False(Lenka.HasInteractionWith(Player));
    }

    // An interaction counts only with a callback, and never while either object is disabled.
    [Fact]
    public void HasInteractionWithNeedsCallbackAndBothEnabled()
    {
        Load();
        Player.Actions.Interactions.Add(new Interaction { Target = Box });
        Assert.False(Player.HasInteractionWith(Box));
        Player.Actions.Interactions.Add(To(Box));
        Box.SetEnabled(false);
        Assert.False(Player.HasInteractionWith(Box));
        Assert.False(Box.HasInteractionWith(Player));
        Box.SetEnabled(true);
        Assert.True(Player.HasInteractionWith(Box));
    }

    // InteractWith fires entries for the object or its type (never by Unknown), passes both, drops used one-offs only.
    [Fact]
    public void InteractWithFiresMatchesAndDropsUsedOneOffs()
    {
        Load();
        var fired = new List<string>();
        var list = Player.Actions.Interactions;
        list.Add(new Interaction { Target = Box, InvokableWithParams = (a, b) => fired.Add(a.name + ">" + b.name) });
        list.Add(new Interaction { TargetType = ObjectType.None, Repeatable = true, Invokable = () => fired.Add("type") });
        list.Add(To(Lenka, () => fired.Add("lenka")));
        Player.InteractWith(Box);
        Assert.Equal(new[] { "Player>Box", "type" }, fired);
        Assert.Equal(new[] { ObjectType.None, ObjectType.Unknown }, list.Select(i => i.TargetType));
        Box.ObjectType = ObjectType.Unknown;
        fired.Clear();
        Player.InteractWith(Box);
        Assert.Empty(fired);
    }

    // RemoveInteractionsWith only marks entries aimed at the object (not type-only ones); the marked go on removal.
    [Fact]
    public void RemoveInteractionsWithMarksTargetedOnly()
    {
        Load();
        var list = Player.Actions.Interactions;
        list.Add(To(Box));
        list.Add(To(Lenka));
        list.Add(new Interaction { TargetType = ObjectType.None, Invokable = () => { } });
        Player.Actions.RemoveInteractionsWith(Box);
        Assert.Equal(new[] { true, false, false }, list.Select(i => i.MarkedForDelete));
        Assert.Equal(3, list.Count);
        Player.RemoveMarkedForDeleteInteractions();
        Assert.Equal(new[] { ObjectType.Unknown, ObjectType.None }, list.Select(i => i.TargetType));
        Assert.Same(Lenka, list[0].Target);
    }

    // Deselect fires OnDeselected once per selection; disabling deselects and switches the collider off, enabling on.
    [Fact]
    public void DeselectOncePerSelectionAndDisableDeselects()
    {
        Load();
        var count = 0;
        Box.OnDeselected.AddListener(() => count++);
        Box.Select();
        Box.Deselect();
        Box.Deselect();
        Assert.Equal(1, count);
        Box.Select();
        Box.SetEnabled(false);
        Assert.Equal(2, count);
        Assert.False(Box.Collider.enabled);
        Box.SetEnabled(true);
        Assert.True(Box.Collider.enabled);
        Assert.Equal(2, count);
    }

    // WalkTo turns 0.3 s, walks distance / speed disabled, turns back, joins the stage enabled; at the target it only logs.
    [Fact]
    public void WalkToTakesDistanceOverSpeed()
    {
        Load();
        Show(StageName.Kitchen);
        var kitchen = Rig[StageName.Kitchen];
        Rig.Manager.SetCharacter(ObjectType.Lenka, StageName.Kitchen);
        kitchen.RemoveDraggable(Lenka);
        var start = Lenka.transform.localPosition;
        Probe.StartCoroutine(Lenka.WalkTo(kitchen, start + new Vector3(3, 0, 0), 2f));
        Host.Run(1.05f);
        Assert.True(Lenka.Disabled);
        Assert.InRange(Lenka.transform.localPosition.x - start.x, 1.2f, 1.8f);
        Host.Run(1.2f);
        Assert.False(Lenka.Disabled || Lenka.WalkInProgress);
        Near(start + new Vector3(3, 0, 0), Lenka.transform.localPosition);
        Assert.True(kitchen.Contains(Lenka));
        Probe.StartCoroutine(Lenka.WalkTo(kitchen, Lenka.transform.localPosition, 2f));
        Assert.Contains("log: stop walk, already here", Out.ToString());
        Assert.False(Lenka.Disabled);
    }

    // A new walk ends the walk it stops at once, and stops no other character's walk.
    [Fact]
    public void NewWalkEndsTheOldWalkOnly()
    {
        Load();
        Show(StageName.Kitchen);
        var kitchen = Rig[StageName.Kitchen];
        Rig.Manager.SetCharacter(ObjectType.Lenka, StageName.Kitchen);
        Rig.Manager.SetCharacter(ObjectType.Player, StageName.Kitchen);
        var lenkaTarget = Lenka.transform.localPosition + new Vector3(2, 0, 0);
        var start = Player.transform.localPosition;
        Probe.StartCoroutine(Lenka.WalkTo(kitchen, lenkaTarget, 2f));
        Probe.StartCoroutine(Player.WalkTo(kitchen, start + new Vector3(1, 0, 0), 1f));
        Host.Run(0.5f);
        Probe.StartCoroutine(Player.WalkTo(kitchen, start - new Vector3(2, 0, 0), 1f));
        Host.Run(1.5f);
        Assert.True(Player.WalkInProgress && Player.Disabled);
        Near(lenkaTarget, Lenka.transform.localPosition);
        Host.Run(1.5f);
        Near(start - new Vector3(2, 0, 0), Player.transform.localPosition);
    }

    // A follower whose walk a stage change or StopFollowing cuts short keeps the animator speed it had before walking.
    [Fact]
    public void FollowerCutShortKeepsItsAnimatorSpeed()
    {
        Load();
        Show(StageName.Kitchen, StageName.Hallway, StageName.RoomMissB);
        Rig.Manager.SetCharacter(ObjectType.Lenka, StageName.Kitchen);
        Lenka.Follower.StartFollowing();
        Rig.StageManager.ActivateStage(StageName.Hallway);
        Host.Run(0.5f);
        Assert.Equal(1.4f, Lenka.Animator.speed);
        Rig.StageManager.ActivateStage(StageName.RoomMissB);
        Host.Run(8f);
        Assert.False(Lenka.WalkInProgress);
        Assert.Equal(1f, Lenka.Animator.speed);
        Rig.StageManager.ActivateStage(StageName.Hallway);
        Host.Run(0.5f);
        Lenka.Follower.StopFollowing();
        Assert.Equal(1f, Lenka.Animator.speed);
    }

    // SetGlow fades from the glow shown now to the new strength over its time.
    [Fact]
    public void SetGlowFadesFromTheGlowShown()
    {
        Load();
        float Glow() => Box.GetComponent<Renderer>().materials[0].GetColor(Shader.PropertyToID("_EmissionColor")).b;
        Box.SetGlow(GlowStrength.High, 1f);
        Host.Run(0.5f);
        Assert.InRange(Glow(), 0.6f, 1.2f);
        Host.Run(0.6f);
        Assert.Equal(2.35f * 191 / 255, Glow(), 3);
    }

    // The front quad is the collider's -z face from top-left round, measured with the collider off, and moves along.
    [Fact]
    public void FrontQuadComesFromTheColliderFace()
    {
        var go = new GameObject("Crate");
        go.SetActive(false);
        var box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 1, 0);
        box.size = new Vector3(2, 2, 1);
        box.enabled = false;
        var crate = go.AddComponent<DraggableObject>();
        go.SetActive(true);
        Assert.False(box.enabled);
        go.transform.position = new Vector3(5, 0, 0);
        var quad = crate.GetFrontQuadrilateral();
        Near(new Vector3(4, 2, -0.5f), quad.A);
        Near(new Vector3(6, 2, -0.5f), quad.B);
        Near(new Vector3(6, 0, -0.5f), quad.C);
        Near(new Vector3(4, 0, -0.5f), quad.D);
    }
}
