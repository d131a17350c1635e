/*
 * Runs the scene's drag-and-drop play loop. On start it gathers every DraggableObject, hides the
 * characters, initialises the other managers with itself and starts the start director's
 * coroutine. Each frame, while interaction is allowed and no stage animation runs, one touch or
 * the left mouse button becomes a begin, held or end phase. That phase either drags a picked
 * object on a camera-facing plane or pans the stages. While an object is held, overlapping targets
 * that accept it glow, and on release the closest one and the dragged object call InteractWith on
 * each other. Dragging the player past a stage edge switches the active stage.
 */
using Dialogic.Characters;
using DG.Tweening;
using NaughtyAttributes;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Yarn;
using Yarn.Unity;
using static UnityEngine.GraphicsBuffer;

public class GameManager : MonoBehaviour
{
    public CameraManager Camera;
    public StageManager StageManager;
    public DialogueManager DialogueManager;
    public PrologueManager PrologueManager;
    public PauseMenuManager PauseMenu;
    public SoundManager SoundManager;

    public float PanMoveSpeed = 3f;
    public float DragPlaneDistance = 5f;
    public float MinDragPlaneDistance = 3f;
    /// <summary>
    /// Seconds an object must be held after pick-up before DragAndHold is called on it, once per
    /// drag.
    /// </summary>
    public float DragActionDelay = 0.04f;

    /// <summary>
    /// Collider width or height below which a picked object is dragged on a plane nearer the
    /// camera; see AdjustDraggedObjectSize.
    /// </summary>
    public const float MinObjectSize = 0.5f;
    const float MaxObjectSize = 2f;

    /// <summary>
    /// Every character found at start, in scene search order; GetObjectByType returns the first
    /// match from this list.
    /// </summary>
    List<DraggableObject> _allCharacters;
    /// <summary>
    /// Lookup by ObjectType; when two characters share a type the later one in the list wins here,
    /// so it can differ from GetObjectByType.
    /// </summary>
    Dictionary<ObjectType, DraggableObject> _characterDict;

    public DraggableObject Player { get; private set; }

    [Header ("DIRECTOR")]
    public Director StartDirector;

    DraggableObject _currentlySelected;
    DraggableObject _lastHighlighted;
    Plane _dragPlane;
    Vector3 _currentlySelectedOffset;
    Vector3 _lastInputPosition;
    float _selectTime, _dragBeginTime;
    /// <summary>
    /// _isDragging is true only between a pick that found an object and its release or cancel;
    /// _movingLastFrame lets camera panning use the previous frame's position.
    /// </summary>
    bool _movingLastFrame, _isDragging, _canInteract, _paused, _dragHoldThresholdReached;
    int _camDragBeginMiddleStage;

    public DraggableObject CurrentlySelected => _currentlySelected;

    public bool CanInteract => _canInteract;

    public bool PlayerSelected { get; private set; }

    public static GameManager Instance;

    /// <summary>
    /// Seconds left after a stage switch during which highlighting and the drop interaction are
    /// suppressed; counted down in Update.
    /// </summary>
    private float _interactGuard;

    private void Awake()
    {
        // Set in Awake, which Unity runs before any Start, so other components can read
        // GameManager.Instance in their Start methods.
        Instance = this;
        QualitySettings.vSyncCount = 1;
    }
    void Start()
    {
        // Camera has to be resolved first because UpdateDragPlane and all drag code read
        // Camera.Cam.
        Camera = Camera != null ? Camera : FindObjectOfType<CameraManager>();

        // Characters are found before they are hidden and before Player is looked up, since both
        // read _allCharacters.
        FindAllCharacters();
        HideAllCharacters();

        StageManager.SetupStages(this);
        DialogueManager.Init(this);
        PrologueManager.Init(this);

        StartDirector.Init(this);

        PauseMenu.Init(this);
        SoundManager.Init();

        UpdateDragPlane(DragPlaneDistance);

        Player = GetObjectByType(ObjectType.Player);

        // The start director runs as a coroutine owned by this component.
        StartCoroutine(StartDirector.Run());
    }

