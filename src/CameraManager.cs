using DG.Tweening;
using UnityEngine;

/// <summary>
/// Holds the main camera and the drag camera, moves the main camera between its poses and shakes
/// it.
/// </summary>
public class CameraManager : MonoBehaviour
{
    public Camera Cam;
    public Camera DragCamera;

    /// <summary>
    /// One pose per CameraAngle, in the enum's order.
    /// </summary>
    public Transform[] Poses;

    private Tweener _move, _rotate, _shake;
    private Vector3 _restPosition;
    private bool _moving;

    /// <summary>
    /// The dragged object is projected through the drag camera and its targets through the main
    /// one, so both must see the same view.
    /// </summary>
    public void AlignCamera()
    {
        DragCamera.transform.position = Cam.transform.position;
        DragCamera.transform.rotation = Cam.transform.rotation;
        DragCamera.fieldOfView = Cam.fieldOfView;
    }

    public void ChangeCameraAngle(CameraAngle angle, float time = 0.3f)
    {
        // A running shake would later put the camera back where it started, so it ends first.
        _shake?.Kill(true);
        _move?.Kill();
        _rotate?.Kill();

        var pose = Poses[(int)angle];
        _restPosition = pose.position;
        _moving = true;
        _move = Cam.transform.DOMove(pose.position, time).SetEase(Ease.InOutSine).OnComplete(() => _moving = false);
        _rotate = Cam.transform.DORotateQuaternion(pose.rotation, time).SetEase(Ease.InOutSine);
    }

    public void CameraShake(float duration, float delay, float strength)
    {
        _shake?.Kill(true);
        if (!_moving)
            _restPosition = Cam.transform.position;

        // A shake that began during a move would end where the move was when it began, so it ends
        // at the move's target instead.
        _shake = Cam.transform.DOShakePosition(duration, strength).SetDelay(delay).OnComplete(() =>
        {
            if (!_moving)
                Cam.transform.position = _restPosition;
        });
    }
}
