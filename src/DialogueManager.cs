/*
 * Acts as a Yarn dialogue view: each line from the runner becomes a speech bubble placed over the
 * speaking character, and each option set goes to OptionsManager, placed at the first option's
 * speaker. Init must run before any dialogue, since it resolves the runner, canvas, options
 * manager and character list that every callback uses. StartDialogue wraps a whole node run with
 * camera changes, and the _inDialog flag lets a dialogue started right after another keep the
 * dialogue camera. Bubbles from nodes tagged as choices are parked in _savedBubble and removed by
 * the next line or at dialogue end.
 */
using System.Collections;
using System.Collections.Generic;
using Animancer;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Yarn.Unity;

// Contains and controls Yarn dialog stuff, and handles over
// to character manager to animate character

public class DialogueManager : DialogueViewBase
{
    public DialogueRunner DialogueRunner;
    public DialogueCharacterList Characters;

    public GameObject SpeechBubblePrefab;
    
    public CameraAngle DialogCameraStyle { get; set; } = CameraAngle.Dialogue;

    private StageManager _stageManager;
    private GameManager _gameManager;
    private Camera _camera;

    /// <summary>
    /// Only read by DialogueStarted, which logs but does not stop a dialogue begun before Init.
    /// </summary>
    private bool _initialized = false;

    private Color _textColorClear;

    private Canvas _canvas;

    private OptionsManager _options;

    private const string ChoiceTag = "#choice";
    /// <summary>
    /// Bubble kept on screen after its click because its node is a choice node; RunLine and
    /// DialogueComplete fade it out and clear it.
    /// </summary>
    private SpeechBubble _savedBubble;

    /// <summary>
    /// True from the start of StartDialogue until its closing delay; DialogCamGracePeriod checks it
    /// to cancel the return to the default camera.
    /// </summary>
    private bool _inDialog;
    
    public void Init(GameManager gameManager)
    {
        _gameManager = gameManager;
        _camera = Camera.main;
        // Falls back to a DialogueRunner on the same GameObject; without one every later callback
        // would fail, so it throws here instead.
        if (DialogueRunner == null)
        {
            DialogueRunner = GetComponent<DialogueRunner>();
            if (DialogueRunner == null)
            {
                throw new UnassignedReferenceException("Missing DialogueRunner");
            }
        }

        _initialized = true;

        _canvas = GetComponentInParent<Canvas>();
        _options = GetComponentInChildren<OptionsManager>();
        
        Characters.Init(_gameManager);
    }

    public override void DialogueStarted()
    {
        if (!_initialized)
        {
            Debug.LogError("Dialog started before manager initialized");
        }
    }


    public override void RunOptions(DialogueOption[] dialogueOptions, System.Action<int> onOptionSelected)
    {
        // select the Character based on dialog option
        string name = dialogueOptions[0].Line.CharacterName;

        // Options are assumed non-empty; the first option's speaker decides where the whole option
        // group is placed.
        Vector3 charPos = Characters.GetPosition(name);

        // ShowOptions must come before SetPosition, because positioning reads each option's size
        // from SetText and skips inactive options.
        _options.ShowOptions(dialogueOptions, onOptionSelected, IsChoiceNode());
        _options.SetPosition(charPos, _camera, _canvas);
    }