    void HideAllCharacters()
    {
        foreach (var character in _allCharacters)
        {
            character.gameObject.SetActive(false);
            // Characters under a Stage keep their position; the rest are parked at 9999 on every
            // axis until placed.
            if (character.GetComponentInParent<Stage>() == null)
                character.transform.position = 9999f * Vector3.one;
        }
    }

    void FindAllCharacters()
    {
        _allCharacters = new();
        // The true argument includes inactive objects, so characters already hidden in the scene
        // are found too; every draggable is initialised, not only characters.
        foreach (var draggable in FindObjectsOfType<DraggableObject>(true))
        {
            draggable.Init(this);
            if (draggable.ObjectType.IsCharacter())
                _allCharacters.Add(draggable);
        }
        _characterDict = new();
        foreach (var character in _allCharacters)
            _characterDict[character.ObjectType] = character;
    }

    void Update()
    {
        // Escape only pauses; leaving the pause goes through Unpause.
        if(Input.GetKeyUp(KeyCode.Escape) && !_paused)
        {
            Pause();
        }

        // Sounds update every frame, even while paused or when the early return below blocks
        // input.
        SoundManager.UpdateSounds(StageManager.ActiveStage);

        if (_interactGuard > 0)
            _interactGuard -= Time.deltaTime;

        // From here on, input is ignored while interaction is off, the game is paused or a stage
        // animation plays.
        if (!_canInteract || _paused || StageManager._isInAnim)
            return;

        Camera.AlignCamera();

        bool inputBegin, inputHeld, inputEnded;
        Vector3 inputPosition;
        // Exactly one touch drives input; with zero or several touches the left mouse button is
        // read instead.
        if (Input.touchCount == 1)
        {
            Touch touch = Input.touches[0];
            inputBegin = touch.phase == TouchPhase.Began;
            inputHeld = touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary;
            inputEnded = touch.phase == TouchPhase.Ended;
            inputPosition = touch.position;
        }
        else
        {
            inputBegin = Input.GetMouseButtonDown(0);
            inputHeld = Input.GetMouseButton(0);
            inputEnded = Input.GetMouseButtonUp(0);
            inputPosition = Input.mousePosition;
        }
        // Computed once per frame and shared by object dragging and camera panning.
        var dragPlaneInput = ScreenPointToDragPlane(inputPosition);

        if (!_isDragging)
        {
            if (inputBegin)
            {
                BeginObjectDrag(inputPosition);
            }
        }
        else
        {
            if (inputHeld)
            {
                DragObject(inputPosition, dragPlaneInput);
            }
            else if (inputEnded)
            {
                EndObjectDrag(inputPosition);
            }
        }
        // Camera panning runs only when no object is held; clearing _movingLastFrame during an
        // object drag keeps the next pan from using a stale position delta.
        if (!_isDragging)
            DragCamera(inputBegin, inputHeld, inputEnded, inputPosition, dragPlaneInput);
        else
            _movingLastFrame = false;

        _lastInputPosition = inputPosition;
    }

    void BeginObjectDrag(Vector3 inputPosition)
    {
        // Every new press first tells the player object to drop interactions marked for deletion,
        // whether or not anything is picked.
        GetObjectByType(ObjectType.Player).RemoveMarkedForDeleteInteractions();

        var draggable = GetInteractableObject(inputPosition);
        if (draggable != null)
        {
            _isDragging = true;
            _dragBeginTime = Time.time;
            SoundManager.PlaySound(SoundRef.UI.UI_O_Pick);
            SelectObject(draggable);
            _dragHoldThresholdReached = false;
        }
        _selectTime = 0;
    }

