// Stand-in for the Unity engine: the life cycle of objects and behaviours (wake, enable, frames, destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Behaviour> _behaviours = new List<Behaviour>();
        private static readonly List<GameObject> _destroyQueue = new List<GameObject>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        internal static bool Deferring;
        internal static GameObject PrefabRoot;

        internal static void Register(GameObject go) => Objects.Add(go);

        internal static void Added(Behaviour b)
        {
            _behaviours.Add(b);
            if (!Deferring && b._gameObject.activeInHierarchy)
            {
                Wake(b);
            }
        }

        // Awake once, then OnEnable if the behaviour is enabled and its object active.
        internal static void Wake(Behaviour b)
        {
            if (b._isDestroyed)
            {
                return;
            }
            if (!b._awoken)
            {
                b._awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b._live && !b._isDestroyed && b._gameObject.activeInHierarchy)
            {
                b._live = true;
                Send(b, "OnEnable");
            }
        }

        internal static void WakeAll()
        {
            foreach (var b in _behaviours.ToArray())
            {
                if (!b._awoken && !b._isDestroyed && b._gameObject.activeInHierarchy)
                {
                    Wake(b);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (Deferring || !b._awoken || b._isDestroyed || !b._gameObject.activeInHierarchy)
            {
                return;
            }
            if (b.enabled && !b._live)
            {
                b._live = true;
                Send(b, "OnEnable");
            }
            else if (!b.enabled && b._live)
            {
                b._live = false;
                Send(b, "OnDisable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (Deferring)
            {
                return;
            }
            if (nowActive)
            {
                Activate(go._transform);
            }
            else
            {
                Deactivate(go._transform);
            }
        }

        private static void Activate(Transform t)
        {
            GameObject go = t._gameObject;
            foreach (var c in go._components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if (c is Behaviour b)
                {
                    Wake(b);
                }
            }
            foreach (var child in t._children.ToArray())
            {
                if (child._gameObject._activeSelf && go.activeInHierarchy)
                {
                    Activate(child);
                }
            }
        }

        private static void Deactivate(Transform t)
        {
            foreach (var c in t._gameObject._components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                }
                if (c is Behaviour b && b._live)
                {
                    b._live = false;
                    Send(b, "OnDisable");
                }
            }
            foreach (var child in t._children.ToArray())
            {
                if (child._gameObject._activeSelf)
                {
                    Deactivate(child);
                }
            }
        }

        // Calls a message method (private or public, as the engine does) and logs what it throws.
        internal static void Send(Behaviour b, string message)
        {
            Type type = b.GetType();
            if (!_messages.TryGetValue((type, message), out var m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                }
                _messages[(type, message)] = m;
            }
            if (m == null)
            {
                return;
            }
            try
            {
                // Any message that returns an IEnumerator runs as a coroutine here, while Unity
                // allows this for Start but not for Awake, Update or LateUpdate.
                if (m.Invoke(b, null) is IEnumerator routine && b is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>
        /// A frame here calls no FixedUpdate and runs no physics step, both of which Unity's player
        /// loop has.
        /// </summary>
        internal static void Frame()
        {
            Time.Advance();
            Input.NextFrame();
            Behaviour[] all = _behaviours.ToArray();
            foreach (var b in all)
            {
                if (b._live && !b._started)
                {
                    b._started = true;
                    Send(b, "Start");
                }
            }
            // A behaviour enabled during this frame's updates waits for the next frame.
            all = Array.FindAll(_behaviours.ToArray(), b => b._live && b._started);
            foreach (var b in all)
            {
                if (b._live)
                {
                    Send(b, "Update");
                }
            }
            Coroutines.Run();
            foreach (var b in all)
            {
                if (b._live && b._started)
                {
                    Send(b, "LateUpdate");
                }
            }
            Host.RaiseAfterLateUpdate();
            ProcessDestroys();
            Host.LoadPendingScene();
        }

        /// <summary>
        /// Unity's Destroy also takes a single component; here anything but a GameObject fails the
        /// cast with an InvalidCastException.
        /// </summary>
        internal static void QueueDestroy(Object obj) => _destroyQueue.Add((GameObject)obj);

        private static void ProcessDestroys()
        {
            while (_destroyQueue.Count > 0)
            {
                var due = _destroyQueue.ToArray();
                _destroyQueue.Clear();
                foreach (var go in due)
                {
                    DestroyNow(go);
                }
            }
        }

        // The game destroys whole objects only.
        internal static void DestroyNow(GameObject go)
        {
            if (go._isDestroyed)
            {
                return;
            }
            if (go.activeInHierarchy)
            {
                Deactivate(go._transform);
            }
            go._transform._parent?._children.Remove(go._transform);
            DestroyTree(go._transform);
        }

        private static void DestroyTree(Transform t)
        {
            foreach (var child in t._children.ToArray())
            {
                DestroyTree(child);
            }
            GameObject go = t._gameObject;
            foreach (var c in go._components.ToArray())
            {
                if (c is Behaviour b)
                {
                    Gone(b);
                }
                c._isDestroyed = true;
            }
            go._isDestroyed = true;
            Objects.Remove(go);
        }

        private static void Gone(Behaviour b)
        {
            if (b is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
            }
            b._live = false;
            if (b._awoken)
            {
                Send(b, "OnDestroy");
            }
            _behaviours.Remove(b);
        }

        // Destroys every object of the scene, with the callbacks, as a scene unload does.
        internal static void UnloadScene()
        {
            foreach (var go in Objects.ToArray())
            {
                if (!go._isDestroyed && go._transform._parent == null)
                {
                    DestroyNow(go);
                }
            }
            _destroyQueue.RemoveAll(go => go._isDestroyed);
            PrefabRoot = null;
        }

        // Forgets everything without callbacks: a fresh start.
        internal static void Clear()
        {
            foreach (var go in Objects)
            {
                go._isDestroyed = true;
                go._components.ForEach(c => c._isDestroyed = true);
            }
            Objects.Clear();
            _behaviours.Clear();
            _destroyQueue.Clear();
            Coroutines.Clear();
            PrefabRoot = null;
            Deferring = false;
        }

        internal static List<Object> Find(Type type, bool includeInactive)
        {
            var list = new List<Object>();
            foreach (var go in Objects)
            {
                if ((!includeInactive && !go.activeInHierarchy) || IsPrefab(go))
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    list.Add(go);
                }
                foreach (var c in go._components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        list.Add(c);
                    }
                }
            }
            return list;
        }

        internal static bool IsPrefab(GameObject go) => PrefabRoot != null && go._transform.root == PrefabRoot._transform;
    }

    // Fills serialised fields the way the engine's deserialiser leaves them: never null.
    internal static class FieldInit
    {
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (_fields.TryGetValue(type, out var result))
            {
                return result;
            }
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                 && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    {
                        list.Add(f);
                    }
                }
            }
            return _fields[type] = list.ToArray();
        }

        internal static void InitFields(object target, int depth = 0)
        {
            // Nesting stops after eight levels here (depth 0 to 7), where Unity's serializer stops
            // at a depth limit of ten.
            if (depth > 7)
            {
                return;
            }
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null)
                {
                    continue;
                }
                Type ft = f.FieldType;
                object value = null;
                if (ft == typeof(string))
                {
                    value = "";
                }
                else if (ft.IsArray && ft.GetArrayRank() == 1)
                {
                    value = Array.CreateInstance(ft.GetElementType(), 0);
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                {
                    value = Activator.CreateInstance(ft);
                }
                else if (IsSerializableClass(ft))
                {
                    value = Activator.CreateInstance(ft, true);
                    InitFields(value, depth + 1);
                }
                if (value != null)
                {
                    f.SetValue(target, value);
                }
            }
        }

        internal static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
            && !t.IsArray && t.Namespace?.StartsWith("System") != true
            && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
    }
}
