/*
 * Switches its own GameObject off on enable whenever the quality level is above 0.
 */
using UnityEngine;

public class DisableForQuality : MonoBehaviour
{
    void OnEnable()
    {
        if (QualitySettings.GetQualityLevel() > 0)
        {
            gameObject.SetActive(false);
        }
    }
}
