using System.Collections;
using UnityEngine;

/// <summary>
/// Plays Lenka's animation in the CrazyTown opening, beside her first dialogue there.
/// </summary>
public class CrazyTownLenkaAnim : MonoBehaviour
{
    /// <summary>
    /// Run starts 2.4 s into PlayConfusionAnim, so the animation lands on its camera shake at 3.8 s.
    /// </summary>
    public IEnumerator Run()
    {
        yield return new WaitForSeconds(1.4f);
        GameManager.Instance.GetObjectByType(ObjectType.Lenka).PlayAnimation(AnimatorTrigger.Idle2Trigger);
    }
}
