/*
 * Holds one stage's lights, snap points and draggable objects, and drives its light fades and the
 * glow on objects that can interact with the player or a dragged object. Init must run first,
 * because it fills the caches every other method reads. Activate fades the lights in and, after a
 * 0.8 s guard, highlights the player's interactables; Deactivate fades them out and clears that
 * highlight. The edge points give the stage's horizontal extent, which the stage manager uses to
 * map positions to stages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Rendering;
using Random = UnityEngine.Random;


public class Stage : MonoBehaviour
{
    [FormerlySerializedAs("StageName")] public StageName StageId;
    public float Width;
    public StageSounds Sounds;
    public float Depth = 4;
    
    private Light[] _lights;
    private SnapPoint[] _snapPoints;
    private List<DraggableObject> _interactablesCache = new List<DraggableObject>();
    /// <summary>
    /// Holds each light's colour as authored, at the same index as _lights, so Activate can fade
    /// back to it.
    /// </summary>
    private Color[] _lightColors;
    private GameManager _gameManager;
    private bool _active;
    private List<DraggableObject> _draggables;

    public AudioSource RandomSoundSource { get; set; }

    public Stage NextStage { get; set; }
    public Stage PrevStage { get; set; }
    public float StageOffset { get; set; }

    public List<DraggableObject> Draggables => _draggables;
    
    public void Init(GameManager gameManager)
    {
        _gameManager = gameManager;
        _lights = GetComponentsInChildren<Light>();
        // Lights start clear and only take on their saved colour when Activate fades them in.
        _lightColors = new Color[_lights.Length];
        for (var i = 0; i < _lights.Length; i++)
        {
            _lightColors[i] = _lights[i].color;
            _lights[i].color = Color.clear;
        }
        
        SaveSnapPoints();
        foreach (var sp in _snapPoints)
        {
            sp.Init(this);
        }

        // Passing true also collects draggables on inactive children.
        _draggables = GetComponentsInChildren<DraggableObject>(true).ToList();
        _gameManager.SoundManager.InitStage(this);
    }

    void SaveSnapPoints()
    {
        _snapPoints = GetComponentsInChildren<SnapPoint>();
        // Sorted by world x, so lookups return the leftmost match first.
        _snapPoints = _snapPoints.ToList().OrderBy(a => a.transform.position.x).ToArray();
    }

    public void IndicateInteractableObjects(DraggableObject dragged,bool show, DraggableObject skipthis)
    {
        // Skipped during the 0.8 s after Activate; the guard routine then applies its own glow.
        if (_interactGuardOn) return;
        
        var interactables = GetAllInteractablesFor(dragged);
        foreach (var interactable in interactables)
        {
            if (interactable == dragged) continue;
            if(interactable == skipthis) continue;
            
            if (show)
            {
                interactable.SetGlow(GlowStrength.Low, 10f);
            }
            else
            {
                interactable.SetGlow(GlowStrength.None, 10f);
            }
        }
    }
    
    public List<DraggableObject> GetAllInteractablesFor(DraggableObject obj)
    {
        // Returns one shared list that is cleared on every call, so a caller must finish iterating
        // it before anything calls this again.
        _interactablesCache.Clear();
        foreach (var d in _draggables)
        {
            if (d == obj) continue;
            if (d.HasInteractionWith(obj)) _interactablesCache.Add(d);
        }
        return _interactablesCache;
    }
    public Vector3 GetFarLeftPoint()
    {
        Vector3 left = transform.position;
        // Both edge points sit Depth units toward negative z from the stage centre, at ±Width/2 in
        // x.
        left.z -= Depth;
        left.x -= Width / 2;
        return left;
    }

    public Vector3 GetFarRightPoint()
    {
        Vector3 right = transform.position;
        right.z -= Depth;
        right.x += Width / 2;
        return right;
    }
    
    public bool IsPositionOnStage(Vector3 position)
    {
        // Only x is tested, and both bounds are strict: with the centre at 0 and Width 10, x = 5
        // lies on neither this stage nor its neighbour.
        return GetFarLeftPoint().x < position.x && position.x < GetFarRightPoint().x;
    }

    public SnapPoint GetSnapPointByCharacter(ObjectType objectType)
    {
        // Rescans children on every call, so snap points added after Init are found, although only
        // those present at Init had Init called on them.
        SaveSnapPoints();
        foreach (var sp in _snapPoints)
        {
            if (sp.ObjectType == objectType) return sp;
        }
        Debug.LogWarning("No snap point for " + objectType + " found!");
        return null;
    }
    
    public void Activate()
    {
        _active = true;

        for (var i = 0; i < _lights.Length; i++)
        {
            var l = _lights[i];
            l.gameObject.SetActive(true);
            // Killing first stops a pending fade from Deactivate, so its OnComplete cannot switch
            // the light off again.
            l.DOKill();
            l.DOColor(_lightColors[i], 0.1f);
        }

        StartCoroutine(CheckInteractibilityRoutine());
    }

    private bool _interactGuardOn;
    
    public IEnumerator CheckInteractibilityRoutine()
    {
        _interactGuardOn = true;
        yield return new WaitForSeconds(0.8f);
        _interactGuardOn = false;
        if (_gameManager.PlayerSelected)
        {
            var interactables = GetAllInteractablesFor(_gameManager.Player);
            foreach (var interactable in interactables)
            {
                interactable.SetGlow(GlowStrength.Low, 10f);
            }
        }
    }

    public void Deactivate()
    {
        _active = false;

        foreach (var l in _lights)
        {
            l.DOKill();
            l.DOColor(Color.clear, .3f).OnComplete(() =>
            {
                l.gameObject.SetActive(false);
            });
        }
        
        // If this runs within 0.8 s of Activate, the guard routine stops before clearing
        // _interactGuardOn, so indications stay off until the next Activate's routine finishes.
        StopAllCoroutines();

        var interactables = GetAllInteractablesFor(_gameManager.Player);
        foreach (var interactable in interactables)
        {
            interactable.SetGlow(GlowStrength.None, 10f);
        }
        
    }

    public void RemoveDraggable(DraggableObject draggableObject)
    {
        if (_draggables.Contains(draggableObject))
        {
            _draggables.Remove(draggableObject);
        }
    }

    public void AddDraggable(DraggableObject draggableObject)
    {
        if (!_draggables.Contains(draggableObject))
        {
            _draggables.Add(draggableObject);
        }
    }

    public bool Contains(DraggableObject d)
    {
        return _draggables.Contains(d);
    }
}