    void DragObject(Vector3 inputPosition, Vector3 dragPlaneInput)
    {
        // Fires once per drag, since the flag is reset in BeginObjectDrag; with DragActionDelay
        // 0.04 it happens on the first held frame more than 0.04 s after pick-up.
        if (!_dragHoldThresholdReached && Time.time - _dragBeginTime > DragActionDelay)
        {
            _currentlySelected.DragAndHold();

            _dragHoldThresholdReached = true;
        }

        if (PlayerSelected)
        {
            // The player changes stage when the pointer goes more than 10% of the screen width
            // past the active stage's left or right edge as projected to screen; each switch
            // deactivates the old stage, activates its neighbour and starts an 0.8 s guard.
            float offsetAmount = Screen.width * 0.1f;
            Vector3 viewportFarLeft = Camera.Cam.WorldToScreenPoint(StageManager.ActiveStage.GetFarLeftPoint());
            Vector3 viewportFarRight = Camera.Cam.WorldToScreenPoint(StageManager.ActiveStage.GetFarRightPoint());
            if (viewportFarLeft.x > inputPosition.x + offsetAmount)
            {
                var oldstage = StageManager.ActiveStage;
                StageManager.ActiveStage = StageManager.ActiveStage.PrevStage;
                oldstage.Deactivate();
                SoundManager.PlaySound(SoundRef.General.G_O_Light_switch);
                StageManager.ActiveStage.Activate();
                _interactGuard = 0.8f;
            }
            else if (viewportFarRight.x < inputPosition.x - offsetAmount)
            {
                var oldstage = StageManager.ActiveStage;
                StageManager.ActiveStage = StageManager.ActiveStage.NextStage;
                oldstage.Deactivate();
                SoundManager.PlaySound(SoundRef.General.G_O_Light_switch);
                StageManager.ActiveStage.Activate();
                _interactGuard = 0.8f;
            }
        }

        // Blend factor rises from 0 to 1 over the first 0.05 s of the drag, e.g. 0.025 s gives
        // 0.5, so the object eases onto the pointer and then follows it exactly.
        var t = Mathf.Clamp01((Time.time - _dragBeginTime) * 20f);
        // Subtracting the pivot offset captured in SelectObject places the object relative to the
        // pointer's point on the drag plane.
        var draggablePosition = dragPlaneInput - _currentlySelectedOffset;
        _currentlySelected.transform.position = Vector3.Lerp(_currentlySelected.transform.position, draggablePosition, t);

        var obj = GetObjectWithinExtents(_currentlySelected);
        // Glow changes only when the candidate target changes and no guard runs: the previous
        // target drops to low glow, a new accepting target gets high glow, otherwise the stage's
        // interactable indicators are shown again.
        if (obj != _lastHighlighted && _interactGuard <= 0)
        {
            if (_lastHighlighted != null)
            {
                _lastHighlighted.SetGlow(GlowStrength.Low, 10f);
            }

            if (obj != null && obj.HasInteractionWith(_currentlySelected))
            {
                _lastHighlighted = obj;
                obj.SetGlow(GlowStrength.High, 10f);
            }
            else
            {
                _lastHighlighted = null;
                IndicateInteractableObjects(true);
            }
        }

        // Edge panning for the player: in the left 20% of the screen panAmount = 2 -
        // x/(0.1·width), giving 2 at the edge, 1 at 10% and 0 at 20%; the right 20% mirrors this
        // with negative values, and clamping x to the screen keeps the factor at most 2.
        float panAmount = 0;
        if(PlayerSelected)
        {
            if (inputPosition.x < Screen.width * 0.2f)
            {
                panAmount = 2f - Mathf.Clamp(inputPosition.x, 0, Screen.width) / (Screen.width * 0.1f);
            }
            else if (inputPosition.x > Screen.width * 0.8f)
            {
                panAmount = -(2-(Screen.width - Mathf.Clamp(inputPosition.x, 0, Screen.width)) / (Screen.width * 0.1f));
            }
        }
        if(panAmount != 0)
            StageManager.MoveStages(panAmount * (Time.deltaTime * PanMoveSpeed));
    }

