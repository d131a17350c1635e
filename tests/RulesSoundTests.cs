// Rules of SoundManager and its data: folders, sources, random clips, music.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesSoundTests : RulesBase
{
    static SoundManager Manager(string folder, int sounds, int variants)
    {
        var f = ScriptableObject.CreateInstance<SoundReferenceFolder>();
        f.Name = folder;
        f.Sounds = Enumerable.Range(0, sounds).Select(i => new Sound { Clip = new AudioClip("s" + i) }).ToArray();
        f.SoundVariants = Enumerable.Range(0, variants)
            .Select(i => new SoundVariants { Name = "v" + i, Clip = new List<AudioClip> { new AudioClip("v" + i) } }).ToArray();
        var manager = new GameObject("Sounds").AddComponent<SoundManager>();
        manager.Data = ScriptableObject.CreateInstance<SoundData>();
        manager.EnvironmentSounds = new[] { f };
        return manager;
    }

    int Count(string line) => Out.ToString().Split('\n').Count(l => l.TrimEnd() == line);

    // Init fails when a folder holds a sound or a variant that SoundRef does not number in that folder.
    [Fact]
    public void InitFailsOnFolderThatDisagreesWithSoundRef()
    {
        Manager("Flat", 4, 0).Init();
        var e = Assert.Throws<Exception>(() => Manager("Flat", 5, 0).Init());
        Assert.Contains("sound id not found 4 Flat", e.Message);
        Assert.Throws<Exception>(() => Manager("Flat", 0, 1).Init());
    }

    // UI sounds play on the UI source; an environment sound plays its own clip from its source moved there; unknown ids log.
    [Fact]
    public void SoundsPlayFromTheirSources()
    {
        LoadRig();
        var sound = Rig.Sound;
        sound.PlaySound(SoundRef.UI.UI_L_Picked);
        sound.PlaySound(SoundRef.UI.UI_O_Drop);
        sound.PlaySound(SoundRef.General.G_O_Door_open_K, new Vector3(1, 2, 3));
        Assert.Equal(new[] { 1, 1, 1 }, new[] { "UI_L_Picked", "UI_O_Drop", "G_O_Door_open_K" }.Select(c => Count("sound: " + c)));
        Assert.DoesNotContain("error:", Out.ToString());
        Near(new Vector3(1, 2, 3), sound.transform.Find("enviro sound G_O_Door_open_K").position);
        sound.PlaySound(new SoundId(20, "General"), Vector3.zero);
        Assert.Contains("error: sound not found :General i:20", Out.ToString());
    }

    // A random sound never repeats its last clip (one clip always, none null); SetNext adds to the last call time.
    [Fact]
    public void RandomSoundDoesNotRepeatItsLastClip()
    {
        var clips = new[] { new AudioClip("a"), new AudioClip("b"), new AudioClip("c") };
        var random = new RandomSound { Clips = clips };
        var picks = Enumerable.Range(0, 60).Select(_ => random.GetClip()).ToList();
        Assert.All(picks.Zip(picks.Skip(1)), pair => Assert.NotSame(pair.First, pair.Second));
        Assert.Equal(3, picks.Distinct().Count());
        Assert.Same(clips[1], new RandomSound { Clips = new[] { clips[1] } }.GetClip());
        Assert.Null(new RandomSound { Clips = new AudioClip[0] }.GetClip());
        var timed = new RandomSound { MinDist = 2, MaxDist = 2, NextCall = 5 };
        timed.SetNext();
        Assert.Equal(7f, timed.NextCall);
    }

    // Music changes before StartMusic and a second start are refused and logged; ChangeMusic swaps after a 1.8 s fade.
    [Fact]
    public void MusicStartsOnceAndChangesAfterFade()
    {
        LoadRig();
        var sound = Rig.Sound;
        sound.ChangeMusic(new AudioClip("Early"));
        sound.PlayMusic(new Sound { Clip = new AudioClip("Sting") });
        Assert.Equal(2, Count("error: music not started"));
        sound.StartMusic();
        sound.StartMusic();
        Assert.Equal(1, Count("error: music already started"));
        Assert.Equal(1, Count("sound: Music_Probe"));
        sound.ChangeMusic(new AudioClip("Next"));
        Host.Run(1.7f);
        Assert.Equal(0, Count("sound: Next"));
        Host.Run(0.2f);
        Assert.Equal(1, Count("sound: Next"));
    }
}
