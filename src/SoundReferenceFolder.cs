/*
 * A ScriptableObject asset holding named sounds and variant groups, with lookups by clip or name
 * that return null on no match or a null array.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "SoundReference", menuName = "Assets/Sound Reference")]
public class SoundReferenceFolder : ScriptableObject
{
    public string Name;
    public Sound[] Sounds;
    public SoundVariants[] SoundVariants;

    [ContextMenu("Scan Folder")]
    public void ScanFolder()
    {
    }

    bool IsSoundVariant(string s)
    {
        // Drops the last five characters, then checks for "-v": "hit-v2.wav" becomes "hit-v", so
        // the result is true.
        return s[..^5].EndsWith("-v");
    }

    Sound GetSound(AudioClip clip)
    {
        if (Sounds == null) return null;
        foreach (var s in Sounds)
        {
            if (s.Clip == clip) return s;
        }

        return null;
    }
    
    SoundVariants GetSoundVariant(IEnumerable<SoundVariants> list, string sname)
    {
        if (list is null) return null;
        foreach (var s in list)
        {
            if (s.Name == sname) return s;
        }

        return null;
    }

    private void Reset()
    {
        
    }
}