    void EndObjectDrag(Vector3 inputPosition)
    {
        // The drop target is found before glow and indicators are cleared.
        var closestObj = GetObjectWithinExtents(_currentlySelected);

        if (_lastHighlighted != null)
        {
            _lastHighlighted.SetGlow(GlowStrength.None, 10f);
            _lastHighlighted = null;
        }
        IndicateInteractableObjects(false);

        _isDragging = false;
        SoundManager.PlaySound(SoundRef.UI.UI_O_Drop);

        closestObj?.SetGlow(GlowStrength.None, 10f);

        // A drop within 0.8 s of a stage switch triggers no interaction.
        if (_interactGuard <= 0)
            Interact(closestObj, _currentlySelected);

        StageManager.CenterCameraOn(StageManager.ActiveStage, 0.2f);
        // Deselecting needs _currentlySelected still set, so it is cleared only afterwards.
        DeselectCurrentlySelected();
        _currentlySelected = null;
    }

    void DragCamera(bool begun, bool held, bool ended, Vector3 inputPosition, Vector3 dragPlaneInput)
    {
        var deltaPos = Vector3.zero;
        // Delta is the drag-plane movement since the last frame, and stays zero on the first frame
        // of a pan.
        if (_movingLastFrame)
            deltaPos = dragPlaneInput - ScreenPointToDragPlane(_lastInputPosition);

        // The press frame itself never moves the stages, and only the x part of the movement is
        // applied.
        if (held && !begun)
        {
            StageManager.MoveStages(deltaPos.x);
            _movingLastFrame = true;
        }
        else if (ended)
        {
            // Releasing brings the view back onto the active stage over 0.2 s.
            StageManager.CenterCameraOn(StageManager.ActiveStage, 0.2f);
        }
    }

    bool IsOnActiveStage(DraggableObject obj)
    {
        // Compares against the nearest Stage up the hierarchy, so an object under no stage counts
        // as off the active stage.
        return obj.GetComponentInParent<Stage>() == StageManager.ActiveStage;
    }

    void Interact(DraggableObject object1, DraggableObject object2)
    {
        // Nothing happens with a missing partner or when an object is dropped on itself; otherwise
        // the target's InteractWith runs first, then the dragged object's.
        if (object1 == null || object2 == null || object1 == object2)
            return;
        object1.InteractWith(object2);
        object2.InteractWith(object1);
    }

    Vector3 ScreenPointToDragPlane(Vector3 point)
    {
        var ray = Camera.Cam.ScreenPointToRay(point);
        if(_dragPlane.Raycast(ray, out float dist))
        {
            return ray.GetPoint(dist);
        }
        // When the ray misses the plane, the world origin is returned instead of a failure.
        return Vector3.zero;
    }

    DraggableObject GetInteractableObject(Vector3 inputPos)
    {
        var ray = Camera.Cam.ScreenPointToRay(inputPos);
        if (Physics.Raycast(ray, out var hitInfo))
        {
            if (hitInfo.collider != null)
            {
                DraggableObject res;
                if (hitInfo.transform.gameObject.TryGetComponent<DraggableObject>(out res))
                {
                    // A hit object must be on the active stage, unless tagged Player, and must be
                    // enabled and draggable; anything else under the pointer yields null.
                    if(IsOnActiveStage(res) || res.CompareTag("Player"))
                    {
                        if(!res.Disabled && res.Draggable)
                            return res;
                    }
                }
            }
        }
        return null;
    }

    DraggableObject GetObjectWithinExtents(DraggableObject dragged)
    {
        var targets = StageManager.ActiveStage.Draggables;
        var cam = Camera.Cam;
        // The dragged object's quad is projected with the drag camera and the targets with the
        // main camera, and both are then compared in screen space.
        Quadrilateral draggedQuad = GetScreenQuad(dragged, Color.green, Camera.DragCamera, true);
        DraggableObject closestObj = null;
        // Among targets that accept the dragged object and whose screen quads overlap its own, the
        // one whose collider centre is nearest on screen wins; 1e7 is the starting shortest
        // distance.
        float shortestDist = 1e7f;

        var screenCenter = Camera.DragCamera.WorldToScreenPoint(dragged.Collider.bounds.center);

        foreach (var target in targets)
        {
            if (target == dragged || !target.HasInteractionWith(dragged))
                continue;
            var targetQuad = GetScreenQuad(target, Color.magenta, cam);
            if (Utility.QuadsIntersect(draggedQuad, targetQuad))
            {
                var targetCenter = cam.WorldToScreenPoint(target.Collider.bounds.center);
                var dist = Vector3.Distance(screenCenter, targetCenter);
                if (dist < shortestDist)
                {
                    closestObj = target;
                    shortestDist = dist;
                }
            }
        }

        return closestObj;
    }

