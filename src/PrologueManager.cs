/*
 * Stages the story screens shown before and after play. Prologue shows the player falling while
 * translated text is shown page by page, waits for clicks, then drops the player onto a stage's
 * snap point. FallIn does the same landing without text, and Epilogue pages text while reporting
 * each step to the caller. Every sequence is a coroutine that activates this object and uses the
 * GameManager passed to Init, so Init must run first. Page changes wait on _clicked, which
 * OnPointerClick raises.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;


/// <summary>
/// Derives from Graphic so its rect can receive pointer raycasts. Each click on it fires _clicked,
/// which the text loops wait on.
/// </summary>
public class PrologueManager : Graphic, UnityEngine.EventSystems.IPointerClickHandler {
    public TextMeshProUGUI Text;
    public GameObject Particles;
    public TouchIcon ClickIconPrefab;
    UnityEvent _clicked = new UnityEvent();

    TextEffect _textEffect;

    private GameManager    _manager;
    private bool           _waitForClicked;
    /// <summary>
    /// Static, so the click tutorial shows only during the first prologue of the session, across
    /// all instances.
    /// </summary>
    private static bool    _seenTutorial;
    private GameObject     _tutorialIcon;
    
    /// <summary>
    /// Stores the manager and text effect, then hides the object until a sequence activates it.
    /// </summary>
    public void Init(GameManager gameManager) {
        _manager = gameManager;
        _textEffect = Text.GetComponent<TextEffect>();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Translates each term and joins them with blank lines, which PrologueTranslated later splits
    /// back into pages. Remove cuts off the trailing separator. There must be at least one term:
    /// with none, Remove gets -2 and throws.
    /// </summary>
    public IEnumerator Prologue(IEnumerable<string> terms, StageName targetStage) {
        string text = "";
        foreach (var t in terms) {
            text += Utility.Translate(t) + "\n\n";
        }

        text = text.Remove(text.Length - 2);
        yield return PrologueTranslated(text, targetStage);
    }

    public IEnumerator Prologue(string term, StageName targetStage) {
        string text = Utility.Translate(term);
        yield return PrologueTranslated(text, targetStage);
    }

    IEnumerator PrologueTranslated(string targetText, StageName targetStage) {
        //Setup
        gameObject.SetActive(true);
        Text.text = string.Empty;
        _manager.StageManager.PutStagesOut();
        _manager.SoundManager.StartPrologueMusic();
        if (Particles != null) 
        Particles.SetActive(true);
        
        //player falling
        _manager.Camera.AlignCamera();
        var player = _manager.GetObjectByType(ObjectType.Player);
        player.gameObject.SetActive(true);
        // The player starts five units below and eases up to -1.82 over three seconds while the
        // first page is written.
        player.transform.localPosition = Vector3.down * 5f;
        player.transform.DOLocalMove(Vector3.down * 1.82f, 3f).SetEase(Ease.OutSine);
        player.PlayAnimation(AnimatorTrigger.FallTrigger);
        
        //writing text
        yield return new WaitForSeconds(1f);

        var lines = targetText.Split("\n\n");
        foreach (var t in lines) {
            // Each page is set in a clear colour and meshed at once, and AnimIn starts only after
            // one frame has passed.
            Text.color = Color.clear;
            Text.text = Utility.GetTextClean(t);
            Text.ForceMeshUpdate(true, true);
            yield return null;
            _textEffect.AnimIn(Color.white);

            // On the first run the click wait is done here. It also shows the hand icon, but only
            // once the text animation has finished, and hides it after the click.
            if (!_seenTutorial) {
                //TUTORIAL addTutorialPoint
                if (_tutorialIcon == null) {
                    AddTutorialPoint();
                }

                bool clicked = false;
                UnityAction onClicked = () => { clicked = true; };
                _clicked.AddListener(onClicked);
                while (!clicked) {
                    if (!_textEffect.IsAnimating) {
                        _tutorialIcon.SetActive(true);
                    }
                    yield return null;
                }
                _clicked.RemoveListener(onClicked);
                _tutorialIcon.SetActive(false);
            }
            else {
                yield return Utility.WaitUntilEvent(_clicked);
            }

            // A click that came while the text was still animating only completes it, so a second
            // click is needed to move on.
            if (_textEffect.IsAnimating) {
                _textEffect.StopAnim();
                yield return Utility.WaitUntilEvent(_clicked);
            }

            Text.text = string.Empty;
        }

        //character falling
        _manager.SoundManager.PlaySound(SoundRef.General.G_O_Falldown_K, player.transform);
        Stage characterStage = _manager.GetStageByName(targetStage);
        SnapPoint snapPoint = characterStage.GetSnapPointByCharacter(ObjectType.Player);
        Vector3 targetPos = snapPoint.transform.position;
        // The drop starts at height 3 above the snap point, not from the player's current place.
        targetPos.y = 3f;

        yield return new WaitForSeconds(1f);
        yield return player.transform.DOMove(targetPos, .8f).SetEase(Ease.InCubic).WaitForCompletion();
        _manager.SoundManager.EndPrologueMusic();
        // Runs alongside this coroutine, and the landing steps below do not wait for it.
        StartCoroutine(_manager.StageManager.FlyStagesIn());
        yield return new WaitForSeconds(.2f);
        if (Particles != null) {
            Particles.SetActive(false);
        }
        
        snapPoint.SnapToPoint(player, 0.25f);
        characterStage.AddDraggable(player);
        yield return new WaitForSeconds(.2f);
        player.PlayAnimation(AnimatorTrigger.LandHardTrigger);
        yield return new WaitForSeconds(.13f);
        _manager.Camera.CameraShake(0.35f, 0f, 0.03f);

        // Set only at the end of a full run, so later prologues skip the icon.
        _seenTutorial = true;
        _manager.SoundManager.StartMusic();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Created once and reused. It sits 50 units above the centre of this rect and stays hidden
    /// until needed.
    /// </summary>
    void AddTutorialPoint() {
        _tutorialIcon = Instantiate(ClickIconPrefab, transform).gameObject;
        _tutorialIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 50f);
        _tutorialIcon.SetActive(false);
    }
    
    /// <summary>
    /// Short landing without text or prologue music. The player drops from height 3 over the
    /// stage's snap point, then the stages fly in and the player snaps and lands.
    /// </summary>
    public IEnumerator FallIn(StageName targetStage) {
        gameObject.SetActive(true);
        _manager.Camera.AlignCamera();
        _manager.StageManager.PutStagesOut();
        var player = _manager.GetObjectByType(ObjectType.Player);
        player.gameObject.SetActive(true);
        Stage characterStage = _manager.GetStageByName(targetStage);
        SnapPoint snapPoint = characterStage.GetSnapPointByCharacter(ObjectType.Player);
        Vector3 targetPos = snapPoint.transform.position;
        targetPos.y = 3f;

        yield return new WaitForSeconds(1f);
        
        yield return player.transform.DOMove(targetPos, .8f).SetEase(Ease.InCubic).WaitForCompletion();
        
        _manager.SoundManager.PlaySound(SoundRef.General.G_O_Falldown_man, player.transform);
        
        player.PlayAnimation(AnimatorTrigger.FallTrigger);
        
        StartCoroutine(_manager.StageManager.FlyStagesIn());
        
        yield return new WaitForSeconds(.2f);
        
        snapPoint.SnapToPoint(player, 0.25f);
        characterStage.AddDraggable(player);
        yield return new WaitForSeconds(.2f);
        player.PlayAnimation(AnimatorTrigger.LandHardTrigger);
        gameObject.SetActive(false);
        
    }

    public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData) {
        // Clears the Epilogue flag first, so its animation wait ends on the same click.
        _waitForClicked = false;
        _clicked.Invoke();
    }

    /// <summary>
    /// Shows each page of the translated term and calls onStep twice per page: once before the
    /// animation with an even index, and once after it with the next odd one. Example with two
    /// pages: 2, 3, then 4 followed by a three-second pause, then 5, then onEnd.
    /// </summary>
    public IEnumerator Epilogue(string term, UnityAction<int> onStep, UnityAction onEnd) {
        gameObject.SetActive(true);
        Text.text = string.Empty;

        var text = Utility.Translate(term);
        var lines = text.Split("\n\n");
        int index = 2;

        foreach (var t in lines) {
            // The page stays invisible in its clear colour until AnimIn runs, including during the
            // pause.
            Text.color = Color.clear;
            Text.text = Utility.GetTextClean(t);
            Text.ForceMeshUpdate(true, true);
            yield return null;
            onStep(index);
            if (index == 4) {
                yield return new WaitForSeconds(3f);
            }

            index++;
            
            
            _textEffect.AnimIn(Color.white);

            _waitForClicked = true;
            // Ends when the animation finishes or on a click. Either way, the wait below needs a
            // further click.
            while (_waitForClicked && _textEffect.IsAnimating) {
                yield return null;
            }

            onStep(index);
            if (_textEffect.IsAnimating) {
                _textEffect.StopAnim();
            }

            yield return Utility.WaitUntilEvent(_clicked);
            Text.text = string.Empty;
            // Half-second blank gap between pages.
            yield return new WaitForSeconds(.5f);
            index++;
        }

        onEnd();
    }
}
