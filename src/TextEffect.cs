/*
 * Animates a TextMeshPro text word by word. AnimIn counts space-separated parts, shows part 0 at
 * once and tweens each later part's progress from 0 to 1 with a staggered delay. LateUpdate writes
 * that progress into the mesh every frame, lifting each word's vertices from 24 units below and
 * fading its colour in. AnimOut reuses part 0's progress as one alpha for the whole text. StopAnim
 * snaps everything to fully shown. Text with no spaces skips the mesh work and just sets the
 * colour. AnimIn must run before AnimOut or StopAnim, since it fetches the text component.
 */
#pragma warning disable 649
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

[RequireComponent(typeof(TMP_Text))]
public class TextEffect : MonoBehaviour
{
    /// <summary>
    /// Tags the fade-in tweens so StopAnim can kill them together.
    /// </summary>
    private const int ID = 999;

    private float[] _origVertexPositions;
    private float[] _partsProgress;
    private TMP_TextInfo _textInfo;
    private TMP_Text _textComponent;
    private int _characterCount;
    private Color32 _targetColor;
    private Color32 _clearColor;
    private bool _isAnimating;
    private bool _tweenOut;
    private int _parts;

    public bool IsAnimating => _isAnimating;

    public void AnimIn( Color color )
    {
        _textComponent = GetComponent<TMP_Text>();
        _targetColor = color;
        _clearColor = color;
        _clearColor.a = 0;
        var text = _textComponent.text;

        // Parts are spaces plus one: "a big dog" gives 3 parts, and two spaces in a row add an
        // empty part.
        _parts = 1;
        for ( int i = 0; i < text.Length; i++ )
            if ( text[ i ] == ' ' )
                _parts++;

        // A single part is coloured directly, with no tweens and no vertex data captured.
        if ( _parts == 1 )
        {
            _textComponent.color = _targetColor;
            _isAnimating = false;
            return;
        }

        _partsProgress = new float[ _parts ];
        _isAnimating = true;
        _tweenOut = false;
        _textInfo = _textComponent.textInfo;
        // Only sub-mesh 0 is used; the original y of each character's four vertices is stored by
        // vertex index.
        var orgVertices = _textInfo.meshInfo[ 0 ].vertices;

        _origVertexPositions = new float[ orgVertices.Length ];
        _characterCount = _textInfo.characterCount;
        for ( int i = 0; i < _characterCount; i++ )
        {
            var vertexIndex = _textInfo.characterInfo[ i ].vertexIndex;

            _origVertexPositions[ vertexIndex ] = orgVertices[ vertexIndex ].y;
            _origVertexPositions[ vertexIndex + 1 ] = orgVertices[ vertexIndex + 1 ].y;
            _origVertexPositions[ vertexIndex + 2 ] = orgVertices[ vertexIndex + 2 ].y;
            _origVertexPositions[ vertexIndex + 3 ] = orgVertices[ vertexIndex + 3 ].y;
        }

        // Part 0 starts full, so the first word is visible at once. With 3 parts, part 1 runs 0.15
        // to 0.45s and part 2 runs 0.30 to 0.60s.
        _partsProgress[ 0 ] = 1;
        for ( int i = 1; i < _parts; i++ )
        {
            var captI = i;
            var tween = DOTween.To(()=>_partsProgress[captI], a=>_partsProgress[captI]=a, 1f, 0.3f).SetEase( Ease.OutQuad )
                              .SetDelay( captI * 0.15f ).SetId( ID );
            // Only the last tween clears the flag, since it starts latest and all tweens last
            // equally long.
            if ( i == _parts - 1 )
                tween.OnComplete(()=>_isAnimating = false);
        }
    }

