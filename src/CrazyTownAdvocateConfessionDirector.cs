/*
 * Runs the Advocate confession ending in CrazyTown. Init must hand over the CrazyTownDirector
 * before Run is called, because Run uses it for the confusion animation, the Advocate animation
 * and the door decisions. After the Advocate's admission dialogue, AfterAdvocateDialog opens the
 * hallway and law stages and registers both doors with decision dialogues.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class CrazyTownAdvocateConfessionDirector : Director
{
	private CrazyTownDirector _crazyTownDirector;

	/// <summary>
	/// Run and AfterAdvocateDialog dereference this reference without checking it.
	/// </summary>
	public void Init(CrazyTownDirector director)
    {
        _crazyTownDirector = director;
    }

    public override IEnumerator Run()
    {
        // Static, so the ending character is still set when a later scene reads ExecutionDirector.
        ExecutionDirector.EndingCharacter = CrazyTownEndingCharacter.Advocate;

        _stageManager.SetStages(new StageName[] { StageName.AdvocateOffice }, StageAnimType.None);
        _stageManager.ActivateStage(StageName.AdvocateOffice);
        _manager.SetCharacter(ObjectType.Advocate, StageName.AdvocateOffice, true);

        yield return _manager.PrologueManager.Prologue("Trial/prologue_insane", StageName.AdvocateOffice);

        // Confusion
        StartCoroutine(_crazyTownDirector.PlayConfusionAnim());

        // Gives the confusion animation 2.4 seconds before the Advocate animation and dialogue
        // begin.
        yield return new WaitForSeconds(2.4f);

        StartCoroutine(_crazyTownDirector.AdvocateAnim.Run());
        AddPlayerDialog(ObjectType.Advocate, "CrazytownStartAdvocateAdmission", AfterAdvocateDialog, autoplay: false);

        ResumeInteraction();
    }

    IEnumerator AfterAdvocateDialog()
    {
        StopInteraction();
        yield return new WaitForSeconds(0.2f);

        _stageManager.SetStages(new StageName[] { StageName.Hallway, StageName.AdvocateOffice, StageName.Law1 }, StageAnimType.AnimBothSides);

        yield return new WaitForSeconds(0.5f);

        ResumeInteraction();

        // Both doors pass GuiltyNotGuilty and differ only in their confirmation dialogue.
        _crazyTownDirector.AddDoorDecisionAction(_crazyTownDirector.DoorLeft, "CrazytownConfirmGuiltyAdvocateAdmission", CrazyTownEndingDoor.GuiltyNotGuilty);
        _crazyTownDirector.AddDoorDecisionAction(_crazyTownDirector.DoorRight, "CrazytownConfirmNotGuiltyAdvocateAdmission", CrazyTownEndingDoor.GuiltyNotGuilty);

        yield return null;
        // After one frame, the same admission dialogue is registered again, this time with
        // autoplay on.
        AddPlayerDialog(ObjectType.Advocate, "CrazytownStartAdvocateAdmission", autoplay: true);
    }
}
