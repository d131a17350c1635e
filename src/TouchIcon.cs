/*
 * Plays a looping pulse on a touch hint: the effect image is reset to full opacity and normal
 * size, then fades out while growing. When the grow tween completes, the pulse restarts, or the
 * object is destroyed if EndAfterCycle is set.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TouchIcon : MonoBehaviour
{
    public Image Icon;
    public Image Effect;
    public bool EndAfterCycle;

    private void Start()
    {
        StartNewEffect();
    }

    private void StartNewEffect()
    {
        // Resetting alpha and scale before each pulse makes every cycle start from the same look.
        Effect.DOKill();
        var fxColor = Effect.color;
        fxColor.a = 1;
        Effect.color = fxColor;
        Effect.transform.localScale = Vector3.one;
        // The fade ends after 1.5 seconds while the scale-up to 5x runs 2 seconds, so the last
        // half second is invisible growth.
        Effect.DOFade(0, 1.5f);
        Effect.transform.DOScale(Vector3.one * 5, 2)
            .SetEase(Ease.OutQuad)
            .OnComplete(OnNewEffectEnd);
    }

    public void DestroySelf()
    {
        // Both the image and transform tweens are killed, so no completion callback fires after
        // destruction.
        Effect.DOKill();
        Effect.transform.DOKill();
        Destroy(gameObject);
    }

    private void OnNewEffectEnd()
    {
        if (EndAfterCycle)
        {
            Destroy(gameObject);
        }
        else
        {
            StartNewEffect();
        }
    }
}
