/*
 * Stages the execution ending: a living-room scene with two guards, then a falling, kneeling and
 * blackout epilogue, ending in a title card before loading ClearScene. Run plays a prologue built
 * from the two static ending choices, then chains player interactions through callbacks: the guard
 * intro, a refused door, the wardrobe, the hat, and finally the door, whose actions lead into
 * EndGameScene. EndGameScene drives OnStep directly and through the epilogue's step callback, and
 * the epilogue's completion starts FinalRoutine. The guards are fetched from the manager by type
 * each time they are needed instead of being cached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ExecutionDirector : Director
{
    [Header("Draggables")]
    public DraggableObject Door;
    public DraggableObject Wardrobe;

    [Header("Hat")]
    public GameObject KafkaHat;
    public DraggableObject HatInWardrobe;
    
    public GameObject DoorShade;
    

    /// <summary>
    /// Both static ending choices must hold one of the values listed in Run's switches before Run
    /// starts, or building the prologue list throws ArgumentOutOfRangeException.
    /// </summary>
    public static CrazyTownEndingCharacter EndingCharacter;
    public static CrazyTownEndingDoor EndingDoor;
    public Transform CharactersWrapper;
    public Image BlackOverlay;
    public GameObject ExecutionGround;
    public bool SkipToEpilogue;
    public override IEnumerator Run()
    {
        _stageManager.SetStages(new[] { StageName.LivingRoom }, StageAnimType.None);
        _stageManager.ActivateStage(StageName.LivingRoom);
        _manager.SetCharacter(ObjectType.Guard1, StageName.LivingRoom, true);
        _manager.SetCharacter(ObjectType.Guard2, StageName.LivingRoom, true);
        
        // The prologue is three entries: one chosen by EndingCharacter, one chosen by EndingDoor,
        // then the fixed execution entry.
        yield return _manager.PrologueManager.Prologue(new[]
        {
            EndingCharacter switch
            {
                CrazyTownEndingCharacter.Lenka => "Trial/prologue_start_lenka",
                CrazyTownEndingCharacter.Advocate => "Trial/prologue_start_advocate",
                _ => throw new ArgumentOutOfRangeException()
            },
            
            EndingDoor switch
            {
                CrazyTownEndingDoor.GuiltyNotGuilty => "Trial/prologue_guilty",
                CrazyTownEndingDoor.Postponed => "Trial/prologue_postponed",
                CrazyTownEndingDoor.ApparentRelease => "Trial/prologue_appear_freed",
                CrazyTownEndingDoor.ActualRelease => "Trial/prologue_truly_freed",
                _ => throw new ArgumentOutOfRangeException()
            },
            
            
            
            "Trial/prologue_execution"
        }, StageName.LivingRoom);
        
        
        // Interaction is only enabled once the prologue has finished.
        _manager.SetCanInteract(true);
        
        // Either guard offers the same intro dialog and both lead to AfterIntro.
        AddPlayerDialog(ObjectType.Guard1, "ExecutionIntro", AfterIntro);
        AddPlayerDialog(ObjectType.Guard2, "ExecutionIntro", AfterIntro);
    }

    private void AfterIntro()
    {
        // Clearing both guards' actions stops the intro dialog from being offered again, whichever
        // guard was used.
        ResetActions(ObjectType.Guard1);
        ResetActions(ObjectType.Guard2);
        
        AddPlayerDialog(Door, "ExecutionDoorDenied", AfterDoorTried);

    }

    private void AfterDoorTried()
    {
        // The refused door widens the scene to three stages, which brings the wardrobe's room
        // within reach.
        _stageManager.SetStages(new[] { StageName.RoomJosefK, StageName.LivingRoom, StageName.RoomMissB }, StageAnimType.AnimBothSides);
        AddOpenAction(ObjectType.Player, Wardrobe, OnWardrobeOpen);
    }

    private void OnWardrobeOpen()
    {
        HatInWardrobe.gameObject.SetActive(true);
        // The hat's action is registered one frame after the hat is activated, not in the same
        // frame.
        StartCoroutine(Utility.WaitAFrame(() => AddAction(ObjectType.Player, HatInWardrobe, AfterDressed)));
    }

    private IEnumerator AfterDressed(DraggableObject player, DraggableObject hat)
    {
        yield return null;
        // Interaction stays stopped for the 1.5 second wait at the end, while the change animation
        // and hat sound play.
        StopInteraction();
        
        // Player
        HatInWardrobe.gameObject.SetActive(false);
        KafkaHat.gameObject.SetActive(true);
        Player.PlayAnimation(AnimatorTrigger.ChangeTrigger);
        _manager.SoundManager.PlaySound(SoundRef.Execution.E_O_Hat_put);
        
        // Actions
        ResetActions(Door);
        AddAction(ObjectType.Player, Door, DoorActionHideShade);
        AddAction(ObjectType.Player, Door, GuardsFall);
        AddDoorAction(Door, EndGameScene, false, endWaitTime: 1.9f);

        yield return new WaitForSeconds(1.5f);
        ResumeInteraction();
    }

    private IEnumerator DoorActionHideShade()
    {
        yield return new WaitForSeconds(0.2f);
        DoorShade.SetActive(false);
    }

    private IEnumerator GuardsFall()
    {
        var g1 = _manager.GetObjectByType(ObjectType.Guard1);
        var g2 = _manager.GetObjectByType(ObjectType.Guard2);
        // Guard1 turns 180 degrees in 0.5 s and Guard2 starts 0.3 s later and takes 0.4 s, so
        // Guard2 finishes turning 0.2 s after Guard1.
        g1.transform.DORotateQuaternion(Quaternion.Euler(0, 180, 0), 0.5f);
        g2.transform.DORotateQuaternion(Quaternion.Euler(0, 180, 0), 0.4f).SetDelay(0.3f);
        
        yield return new WaitForSeconds(2.2f);
        
        var door = Door.GetComponentInChildren<Door>();

        var targetPos = door.SnapPoint.position;

        // The snap point's world position is turned into Guard1's local coordinates by placing
        // Guard1 there for a moment, reading localPosition, and then putting it back before it
        // walks.
        var g1p = g1.transform.position;
        g1.transform.position = targetPos;
        targetPos = g1.transform.localPosition;
        g1.transform.position = g1p;
        StartCoroutine(g1.WalkTo(targetPos, Utility.DefaultWalkSpeed));
        
        yield return new WaitForSeconds(0.6f);
        
        // Guard2 follows 0.6 s later, walking to the same local target that was worked out through
        // Guard1's transform.
        StartCoroutine(g2.WalkTo(targetPos, Utility.DefaultWalkSpeed));
    }

    private IEnumerator EndGameScene()
    {
        StopInteraction();
        // Interaction is stopped first so the player cannot act while the stages fly out.
        yield return _manager.StageManager.FlyStagesOut();

        yield return new WaitForSeconds(1.5f);
        

        _manager.SoundManager.ResetVolMusic();
        _manager.SoundManager.ChangeMusic(FinalMusic);
        
        OnStep(0);
        _manager.SoundManager.PlaySound(SoundRef.General.G_O_Falldown_K, null, 0.8f);
        
        // Fog colour is tweened to a darker value over 1 second through a getter and setter on
        // RenderSettings.
        DOTween.To( () => RenderSettings.fogColor, a => RenderSettings.fogColor = a, new Color(0.1037f, 0.1295f, 0.2169f, 0.325f),1f);

        
        yield return new WaitForSeconds(3f);
        OnStep(1);
        
        yield return new WaitForSeconds(2f);

        // The epilogue's step callback forwards each index to OnStep, and its completion callback
        // starts FinalRoutine.
        yield return _manager.PrologueManager.Epilogue("Trial/epilogue_execution",
            i => OnStep(i),
            () => StartCoroutine(FinalRoutine()));
    }
    

    /// <summary>
    /// Performs one epilogue step per index. The player and both guards are moved under
    /// CharactersWrapper in step 0, so the later localPosition values are relative to that wrapper.
    /// </summary>
    private void OnStep(int i)
    {
        var player = Player;
        var g1 = _manager.GetObjectByType(ObjectType.Guard1);
        var g2 = _manager.GetObjectByType(ObjectType.Guard2);
        var offset = 1.82f;

        GameObject particles = _manager.PrologueManager.Particles;
        
        switch (i)
        {
            case 0:
                particles.SetActive(true);
                player.ReturnToDefaultRotation();
                player.transform.parent = CharactersWrapper;
                
                g1.ReturnToDefaultRotation();
                g1.transform.parent = CharactersWrapper;
                
                g2.ReturnToDefaultRotation();
                g2.transform.parent = CharactersWrapper;
                
                player.gameObject.SetActive(true);

                // The player starts 5 units below the wrapper and eases up to y = -(1.82 - 1.5) =
                // -0.32 over 3 seconds.
                player.transform.localPosition = Vector3.down * 5;
                player.transform.DOLocalMove(Vector3.down * (offset - 1.5f), 3).SetEase(Ease.OutSine);
                
                player.PlayAnimation(AnimatorTrigger.FallTrigger);
                break;
            case 1:
                particles.SetActive(false);
                ExecutionGround.SetActive(true);
                
                // From() makes the ground rise 3 units into its current place over 0.3 s.
                // Meanwhile the player drops to y = -1.82 in 0.2 s and plays the hard landing when
                // the move completes.
                ExecutionGround.transform.DOLocalMoveY(ExecutionGround.transform.localPosition.y - 3, 0.3f).SetEase(Ease.OutQuad).From();
                player.transform.DOLocalMove(Vector3.down * offset, 0.2f).SetEase(Ease.InQuad).OnComplete(
                    () => player.PlayAnimation(AnimatorTrigger.LandHardTrigger));

                // The guards start 5 units up, 0.7 to either side and 0.46 forward. Each then
                // falls 5 + 1.82 = 6.82 units to y = -1.82, the same height the player lands at.
                g1.transform.localPosition = Vector3.up * 5 + Vector3.left * 0.7f + Vector3.forward * 0.46f;
                g2.transform.localPosition = Vector3.up * 5 + Vector3.right * 0.7f + Vector3.forward * 0.46f;
                
                g1.PlayAnimation(AnimatorTrigger.FloatTrigger);
                g2.PlayAnimation(AnimatorTrigger.FloatTrigger);
                
                _manager.SoundManager.PlaySound(SoundRef.General.G_O_Falldown_man, null, 1.1f);
                _manager.SoundManager.PlaySound(SoundRef.General.G_O_Falldown_man, null, 1.4f);
                
                // Guard1 lands at 1.3 + 0.8 = 2.1 s and Guard2 at 1.5 + 0.8 = 2.3 s. Guard2's
                // landing also starts the one-second delay before both guards play their idle
                // animations.
                g1.transform.DOLocalMove(g1.transform.localPosition + (Vector3.down * (5 + offset)), 0.8f).SetEase(Ease.InCubic).SetDelay(1.3f).OnComplete(() => g1.PlayAnimation(AnimatorTrigger.LandTrigger));
                g2.transform.DOLocalMove(g2.transform.localPosition + (Vector3.down * (5 + offset)), 0.8f).SetEase(Ease.InCubic).SetDelay(1.5f).OnComplete(() => {
                    LookAfterDelay();
                    
                    g2.PlayAnimation(AnimatorTrigger.LandTrigger);
                });
                break;
            
            
            case 2:
                break;
            case 3:
                break;
            case 4:
                player.PlayAnimation(AnimatorTrigger.KneelTrigger);
                _manager.SoundManager.PlaySound(SoundRef.Execution.E_O_Kneel_down);
                // The guards turn in opposite directions, to -35 and 55 degrees yaw, with
                // staggered 0.9 s and 1.2 s delays after the kneel starts.
                g1.transform.DOLocalRotate(new Vector3(0, -35, 0), 0.4f).SetEase(Ease.InOutQuad).SetDelay(0.9f);
                g2.transform.DOLocalRotate(new Vector3(0, 55, 0), 0.4f).SetEase(Ease.InOutQuad).SetDelay(1.2f);
                break;
            case 5:
                BlackOverlay.gameObject.SetActive(true);
                
                _manager.SoundManager.PlaySound(SoundRef.Execution.E_O_Knife_out, null, 2f);
                
                // The overlay darkens to near-black over 3 s, and the particles come back on only
                // after that fade completes.
                BlackOverlay.DOColor(new Color32(14, 14, 14,255), 3f).SetEase(Ease.InQuad).OnComplete(() =>
                {
                    particles.SetActive(true);
                });

                // Every Light found in the scene fades to zero intensity, starting 0.5 s into the
                // overlay fade and ending at 3 s.
                var lights = FindObjectsOfType<Light>();
                foreach (var light in lights)
                {
                    light.DOIntensity(0, 2.5f).SetDelay(0.5f).SetEase(Ease.InQuad);
                }
                break;
        }
    }

    private void LookAfterDelay()
    {
        StartCoroutine(LookAfterDelayRoutine());
    }

    private IEnumerator LookAfterDelayRoutine()
    {
        yield return new WaitForSeconds(1f);
        var g1 = _manager.GetObjectByType(ObjectType.Guard1);
        var g2 = _manager.GetObjectByType(ObjectType.Guard2);
        g1.PlayAnimation(AnimatorTrigger.Idle3RTrigger);
        g2.PlayAnimation(AnimatorTrigger.Idle3LTrigger);
    }

    public AudioClip FinalMusic;
    public Sound FinalMusicTitle;
    public RectTransform FinalMessage;

    /// <summary>
    /// The music fades out for 1.8 s, then the title music starts. The main text then fades in from
    /// transparent over 1.5 s, and after that the second child text is animated in.
    /// </summary>
    IEnumerator FinalRoutine()
    {
        _manager.SoundManager.FadeOutMusicTracks(1.8f);
        yield return new WaitForSeconds(1.8f);

        _manager.SoundManager.PlayMusic(FinalMusicTitle, -1);

        yield return new WaitForSeconds(0.8f);

        FinalMessage.gameObject.SetActive(true);

        var textmain = FinalMessage.GetChild(0).GetComponent<TMP_Text>();

        yield return textmain.DOFade(0, 1.5f).From().SetEase(Ease.OutSine).WaitForCompletion();

        var smalltext = FinalMessage.transform.GetChild(1);
        smalltext.gameObject.SetActive(true);
        var textm = smalltext.GetComponent<TMP_Text>();
        // The second text starts fully transparent. Its mesh is force-rebuilt after two frames and
        // one more frame passes before TextEffect.AnimIn runs.
        textm.color = Color.clear;
        yield return null;
        yield return null;
        textm.ForceMeshUpdate(true, true);
        yield return null;
        
        smalltext.GetComponent<TextEffect>().AnimIn(Color.white);
        
        yield return new WaitForSeconds(5f);
        
        smalltext.GetComponent<TextEffect>().AnimOut();
        // The small text's AnimOut and the main text's 0.9 s fade run together, followed by one
        // more second before the scene change.
        yield return textmain.DOFade(0, 0.9f).SetEase(Ease.InSine).WaitForCompletion();
        yield return new WaitForSeconds(1f);
        SceneManager.LoadScene("ClearScene");
    }
}
