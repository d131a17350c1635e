/*
 * Walks its object to its snap point on whichever stage becomes active. Init must run before
 * StartFollowing, which enables the component so Update runs. Update notices a stage change, stops
 * any walk in progress, and starts WalkRoutine. WalkRoutine changes the animator speed around
 * DraggableObject.WalkTo and saves the transform at the end.
 */
using System.Collections;
using UnityEngine;

public class FollowerObject : MonoBehaviour
{
    private ObjectType _objectType;
    private Animator _animator;

    public float Speed = 2f;
    public float AnimSpeed = 1.4f;
    
    private DraggableObject _draggable;

    private GameManager _gameManager;
    private StageManager _stageManager;
    
    private Stage _targetStage;
    private bool _inited;
    private float _originalAnimSpeed = 1f;


    /// <summary>
    /// Runs once. DraggableObject.Init calls it, and repeat calls are ignored.
    /// </summary>
    public void Init(GameManager gameManager)
    {
        if(_inited)
            return;
        _gameManager = gameManager;
        _stageManager = _gameManager.StageManager;

        _draggable = GetComponent<DraggableObject>();
        _inited = true;
    }

    public void StartFollowing() {
        enabled = true;
        // Starts from the stage under the current position, so no walk begins until the active
        // stage differs from it.
        _targetStage = _gameManager.GetStageByName(_stageManager.GetStageForPosition(transform.position));
    }

    public void StopFollowing() {
        enabled = false;
        StopAllCoroutines();
        _draggable.Animator.speed = _originalAnimSpeed;
    }

    private void Update() {
        // Acts only when the active stage changed since the last walk started.
        if (_stageManager.ActiveStage == _targetStage)
            return;
        if (_draggable.WalkInProgress) {
            StopAllCoroutines();
            _draggable.StopWalk();
            // The stopped routine never restored the animator speed, so it is restored here, as in
            // StopFollowing.
            _draggable.Animator.speed = _originalAnimSpeed;
        }
        _targetStage = _stageManager.ActiveStage;

        var snapPoint = _targetStage.GetSnapPointByCharacter(_draggable.ObjectType);

        StartCoroutine(WalkRoutine(snapPoint));
    }

    private IEnumerator WalkRoutine(SnapPoint targetPoint)
    {
        // After a 1-second delay, the snap point's rotation becomes the default rotation, which
        // the walk's final turn uses.
        StartCoroutine(SetRotationRoutine(targetPoint.transform.localRotation));
        _originalAnimSpeed = _draggable.Animator.speed;
        // Animator runs at AnimSpeed when Speed exceeds 1; if the routine is stopped, Update
        // restores it.
        _draggable.Animator.speed = Speed > 1 ? AnimSpeed : 1f;
        yield return _draggable.WalkTo(_stageManager.ActiveStage, targetPoint.transform.localPosition, Speed);
        _draggable.Animator.speed = _originalAnimSpeed;
        // After the walk, the reached spot becomes the saved default transform.
        _draggable.SaveTransform();
    }

    private IEnumerator SetRotationRoutine(Quaternion targetPointRotation)
    {
        yield return new WaitForSeconds(1f);
        _draggable.DefaultRotation = targetPointRotation;
    }
}
