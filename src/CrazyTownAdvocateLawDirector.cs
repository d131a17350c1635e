/*
 * Runs the advocate-law ending as a sub-director that CrazyTownDirector initialises and then hands
 * control to. Run builds the office, plays the prologue and the shared confusion animation, and
 * queues the opening dialogue. When that dialogue ends, AfterAdvocateDialog lays out three stages,
 * makes the advocate follow the player and arms both doors. Talking to the advocate plays a line
 * that depends on the stage and sets that stage's seen flag. A door used on Hallway or Law1 before
 * its line was heard first brings the advocate over to say it, then defers to CrazyTownDirector's
 * door decision.
 */
using System.Collections;
using Animancer;
using DG.Tweening;
using UnityEngine;

public class CrazyTownAdvocateLawDirector : Director
{
    /// <summary>
    /// AdvocateSelected sets these when the Law1 and Hallway lines play. The door actions read them
    /// to decide whether the advocate must first walk over and speak.
    /// </summary>
    private bool _releaseSeen;
    private bool _postponeSeen;

    private CrazyTownDirector _crazyTownDirector;
    
    public void Init(CrazyTownDirector director)
    {
        _crazyTownDirector = director;
    }

    public override IEnumerator Run()
    {
        // This is a static member, so the choice survives the scene load in
        // CrazyTownDirector.EndScene.
        ExecutionDirector.EndingCharacter = CrazyTownEndingCharacter.Advocate;
        
        // Stage and character creation
        _stageManager.SetStages(new[] {StageName.AdvocateOffice}, StageAnimType.None);
        _stageManager.ActivateStage(StageName.AdvocateOffice);
        _manager.SetCharacter(ObjectType.Advocate, StageName.AdvocateOffice, true);
        _manager.GetObjectByType(ObjectType.Advocate).transform.localScale = Vector3.one * AdvocateLawDirector3.FinalScale;
        _manager.GetObjectByType(ObjectType.Advocate).GetComponentInChildren<StepSignalHandler>().Big = true;
        _manager.GetObjectByType(ObjectType.Advocate).GetComponent<FollowerObject>().AnimSpeed = 0.8f;
        
        _manager.DialogueManager.DialogCameraStyle = CameraAngle.DialogueBigChar;
        
        // Prologue
        yield return _manager.PrologueManager.Prologue("Trial/prologue_insane", StageName.AdvocateOffice);
        
        // This is not awaited. The confusion sequence lasts 5.8 s, and after 2.4 s, just past its
        // headache trigger at 2.2 s, the advocate animation starts and interaction resumes until
        // the sequence locks it again at 3.8 s.
        StartCoroutine(_crazyTownDirector.PlayConfusionAnim());
        yield return new WaitForSeconds(2.4f);
        
        StartCoroutine(_crazyTownDirector.AdvocateAnim.Run());
        AddPlayerDialog(ObjectType.Advocate, "CrazytownStartAdvocateLaw", AfterAdvocateDialog, false);
        
        ResumeInteraction();
    }

    private IEnumerator AfterAdvocateDialog()
    {
        StopInteraction();
        yield return new WaitForSeconds(0.2f);

        // Prepare for the next scene
        _stageManager.SetStages(new[] {StageName.Hallway, StageName.AdvocateOffice, StageName.Law1}, StageAnimType.AnimBothSides);
        
        yield return new WaitForSeconds(0.5f);
        
        ResumeInteraction();

        // Set up actions
        AddAction(ObjectType.Player, ObjectType.Advocate, AdvocateSelected, true);
        StartFollow(ObjectType.Advocate);
        
        // Add actions to doors
        AddDoorDecisionAction(_crazyTownDirector.DoorLeft, "CrazytownConfirmPostponeAdvocateLaw", CrazyTownEndingDoor.Postponed);
        AddDoorDecisionAction(_crazyTownDirector.DoorRight, "CrazytownConfirmReleaseAdvocateLaw", CrazyTownEndingDoor.ApparentRelease);
    }
    
    
    private IEnumerator AdvocateSelected(DraggableObject o1, DraggableObject o2)
    {
        // The node stays empty on any stage other than the three below and is still passed to
        // Dialogue.
        string node = "";
        
        switch (CurrentStage)
        {
            case StageName.AdvocateOffice:
                node = "CrazytownStartAdvocateLaw";
                break;
            case StageName.Hallway:
                node = "CrazytownPostponeAdvocateLaw";
                _postponeSeen = true;
                break;
            case StageName.Law1:
                node = "CrazytownReleaseAdvocateLaw";
                _releaseSeen = true;
                break;
        }
        
        yield return Dialogue(node);
    }
    private void AddDoorDecisionAction(DraggableObject doorDraggable, string dialogNode, CrazyTownEndingDoor endingDoor)
    {
        AddAction(ObjectType.Player, doorDraggable, Invoke, false);
        return;

        // This checks only the current stage, not which door was used. On Law1 or Hallway, either
        // door first plays that stage's line while its flag is false.
        IEnumerator Invoke(DraggableObject obj1, DraggableObject obj2)
        {
            if (CurrentStage == StageName.Law1 && !_releaseSeen)
            {
                yield return WaitForAdvocateDialogue(StageName.Law1, "CrazytownReleaseAdvocateLaw");
            }
            if (CurrentStage == StageName.Hallway && !_postponeSeen)
            {
                yield return WaitForAdvocateDialogue(StageName.Hallway, "CrazytownPostponeAdvocateLaw");
            }
            yield return _crazyTownDirector.DoorDecisionActionGeneral(dialogNode, doorDraggable, endingDoor);
        }
    }
    
    /// <summary>
    /// Locks interaction, runs the advocate to the given stage at run speed and then plays the
    /// line.
    /// </summary>
    private IEnumerator WaitForAdvocateDialogue(StageName stage, string dialogue)
    {
        StopInteraction();
        yield return WalkToStage(ObjectType.Advocate, stage, Utility.RunSpeed);
        yield return Dialogue(dialogue);
    }
}
