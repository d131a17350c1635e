/*
 * Runs the typewriter scene: a dialogue, then four characters are dragged onto two pairs of hooks,
 * and the Advocate is finally asked to confirm. Run sets up stages and characters and registers
 * each character-to-hook pair with Hooked. Hooked records each placement in _hookedObjects and
 * updates _allHooked. AdvocateSelected reads _allHooked to choose between a "not finished"
 * dialogue and a yes/no decision. A yes leads to SwitchToCrazytown, which picks the ending and
 * loads the CrazyTown scene.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AdvocateTypewriterDirector : Director
{
    [Header("Draggables")]
    public DraggableObject CourtRoomHookLeft;

    public DraggableObject CourtRoomHookRight;

    public DraggableObject KRoomHookLeft;

    public DraggableObject KRoomHookRight;

    /// <summary>
    /// Maps each hook to the character now on it. An entry becomes null when its character moves to
    /// another hook, so the key stays but counts as empty.
    /// </summary>
    Dictionary<DraggableObject, DraggableObject> _hookedObjects = new Dictionary<DraggableObject, DraggableObject>();

    /// <summary>
    /// Becomes true once four non-null entries exist in _hookedObjects, meaning every hook is
    /// occupied; Hooked recomputes it after each placement.
    /// </summary>
    bool _allHooked = false;

    public override IEnumerator Run()
    {
        // set stages and characters
        _stageManager.SetStages(new StageName[] { StageName.Closet, StageName.Typewriter, StageName.Kitchen }, StageAnimType.None);
        _manager.SetCharacter(ObjectType.Advocate, StageName.Typewriter, true);
        _manager.SetCharacter(ObjectType.Player, StageName.Typewriter, true);
        _stageManager.ActivateStage(StageName.Typewriter);

        // Dump the motherfucking hooks
        CourtRoomHookLeft.Draggable = false;
        // The hooks can't be dragged, so they stay in place and only receive the characters
        // dropped on them.
        CourtRoomHookRight.Draggable = false;
        KRoomHookLeft.Draggable = false;
        KRoomHookRight.Draggable = false;

        yield return Dialogue("AdvocateTypewriterStart");

        // After the intro dialogue, three stages animate in and the four hookable characters are
        // placed on them.
        _stageManager.SetStages(new StageName[] { StageName.Courtroom, StageName.RoomJosefK, StageName.Typewriter }, StageAnimType.AnimBothSides);
        _manager.SetCharacter(ObjectType.Elsa, StageName.RoomJosefK, true);
        _manager.SetCharacter(ObjectType.Father, StageName.RoomJosefK, true);
        _manager.SetCharacter(ObjectType.Guard1, StageName.Courtroom, true);
        _manager.SetCharacter(ObjectType.Judge, StageName.Courtroom, true);

        #region Dialogs

        AddPlayerDialog(ObjectType.Judge, "AdvocateTypewriterJudge", autoplay: false);

        AddPlayerDialog(ObjectType.Guard1, "AdvocateTypewriterGuard", autoplay: false);

        AddPlayerDialog(ObjectType.Elsa, "AdvocateTypewriterElsa", autoplay: false);

        AddPlayerDialog(ObjectType.Father, "AdvocateTypewriterFather", autoplay: false);

        #endregion

        #region Hooking

        // Courtroom characters are registered only with the courtroom hooks, and Elsa and Father
        // only with the K room hooks, so no character can reach the other room's hooks.
        AddAction(ObjectType.Guard1, CourtRoomHookLeft, Hooked, true);
        AddAction(ObjectType.Guard1, CourtRoomHookRight, Hooked, true);
        AddAction(ObjectType.Judge, CourtRoomHookLeft, Hooked, true);
        AddAction(ObjectType.Judge, CourtRoomHookRight, Hooked, true);

        AddAction(ObjectType.Elsa, KRoomHookLeft, Hooked, true);
        AddAction(ObjectType.Elsa, KRoomHookRight, Hooked, true);
        AddAction(ObjectType.Father, KRoomHookLeft, Hooked, true);
        AddAction(ObjectType.Father, KRoomHookRight, Hooked, true);

        #endregion

        // Selecting the Advocate can happen at any time; AdvocateSelected decides what it means
        // from _allHooked.
        AddAction(ObjectType.Player, ObjectType.Advocate, AdvocateSelected, true);

        StartFollow(ObjectType.Advocate);
    }
    
    IEnumerator AdvocateSelected(DraggableObject obj1, DraggableObject obj2)
    {
        if (!_allHooked)
        {
            yield return Dialogue("AdvocateTypewriterUnfinished");
        }
        else
        {
            yield return DecisionDialog("AdvocateTypewriterConfirm", AfterDecision);
        }
    }

    /// <summary>
    /// A false result does nothing, so the action on the Advocate remains and the decision can be
    /// asked again.
    /// </summary>
    void AfterDecision(bool confirmed)
    {
        if (confirmed)
        {
            StartCoroutine(SwitchToCrazytown());
        }
        // Declining adds nothing: AdvocateSelected stays registered, so the player can decide later.
    }

    IEnumerator Hooked(DraggableObject who, DraggableObject hook)
    {
        // Left hooks mean approval and right hooks mean denial; this only changes which quote is
        // shown.
        bool approve = (hook == CourtRoomHookLeft || hook == KRoomHookLeft);

        string quote = GetQuote(who, approve);

        _manager.SoundManager.PlaySound(SoundRef.Advocate.A_O_Hook_put);
        who.PlayAnimation(AnimatorTrigger.FloatTrigger);
        // Keeps the character from snapping back while it is tweened onto the hook.
        who.DontReturnOnDeselect = true;

        // Move to the position so it hooks in
        who.transform.DOKill();
        who.transform.rotation = Quaternion.identity;
        who.ReturnToDefaultParent();
        // The -0.3 z offset, minus what GetPivotPosition returns, is added to the hook's local
        // position, so the character's pivot rather than its origin is aligned with the hook.
        var offset = new Vector3(0, 0, -0.3f) - who.GetPivotPosition();
        who.transform.DOLocalMove(hook.transform.localPosition + offset, 0.2f).SetEase(Ease.InOutQuad);

        // Show quote
        FlavourText(Utility.Translate(quote));

        _manager.SoundManager.PlaySound(SoundRef.Advocate.A_O_Typewriter);

        // Disabled for the 0.5 second settle below and enabled again afterwards.
        who.SetEnabled(false);

        // Compare to previous hook config
        if (_hookedObjects.ContainsValue(who))
        {
            // Remove from previous hook
            foreach (var pair in _hookedObjects)
            {
                // A character can be on only one hook, so its old hook is set to null. Breaking
                // right away also avoids changing the dictionary again while iterating over it.
                if (pair.Value == who)
                {
                    _hookedObjects[pair.Key] = null;
                    break;
                }
            }
        }

        // First use of a hook adds the key. If another character already holds the hook, that
        // character is sent back first, and the line below then overwrites the entry.
        if (!_hookedObjects.ContainsKey(hook))
        {
            _hookedObjects.Add(hook, who);
        }
        else if (_hookedObjects[hook] != null && _hookedObjects[hook] != who)
        {
            yield return ReturnHooked(who, hook);
        }

        _hookedObjects[hook] = who;

        yield return new WaitForSeconds(0.5f);

        who.SetEnabled(true);
        who.DontReturnOnDeselect = false;
        who.ReturnToDefaultParent();
        who.SaveTransform();
        // Replaces any earlier deselect handlers, so a hooked character that is deselected goes
        // back to floating instead of landing.
        who.OnDeselected.RemoveAllListeners();
        who.OnDeselected.AddListener(() =>
        {
            who.Animator.ResetTrigger((int)AnimatorTrigger.LandTrigger);
            who.PlayAnimation(AnimatorTrigger.FloatTrigger);
        });

        // Example: Judge and Guard on the courtroom hooks and Elsa and Father on the K room hooks
        // give 4, so the flag is true. If the Judge then moves onto the Guard's hook, the Guard is
        // returned and the Judge's old hook becomes null, which gives 3 and false.
        if (_hookedObjects.Values.Count(h => h != null) >= 4)
        {
            _allHooked = true;
        }
        else
        {
            _allHooked = false;
        }
    }

    /// <summary>
    /// Sends the character that held the hook back to its snap point, plays its landing animation,
    /// and removes the floating deselect handler that Hooked attached.
    /// </summary>
    IEnumerator ReturnHooked(DraggableObject who, DraggableObject hook)
    {
        DraggableObject toUnhook = _hookedObjects[hook];
        toUnhook.Animator.ResetTrigger((int)AnimatorTrigger.FloatTrigger);
        toUnhook.PlayAnimation(AnimatorTrigger.LandTrigger);
        ReturnToSnapPoint(toUnhook);
        toUnhook.SetEnabled(false);
        toUnhook.OnDeselected.RemoveAllListeners();

        yield return new WaitForSeconds(0.5f);

        toUnhook.SetEnabled(true);
    }

    /// <summary>
    /// Builds the translation key from the character type and the approve/deny suffix, such as
    /// "Trial/judge_deny". Any other type returns null.
    /// </summary>
    string GetQuote(DraggableObject who, bool approve)
    {
        string postfix = approve ? "_approve" : "_deny";

        switch (who.ObjectType)
        {
            case ObjectType.Elsa:
                return $"Trial/elsa{postfix}";
            case ObjectType.Father:
                return $"Trial/father{postfix}";
            case ObjectType.Guard1:
                return $"Trial/guard{postfix}";
            case ObjectType.Judge:
                return $"Trial/judge{postfix}";
            default:
                return null;
        }
    }

    /// <summary>
    /// EndingType is static, so the value set here survives the scene load and CrazyTown can read
    /// it.
    /// </summary>
    IEnumerator SwitchToCrazytown()
    {
        yield return FallThroughFloor();
        yield return new WaitForSeconds(2f);

        CrazyTownDirector.EndingType = EndingType.AdvocateConfession;
        SceneManager.LoadScene("CrazyTown");
    }
}
