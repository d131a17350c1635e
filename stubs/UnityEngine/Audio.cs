// Stand-in for the Unity engine: audio sources (which print the clips they play), clips and the mixer (which records).
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear,
        Custom
    }

    public sealed class AudioClip : Object
    {
        // A blank clip of the given length, for the host.
        public AudioClip(string name, float length = 1f)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }

    // Plays on the real clock (as audio does, whatever the time scale); prints "sound: CLIP" on Play and PlayOneShot.
    public sealed class AudioSource : Behaviour
    {
        private bool _playing;
        private bool _paused;
        private float _startTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float reverbZoneMix { get; set; } = 1;
        public float dopplerLevel { get; set; } = 1;
        public float minDistance { get; set; } = 1;
        public float maxDistance { get; set; } = 500;
        public AudioRolloffMode rolloffMode { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying => _playing && !_paused && clip != null && (loop || Elapsed < clip.length);

        public float time
        {
            get => clip == null || !_playing ? 0 : loop ? Elapsed % clip.length : Mathf.Min(Elapsed, clip.length);
            set => _startTime = Time.unscaledTime - value / Mathf.Max(pitch, 0.01f);
        }

        private float Elapsed => (Time.unscaledTime - _startTime) * Mathf.Abs(pitch);

        private void OnEnable()
        {
            if (playOnAwake && clip != null)
            {
                Play();
            }
        }

        private void OnDisable() => _playing = false;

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
            _playing = true;
            _paused = false;
            _startTime = Time.unscaledTime;
            Host.Print("sound: " + clip.name);
        }

        public void PlayOneShot(AudioClip oneShot) => PlayOneShot(oneShot, 1);

        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            if (oneShot != null && isActiveAndEnabled)
            {
                Host.Print("sound: " + oneShot.name);
            }
        }

        public void Stop() => _playing = _paused = false;
        public void Pause() => _paused = _playing;
    }
}

namespace UnityEngine.Audio
{
    // Records what is asked of it: parameters by name, and the snapshot transitions in order.
    public class AudioMixer : Object
    {
        public readonly Dictionary<string, float> Parameters = new Dictionary<string, float>();
        public readonly List<string> Transitions = new List<string>();
        private readonly Dictionary<string, AudioMixerSnapshot> _snapshots = new Dictionary<string, AudioMixerSnapshot>();

        public AudioMixer(string name = "Mixer") { this.name = name; }

        public bool SetFloat(string name, float value)
        {
            Parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => Parameters.TryGetValue(name, out value);

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            if (!_snapshots.TryGetValue(name, out var s))
            {
                _snapshots[name] = s = new AudioMixerSnapshot(this, name);
            }
            return s;
        }

        // Recorded as "name=weight,name=weight over T".
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            var parts = new List<string>();
            for (int i = 0; i < snapshots.Length; i++)
            {
                parts.Add($"{snapshots[i].name}={weights[i]}");
            }
            Transitions.Add($"{string.Join(",", parts)} over {timeToReach}");
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup(AudioMixer mixer, string name)
        {
            audioMixer = mixer;
            this.name = name;
        }

        public AudioMixer audioMixer { get; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixerSnapshot(AudioMixer mixer, string name)
        {
            audioMixer = mixer;
            this.name = name;
        }

        public AudioMixer audioMixer { get; }
        public void TransitionTo(float timeToReach) => audioMixer.TransitionToSnapshots(new[] { this }, new[] { 1f }, timeToReach);
    }
}
