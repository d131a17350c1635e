/*
 * Runs the advocate's decision scene. Unless SkipInit is set, it puts the advocate and player in
 * the closet and waits on an opening dialog; AfterIntroDialog then lays out closet, kitchen and
 * typewriter stages and registers the handlers. Selecting the advocate plays an explanation that
 * depends on the current stage and marks it seen. Dragging the advocate onto the typewriter or the
 * warden first plays that explanation if it is still unseen, then asks for confirmation.
 * Confirming clears player and advocate actions and hands control to the typewriter or law
 * director; declining registers the choice again.
 */
using System.Collections;
using UnityEngine;

public class AdvocateDecisionDirector : Director
{
    public bool SkipInit { get; set; }
    
    /// <summary>
    /// Set by AdvocateSelected or WardenActivated so the handlers at 77 and 84 don't replay an
    /// explanation the player already heard.
    /// </summary>
    private bool _typewriterIntroSeen;
    private bool _kitchenIntroSeen;
    
    [Header( "Next Directors" )]
    public Director AdvocateTypewriterDirector;
    public Director AdvocateLawDirector;

    [Header( "Draggables" )]
    public DraggableObject Typewriter;

    public override IEnumerator Run()
    {
        // Skips the closet set-up and opening dialog entirely; AfterIntroDialog sets its own
        // stages and characters.
        if ( SkipInit )
        {
            AfterIntroDialog();
            yield break;
        }
        _stageManager.SetStages( new[] { StageName.Closet, StageName.AdvocateOffice, StageName.Kitchen }, StageAnimType.None );
        _manager.SetCharacter( ObjectType.Advocate, StageName.Closet );
        _manager.SetCharacter( ObjectType.Player, StageName.Closet );
        _stageManager.ActivateStage( StageName.Closet );
        
        // AfterIntroDialog is handed over as the continuation of this dialog, so the kitchen and
        // typewriter set-up waits on it.
        AddPlayerDialog( ObjectType.Advocate, "AdvocateDecisionStart", AfterIntroDialog );
        ResumeInteraction();
    }

    private void AfterIntroDialog()
    {
        _stageManager.SetStages( new[] { StageName.Closet, StageName.Kitchen, StageName.Typewriter }, StageAnimType.AnimBothSides );
        _manager.SetCharacter( ObjectType.Warden, StageName.Kitchen );
        StartFollow( ObjectType.Advocate );

        // Switch spots
        var kitchenStage = _manager.GetStageByName( StageName.Kitchen );
        SnapPoint advocatePoint = kitchenStage.GetSnapPointByCharacter( ObjectType.Advocate );
        SnapPoint playerPoint = kitchenStage.GetSnapPointByCharacter( ObjectType.Player );
        // Swaps the two snap points so advocate and player trade places in the kitchen; p keeps
        // the advocate's old position because the next line overwrites it.
        var p = advocatePoint.transform.localPosition;
        advocatePoint.transform.localPosition = playerPoint.transform.localPosition;
        playerPoint.transform.localPosition = p;
        
        
        AddAction( ObjectType.Player, ObjectType.Advocate, AdvocateSelected, true );
        AddAction( ObjectType.Advocate, Typewriter, TypewriterActivated );
        AddPlayerDialog( Typewriter, "AdvocateDecisionTypewriterOnlyAdvocate" );
        AddAction( ObjectType.Advocate, ObjectType.Warden, WardenActivated );
        AddPlayerDialog( ObjectType.Warden, "AdvocateDecisionConnectionsOnlyAdvocate", autoplay: true );
    }
    
    private IEnumerator AdvocateSelected( DraggableObject obj1, DraggableObject obj2 )
    {
        string dialog = "";
        // Only the typewriter and kitchen stages set a seen flag; the closet explanation can
        // repeat freely.
        switch ( CurrentStage )
        {
            case StageName.Closet:
                dialog = "AdvocateDecisionStartRepeated";
                break;
            case StageName.Typewriter:
                dialog = "AdvocateDecisionTypewriter";
                _typewriterIntroSeen = true;
                break;
            case StageName.Kitchen:
                dialog = "AdvocateDecisionConnections";
                _kitchenIntroSeen = true;
                break;
        }
        yield return Dialogue(dialog);
    }

    private IEnumerator TypewriterActivated()
    {
        // Reads the flag but doesn't set it, so after declining here the explanation plays again
        // unless the advocate was selected at the typewriter stage.
        if ( !_typewriterIntroSeen )
            yield return Dialogue( "AdvocateDecisionTypewriter" );
        yield return DecisionDialog( "ChoiceConfirmTypewriter", SwitchToTypewriter );
    }
    
    private IEnumerator WardenActivated()
    {
        if ( !_kitchenIntroSeen )
        {
            yield return Dialogue( "AdvocateDecisionConnections" );
            _kitchenIntroSeen = true;
        }
        yield return DecisionDialog( "ChoiceConfirmConnections", SwitchToWarden );
    }
    
    private void SwitchToTypewriter( bool confirmed )
    {
        if ( confirmed )
        {
            // Player and advocate actions are cleared before the director changes, so handlers
            // added here don't stay attached under the typewriter director.
            ResetActions( ObjectType.Player );
            ResetActions( ObjectType.Advocate );
            _manager.SetDirector( AdvocateTypewriterDirector );
        }
        else
        {
            AddDecisionDialog( Typewriter, "ChoiceConfirmTypewriter", SwitchToTypewriter );
        }
    }
    
    private void SwitchToWarden( bool confirmed )
    {
        if ( confirmed )
        {
            ResetActions( ObjectType.Player );
            ResetActions( ObjectType.Advocate );
            _manager.SetDirector( AdvocateLawDirector );
        }
        else
        {
            // Re-registers the drag action; because _kitchenIntroSeen is now true, the next
            // attempt goes straight to the confirmation.
            AddAction( ObjectType.Advocate, ObjectType.Warden, WardenActivated );
        }
    }
}
