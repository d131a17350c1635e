/*
 * Quality menu whose three buttons map onto two quality levels plus a static post-processing flag.
 * High is level 0, while Medium and Low share level 1 and differ only in the flag. The chosen
 * option's button is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsManager : MonoBehaviour {
   public Button HighButton;
   public Button LowButton;
   public Button MediumButton;

   public static bool EnablePostProcess = true;

   /// <summary>
   /// Restores the button state from the current settings. Any combination other than level 0 with
   /// post-processing, or level 1 without it, falls back to Medium, which rewrites both values.
   /// </summary>
   void OnEnable() {
      var qualityLevel = QualitySettings.GetQualityLevel();
      Debug.Log("kvalita " + qualityLevel);
      
      if (qualityLevel == 0 && EnablePostProcess) {
         SetHigh();
      } else if (qualityLevel == 1 && !EnablePostProcess) {
         SetLow();
      } else {
         SetMedium();
      }
   }


   public void SetHigh() {
      SetQuality(0);
      HighButton.interactable = false;
      MediumButton.interactable = true;
      LowButton.interactable = true;
      EnablePostProcess = true;
   }


   public void SetMedium() {
      SetQuality(1);
      HighButton.interactable = true;
      MediumButton.interactable = false;
      LowButton.interactable = true;
      EnablePostProcess = true;
   }


   public void SetLow() {
      SetQuality(1);
      HighButton.interactable = true;
      MediumButton.interactable = true;
      LowButton.interactable = false;
      EnablePostProcess = false;
   }

   public void SetQuality(int qualityIndex) {
      QualitySettings.SetQualityLevel(qualityIndex);
   }
}
