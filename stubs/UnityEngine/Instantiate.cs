// Stand-in for the Unity engine: Instantiate, which clones an object tree and points its inner references at the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly MethodInfo _memberwiseClone =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        private static readonly HashSet<Type> _engineCore = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform)
        };

        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, (Vector3, Quaternion)? pose)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original.ShallowCopy();
                copy.OnCloned();
                copy.name = original.name + "(Clone)";
                map[original] = copy;
                FixFields(copy, map);
                return copy;
            }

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

            Transform t = clone._transform;
            if (pose.HasValue)
            {
                t.SetParent(parent, false);
                t.rotation = pose.Value.Item2;
                t.position = pose.Value.Item1;
            }
            else if (parent != null)
            {
                t.SetParent(parent, false);
                if (worldPositionStays)
                {
                    t.rotation = source._transform.rotation;
                    t.position = source._transform.position;
                }
            }
            else
            {
                t.rotation = source._transform.rotation;
                t.position = source._transform.position;
            }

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

        // Engine objects inside the tree map to their clones, containers and serialisable values are copied.
        private static object CloneValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType)
            {
                return v;
            }
            if (map.TryGetValue(v, out var mapped))
            {
                return mapped;
            }
            switch (v)
            {
                case Object _:
                    return v;
                case Delegate d:
                    return RemapDelegate(d, o => o != null && map.TryGetValue(o, out var r) && o is Object ? r : o);
                case UnityEventBase e:
                    return map[v] = e.CloneRemapped(o => o != null && map.TryGetValue(o, out var r) && o is Object ? r : o);
                case Array a when a.Rank == 1:
                {
                    var na = (Array)a.Clone();
                    map[v] = na;
                    if (!a.GetType().GetElementType().IsValueType)
                    {
                        for (int i = 0; i < na.Length; i++)
                        {
                            na.SetValue(CloneValue(a.GetValue(i), map), i);
                        }
                    }
                    return na;
                }
                case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                {
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    map[v] = nl;
                    foreach (var item in list)
                    {
                        nl.Add(CloneValue(item, map));
                    }
                    return nl;
                }
                case IDictionary dict when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(Dictionary<,>):
                {
                    var nd = (IDictionary)Activator.CreateInstance(v.GetType());
                    map[v] = nd;
                    foreach (DictionaryEntry entry in dict)
                    {
                        nd[CloneValue(entry.Key, map)] = CloneValue(entry.Value, map);
                    }
                    return nd;
                }
            }
            if (FieldInit.IsSerializableClass(v.GetType()))
            {
                object copy = _memberwiseClone.Invoke(v, null);
                map[v] = copy;
                FixFields(copy, map);
                return copy;
            }
            return v;
        }

        internal static Delegate RemapDelegate(Delegate d, Func<object, object> remap)
        {
            if (d == null)
            {
                return null;
            }
            Delegate result = null;
            foreach (var part in d.GetInvocationList())
            {
                object target = part.Target;
                object nt = remap(target);
                Delegate np = target != null && !ReferenceEquals(target, nt) ? Delegate.CreateDelegate(part.GetType(), nt, part.Method) : part;
                result = Delegate.Combine(result, np);
            }
            return result;
        }
    }
}
