/*
 * Runs the scene where the player finds small advocate figures around the kitchen and closet,
 * hangs them on hooks, and then talks to Lenka. Run sets the stages, plays the intro, and
 * registers actions. The player's action on a cabinet, fridge or counter shows the figure inside
 * it, dragging the bed uncovers another figure, and pairing any figure with one of its room's
 * hooks runs Hooked. _hookedCount links Hooked and LenkaActivated. With six or more figures hung,
 * talking to Lenka plays the end dialogue, passing it SwitchToCrazytown, which drops the player
 * through the floor and loads CrazyTown.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using Yarn.Unity;

public class LenkaSmallAdvocatesDirector : Director
{
    
    [Header("Draggables")]
    public DraggableObject ClosetCabinet;
    public DraggableObject ClosetFridge;
    public DraggableObject KitchenCounter;
    public DraggableObject KitchenCabinet;
    public DraggableObject Bed;

    [Header("SmallAdvocates")]
    public DraggableObject[] KitchenSmallAdvocates;
    public DraggableObject[] ClosetSmallAdvocates;
    public DraggableObject[] KitchenHooks;
    public DraggableObject[] ClosetHooks;
    
    [Header("HiddenAdvocates Positions")]
    public Transform BedAdvocateTarget;

    
    
    /// <summary>
    /// Figures hung so far: LenkaActivated ends the scene at 6 or more, and GetAdvocateIndex reads
    /// it before each increment.
    /// </summary>
    private int _hookedCount = 0;
    
    /// <summary>
    /// Figures revealed by specific furniture, kept so Hooked can close that furniture once its
    /// figure is hung.
    /// </summary>
    private DraggableObject _closetCabinetAdvocate;
    private DraggableObject _closetFridgeAdvocate;
    private DraggableObject _kitchenCounterAdvocate;
    private DraggableObject _bedAdvocate;

    public Light FridgeLight;
    public ParticleSystem HoleParticles;

    
    
    public override IEnumerator Run()
    {
        _stageManager.SetStages(new[] { StageName.ClosetLenka, StageName.Courtroom, StageName.Typewriter});
        _stageManager.ActivateStage(StageName.Typewriter);
        
        
        _manager.SetCharacter(ObjectType.Player, StageName.Typewriter);
        _manager.SetCharacter(ObjectType.Lenka, StageName.Typewriter);
        
        
        yield return Dialogue("LenkaSmallAdvocatesIntro");
        
        _stageManager.SetStages(new[] { StageName.ClosetLenka , StageName.Typewriter, StageName.Kitchen },
            StageAnimType.AnimBothSides);
        
        yield return new WaitForSeconds(1f);
        ResumeInteraction();
        
        
        // Repeatable, so talking to Lenka before six figures are hung replays the intro each time.
        AddAction(ObjectType.Player, ObjectType.Lenka, LenkaActivated, true);
        
        
        AddOpenAction(ObjectType.Player, ClosetCabinet);
        // Closet figures 0 and 2 stay hidden until their furniture is opened; closet figure 1 is
        // shown at once below.
        _closetCabinetAdvocate = ClosetSmallAdvocates[0];
        AddAction(ObjectType.Player, ClosetCabinet, ()=>
        {
            _closetCabinetAdvocate.gameObject.SetActive(true);
        });
        
        AddOpenAction(ObjectType.Player, ClosetFridge);
        _closetFridgeAdvocate = ClosetSmallAdvocates[2];
        AddAction(ObjectType.Player, ClosetFridge, ()=>
        {
            FridgeLight.gameObject.SetActive(true);
            _closetFridgeAdvocate.gameObject.SetActive(true);
        });
        
        AddOpenAction(ObjectType.Player, KitchenCounter);
        ClosetSmallAdvocates[1].gameObject.SetActive(true);
        _kitchenCounterAdvocate = KitchenSmallAdvocates[0];
        AddAction(ObjectType.Player, KitchenCounter, ()=>
        {
            _kitchenCounterAdvocate.gameObject.SetActive(true);
        });
        
        AddOpenAction(ObjectType.Player, KitchenCabinet);
        // The kitchen cabinet has no reveal action; its figure, kitchen figure 2, is simply made
        // visible.
        KitchenSmallAdvocates[2].gameObject.SetActive(true);

        // Every figure is paired with the first three hooks of its room, so each hook array needs
        // at least three entries.
        foreach (DraggableObject draggable in KitchenSmallAdvocates)
        {
            AddAction(draggable, KitchenHooks[0], Hooked);
            AddAction(draggable, KitchenHooks[1], Hooked);
            AddAction(draggable, KitchenHooks[2], Hooked);
        }
        
        foreach (DraggableObject draggable in ClosetSmallAdvocates)
        {
            AddAction(draggable, ClosetHooks[0], Hooked);
            AddAction(draggable, ClosetHooks[1], Hooked);
            AddAction(draggable, ClosetHooks[2], Hooked);
        }

        // Only the closet hooks are switched on here; the kitchen hooks keep their scene state.
        foreach (var hook in ClosetHooks)
        {
            hook.gameObject.SetActive(true);
        }

        // Kitchen figure 1 is the bed figure: visible but not draggable until the bed is dragged.
        _bedAdvocate = KitchenSmallAdvocates[1];
        _bedAdvocate.gameObject.SetActive(true);
        _bedAdvocate.Draggable = false;
        AddDragAction(Bed, () =>
        {
            _manager.SoundManager.PlaySound(SoundRef.Advocate.A_O_Bed_pick);
            StartCoroutine(BedAdvocateRoutine());
        });
    }

    private IEnumerator BedAdvocateRoutine()
    {
        _bedAdvocate.gameObject.SetActive(true);
        Bed.SetEnabled(false);
        _bedAdvocate.Draggable = true;
        _bedAdvocate.transform.DORotate(Vector3.zero, 0.5f).SetEase(Ease.OutBack);
        _bedAdvocate.transform.DOLocalMoveY(0f, 0.5f).SetEase(Ease.OutQuad);
        yield return new WaitForSeconds(0.5f);
        // The collider and saved transform are updated after the 0.5 s lift so they match the
        // upright pose, then saved again once MoveTo reaches BedAdvocateTarget.
        _bedAdvocate.RecalculateCollider();
        _bedAdvocate.SaveTransform();
        
        yield return MoveTo(_bedAdvocate, BedAdvocateTarget);
        _bedAdvocate.SaveTransform();
    }

    private IEnumerator LenkaActivated(DraggableObject o1, DraggableObject o2)
    {
        // At six or more hung figures this plays the ending dialogue with SwitchToCrazytown;
        // otherwise it repeats the intro.
        if (_hookedCount >= 6) yield return Dialogue("LenkaSmallAdvocatesEnd", SwitchToCrazytown);
        else yield return Dialogue("LenkaSmallAdvocatesIntro");
    }

    private IEnumerator Hooked(DraggableObject who, DraggableObject hook)
    {
        who.PlayAnimation(AnimatorTrigger.FloatTrigger);
        who.DontReturnOnDeselect = true;
        // Kills any running tween and clears the rotation before the figure slides to its hook.
        who.transform.DOKill();
        who.transform.rotation = Quaternion.identity;
        who.ReturnToDefaultParent();

        // The figure hangs 0.68 below the hook's local position and 0.2 toward negative z.
        Vector3 offset = new Vector3(0, -0.68f, -0.2f);
        who.transform.DOLocalMove(hook.transform.localPosition + offset, 0.2f).SetEase(Ease.InSine);
        _manager.SoundManager.PlaySound(SoundRef.Advocate.A_O_Hook_put);
        yield return new WaitForSeconds(0.4f);
        
        // Read before _hookedCount is incremented, so the first figure hung gets text 1 and the sixth
        // gets text 6, whichever figure it is.
        FlavourText(Utility.Translate("Trial/SmallAdvocate" + GetAdvocateIndex(who)));

        // Disabling both figure and hook stops either from being used again.
        who.SetEnabled(false);
        hook.SetEnabled(false);

        

        yield return new WaitForSeconds(0.5f);
        // Once the hang has settled, the figure's current spot is stored with SaveTransform as its
        // new resting place.
        who.DontReturnOnDeselect = false;
        who.ReturnToDefaultParent();
        who.SaveTransform();

        _hookedCount++;
        
        yield return new WaitForSeconds(1.5f);
        
        // After another 1.5 s the furniture that held this figure closes; the bed figure and the
        // always-visible ones match none of these checks.
        if (who == _closetCabinetAdvocate)
        {
            CloseDraggable(ClosetCabinet);
        }

        if (who == _closetFridgeAdvocate)
        {
            CloseDraggable(ClosetFridge);
            // The fridge light goes off 0.4 s after the fridge starts closing.
            yield return new WaitForSeconds(0.4f);
            FridgeLight.gameObject.SetActive(false);
        }

        if (who == _kitchenCounterAdvocate)
        {
            CloseDraggable(KitchenCounter);
        }
    }

    private int GetAdvocateIndex(DraggableObject advocate)
    {
        // Gives 1 to 10. With _hookedCount at 0 to 5 this is 1 to 6.
        return _hookedCount % 10 + 1;
    }

    private IEnumerator SwitchToCrazytown()
    {
        StopInteraction();

        // The particles move under the player's parent and sit 0.1 above the player, and the
        // static EndingType is set before CrazyTown loads.
        HoleParticles.transform.parent = Player.transform.parent;
        HoleParticles.gameObject.SetActive(true);
        HoleParticles.transform.position = Player.transform.position + Vector3.up * 0.1f;
        HoleParticles.Play();

        yield return FallThroughFloor();

        yield return new WaitForSeconds(2f);

        CrazyTownDirector.EndingType = EndingType.LenkaAdvocates;
        SceneManager.LoadScene("CrazyTown");
    }
}
