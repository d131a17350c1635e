/*
 * A spot on a stage that takes an object of the given type. Init must set the stage before
 * snapping, because snapping reparents under it.
 */
using UnityEngine;

public class SnapPoint : MonoBehaviour {
    public ObjectType ObjectType = ObjectType.Player;

    public Stage Stage { get; private set; }

    public void Init(Stage stage) {
        Stage = stage;
    }

    public void SnapToPoint(DraggableObject obj, float snapTime = 0.2f) {
        obj.transform.parent = Stage.transform;
        obj.SnapTo(this, transform.localRotation, snapTime);
    }

}
