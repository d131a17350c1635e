/*
 * Drives one stage object through pick-up, drop, highlight and scripted walking. Init must run
 * before Select, Deselect or SetGlow, since it fills the renderer list they loop over and captures
 * the camera rotation and default transform. OnEnable separately precomputes the front
 * quadrilateral from the collider bounds. Select and Deselect swap renderer layers and animator
 * triggers, SetGlow tweens material emission, and snapping tweens the transform, then saves it as
 * the new default. The WalkTo coroutines disable the object, turn, walk and turn back, and a
 * counter shared with StopWalk lets a stopped walk end at its next wait.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Handles object behaviour on the stage:
/// - drag and hold
/// - highlight
/// - snap to the snapping point on drop
/// </summary>
[SelectionBase]
public class DraggableObject : MonoBehaviour
{
    /// <summary>
    /// Shader property id, resolved once and shared by the HasColor, GetColor and SetColor calls on
    /// materials.
    /// </summary>
    private static readonly int EmissionColor = Shader.PropertyToID("_EmissionColor");

    public Animator Animator;

    public Collider Collider;
    /// <summary>
    /// When set, this transform replaces the object's own position in GetHeadPosition,
    /// GetPivotPosition and GetObjectPivotOffset.
    /// </summary>
    public Transform PivotOverride;

    public ObjectType ObjectType;

    public bool Draggable { get; set; } = true;

    /// <summary>
    /// Written only by SetEnabled. It drives Collider.enabled, and it makes HasInteractionWith
    /// return false for either side.
    /// </summary>
    public bool Disabled { get; private set; }

    public DraggableObjectActions Actions { get; private set; }

    public Quaternion DefaultRotation { get; set; }

    /// <summary>
    /// When true, Deselect skips the float-to-land trigger swap.
    /// </summary>
    public bool DontReturnOnDeselect { get; set; } = false;

    public UnityEvent OnDeselected;

    public Sound Picked, Dropped;
    
    private Transform _defaultParent;
    private Vector3 _defaultPosition;
    private Vector3 _defaultHeadPosition;
    /// <summary>
    /// Camera rotation captured in Init. GetFrontQuadrilateral applies it to the corner offsets
    /// when asked for the dragged shape.
    /// </summary>
    private Quaternion _draggedRotation;
    private bool _selected;

    private Renderer[] _renderers;
    /// <summary>
    /// Corner offsets from transform.position, measured along world axes because they come from
    /// Collider.bounds. Set by RecalculateCollider.
    /// </summary>
    private Quadrilateral _frontQuadrilateralLocal;
    private bool _inited;

    private MatSettings[] _materials;
    private bool _materialsInited;

    private Tweener _glowTween;
    /// <summary>
    /// Current tweened glow value. It is the start point for each new SetGlow tween, so a new tween
    /// continues from wherever the last one stopped.
    /// </summary>
    private float _glowIntensity;

    public bool WalkInProgress { get; private set; }

    private StageManager _stageManager;

    private FollowerObject _follower;

    public FollowerObject Follower => _follower;

    /// <summary>
    /// DOTween ids are global, so each DraggableObject's walk tweens get an id of their own.
    /// </summary>
    private readonly object WalkTweenId = new object();
    // Counts StopWalk calls, so a walk coroutine that was stopped ends at its next wait.
    private int _walkStops;
    /// <summary>
    /// When true, Deselect leaves the animator triggers untouched, whatever DontReturnOnDeselect
    /// says.
    /// </summary>
    public bool DontResetAnimationsOnDeselect = false;
    
    public Vector3 DefaultPos => _defaultPosition;

    public void OnEnable()
    {
        // Runs only on the first enable, so later re-enables keep the quadrilateral that was
        // computed then.
        if (!_inited)
        {
            if(Collider == null)
                Collider = GetComponent<Collider>();
                
            RecalculateCollider();
            _inited = true;
        }
    }

    [ContextMenu(nameof(RecalculateCollider))]
    public void RecalculateCollider()
    {
        //colliders with pivot not in center of bounds are calculated wrong in Unity
        var colEnabled = Collider.enabled;
        Collider.enabled = true;
        
        var colliderOffset = Collider.bounds.center - transform.position;
        var colliderExtents = Collider.bounds.size / 2;
        
        // The four corners lie on the bounds' -z face. Example: bounds center (0,1,0), position
        // (0,0,0) and size (2,2,2) give offset (0,1,0) and extents (1,1,1), so top-left is
        // (-1,2,-1) and bottom-right is (1,0,-1).
        var topLeftLocal = colliderOffset + Vector3.Scale(colliderExtents, new Vector3(-1, 1, -1));
        var topRightLocal = colliderOffset + Vector3.Scale(colliderExtents, new Vector3(1, 1, -1));
        var btmRightLocal = colliderOffset + Vector3.Scale(colliderExtents, new Vector3(1, -1, -1));
        var btmLeftLocal = colliderOffset + Vector3.Scale(colliderExtents, new Vector3(-1, -1, -1));

        _frontQuadrilateralLocal = new Quadrilateral(topLeftLocal, topRightLocal, btmRightLocal, btmLeftLocal);

        Collider.enabled = colEnabled;
    }

    public void Init(GameManager gameManager)
    {
        _stageManager = gameManager.StageManager;
        
        // Replaces any collider set in the inspector or found in OnEnable with the first Collider
        // on this object.
        Collider = GetComponent<Collider>();
        DefaultRotation = transform.rotation;

        // Records local position, parent and rotation as the spot ReturnToDefaultTransform goes
        // back to.
        SaveTransform();

        if (Actions == null) {
            Actions = new DraggableObjectActions();
        }

        if (Animator == null)
        {
            Animator = GetComponentInChildren<Animator>();
        }

        // A FollowerObject on the same object is kept off until its StartFollowing is called, but
        // it is initialised here so it can reach the stage manager.
        _follower = GetComponent<FollowerObject>();
        if (_follower != null) {
            _follower.enabled = false;
            _follower.Init(gameManager);
        }

        // Includes inactive children, so renderers switched on later still get layer changes and
        // glow.
        _renderers = GetComponentsInChildren<Renderer>(true);

        // Starts a 10-second tween from the current intensity to 0. While materials aren't set up,
        // SetGlowInternal ignores values of 0 or less, so no material copies are made yet.
        SetGlow(GlowStrength.None);

        _draggedRotation = gameManager.Camera.Cam.transform.rotation;
        Collider.enabled = !Disabled;
    }

    /// <summary>
    /// Reading renderer.materials gives each renderer its own material instances. Glow changes
    /// therefore touch only this object, and each one's starting emission colour is stored for
    /// blending.
    /// </summary>
    private void InitMaterials()
    {
        var materialList = new List<MatSettings>();
        foreach (var renderer in _renderers)
        {
            //skip of the object is 2d object
            switch (renderer)
            {
                // Sprite and particle renderers are left out, so their materials never get
                // emission changes.
                case SpriteRenderer _:
                case ParticleSystemRenderer _:
                    continue;
            }

            foreach (var m in renderer.materials)
            {
                if (m.HasColor(EmissionColor)) {
                    var mat = new MatSettings();
                    mat.Mat = m;
                    // The emission keyword must be on for the emission colour set later to show at
                    // all.
                    m.EnableKeyword("_EMISSION");
                    mat.Emission = m.GetColor(EmissionColor);
                    materialList.Add(mat);
                }
            }
        }

        _materials = materialList.ToArray();
        _materialsInited = true;
    }

    public void SaveTransform()
    {
        _defaultPosition = transform.localPosition;
        _defaultParent = transform.parent;
        DefaultRotation = transform.rotation;
    }

    public Vector3 GetHeadPosition() {
        return PivotOverride != null ? PivotOverride.position : transform.position;
    }

    /// <summary>
    /// Unlike GetHeadPosition, this returns the local offset, and zero when there is no override.
    /// </summary>
    public Vector3 GetPivotPosition() {
        return PivotOverride != null ? PivotOverride.localPosition : Vector3.zero;
    }

    /// <summary>
    /// Clears any glow, switches the animator from landing to floating, and moves every renderer
    /// onto the DragPlane layer while the object is held.
    /// </summary>
    public void Select()
    {
        SetGlow(GlowStrength.None);

        if (ObjectType.HasCharacterAnimations() && Animator != null)
        {
            Animator.ResetTrigger((int)AnimatorTrigger.LandTrigger);
            Animator.SetTrigger((int)AnimatorTrigger.FloatTrigger);
        }

        var draggingLayer = LayerMask.NameToLayer("DragPlane");

        foreach (var renderer in _renderers)
        {
            // Renderers destroyed since Init compare equal to null and are skipped.
            if (renderer == null)
                continue;
            renderer.gameObject.layer = draggingLayer;
        }

        _selected = true;
    }

    public void DragAndHold() {
        if (Actions == null)
            return;

        // The drag interaction is invoked with no objects, so only callbacks that ignore their
        // arguments get useful input.
        Actions.OnDragActionsInteraction?.Invoke(null, null);
    }

    public void Deselect()
    {
        // Without a prior Select this does nothing. OnDeselected therefore fires at most once for
        // each Select.
        if (!_selected)
            return;

        if(!DontResetAnimationsOnDeselect){
            if (!DontReturnOnDeselect && ObjectType.HasCharacterAnimations() && Animator != null)
            {
                Animator.ResetTrigger((int)AnimatorTrigger.FloatTrigger);
                Animator.SetTrigger((int)AnimatorTrigger.LandTrigger);
            }
        }

        var defaultLayer = LayerMask.NameToLayer("Default");

        foreach (var renderer in _renderers)
        {
            if (renderer == null)
                continue;
            renderer.gameObject.layer = defaultLayer;
        }

        _selected = false;

        OnDeselected.Invoke();
    }

    /// <summary>
    /// None maps to 0, Low to 0.7 and High to 2.35. Killing the old tween first stops two tweens
    /// from writing the emission at once. The default time is 10 seconds with InOutCubic easing.
    /// </summary>
    public void SetGlow(GlowStrength glowStrength, float time = 10)
    {
        var intensity = 0f;
        switch (glowStrength)
        {
            case GlowStrength.High:
                intensity = 2.35f;
                break;
            case GlowStrength.Low:
                intensity = .7f;
                break;
        }

        _glowTween?.Kill();
        _glowTween = DOTween.To(() => _glowIntensity, a =>
        {
            _glowIntensity = a;
            SetGlowInternal(a);
        }, intensity, time).SetEase(Ease.InOutCubic);
    }

    private void SetGlowInternal(float intensity)
    {
        // Fading to zero before any glow was shown needs no material changes, so no instances are
        // created.
        if (intensity <= 0 && !_materialsInited)
            return;

        if (!_materialsInited)
        {
            InitMaterials();
        }

        var color = new Color(0 / 255f, 145 / 255f, 191 / 255f);
        foreach (var settings in _materials)
        {
            var mat = settings.Mat;
            
            // Keeps the changing emission out of global illumination.
            mat.globalIlluminationFlags = MaterialGlobalIlluminationFlags.EmissiveIsBlack;
            if (settings.HasEmissionColor())
            {
                // Color.Lerp clamps its factor to 0..1. Low (0.7) blends 70% of the way to the
                // highlight colour, and High (2.35) reaches the full highlight colour. The else
                // branch multiplies instead, so High gives 2.35 times the colour.
                mat.SetColor(EmissionColor, Color.Lerp(settings.Emission, color, intensity));
            }
            else
            {
                mat.SetColor(EmissionColor, color * intensity);
            }
        }
    }

    public void ReturnToDefaultTransform()
    {
        MoveTo(_defaultParent, _defaultPosition, DefaultRotation);
    }

    public void ReturnToDefaultRotation(float tweenTime = .2f)
    {
        // Only rotates. The saved default transform is not updated.
        transform.DORotateQuaternion(DefaultRotation, tweenTime);
    }

    public void ReturnToDefaultParent()
    {
        transform.parent = _defaultParent;
    }


    public void SnapTo(SnapPoint point, Quaternion rotation, float tweenTime = .2f)
    {
        // The point's localPosition is applied in this object's current parent space, so the
        // result matches the point's place only when both share a parent.
        MoveTo(transform.parent, point.transform.localPosition, rotation, tweenTime);
    }

    public void SnapToNoOverridePosition(SnapPoint point, float tweenTime = .2f)
    {
        MoveTo(transform.parent, point.transform.localPosition, DefaultRotation, tweenTime);
    }

    private void MoveTo(Transform parent, Vector3 target, Quaternion rotation, float tweenTime = .2f)
    {
        transform.parent = parent;
        
        // A zero tween time moves at once and saves the new transform right away.
        if (tweenTime == 0f) {
			transform.localPosition = target;
			transform.rotation = rotation;
            SaveTransform();
        } else {
			// Kills every tween on this transform, including a running walk or rotation tween,
			// before starting the move.
			transform.DOKill();
			transform.DOLocalMove(target, tweenTime).SetEase(Ease.Linear);
			// The new transform becomes the default only when the rotation tween completes. If it
			// is killed first, the earlier default stays.
			transform.DORotateQuaternion(rotation, tweenTime).OnComplete(() => {
				SaveTransform();
			});
		}
    }

    public Vector3 GetObjectPivotOffset()
    {
        if (PivotOverride != null)
            return PivotOverride.localPosition * transform.localScale.y;
        return Collider.bounds.center - transform.position;
    }

    public Quadrilateral GetFrontQuadrilateral(bool dragged = false)
    {
        var pointA = _frontQuadrilateralLocal.A;
        var pointB = _frontQuadrilateralLocal.B;
        var pointC = _frontQuadrilateralLocal.C;
        var pointD = _frontQuadrilateralLocal.D;

        if (dragged)
        {
            // Rotating by the camera rotation turns the world-axis box face to face the camera
            // while the object is dragged.
            pointA = _draggedRotation * pointA;
            pointB = _draggedRotation * pointB;
            pointC = _draggedRotation * pointC;
            pointD = _draggedRotation * pointD;
        }

        var pos = transform.position;
        return new Quadrilateral(pos + pointA, pos + pointB, pos + pointC, pos + pointD);
    }

    public void SetEnabled(bool enabled)
    {
        Disabled = !enabled;
        // Disabling also clears glow and drops any selection before the collider is turned off.
        if (!enabled) {
            SetGlow(GlowStrength.None);
            Deselect();
        }
        Collider.enabled = !Disabled;
    }

    /// <summary>
    /// Checks both directions. Interactions with no callbacks are skipped. An interaction matches
    /// when its Target is the other object, or when it has no Target and its TargetType equals the
    /// other's ObjectType.
    /// </summary>
    public bool HasInteractionWith(DraggableObject other)
    {
        if (Disabled || other.Disabled)
            return false;

        if (Actions != null && Actions.Interactions != null)
        {
            foreach (var interaction in Actions.Interactions)
            {
                if (!interaction.AnyActive()) continue;
                
                if (interaction.Target == other)
                    return true;

                if (interaction.Target == null && interaction.TargetType == other.ObjectType)
                    return true;
            }
        }

        if (other.Actions != null && other.Actions.Interactions != null)
        {
            foreach (var interaction in other.Actions.Interactions)
            {
                if (!interaction.AnyActive()) continue;
                if (interaction.Target == this)
                    return true;

                if (interaction.Target == null && interaction.TargetType == ObjectType)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Unity editor callback run when the component is added or reset. It finds an Animator in
    /// children and a Collider, and adds a BoxCollider when there is none.
    /// </summary>
    private void Reset()
    {
        if (Animator == null)
            Animator = GetComponentInChildren<Animator>();

        if (Collider == null)
        {
            Collider = gameObject.GetComponent<Collider>();
            if (Collider == null)
            {
                Collider = gameObject.AddComponent<BoxCollider>();
            }
        }
    }

    public void InteractWith(DraggableObject object2)
    {
        if (Actions == null || Actions.Interactions == null)
            return;

        var anyMarked = false;
        foreach (var interaction in Actions.Interactions)
        {
            // Unlike HasInteractionWith, this checks only this object's list, ignores Disabled and
            // AnyActive, and matches by type whenever TargetType isn't Unknown, even if a
            // different Target is set.
            if (interaction.Target == object2 || interaction.TargetType != ObjectType.Unknown && interaction.TargetType == object2.ObjectType)
            {
                interaction.Invoke(this, object2);
                anyMarked |= interaction.MarkedForDelete;
            }
        }

        // Removal waits until after the loop, because changing the list during foreach would
        // throw.
        if (anyMarked)
        {
            RemoveMarkedForDeleteInteractions();
        }
    }

    public void RemoveMarkedForDeleteInteractions()
    {
        Actions.Interactions.RemoveAll(a => a.MarkedForDelete);
    }

    /// <summary>
    /// Walks within the stage that is active at call time. Yielding the nested coroutine makes the
    /// caller wait for the whole walk.
    /// </summary>
    public IEnumerator WalkTo(Vector3 targetPosition, float speed = Utility.DefaultWalkSpeed)
    {
        var targetStage = _stageManager.ActiveStage;
        yield return WalkTo(targetStage, targetPosition, speed);
    }


    public IEnumerator WalkTo(StageName targetStage, Vector3 targetPosition, float speed = Utility.DefaultWalkSpeed) {
        var actualTargetStage = _stageManager.GetStageByName(targetStage);
        yield return WalkTo(actualTargetStage, targetPosition, speed);
    }
    

    /// <summary>
    /// Raising the counter makes a running WalkTo leave at its next wait check. Tweens tagged with
    /// this object's id are killed, and the animator switches from walk to idle.
    /// </summary>
    public void StopWalk() {
        _walkStops++;
        WalkInProgress = false;
        DOTween.Kill(WalkTweenId);
        Animator.ResetTrigger((int)AnimatorTrigger.WalkTrigger);
        Animator.SetTrigger((int)AnimatorTrigger.IdleTrigger);
    }

    public IEnumerator WalkTo(Stage targetStage, Vector3 targetPosition, float speed = Utility.DefaultWalkSpeed) {
        if (WalkInProgress) {
            Debug.LogWarning("first stop walk!");
            StopWalk();
        }
        // Snapshot of the stop counter. After each wait, a mismatch means StopWalk ran and the
        // rest of the walk is skipped.
        var walkStops = _walkStops;
        // Reparenting first means transform.localPosition and targetPosition are compared in the
        // target stage's space.
        transform.parent = targetStage.transform;

        Vector3 direction = transform.localPosition - targetPosition;
        // Within 0.02 units, the walk ends before the object is disabled or its triggers are
        // changed.
        if (direction.magnitude < 0.02f) {
            // allready reached position
            Debug.Log("stop walk, already here");
            yield break;
        }

        // get rid of idle trigger first
        Animator.ResetTrigger((int)AnimatorTrigger.IdleTrigger);

        // disable drags
        SetEnabled(false);

        WalkInProgress = true;
        
        
        // May jump the object to the screen edge nearest its snap point, so the direction is
        // computed again below.
        CheckForOffscreenPosition(targetStage);
        
        direction = transform.localPosition - targetPosition;
        // The forward axis points along localPosition minus target, the vector from the target
        // toward the object.
        var lookRotation = Quaternion.LookRotation(direction);

        transform.DORotateQuaternion(lookRotation, .3f).SetId(WalkTweenId);
        
        yield return new WaitForSeconds(.3f);
        if (walkStops != _walkStops)
            yield break;
        
        Animator.SetTrigger((int)AnimatorTrigger.WalkTrigger);

        // Duration is distance over speed. Example: 6 units at speed 2 gives a 3-second linear
        // move.
        var time = Vector3.Distance(targetPosition, transform.localPosition) / speed;
        transform.DOLocalMove(targetPosition, time).SetEase(Ease.Linear).SetId(WalkTweenId);

        yield return new WaitForSeconds(time);
        if (walkStops != _walkStops)
            yield break;
        Animator.SetTrigger((int)AnimatorTrigger.IdleTrigger);

        transform.DORotateQuaternion(DefaultRotation, .3f).SetId(WalkTweenId);
        
        yield return new WaitForSeconds(.3f);
        if (walkStops != _walkStops)
            yield break;

        Animator.SetTrigger((int)AnimatorTrigger.IdleTrigger);
        // Registers with the stage and re-enables dragging only after a walk that was not stopped.
        targetStage.AddDraggable(this);

        SetEnabled(true);

        WalkInProgress = false;
    }

    /// <summary>
    /// If the world x is beyond OffScreenPosOffset on either side, the object moves to that offset
    /// on the side where its snap point lies relative to the player's snap point. Example: snap x 1
    /// and player x -1 give sign 1, so an object at x below -OffScreenPosOffset lands at
    /// +OffScreenPosOffset.
    /// </summary>
    private bool CheckForOffscreenPosition(Stage targetStage)
    {
        var pos = transform.position;

        var snapPoint = targetStage.GetSnapPointByCharacter(ObjectType);
        var playerPoint = targetStage.GetSnapPointByCharacter(ObjectType.Player);

        var sign = snapPoint.transform.position.x > playerPoint.transform.position.x ? 1 : -1;
        
        if (pos.x < -Utility.OffScreenPosOffset) {
            transform.position = new Vector3(sign * Utility.OffScreenPosOffset, pos.y, pos.z);
            return true;
        }

        if (pos.x > Utility.OffScreenPosOffset) {
            transform.position = new Vector3(sign * Utility.OffScreenPosOffset, pos.y, pos.z);
            return true;
        }

        return false;
    }
    
    public void PlayAnimation(AnimatorTrigger trigger)
    {
        Animator.SetTrigger((int)trigger);
    }
}
