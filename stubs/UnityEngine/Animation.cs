// Stand-in for the Unity engine: Animator (a speed and triggers; no clips, no state machine), clips and assets.
using System;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
    }

    // Nothing reads a trigger back and no clip plays, so setting or resetting one changes nothing.
    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1;

        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name)
            {
                h = (h ^ c) * 16777619;
            }
            return (int)h;
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        public void SetTrigger(int id) { }

        public void ResetTrigger(int id) { }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Activator.CreateInstance(typeof(T), true);
            so.name = "";
            FieldInit.InitFields(so);
            return so;
        }
    }

    public class TextAsset : Object
    {
    }
}
