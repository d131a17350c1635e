using System.Collections;
using UnityEngine;

/// <summary>
/// Plays Lenka's animation in the CrazyTown opening, beside her first dialogue there.
/// </summary>
public class CrazyTownLenkaAnim : MonoBehaviour
{
    public AnimatorTrigger Trigger = AnimatorTrigger.Idle2Trigger;

    /// <summary>
    /// Run starts 2.4 s into PlayConfusionAnim, so the default lands on its camera shake at 3.8 s.
    /// </summary>
    public float Delay = 1.4f;

    public IEnumerator Run()
    {
        yield return new WaitForSeconds(Delay);
        GameManager.Instance.GetObjectByType(ObjectType.Lenka).PlayAnimation(Trigger);
    }
}
