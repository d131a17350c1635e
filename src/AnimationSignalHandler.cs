using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Raises OnSignal when its animation calls Signal from an animation event.
/// </summary>
public class AnimationSignalHandler : MonoBehaviour
{
    public UnityEvent OnSignal;

    public void Signal()
    {
        OnSignal.Invoke();
    }
}
