/*
 * Drops a list of objects onto a stage one after another, each falling from above, walking to its
 * target snap point and settling there. Run builds one coroutine per DropInfo with a cumulative
 * delay and yields on all of them together.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using static UnityEngine.GraphicsBuffer;

[System.Serializable]
public class DropInfo
{
    public DraggableObject Object;
    public SnapPoint TargetPoint;
    public DraggableObject OnArriveActivate = null;
    public bool Hidden = false;
    public bool Draggable = true;
}

public class PeriodicallyDropObjects : MonoBehaviour
{
    public StageName StageName;

    public float WalkSpeed = 6f;
    public float FallSpeed = 2f;

    public float ZPos = -2f;

    public List<DropInfo> DropInfos;

    public float MinDelayBetweenDrops;
    public float MaxDelayBetweenDrops;

    public GameObject PuffParticlesPrefab;

    /// <summary>
    /// Spawn position relative to the stage, 4 units up at ZPos; both fields are set in Run before
    /// any AnimateObj reads them.
    /// </summary>
    Vector3 _spawnOffset;
    Stage _stage;
    
    public System.Collections.IEnumerator Run()
    {
        _stage = GameManager.Instance.GetStageByName(StageName);

        _spawnOffset = new Vector3(0, 4f, ZPos);
        List<System.Collections.IEnumerator> coroutines = new List<System.Collections.IEnumerator>();

        // slow at the beginning and the end but a little bit faster in the middle
        float offset = 0;
        for (int j = 0; j < DropInfos.Count; j++)
        {
            // p rises from 0 at the first drop towards the middle and falls back at the last; with
            // 5 drops, j = 0..4 give 0, 0.4, 0.8, 0.4, 0. Pow 0.6 lifts small values, and the
            // delay lerps from MaxDelayBetweenDrops at p = 0 toward MinDelayBetweenDrops at p = 1.
            float p = (j > DropInfos.Count / 2 ? DropInfos.Count - 1 - j : j) / (DropInfos.Count / 2f);
            p = Mathf.Pow(p, 0.6f);
            float dropDelay = Mathf.Lerp(MaxDelayBetweenDrops, MinDelayBetweenDrops, p);

            // Delays accumulate, so each coroutine receives an absolute offset rather than a gap
            // from the previous drop.
            offset += dropDelay;
            coroutines.Add(AnimateObj(DropInfos[j], offset));
        }

        yield return this.WaitForAllCoroutines(coroutines);
    }

    System.Collections.IEnumerator AnimateObj(DropInfo dropInfo, float dropDelay)
    {
        yield return new WaitForSeconds(dropDelay);

        var obj = dropInfo.Object;

        obj.transform.parent = _stage.transform;
        // Spawns within a quarter of the stage width either side of the stage centre, active but
        // disabled during the fall.
        obj.transform.position = _stage.transform.position + _spawnOffset + Vector3.right * UnityEngine.Random.Range(-_stage.Width / 4f, _stage.Width / 4f);
        obj.gameObject.SetActive(true);
        obj.SetEnabled(false);

        GameManager.Instance.SoundManager.PlaySound(SoundRef.Advocate.A_O_LittleLawyer_drop);

        // start
        float dropTime = _spawnOffset.y / FallSpeed;
        obj.transform.DOLocalMoveY(0, dropTime).SetEase(Ease.Linear);

        yield return new WaitForSeconds(0.2f);

        obj.PlayAnimation(AnimatorTrigger.LandTrigger);

        // wait until close to ground
        yield return new WaitForSeconds(dropTime - 0.2f);

        // jump down to point
        SnapPoint targetPoint = dropInfo.TargetPoint;

        // The walk target keeps the snap point's x but stays on the ground at ZPos.
        var localHorzPoint = targetPoint.transform.localPosition;
        localHorzPoint.z = ZPos;
        localHorzPoint.y = 0;

        obj.transform.parent = targetPoint.Stage.transform;
        yield return obj.WalkTo(targetPoint.Stage, localHorzPoint, WalkSpeed);

        if (dropInfo.Hidden)
        {
            var ps = Instantiate(PuffParticlesPrefab, obj.transform.parent);
            ps.transform.localPosition = obj.transform.localPosition + Vector3.down * 0.2f;
        }

        // Shrinks to zero, jumps to the exact snap point position, then grows back, each over 0.1
        // s, so the jump is not seen.
        var originalScale = obj.transform.localScale;
        obj.transform.DOScale(0, 0.1f);
        yield return new WaitForSeconds(0.1f);

        // hide for show transition
        obj.transform.localPosition = targetPoint.transform.localPosition;
        obj.transform.DOScale(originalScale, 0.1f);
        yield return new WaitForSeconds(0.1f);

        obj.transform.rotation = targetPoint.transform.rotation; // take the rotation from the model

        // Records the settled pose once the object has reached its point.
        obj.SaveTransform();

        obj.SetEnabled(true);
        if (dropInfo.OnArriveActivate != null)
            dropInfo.OnArriveActivate.SetEnabled(true);

            // Hidden objects end inactive; the final enabled state follows DropInfo.Draggable.
            obj.gameObject.SetActive(!dropInfo.Hidden); // hidden until the end
        obj.SetEnabled(dropInfo.Draggable);
    }
}
