// The scene table: each scene the scripts load by name, built in code on the common rig.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    public static void Register()
    {
        // Each entry maps a scene name to a builder that Host runs when that scene loads; Main
        // calls this before the first Session, so every name has to be in the table by then.
        Host.Scenes["ClearScene"] = ClearScene;
        Host.Scenes["Flat"] = Flat;
        Host.Scenes["Courtroom"] = Courtroom;
        RegisterLenka();
        RegisterAdvocate();
    }

    // The title screen: the K figure, the menu, settings, credits and the two languages.
    static void ClearScene()
    {
        // The title screen does not use Rig.Build, so it has none of the rig's stages or managers;
        // this bare camera carries the MainCamera tag itself.
        var camera = Rig.NewCamera("Main Camera", new Vector3(0, 1f, -10f));
        camera.tag = "MainCamera";
        var title = Rig.Go("TitleScreen").AddComponent<TitleScreenManager>();
        // Rig.Obj sets ObjectType None and adds an Animator without assigning it, so both are
        // filled in here; K starts 8 units above the origin with no parent.
        title.K = Rig.Obj("K", null, new Vector3(0, 8f, 0), Rig.CharacterSize);
        title.K.ObjectType = ObjectType.Player;
        title.K.Animator = title.K.GetComponent<Animator>();
        // Only the music loops and plays on awake; the click waits until something plays it.
        title.ClickSound = Audio("ClickSound", "UI_Click", false);
        title.Music = Audio("Music", "Music_Title", true);

        var canvas = Rig.Go("Canvas").AddComponent<Canvas>().transform;
        var buttons = Rig.Ui("Buttons", canvas);
        title.Buttons = buttons.gameObject;
        Rig.Button("Start", buttons, new Vector2(0, -120), title.StartGame);
        Rig.Button("Settings", buttons, new Vector2(0, -230), title.ShowSettings);
        Rig.Button("Credits", buttons, new Vector2(0, -340), title.OpenCredits);
        Rig.Button("Quit", buttons, new Vector2(0, -450), title.QuitGame);
        // The language buttons share Quit's height (y -450) and sit to its left.
        title.EnButton = Rig.Button("English", buttons, new Vector2(-780, -450), () => title.SetLang("en"));
        title.CzButton = Rig.Button("Czech", buttons, new Vector2(-440, -450), () => title.SetLang("cs"));

        // The settings panel is built the same way as the button panel but starts inactive.
        var settingsButtons = Rig.Ui("SettingsButtons", canvas);
        var settings = settingsButtons.gameObject.AddComponent<SettingsManager>();
        settings.HighButton = Rig.Button("High", settingsButtons, new Vector2(0, 110), settings.SetHigh);
        settings.MediumButton = Rig.Button("Medium", settingsButtons, Vector2.zero, settings.SetMedium);
        settings.LowButton = Rig.Button("Low", settingsButtons, new Vector2(0, -110), settings.SetLow);
        Rig.Button("Back", settingsButtons, new Vector2(0, -260), title.HideSettings);
        title.SettingsButtons = settingsButtons.gameObject;
        settingsButtons.gameObject.SetActive(false);

        var credits = Rig.Ui("CreditsPanel", canvas);
        credits.gameObject.SetActive(false);
        credits.gameObject.AddComponent<Image>().color = Color.black;
        Rig.Text("Text", credits, new Vector2(0, 150), new Vector2(1200, 400), "A story in chapters, after Franz Kafka");
        Rig.Button("Close", credits, new Vector2(0, -300), title.CloseCredits);
        title.Credits = credits.gameObject;

        // A fully transparent black image, kept inactive at first.
        title.FadeImg = Rig.Ui("Fade", canvas).gameObject.AddComponent<Image>();
        title.FadeImg.color = new Color(0, 0, 0, 0);
        title.FadeImg.gameObject.SetActive(false);
    }

    /// <summary>
    /// One flag sets both loop and playOnAwake, so a clip either loops from the start or waits to
    /// be played once.
    /// </summary>
    static AudioSource Audio(string name, string clip, bool music)
    {
        var source = Rig.Go(name).AddComponent<AudioSource>();
        source.clip = Rig.Clip(clip);
        source.loop = music;
        source.playOnAwake = music;
        return source;
    }

    // Josef K.'s flat: his room (the phone), the living room (the door out) and Miss B.'s room
    // (the wardrobe with the suit).
    static void Flat()
    {
        var rig = Rig.Build("Music_Flat");
        // With StageWidth 6 these three stages sit at x 0, 6 and 12; every other stage keeps its
        // place at (int)name × 6.
        rig.Row(StageName.RoomJosefK, StageName.LivingRoom, StageName.RoomMissB);
        // Home reparents these characters and places them at their snap points while the stage may
        // still be hidden, so a director can walk them in later.
        rig.Home(StageName.LivingRoom, ObjectType.Guard1, ObjectType.Guard2, ObjectType.Gurbachova);
        rig.Home(StageName.RoomMissB, ObjectType.Warden);
        // This is the scene's only director, so the GameManager starts it.
        var flat = rig.Director<FlatDirector>();
        flat.Phone = rig.Obj("Phone", StageName.RoomJosefK, new Vector3(-1.7f, 0.75f, -1.2f), new Vector3(0.35f, 0.2f, 0.25f));
        flat.TutArrowPhone = Arrow("TutArrowPhone", rig[StageName.RoomJosefK].transform, new Vector3(-1.7f, 1.3f, -1.2f));
        flat.TutArrowScene = Arrow("TutArrowScene", rig[StageName.RoomJosefK].transform, new Vector3(2.6f, 1.2f, -2f));
        rig.Floater("Lamp", StageName.RoomJosefK, new Vector3(0.9f, 3f, 0.5f));
        rig.Floater("Clock", StageName.RoomJosefK, new Vector3(-1f, 2.6f, 0.8f), 0.7f, 1.5f);
        Rig.Go("Dust", rig[StageName.RoomJosefK].transform, new Vector3(0, 1.5f, -1f)).AddComponent<DisableForQuality>();
        flat.Door = rig.Door("Door", StageName.LivingRoom, new Vector3(2.2f, 0, 0.3f));
        flat.Wardrobe = rig.Obj("Wardrobe", StageName.RoomMissB, new Vector3(-2.3f, 0, 0.2f), new Vector3(1.2f, 2.2f, 0.6f));
        // The suit is created inactive and stays hidden until something activates it.
        flat.Suit = rig.Obj("Suit", StageName.RoomMissB, new Vector3(-2.3f, 0.5f, -0.3f), new Vector3(0.5f, 1f, 0.15f), false);
    }

    static GameObject Arrow(string name, Transform parent, Vector3 position)
    {
        // A sprite hint that starts inactive.
        var arrow = Rig.Go(name, parent, position);
        arrow.AddComponent<SpriteRenderer>();
        arrow.SetActive(false);
        return arrow;
    }

    // The court in the attic: the judge, the guards and the warden; the floor opens under K.
    static void Courtroom()
    {
        var rig = Rig.Build("Music_Courtroom");
        // Row is never called, so the Courtroom stage keeps its default x of
        // (int)StageName.Courtroom × 6.
        var court = rig.Director<CourtroomDirector>();
        // The particle object starts inactive; the director holds only its ParticleSystem.
        var hole = Rig.Go("HoleEffect", rig[StageName.Courtroom].transform, new Vector3(0, 0, -2f));
        court.HoleEffect = hole.AddComponent<ParticleSystem>();
        hole.SetActive(false);
        // Speed 0.5 with the default amount of 1.
        rig.Floater("Chandelier", StageName.Courtroom, new Vector3(0.5f, 3.4f, 0.5f), 0.5f);
    }
}
