/*
 * One clickable dialogue option: it sizes its background to its text, stacks itself beside a
 * character, reports clicks through OnClickEvent, and can fly to the character to become a reply
 * bubble. SetText must be called before SetPosition, AnimOut or FinalAnimTo, because it caches the
 * RectTransform and size they use. On first use it also stores the original layout that
 * ResetPosition restores. _inactive turns off hover highlighting once the bubble is leaving or has
 * been chosen, and with CatchAllClicks set any Space or left mouse release counts as a click on
 * this bubble.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class OptionsBubble : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    [NonSerialized] public readonly UnityEvent OnClickEvent = new UnityEvent();

    public TextMeshProUGUI Text;
    public Image Background; 
    public Image Arrow;

    [Header("Text Bubble Properties")]
    public float TextMargin = 30f;
    public float OffsetFromCharacter = 80f;

    private RectTransform _rectTrans;
    private Vector2 _size;
    public Vector2 Size => _size;
    private Color _origColor;
    private TextEffect _textEffect;

    /// <summary>
    /// Set by AnimOut and FinalAnimTo; cleared by ResetPosition.
    /// </summary>
    private bool _inactive = false;
    
    private bool _inited = false;
    private Vector3 _origPos;
    private Vector2 _origTextSize;
    private Vector2 _origBgSize;

    private Color _origBgColor;
    private Color _origArrowColor;
    private Vector2 _origArrowPos;
    private Color _origTextColor;
    /// <summary>
    /// Captures the prefab layout and colours once, before any text or tween changes them, so the
    /// bubble can be reused across option sets.
    /// </summary>
    private void Init()
    {
        _origPos = transform.position;

        _origTextSize = Text.rectTransform.sizeDelta;
        _origBgSize = Background.rectTransform.sizeDelta;
        _origBgColor = Background.color;
        _origArrowColor = Arrow.color;
        _origArrowPos = Arrow.rectTransform.anchoredPosition;
        _origTextColor = Text.color;
        _inited = true;
    }

    public void ResetPosition()
    {
        // Before the first SetText there is nothing cached to restore; the bubble is still in its
        // prefab state.
        if (!_inited)
        {
            return;
        }


        _inactive = false;
        transform.position = _origPos;
        Text.rectTransform.sizeDelta = _origTextSize;
        Background.rectTransform.sizeDelta = _origBgSize;
        Background.color = _origBgColor;
        Arrow.color = _origArrowColor;
        Arrow.rectTransform.anchoredPosition = _origArrowPos;
        Text.color = _origTextColor;
        // Undoes the 0.8 scale left by AnimOut.
        transform.localScale = Vector3.one;
    }

    public void SetText(string targetText)
    {
        if (!_inited)
        {
            Init();
        }

        _rectTrans = GetComponent<RectTransform>();
        Text.text = targetText;
        
        // make text bubble larger if too long
        Text.ForceMeshUpdate(true, true);
        var bounds = Text.textBounds;
        
        var size = bounds.size;
        Text.rectTransform.sizeDelta = new Vector2(size.x, size.y);
        // Background adds TextMargin on every side, e.g. 200 by 40 text with margin 30 gives a 260
        // by 100 background.
        _size = new Vector2(size.x + 2 * TextMargin, size.y + 2 * TextMargin);
        Background.rectTransform.sizeDelta = _size;
        // A fresh option only reacts to clicks on itself until OptionsManager turns this on again.
        CatchAllClicks = false;
    }
    
    public void OnPointerClick(PointerEventData eventData)
    {
        OnClickEvent.Invoke();
        // Cleared so one click-anywhere press selects only once.
        CatchAllClicks = false;
    }

    public bool CatchAllClicks { get; set; } = false;

    private void Update()
    {
        if (!CatchAllClicks) return;
        
        if (Input.GetKeyUp(KeyCode.Space) || Input.GetMouseButtonUp(0))
        {
            // Passes null event data; OnPointerClick does not read it.
            OnPointerClick(null);
        }
    }
    
    /// <summary>
    /// set speech bubble position to an object world position
    /// </summary>
    /// <param name="position"></param>
    /// <param name="cam"></param>
    /// <param name="canvas"></param>
    /// <param name="alignLeft"></param>
    public void SetPosition(Vector3 position, Camera cam, Canvas canvas, float vertOffset, bool alignLeft)
    {
        // get screen position of object
        var screenPos = (Vector2)cam.WorldToScreenPoint(position);
        transform.position = screenPos;
        
        // canvas size (in pixels)
        var canvasScale = canvas.transform.localScale.x;
        // Dividing the pixel rect by the canvas scale gives the canvas size in the same units as
        // anchoredPosition.
        var canvasSize = canvas.pixelRect.size / canvasScale;

        // adjust offsets based on speech bubble pivot
        _rectTrans.anchoredPosition += Vector2.down * vertOffset;
        // alignLeft puts the bubble's centre half its width to the left of the anchor point,
        // otherwise half to the right, so it extends away from the character.
        if (alignLeft)
        {
            _rectTrans.anchoredPosition += Vector2.left * _size.x / 2;
        }
        else
        {
            _rectTrans.anchoredPosition += Vector2.right * _size.x / 2;
        }

        // clamp speech bubble onto canvas
        var bubblePos = _rectTrans.anchoredPosition;
        // The clamp keeps the bubble plus one more TextMargin inside the canvas: with a 260 by 100
        // bubble and margin 30, x stays between 145 and width minus 145, and y between 30 and
        // height minus 130.
        var totalSize = _size + new Vector2(TextMargin, TextMargin);
        bubblePos.x = Mathf.Clamp(bubblePos.x, totalSize.x / 2f, canvasSize.x - totalSize.x / 2f);
        bubblePos.y = Mathf.Clamp(bubblePos.y, TextMargin, canvasSize.y - totalSize.y);
        _rectTrans.anchoredPosition = bubblePos;
    }
    public void AnimOut()
    {
        _inactive = true;
        const float duration = 0.35f;
        // Drifts up 80 units while shrinking and fading; the GameObject is kept so HideAllOptions
        // can reset and reuse it.
        _rectTrans.DOAnchorPosY(_rectTrans.anchoredPosition.y + 80, duration).SetEase(Ease.InQuad);
        _rectTrans.DOScale(new Vector3(0.8f, 0.8f, 1), duration * 0.6f).SetEase(Ease.InQuad);

        Background.DOColor(Color.clear, duration);
        Text.DOColor(Color.clear, duration);

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (_inactive)
        {
            return;
        }

        // Hover darkens the background to a fixed grey; OnPointerExit restores the colour cached
        // in Init.
        Background.color = new Color(0.65f, 0.65f, 0.65f, 1f);
    }
    
    public void OnPointerExit(PointerEventData eventData)
    {
        if (_inactive)
        {
            return;
        }

        Background.color = _origBgColor;
    }
    
    public void FinalAnimTo(Vector3 position, Camera cam, Canvas canvas)
    {
        _inactive = true;
        const float duration = 0.38f;
        // The target is measured by moving the transform, clamping, and reading back the world
        // position; then the transform is put back and tweened there.
        var tempPos = transform.position;
        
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

        // Shifting the arrow by the clamp amount keeps it over the character: if x was 50 and
        // clamps to 145, the arrow moves 95 to the left within the bubble.
        var clampDiff = oldPosX - bubblePos.x;
        Arrow.GetComponent<RectTransform>().anchoredPosition += new Vector2(clampDiff, 0);
        
        var finalPos = transform.position;
        
        transform.position = tempPos;
        transform.DOMove(finalPos, duration).SetEase(Ease.InOutQuad);
        // The chosen option ends with a near-black background and arrow.
        Background.DOColor(new Color(0, 0, 0, 0.95f), duration);
        Arrow.DOColor(new Color(0, 0, 0, 0.95f), duration);
    }
}