    public override void RunLine(LocalizedLine dialogueLine, System.Action onDialogueLineFinished)
    {
        _options.HideAllOptions();
        
        // A bubble kept from a choice node stays until the next line replaces it.
        if (_savedBubble != null)
        {
            _savedBubble.AnimOut();
            _savedBubble = null;
        }
        

        // clean up text line
        string text = Utility.GetTextClean(dialogueLine.TextWithoutCharacterName.Text);
        string charName = dialogueLine.CharacterName;
        var bubbleObj = Instantiate(SpeechBubblePrefab, transform);
        SpeechBubble speechBubble = bubbleObj.GetComponent<SpeechBubble>();
        
        speechBubble.SetText(text);

        // Evaluated now, while the current node is the one that produced this line, and captured
        // for the click handler.
        var keepbubble = IsChoiceNode();
        speechBubble.OnClickEvent.AddListener(() =>
        {
            _gameManager.SoundManager.PlaySound(SoundRef.UI.UI_O_Bubble_click);
            if (!keepbubble)
            {
                speechBubble.AnimOut();
            }
            else
            {
                _savedBubble = speechBubble;
            }
            
            // Listeners are removed so a second click or key press cannot advance the dialogue
            // twice for one line.
            speechBubble.OnClickEvent.RemoveAllListeners();
            onDialogueLineFinished.Invoke();
        });

        Vector3 charPos = Characters.GetPosition(charName);
        speechBubble.SetPosition(charPos, _camera, _canvas);
        speechBubble.AnimIn();

        // About one line in five also plays an idle variation on the speaker; the warning path
        // returns early, but the bubble is already shown.
        if (Random.value < 0.2f)
        {
            var draggable = Characters.GetDraggable(charName);
            if (draggable == null)
            {
                Debug.LogWarning("char not found:" + charName);
                return;
            }

            // keep guards still
            if (draggable.ObjectType == ObjectType.Guard1 || draggable.ObjectType == ObjectType.Guard2)
            {
                draggable.PlayAnimation(AnimatorTrigger.Idle2Trigger);
                return;
            }

            // Other characters pick Idle2 or Idle3 with equal odds.
            draggable.PlayAnimation(Random.value > 0.5f ? AnimatorTrigger.Idle2Trigger : AnimatorTrigger.Idle3Trigger);
        }
    }

    private bool IsChoiceNode()
    {
        var tags = DialogueRunner.Dialogue.GetTagsForNode(DialogueRunner.CurrentNodeName);
        // Exact, case-sensitive match against ChoiceTag; a node with no tags counts as not a
        // choice.
        if (tags == null) return false;
        foreach (var tag in tags)
        {
            if (tag == ChoiceTag) return true;
        }

        return false;
    }

    public override void InterruptLine(LocalizedLine dialogueLine, System.Action onDialogueLineFinished)
    {

        // Lines finish only through the bubble click handler in RunLine, so interruption and
        // dismissal just report completion at once.
        onDialogueLineFinished?.Invoke();
    }

    public override void DismissLine(System.Action onDismissalComplete)
    {
        onDismissalComplete?.Invoke();

    }


    public override void DialogueComplete()
    {
        _options.HideAllOptions();
        
        if (_savedBubble != null)
        {
            _savedBubble.AnimOut();
            _savedBubble = null;
        }
    }

    public IEnumerator StartDialogue(string nodeName)
    {
        _inDialog = true;
        
        _gameManager.Camera.ChangeCameraAngle(DialogCameraStyle);       
        
        yield return new WaitForSeconds(0.3f);

        Debug.Log("starting " + nodeName);

        // Stopping first lets a new node start even if the runner is still in another one.
        DialogueRunner.Stop();
        DialogueRunner.StartDialogue(nodeName);
        // Waits for the runner's completion event, then a short delay before the camera may go
        // back.
        yield return Utility.WaitUntilEvent(DialogueRunner.onDialogueComplete);

        yield return new WaitForSeconds(0.3f);
        _inDialog = false;
        StartCoroutine(DialogCamGracePeriod());
    }

    private IEnumerator DialogCamGracePeriod()
    {
        float t = 0f;
        // Roughly 0.2 seconds of frames; if StartDialogue sets _inDialog again in that time, the
        // camera stays on the dialogue angle.
        while (t < 0.2f)
        {
            t += Time.deltaTime;
            yield return null;
            if (_inDialog)
            {
                yield break;
            }
        }
        
        _gameManager.Camera.ChangeCameraAngle(CameraAngle.Default);
        yield return new WaitForSeconds(0.3f);
    }

    public void ShowFlavourText(string text)
    {
        string textCleaned = Utility.GetTextClean(text);
        var bubbleObj = Instantiate(SpeechBubblePrefab, transform);
        SpeechBubble speechBubble = bubbleObj.GetComponent<SpeechBubble>();
        speechBubble.SetPositionFlavour();
        speechBubble.SetText(textCleaned);

        // Display time grows with text length: 1.2 s plus one second per 35 characters, so a
        // 70-character line stays 3.2 s.
        var time = 1.2f + textCleaned.Length / 35f;
        // Run on the bubble rather than the manager, so the routine is tied to the bubble's
        // lifetime.
        speechBubble.StartCoroutine(FlavourBubbleRoutine(speechBubble, time));
    }


    private IEnumerator FlavourBubbleRoutine(SpeechBubble speechBubble, float time = 2f)
    {
        speechBubble.AnimIn();

        yield return new WaitForSeconds(time);

        speechBubble.AnimOut();
    }
}