    private Quadrilateral GetScreenQuad(DraggableObject draggable, Color debugColor, Camera cam, bool dragged = false)
    {
        // Projects the four corners of the object's front quadrilateral to screen points and, on
        // every call, draws a debug overlay of the quad on the first Canvas found.
        Quadrilateral frontQuad = draggable.GetFrontQuadrilateral(dragged);
        var A = cam.WorldToScreenPoint(frontQuad.A);
        var B = cam.WorldToScreenPoint(frontQuad.B);
        var C = cam.WorldToScreenPoint(frontQuad.C);
        var D = cam.WorldToScreenPoint(frontQuad.D);
        Quadrilateral screenQuad = new Quadrilateral(A, B, C, D, true);
        var canvas = FindObjectOfType<Canvas>();
        Utility.DrawDebugScreenQuad(screenQuad, debugColor, cam, canvas);
        return screenQuad;
    }

    void SelectObject(DraggableObject obj)
    {
        _currentlySelected = obj;
        // Offset and PlayerSelected are captured once per pick and read by DragObject and
        // DeselectCurrentlySelected.
        _currentlySelectedOffset = _currentlySelected.GetObjectPivotOffset();
        PlayerSelected = _currentlySelected.CompareTag("Player");
        IndicateInteractableObjects(true);

        // Running tweens are killed first so an earlier return or rotation tween cannot fight the
        // new rotation.
        obj.transform.DOKill();

        
        // Turns the object over 0.4 s to the camera's rotation combined with its default rotation.
        obj.transform.DOLocalRotate((Camera.Cam.transform.rotation * obj.DefaultRotation).eulerAngles, 0.4f).SetEase(Ease.OutCubic);
        // Reparenting to the GameManager takes the object out of its stage's hierarchy while it is
        // held.
        obj.transform.parent = transform;

        AdjustDraggedObjectSize(obj);

        obj.Select();

        // Removed from the stage's draggables while held; DeselectCurrentlySelected adds it back
        // to whichever stage is active at release.
        StageManager.ActiveStage.RemoveDraggable(obj);
    }

    private void AdjustDraggedObjectSize(DraggableObject obj)
    {
        // Only objects whose collider width or height is under MinObjectSize move the plane: both
        // sides are clamped into 0.1 to 0.5 and the smaller is mapped from that range onto
        // MinDragPlaneDistance to DragPlaneDistance, 3 to 5 by default; larger objects keep the
        // current plane.
        var size = obj.Collider.bounds.size;
        if(size.x < MinObjectSize || size.y < MinObjectSize)
        {
            size = new Vector2(Mathf.Clamp(size.x, 0.1f, MinObjectSize), Mathf.Clamp(size.y, 0.1f, MinObjectSize));
            float newPlane = Utility.MapRange(Mathf.Min(size.x, size.y), 0.1f, MinObjectSize, MinDragPlaneDistance, DragPlaneDistance);

            UpdateDragPlane(newPlane);
        }
    }

