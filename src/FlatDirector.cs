/*
 * Runs the apartment opening: a pyjama-clad player in Josef K's room calls up a guard with the
 * phone, is led into the living room, gets dressed from the wardrobe after meeting the warden, and
 * leaves through the door for the Courtroom scene. Each interaction's callback registers the next
 * one, so progress follows one chain of actions. Update fades the scene tutorial arrow based on
 * the player's x position and plays the guards' idle animation once. The phone is reassigned from
 * PhoneInteraction to PhoneInteraction2 and removed after the warden talk.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FlatDirector : Director
{
    [Header("Draggables")]
    public DraggableObject Phone;
    public DraggableObject Wardrobe;
    public DraggableObject Door;

    public DraggableObject Suit;

    public GameObject TutArrowPhone;
    public GameObject TutArrowScene;
    
    public override IEnumerator Run()
    {
        _stageManager.SetStages(new StageName[1], StageAnimType.None);
        Player.GetComponent<KafkaDressScript>().SwitchToPyjamaKafka();
        _stageManager.ActivateStage(StageName.RoomJosefK);
        
        // Guard1 is placed in the living room only after the prologue, and it is revealed by the
        // first phone use.
        yield return _manager.PrologueManager.Prologue("Trial/prologue_apartment", StageName.RoomJosefK);
        _manager.SetCharacter(ObjectType.Guard1, StageName.LivingRoom, false);

        
        _manager.SetCanInteract(true);
        
        
        AddAction(ObjectType.Player, Phone, PhoneInteraction);

        // The phone arrow appears only if it still exists after 4 seconds. PhoneInteraction
        // destroys it, so using the phone earlier keeps it from showing.
        yield return new WaitForSeconds(4f);
        
        if (TutArrowPhone != null)
        {
            TutArrowPhone.SetActive(true);
            var spr = TutArrowPhone.GetComponent<SpriteRenderer>();
            spr.color = new Color(1,1,1,0);
            
            // The arrow fades to full opacity in 0.4 s, then pulses between 1 and 0.5 with no end.
            spr.DOFade(1, 0.4f).OnComplete(() =>
            {
                spr.DOFade(0.5f, 0.8f).SetLoops(-1, LoopType.Yoyo);
            });
        }
    }
    
    IEnumerator PhoneInteraction(DraggableObject obj, DraggableObject obj2)
    {
        if (TutArrowPhone != null)
        {
            TutArrowPhone.SetActive(false);
            Destroy(TutArrowPhone);
        }
        _manager.SoundManager.PlaySound(SoundRef.Flat.F_O_Phone, Phone.transform);

        StopInteraction();
        
        Phone.transform.DOPunchPosition(Vector3.up * 0.03f, 0.8f, 10);
        yield return new WaitForSeconds(0.3f);
        ShowCharacter(ObjectType.Guard1);
        yield return WalkToStage(ObjectType.Guard1, StageName.RoomJosefK, Utility.DefaultWalkSpeed);

        // The tutorial flag is on only while the first guard dialog runs.
        SpeechBubble.ShowTutorial = true;
        yield return Dialogue("FirstGuard");
        SpeechBubble.ShowTutorial = false;
        
        // Widening to two stages opens the living room, where Gurbachova and Guard2 are placed;
        // the warden is placed in RoomMissB, which is added to the stages later in
        // AfterLivingRoom.
        _stageManager.SetStages(new[] { StageName.RoomJosefK, StageName.LivingRoom }, StageAnimType.AnimOnlyRight);
        _manager.SetCharacter(ObjectType.Gurbachova, StageName.LivingRoom, true);
        _manager.SetCharacter(ObjectType.Warden, StageName.RoomMissB, true);
        _manager.SetCharacter(ObjectType.Guard2, StageName.LivingRoom, true);

        MoveSnapPoint(ObjectType.Guard1, StageName.RoomJosefK, new Vector3(0.795f, 0, -1.855f));
        
        yield return new WaitForSeconds(1f);
        
        yield return WalkToStage(ObjectType.Guard1, StageName.LivingRoom, Utility.DefaultWalkSpeed);
        
        // Either guard starts the living-room dialog. Both guards also keep PlayedGuardAnim as an
        // action, so using them replays their idle animations.
        AddPlayerDialog(ObjectType.Guard1, "LivingRoomIntro", AfterLivingRoom);
        AddPlayerDialog(ObjectType.Guard2, "LivingRoomIntro", AfterLivingRoom);
        AddAction(ObjectType.Player, ObjectType.Guard1, PlayedGuardAnim);
        AddAction(ObjectType.Player, ObjectType.Guard2, PlayedGuardAnim);
        AddPlayerDialog(ObjectType.Gurbachova, "GurbachovaCommentBefore", null, false);
        AddPlayerDialog(Door, "DoorDenied");

        // The next phone use runs PhoneInteraction2 instead of the first phone sequence.
        AddAction(ObjectType.Player, Phone, PhoneInteraction2);

        yield return new WaitForSeconds(1f);
        if (TutArrowScene != null)
        {
            TutArrowScene.SetActive(true);
            TutArrowScene.GetComponent<SpriteRenderer>().color = new Color(1,1,1,0f);
        }
    }

    private void Update()
    {
        if (TutArrowScene != null && TutArrowScene.activeSelf)
        {
            var stage = _manager.GetStageByName(StageName.RoomJosefK);
            var playerPos = Player.transform.position.x;
            if (playerPos < 0) {
                playerPos = 0;
            }

            // Arrow alpha is x / 2 + 0.2, with negative x clamped to 0: x = 0 gives 0.2 and x = 1
            // gives 0.7.
            TutArrowScene.GetComponent<SpriteRenderer>().color = new Color(1,1,1,Mathf.Abs(playerPos) / 2 + 0.2f);
                
            // The arrow hides once the RoomJosefK stage has moved more than 1.8 units from x = 0
            // either way.
            if (Mathf.Abs(stage.transform.position.x) > 1.8f)
            {
                TutArrowScene.SetActive(false);
            }
        }


        // The idle animation fires once, on the first frame when nothing is selected and the
        // current stage is the living room.
        if (!_playedGuardsAnim && _manager.CurrentlySelected == null && CurrentStage == StageName.LivingRoom)
        {
            _playedGuardsAnim = true;
            PlayedGuardAnim();
        }

        // Holding Left Control and pressing F starts EndScene directly.
        if (Input.GetKeyDown(KeyCode.F) && Input.GetKey(KeyCode.LeftControl))
        {
            StartCoroutine(EndScene());
        }
    }

    private bool _playedGuardsAnim;

    private void PlayedGuardAnim()
    {
        var g1 = _manager.GetObjectByType(ObjectType.Guard1);
        var g2 = _manager.GetObjectByType(ObjectType.Guard2);
        g1.PlayAnimation(AnimatorTrigger.Idle3RTrigger);
        g2.PlayAnimation(AnimatorTrigger.Idle3LTrigger);
    }

    IEnumerator PhoneInteraction2(DraggableObject obj, DraggableObject obj2)
    {
        StopInteraction();
        _manager.SoundManager.PlaySound(SoundRef.Flat.F_O_Phone);
        // Guard1 runs back to Josef K's room for the Phone2 dialog, then walks back to the living
        // room.
        yield return WalkToStage(ObjectType.Guard1, StageName.RoomJosefK, Utility.RunSpeed);
        yield return Dialogue("Phone2");
        yield return WalkToStage(ObjectType.Guard1, StageName.LivingRoom, Utility.DefaultWalkSpeed);
    }
    
    private void AfterLivingRoom()
    {
        _stageManager.SetStages(new[] { StageName.RoomJosefK, StageName.LivingRoom, StageName.RoomMissB }, StageAnimType.AnimOnlyRight);
        
        ResetActions(ObjectType.Guard1);
        ResetActions(ObjectType.Guard2);
        
        AddAction(ObjectType.Player, ObjectType.Warden, WardenRoutine);
        
        // After the living-room dialog, Guard2 follows the player until the warden action later
        // calls StopFollow.
        StartFollow(ObjectType.Guard2);
    }

    private IEnumerator  WardenRoutine(DraggableObject player, DraggableObject warden)
    {
        StopInteraction();
        // Guard2 runs into Miss B's room before the no-coat dialog, and the wardrobe becomes
        // usable only after it.
        yield return WalkToStage(ObjectType.Guard2, StageName.RoomMissB, Utility.RunSpeed);
        yield return Dialogue("RoomBNoCoat");
        ResumeInteraction();
        AddOpenAction(ObjectType.Player, Wardrobe, OnWardrobeOpen);
        
        
    }

    private void OnWardrobeOpen()
    {
        _manager.SoundManager.PlaySound(SoundRef.Flat.F_O_Wardrobe_open, Wardrobe.transform);
        Suit.gameObject.SetActive(true);
        // The suit's player action and drag sound are registered one frame after the suit is
        // activated.
        StartCoroutine(Utility.WaitAFrame(() => {
            AddAction(ObjectType.Player, Suit, AfterDressed);
            AddDragAction(Suit, () => _manager.SoundManager.PlaySound(SoundRef.Flat.F_O_Clothes_take, Wardrobe.transform));
        }));
    }

    private IEnumerator AfterDressed(DraggableObject player, DraggableObject suit)
    {
        yield return null;
        _manager.SoundManager.PlaySound(SoundRef.Flat.F_O_Dress_K, Player.transform);
        Suit.gameObject.SetActive(false);
        Player.GetComponent<KafkaDressScript>().SwitchToNormalKafka();
        yield return null;
        Player.PlayAnimation(AnimatorTrigger.ChangeTrigger);
        // The player's snap point in Miss B's room is moved for the coming warden talk.
        MoveSnapPoint(ObjectType.Player, StageName.RoomMissB, new Vector3(0,0,-2.5f));
        
        
        AddAction(ObjectType.Player, ObjectType.Warden, () =>
        {
            // Talking to the warden again releases Guard2, sends it back to the living room, and
            // plays WardenTalk, whose end calls AfterWardenTalk.
            StopFollow(ObjectType.Guard2);
            StartCoroutine(WalkToStage(ObjectType.Guard2, StageName.LivingRoom, Utility.DefaultWalkSpeed));
            StartCoroutine(Dialogue("WardenTalk", AfterWardenTalk));
        });
        
    }

    private void AfterWardenTalk()
    {
        RemoveInteractionsBetween(ObjectType.Player, Phone);

        HideCharacter(ObjectType.Guard1);
        HideCharacter(ObjectType.Guard2);
        
        // From now on, each time the player is deselected outside Miss B's room, the warden is
        // hidden.
        Player.OnDeselected.AddListener(HideWarden);
        
        ResetActions(ObjectType.Gurbachova);
        
        // The door's refusal dialog is cleared so that its new action ends the scene.
        ResetActions(Door);

        AddPlayerDialog(ObjectType.Gurbachova, "GurbachovaCommentAfter", null, false);
        AddDoorAction(Door, EndScene, false, endWaitTime: 1.9f);
    }

    private void HideWarden()
    {
        if (CurrentStage != StageName.RoomMissB)
        {
            HideCharacter(ObjectType.Warden);
        }
    }
    
    public IEnumerator EndScene()
    {
        // The Courtroom scene loads only after the stages have finished flying out.
        yield return _manager.StageManager.FlyStagesOut();
        
        SceneManager.LoadScene("Courtroom");
    }
}
