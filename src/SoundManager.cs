/*
 * Builds and drives all AudioSources. Init creates one 2D UI source and one positioned source per
 * environment sound, keyed by the SoundId that matches its folder and index. StartMusic starts the
 * looping level music. UpdateSounds must be called every frame: it advances the shared clock _t,
 * on which random music and per-stage random sounds are scheduled. Order matters: Init before
 * PlaySound, StartMusic before PlayMusic, ChangeMusic or FadeOutMusicTracks, StartPrologueMusic
 * before EndPrologueMusic, and InitStage before a stage's random sounds play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;

public class SoundManager : MonoBehaviour {
    public SoundData Data;
    public LevelMusic Music;
    public PrologueMusic PrologueMusic;
    public SoundReferenceFolder UISounds;

    public SoundReferenceFolder[] EnvironmentSounds;

    private List<AudioSource> _musicSources;
    private AudioSource       _randomMusicSource;
    private AudioSource       _prologueMusicSource, _prologueAmbientSource;
    private AudioSource       _uiSoundSource;
    /// <summary>
    /// Seconds accumulated from Time.deltaTime in UpdateSounds. Every NextCall is measured against
    /// it.
    /// </summary>
    private float             _t;
    private bool              _playingMusic;

    /// <summary>
    /// SoundId is a struct, so lookups match on the values of all three of its fields.
    /// </summary>
    private Dictionary<SoundId, AudioSource> _enviroSources;

    private Stage _lastActiveStage;
    

    public void Init() {
        GameObject uiSources = new GameObject("ui sounds");

        uiSources.transform.parent = transform;
        _uiSoundSource = uiSources.AddComponent<AudioSource>();

        _uiSoundSource.loop = false;
        _uiSoundSource.playOnAwake = false;
        _uiSoundSource.outputAudioMixerGroup = Data.UI;
        _uiSoundSource.reverbZoneMix = 0f;
        
        _enviroSources = new Dictionary<SoundId, AudioSource>();
        // Each entry needs a matching SoundRef entry, or GetSoundId throws and stops Init.
        // SFX-type sounds go to the SFX group and all others to Foley.
        foreach (var f in EnvironmentSounds) {
            if (f.Sounds != null) {
                for (int i = 0; i < f.Sounds.Length; i++) {
                    var s = f.Sounds[i];
                    AudioSource source = AddEnviroSound(s.Clip, s.Volume,
                        s.Type == SoundType.SFX ? Data.SFX : Data.Foley);
                    _enviroSources[GetSoundId(i, f)] = source;
                }
            }

            if (f.SoundVariants != null) {
                for (int i = 0; i < f.SoundVariants.Length; i++) {
                    var s = f.SoundVariants[i];
                    // A variant source is created with its first clip, so each variant list needs
                    // at least one clip. PlaySound then plays a random clip from the list through
                    // it.
                    AudioSource source = AddEnviroSound(s.Clip[0], s.Volume,
                        s.Type == SoundType.SFX ? Data.SFX : Data.Foley);
                    _enviroSources[GetSoundId(i, f, true)] = source;
                }
            }
        }
    }

    AudioSource AddEnviroSound(AudioClip clip, float vol, AudioMixerGroup group) {
        GameObject go = new GameObject("enviro sound " + clip.name);
        go.transform.parent = transform;
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = vol;
        source.loop = false;
        source.playOnAwake = false;
        source.outputAudioMixerGroup = group;
        // Fully 3D with linear rolloff: full volume within 2 units, silent beyond 6.
        source.spatialBlend = 1f;
        source.rolloffMode = AudioRolloffMode.Linear;
        source.minDistance = 2f;
        source.dopplerLevel = 0f;
        source.maxDistance = 6f;

        return source;
    }


    /// <summary>
    /// Linear search over SoundRef.All for the entry with this folder name, index and variant flag.
    /// </summary>
    SoundId GetSoundId(int index, SoundReferenceFolder folder, bool variants = false) {
        foreach (var s in SoundRef.All) {
            if (s.FolderName == folder.Name && s.Id == index && s.HasVariants == variants) {
                return s;
            }
        }

        throw new Exception("sound id not found " + index + " " + folder.Name);
    }

    public void StartMusic() {
        // Guards against a second start, since the loop sources would otherwise be stacked twice.
        if (_musicSources != null && _musicSources.Count > 0) {
            Debug.LogError("music already started");
            return;
        }

        // Returns the mixer to its Standard snapshot in case FadeOutMusic silenced it.
        ResetVolMusic();
        _playingMusic = true;
        
        _musicSources = new List<AudioSource>();
        GameObject musicSources = new GameObject("music");
        musicSources.transform.parent = transform;
        
        // Every loop starts in the same frame at zero volume and fades to its own volume over
        // LoopFadeInTime.
        foreach (var sound in Music.Loops) {
            AudioSource source = musicSources.AddComponent<AudioSource>();
            source.clip = sound.Clip;
            source.volume = 0f;
            source.loop = true;
            source.outputAudioMixerGroup = Data.Music;
            source.reverbZoneMix = 0f;
            source.DOFade(sound.Volume, Music.LoopFadeInTime);
            source.Play();
            _musicSources.Add(source);
        }

        GameObject go = new GameObject("random music");
        go.transform.parent = transform;
        _randomMusicSource = go.AddComponent<AudioSource>();
        _randomMusicSource.loop = false;
        _randomMusicSource.playOnAwake = false;
        _randomMusicSource.reverbZoneMix = 0f;
        _randomMusicSource.outputAudioMixerGroup = Data.Music;
        // Each random cue is first scheduled MinDist to MaxDist seconds from now.
        foreach (var s in Music.RandomSounds) {
            s.NextCall = _t;
            s.SetNext();
        }
    }


    /// <summary>
    /// Puts the loop and the ambient bed on one object, routed to the Music and Environment groups.
    /// Both start silent and fade in linearly after 0.2 seconds.
    /// </summary>
    public void StartPrologueMusic() {
        GameObject go = new GameObject("prologue music");
        go.transform.parent = transform;
        _prologueMusicSource = go.AddComponent<AudioSource>();
        _prologueMusicSource.clip = PrologueMusic.Loop.Clip;
        _prologueMusicSource.volume = 0f;
        _prologueMusicSource.loop = true;
        _prologueMusicSource.outputAudioMixerGroup = Data.Music;
        _prologueMusicSource.Play();
        _prologueMusicSource.DOFade(PrologueMusic.Loop.Volume, PrologueMusic.FadeInTime).SetDelay(.2f).SetEase(Ease.Linear);
        
        _prologueAmbientSource = go.AddComponent<AudioSource>();
        _prologueAmbientSource.clip = PrologueMusic.Ambient.Clip;
        _prologueAmbientSource.volume = 0f;
        _prologueAmbientSource.loop = true;
        _prologueAmbientSource.outputAudioMixerGroup = Data.Environment;
        _prologueAmbientSource.Play();
        _prologueAmbientSource.DOFade(PrologueMusic.Ambient.Volume, PrologueMusic.FadeInTime).SetDelay(.2f).SetEase(Ease.Linear);
    }

    public void EndPrologueMusic() {
        // Both sources fade to silence over FadeOutTime while the end cue plays over them.
        _prologueMusicSource.DOFade(0f, PrologueMusic.FadeOutTime).SetEase(Ease.Linear);
        _prologueAmbientSource.DOFade(0f, PrologueMusic.FadeOutTime).SetEase(Ease.Linear);
        // The end cue gets a source of its own, since the loop's source fades to silence.
        var endSource = _prologueMusicSource.gameObject.AddComponent<AudioSource>();
        endSource.outputAudioMixerGroup = Data.Music;
        endSource.PlayOneShot(PrologueMusic.End.Clip, PrologueMusic.End.Volume);
        
    } 


    /// <summary>
    /// Puts the stage's loops on the stage object as 3D sources, so they are heard only near it. A
    /// shared random-sound source is added only when the stage has random sounds, and UpdateSounds
    /// plays those through it.
    /// </summary>
    public void InitStage(Stage stage) {
        StageSounds sounds = stage.Sounds;
        foreach (var sound in sounds.Loops) {
            AudioSource source = stage.gameObject.AddComponent<AudioSource>();

            source.loop = true;
            source.playOnAwake = true;
            source.outputAudioMixerGroup = Data.Ambient;
            source.clip = sound.Clip;
            source.volume = sound.Volume;
            source.spatialBlend = 1f;
            source.rolloffMode = AudioRolloffMode.Linear;
            source.dopplerLevel = 0;
            source.minDistance = 2f;
            source.maxDistance = 6f;
            source.Play();
        }

        if (sounds.RandomSounds.Length != 0) {
            AudioSource source = stage.gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.outputAudioMixerGroup = Data.Ambient;
            source.spatialBlend = 1f;
            source.rolloffMode = AudioRolloffMode.Linear;
            source.minDistance = 2f;
            source.maxDistance = 6f;
            source.dopplerLevel = 0;
            stage.RandomSoundSource = source;
        }
    }


    /// <summary>
    /// A missing transform plays the sound at the origin. With a delay, the position is read only
    /// when the delay ends, so the sound follows the transform.
    /// </summary>
    public void PlaySound(SoundId soundId, Transform position = null, float delay = 0f) {
        if (delay <= 0f) {
            PlaySound(soundId, position ? position.position : Vector3.zero);
            return;
        }

        StartCoroutine(PlaySoundAfterDelay(soundId, position, delay));
    }

    IEnumerator PlaySoundAfterDelay(SoundId soundId, Transform position = null, float delay = 0f) {
        yield return new WaitForSeconds(delay);
        PlaySound(soundId, position ? position.position : Vector3.zero);
    }


    public void PlaySound(SoundId soundId, Vector3 position) {
        // UI sounds skip the environment sources and play unpositioned on the UI source.
        if (soundId.FolderName == "UI") {
            PlayUISound(soundId);
            return;
        }

        var folder = GetFolder(soundId.FolderName);

        if (!_enviroSources.ContainsKey(soundId)) {
            Debug.LogError("sound not found :" + soundId.FolderName + " i:" + soundId.Id + "   vars:" + soundId.HasVariants);
            return;
        }
        
        if (soundId.Id >= _enviroSources.Count) {
            Debug.LogError("enviro source not found:"+ soundId);
            return;
        }
        
        AudioSource source = _enviroSources[soundId];

        // Each SoundId has one source, so moving it also moves any earlier play that is still
        // sounding. Play restarts a plain clip, while variants overlap as one-shots.
        source.transform.position = position;
        if (!soundId.HasVariants) {
            source.Play();
        } else {
            if (soundId.Id >= folder.SoundVariants.Length) {
                Debug.LogError("variant not found:" + soundId);
                return;
            }

            var variant = folder.SoundVariants[soundId.Id];
            // Random.Range with ints excludes the upper bound, so any clip in the list can be
            // chosen.
            source.PlayOneShot(variant.Clip[UnityEngine.Random.Range(0, variant.Clip.Count)], variant.Volume);
        }
    }

    void PlayUISound(SoundId soundId) {
        var folder = UISounds;

        if (soundId.HasVariants) {
            if (soundId.Id >= folder.SoundVariants.Length) {
                Debug.LogError("ui variant not found:" + soundId);
                return;
            }

            var variant = folder.SoundVariants[soundId.Id];
            _uiSoundSource.PlayOneShot(variant.Clip[UnityEngine.Random.Range(0, variant.Clip.Count)], variant.Volume);
        } else {
            var ui = folder.Sounds[soundId.Id];
            _uiSoundSource.PlayOneShot(ui.Clip, ui.Volume);
        }
    }


    /// <summary>
    /// Adds a non-looping track beside the loops. A negative fadeTime, the default, uses
    /// LoopFadeInTime. Because the track joins _musicSources, ChangeMusic and FadeOutMusicTracks
    /// also fade it.
    /// </summary>
    public void PlayMusic(Sound sound, float fadeTime = -1f) {
        if (_musicSources == null || _musicSources.Count == 0) {
            Debug.LogError("music not started");
            return;
        }

        AudioSource source = _musicSources[0].gameObject.AddComponent<AudioSource>();
        source.clip = sound.Clip;
        source.volume = 0f;
        source.loop = false;
        source.outputAudioMixerGroup = Data.Music;
        source.reverbZoneMix = 0f;
        float t = fadeTime < 0f ? Music.LoopFadeInTime : fadeTime;
        source.DOFade(sound.Volume, t);
        source.Play();
        _musicSources.Add(source);
    }


    /// <summary>
    /// Returns null after logging when no folder has this name.
    /// </summary>
    SoundReferenceFolder GetFolder(string fname) {
        foreach (var fd in EnvironmentSounds) {
            if (fd.Name == fname) return fd;
        }

        Debug.LogError("Sound folder not found " + fname);
        return null;
    }

    /// <summary>
    /// Random music plays only while _playingMusic is set, and each cue plays at most once per
    /// call. When the active stage changes, its cues are rescheduled from now. Example: _t of 100
    /// with 50 and 70 gives a first play between 150 and 170. A null stage clears _lastActiveStage,
    /// so returning to the same stage reschedules too.
    /// </summary>
    public void UpdateSounds(Stage activeStage) {
        _t += Time.deltaTime;

        if (_playingMusic) {
            foreach (var m in Music.RandomSounds) {
                if (_t > m.NextCall) {
                    _randomMusicSource.PlayOneShot(m.GetClip(), m.Volume);
                    m.SetNext();
                }
            }
        }

        if (activeStage == null) {
            _lastActiveStage = null;
            return;
        }  
        
        
        if (_lastActiveStage != activeStage) {
            _lastActiveStage = activeStage;
            foreach (var s in activeStage.Sounds.RandomSounds) {
                s.NextCall = _t;
                s.SetNext();
            }
        }

        
        if (_lastActiveStage != null)
        foreach (var s in activeStage.Sounds.RandomSounds) {
            if (_t > s.NextCall) {
                activeStage.RandomSoundSource.PlayOneShot(s.GetClip(), s.Volume);
                s.SetNext(); 
            }
        }


    }


    /// <summary>
    /// Only the first source takes the new clip. It fades out over 1.8 seconds, restarts from the
    /// beginning and fades back over 1.4 seconds to the volume read here, which is a partial value
    /// if a fade-in was still running. The other tracks fade to zero over one second but are not
    /// stopped or removed.
    /// </summary>
    public void ChangeMusic(AudioClip musicLoop) {
        if (_musicSources == null || _musicSources.Count == 0) {
            Debug.LogError("music not started");
            return;
        }

        AudioSource mainloop = _musicSources[0];
        float origVol = mainloop.volume;

        //FADE OUT
        mainloop.DOFade(0f, 1.8f).OnComplete(() => {
            mainloop.clip = musicLoop;
            mainloop.time = 0;
            mainloop.Play();
            mainloop.DOFade(origVol, 1.4f);
        });
        
        for (int i = 1; i < _musicSources.Count; i++) {
            _musicSources[i].DOFade(0, 1f);
        }
    }


    /// <summary>
    /// Also stops new random music by clearing _playingMusic. Looping sources keep playing at zero
    /// volume.
    /// </summary>
    public void FadeOutMusicTracks(float time = 1f) {
        foreach (var m in _musicSources) {
            m.DOFade(0f, time);
        }

        _randomMusicSource.DOFade(0f, time);
        _playingMusic = false;
    }

    /// <summary>
    /// Unity calls a method with this name in the editor when the component is added or reset. The
    /// body is empty.
    /// </summary>
    public void Reset() {
        
    }

    
    /// <summary>
    /// Moves the whole mixer to the Silent snapshot over time seconds. ResetVolMusic undoes it.
    /// </summary>
    [ContextMenu("FadeOutMusic")]
    public void FadeOutMusic(float time = 1f) {
        var snapshot = Data.Mixer.FindSnapshot("Silent"); 
        Data.Mixer.TransitionToSnapshots(new []{snapshot}, new float[] {1f}, time);
    }
    
    
    
    public void ResetVolMusic() {
        var snapshot = Data.Mixer.FindSnapshot("Standard");
        Data.Mixer.TransitionToSnapshots(new []{snapshot}, new float[] {1f}, 0.2f);
    }
}

/// <summary>
/// Identifies an environment or UI sound by folder name, index and variant flag. Default struct
/// equality compares all three fields, which the source dictionary relies on.
/// </summary>
public struct SoundId {
    public int    Id;
    public String FolderName;
    public bool   HasVariants;

    public SoundId(int id, string fname, bool hasVariants = false) {
        Id = id;
        FolderName = fname;
        HasVariants = hasVariants;
    }

    public override string ToString() {
        return $"{FolderName} Sound({Id},{HasVariants})";
    }
}
