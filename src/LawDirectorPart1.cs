/*
 * Runs the picture-merging puzzle. AfterPaintingsDialog clears the three small pictures and
 * registers all three pairs with CombinePicsSmall. Merging any pair shows MidPic1 and leaves the
 * remaining small picture able to combine with it through CombinePicsMid. That merge shows BigPic1
 * and lets the player be dropped onto it. PlayerFinalAnim then walks the player into the picture,
 * makes them fall through the floor, and calls EndScene. EndScene and GetCompanion are virtual, so
 * a derived director can change how the scene ends and which companion turns away.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class LawDirectorPart1 : Director
{
    [Header("Pictures")]
    public DraggableObject SmallPic1;

    public DraggableObject SmallPic2;

    public DraggableObject SmallPic3;

    public DraggableObject MidPic1;

    public DraggableObject BigPic1;

    public Transform BigPictureSnapPoint1;

    public Transform BigPictureSnapPoint2;

    public GameObject ParticlesFall;

    [Header("HelpArrows")]
    public GameObject HelpArrows;

    [Header("Sounds")]
    public Sound ImageSound;

    protected IEnumerator CombinePicsSmall(DraggableObject b1, DraggableObject b2)
    {
        //currently when selecting boxes
        //the selected object always goes to the position of
        //the object it is selected with
        //this caused a problem below as it wasn't always the object
        //that we wanted it to be

        StopInteraction();

        b1.DontReturnOnDeselect = true;
        b2.DontReturnOnDeselect = true;

        b1.ReturnToDefaultParent();
        b2.ReturnToDefaultParent();

        //move the pictures together
        Vector3 targetPos = b1.transform.localPosition;
        // The target is whichever picture was not the one being held. Example: with SmallPic1 held
        // and dropped onto SmallPic2, targetPos is SmallPic2's position and both tween there.
        if (_manager.CurrentlySelected == b1)
        {
            targetPos = b2.transform.localPosition;
        }

        b1.transform.DOLocalMove(targetPos, 0.22f);
        b2.transform.DOLocalMove(targetPos, 0.2f);

        _manager.SoundManager.PlaySound(SoundRef.Law.L_O_Picture_combine_s1);

        yield return new WaitForSeconds(0.2f);

        //shrink old pictures
        b1.transform.DOScale(Vector3.zero, 0.4f).SetDelay(0.08f);
        b2.transform.DOScale(Vector3.zero, 0.4f);

        //activate the new box
        MidPic1.gameObject.SetActive(true);
        MidPic1.transform.localPosition = targetPos;
        // Saves the scale set in the scene, then grows the picture from zero back to that scale so
        // it pops in.
        Vector3 scale = MidPic1.transform.localScale;
        MidPic1.transform.localScale = Vector3.zero;
        yield return MidPic1.transform.DOScale(scale, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();

        // Clears every small-picture action, so the other pairings can no longer fire after one
        // merge.
        ResetActions(SmallPic1);
        ResetActions(SmallPic2);
        ResetActions(SmallPic3);

        b1.gameObject.SetActive(false);
        b2.gameObject.SetActive(false);

        HelpArrows.gameObject.SetActive(false);

        // Finds the small picture that was not merged. Example: merging SmallPic1 and SmallPic2
        // first moves the choice from SmallPic1 to SmallPic2, and the next check moves it to
        // SmallPic3. Merging SmallPic1 and SmallPic3 stops at SmallPic2.
        DraggableObject nonUsedPic = SmallPic1;
        if (nonUsedPic == b1 || nonUsedPic == b2) nonUsedPic = SmallPic2;
        if (nonUsedPic == b1 || nonUsedPic == b2) nonUsedPic = SmallPic3;
        AddAction(nonUsedPic, MidPic1, CombinePicsMid);

        ResumeInteraction();

    }

    protected IEnumerator CombinePicsMid(DraggableObject b1, DraggableObject b2)
    {
        StopInteraction();

        b1.DontReturnOnDeselect = true;
        b2.DontReturnOnDeselect = true;

        b1.ReturnToDefaultParent();
        b2.ReturnToDefaultParent();

        //move the pictures together
        Vector3 targetPos = b1.transform.localPosition;
        if (_manager.CurrentlySelected == b1)
        {
            targetPos = b2.transform.localPosition;
        }

        b1.transform.DOLocalMove(targetPos, 0.22f);
        b2.transform.DOLocalMove(targetPos, 0.2f);

        yield return new WaitForSeconds(0.18f);

        //shrink old pictures
        b1.transform.DOScale(Vector3.zero, 0.4f).SetDelay(0.08f);
        b2.transform.DOScale(Vector3.zero, 0.4f);

        _manager.SoundManager.PlaySound(SoundRef.Law.L_O_Picture_combine_s2);

        yield return new WaitForSeconds(0.2f);

        //activate the new box
        BigPic1.gameObject.SetActive(true);
        Vector3 scale = BigPic1.transform.localScale;
        BigPic1.transform.localScale = Vector3.zero;
        yield return BigPic1.transform.DOScale(scale, 1f).SetEase(Ease.InOutElastic).WaitForCompletion();

        b1.gameObject.SetActive(false);
        b2.gameObject.SetActive(false);

        Player.SaveTransform();
        AddAction(ObjectType.Player, BigPic1, PlayerFinalAnim);
        ResumeInteraction();
        // BigPic1 stays fixed, so the player is dropped onto it rather than dragging the picture
        // around.
        BigPic1.Draggable = false;

        yield return new WaitForSeconds(0.2f);
        _manager.SoundManager.PlayMusic(ImageSound);
    }

    protected IEnumerator PlayerFinalAnim(DraggableObject d1, DraggableObject d2)
    {
        StopInteraction();

        _manager.GetObjectByType(GetCompanion()).transform.DOLocalRotate(new Vector3(0, 180, 0), 0.4f).SetDelay(1f);
        _manager.Camera.ChangeCameraAngle(CameraAngle.ImageWalk, 3f);

        Player.DontReturnOnDeselect = true;
        Player.SetEnabled(false);

        Player.transform.DOKill();

        // Reparenting puts the player in the same local space as the picture, which the snap-point
        // conversions below rely on.
        Player.transform.parent = BigPic1.transform.parent;
        Player.transform.DORotateQuaternion(Quaternion.Euler(0, 180, 0), 0.2f);

        Player.PlayAnimation(AnimatorTrigger.LandTrigger);

        // Moves the player to the snap point in world space, reads the matching local position,
        // then puts the player back, converting the snap point into local coordinates for the
        // tween.
        var curPos = Player.transform.position;
        Player.transform.position = BigPictureSnapPoint2.position;
        var targetPos = Player.transform.localPosition;
        Player.transform.position = curPos;

        yield return Player.transform.DOLocalMove(targetPos, 0.2f).SetEase(Ease.InOutQuad).WaitForCompletion();
        yield return new WaitForSeconds(1f);
        _manager.SoundManager.PlaySound(SoundRef.Law.L_O_enter_ink);

        curPos = Player.transform.position;
        Player.transform.position = BigPictureSnapPoint1.position;
        targetPos = Player.transform.localPosition;
        Player.transform.position = curPos;

        // Walks the player from the second snap point to the first at the default walk speed
        // before turning it back to face forward.
        yield return Player.WalkTo(targetPos, speed: Utility.DefaultWalkSpeed);

        yield return Player.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.4f).SetEase(Ease.InOutQuad).WaitForCompletion();

        ParticlesFall.SetActive(true);

        yield return new WaitForSeconds(0.1f);

        yield return FallThroughFloor();

        yield return new WaitForSeconds(2f);

        // Empty in this class, so a plain LawDirectorPart1 does nothing after the fall.
        EndScene();
    }

    /// <summary>
    /// Each step waits a frame first: old actions are reset, interactions marked for deletion are
    /// removed, and then the three pairs are registered. The three AddAction calls cover every pair
    /// of the three small pictures.
    /// </summary>
    protected IEnumerator AfterPaintingsDialog()
    {
        yield return null;
        yield return null;
        ResetActions(SmallPic1);
        ResetActions(SmallPic2);
        ResetActions(SmallPic3);

        yield return null;
        SmallPic1.RemoveMarkedForDeleteInteractions();
        SmallPic2.RemoveMarkedForDeleteInteractions();
        SmallPic3.RemoveMarkedForDeleteInteractions();

        yield return null;
        AddAction(SmallPic1, SmallPic2, CombinePicsSmall);
        AddAction(SmallPic3, SmallPic2, CombinePicsSmall);
        AddAction(SmallPic1, SmallPic3, CombinePicsSmall);
    }

    protected virtual void EndScene() { }

    protected virtual ObjectType GetCompanion()
    {
        return ObjectType.Advocate;
    }
}
