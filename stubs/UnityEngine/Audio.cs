// Stand-in for the Unity engine: audio sources (which print the clips they play), clips and the mixer (which plays nothing).
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Linear
    }

    public sealed class AudioClip : Object
    {
        // A blank clip, for the host.
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    // Prints "sound: CLIP" on Play and PlayOneShot.
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float reverbZoneMix { get; set; } = 1;
        public float dopplerLevel { get; set; } = 1;
        public float minDistance { get; set; } = 1;
        public float maxDistance { get; set; } = 500;
        public AudioRolloffMode rolloffMode { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        /// <summary>
        /// Play sets time to 0 and nothing advances it here, while Unity moves it along as the clip
        /// plays.
        /// </summary>
        public float time { get; set; }

        private void OnEnable()
        {
            if (playOnAwake && clip != null)
            {
                Play();
            }
        }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (clip == null)
            {
                return;
            }
            time = 0;
            Host.Print("sound: " + clip.name);
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            if (oneShot != null && isActiveAndEnabled)
            {
                Host.Print("sound: " + oneShot.name);
            }
        }
    }
}

namespace UnityEngine.Audio
{
    // Hands out its snapshots by name; no sound is mixed, so a transition changes nothing.
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, AudioMixerSnapshot> _snapshots = new Dictionary<string, AudioMixerSnapshot>();

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            // A name the mixer does not have gets a new snapshot here, where Unity's FindSnapshot
            // returns null.
            if (!_snapshots.TryGetValue(name, out var s))
            {
                _snapshots[name] = s = new AudioMixerSnapshot { name = name };
            }
            return s;
        }

        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach) { }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup(string name)
        {
            this.name = name;
        }
    }

    public class AudioMixerSnapshot : Object
    {
    }
}
