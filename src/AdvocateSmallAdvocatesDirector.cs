/*
 * Runs the office scene where the player gathers ten small advocates into two holes. Run places
 * the characters, fixes the holes in place and saves their positions. It also registers
 * StartDropping on a yarn signal of the start dialogue, which begins dropping advocates and makes
 * the furniture openable, each piece revealing a hidden advocate, while dragging the bed frees
 * another. Dropping any small advocate onto a hole runs HoleSuckSequenceRoutine, which counts it
 * against that hole, hides a hole after its fifth, and after ten in total runs the transition. The
 * transition ends by handing control to the decision director.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class AdvocateSmallAdvocatesDirector : Director
{
    [Header("Next Director")]
    public Director AdvocateDecisionDirector;

    [Header("Dropping")]
    public PeriodicallyDropObjects DropAdvocates;

    [Header("Draggables")]
    public DraggableObject Hole1;
    public DraggableObject Hole2;
    public DraggableObject ClosetCabinet;
    public DraggableObject ClosetFridge;
    public DraggableObject KitchenCounter;
    public DraggableObject KitchenCabinet;
    public DraggableObject Bed;

    [Header("HiddenAdvocates")]
    public DraggableObject ClosetCabinetAdvocate;
    public DraggableObject ClosetFridgeAdvocate;
    public DraggableObject KitchenCounterAdvocate;
    public DraggableObject KitchenCabinetAdvocate;
    public DraggableObject BedAdvocate;

    [Header("HiddenAdvocates Positions")]
    public Transform BedAdvocateTarget;

    public Sound FallMusic;
    public Sound HornMusic;

    /// <summary>
    /// Captured once in Run, before HideHole can move the holes, so later advocates still fly to
    /// each hole's original spot.
    /// </summary>
    private Vector3 Hole1Position;
    private Vector3 Hole2Position;
    private int _hole1Count = 0;
    private int _hole2Count = 0;
    /// <summary>
    /// Set when the bed advocate reaches its target, so the timed lock in StartDropping skips it.
    /// </summary>
    private bool _bedAdvocateFreed;

    public override IEnumerator Run()
    {
        _stageManager.SetStages(new[] { StageName.Closet, StageName.AdvocateOffice, StageName.Kitchen });
        _manager.SetCharacter(ObjectType.Advocate, StageName.AdvocateOffice, true);
        _manager.SetCharacter(ObjectType.Player, StageName.AdvocateOffice, true);
        _stageManager.ActivateStage(StageName.AdvocateOffice);
        Hole2.gameObject.SetActive(true);

        Hole1Position = Hole1.transform.localPosition;
        Hole2Position = Hole2.transform.localPosition;

        // Holes stay fixed; they serve only as drop targets.
        Hole1.Draggable = false;
        Hole2.Draggable = false;

        // Registered before the start dialogue so the dialogue's signal can start dropping.
        AddYarnSignalAction(StartDropping);

        yield return Dialogue("AdvocateAdvocatesStart");

        HideCharacter(ObjectType.Lenka);
        StartFollow(ObjectType.Advocate);

        AddPlayerDialog(ObjectType.Advocate, "AdvocateAdvocatesCollect2", null, true);

        // Either hole accepts any object of type SmallAdvocate.
        AddAction(Hole1, ObjectType.SmallAdvocate, HoleSuckSequenceRoutine, true);
        AddAction(Hole2, ObjectType.SmallAdvocate, HoleSuckSequenceRoutine, true);

        // Horn music starts 3 s after the interactions are set up.
        yield return new WaitForSeconds(3f);
        _manager.SoundManager.PlayMusic(HornMusic);
    }

    private IEnumerator StartDropping()
    {
        _manager.SoundManager.PlayMusic(FallMusic);
        // Every furniture piece gets an open action plus a second action that reveals the advocate
        // hidden inside it.
        AddOpenAction(ObjectType.Player, ClosetCabinet, soundOpen: SoundRef.Advocate.A_O_Cabinet_open);
        AddAction(ObjectType.Player, ClosetCabinet, () => { ClosetCabinetAdvocate.gameObject.SetActive(true); });
        AddOpenAction(ObjectType.Player, ClosetFridge, soundOpen: SoundRef.Advocate.A_O_Fridge_open);
        AddAction(ObjectType.Player, ClosetFridge, () => { ClosetFridgeAdvocate.gameObject.SetActive(true); });
        AddOpenAction(ObjectType.Player, KitchenCounter, soundOpen: SoundRef.Advocate.A_O_Cupboard_up_open);
        AddAction(ObjectType.Player, KitchenCounter, () => { KitchenCounterAdvocate.gameObject.SetActive(true); });
        AddOpenAction(ObjectType.Player, KitchenCabinet, soundOpen: SoundRef.Advocate.A_O_Cupboard_down_open);
        AddAction(ObjectType.Player, KitchenCabinet, () => { KitchenCabinetAdvocate.gameObject.SetActive(true); });
        AddDragAction(Bed, () => { 
            _manager.SoundManager.PlaySound(SoundRef.Advocate.A_O_Bed_pick);
            StartCoroutine(BedAdvocateRoutine()); });

        // Dropping runs as its own coroutine while this one waits.
        StartCoroutine(DropAdvocates.Run());
        yield return new WaitForSeconds(2.5f);
        // The bed advocate is locked 2.5 s after dropping starts, unless BedAdvocateRoutine has
        // already finished; otherwise it becomes draggable again only when that routine finishes.
        if (!_bedAdvocateFreed)
            BedAdvocate.Draggable = false;
    }

    private IEnumerator BedAdvocateRoutine()
    {
        // Disabling the bed stops it from starting this routine a second time.
        Bed.SetEnabled(false);
        BedAdvocate.transform.DORotate(Vector3.zero, .5f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(.5f);
        BedAdvocate.SaveTransform();
        yield return MoveTo(BedAdvocate, BedAdvocateTarget);
        BedAdvocate.Draggable = true;
        _bedAdvocateFreed = true;
        // Saving again after the move makes the target the advocate's new rest position.
        BedAdvocate.SaveTransform();
    }

    public IEnumerator HoleSuckSequenceRoutine(DraggableObject hole, DraggableObject advocate)
    {
        _manager.SoundManager.PlaySound(SoundRef.Advocate.A_O_LittleLayer_suck);
        advocate.Animator.SetTrigger("sucked");
        advocate.DontReturnOnDeselect = true;
        advocate.SetEnabled(false);
        // Any hole other than Hole1 uses Hole2's saved position.
        Vector3 holePos = hole == Hole1 ? Hole1Position : Hole2Position;

        advocate.transform.DOKill();
        // The advocate lands at a fixed offset from the hole's saved position, slightly toward the
        // camera on z.
        Vector3 holeOffset = new Vector3(0.86f, 0.28f, -0.5f);
        advocate.transform.DOLocalMove(holePos + holeOffset, 0.2f).SetEase(Ease.InOutQuad);
        advocate.transform.DOLocalRotate(Vector3.zero, 0.2f).SetEase(Ease.InOutQuad);

        // The index is taken before the counters rise, so the first advocate shows text 1 and the
        // tenth shows text 10, whichever advocate it is.
        FlavourText(Utility.Translate("Trial/SmallAdvocate" + GetAdvocateIndex(advocate)));
        // Any hole that is not Hole2 counts toward Hole1.
        if (hole == Hole2) _hole2Count++;
        else _hole1Count++;

        // All interaction pauses for 1.5 s while the text shows.
        StopInteraction();
        yield return new WaitForSeconds(1.5f);
        ResumeInteraction();

        // Advocates hidden in furniture close their piece once sucked in; dropped and bed
        // advocates close nothing.
        if (advocate == ClosetCabinetAdvocate) { 
            _manager.SoundManager.PlaySound(SoundRef.Advocate.A_O_Cabinet_close);
            ClosetCabinet.PlayAnimation(AnimatorTrigger.CloseTrigger); }
        if (advocate == ClosetFridgeAdvocate) { 
            _manager.SoundManager.PlaySound(SoundRef.Advocate.A_O_Fridge_close);
            ClosetFridge.PlayAnimation(AnimatorTrigger.CloseTrigger); }
        if (advocate == KitchenCounterAdvocate) { 
            _manager.SoundManager.PlaySound(SoundRef.Advocate.A_O_Cupboard_up_close);
            KitchenCounter.PlayAnimation(AnimatorTrigger.CloseTrigger); }
        if (advocate == KitchenCabinetAdvocate) { 
            _manager.SoundManager.PlaySound(SoundRef.Advocate.A_O_Cupboard_down_close);
            KitchenCabinet.PlayAnimation(AnimatorTrigger.CloseTrigger); }

        // Each hole hides only once, when its own fifth advocate goes in.
        if (hole == Hole1 && _hole1Count == 5) HideHole(Hole1);
        if (hole == Hole2 && _hole2Count == 5) HideHole(Hole2);

        // At ten in total, for example 5 and 5, the transition runs, and whether the last advocate
        // went into Hole2 picks the kitchen path.
        if (_hole1Count + _hole2Count >= 10) yield return TransitionRoutine(hole == Hole2);

        yield return null;
        // The advocate is disabled only after any transition has been set up.
        DisableObject(advocate);
    }

    private void HideHole(DraggableObject hole)
    {
        // The hole drifts 0.7 up and to the right while its light fades over 0.8 s.
        hole.transform.DOLocalMoveX(hole.transform.localPosition.x + 0.7f, 1f).SetEase(Ease.InQuint);
        hole.transform.DOLocalMoveY(hole.transform.localPosition.y + 0.7f, 1f).SetEase(Ease.InQuint);
        hole.GetComponentInChildren<Light>().DOIntensity(0, 0.8f).SetEase(Ease.InQuad);

        // The scale tween lasts 1.01 s, just past the 1 s moves, so the hole is deactivated after
        // all its tweens end.
        hole.transform.DOScale(0f, 1.01f).SetEase(Ease.InQuint).OnComplete(() => hole.gameObject.SetActive(false));
    }

    /// <summary>
    /// For example, with 3 in Hole1 and 2 in Hole2, the index is 5 % 10 + 1 = 6.
    /// </summary>
    private int GetAdvocateIndex(DraggableObject advocate) => (_hole1Count + _hole2Count) % 10 + 1;

    private IEnumerator TransitionRoutine(bool isInKitchen)
    {
        // Clearing both characters' actions stops further hole drops and dialogs during the
        // handover.
        StopFollow(ObjectType.Advocate);
        ResetActions(ObjectType.Advocate);
        ResetActions(Player);

        // Only in the kitchen case does the advocate speak first and then walk to the Closet stage
        // before the decision dialog.
        if (isInKitchen)
        {
            yield return Dialogue("AdvocateAdvocatesEndKitchen");
            yield return WalkToStage(ObjectType.Advocate, StageName.Closet);
        }

        AddPlayerDialog(ObjectType.Advocate, "AdvocateDecisionStart", AfterIntroDialog);
    }

    private void AfterIntroDialog()
    {
        ((global::AdvocateDecisionDirector)AdvocateDecisionDirector).SkipInit = true;
        // The field must hold an AdvocateDecisionDirector or the cast throws; SkipInit is set
        // before the director is switched.
        _manager.SetDirector(AdvocateDecisionDirector);
    }
}
