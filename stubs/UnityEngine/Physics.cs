// Stand-in for the Unity engine: the perspective camera, box colliders, ray casts and layers.
using System;

namespace UnityEngine
{
    // Looks along its transform's forward axis and projects onto the whole screen (1920x1080).
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane { get; } = 0.3f;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        public static Camera main
        {
            get
            {
                foreach (var go in Engine.Objects)
                {
                    if (go.CompareTag("MainCamera") && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        // Half the view's height at distance 1.
        private float HalfHeight => MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // z is the distance along the view axis.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight * v.z;
            if (h == 0)
            {
                return new Vector3(pixelWidth / 2f, pixelHeight / 2f, v.z);
            }
            return new Vector3((0.5f + v.x / (h * aspect) * 0.5f) * pixelWidth, (0.5f + v.y / h * 0.5f) * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = HalfHeight * position.z;
            var view = new Vector3((position.x / pixelWidth - 0.5f) * 2 * h * aspect, (position.y / pixelHeight - 0.5f) * 2 * h, position.z);
            return transform.position + transform.rotation * view;
        }

        // Starts on the near plane, as the engine's does.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(near, near - transform.position);
        }
    }

    public struct RaycastHit
    {
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        // The nearest enabled box collider of an active object that the ray meets (the game puts no object on
        // the layer that ray casts ignore).
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            foreach (var go in Engine.Objects)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (var c in go._components)
                {
                    if (c is BoxCollider box && box.enabled && box.Hit(ray, out var hit)
                        && (hitInfo.collider == null || hit.distance < hitInfo.distance))
                    {
                        hitInfo = hit;
                    }
                }
            }
            return hitInfo.collider != null;
        }

        // Slab test of a ray against an axis-aligned box; distance is where it enters (0 if it starts inside).
        internal static bool RayBox(Vector3 origin, Vector3 dir, Vector3 min, Vector3 max, out float distance)
        {
            float tMin = 0, tMax = float.PositiveInfinity;
            distance = 0;
            for (int i = 0; i < 3; i++)
            {
                if (MathF.Abs(dir[i]) < 1e-9f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min[i] - origin[i]) / dir[i], t2 = (max[i] - origin[i]) / dir[i];
                tMin = MathF.Max(tMin, MathF.Min(t1, t2));
                tMax = MathF.Min(tMax, MathF.Max(t1, t2));
                if (tMin > tMax)
                {
                    return false;
                }
            }
            distance = tMin;
            return true;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        // The world-space box around the collider; empty at the object's position while disabled.
        public Bounds bounds => enabled && gameObject.activeInHierarchy ? WorldBounds() : new Bounds(transform.position, Vector3.zero);

        internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);

    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds WorldBounds()
        {
            var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
            Vector3 e = size * 0.5f;
            for (int i = 0; i < 8; i++)
            {
                b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y,
                    (i & 4) == 0 ? -e.z : e.z)));
            }
            return b;
        }

        // The ray in the box's own space, where the box is axis-aligned; the ray parameter is unchanged by the mapping.
        internal bool Hit(Ray ray, out RaycastHit hit)
        {
            hit = default;
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 e = size * 0.5f;
            if (!Physics.RayBox(o, d, center - e, center + e, out float t))
            {
                return false;
            }
            hit = new RaycastHit { distance = t, collider = this };
            return true;
        }
    }

    public struct LayerMask
    {
        // The project's layers by number; -1 for a name that is none.
        private static readonly string[] _names = { "Default", null, null, null, null, null, "DragPlane" };

        public static int NameToLayer(string layerName) => Array.IndexOf(_names, layerName);
    }
}
