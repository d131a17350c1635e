/*
 * Runs the last escape stage on Law2. Paper piles drop in one at a time, and each pile brought to
 * Lenka is eaten and makes her bigger. Once nearly all piles are eaten, talking to her plays the
 * ending, which sinks her and the player through the floor and loads LenkaDecision. _collected
 * sets her scale and the Mid and Big flags on her StepSignalHandler, and _allCollected decides
 * which dialog LenkaInteraction plays. FinalScale is public so LenkaDecisionDirector can start
 * Lenka at the same size.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LenkaEscapeEndDirector : Director
{
    [Header("Piles")]
    public DraggableObject[] Piles;

    private int _collected;
    private bool _allCollected;
    public const float FinalScale = 1.75f;
    public ParticleSystem HoleEffect;
    
    public override IEnumerator Run()
    {
        _stageManager.SetStages(new[] {StageName.Law2},
            StageAnimType.None);
        _stageManager.ActivateStage(StageName.Law2);
        _manager.SoundManager.StartMusic();
        yield return _manager.PrologueManager.FallIn(StageName.Law2);
        ResumeInteraction();
        yield return new WaitForSeconds(1f);
        yield return FallFromAbove(ObjectType.Lenka, StageName.Law2);
        AddPlayerDialog(ObjectType.Lenka, "LenkaEscape3", AfterIntroDialog, false);
    }

    private IEnumerator AfterIntroDialog()
    {
        _stageManager.SetStages(
            new[] { StageName.Law3, StageName.Law2, StageName.Law1 },
            StageAnimType.AnimBothSides);
        yield return null;
        ResumeInteraction();
        foreach (var pile in Piles)
        {
            // A random 0.1–0.8s pause before each pile staggers their falls.
            yield return new WaitForSeconds(Random.Range(0.1f, 0.8f));
            pile.PlayAnimation(AnimatorTrigger.FallTrigger);
            var signalHandler = pile.GetComponentInChildren<AnimationSignalHandler>();
            _manager.SoundManager.PlaySound(SoundRef.Law.L_O_Paper_land, pile.transform);
            // When the pile's animation sends its signal, the pile's particle child is activated,
            // even if it starts inactive.
            signalHandler.OnSignal.AddListener(()=>pile.GetComponentInChildren<ParticleSystem>(true).gameObject.SetActive(true));
            AddAction(ObjectType.Lenka, pile, LenkaCollectRoutine, false);
        }
        AddAction(ObjectType.Player, ObjectType.Lenka, LenkaInteraction, true);
        StartFollow(ObjectType.Lenka);
    }

    private void LenkaInteraction()
    {
        if (_allCollected)
        {
            StartCoroutine(Dialogue("LenkaEscapeEnd", EndScene));
            return;
        }
        // Before any pile is eaten the intro dialog repeats; after that, LenkaEscape4 plays.
        StartCoroutine(Dialogue(_collected > 0 ? "LenkaEscape4" : "LenkaEscape3"));
    }
    
    private IEnumerator LenkaCollectRoutine(DraggableObject lenka, DraggableObject pile)
    {
        // The pile is released from dragging and its tweens are killed so nothing fights the eat
        // animation.
        pile.DontReturnOnDeselect = true;
        pile.SetEnabled(false);
        pile.transform.DOKill();
        pile.ReturnToDefaultParent();

        var up = new Vector3(0f, 0.5f, 0f);
        pile.transform.DORotate(Random.onUnitSphere * 180f, 0.28f);
        lenka.PlayAnimation(AnimatorTrigger.EatTrigger);
        pile.transform.DOScale(0f, 0.1f).SetDelay(0.15f).SetEase(Ease.InCubic);
        _manager.SoundManager.PlaySound(SoundRef.Law.L_O_Paper_eat, null);
        yield return pile.transform
                        .DOLocalMove(lenka.transform.localPosition + up, 0.2f)
                        .SetEase(Ease.InOutQuad).WaitForCompletion();
        _collected++;
        // Scale runs from 1 up to FinalScale as piles are eaten; with 12 piles, 6 eaten gives t =
        // 0.5 and scale 1.375, and all 12 give 1.75.
        float scaleToSet = Mathf.Lerp(1f, FinalScale, (float)_collected / Piles.Length);
        yield return lenka.transform.DOScale(scaleToSet, 0.5f).SetEase(Ease.InOutElastic)
            .WaitForCompletion();
        // This flag turns on one pile before the last; with 12 piles it is set after the 11th.
        if (_collected >= Piles.Length - 1)
        {
            _allCollected = true;
        }

        pile.gameObject.SetActive(false);
        // These thresholds are fixed counts, not tied to Piles.Length: Mid after the 6th pile, Big
        // and AnimSpeed 0.8 after the 12th.
        if (_collected > 5)
        {
            _manager.GetObjectByType(ObjectType.Lenka)
                .GetComponentInChildren<StepSignalHandler>().Mid = true;
        }

        if (_collected > 11)
        {
            _manager.GetObjectByType(ObjectType.Lenka)
                .GetComponentInChildren<StepSignalHandler>().Big = true;
            _manager.GetObjectByType(ObjectType.Lenka)
                .GetComponent<FollowerObject>().AnimSpeed = 0.8f;
        }
    }

    private IEnumerator EndScene()
    {
        var lenka = _manager.GetObjectByType(ObjectType.Lenka);
        var lenkaTransform = lenka.transform;
        var localPos = lenkaTransform.localPosition;
        localPos.y = -5;
        // Not yielded; Lenka sinks to local y −5 over 0.9s while the rest of the routine runs.
        lenkaTransform.DOLocalMove(localPos, 0.9f).SetEase(Ease.InQuart).SetDelay(0.05f);
        lenka.PlayAnimation(AnimatorTrigger.FloatTrigger);
        HoleEffect.transform.parent = Player.transform.parent;
        // Read before the delayed tween moves Lenka, so the hole sits midway between her starting
        // point and the player, raised 0.01 above it.
        HoleEffect.transform.localPosition = (lenkaTransform.localPosition + Player.transform.localPosition) / 2 + Vector3.up*0.01f;
        HoleEffect.gameObject.SetActive(true);
        HoleEffect.Play();
        yield return FallThroughFloor();
        yield return new WaitForSeconds(2f);
        SceneManager.LoadScene("LenkaDecision");
    }
    
}
