/*
 * Shows one speaker line on the UI canvas: it sizes itself to its text, sits above a character or
 * at the top centre for flavour text, animates in and out, and raises OnClickEvent to advance
 * dialogue. The call order is SetText or SetPositionFlavour (which cache the RectTransform), then
 * SetPosition, then AnimIn. AnimIn also fetches the TextEffect that OnClick and AnimOut need.
 * Every live bubble polls Space and left mouse release itself; a press while the text is still
 * revealing finishes the reveal instead of raising the event. AnimOut destroys the bubble, so each
 * instance is used once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SpeechBubble : MonoBehaviour
{
    [NonSerialized] public readonly UnityEngine.Events.UnityEvent OnClickEvent = new UnityEngine.Events.UnityEvent();

    public TextMeshProUGUI Text;
    public Image Background; 
    public Image Arrow;

    [Header("Text Bubble Properties")]
    public float TextMargin = 30f;
    public float OffsetFromCharacter = 80f;

    private RectTransform _rectTrans;
    private Vector2 _size;
    private Color _origColor;
    private TextEffect _textEffect;

    /// <summary>
    /// Static, so turning it on affects every bubble and also OptionsManager's confirm step.
    /// </summary>
    public static bool ShowTutorial = false;
    private GameObject _tutorialIcon;
    
    public void SetText(string targetText)
    {
        _rectTrans = GetComponent<RectTransform>();
        Text.text = targetText;

        // make text bubble larger if too long
        Text.ForceMeshUpdate(true, true);
        var bounds = Text.textBounds;

        var size = bounds.size;
        Text.rectTransform.sizeDelta = new Vector2(size.x, size.y);
        // Same sizing rule as OptionsBubble: text bounds plus TextMargin on every side.
        _size = new Vector2(size.x + 2 * TextMargin, size.y + 2 * TextMargin);
        Background.rectTransform.sizeDelta = _size;

        
    }
    public void OnClick()
    {
        // The first press skips the text reveal; a later press, once the reveal is done, hides the
        // tutorial icon and invokes the event.
        if (_textEffect.IsAnimating)
        {
            _textEffect.StopAnim();
            return;
        }

        if (_tutorialIcon!= null)
        {
            _tutorialIcon.SetActive(false);
        }
        
        OnClickEvent.Invoke();
    }
    
    private void Update()
    {
        // Input is global, not a hit test on the bubble.
        if (Input.GetKeyUp(KeyCode.Space) || Input.GetMouseButtonUp(0))
        {
            OnClick();
        }
    }

    /// <summary>
    /// set speech bubble position to an object world position
    /// </summary>
    /// <param name="position"></param>
    /// <param name="cam"></param>
    /// <param name="canvas"></param>
    public void SetPosition(Vector3 position, Camera cam, Canvas canvas)
    {
        // get screen position of object
        var screenPos = (Vector2)cam.WorldToScreenPoint(position);
        transform.position = screenPos;
        
        // canvas size (in pixels)
        var canvasScale = canvas.transform.localScale.x;
        var canvasSize = canvas.pixelRect.size / canvasScale;

        var oldPosX = _rectTrans.anchoredPosition.x;
        
        // clamp speech bubble onto canvas
        var bubblePos = _rectTrans.anchoredPosition + Vector2.up * OffsetFromCharacter;
        var totalSize = _size + new Vector2(TextMargin, TextMargin / 2f);
        bubblePos.x = Mathf.Clamp(bubblePos.x, totalSize.x / 2f, canvasSize.x - totalSize.x / 2f);
        bubblePos.y = Mathf.Clamp(bubblePos.y, TextMargin, canvasSize.y - totalSize.y);
        _rectTrans.anchoredPosition = bubblePos;

        // The arrow is moved back by however far the clamp shifted the bubble, so it still points
        // at the character.
        var clampDiff = oldPosX - bubblePos.x;
        Arrow.GetComponent<RectTransform>().anchoredPosition += new Vector2(clampDiff, 0);
    }

    public void SetPositionFlavour()
    {
        _rectTrans = GetComponent<RectTransform>();
        
        // Flavour bubbles get a fixed 800 by 100 box hung 50 units below the top centre of the
        // parent, with no arrow; a later SetText still resizes the text and background to fit.
        _rectTrans.sizeDelta = new Vector2(800f, 100f);
        Text.rectTransform.sizeDelta = new Vector2(800f, 100f);
        
        _rectTrans.anchorMin = new Vector2(0.5f, 1f);
        _rectTrans.anchorMax = new Vector2(0.5f, 1f);
        _rectTrans.pivot = new Vector2(0.5f, 1f);

        _rectTrans.anchoredPosition = new Vector2(0f, -50f);
        Arrow.gameObject.SetActive(false);
    }
    
    public void AnimIn()
    {
        // TextEffect reveals the text to its current colour, so that colour is cached before the
        // text is made transparent.
        _origColor = Text.color;
        Background.color = Color.clear;
        Text.color = Color.clear;

        var targetBgColor = new Color(1, 1, 1, 0.95f);
        var oldY = _rectTrans.anchoredPosition.y;

        // Starts 50 units low and slightly enlarged, then settles into place over 0.4 s.
        _rectTrans.anchoredPosition += Vector2.down * 50;
        _rectTrans.DOAnchorPosY(oldY, 0.4f).SetEase(Ease.OutBack);

        _rectTrans.localScale = Vector3.one * 1.1f;
        _rectTrans.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutQuad);
        Background.DOColor(targetBgColor, 0.4f);
        Arrow.DOColor(targetBgColor, 0.4f);

        _textEffect = Text.GetComponent<TextEffect>();

        // play text animation after a frame. This is needed since CharactersVisible may not be up to date until
        // the frame after the text is set.
        StartCoroutine(PlayAnimAfterFrame());

    }

    private IEnumerator PlayAnimAfterFrame()
    {
        yield return null;
        _textEffect.AnimIn(_origColor);
        
        if (ShowTutorial)
        {
            while (_textEffect.IsAnimating)
            {
                yield return null;
            }
            // Shown only after the reveal ends, at the bubble's right side.
            var ic = Instantiate(GameManager.Instance.PrologueManager.ClickIconPrefab, transform);
            var rectTrans = ic.GetComponent<RectTransform>();
            rectTrans.anchoredPosition = new Vector2(_size.x / 2f - 20, -30);
            _tutorialIcon = ic.gameObject;
        }

    }

    public void AnimOut()
    {
        _rectTrans.DOAnchorPosY(_rectTrans.anchoredPosition.y + 200, 0.35f).SetEase(Ease.InQuad);
        _rectTrans.DOScale(new Vector3(0.8f,0.8f,1), 0.35f * 0.6f).SetEase(Ease.InQuad);
        Background.DOColor(Color.clear, 0.35f);
        // The arrow tween lasts 0.37 s, slightly longer than the 0.35 s tweens, so the destroy
        // happens after they finish.
        Arrow.DOColor(Color.clear, 0.37f).OnComplete(
            () =>
            {
                Destroy(gameObject);
            });

        _textEffect.AnimOut();
    }
}
