/*
 * Arranges the visible stages on a horizontal ring that wraps around, and scrolls it by moving
 * every stage rather than the camera. SetupStages must run before anything else to build the name
 * lookup; SetStages then chooses the visible stages, links them as neighbours and sets the ring
 * width. _stageOffset is the only scroll state: MoveStages, CenterCameraOn and its tweens change
 * it, and UpdateStagesToOffset turns it into each stage's world position. Once FlyStagesOut has
 * run, the set _flyingOut flag makes CenterCameraOn do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

public class StageManager : MonoBehaviour
{
    public List<Stage> AllStages;
    public Stage ActiveStage { get; set; }
    private List<Stage> VisibleStages;
    private float LevelWidth { get; set; }

    private float _stageShift;
    private float _stageOffset;
    private Dictionary<StageName, Stage> _stageDict;
    private Tweener _cameraTween;
    private GameManager _gameManager;

    public void SetupStages(GameManager gameManager)
    {
        _gameManager = gameManager;
        FindAllStages();
        foreach (var s in AllStages)
        {
            s.Init(gameManager);
            // Every stage starts inactive; SetStages switches on only the visible ones.
            s.gameObject.SetActive(false);
        }
    }

    private void FindAllStages()
    {
        AllStages = FindObjectsOfType<Stage>(true).ToList();
        _stageDict = new Dictionary<StageName, Stage>();
        foreach (var stage in AllStages)
        {
            // Dictionary.Add throws if two stages in the scene share a StageId.
            _stageDict.Add(stage.StageId, stage);
        }
    }
    
    public void Init()
    {
        UpdateStagesToOffset();
        CenterCameraOn(ActiveStage, 0);
    }
    
    public void CenterCameraOn(Stage s, float tweenTime = .2f)
    {
        if (_flyingOut) return;
        
        StageOffsetToModular();
        
        // Setting _stageOffset to target puts the stage's centre at world x 0. With LevelWidth 30
        // and shift 15, a stage at StageOffset 10 gives target 5, targetR 35 and targetL -25. From
        // offset 28 the distances are 23, 7 and 53, so the tween runs to 35 instead of back to 5,
        // and StageOffsetToModular then wraps the 35 to 5.
        float target = -s.StageOffset + _stageShift;
        float targetR = target + LevelWidth;
        float targetL = target - LevelWidth;

        float d0 = Mathf.Abs(_stageOffset - target);
        float d1 = Mathf.Abs(_stageOffset - targetR);
        float d2 = Mathf.Abs(_stageOffset - targetL);

        if (d0 > d1) {target = targetR;d0 = d1;}
        if (d0 > d2) {target = targetL;}
        
        // A time of zero jumps at once instead of tweening; either way the last move stops.
        _cameraTween?.Kill();
        if (tweenTime == 0)
        {
            _stageOffset = target;
            UpdateStagesToOffset();
        }
        else
        {
            _cameraTween = DOTween.To(()=>_stageOffset, a => _stageOffset = a, target, tweenTime)
                .SetEase(Ease.OutQuad).OnUpdate(UpdateStagesToOffset)
                .OnComplete(StageOffsetToModular);
        }
    }
    
    private void StageOffsetToModular()
    {
        // C# % keeps the sign of the dividend, so 10 ring widths are added first: with LevelWidth
        // 30, -5 becomes 295 % 30 = 25.
        _stageOffset = (_stageOffset + 10 * LevelWidth) % LevelWidth;
    }
    
    public void MoveStages(float offset)
    {
        if (VisibleStages.Count == 1)
        {
            // With a single stage, a move is refused if it would leave the offset more than 2
            // units from half the ring width.
            if (Mathf.Abs(_stageOffset + offset - LevelWidth / 2) > 2) return;
        }
        
        _stageOffset += offset;
        UpdateStagesToOffset();
    }
    
    private void UpdateStagesToOffset()
    {
        foreach (var stage in VisibleStages)
        {
            // The position is (StageOffset + offset, wrapped into 0..LevelWidth) minus the shift.
            // With StageOffset 10, offset 5 and LevelWidth 30, (10 + 5 + 90) % 30 = 15, and 15 −
            // 15 gives x 0.
            stage.transform.position = ( (stage.StageOffset + _stageOffset + 3 *LevelWidth) % LevelWidth - _stageShift)  * Vector3.right;
        }
    }
    
    public bool IsOnPlayersStage(Vector3 position)
    {
        // Falls back to the first visible stage when no stage contains the position; when several
        // contain it, the last one wins.
        Stage onStage = VisibleStages[0];
        foreach (var stage in VisibleStages)
        {
            if (stage.IsPositionOnStage(position)) onStage = stage;
        }
        return ActiveStage == onStage;
    }

    public Stage GetStageByName(StageName stageName)
    {
        return _stageDict[stageName];
    }

    /// <summary>
    /// Set while a neighbour slide-in from SetStages runs and cleared when a slide finishes.
    /// </summary>
    public bool _isInAnim = false;
    
    public void SetStages(StageName[] stagesNames, StageAnimType animType = StageAnimType.None)
    {
        VisibleStages = new List<Stage>();
        foreach (var stage in AllStages)
        {
            // Stages not named are deactivated. Names with no matching stage are logged and
            // skipped, so the visible list can be shorter than the names given.
            if (!stagesNames.Contains(stage.StageId)) stage.gameObject.SetActive(false);
        }

        foreach (var stageName in stagesNames)
        {
            if (!_stageDict.ContainsKey(stageName))
            {
                Debug.LogError("No stage with key " + stageName + " found in the scene");
                continue;
            }

            var stage = _stageDict[stageName];
            VisibleStages.Add(stage);
        }


        LevelWidth = 0;
        for (int i = 0; i < VisibleStages.Count; i++)
        {
            var stage = VisibleStages[i];
            stage.gameObject.SetActive(true);
            // The neighbour links close into a ring: the last stage's next is the first. With one
            // stage, both links point to itself.
            stage.NextStage = i < VisibleStages.Count - 1 ? VisibleStages[i + 1] : VisibleStages[0];
            stage.PrevStage = i > 0 ? VisibleStages[i - 1] : VisibleStages[^1];
            stage.transform.position = i * stage.Width * Vector3.right;
            stage.StageOffset = i * stage.Width;
            LevelWidth += stage.Width;
        }

        if (VisibleStages.Count == 1)
        {
            // A single stage gets a ring three times its width and a starting offset of 9.
            LevelWidth *= 3;
            _stageOffset = 9f;
        }

        if (VisibleStages.Count == 2)
        {
            LevelWidth += .002f;
        }

        // Half the ring width is subtracted from every position so the ring is centred on x 0.
        _stageShift = LevelWidth / 2;
        UpdateStagesToOffset();


        if (animType != StageAnimType.None)
        {
            CenterCameraOn(ActiveStage, 0);
            _gameManager.Camera.CameraShake(.8f,.2f, .05f);
        }

        if (animType == StageAnimType.AnimBothSides || animType == StageAnimType.AnimOnlyRight)
        {
            var nextStage = ActiveStage.NextStage;
            var localPosition = nextStage.transform.localPosition;
            // The neighbour jumps 3 units outward, then eases back over 1 s to the place just
            // computed for it.
            nextStage.transform.localPosition  += Vector3.right * 3;
            _isInAnim = true;
            nextStage.transform.DOLocalMove(localPosition, 1).SetEase(Ease.OutExpo).OnComplete(() => { _isInAnim = false; });
        }
        if (animType == StageAnimType.AnimBothSides || animType == StageAnimType.AnimOnlyLeft)
        {
            var prevStage = ActiveStage.PrevStage;
            var localPosition = prevStage.transform.localPosition;
            prevStage.transform.localPosition  += Vector3.left * 3;
            _isInAnim = true;
            prevStage.transform.DOLocalMove(localPosition, 1).SetEase(Ease.OutExpo).OnComplete(() => { _isInAnim = false; });
        }
        
        if (animType != StageAnimType.None)
        {
            _gameManager.SoundManager.PlaySound(SoundRef.General.G_O_Room_shift, Vector3.zero);
            
        }
    }

    public void ActivateStage(StageName stageName)
    {
        ActiveStage = GetStageByName(stageName);
        // GetStageByName uses the dictionary indexer, which throws on an unknown name before this
        // check is reached.
        if (ActiveStage == null)
        {
            Debug.LogError("Stage not found:" + stageName);
            return;
        }
        ActiveStage.Activate();
        // Init snaps the view to the new active stage at once, with a tween time of 0.
        Init();
    }

    public void PutStagesOut()
    {
        foreach (var stage in VisibleStages)
        {
            var go = stage.gameObject;
            var vec = go.transform.localPosition;
            // Parks every visible stage at local y -20 without animation.
            vec.y = -20;
            go.transform.localPosition = vec;
        }
    }
    
    public IEnumerator FlyStagesOut()
    {
        _gameManager.SoundManager.FadeOutMusic(1f);
        // Nothing in this class resets the flag, so after this call CenterCameraOn returns at
        // once.
        _flyingOut = true;
        foreach (var stage in VisibleStages)
        {
            stage.transform.DOLocalMoveY(15, .9f).SetEase(Ease.InExpo);
        }

        yield return new WaitForSeconds(.9f);
    }
    
    public IEnumerator FlyStagesIn()
    {
        foreach (var stage in VisibleStages)
        {
            var go = stage.gameObject;
            var vec = go.transform.localPosition;
            vec.y = -20;
            go.transform.localPosition = vec;
            // Each stage is first placed at y -20, so the stages rise from there even if they were
            // parked elsewhere.
            go.transform.DOLocalMoveY(0, .7f).SetEase(Ease.OutQuint);
        }

        yield return new WaitForSeconds(.7f);
    }

    public StageName GetObjectStage(DraggableObject d)
    {
        foreach (var s in VisibleStages)
        {
            if (s.Contains(d)) return s.StageId;
        }
        Debug.LogError("object not found on any stage:" + d,d.gameObject);
        // When no visible stage holds the object, an error is logged and ClosetLenka is returned.
        return StageName.ClosetLenka;
    }

    private bool _flyingOut;

    public StageName GetStageForPosition(Vector3 position)
    {
        foreach (var s in VisibleStages)
        {
            if (s.IsPositionOnStage(position)) return s.StageId;
        }
        Debug.LogError("position not found on any stage:" + position);
        // Logs an error and returns Closet when the x lies on no visible stage, including exactly
        // on an edge between stages.
        return StageName.Closet;
    }

    public void AnimNeighbourStagesOut()
    {
        var stage = ActiveStage.NextStage;
        // Slides both neighbours 6 units outward over 1 s without moving them back.
        stage.transform.DOLocalMove(stage.transform.localPosition + Vector3.right * 6, 1)
            .SetEase(Ease.InExpo);

        stage = ActiveStage.PrevStage;
        stage.transform.DOLocalMove(stage.transform.localPosition + Vector3.left * 6, 1)
            .SetEase(Ease.InExpo);
    }
}
