/*
 * Inspector-edited audio settings for SoundManager: a mixer asset with its output groups, and clip
 * sets for levels, stages and the prologue. RandomSound also keeps runtime state, the last clip
 * index and the time of its next play, which SoundManager compares with its running clock.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.Audio;
using BuildArmMenu;

[CreateAssetMenu(fileName = "SoundData", menuName = "Assets/Sound Data")]
public class SoundData : ScriptableObject {
   public AudioMixer Mixer;
   public AudioMixerGroup Music, UI, Environment, Ambient, Foley, SFX;
}


[Serializable]
public class Sound {
   public AudioClip Clip;
   public SoundType Type;
   [Range(0f, 1f)]
   public float Volume = 1f;
}


[Serializable]
public class SoundVariants {
   public String Name;
   public List<AudioClip> Clip;
   public SoundType Type;
   [Range(0f, 1f)]
   public float Volume = 1f;
}


[Serializable]
public class RandomSound {
   [Range(0f, 1f)]
   public float Volume = 1f;
   
   [Tooltip("in seconds")]
   public float MinDist = 50f, MaxDist = 70f;
   
   public AudioClip[] Clips;

   private int _lastClip = -1;
   public float NextCall { get; set; }


   /// <summary>
   /// Picks a random clip other than the one returned last time. It draws up to ten times, and if
   /// every draw hits the previous index, it keeps that index. An empty array gives null and leaves
   /// _lastClip unchanged.
   /// </summary>
   public AudioClip GetClip() {
      if (Clips.Length == 0) return null;
      if (Clips.Length == 1) return Clips[0];

      int index;
      var tries = 9;
      do {
         index = UnityEngine.Random.Range(0, Clips.Length);
         if (index != _lastClip) break;
      } while (tries-- > 0);

      _lastClip = index;
      return Clips[index];
   }


   /// <summary>
   /// Moves the next play forward on the caller's clock. For example, NextCall 10 with the defaults
   /// 50 and 70 becomes a value between 60 and 80.
   /// </summary>
   public void SetNext() {
      NextCall += UnityEngine.Random.Range(MinDist, MaxDist);
   }
}


[Serializable]
public class LevelMusic {
   public Sound[] Loops;
   public RandomSound[] RandomSounds;
   public float LoopFadeInTime = 1f;
}


[Serializable]
public class StageSounds {
   public Sound[] Loops;
   public RandomSound[] RandomSounds;
}


[Serializable]
public class PrologueMusic {
   public Sound Loop;
   public Sound Ambient;
   public Sound End;
   public float FadeInTime = 1f;
   public float FadeOutTime = 1f;
}
