/*
 * Shows Yarn's choices on a fixed pool of OptionsBubble objects, stacks them beside the speaking
 * character, and reports the chosen index back to the runner. ShowOptions wires the bubbles and
 * SetPosition places them, in that order; SetPosition also stores the camera, canvas and character
 * position that the selection animation reuses. On selection every active bubble loses its
 * listeners and the others fade out. The chosen one either fades after a delay (choice nodes) or
 * flies to the character and waits for one more click before the runner is told.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Yarn.Unity;

public class OptionsManager : MonoBehaviour
{
    public OptionsBubble[] Options;
    public Vector2 OptionsOffset = new Vector2(0.5f, -0.5f);

    private Action<int> _onOptionSelected;
    private Vector3 _currentCharPos;
    private Camera _camera;
    private Canvas _canvas;
    private GameObject _tutorialIcon;

    /// <summary>
    /// All bubbles start hidden until ShowOptions activates them.
    /// </summary>
    private void Start()
    {
        foreach (var option in Options)
        {
            option.gameObject.SetActive(false);
        }
    }

    private void SelectedOption(int optionId, bool isInChoiceMode)
    {
        foreach (var option in Options)
        {
            if (!option.gameObject.activeSelf) continue;

            // Removing listeners from every visible option prevents a second selection while the
            // animations run.
            option.OnClickEvent.RemoveAllListeners();

            if (option != Options[optionId])
            {
                option.AnimOut();
                continue;
            }

            StartCoroutine(AnimSelectedOptionRoutine(option, optionId, isInChoiceMode));
        }

    }

    private IEnumerator AnimSelectedOptionRoutine(OptionsBubble option, int optionId, bool isInChoiceMode)
    {
        SoundManager sounds = GameManager.Instance.SoundManager;
        sounds.PlaySound(SoundRef.UI.UI_O_Bubble_click);
        
        if (isInChoiceMode)
        {
            yield return new WaitForSeconds(0.4f);
            option.AnimOut();
            // In choice mode the runner hears of the choice about 0.4 s after the click.
            _onOptionSelected(optionId);

            yield break;
        }
        
        option.FinalAnimTo(_currentCharPos, _camera, _canvas);
        yield return new WaitForSeconds(0.4f);
        // Any Space or left click now confirms; the chosen bubble stays on screen until the next
        // HideAllOptions.
        option.CatchAllClicks = true;
        
        option.OnClickEvent.AddListener(() =>
        {
            sounds.PlaySound(SoundRef.UI.UI_O_Bubble_click);
            _onOptionSelected(optionId);
        });
        
        if (SpeechBubble.ShowTutorial)
        {
            var clickIcon = Instantiate(GameManager.Instance.PrologueManager.ClickIconPrefab, option.transform);
            _tutorialIcon = clickIcon.gameObject;
            var rectTrans = _tutorialIcon.GetComponent<RectTransform>();
            // Places the icon near the bubble's right edge; the extra listener removes it on the
            // confirming click.
            rectTrans.anchoredPosition = new Vector2(option.Size.x / 2f - 20, -30);
            option.OnClickEvent.AddListener(() =>
            {
                clickIcon.DestroySelf();
            });
        }
    }

    public void ShowOptions(DialogueOption[] dialogueOptions, System.Action<int> onOptionSelected, bool isInChoiceMode)
    {
        // Extra options are only logged; the loop below shows the first Options.Length of them.
        if (dialogueOptions.Length > Options.Length)
        {
            Debug.LogError("Too many options " + dialogueOptions.Length);
        }

        if (isInChoiceMode)
        {
            GameManager.Instance.SoundManager.PlaySound(SoundRef.General.G_MO_decisionpoint);
        }

        // Clears listeners and layout left from the previous set before new ones are added.
        HideAllOptions();
        _onOptionSelected = onOptionSelected;

        for (int i = 0; i < dialogueOptions.Length && i < Options.Length; i++)
        {
            LocalizedLine line = dialogueOptions[i].Line;
            var option = Options[i];
            option.gameObject.SetActive(true);
            
            // Copied per iteration so each listener reports its own index.
            int id = i;
            option.OnClickEvent.AddListener(() => SelectedOption(id, isInChoiceMode));
            var targetText = Utility.GetTextClean(line.TextWithoutCharacterName.Text);
            option.SetText(targetText);
        }
    }

    public void SetPosition(Vector3 position, Camera cam, Canvas canvas)
    {
        _camera = cam;
        _canvas = canvas;

        _currentCharPos = position;
        var offset = OptionsOffset;

        // The option column goes to the left of characters whose world x is above 0.3, and the
        // horizontal offset is mirrored to match.
        var alignLeft = position.x > 0.3f;
        if (alignLeft)
        {
            offset.x = -offset.x;
        }

        position += (Vector3)offset;

        var vertOffset = 0f;

        for (int i = 0; i < Options.Length; i++)
        {
            var option = Options[i];

            if (!option.gameObject.activeSelf) continue;

            // Offsets accumulate down the column: options 80 and 60 units tall get offsets of 110
            // and 200, each already counting its own height.
            vertOffset += option.Size.y + 30f;
            
            option.SetPosition(position, cam, canvas, vertOffset, alignLeft);
        }
    }

    private void OnDrawGizmos()
    {
        // Editor aid: draws a small red cube at each option's position.
        Gizmos.color = Color.red;
        for (int i = 0; i < Options.Length; i++)
        {
            Gizmos.DrawCube(Options[i].transform.position, 0.05f * Vector3.one);
        }
    }

    public void HideAllOptions()
    {
        foreach (var opt in Options)
        {
            // Restores the layout cached by OptionsBubble.Init, then deactivates.
            opt.ResetPosition();
            opt.OnClickEvent.RemoveAllListeners();
            opt.gameObject.SetActive(false);
        }
    }
}
