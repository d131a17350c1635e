// Stand-in for the Unity engine: Animator (records parameters and triggers; no clips), clips and assets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public AnimationClip() { }
        public AnimationClip(string name, float length = 1f)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; set; } = 1;
    }

    // No state machine: SetTrigger leaves the trigger set until ResetTrigger. Every call is also logged in
    // Log ("SetTrigger Walk", "ResetTrigger Walk", "SetBool Open True", "Play Idle"), by name where the id
    // came from StringToHash and by number otherwise.
    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> _hashNames = new Dictionary<int, string>();
        private Dictionary<int, object> _parameters = new Dictionary<int, object>();

        public readonly List<string> Log = new List<string>();

        public float speed { get; set; } = 1;

        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name)
            {
                h = (h ^ c) * 16777619;
            }
            _hashNames[(int)h] = name;
            return (int)h;
        }

        public static string HashName(int id) => _hashNames.TryGetValue(id, out var n) ? n : id.ToString();

        private void Record(string what, int id, object value = null) =>
            Log.Add(value == null ? $"{what} {HashName(id)}" : $"{what} {HashName(id)} {value}");

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        public void SetTrigger(int id)
        {
            _parameters[id] = true;
            Record("SetTrigger", id);
        }

        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));

        public void ResetTrigger(int id)
        {
            _parameters[id] = false;
            Record("ResetTrigger", id);
        }

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);

        public void SetBool(int id, bool value)
        {
            _parameters[id] = value;
            Record("SetBool", id, value);
        }

        public bool GetBool(int id) => _parameters.TryGetValue(id, out var v) && v is bool b && b;

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);

        public void SetFloat(int id, float value)
        {
            _parameters[id] = value;
            Record("SetFloat", id, value);
        }

        public float GetFloat(int id) => _parameters.TryGetValue(id, out var v) && v is float f ? f : 0;

        public void Play(string stateName, int layer = -1, float normalizedTime = 0) => Play(StringToHash(stateName), layer, normalizedTime);

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0) => Record("Play", stateNameHash);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            FieldInit.InitFields(so);
            return so;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
        public override string ToString() => text;
    }
}
