using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the advocate's animation in the CrazyTown opening, beside his first dialogue there.
/// </summary>
public class CrazyTownAdvocateAnim : MonoBehaviour
{
    public AnimatorTrigger Trigger = AnimatorTrigger.Idle2Trigger;

    /// <summary>
    /// Run starts 2.4 s into PlayConfusionAnim, so the default lands on its camera shake at 3.8 s.
    /// </summary>
    public float Delay = 1.4f;

    public IEnumerator Run()
    {
        yield return new WaitForSeconds(Delay);
        GameManager.Instance.GetObjectByType(ObjectType.Advocate).PlayAnimation(Trigger);
    }
}
