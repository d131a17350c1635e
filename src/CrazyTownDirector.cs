/*
 * Chooses and starts one of four crazy-town endings from the static EndingType, then gives the
 * sub-directors their shared pieces. Run shows only the chosen ending's object group, calls that
 * sub-director's Init with itself and makes it the active director through the manager.
 * Sub-directors call PlayConfusionAnim at their start and DoorDecisionActionGeneral when a door is
 * used. A confirmed choice stores the door in ExecutionDirector, walks the player to it, opens it
 * and loads the Execution scene. A declined choice re-arms the door.
 */
using UnityEngine;
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class CrazyTownDirector : Director
{
    [Header("Doors")]
    public DraggableObject DoorLeft;
    public DraggableObject DoorRight;
    
    public CrazyTownLenkaAnim LenkaAnim;
    public CrazyTownAdvocateAnim AdvocateAnim;

    public static EndingType EndingType;
    public EndingType DebugOverrideEndingType;

    [Header("Sub-directors")]
    public CrazyTownAdvocateConfessionDirector AdvocateConfessionDirector;

    public CrazyTownAdvocateLawDirector AdvocateLawDirector;

    public CrazyTownLenkaConfessionDirector LenkaConfessionDirector;
    public CrazyTownLenkaAdvocatesDirector LenkaAdvocatesDirector;
    
    public GameObject[] AD_ConfessionObjects;
    public GameObject[] AD_LawObjects;
    
    public GameObject[] LE_ConfessionObjects;
    public GameObject[] LE_AdvocatesObjects;

    /// <summary>
    /// Runs when a play session starts, before the first scene loads, so an EndingType from an
    /// earlier session cannot carry over when Unity skips the domain reload.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void InitStatic()
    {
        EndingType = EndingType.None;
    }
    
    public override IEnumerator Run()
    {
        // The inspector's override, when set, stands in for the ending the chapter before chose.
        if (DebugOverrideEndingType != EndingType.None)
        {
            EndingType = DebugOverrideEndingType;
        }
        _manager.SoundManager.StartMusic();

        // All four groups are hidden first, so only the chosen ending's objects, enabled below,
        // stay visible whatever state the scene was saved in.
        foreach (var go in AD_ConfessionObjects)
        {
            go.gameObject.SetActive(false);
        }

        foreach (var go in AD_LawObjects)
        {
            go.gameObject.SetActive(false);
        }

        foreach (var go in LE_ConfessionObjects)
        {
            go.gameObject.SetActive(false);
        }

        foreach (var go in LE_AdvocatesObjects)
        {
            go.gameObject.SetActive(false);
        }
        
        GameObject[] objects;
        switch (EndingType)
        {
            case EndingType.AdvocateConfession:
                objects = AD_ConfessionObjects;
                break;
            
            case EndingType.AdvocateLaw:
                objects = AD_LawObjects;
                break;
            
            case EndingType.LenkaConfession:
                objects = LE_ConfessionObjects;
                break;
            
            case EndingType.LenkaAdvocates:
                objects = LE_AdvocatesObjects;
                break;
            
            default:
                // None, the reset value, lands here. The scene must be entered with EndingType
                // or the override already set.
                throw new ArgumentOutOfRangeException();
        }

        foreach (var go in objects)
        {
            go.SetActive(true);
        }


        // Each sub-director is given this director before it becomes active, because its Run and
        // door actions reach DoorLeft, DoorRight and the animations through it.
        switch (EndingType)
        {
            case EndingType.AdvocateConfession:
                AdvocateConfessionDirector.Init(this);
                _manager.SetDirector(AdvocateConfessionDirector);
                break;
            
            case EndingType.AdvocateLaw:
                AdvocateLawDirector.Init(this);
                _manager.SetDirector(AdvocateLawDirector);
                break;
            
            case EndingType.LenkaConfession:
                LenkaConfessionDirector.Init(this);
                _manager.SetDirector(LenkaConfessionDirector);
                break;
            
            case EndingType.LenkaAdvocates:
                LenkaAdvocatesDirector.Init(this);
                _manager.SetDirector(LenkaAdvocatesDirector);
                break;
        }

        yield return null;
    }

    public IEnumerator PlayConfusionAnim()
    {
        StopInteraction();
        
        yield return new WaitForSeconds(1.800f);
        
        _manager.Camera.ChangeCameraAngle(CameraAngle.Zoomed, 1.8f);
        
        
        yield return new WaitForSeconds(0.4f);
        
        Player.PlayAnimation(AnimatorTrigger.HeadacheTrigger);

        yield return new WaitForSeconds(1.6f);
        
        // Interaction is locked a second time because a sub-director resumes it about 2.4 s in,
        // after its fixed wait. This re-locks it at 3.8 s for the shake until the resume 2 s
        // later.
        StopInteraction();
        
        _manager.Camera.CameraShake(0.8f, 0, 0.03f);
        
        yield return new WaitForSeconds(2f);

        _manager.Camera.ChangeCameraAngle(CameraAngle.Default, 0.8f);
        
        ResumeInteraction();
    }

    public void AddDoorDecisionAction(DraggableObject doorDraggable, string dialogNode, CrazyTownEndingDoor endingDoor)
    {
        AddAction(ObjectType.Player, doorDraggable, Invoke, false);
        return;

        IEnumerator Invoke(DraggableObject obj1, DraggableObject obj2)
        {
            yield return DoorDecisionActionGeneral(dialogNode, doorDraggable, endingDoor);
        }
    }

    public IEnumerator DoorDecisionActionGeneral(string dialogNode, DraggableObject doorDraggable,
        CrazyTownEndingDoor endingDoor)
    {
        var confirmedDecision = false;
        yield return DecisionDialog(dialogNode, confirmed => confirmedDecision = confirmed);

        if (!confirmedDecision)
        {
           // Declining registers the same door action again with the same node and ending, so the
           // door can be picked once more.
           AddDoorDecisionAction(doorDraggable, dialogNode, endingDoor);
           yield break;
        }
        
        StopInteraction();
        
        // This is a static member, so the chosen door outlives the Execution scene load in
        // EndScene.
        ExecutionDirector.EndingDoor = endingDoor;
        
        var door = doorDraggable.GetComponentInChildren<Door>();
        var doorPos = door.SnapPoint.position;

        // Moving the player onto the snap point and reading localPosition converts the door's
        // world position into the player's parent space. The original position is restored with no
        // yield in between, and WalkTo gets the local target.
        var originalPlayerPosition = Player.transform.position;
        
        Player.transform.position = doorPos;
        doorPos = Player.transform.localPosition;
        Player.transform.position = originalPlayerPosition;

        // Runs alongside the walk, saving the player's transform 1.2 s after the walk starts, not
        // after it ends.
        StartCoroutine(SaveTransformAfterTime());
        
        yield return Player.WalkTo(doorPos, Utility.DefaultWalkSpeed);
        
        // Turns the player to 180° yaw over 0.1 s, then plays the door trigger. The door opens
        // 0.84 s after the trigger, and EndScene starts 2.24 s after it.
        Player.transform.DORotateQuaternion(Quaternion.Euler(0, 180, 0), 0.1f);
        yield return new WaitForSeconds(0.1f);
        Player.PlayAnimation(AnimatorTrigger.DoorTrigger);
        yield return new WaitForSeconds(0.84f);
        door.Open(1f);
        yield return new WaitForSeconds(1.4f);

        yield return EndScene();
    }

    private IEnumerator SaveTransformAfterTime()
    {
        yield return  new WaitForSeconds(1.2f);
        Player.SaveTransform();
    }
    
    /// <summary>
    /// Waits for the stages to fly out before switching scenes.
    /// </summary>
    private IEnumerator EndScene()
    {
        yield return _manager.StageManager.FlyStagesOut();
        SceneManager.LoadScene("Execution");
    }
}
