// Stand-in for the Unity engine: the base Object (destroyed objects compare equal to null), Destroy, Instantiate and Find.
using System;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private int _instanceId = ++_nextId;
        private string _name;
        internal bool _isDestroyed;

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => _name ?? "";
        internal virtual void SetName(string value) => _name = value;

        // Gives a clone its own identity and a live state; engine types with private collections copy them here.
        internal virtual void OnCloned()
        {
            _instanceId = ++_nextId;
            _isDestroyed = false;
        }

        internal Object ShallowCopy() => (Object)MemberwiseClone();

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a._isDestroyed, bNull = b is null || b._isDestroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o._isDestroyed;

        public override bool Equals(object other) => other is Object o ? this == o : other is null && _isDestroyed;
        public override int GetHashCode() => _instanceId;
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static void Destroy(Object obj)
        {
            if (obj)
            {
                Engine.QueueDestroy(obj);
            }
        }

        /// <summary>
        /// A null original throws NullReferenceException in the cloner; Unity throws
        /// ArgumentException.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent);

        public static T FindObjectOfType<T>() where T : Object => FindObjectOfType<T>(false);

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            foreach (var o in Engine.Find(typeof(T), includeInactive))
            {
                return (T)o;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
            Engine.Find(typeof(T), includeInactive).ConvertAll(o => (T)o).ToArray();
    }

    public class UnassignedReferenceException : SystemException
    {
        public UnassignedReferenceException(string message) : base(message) { }
    }
}
