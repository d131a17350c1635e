// Stand-in for the Unity engine: Instantiate, which clones an object tree and points its inner references at the clone.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly HashSet<Type> _engineCore = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform)
        };

        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        // The original is a GameObject or one of its components; the clone is made a child of the parent.
        internal static Object Instantiate(Object original, Transform parent)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            GameObject clone = CloneTree(source._transform, map);
            clone.name = source.name + "(Clone)";
            var parts = new List<object>(map.Values);
            foreach (var part in parts)
            {
                if (part is Component c && !(c is Transform))
                {
                    FixFields(c, map);
                }
            }
            clone._transform.SetParent(parent, false);

            foreach (var part in parts)
            {
                if (part is Behaviour b)
                {
                    Engine.Added(b);
                }
            }
            return original is Component oc ? (Object)map[oc] : clone;
        }

        private static GameObject CloneTree(Transform src, Dictionary<object, object> map)
        {
            GameObject sgo = src._gameObject;
            var go = new GameObject(true) { name = sgo.name, tag = sgo.tag, layer = sgo.layer, _activeSelf = sgo._activeSelf };
            map[sgo] = go;
            foreach (var c in sgo._components)
            {
                // MemberwiseClone copies every field, private and non-serialized ones too; Unity's
                // Instantiate copies serialized data only and leaves other fields at their initial
                // values.
                var cc = (Component)c.ShallowCopy();
                cc.OnCloned();
                cc._gameObject = go;
                go._components.Add(cc);
                map[c] = cc;
                if (cc is Transform ct)
                {
                    go._transform = ct;
                    ct._parent = null;
                    ct._children = new List<Transform>();
                }
            }
            foreach (var child in src._children)
            {
                Transform ct = CloneTree(child, map)._transform;
                ct._parent = go._transform;
                go._transform._children.Add(ct);
            }
            return go;
        }

        private static FieldInfo[] Fields(Type type)
        {
            if (!_fields.TryGetValue(type, out var result))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && !_engineCore.Contains(t) && t != typeof(object); t = t.BaseType)
                {
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                }
                _fields[type] = result = list.ToArray();
            }
            return result;
        }

        private static void FixFields(object target, Dictionary<object, object> map)
        {
            foreach (var f in Fields(target.GetType()))
            {
                object v = f.GetValue(target);
                object nv = CloneValue(v, map);
                if (!ReferenceEquals(v, nv))
                {
                    f.SetValue(target, nv);
                }
            }
        }

        // Engine objects inside the tree map to their clones; an event gets its own list of listeners, empty
        // as the listeners added by code are not copied.
        private static object CloneValue(object v, Dictionary<object, object> map)
        {
            if (v == null)
            {
                return v;
            }
            if (map.TryGetValue(v, out var mapped))
            {
                return mapped;
            }
            // Lists and arrays are shared with the original and their elements are not remapped;
            // Unity gives the clone its own serialized lists and arrays.
            return v is UnityEvent ? map[v] = Activator.CreateInstance(v.GetType()) : v;
        }
    }
}
