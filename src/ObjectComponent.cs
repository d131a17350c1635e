/*
 * Abstract component base that stores the StageManager given to Init for subclasses. It is marked
 * obsolete.
 */
using UnityEngine;

[System.Obsolete()]
public abstract class ObjectComponent : MonoBehaviour
{
    protected StageManager StageManager;

    public virtual void Init(StageManager stageManager)
    {
        StageManager = stageManager;
    }
}
