// Stand-in for the Unity engine: Canvas, the UI graphics and button, and the event system's pointer clicks.
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    // A root canvas not in world space is the screen: 1920x1080 pixels, so UI positions are screen pixels.
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        private RenderMode _renderMode;

        public RenderMode renderMode
        {
            get => _renderMode;
            set
            {
                _renderMode = value;
                UpdateScreen();
            }
        }

        public int sortingOrder { get; set; }
        public float scaleFactor { get; set; } = 1;
        public Camera worldCamera { get; set; }
        public bool isRootCanvas => transform._parent == null || transform._parent.GetComponentInParent<Canvas>(true) == null;
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);

        internal override void OnAdded() => UpdateScreen();

        private void UpdateScreen() => ((RectTransform)transform)._isScreen = _renderMode != RenderMode.WorldSpace && isRootCanvas;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private Color _color = Color.white;
        private bool _raycastTarget = true;

        public virtual Color color
        {
            get => _color;
            set => _color = value;
        }

        public virtual bool raycastTarget
        {
            get => _raycastTarget;
            set => _raycastTarget = value;
        }

        public virtual Material material { get; set; }
        public RectTransform rectTransform => (RectTransform)transform;
        public Canvas canvas => GetComponentInParent<Canvas>(true);

        public virtual void SetAllDirty() => SetVerticesDirty();
        public virtual void SetVerticesDirty() { }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1;
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        private bool _interactable = true;

        public bool interactable
        {
            get => _interactable;
            set => _interactable = value;
        }

        public virtual bool IsInteractable() => _interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => _onClick;
            set => _onClick = value;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                _onClick.Invoke();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public GameObject pointerPress { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        // Pointer events raycast the topmost UI object under the point (a raycast-target graphic or a
        // handler) and go to the nearest handler on it or above it.
        internal static void Click(Vector2 screenPos)
        {
            GameObject hit = Raycast(screenPos);
            var data = new PointerEventData { position = screenPos, pointerPress = hit };
            Send<IPointerDownHandler>(hit, h => h.OnPointerDown(data));
            Send<IPointerUpHandler>(hit, h => h.OnPointerUp(data));
            Send<IPointerClickHandler>(hit, h => h.OnPointerClick(data));
        }

        internal static GameObject Raycast(Vector2 screenPos)
        {
            var canvases = Engine.Find(typeof(Canvas), false).ConvertAll(o => (Canvas)o)
                .FindAll(c => c.isActiveAndEnabled && ((RectTransform)c.transform)._isScreen);
            GameObject top = null;
            foreach (var c in canvases.OrderBy(c => c.sortingOrder))
            {
                Walk(c.transform, screenPos, ref top);
            }
            return top;
        }

        private static void Walk(Transform t, Vector2 p, ref GameObject top)
        {
            GameObject go = t._gameObject;
            if (!go.activeInHierarchy)
            {
                return;
            }
            bool target = go._components.Exists(c => (c is Graphic g && g.raycastTarget || c is IEventSystemHandler)
                && c is Behaviour b && b.isActiveAndEnabled);
            if (target && t is RectTransform rt && !rt._isScreen && rt.WorldRect().Contains(p))
            {
                top = go;
            }
            foreach (var child in t._children)
            {
                Walk(child, p, ref top);
            }
        }

        private static void Send<T>(GameObject hit, Action<T> call) where T : IEventSystemHandler
        {
            for (Transform t = hit?._transform; t != null; t = t._parent)
            {
                var handlers = t._gameObject._components.FindAll(c => c is T && c is Behaviour b && b.isActiveAndEnabled);
                if (handlers.Count > 0)
                {
                    foreach (var h in handlers)
                    {
                        try
                        {
                            call((T)(object)h);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                    return;
                }
            }
        }
    }
}
