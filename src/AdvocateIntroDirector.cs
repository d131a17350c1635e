/*
 * Opens the advocate chapter: Lenka in the hallway, an optional prologue, then Lenka's intro
 * dialog. After it, the kitchen and office open, the advocate appears in the office and Lenka
 * walks there. Selecting the advocate starts the welcome dialog, whose Yarn signal triggers the
 * broken-plate noise. Talking to Lenka then plays a dialog whose signal brings the advocate to the
 * hallway. Afterwards both walk away and each offers a confirmation that picks the advocate or
 * Lenka branch director; declining offers it again.
 */
using System.Collections;
using UnityEngine;
using Yarn;

public class AdvocateIntroDirector : Director
{
    public Director AdvocateBranchDirector;
    public Director LenksBranchDirector;

    public GameObject BrokenPlate;

    public bool SkipPrologue;

    public override IEnumerator Run()
    {
        _stageManager.SetStages( new[] { StageName.Hallway }, StageAnimType.None );
        _manager.SetCharacter( ObjectType.Lenka, StageName.Hallway );
        _stageManager.ActivateStage( StageName.Hallway );

        // With SkipPrologue the player is simply placed in the hallway; otherwise the two-part
        // prologue is awaited before interaction starts.
        if ( SkipPrologue )
            _manager.SetCharacter( ObjectType.Player, StageName.Hallway );
        else
            yield return _manager.PrologueManager.Prologue( new[] { "Trial/prologue_advocate_start_v1", "Trial/prologue_advocate" }, StageName.Hallway );
        
        _manager.SetCanInteract( true );
        // A half-second pause after enabling interaction, before Lenka's dialog is registered.
        yield return new WaitForSeconds( 0.5f );
        AddPlayerDialog( ObjectType.Lenka, "IntroLenka", AfterIntroDialog );
    }

    private IEnumerator AfterIntroDialog()
    {
        yield return new WaitForSeconds( 1 );
        
        _stageManager.SetStages( new[] { StageName.Hallway, StageName.Kitchen, StageName.AdvocateOffice }, StageAnimType.AnimBothSides );
        _manager.SetCharacter( ObjectType.Advocate, StageName.AdvocateOffice );
        
        yield return new WaitForSeconds( 1 );
        // Not awaited: Lenka walks to the office while the advocate action is already registered,
        // so the player can act during her walk.
        StartCoroutine( WalkToStage( ObjectType.Lenka, StageName.AdvocateOffice, Utility.DefaultWalkSpeed ) );
        AddAction( ObjectType.Player, ObjectType.Advocate, () =>
        {
            // Lenka heads back to the hallway in parallel with the welcome dialog, and the plate
            // signal is registered before that dialog starts.
            StartCoroutine( WalkToStage( ObjectType.Lenka, StageName.Hallway, Utility.DefaultWalkSpeed ) );
            AddYarnSignalAction( LenkaMakesNoise );
            StartCoroutine( Dialogue( "AdvocateWelcome", AfterAdvocateDialog ) );
        } );
    }

    private IEnumerator AfterLenkaExtraDialog()
    {
        // Interaction resumes before the walk, so the player is free while Lenka returns to the
        // hallway.
        ResumeInteraction();
        yield return WalkToStage( ObjectType.Lenka, StageName.Hallway, Utility.DefaultWalkSpeed );
    }

    private IEnumerator LenkaMakesNoise()
    {
        yield return null;
        // Sound placed 3 units to the right, then player animation, camera shake and the plate
        // shown, followed by a 2-second hold.
        _manager.SoundManager.PlaySound( SoundRef.Advocate.A_O_Plate_brake, Vector3.right * 3 );
        Player.PlayAnimation( AnimatorTrigger.Idle2Trigger );
        _manager.Camera.CameraShake( 0.2f, 0.6f, 0.05f );
        BrokenPlate.SetActive( true );
        yield return new WaitForSeconds( 2 );
    }

    private void AfterAdvocateDialog()
    {
        AddPlayerDialog( ObjectType.Advocate, "ExtraSendToLook" );
        // Lenka's old actions are cleared before the new interaction is added on her.
        ResetActions( ObjectType.Lenka );
        AddAction( ObjectType.Player, ObjectType.Lenka, LenkaInteraction );
    }

    private void LenkaInteraction()
    {
        StartCoroutine( WalkToStage( ObjectType.Lenka, StageName.Hallway, Utility.DefaultWalkSpeed ) );
        ResetActions( ObjectType.Advocate );
        
        AddYarnSignalAction( AdvocateComes );
        StartCoroutine( Dialogue( "LenkaBrokenPlate", AfterHallWayDialog ) );
    }

    private IEnumerator AdvocateComes()
    {
        // The advocate is pushed 4 units right in local space first, so it visibly walks into the
        // hallway from that offset.
        _manager.GetObjectByType( ObjectType.Advocate ).transform.localPosition += Vector3.right * 4;
        yield return WalkToStage( ObjectType.Advocate, StageName.Hallway, Utility.DefaultWalkSpeed );
    }

    private void AfterHallWayDialog()
    {
        StartCoroutine( WalkToStage( ObjectType.Advocate, StageName.AdvocateOffice, Utility.DefaultWalkSpeed ) );
        StartCoroutine( WalkToStage( ObjectType.Lenka, StageName.Kitchen, Utility.DefaultWalkSpeed ) );
        
        // Both choices are offered at once; the first one confirmed decides which branch director
        // takes over.
        AddDecisionDialog( ObjectType.Advocate, "ChoiceConfirmAdvocate", AdvocateChoiceConfirmed );
        AddDecisionDialog( ObjectType.Lenka, "ChoiceConfirmLenka", LenkaChoiceConfirmed );
    }

    private void AdvocateChoiceConfirmed( bool confirmed)
    {
        if ( confirmed )
            _manager.SetDirector( AdvocateBranchDirector );
        else
            AddDecisionDialog( ObjectType.Advocate, "ChoiceConfirmAdvocate", AdvocateChoiceConfirmed ); 
    }

    private void LenkaChoiceConfirmed( bool confirmed)
    {
        if ( confirmed )
            _manager.SetDirector( LenksBranchDirector );
        else
            AddDecisionDialog( ObjectType.Lenka, "ChoiceConfirmLenka", LenkaChoiceConfirmed );
    }
}
