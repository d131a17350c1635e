/*
 * Runs the door-merging law puzzle. After an opening dialog in the kitchen, law stages open on
 * both sides and the three small doors and MidDoor1 become draggable. Dropping any two small doors
 * on each other merges them into MidDoor1; dropping the remaining small door onto MidDoor1 merges
 * them into FinalDoor, whose door action flies the stages out and loads the LawAdvocate scene. The
 * player can also open and close doors, and after enough tries help arrows fade in. The two
 * right-room doors are connected to each other in both directions.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using Yarn;

public class AdvocateLawDirector : Director
{
    [Header( "Draggables" )]
    public DraggableObject Door1;
    public DraggableObject Door2;
    public DraggableObject Door3;
    public DraggableObject MidDoor1;
    public DraggableObject FinalDoor;
    public GameObject BackWallSegment;
    
    [Header( "Right Room Doors" )]
    public DraggableObject DoorRight1;
    public DraggableObject DoorRight2;

    public GameObject HelpArrows;
    
    public override IEnumerator Run()
    {
        _stageManager.SetStages( new[] { StageName.Closet, StageName.Kitchen, StageName.Typewriter }, StageAnimType.None );
        _manager.SetCharacter( ObjectType.Advocate, StageName.Kitchen );
        _manager.SetCharacter( ObjectType.Player, StageName.Kitchen );
        _manager.SetCharacter( ObjectType.Warden, StageName.Kitchen );
        _stageManager.ActivateStage( StageName.Kitchen );
        yield return Dialogue( "AdvocateLawStart" );
        _stageManager.SetStages( new[] { StageName.Law1, StageName.Kitchen, StageName.Law2 }, StageAnimType.AnimBothSides );
        
        // The arrows stay hidden until OpenCloseRoutine decides the player needs a hint.
        HelpArrows.SetActive( false );

        StartFollow( ObjectType.Advocate );
        
        Door1.Draggable = true;
        Door2.Draggable = true;
        Door3.Draggable = true;
        MidDoor1.Draggable = true;
        
        // Advocate, Player, Warden Boxes
        AddAction( Door1, Door2, CombineBoxesSmall, false );
        AddAction( Door3, Door2, CombineBoxesSmall, false );
        AddAction( Door1, Door3, CombineBoxesSmall, false );
        
        // Add inner door open/close actions
        AddOpenCloseAction( ObjectType.Player, Door1 );
        AddOpenCloseAction( ObjectType.Player, Door2 );
        AddOpenCloseAction( ObjectType.Player, Door3 );
        
        // Right Room Persons
        ConnectDoor( DoorRight1, DoorRight2 );
        ConnectDoor( DoorRight2, DoorRight1 );
    }

    private void AddOpenCloseAction( ObjectType whoType, DraggableObject target )
    {
        AddAction( _manager.GetObjectByType( whoType ), target, OpenCloseRoutine, true );
    }

    /// <summary>
    /// Counts open/close uses across all doors together and is never reset.
    /// </summary>
    private int _helperCount;
    private IEnumerator OpenCloseRoutine( DraggableObject b1, DraggableObject b2 )
    {
        _manager.SoundManager.PlaySound( SoundRef.Advocate.A_O_Door_mini_open );
        var targetDoor = b2.GetComponentInChildren<Door>();
        targetDoor.Open(1);
        // The door is disabled for the 2-second open plus 0.5-second close, so it can't be
        // triggered again mid-animation.
        b2.SetEnabled( false );
        yield return new WaitForSeconds( 2 );
        targetDoor.Close();
        yield return new WaitForSeconds( 0.5f );
        b2.SetEnabled( true );
        // Post-increment compares the old value: uses 1 to 5 see 0 to 4 and do nothing, while the
        // 6th use (old value 5) and every later use replays the arrows.
        if ( _helperCount++ > 4 )
        {
            HelpArrows.SetActive( true );
            var help = HelpArrows.GetComponentsInChildren<SpriteRenderer>();
            foreach ( var r in help )
            {
                // Each arrow starts fully transparent and DOKill stops any earlier fade, so it
                // fades in over 1s, then fades out over 1s after a 1s delay.
                r.color = new Color( 1, 1, 1, 0 );
                r.DOKill();
                r.DOFade( 1, 1 ).OnComplete(delegate
                {
                    r.DOFade( 0, 1 ).SetDelay( 1 );
                } );
            }
        }
    }
    
    private IEnumerator CombineBoxesSmall( DraggableObject b1, DraggableObject b2 )
    {
        b1.DontReturnOnDeselect = true;
        b2.DontReturnOnDeselect = true;
        
        b1.ReturnToDefaultParent();
        b2.ReturnToDefaultParent();

        // The merge point is the door that was dropped onto: if b1 is the one being held, b2's
        // position is used instead.
        Vector3 targetPos = b1.transform.localPosition;

        if ( _manager.CurrentlySelected == b1 )
            targetPos = b2.transform.localPosition;
        
        _manager.SoundManager.PlaySound( SoundRef.Advocate.A_O_Door_combine_s1 );
        // Both doors turn to MidDoor1's rotation, so they line up with the door that replaces
        // them.
        var rot = MidDoor1.transform.localRotation.eulerAngles;
        b1.transform.DOLocalMove( targetPos, 0.22f );
        b2.transform.DOLocalMove( targetPos, 0.2f );
        b1.transform.DOLocalRotate( rot, 0.22f );
        b2.transform.DOLocalRotate( rot, 0.2f );

        yield return new WaitForSeconds( 0.2f );
        // b1 moves for 0.22s against b2's 0.2s and shrinks 0.08s later, so the pair collapses
        // slightly staggered.
        b1.transform.DOScale( Vector3.zero, 0.4f ).SetDelay( 0.08f );
        b2.transform.DOScale( Vector3.zero, 0.4f );
        
        MidDoor1.gameObject.SetActive( true );
        MidDoor1.transform.localPosition = targetPos;

        // MidDoor1's own scale is kept, set to zero and tweened back with an OutBack overshoot;
        // the routine waits for it before changing actions.
        var oldScale = MidDoor1.transform.localScale;
        MidDoor1.transform.localScale = Vector3.zero;
        
        yield return MidDoor1.transform.DOScale( oldScale, 0.4f ).SetEase( Ease.OutBack ).WaitForCompletion();

        // Clears the pairing and open/close actions on all three small doors, including the two
        // now being hidden.
        ResetActions( Door1 );
        ResetActions( Door2 );
        ResetActions( Door3 );

        b1.gameObject.SetActive( false );
        b2.gameObject.SetActive( false );

        // Picks the one small door not merged: for b1 = Door1 and b2 = Door3, Door1 is rejected,
        // Door2 passes and stays.
        var result = Door1;
        if ( result == b1 || result == b2 )
            result = Door2;
        if ( result == b1 || result == b2 )
            result = Door3;
        
        // Only that remaining door can merge with MidDoor1, and both regain their open/close
        // actions.
        AddAction( result, MidDoor1, CombineBoxesMid, false );
        AddOpenCloseAction( ObjectType.Player, result );
        AddOpenCloseAction( ObjectType.Player, MidDoor1 );
    }
    
    private IEnumerator CombineBoxesMid( DraggableObject b1, DraggableObject b2 )
    {
        b1.DontReturnOnDeselect = true;
        b2.DontReturnOnDeselect = true;
        
        b1.ReturnToDefaultParent();
        b2.ReturnToDefaultParent();

        // This merge goes to FinalDoor's position and rotation rather than to either dragged door.
        Vector3 targetPos = FinalDoor.transform.localPosition;
        Vector3 rot = FinalDoor.transform.localRotation.eulerAngles;

        b1.transform.DOLocalMove( targetPos, 0.22f );
        b2.transform.DOLocalMove( targetPos, 0.2f );
        b1.transform.DOLocalRotate( rot, 0.22f );
        b2.transform.DOLocalRotate( rot, 0.2f );
        
        yield return new WaitForSeconds( 0.18f );
        b1.transform.DOScale( Vector3.zero, 0.4f ).SetDelay( 0.08f );
        b2.transform.DOScale( Vector3.zero, 0.4f );
        
        _manager.SoundManager.PlaySound( SoundRef.Advocate.A_O_Door_combine_s2 );
        yield return new WaitForSeconds( 0.2f );
        
        FinalDoor.gameObject.SetActive( true );
        var finalScale = FinalDoor.transform.localScale;
        FinalDoor.transform.localScale = Vector3.zero;
        
        yield return FinalDoor.transform.DOScale( finalScale, 0.4f ).SetEase( Ease.OutBack ).WaitForCompletion();
        
        DisableObject( b1 );
        DisableObject( b2 );
        // The back wall segment is hidden once FinalDoor has fully appeared.
        BackWallSegment.SetActive( false );
        
        // FinalDoor's door action calls OnDoorTransitionComplete.
        AddDoorAction( FinalDoor, OnDoorTransitionComplete, false, false, 1.9f );
    }

    private IEnumerator OnDoorTransitionComplete()
    {
        // The scene load waits until the stages have flown out.
        yield return _manager.StageManager.FlyStagesOut();
        SceneManager.LoadScene( "LawAdvocate" );
    }
}
