/*
 * Runs a tutorial in steps. Each AdvanceTutorial call plays the next part: it highlights the
 * part's object, then shows its lines one by one, each waiting for a tap or click.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

[Serializable]
public class TutorialPart
{
    public string[] Text;
    public DraggableObject ObjectToHighlight;
}

/// <summary>
/// _currentPart must index a valid entry in Parts when AdvanceTutorial is called.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public StageManager StageManager;
    public TextMeshProUGUI TutorialText;
    public TutorialPart[] Parts;
    private int _currentPart;

    public void AdvanceTutorial()
    {
        StartCoroutine(AdvanceTutorialCo());
    }

    private IEnumerator AdvanceTutorialCo()
    {
        var part = Parts[_currentPart];
        if (part.ObjectToHighlight != null)
        {
            // A low glow is requested on the object for 10 before any of the part's text appears.
            part.ObjectToHighlight.SetGlow(GlowStrength.Low, 10f);
        }

        foreach (var text in part.Text)
        {
            TutorialText.text = text;
            yield return new WaitUntil(GetTapInput);
        }

        // The index moves on only after the last line is tapped through, so a call before then
        // starts the same part again.
        _currentPart++;
    }

    private bool GetTapInput()
    {
        // A tap counts only when exactly one finger is down and it began this frame. With zero or
        // several touches, the left mouse button press is checked instead.
        if (Input.touchCount == 1)
        {
            var touch = Input.touches[0];
            return touch.phase == TouchPhase.Began;
        }

        return Input.GetMouseButtonDown(0);
    }
}
