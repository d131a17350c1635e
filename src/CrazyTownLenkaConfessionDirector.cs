/*
 * Runs Lenka's confession scene in the kitchen, then lets the player follow her through the
 * hallway or Law1 and choose one of two ending doors. Run sets the ending character, the stage and
 * the prologue, and registers a dialog whose callback, AfterLenkaDialog, opens three stages and
 * adds the follow, Lenka and door actions. Two flags record which release dialogue the player has
 * heard, so that a door choice can first play the one that was missed.
 */
using System.Collections;

using UnityEngine;

public class CrazyTownLenkaConfessionDirector : Director
{
    /// <summary>
    /// Set only in LenkaSelected, when the player talks to Lenka on Law1 or in the hallway.
    /// </summary>
    private bool _apparentReleaseSeen;
    private bool _actualReleaseSeen;

    private CrazyTownDirector _crazyTownDirector;

    /// <summary>
    /// Call this before Run, because Run and the door actions use this director's animations and
    /// doors.
    /// </summary>
    public void Init(CrazyTownDirector director)
    {
        _crazyTownDirector = director;
    }

    public override IEnumerator Run()
    {
        ExecutionDirector.EndingCharacter = CrazyTownEndingCharacter.Lenka;

        _stageManager.SetStages(new StageName[] { StageName.Kitchen }, StageAnimType.None);
        _stageManager.ActivateStage(StageName.Kitchen);
        _manager.SetCharacter(ObjectType.Lenka, StageName.Kitchen, true);
        _manager.GetObjectByType(ObjectType.Lenka).transform.localScale = Vector3.one * LenkaEscapeEndDirector.FinalScale;
        _manager.DialogueManager.DialogCameraStyle = CameraAngle.DialogueBigChar;
        yield return _manager.PrologueManager.Prologue("Trial/prologue_insane", StageName.Kitchen);

        StartCoroutine(_crazyTownDirector.PlayConfusionAnim());
        // Neither animation coroutine is awaited; Lenka's starts 2.4 seconds after the confusion
        // animation.
        yield return new WaitForSeconds(2.4f);

        StartCoroutine(_crazyTownDirector.LenkaAnim.Run());

        AddPlayerDialog(ObjectType.Lenka, "CrazytownStartLenkaAdmission", AfterLenkaDialog);
        // Run ends here; the scene continues only once the player finishes the dialog and
        // AfterLenkaDialog runs.
        ResumeInteraction();
    }

    private IEnumerator AfterLenkaDialog()
    {
        StopInteraction();
        yield return new WaitForSeconds(0.2f);

        _stageManager.SetStages(new StageName[] { StageName.Hallway, StageName.Kitchen, StageName.Law1 }, StageAnimType.AnimBothSides);

        yield return new WaitForSeconds(0.5f);
        ResumeInteraction();

        StartFollow(ObjectType.Lenka);
        AddAction(ObjectType.Player, ObjectType.Lenka, LenkaSelected, true);

        AddDoorDecisionAction(_crazyTownDirector.DoorLeft, "CrazytownConfirmLenkaActualRelease", CrazyTownEndingDoor.ActualRelease);
        AddDoorDecisionAction(_crazyTownDirector.DoorRight, "CrazytownConfirmLenkaApparentRelease", CrazyTownEndingDoor.ApparentRelease);
    }

    private IEnumerator LenkaSelected(DraggableObject o1, DraggableObject o2)
    {
        string dialog = "";
        // In the kitchen, talking to Lenka plays nothing.
        switch (CurrentStage)
        {
            case StageName.Kitchen:
                yield break;
            case StageName.Hallway:
                dialog = "CrazytownLenkaActualRelease";
                _actualReleaseSeen = true;
                break;
            case StageName.Law1:
                dialog = "CrazytownLenkaApparentRelease";
                _apparentReleaseSeen = true;
                break;
        }

        yield return Dialogue(dialog);
    }

    private void AddDoorDecisionAction(DraggableObject doorDraggable, string dialogNode, CrazyTownEndingDoor endingDoor)
    {
        AddAction(ObjectType.Player, doorDraggable, OnDecide, false);

        IEnumerator OnDecide(DraggableObject obj1, DraggableObject obj2)
        {
            // For example, a door chosen on Law1 before the apparent-release talk makes Lenka walk
            // there and say that line first.
            if (CurrentStage == StageName.Law1 && !_apparentReleaseSeen)
            {
                yield return WaitForLenkaDialogue(StageName.Law1, "CrazytownLenkaApparentRelease");
            }
            else if (CurrentStage == StageName.Hallway && !_actualReleaseSeen)
            {
                yield return WaitForLenkaDialogue(StageName.Hallway, "CrazytownLenkaActualRelease");
            }

            // Each door then passes its own confirmation node and ending to the shared handler.
            yield return _crazyTownDirector.DoorDecisionActionGeneral(dialogNode, doorDraggable, endingDoor);
        }
    }

    private IEnumerator WaitForLenkaDialogue(StageName stage, string dialogue)
    {
        // Input is stopped while Lenka runs to the stage and speaks.
        StopInteraction();
        yield return WalkToStage(ObjectType.Lenka, stage, Utility.RunSpeed);
        yield return Dialogue(dialogue);
    }
}
