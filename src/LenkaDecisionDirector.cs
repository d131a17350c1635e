/*
 * Turns Lenka's closet into a hub where the player picks between two next directors. The
 * typewriter leads to LenkaAdvocatesDirector and the hook leads to LenkaConfessionDirector. Run
 * drops the player and then Lenka in and opens the intro dialog. AfterIntroDialog opens the
 * Courtroom and Typewriter stages and registers the actions for Lenka, the typewriter and the
 * hook. Talking to Lenka plays an intro chosen by the current stage and marks that object's intro
 * as seen, so activating it later skips the repeat. Each choice goes through a confirm dialog, and
 * declining re-registers the choice so it can be retried.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;

public class LenkaDecisionDirector : Director
{
    [Header("Next Directors")] 
    public Director LenkaAdvocatesDirector;
    public Director LenkaConfessionDirector;

    [Header("Draggables")] 
    public DraggableObject Typewriter;
    public DraggableObject Hook;

    private bool _typewriterIntroSeen;
    private bool _hookIntroSeen;
    
    public override IEnumerator Run()
    {
        _stageManager.SetStages(new StageName[] { StageName.ClosetLenka }, StageAnimType.None);
        _stageManager.ActivateStage(StageName.ClosetLenka);
        _manager.SoundManager.StartMusic();
        // Lenka keeps the size she grew to in LenkaEscapeEndDirector, 1.75 times her base scale.
        _manager.GetObjectByType(ObjectType.Lenka).transform.localScale = Vector3.one * LenkaEscapeEndDirector.FinalScale;
        _manager.DialogueManager.DialogCameraStyle = CameraAngle.DialogueBigChar;

        yield return _manager.PrologueManager.FallIn(StageName.ClosetLenka);
        ResumeInteraction();
        yield return new WaitForSeconds(1f);
        yield return FallFromAbove(ObjectType.Lenka, StageName.ClosetLenka);
        AddPlayerDialog(ObjectType.Lenka, "LenkaDecisionStart", AfterIntroDialog, false);
    }

    private IEnumerator AfterIntroDialog()
    {
        StartFollow(ObjectType.Lenka);
        yield return null;
        AddAction(ObjectType.Player, ObjectType.Lenka, LenkaSelected, true);
        _stageManager.SetStages(new [] {
            StageName.ClosetLenka,
            StageName.Courtroom,
            StageName.Typewriter,
        }, StageAnimType.AnimBothSides);
        AddAction(ObjectType.Player, Typewriter, TypewriterActivated);
        AddAction(ObjectType.Player, Hook, HookActivated);
    }

    private IEnumerator HookActivated()
    {
        StopInteraction();
        // The player stops being dragged and returning, its running tweens are killed, and it is
        // reparented to the Courtroom stage so the local move below is relative to that stage.
        Player.DontReturnOnDeselect = true;
        Player.SetEnabled(false);
        Player.transform.DOKill();
        Player.transform.parent = _manager.GetStageByName(StageName.Courtroom).transform;
        Player.ReturnToDefaultRotation(0.2f);
        Player.PlayAnimation(AnimatorTrigger.HangTrigger);
        // Calculate position to snap to
        var hookPos = Hook.transform.position;
        var currPos = Player.transform.position;
        Player.transform.position = hookPos;
        var hookLocalPos = Player.transform.localPosition;
        Player.transform.position = currPos;
        // Courtroom-local offset from the hook point to where the hanging body is placed.
        var hangOffset = new Vector3(
            0.008f,
            -1.118f,
            -0.19f);
        yield return Player.transform.DOLocalMove(hookLocalPos + hangOffset, 0.2f).SetEase(Ease.InQuad).WaitForCompletion();
        // Shadows stay off while hanging; SwitchToConfession turns them back on when the choice is
        // declined.
        Player.gameObject.GetComponentInChildren<SkinnedMeshRenderer>().shadowCastingMode = ShadowCastingMode.Off;
        
        // Only true if Lenka was talked to while the current stage was Courtroom.
        if (!_hookIntroSeen)
        {
            yield return Dialogue("LenkaDecisionConfession");
        }
        
        yield return DecisionDialog("ChoiceConfirmConfession", SwitchToConfession);
    }
    
    private IEnumerator LenkaSelected(DraggableObject obj1, DraggableObject obj2)
    {
        var introToPlay = "";
        // The stage the player is on picks the intro and marks the matching object's intro as
        // seen; any other stage leaves introToPlay unchanged.
        switch (CurrentStage)
        {
            case StageName.ClosetLenka:
                introToPlay = "LenkaDecisionAfterIntro";
                break;
            case StageName.Typewriter:
                introToPlay = "LenkaDecisionAdvocates";
                _typewriterIntroSeen = true;
                break;
            case StageName.Courtroom:
                introToPlay = "LenkaDecisionConfession";
                _hookIntroSeen = true;
                break;
            default:
                break;
        }
        yield return Dialogue(introToPlay);
    }

    private IEnumerator TypewriterActivated()
    {
        if (!_typewriterIntroSeen)
        {
            yield return Dialogue("LenkaDecisionAdvocates");
        }
        yield return AfterTypeWriterIntro();
    }
    
    private IEnumerator AfterTypeWriterIntro()
    {
        yield return DecisionDialog("ChoiceConfirmLenkaTypewriter", SwitchToTypewriter);
    }

    /// <summary>
    /// On confirm, the player's actions are reset and LenkaAdvocatesDirector takes over; otherwise
    /// the confirm dialog is re-attached to the typewriter.
    /// </summary>
    private void SwitchToTypewriter(bool confirmed)
    {
        if (confirmed)
        {
            ResetActions(ObjectType.Player);
            _manager.SetDirector(LenkaAdvocatesDirector);
            return;
        }
        AddDecisionDialog(Typewriter, "ChoiceConfirmLenkaTypewriter", SwitchToTypewriter);
    }
    
    /// <summary>
    /// Declining undoes the hang from HookActivated: shadows on, dragging re-enabled, float then
    /// land animations, and a 0.2s snap to the player's courtroom point. HookActivated is
    /// registered again so the hang plays in full on the next try.
    /// </summary>
    private void SwitchToConfession(bool confirmed)
    {
        if (confirmed)
        {
            ResetActions(ObjectType.Player);
            _manager.SetDirector(LenkaConfessionDirector);
            return;
        }
        // Flying in
        Player.gameObject.GetComponentInChildren<SkinnedMeshRenderer>().shadowCastingMode = ShadowCastingMode.On;
        Player.DontReturnOnDeselect = false;
        Player.SetEnabled(true);
        Player.PlayAnimation(AnimatorTrigger.FloatTrigger);
        Player.PlayAnimation(AnimatorTrigger.LandTrigger);
        _manager.GetStageByName(StageName.Courtroom).GetSnapPointByCharacter(ObjectType.Player).SnapToPoint(Player, 0.2f);
        ResumeInteraction();
        AddAction(ObjectType.Player,Hook, HookActivated);
        
    }
    
}
