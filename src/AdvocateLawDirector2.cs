/*
 * Stages the second law-room puzzle. The player falls into Law2, the advocate drops in from above,
 * and its intro dialog opens three stages and enables the scene's interactions. Those interactions
 * are combining the small pictures, walking through linked doors, and a paintings dialog on each
 * small picture. Every door walk bumps a shared counter, which triggers a help dialog on the
 * fourth walk and fading help arrows on the fifth, unless BigPic1 is already showing. EndScene
 * then loads the LawAdvocate2 scene.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AdvocateLawDirector2 : LawDirectorPart1
{
    [Header("Doors")]
    public DraggableObject Door1;
    public DraggableObject Door2;
    public DraggableObject Door3;
    public DraggableObject Door4;
    public DraggableObject Door5;
    public DraggableObject Door6;
    /// <summary>
    /// Counts every door walk and is never reset, so the values 4 and 5 are each reached only once.
    /// </summary>
    private int _helperCount;

    /*  IEnumerator Sequence
     * ================================================================================== */

    public override IEnumerator Run()
    {
        _stageManager.SetStages(new[] { StageName.Law2 });
        _stageManager.ActivateStage(StageName.Law2);
        _manager.SoundManager.StartMusic();
        yield return _manager.PrologueManager.FallIn(StageName.Law2);

        yield return new WaitForSeconds(1f);

        yield return FallFromAbove(ObjectType.Advocate, StageName.Law2);
        ResumeInteraction();
        HelpArrows.gameObject.SetActive(false);

        AddPlayerDialog
        (
            ObjectType.Advocate,
            "AdvocateLawMid2",
            AfterIntroDialog
        );
    }

    private void AfterIntroDialog()
    {
        // From here all three law stages are available, not just Law2.
        _stageManager.SetStages(new[] { StageName.Law3, StageName.Law2, StageName.Law1 }, StageAnimType.AnimBothSides);

        // small pics combining
        AddAction(SmallPic1, SmallPic2, CombinePicsSmall);
        AddAction(SmallPic3, SmallPic2, CombinePicsSmall);
        AddAction(SmallPic1, SmallPic3, CombinePicsSmall);

        // doors
        ConnectDoor(Door1, Door3, OnDoorWalk);
        // Door1 and Door3 lead to each other, while Door2, Door4 and Door5 form a one-way loop.
        ConnectDoor(Door3, Door1, OnDoorWalk);
        ConnectDoor(Door2, Door4, OnDoorWalk);
        ConnectDoor(Door4, Door5, OnDoorWalk);
        ConnectDoor(Door5, Door2, OnDoorWalk);
        // Door6 is optional; when present it joins the loop by leading to Door2.
        if (Door6 != null) ConnectDoor(Door6, Door2, OnDoorWalk);

        StartFollow(ObjectType.Advocate);

        // player dialogs
        string id = "AdvocateLawPaintings";
        AddPlayerDialog(SmallPic1, id, AfterPaintingsDialog);
        AddPlayerDialog(SmallPic2, id, AfterPaintingsDialog);
        AddPlayerDialog(SmallPic3, id, AfterPaintingsDialog);
    }

    private void OnDoorWalk()
    {
        _helperCount++;
        // The counter is raised before this check, so walks made after BigPic1 appears still count
        // but give no hints.
        if (BigPic1.gameObject.activeSelf) return;
        
        if (_helperCount == 5)
        {
            HelpArrows.gameObject.SetActive(true);
            foreach (var spriteRenderer in HelpArrows.GetComponentsInChildren<SpriteRenderer>())
            {
                // Starting from alpha 0 and killing any running tween makes every arrow fade in
                // cleanly over one second.
                spriteRenderer.color = new Color(1, 1, 1, 0);
                spriteRenderer.DOKill();
                spriteRenderer.DOFade(1, 1);
            }
        }
        
        // The fourth walk queues the help dialog, and the fifth walk shows the arrows.
        if (_helperCount == 4)
        {
            AddPlayerDialog
            (
                ObjectType.Advocate,
                "AdvocateLawHelpPaintings",
                AfterHelpDialog
            );
        }
    }

    private IEnumerator AfterHelpDialog()
    {
        StopFollow(ObjectType.Advocate);
        // One frame passes between stopping the follow and resuming interaction.
        yield return null;
        ResumeInteraction();
        // The advocate leaves the player and walks alone to Law1.
        yield return WalkToStage(ObjectType.Advocate, StageName.Law1);
    }

    protected override void  EndScene()
    {
        SceneManager.LoadScene("LawAdvocate2");
    }

    protected override ObjectType GetCompanion() => ObjectType.Advocate;
}
