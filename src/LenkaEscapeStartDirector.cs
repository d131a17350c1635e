/*
 * Runs the kitchen scene where the player merges three small boxes into one big box and then jumps
 * into it. Run plays the opening dialogue and registers pair actions with AddAction. Combining any
 * two small boxes runs CombineBoxesSmall, which replaces them with MidBox1 and links it to the
 * third box. That merge runs CombineBoxesMid, which shows FinalBox and registers PlayerFinalAnim.
 * PlayerFinalAnim drops the player through the floor and loads LawLenka. Open/close uses of every
 * box share _helperCount, and _finalBoxSnapPointPos is written by CombineBoxesMid and read by
 * PlayerFinalAnim.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using Yarn.Unity;

public class LenkaEscapeStartDirector : Director
{
    [Header("Draggables")]
    public DraggableObject Box1;
    public DraggableObject Box2;
    public DraggableObject Box3;
    public DraggableObject MidBox1;
    public DraggableObject FinalBox;
    public Transform FinalBoxSnapPoint;
    public GameObject HelpArrows;


    /// <summary>
    /// World-space position of the final box's snap point, recorded once FinalBox has grown in and
    /// used as the player's jump target.
    /// </summary>
    private Vector3 _finalBoxSnapPointPos;

    /// <summary>
    /// Counts finished open/close uses across all boxes; the sixth use and every later one flash
    /// the help arrows.
    /// </summary>
    private int _helperCount;

    public override IEnumerator Run()
    {
        _stageManager.SetStages(new[] { StageName.Hallway, StageName.Kitchen, StageName.AdvocateOffice});
        
        _manager.SetCharacter(ObjectType.Lenka, StageName.Kitchen);
        _manager.SetCharacter(ObjectType.Player, StageName.Kitchen);

        _stageManager.ActivateStage(StageName.Kitchen);
        yield return Dialogue("LenkaEscapeStart");

        // After the dialogue the stage set changes to include Lenka's closet, animated with
        // StageAnimType.AnimOnlyRight.
        _stageManager.SetStages(new[] { StageName.Hallway, StageName.Kitchen, StageName.ClosetLenka},
            StageAnimType.AnimOnlyRight);
        

        HideCharacter(ObjectType.Advocate);
        
        HelpArrows.SetActive(false);
        
        // These three pairings cover every combination of the small boxes, so whichever two the
        // player brings together first can merge.
        AddAction(Box1, Box2, CombineBoxesSmall, repeatable:false);
        AddAction(Box3, Box2, CombineBoxesSmall, repeatable:false);
        AddAction(Box1, Box3, CombineBoxesSmall, repeatable:false);
        
        AddOpenCloseAction(ObjectType.Player, Box1);
        AddOpenCloseAction(ObjectType.Player, Box2);
        AddOpenCloseAction(ObjectType.Player, Box3);

        // Lenka leaves for the closet after 2 s; from here on the scene advances only through the
        // registered actions.
        yield return new WaitForSeconds(2f);
 
        
        yield return WalkToStage(ObjectType.Lenka, StageName.ClosetLenka);
    }

    /// <summary>
    /// Registers a repeatable action between the given character's object and the target box that
    /// runs OpenCloseRoutine.
    /// </summary>
    private void AddOpenCloseAction(ObjectType whoType, DraggableObject target) 
        => AddAction(_manager.GetObjectByType(whoType), target, OpenCloseRoutine, true);

    private IEnumerator OpenCloseRoutine(DraggableObject b1, DraggableObject b2)
    {
        _manager.SoundManager.PlaySound(SoundRef.Advocate.A_O_Box_open);
        OpenDraggable(b2);

        // The box stays disabled for the 2 s it is open and for 0.5 s after closing, so it cannot
        // be triggered again mid-animation.
        b2.SetEnabled(false);
        yield return new WaitForSeconds(2f);

        CloseDraggable(b2);
        yield return new WaitForSeconds(0.5f);
        b2.SetEnabled(true);

        // The post-increment compares the old count: uses 1 to 5 see 0 to 4 and skip, the sixth
        // sees 5 and shows the arrows, and so does every later use.
        if (_helperCount++ > 4)
        {
            HelpArrows.SetActive(true);

            foreach (var s in HelpArrows.GetComponentsInChildren<SpriteRenderer>())
            {
                // Each arrow sprite is reset to transparent and its running tweens are killed, so
                // a new trigger restarts the fade in, hold and fade out instead of stacking them.
                s.color = new Color(1f, 1f, 1f, 0f);
                s.DOKill();
                s.DOFade(1f, 1f).OnComplete(()=>
                {
                    s.DOFade(0f, 1f).SetDelay(1f);
                });
            }
        }
    }

    private IEnumerator CombineBoxesSmall(DraggableObject b1, DraggableObject b2)
    {
        // Both boxes are told not to return on deselect and are reparented, so they stay where the
        // tweens below move them.
        b1.DontReturnOnDeselect = true;
        b2.DontReturnOnDeselect = true;
        
        b1.ReturnToDefaultParent();
        b2.ReturnToDefaultParent();
        
        // The boxes meet at the one not being held: if b1 is selected they gather at b2, otherwise
        // at b1.
        Vector3 targetPos = b1.transform.localPosition;
        if (_manager.CurrentlySelected == b1) targetPos = b2.transform.localPosition;
        
        _manager.SoundManager.PlaySound(SoundRef.Advocate.A_O_Box_combine_s1);

        // Both boxes turn to MidBox1's rotation so the swap to it lines up.
        Vector3 rot = MidBox1.transform.localRotation.eulerAngles;

        b1.transform.DOLocalMove(targetPos, 0.22f);
        b2.transform.DOLocalMove(targetPos, 0.20f);
        
        b1.transform.DOLocalRotate(rot, 0.22f);
        b2.transform.DOLocalRotate(rot, 0.20f);
       
        // Waits for the faster 0.20 s tween; b1 starts shrinking 0.08 s later to match its slower
        // 0.22 s move.
        yield return new WaitForSeconds(0.20f);
        
        b1.transform.DOScale(Vector3.zero, 0.4f).SetDelay(0.08f);
        b2.transform.DOScale(Vector3.zero, 0.4f);
        
        MidBox1.gameObject.SetActive(true);
        MidBox1.transform.localPosition = targetPos;
        Vector3 oldScale = MidBox1.transform.localScale;
        // MidBox1 appears at the meeting point and grows from zero back to its authored scale with
        // an OutBack overshoot.
        MidBox1.transform.localScale = Vector3.zero;
        
        yield return MidBox1.transform.DOScale(oldScale, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();

        // Actions on all three small boxes are cleared, including the open/close ones, before the
        // leftover box gets new ones.
        ResetActions(Box1);
        ResetActions(Box2);
        ResetActions(Box3);

        DisableObject(b1);
        DisableObject(b2);
        // Finds the unused box: combining Box1 and Box3 rejects Box1, moves to Box2, and keeps it.
        DraggableObject b3 = Box1;
        if (b3 == b1 || b3 == b2) b3 = Box2;
        if (b3 == b1 || b3 == b2) b3 = Box3;
        AddAction(b3, MidBox1, CombineBoxesMid, repeatable:false);

        AddOpenCloseAction(ObjectType.Player, b3);
        AddOpenCloseAction(ObjectType.Player, MidBox1);
    }

    /// <summary>
    /// Same merge as CombineBoxesSmall, but produces FinalBox, which shows up 0.38 s in while the
    /// two boxes are still shrinking.
    /// </summary>
    private IEnumerator CombineBoxesMid(DraggableObject b1, DraggableObject b2)
    {
        b1.DontReturnOnDeselect = true;
        b2.DontReturnOnDeselect = true;
        
        b1.ReturnToDefaultParent();
        b2.ReturnToDefaultParent();
        
        Vector3 targetPos = b1.transform.localPosition;
        if (_manager.CurrentlySelected == b1) targetPos = b2.transform.localPosition;
        
        _manager.SoundManager.PlaySound(SoundRef.Advocate.A_O_Box_combine_s2);

        Vector3 rot = FinalBox.transform.localRotation.eulerAngles;

        b1.transform.DOLocalMove(targetPos, 0.22f);
        b2.transform.DOLocalMove(targetPos, 0.20f);

        b1.transform.DOLocalRotate(rot, 0.22f);
        b2.transform.DOLocalRotate(rot, 0.20f);
        
        yield return new WaitForSeconds(0.18f);
        
        b1.transform.DOScale(Vector3.zero, 0.4f).SetDelay(0.08f);
        b2.transform.DOScale(Vector3.zero, 0.4f);
        
        yield return new WaitForSeconds(0.2f);
        
       
        
        
        FinalBox.transform.localPosition = targetPos;
        FinalBox.gameObject.SetActive(true);
        
        Vector3 finalScale = FinalBox.transform.localScale;
        FinalBox.transform.localScale = Vector3.zero;

        yield return FinalBox.transform.DOScale(finalScale, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();
        // The collider is recomputed only after the grow tween ends, so it matches the full scale.
        FinalBox.RecalculateCollider();
        
        DisableObject(b1);
        DisableObject(b2);
        // Registers the player's single, non-repeatable jump into the final box.
        AddAction(ObjectType.Player, FinalBox, PlayerFinalAnim, repeatable:false);
        _finalBoxSnapPointPos = FinalBoxSnapPoint.position;
    }

    private IEnumerator PlayerFinalAnim(DraggableObject d1, DraggableObject d2)
    {
        // Interaction is stopped for good, since this routine ends in a scene load.
        StopInteraction();
        _manager.SoundManager.PlaySound(SoundRef.Advocate.A_O_Box_open_big);
        Player.DontReturnOnDeselect = true;
        Player.SetEnabled(false);
        
        
        Player.transform.DOKill();
        Player.ReturnToDefaultParent();
        Player.transform.DORotateQuaternion(Quaternion.Euler(0f, 180f, 0f), 0.20f);
        Player.PlayAnimation(AnimatorTrigger.LandTrigger);

        // Converts the world snap position into the player's local space: move there, read
        // localPosition, move back, so the local tween below lands exactly on the snap point.
        Vector3 curPos = Player.transform.position;
        Player.transform.position = _finalBoxSnapPointPos;
        Vector3 jumpInPos = Player.transform.localPosition;
        
        Player.transform.position = curPos;

        yield return Player.transform.DOLocalMove(jumpInPos, 0.2f).SetEase(Ease.InSine).WaitForCompletion();

        OpenDraggable(FinalBox);
        
        yield return new WaitForSeconds(0.4f);

        var stage = _stageManager.GetObjectStage(FinalBox);
        // Walks the player to the final box on its stage before the fall.
        yield return Player.WalkTo(stage, FinalBox.transform.localPosition);
        yield return FallThroughFloor();

        yield return new WaitForSeconds(2f);

        SceneManager.LoadScene("LawLenka");
    }
}