    void DeselectCurrentlySelected()
    {
        _currentlySelected.Deselect();
        _currentlySelected.SetGlow(GlowStrength.None, 10f);
        // Restores the default plane in case AdjustDraggedObjectSize moved it.
        UpdateDragPlane(DragPlaneDistance);

        if (!_currentlySelected.DontReturnOnDeselect)
        {
            // The player snaps to its point on the stage active at release, which after a switch
            // differs from the stage it was picked from; other objects go back to their saved
            // transform.
            if (PlayerSelected)
                StageManager.ActiveStage.GetSnapPointByCharacter(_currentlySelected.ObjectType).SnapToPoint(_currentlySelected, 0.2f);
            else
                _currentlySelected.ReturnToDefaultTransform();
        }
        PlayerSelected = false;

        StageManager.ActiveStage.AddDraggable(_currentlySelected);
    }

    /// <summary>
    /// Updates the drag plane to lie at the given distance in front of the camera
    /// Objects will be dragged on this plane
    /// </summary>
    void UpdateDragPlane(float planeDistance)
    {
        // The normal is the camera's forward axis, so the plane lies parallel to the image plane
        // at that depth.
        Vector3 dragPlanePoint = Camera.Cam.transform.TransformPoint(new Vector3(0, 0, planeDistance));
        Vector3 normal = Camera.Cam.transform.TransformDirection(new Vector3(0, 0, 1)).normalized;
        _dragPlane = new Plane(normal, dragPlanePoint);
    }

    void IndicateInteractableObjects(bool show, DraggableObject skipthis = null)
    {
        if (_currentlySelected == null) // draw these only if this is the currently dragged
            return;
        StageManager.ActiveStage.IndicateInteractableObjects(_currentlySelected, show, skipthis);
    }

    public void SetCanInteract(bool interactable)
    {
        _canInteract = interactable;
        // Turning interaction off mid-drag cancels the drag: indicators and glow are cleared and
        // the object returned, with no InteractWith call.
        if(!interactable && _isDragging)
        {
            IndicateInteractableObjects(false);
            GetObjectWithinExtents(_currentlySelected)?.SetGlow(GlowStrength.None, 10f);
            _isDragging = false;
            DeselectCurrentlySelected();
            _currentlySelected = null;
        }
    }

    public void SetDirector(Director director)
    {
        director.Init(this);
        // Each call starts another coroutine; directors already running are not stopped here.
        StartCoroutine(director.Run());
    }

    public void SetCharacter(ObjectType characterName, StageName stage, bool visibleFromTheStart = true)
    {
        // The indexer throws when no character of this type was found at start.
        DraggableObject character = _characterDict[characterName];
        character.gameObject.SetActive(visibleFromTheStart);

        Stage targetStage = GetStageByName(stage);

        SnapPoint snap = targetStage.GetSnapPointByCharacter(characterName);
        
        // Without a snap point the character keeps the visibility just set but is neither moved
        // nor added to the stage.
        if (snap == null)
        {
            Debug.LogError("No snap found for " + characterName + " in stage " + stage);
            return;
        }

        // Zero duration places it at once.
        snap.SnapToPoint(character, 0);

        targetStage.AddDraggable(character);
    }

    public void SetCharacterSpecial(DraggableObject character, StageName stage, bool visibleFromTheStart = true)
    {
        // Unlike SetCharacter, nothing is snapped; the object keeps its current transform.
        character.gameObject.SetActive(visibleFromTheStart);

        Stage targetStage = GetStageByName(stage);

        targetStage.AddDraggable(character);
    }

    public void ChangeCharacter(DraggableObject character)
    {
        DialogueManager.Characters.ChangeCharacter(character);
    }

    public Stage GetStageByName(StageName stageName)
    {
        return StageManager.GetStageByName(stageName);
    }

    public DraggableObject GetObjectByType(ObjectType target)
    {
        // Linear search returning the first match, or null.
        foreach (var character in _allCharacters)
            if (character.ObjectType == target)
                return character;
        return null;
    }

    public void Pause()
    {
        _paused = true;
        // A time scale of 0 halts scaled time, so WaitForSeconds in coroutines and
        // Time.deltaTime-based countdowns stop too.
        Time.timeScale = 0;
        PauseMenu.Open();
    }

    public void Unpause()
    {
        _paused = false;
        // Restores normal speed; the pause menu is not touched here.
        Time.timeScale = 1;
    }
}
