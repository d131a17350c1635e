// Stand-in for the Unity engine: Canvas, the UI graphics and button, and the event system's pointer clicks.
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    // A root canvas is the screen: 1920x1080 pixels, so UI positions are screen pixels.
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        /// <summary>
        /// This is read-only and fixed at 1 in this stub, unlike Unity, where scaleFactor can be
        /// set, as a CanvasScaler does, to scale the whole canvas.
        /// </summary>
        public float scaleFactor { get; } = 1;
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);

        internal override void OnAdded() =>
            ((RectTransform)transform)._isScreen = transform._parent == null || transform._parent.GetComponentInParent<Canvas>(true) == null;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick { get; } = new UnityEvent();

        /// <summary>
        /// Unity's Button also ignores any click that is not from the left button and consults its
        /// CanvasGroups for interactability. Here eventData carries no button, so every click that
        /// reaches an active, interactable button invokes onClick.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable)
            {
                onClick.Invoke();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    // Nothing here moves a pointer over an object, so no enter or exit is sent.
    public interface IPointerEnterHandler : IEventSystemHandler { }
    public interface IPointerExitHandler : IEventSystemHandler { }

    public class PointerEventData
    {
    }

    internal static class EventSystem
    {
        // A click raycasts the topmost UI object under the point (a raycast-target graphic or a
        // handler) and goes to the nearest handler on it or above it.
        internal static void Click(Vector2 screenPos)
        {
            GameObject hit = Raycast(screenPos);
            var data = new PointerEventData();
            Send<IPointerClickHandler>(hit, h => h.OnPointerClick(data));
        }

        internal static GameObject Raycast(Vector2 screenPos)
        {
            var canvases = Engine.Find(typeof(Canvas), false).ConvertAll(o => (Canvas)o)
                .FindAll(c => c.isActiveAndEnabled && ((RectTransform)c.transform)._isScreen);
            GameObject top = null;
            foreach (var c in canvases)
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
