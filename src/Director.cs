/*
 * A base component for scripted scene sequences: once Init hands it the GameManager, a subclass
 * overrides Run as a coroutine and uses the protected helpers to register interactions between
 * draggable objects, play Yarn dialogue nodes, move characters between stages, and animate doors
 * and falls. Most helpers resolve ObjectType values to DraggableObject instances through the
 * manager and end in AddInteraction, which appends to the initiating object's Actions.Interactions
 * list. Coroutine-based actions are started with this component's StartCoroutine. Init must run
 * before any other helper, because _manager and _stageManager stay null until then.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class Director : MonoBehaviour
{
    public AudioClip MusicLoop;
    protected GameManager _manager;
    protected StageManager _stageManager;
    DraggableObject _player;

    /// <summary>
    /// Falls back to RoomMissB when no stage is active, so callers always get a StageName.
    /// </summary>
    protected StageName CurrentStage =>
        _stageManager.ActiveStage == null ? StageName.RoomMissB : _stageManager.ActiveStage.StageId;

    protected DraggableObject Player
    {
        get
        {
            // The player is looked up once and cached. Unity's overloaded null check also makes a
            // destroyed cached object trigger a fresh lookup.
            if ( _player == null )
            {
                _player = _manager.GetObjectByType(ObjectType.Player);
            }

            return _player;
        }
    }

    /// <summary>
    /// Music changes only when a loop clip is assigned; otherwise whatever is already playing
    /// continues.
    /// </summary>
    public void Init(GameManager manager)
    {
        _manager = manager;
        _stageManager = _manager.StageManager;
        if (MusicLoop != null)
        {
            _manager.SoundManager.ChangeMusic(MusicLoop);
        }
    }

    /// <summary>
    /// Does nothing by default; subclasses override it with their scene script.
    /// </summary>
    public virtual IEnumerator Run()
    {
        yield break;
    }

    /// <summary>
    /// Interaction is re-enabled before the continuation runs, so the continuation coroutine starts
    /// with input allowed, and it is awaited to completion.
    /// </summary>
    protected IEnumerator Dialogue(string nodeName, System.Func<IEnumerator> onComplete = null)
    {
        _manager.SetCanInteract(false);
        yield return _manager.DialogueManager.StartDialogue(nodeName);
        _manager.SetCanInteract(true);
        if( onComplete != null ) yield return onComplete.Invoke();
        yield return null;
    }

    /// <summary>
    /// Unlike the Func overload, the callback runs while interaction is still disabled, and input
    /// is restored one frame later.
    /// </summary>
    protected IEnumerator Dialogue(string nodeName, UnityAction onComplete)
    {
        _manager.SetCanInteract(false);
        yield return _manager.DialogueManager.StartDialogue(nodeName);
        onComplete?.Invoke();
        yield return null;
        _manager.SetCanInteract(true);
    }
    
    protected void FlavourText(string nodeName)
    {
        _manager.DialogueManager.ShowFlavourText(nodeName);
    }

    /// <summary>
    /// Only objects with character animations actually walk. Any other target is not moved, but it
    /// still has its transform saved and is re-enabled. The walk target is the destination's local
    /// position, with the stage resolved from its world position.
    /// </summary>
    protected IEnumerator MoveTo(DraggableObject target, Transform destination)
    {
        target.SetEnabled(false);
        
        var position = destination.localPosition;

        if ( target.ObjectType.HasCharacterAnimations() )
        {
            var stageName = _stageManager.GetStageForPosition(destination.position);
            yield return target.WalkTo(stageName, position, Utility.DefaultWalkSpeed);
        }

        target.SaveTransform();
        target.SetEnabled(true);

        yield return null;
    }
    
    protected void ShowCharacter(ObjectType whoType)
    {
        _manager.GetObjectByType(whoType).gameObject.SetActive(true);
    }

    protected void HideCharacter(ObjectType whoType)
    {
        var character = _manager.GetObjectByType(whoType);
        character.gameObject.SetActive(false);
        // ShowCharacter only reactivates the object, so a character hidden here must be
        // repositioned by the caller before it is shown again.
        character.transform.position = 9999 * Vector3.one;
    }

    /// <summary>
    /// Registered on the player toward the target, and never repeatable.
    /// </summary>
    protected void AddDecisionDialog(DraggableObject target, string nodeName, UnityAction<bool> onComplete)
    {
        AddAction(ObjectType.Player, target, () => StartCoroutine(DecisionDialog(nodeName, onComplete)), false);
    }

    protected void AddDecisionDialog(ObjectType objectType, string nodeName, UnityAction<bool> onComplete)
    {
        AddDecisionDialog(_manager.GetObjectByType(objectType), nodeName, onComplete);
    }

    protected IEnumerator DecisionDialog(string nodeName, UnityAction<bool> onComplete)
    {
        // Stays false if the dialogue fires neither signal.
        var result = false;
        // Both handlers write the same captured local, so the last signal received during the node
        // decides the result.
        AddYarnSignalAction(Utility.YarnSignalYesCommand, () => result = true);
        AddYarnSignalAction(Utility.YarnSignalNoCommand, () => result = false);
        yield return Dialogue(nodeName);
        // Handlers are removed before the callback runs, so a dialogue the callback starts must
        // register its own signals. onComplete is invoked without a null check and must be
        // non-null.
        RemoveSignalCommandHandlers();
        onComplete(result);
    }
    
    protected void AddPlayerDialog(ObjectType objectType, string nodeName, System.Func<IEnumerator> onComplete = null, bool autoplay = false)
    {
        AddAction(ObjectType.Player, objectType, () => StartCoroutine(Dialogue(nodeName, onComplete)), autoplay);
    }

    protected void AddPlayerDialog(ObjectType objectType, string nodeName, UnityAction onComplete)
    {
        AddAction(ObjectType.Player, objectType, () => StartCoroutine(Dialogue(nodeName, onComplete)));
    }

    protected void AddPlayerDialog(DraggableObject target, string nodeName, UnityAction onComplete)
    {
        AddAction(ObjectType.Player, target, () => StartCoroutine(Dialogue(nodeName, onComplete)), false);
    }

    protected void AddPlayerDialog(DraggableObject target, string nodeName, System.Func<IEnumerator> onComplete = null)
    {
        AddAction(ObjectType.Player, target, () => StartCoroutine(Dialogue(nodeName, onComplete)), false);
    }
    
    /// <summary>
    /// Three-argument calls bind to this overload rather than the one with an optional repeatable
    /// parameter, so these interactions are never repeatable.
    /// </summary>
    protected void AddAction(ObjectType whoType, ObjectType targetType, UnityAction action)
    {
        AddAction(_manager.GetObjectByType(whoType), _manager.GetObjectByType(targetType), action, false);
    }

    protected void AddAction(ObjectType whoType, ObjectType targetType, System.Func<IEnumerator> action)
    {
        AddAction(whoType, _manager.GetObjectByType(targetType), action);
    }

    protected void AddAction(ObjectType whoType, DraggableObject target, System.Func<IEnumerator> action)
    {
        // action() is called only when the interaction fires, so each trigger gets a fresh
        // enumerator.
        AddAction(_manager.GetObjectByType(whoType), target, () => StartCoroutine(action()), false);
    }

    protected void AddAction(ObjectType whoType, DraggableObject target, System.Func<DraggableObject, DraggableObject, IEnumerator> action, bool repeatable = false)
    {
        AddAction(_manager.GetObjectByType(whoType), target, action, repeatable);
    }

    protected void AddAction(ObjectType whoType, ObjectType targetType, System.Func<DraggableObject, DraggableObject, IEnumerator> action, bool repeatable = false)
    {
        AddAction(_manager.GetObjectByType(whoType), _manager.GetObjectByType(targetType), action, repeatable);
    }

    protected void AddAction(ObjectType whoType, DraggableObject target, UnityAction action, bool repeatable = false)
    {
        AddAction(_manager.GetObjectByType(whoType), target, action, repeatable);
    }

    protected void AddAction(ObjectType whoType, ObjectType targetType, UnityAction action, bool repeatable = false)
    {
        AddAction(_manager.GetObjectByType(whoType), _manager.GetObjectByType(targetType), action, repeatable);
    }

    /// <summary>
    /// When fired, it plays the open animation, disables the target, runs the optional callback,
    /// and plays the sound only if one was given.
    /// </summary>
    protected void AddOpenAction(ObjectType whoType, DraggableObject target, UnityAction action = null, SoundId? soundOpen = null)
    {
        AddAction(_manager.GetObjectByType(whoType), target, () =>
        {
            OpenDraggable(target);
            target.SetEnabled(false);
            action?.Invoke();
            if (soundOpen != null) _manager.SoundManager.PlaySound(soundOpen.Value, target.transform, 0f);
        }, false);
    }

    /// <summary>
    /// Matches by TargetType rather than by a specific instance, so any object of that type can
    /// satisfy the interaction.
    /// </summary>
    protected void AddAction(DraggableObject who, ObjectType targetType, System.Func<DraggableObject, DraggableObject, IEnumerator> action, bool repeatable = false)
    {
        var interaction = new Interaction
        {
            TargetType = targetType,
            InvokableWithParams = (a, b) => StartCoroutine(action(a, b)),
        };

        AddInteraction(interaction, who, repeatable);
    }

    protected void AddAction(DraggableObject who, DraggableObject target, System.Func<DraggableObject, DraggableObject, IEnumerator> action, bool repeatable = false)
    {
        var interaction = new Interaction
        {
            Target = target,
            InvokableWithParams = (a, b) => StartCoroutine(action(a, b)),
        };

        AddInteraction(interaction, who, repeatable);
    }

    protected void AddAction(DraggableObject who, DraggableObject target, UnityAction action, bool repeatable = false)
    {
        AddInteraction(new Interaction {Target = target, Invokable = action}, who, repeatable);
    }

    protected void AddDragAction(DraggableObject who, UnityAction action)
    {
        // Assigns rather than appends, so each object holds at most one drag interaction and a new
        // call replaces the previous one.
        who.Actions.OnDragActionsInteraction = new Interaction {Invokable = action};
    }

    /// <summary>
    /// Every AddAction path ends here. The list does not de-duplicate, so registering the same pair
    /// twice yields two entries.
    /// </summary>
    private void AddInteraction(Interaction intr, DraggableObject who, bool repeatable)
    {
        intr.Repeatable = repeatable;
        who.Actions.Interactions.Add(intr);
    }

    protected void RemoveInteractionsBetween(ObjectType objType1, DraggableObject obj2)
    {
        RemoveInteractionsBetween(_manager.GetObjectByType(objType1), obj2);
    }

    protected void RemoveInteractionsBetween(DraggableObject obj1, ObjectType objType2)
    {
        RemoveInteractionsBetween(obj1, _manager.GetObjectByType(objType2));
    }

    protected void RemoveInteractionsBetween(ObjectType objType1, ObjectType objType2)
    {
        RemoveInteractionsBetween(_manager.GetObjectByType(objType1), _manager.GetObjectByType(objType2));
    }

    /// <summary>
    /// Clears both directions, so neither object keeps an interaction aimed at the other.
    /// </summary>
    protected void RemoveInteractionsBetween(DraggableObject obj1, DraggableObject obj2)
    {
        obj1.Actions.RemoveInteractionsWith(obj2);
        obj2.Actions.RemoveInteractionsWith(obj1);
    }

    protected void ResetActions(ObjectType whoType)
    {
        ResetActions(_manager.GetObjectByType(whoType));
    }

    /// <summary>
    /// Clears every interaction initiated by who, and also strips the player's interactions aimed
    /// at who. Interactions that other non-player objects aim at who remain.
    /// </summary>
    protected void ResetActions(DraggableObject who)
    {
        who.Actions.Interactions.Clear();
        if (who.ObjectType != ObjectType.Player)
        {
            Player.Actions.RemoveInteractionsWith(who);
        }
    }
    
    protected void AddDoorAction(DraggableObject doorDraggable, System.Func<IEnumerator> onComplete, bool nofall = false, bool repeatable = false, float endWaitTime = 1.9f)
    {
        AddAction(ObjectType.Player, doorDraggable, (obj1, obj2) => StartDoor(obj1, obj2), repeatable);

        // Full sequence: the player turns and snaps to the door in 0.2 s, plays the door
        // animation, waits 0.94 s, opens the door, waits endWaitTime and then awaits onComplete.
        // With the default of 1.9 s, onComplete starts about 3.04 s after the interaction fires.
        IEnumerator StartDoor(DraggableObject door1, DraggableObject door2)
        {
            // Interaction is disabled here and not restored by this method; onComplete is
            // responsible for resuming it.
            StopInteraction();
            
            var player = Player;
            var door = doorDraggable.GetComponentInChildren<Door>();
            
            player.DontReturnOnDeselect = true;
            player.SetEnabled(false);
            // Kills running tweens on the player so they cannot fight the new rotation and move.
            player.transform.DOKill();
            player.ReturnToDefaultParent();
            player.transform.DORotateQuaternion(Quaternion.Euler(0, 180, 0), 0.2f);
            player.PlayAnimation(AnimatorTrigger.LandTrigger);

            // Converts the door's world snap point into the player's parent space: the player is
            // briefly placed there, its localPosition is read, and its old position is restored.
            // DOLocalMove needs local coordinates after the reparenting above.
            var localPos = door.SnapPoint.position;
            var prevPos = player.transform.position;
            player.transform.position = localPos;
            localPos = player.transform.localPosition;
            player.transform.position = prevPos;

            yield return player.transform.DOLocalMove(localPos, 0.2f).SetEase(Ease.InQuad).WaitForCompletion();
            
            player.PlayAnimation(nofall ? AnimatorTrigger.DoorNofallTrigger : AnimatorTrigger.DoorTrigger);
            yield return new WaitForSeconds(0.94f);
            _manager.SoundManager.PlaySound(SoundRef.General.G_O_Door_open_K);
            // Open is not awaited, so the fall sound and the end wait overlap the 0.44 s door
            // animation.
            door.Open(0.44f);

            if (!nofall)
            {
                _manager.SoundManager.PlaySound(SoundRef.General.G_O_Fall_start_door, null, 0.8f);
            }
            yield return new WaitForSeconds(endWaitTime);
            
            yield return onComplete();
        }
        
    }
    
    /// <summary>
    /// SetCharacter is used to find the destination: the local position it leaves the character at
    /// becomes the walk target, and the world position is then restored so the walk starts from
    /// where the character stood.
    /// </summary>
    protected IEnumerator WalkToStage(ObjectType type, StageName stageName, float speed = Utility.DefaultWalkSpeed)
    {
        var character = _manager.GetObjectByType(type);
        var prevPos = character.transform.position;
        _manager.SetCharacter(type, stageName, true);
        var localPos = character.transform.localPosition;
        character.transform.position = prevPos;
        yield return character.WalkTo(stageName, localPos, speed);
    }

    protected void ReturnToSnapPoint(DraggableObject draggableObject)
    {
        // Requires an active stage; ActiveStage is dereferenced directly.
        var snapPoint = _stageManager.ActiveStage.GetSnapPointByCharacter(draggableObject.ObjectType);
        draggableObject.SnapToNoOverridePosition(snapPoint, 0.2f);
    }

    protected void StopInteraction()
    {
        _manager.SetCanInteract(false);
    }
    
    protected void ResumeInteraction()
    {
        _manager.SetCanInteract(true);
    }

    /// <summary>
    /// One-shot handler: on the signal it first unregisters all three fixed signal commands and
    /// then starts the action, returning its Coroutine handle to the runner.
    /// </summary>
    protected void AddYarnSignalAction(System.Func<IEnumerator> action)
    {
        _manager.DialogueManager.DialogueRunner.AddCommandHandler(Utility.YarnSignalCommand, 
            () =>
        {
            RemoveSignalCommandHandlers();
            return StartCoroutine(action());
        });
    }
    
    protected void AddYarnSignalAction(string signal, UnityAction action)
    {
        _manager.DialogueManager.DialogueRunner.AddCommandHandler(signal, action);
        // The name is recorded in a static list, which all Director instances share, and
        // duplicates are kept.
        _signalsAdded.Add(signal);
    }

    static List<string> _signalsAdded = new List<string>();

    /// <summary>
    /// Removes only the three fixed command names; a handler added under any other name by
    /// AddYarnSignalAction stays registered.
    /// </summary>
    void RemoveSignalCommandHandlers()
    {
        var runner = _manager.DialogueManager.DialogueRunner;
        runner.RemoveCommandHandler(Utility.YarnSignalCommand);
        runner.RemoveCommandHandler(Utility.YarnSignalNoCommand);
        runner.RemoveCommandHandler(Utility.YarnSignalYesCommand);
    }

    protected void StartFollow(ObjectType objectType)
    {
        _manager.GetObjectByType(objectType).Follower.StartFollowing();
    }

    protected void StopFollow(ObjectType objectType)
    {
        _manager.GetObjectByType(objectType).Follower.StopFollowing();
    }

    /// <summary>
    /// Stops interaction and does not resume it. The stage fly-out runs in parallel and is not
    /// awaited. The player floats for 0.25 s, drops to world y = -4 over 1 s and is then
    /// deactivated.
    /// </summary>
    protected IEnumerator FallThroughFloor()
    {
        StopInteraction();
        _manager.SoundManager.PlaySound(SoundRef.General.G_O_Fall_start);
        StartCoroutine(_manager.StageManager.FlyStagesOut());
        var player = Player;
        player.DontReturnOnDeselect = true;
        player.ReturnToDefaultParent();
        player.ReturnToDefaultRotation(0.2f);
        player.PlayAnimation(AnimatorTrigger.FloatTrigger);
        yield return new WaitForSeconds(0.25f);
        yield return player.transform.DOMoveY(-4, 1f).SetEase(Ease.InExpo).WaitForCompletion();
        player.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// The character appears above its snap point on the target stage (same x and z, y = 4), falls
    /// for 0.8 s, lands, and after 0.6 s more is registered to the stage and re-enabled, about 1.4
    /// s in total.
    /// </summary>
    protected IEnumerator FallFromAbove(ObjectType type, StageName targetStage)
    {
        var character = _manager.GetObjectByType(type);
        character.gameObject.SetActive(true);
        var snapPoint = _manager.GetStageByName(targetStage).GetSnapPointByCharacter(type);
        var toPos = snapPoint.transform.position;
        toPos.y = 4;
        character.transform.position = toPos;
        character.PlayAnimation(AnimatorTrigger.FloatTrigger);
        _manager.SoundManager.PlaySound(SoundRef.General.G_O_Falldown_man, character.transform);
        yield return character.transform.DOMove(snapPoint.transform.position, 0.8f).SetEase(Ease.InCubic).WaitForCompletion();
        character.PlayAnimation(AnimatorTrigger.LandTrigger);
        yield return new WaitForSeconds(0.6f);
        _manager.SetCharacter(type, targetStage, true);
        character.DontReturnOnDeselect = false;
        character.SetEnabled(true);
    }

    protected void OpenDraggable(DraggableObject o)
    {
        o.PlayAnimation(AnimatorTrigger.OpenTrigger);
    }

    protected void CloseDraggable(DraggableObject o)
    {
        o.PlayAnimation(AnimatorTrigger.CloseTrigger);
    }

    protected void ConnectDoor(DraggableObject d1, DraggableObject d2, UnityAction onComplete = null)
    {
        // Uses the door sequence with no fall, repeatable, and a 1 s end wait, so CloseFirst
        // begins about 0.94 + 1 = 1.94 s after the player reaches the door.
        AddDoorAction(d1, CloseFirst, true, true, 1f);

        IEnumerator CloseFirst()
        {
            yield return new WaitForSeconds(0.4f);
            var door1 = d1.GetComponentInChildren<Door>();
            var door2 = d2.GetComponentInChildren<Door>();
            
            # region Close first

            door1.Close();
            _manager.SoundManager.PlaySound(SoundRef.Law.L_O_Door_out);

            # endregion

            #region GoTo

            var prevStageName = _stageManager.ActiveStage.StageId;
            var targetStageName = _stageManager.GetObjectStage(d2);
            // The camera pan happens only when d2 sits on another stage, but both branches wait
            // 0.4 s, so timing is the same either way. The player is moved to the new stage before
            // it becomes the active stage.
            if ( prevStageName != targetStageName )
            {
                var targetStage = _stageManager.GetStageByName(targetStageName);
                targetStage.Activate();
                _stageManager.CenterCameraOn(targetStage, 0.4f);
                yield return new WaitForSeconds(0.4f);
                targetStage.AddDraggable(Player);
                _stageManager.ActiveStage = targetStage;
            }
            else
            {
                yield return new WaitForSeconds(0.4f);
            }

            #endregion

            Player.ReturnToDefaultRotation(0.2f);

            # region Walk to second

            // The player is placed 1.5 units along +z from door2's snap point and then walks to z
            // = -1.81, keeping that x and y.
            var targetPos = door2.SnapPoint.position;
            targetPos = targetPos + (Vector3.forward * 1.5f);
            Player.transform.position = targetPos;
            targetPos.z = -1000.81f;

            Player.PlayAnimation(AnimatorTrigger.IdleTrigger);
            yield return new WaitForSeconds(0.2f);
            targetPos.z = -1.81f;
            door2.Open(1f);
            _manager.SoundManager.PlaySound(SoundRef.General.G_O_Door_open_K);
            // The animator is sped up to match the 1.5 walk speed and reset after the walk.
            Player.Animator.speed = 1.5f;
            yield return Player.WalkTo(_stageManager.GetStageForPosition(targetPos), targetPos, 1.5f);
            Player.Animator.speed = 1f;
            door1.Close();
            door2.Close();
            #endregion

            Player.DontReturnOnDeselect = false;
            Player.SetEnabled(true);
            onComplete?.Invoke();
            // Balances the StopInteraction call made at the start of the door sequence.
            ResumeInteraction();
        }
    }

    protected void DisableObject(DraggableObject draggableObject)
    {
        // The stage is found from the object's recorded membership here, while EnableObject finds
        // it from the current world position. An object moved while disabled therefore rejoins the
        // stage at its new position.
        var stage = _stageManager.GetObjectStage(draggableObject);
        _stageManager.GetStageByName(stage).RemoveDraggable(draggableObject);
        draggableObject.gameObject.SetActive(false);
    }

    protected void EnableObject(DraggableObject draggableObject)
    {
        var stage = _stageManager.GetStageForPosition(draggableObject.transform.position);
        _stageManager.GetStageByName(stage).AddDraggable(draggableObject);
        draggableObject.gameObject.SetActive(true);
    }

    protected void MoveSnapPoint(ObjectType who, StageName where, Vector3 position)
    {
        // Sets a local position within the snap point's parent. Later ReturnToSnapPoint and
        // FallFromAbove calls for that character use the moved point.
        _stageManager.GetStageByName(where).GetSnapPointByCharacter(who).transform.localPosition = position;
    }
}
