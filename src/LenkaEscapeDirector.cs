/*
 * Runs the Law2 escape with Lenka as companion and adds five doors to the picture-combining
 * puzzle. ConnectDoor links Door1 and Door3 in both directions and Door2, Door4 and Door5 in a
 * cycle. Every door walk raises _helperCount. At four, Lenka gives a hint and then walks to Law3;
 * at five, the help arrows fade in. Neither happens if BigPic1 is already active. The scene ends
 * by loading LawLenka2.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LenkaEscapeDirector : LawDirectorPart1
{
    [Header("Doors")]
    public DraggableObject Door1;
    public DraggableObject Door2;
    public DraggableObject Door3;
    public DraggableObject Door4;
    public DraggableObject Door5;
    
    private int _helperCount;

    public override IEnumerator Run()
    {
        _stageManager.SetStages(new[] {StageName.Law2},
            StageAnimType.None);
        _stageManager.ActivateStage(StageName.Law2);
        _manager.SoundManager.StartMusic();
        yield return _manager.PrologueManager.FallIn(StageName.Law2);
        yield return new WaitForSeconds(1f);
        yield return FallFromAbove(ObjectType.Lenka, StageName.Law2);
        // The arrows stay hidden until the fifth door walk shows them.
        HelpArrows.gameObject.SetActive(false);
        ResumeInteraction();
        AddPlayerDialog(ObjectType.Lenka, "LenkaEscape2", AfterIntroDialog);
    }

    private void AfterIntroDialog()
    {
        _stageManager.SetStages(
            new[] { StageName.Law3, StageName.Law2, StageName.Law1 },
            StageAnimType.AnimBothSides);
        
        // Three calls cover every pair of the three small pictures.
        AddAction(SmallPic1,SmallPic2, CombinePicsSmall, false);
        AddAction(SmallPic3,SmallPic2, CombinePicsSmall, false);
        AddAction(SmallPic1,SmallPic3, CombinePicsSmall, false);
        
        ConnectDoor(Door1, Door3, OnDoorWalk);
        ConnectDoor(Door3, Door1, OnDoorWalk);
        ConnectDoor(Door2, Door4, OnDoorWalk);
        ConnectDoor(Door4, Door5, OnDoorWalk);
        ConnectDoor(Door5, Door2, OnDoorWalk);
        
        StartFollow(ObjectType.Lenka);

        var dialogName = "LenkaEscape2Paintings";
        AddPlayerDialog(SmallPic1, dialogName, AfterPaintingsDialog);
        AddPlayerDialog(SmallPic2, dialogName, AfterPaintingsDialog);
        AddPlayerDialog(SmallPic3, dialogName, AfterPaintingsDialog);
    }

    private void OnDoorWalk()
    {
        _helperCount++;
        // The count rises before this check, so walks made after BigPic1 appears still use up the
        // values four and five.
        if (BigPic1.gameObject.activeSelf)
        {
            return;
        }

        // Exact matches make each hint fire at most once: the dialog on the fourth walk, the
        // arrows on the fifth.
        if (_helperCount == 5)
        {
            HelpArrows.gameObject.SetActive(true);
            var renderers = HelpArrows.GetComponentsInChildren<SpriteRenderer>();
            foreach (var r in renderers)
            {
                // Alpha is reset to zero and earlier tweens are killed so each arrow fades from
                // transparent to opaque over 1s.
                r.color = new Color(1f, 1f, 1f, 0f);
                r.DOKill();
                r.DOFade(1f, 1f);
            }
        }
        if (_helperCount == 4)
        {
            AddPlayerDialog(ObjectType.Lenka, "LenkaEscapeHelpPaintings", AfterHelpDialog, false);
        }
    }

    private IEnumerator AfterHelpDialog()
    {
        // Lenka stops following so she can walk to Law3 on her own.
        StopFollow(ObjectType.Lenka);
        yield return null;
        ResumeInteraction();
        yield return WalkToStage(ObjectType.Lenka, StageName.Law3, Utility.DefaultWalkSpeed);
    }


    protected override void EndScene()
    {
        SceneManager.LoadScene("LawLenka2");
    }

    protected override ObjectType GetCompanion()
    {
        return ObjectType.Lenka;
    }
    
}
