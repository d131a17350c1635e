/*
 * Runs the law scene where the advocate eats falling paper piles. After the player and advocate
 * arrive in Law2 and the intro dialog ends, each pile falls in after a random delay and becomes a
 * target the advocate can collect. Each collection flies the pile into the advocate and grows it
 * from scale 1 toward FinalScale in proportion to _collected over Piles.Length. Past set counts it
 * switches the advocate's step sounds and animation speed. When every pile is eaten, the end
 * dialog runs EndScene, which sinks the advocate, opens a hole effect, drops the player through
 * the floor and loads CrazyTown with the advocate-law ending.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AdvocateLawDirector3 : Director
{
    [Header("Piles")]
    public DraggableObject[] Piles;
    /// <summary>
    /// Number of piles eaten so far, shared by every collect routine.
    /// </summary>
    private int _collected;
    /// <summary>
    /// Advocate scale once all piles are eaten.
    /// </summary>
    public const float FinalScale = 1.75f;
    public bool _allCollected;
    public ParticleSystem HoleEffect;
    /*  IEnumerator Sequence
     * ================================================================================== */

    public override IEnumerator Run()
    {
        _stageManager.SetStages(new[] { StageName.Law3, StageName.Law2, StageName.Law1 });
        _stageManager.ActivateStage(StageName.Law2);
        _manager.SoundManager.StartMusic();
        yield return _manager.PrologueManager.FallIn(StageName.Law2);
        ResumeInteraction();

        yield return new WaitForSeconds(1f);

        yield return FallFromAbove(ObjectType.Advocate, StageName.Law2);
        
        AddPlayerDialog(ObjectType.Advocate, "AdvocateLawMid", AfterIntro);
    }

    private IEnumerator AfterIntro()
    {
        foreach (var pile in Piles)
        {
            // A random delay of 0.1 to 0.8 s before each pile staggers the falls.
            yield return new WaitForSeconds(Random.Range(0.1f, 0.8f));
            
            pile.PlayAnimation(AnimatorTrigger.FallTrigger);
            var signalHandler = pile.GetComponentInChildren<AnimationSignalHandler>();
            _manager.SoundManager.PlaySound(SoundRef.Law.L_O_Paper_land, pile.transform);
            // When the fall animation signals, the pile's particle child is switched on; passing
            // true finds it even while it is inactive.
            signalHandler.OnSignal.AddListener(() => pile.GetComponentInChildren<ParticleSystem>(true).gameObject.SetActive(true));
            
            // Each pile becomes a target the advocate can be combined with to eat it.
            AddAction(ObjectType.Advocate, pile, AdvocateCollectRoutine);
        }
        
        AddAction(ObjectType.Player, ObjectType.Advocate, AdvocateInteraction, true);

        StartFollow(ObjectType.Advocate);
    }
    
    private void AdvocateInteraction() => StartCoroutine(Dialogue("AdvocateLawMidAll"));

    private IEnumerator AdvocateCollectRoutine(DraggableObject advocate, DraggableObject pile)
    {
        // The pile is locked and its tweens are killed so a drag or return tween cannot fight the
        // flight into the advocate.
        pile.DontReturnOnDeselect = true;
        pile.SetEnabled(false);
        pile.transform.DOKill();
        pile.ReturnToDefaultParent();
        Vector3 moveTargetOffset = new Vector3(0, 0.5f, 0);

        // Spin and shrink run alongside the move, and the scale reaches zero at 0.25 s, shortly
        // after the 0.2 s move ends.
        pile.transform.DORotate(Random.onUnitSphere * 180, .28f);
        pile.transform.DOScale(0, 0.1f).SetDelay(0.15f).SetEase(Ease.InCubic);

        _manager.SoundManager.PlaySound(SoundRef.Law.L_O_Paper_eat);
        yield return pile.transform.DOLocalMove(advocate.transform.localPosition + moveTargetOffset, 0.2f).SetEase(Ease.InOutQuad).WaitForCompletion();
        // Counted only after the pile arrives, so the growth step below uses the updated total.
        _collected++;

        advocate.PlayAnimation(AnimatorTrigger.EatTrigger);
        // For example, with 12 piles and 6 eaten, the scale is Lerp(1, 1.75, 0.5) = 1.375, and
        // with all 12 eaten it is 1.75.
        var newScale = Mathf.Lerp(1f, FinalScale, (float)_collected / Piles.Length);
        yield return advocate.transform.DOScale(newScale, 0.5f).SetEase(Ease.InOutElastic).WaitForCompletion();

        if (_collected >= Piles.Length)
        {
            _allCollected = true;
            ResetActions(ObjectType.Advocate); // Do not let advocate be multiple times scaled down 
            AddPlayerDialog(ObjectType.Advocate, "AdvocateLawEnd", EndScene);
        }

        // The pile is hidden only after the growth tween finishes.
        pile.gameObject.SetActive(false);

        // From the sixth pile on, Mid is set on every collection, and from the twelfth on, Big and
        // an animation speed of 0.8 are also set; this happens even after the end dialog is
        // queued.
        if (_collected > 5)
        {
            _manager.GetObjectByType(ObjectType.Advocate).GetComponentInChildren<StepSignalHandler>().Mid = true;
        }
        if (_collected > 11)
        {
            _manager.GetObjectByType(ObjectType.Advocate).GetComponentInChildren<StepSignalHandler>().Big = true;
            _manager.GetObjectByType(ObjectType.Advocate).GetComponent<FollowerObject>().AnimSpeed = 0.8f;
        }
    }

    private IEnumerator EndScene()
    {
        // The advocate sinks to local y = -5, but this routine does not wait for the tween.
        DraggableObject advocate = _manager.GetObjectByType(ObjectType.Advocate);
        Transform advocateTransform = advocate.transform;
        Vector3 localPos = advocateTransform.localPosition;
        localPos.y = -5f;
        advocateTransform.DOLocalMove(localPos, .9f).SetEase(Ease.InQuart).SetDelay(0.05f);
        advocate.PlayAnimation(AnimatorTrigger.FloatTrigger);

        // Reparenting to the player's parent puts the effect in the same local space as both
        // characters. The position is read in the same frame the delayed sink starts, so the hole
        // sits midway between the advocate's starting spot and the player, 0.01 above the floor.
        HoleEffect.transform.parent = Player.transform.parent;
        HoleEffect.transform.localPosition =
            (advocateTransform.localPosition + Player.transform.localPosition) / 2 + Vector3.up * 0.01f;
        HoleEffect.gameObject.SetActive(true);
        HoleEffect.Play();

        yield return FallThroughFloor();
        yield return new WaitForSeconds(2f);

        // The ending type is stored statically before the scene load so the CrazyTown director can
        // read it.
        CrazyTownDirector.EndingType = EndingType.AdvocateLaw;
        SceneManager.LoadScene("CrazyTown");
    }
}