    public void AnimOut()
    {
        if ( _parts == 1 )
        {
            // Single-word text fades the component colour, because no parts were set up.
            _textComponent.DOColor( Color.clear, 0.2f ).SetEase( Ease.InQuad );
            return;
        }
        _isAnimating = true;
        _tweenOut = true;
        // This fade-out has no ID, so StopAnim's Kill leaves it running.
        DOTween.To(()=>_partsProgress[0], a=>_partsProgress[0]=a, 0f, 0.2f).SetEase(Ease.InQuad);
    }

    public void StopAnim()
    {
        // Snap every part to 1 and redraw once before clearing the flag. LateUpdate does nothing
        // once _isAnimating is false.
        // A single word leaves no parts (null), since it was never animated.
        for ( int i = 0; i < _partsProgress?.Length; i++ )
            _partsProgress[ i ] = 1;
        DOTween.Kill( ID );
        LateUpdate();
        _isAnimating = false;
    }

    private void LateUpdate()
    {
        if ( !_isAnimating )
            return;
        if ( _tweenOut )
        {
            TweenOutUpdate();
            // The fade-out ends once part 0 has been drawn fully clear.
            _isAnimating = _partsProgress[ 0 ] > 0;
            return;
        }
        TweenInUpdate();
    }

    private void TweenInUpdate()
    {
        var positions = _textInfo.meshInfo[ 0 ].vertices;
        var colors = _textInfo.meshInfo[ 0 ].colors32;
        int partIndex = 0;
        for ( int i = 0; i < _characterCount; i++ )
        {
            // The counter moves on at each space before the visibility check, so part indices
            // match the count from AnimIn.
            if ( _textInfo.characterInfo[ i ].character == ' ' )
                partIndex++;
            if ( !_textInfo.characterInfo[ i ].isVisible )
                continue;

            float charAlpha = _partsProgress[ partIndex ];
            float charInverseAlpha = 1 - charAlpha;
            int vIndex = _textInfo.characterInfo[ i ].vertexIndex;
            var col = Color32.Lerp( _clearColor, _targetColor, charAlpha );
            // The drop scales with missing progress: at progress 0.5 the character sits 12 units
            // below its stored y.
            positions[ vIndex ].y = _origVertexPositions[ vIndex ] - 24f * charInverseAlpha;
            positions[ vIndex + 1 ].y = _origVertexPositions[ vIndex + 1 ] - 24f * charInverseAlpha;
            positions[ vIndex + 2 ].y = _origVertexPositions[ vIndex + 2 ] - 24f * charInverseAlpha;
            positions[ vIndex + 3 ].y = _origVertexPositions[ vIndex + 3 ] - 24f * charInverseAlpha;
            
            colors[ vIndex ] = col;
            colors[ vIndex + 1 ] = col;
            colors[ vIndex + 2 ] = col;
            colors[ vIndex + 3 ] = col;
        }
        // Positions are pushed straight to the mesh, while colours go through UpdateVertexData
        // with the Colors32 flag.
        _textInfo.meshInfo[ 0 ].mesh.vertices = _textInfo.meshInfo[ 0 ].vertices;
        _textComponent.UpdateVertexData( TMP_VertexDataUpdateFlags.Colors32 );
    }

    private void TweenOutUpdate()
    {
        // Fade-out changes colours only; vertices stay where the last fade-in frame left them.
        var colors = _textInfo.meshInfo[ 0 ].colors32;
        var partAlpha = _partsProgress[ 0 ];
        var col = Color32.Lerp( _clearColor, _targetColor, partAlpha );
        for ( int i = 0; i < _characterCount; i++ )
        {
            var charInfo = _textInfo.characterInfo[ i ];
            if ( !charInfo.isVisible )
                continue;
            int vIndex = charInfo.vertexIndex;
            colors[ vIndex ] = col;
            colors[ vIndex + 1 ] = col;
            colors[ vIndex + 2 ] = col;
            colors[ vIndex + 3 ] = col;
        }
        _textComponent.UpdateVertexData( TMP_VertexDataUpdateFlags.Colors32 );
    }
}
