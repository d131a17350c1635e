// The common rig of every game scene, built in code as a Unity scene would hold it: camera, dialogue
// UI, prologue, pause menu, sounds, GameManager, one Stage per StageName and one character per
// character ObjectType. A scene builder calls Build, then adds its directors and their objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Animancer;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;
using Yarn.Unity;

public class Rig
{
    public const float StageWidth = 6f;
    public static readonly Vector3 CharacterSize = new Vector3(0.6f, 1.8f, 0.4f);

    static readonly ObjectType[] CharacterTypes =
    {
        ObjectType.Player, ObjectType.Lenka, ObjectType.Advocate, ObjectType.Guard1, ObjectType.Guard2,
        ObjectType.Judge, ObjectType.Warden, ObjectType.Elsa, ObjectType.Father, ObjectType.Gurbachova,
    };

    // Where each character stands on a stage unless the scene moves its snap point (local x, z).
    static readonly Dictionary<ObjectType, Vector2> SnapSpots = new Dictionary<ObjectType, Vector2>
    {
        [ObjectType.Player] = new Vector2(0f, -2f),
        [ObjectType.Guard1] = new Vector2(1.1f, -2f),
        [ObjectType.Guard2] = new Vector2(-1.1f, -2f),
        [ObjectType.Lenka] = new Vector2(-1.1f, -1.8f),
        [ObjectType.Advocate] = new Vector2(1.2f, -1.6f),
        [ObjectType.Warden] = new Vector2(2.1f, -1.6f),
        [ObjectType.Judge] = new Vector2(-2.1f, -1.2f),
        [ObjectType.Gurbachova] = new Vector2(-2.1f, -1.6f),
        [ObjectType.Elsa] = new Vector2(-2.1f, -1.8f),
        [ObjectType.Father] = new Vector2(2.1f, -1.8f),
        [ObjectType.SmallAdvocate] = new Vector2(0.6f, -2.4f),
    };

    static YarnProject _yarnProject;

    public GameManager Manager;
    public CameraManager Camera;
    public StageManager StageManager;
    public SoundManager Sound;
    public DialogueManager Dialogue;
    public PrologueManager Prologue;
    public FloatManager Floats;
    public Canvas Canvas;
    public readonly Dictionary<StageName, Stage> Stages = new Dictionary<StageName, Stage>();
    public readonly Dictionary<ObjectType, DraggableObject> Characters = new Dictionary<ObjectType, DraggableObject>();

    Transform _prefabs;

    public Stage this[StageName name] => Stages[name];

    /// <summary>
    /// The common rig; music names the level's music loop. Stages stand side by side in the
    /// StageName order until the scene calls Row or the directors show them.
    /// </summary>
    public static Rig Build(string music)
    {
        var rig = new Rig();
        // Updated before the pause menu, so an Escape that closes the menu does not pause again.
        rig.Manager = Go("GameManager").AddComponent<GameManager>();
        rig.BuildCamera();
        rig.BuildUi();
        rig.BuildSound(music);
        rig.StageManager = Go("Stages").AddComponent<StageManager>();
        foreach (StageName name in Enum.GetValues(typeof(StageName)))
        {
            rig.BuildStage(name);
        }
        foreach (var type in CharacterTypes)
        {
            rig.Character(type);
        }
        rig.Floats = Go("Floaters").AddComponent<FloatManager>();
        rig.Manager.Camera = rig.Camera;
        rig.Manager.StageManager = rig.StageManager;
        rig.Manager.DialogueManager = rig.Dialogue;
        rig.Manager.PrologueManager = rig.Prologue;
        rig.Manager.PauseMenu = rig.Canvas.GetComponentInChildren<PauseMenuManager>(true);
        rig.Manager.SoundManager = rig.Sound;
        return rig;
    }

    /// <summary>Places the named stages side by side from x = 0, the way the scene shows them first.</summary>
    public void Row(params StageName[] names)
    {
        for (int i = 0; i < names.Length; i++)
        {
            Stages[names[i]].transform.position = new Vector3(i * StageWidth, 0, 0);
        }
    }

    /// <summary>Adds a director on its own object; the first one added is the one the GameManager starts.</summary>
    public T Director<T>() where T : Director
    {
        var director = Go(typeof(T).Name).AddComponent<T>();
        if (Manager.StartDirector == null)
        {
            Manager.StartDirector = director;
        }
        return director;
    }

    /// <summary>A draggable object (ObjectType None) standing on a stage at a local position, its box resting on it.</summary>
    public DraggableObject Obj(string name, StageName stage, Vector3 position, Vector3 size, bool active = true)
    {
        return Obj(name, Stages[stage].transform, position, size, active);
    }

    public static DraggableObject Obj(string name, Transform parent, Vector3 position, Vector3 size, bool active = true)
    {
        var go = Go(name, parent, position);
        var box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(0, size.y / 2, 0);
        box.size = size;
        go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
        go.AddComponent<Animator>();
        var draggable = go.AddComponent<DraggableObject>();
        draggable.ObjectType = ObjectType.None;
        go.SetActive(active);
        return draggable;
    }

    /// <summary>A door: the draggable with a Door child (open and close clips, a snap point in front).</summary>
    public DraggableObject Door(string name, StageName stage, Vector3 position)
    {
        var draggable = Obj(name, stage, position, new Vector3(1f, 2.2f, 0.2f));
        var door = Go("Door", draggable.transform, Vector3.zero).AddComponent<Door>();
        door.Animator = draggable.GetComponent<Animator>();
        door.Animancer = door.gameObject.AddComponent<AnimancerComponent>();
        door.SnapPoint = Go("SnapPoint", door.transform, new Vector3(0, 0, -0.6f)).transform;
        SetField(door, "_openAnimation", new AnimationClip { name = "DoorOpen" });
        SetField(door, "_closeAnimation", new AnimationClip { name = "DoorClose" });
        return draggable;
    }

    /// <summary>A floating decoration on a stage, bobbed by the FloatManager.</summary>
    public Floater Floater(string name, StageName stage, Vector3 position, float speed = 1f, float amount = 1f)
    {
        var floater = Go(name, Stages[stage].transform, position).AddComponent<Floater>();
        floater.Speed = speed;
        floater.Amount = amount;
        Floats.Floaters = Floats.Floaters.Append(floater).ToArray();
        return floater;
    }

    /// <summary>Moves a character's snap point on one stage (local x, z on the floor).</summary>
    public void Snap(StageName stage, ObjectType type, float x, float z)
    {
        Stages[stage].transform.Find("Snap" + type).localPosition = new Vector3(x, 0, z);
    }

    /// <summary>
    /// Puts characters under a stage at their snap points, as a scene file would hold them. They
    /// keep that place while hidden, so a director can place them on a stage not yet shown (its
    /// snap points can't be found while it is inactive) and walk them in from there.
    /// </summary>
    public void Home(StageName stage, params ObjectType[] types)
    {
        foreach (var type in types)
        {
            var snap = Stages[stage].transform.Find("Snap" + type);
            Characters[type].transform.SetParent(Stages[stage].transform, false);
            Characters[type].transform.localPosition = snap.localPosition;
        }
    }

    /// <summary>
    /// A character named by its type: box collider, an animator on its model, a follower and a step
    /// handler. The player is tagged Player and wears two outfits.
    /// </summary>
    public DraggableObject Character(ObjectType type)
    {
        var go = Go(type.ToString());
        var box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(0, CharacterSize.y / 2, 0);
        box.size = CharacterSize;
        var model = Go("Model", go.transform, Vector3.zero);
        model.AddComponent<SkinnedMeshRenderer>().material = new Material(Shader.Find("Standard"));
        var steps = model.AddComponent<StepSignalHandler>();
        steps.Female = type == ObjectType.Lenka || type == ObjectType.Elsa || type == ObjectType.Gurbachova;
        steps.Small = type == ObjectType.SmallAdvocate;
        if (type == ObjectType.Player)
        {
            go.tag = "Player";
            var dress = go.AddComponent<KafkaDressScript>();
            dress.NormalKafka = Go("Normal", model.transform, Vector3.zero).AddComponent<Animator>();
            dress.PyjamaKafka = Go("Pyjama", model.transform, Vector3.zero).AddComponent<Animator>();
            dress.PyjamaKafka.gameObject.SetActive(false);
        }
        else
        {
            model.AddComponent<Animator>();
        }
        go.AddComponent<FollowerObject>();
        var draggable = go.AddComponent<DraggableObject>();
        draggable.ObjectType = type;
        Characters[type] = draggable;
        return draggable;
    }

    void BuildStage(StageName name)
    {
        var stage = Go(name.ToString(), StageManager.transform, new Vector3((int)name * StageWidth, 0, 0)).AddComponent<Stage>();
        stage.StageId = name;
        stage.Width = StageWidth;
        stage.Sounds = new StageSounds
        {
            Loops = new Sound[0],
            RandomSounds = new[] { new RandomSound { Clips = new[] { Clip("Ambience_" + name) }, MinDist = 20, MaxDist = 40 } },
        };
        Go("Light", stage.transform, new Vector3(0, 4, -2)).AddComponent<Light>().color = new Color(1f, 0.93f, 0.8f);
        foreach (var spot in SnapSpots)
        {
            var snap = Go("Snap" + spot.Key, stage.transform, new Vector3(spot.Value.x, 0, spot.Value.y)).AddComponent<SnapPoint>();
            snap.ObjectType = spot.Key;
        }
        Stages[name] = stage;
    }

    // The main camera at the Default pose, the drag camera, and one pose per CameraAngle.
    void BuildCamera()
    {
        Camera = Go("Cameras").AddComponent<CameraManager>();
        var poses = Go("CameraPoses").transform;
        Camera.Poses = new[]
        {
            Go("Default", poses, new Vector3(0, 2.4f, -11f)).transform,
            Go("Dialogue", poses, new Vector3(0, 2.2f, -9.5f)).transform,
            Go("DialogueBigChar", poses, new Vector3(0, 3f, -12f)).transform,
            Go("Zoomed", poses, new Vector3(0, 1.6f, -6.5f)).transform,
            Go("ImageWalk", poses, new Vector3(0, 1.6f, -4.5f)).transform,
        };
        Camera.Cam = NewCamera("Main Camera", Camera.Poses[0].position);
        Camera.Cam.tag = "MainCamera";
        Camera.DragCamera = NewCamera("Drag Camera", Camera.Poses[0].position);
    }

    public static Camera NewCamera(string name, Vector3 position)
    {
        var camera = Go(name, null, position).AddComponent<Camera>();
        camera.fieldOfView = 40f;
        return camera;
    }

    // Canvas with the dialogue UI, the prologue, the pause menu and the prefabs they clone.
    void BuildUi()
    {
        Canvas = Go("Canvas").AddComponent<Canvas>();
        _prefabs = Host.Prefab(new GameObject("UI prefabs", typeof(RectTransform))).transform;

        var dialogue = Ui("Dialogue", Canvas.transform);
        Dialogue = dialogue.gameObject.AddComponent<DialogueManager>();
        var runner = dialogue.gameObject.AddComponent<DialogueRunner>();
        var lines = dialogue.gameObject.AddComponent<I2LocalizedLineProvider>();
        runner.yarnProject = _yarnProject ??= YarnProject.FromFolder();
        runner.lineProvider = lines;
        runner.dialogueViews = new DialogueViewBase[] { Dialogue };
        Dialogue.DialogueRunner = runner;
        Dialogue.SpeechBubblePrefab = Bubble<SpeechBubble>("SpeechBubble", _prefabs).gameObject;
        var options = Ui("Options", dialogue).gameObject.AddComponent<OptionsManager>();
        options.Options = Enumerable.Range(1, 4).Select(i => Bubble<OptionsBubble>("Option" + i, options.transform)).ToArray();

        Prologue = Ui("Prologue", Canvas.transform).gameObject.AddComponent<PrologueManager>();
        Prologue.color = Color.black;
        Prologue.Text = Text("Text", Prologue.transform, Vector2.zero, new Vector2(1400, 600));
        Prologue.Text.gameObject.AddComponent<TextEffect>();
        Prologue.Particles = Go("Particles", Prologue.transform, Vector3.zero);
        Prologue.Particles.AddComponent<ParticleSystem>();
        Prologue.Particles.SetActive(false);
        var icon = Ui("TouchIcon", _prefabs, Vector2.zero, new Vector2(80, 80)).gameObject.AddComponent<TouchIcon>();
        icon.Icon = Ui("Icon", icon.transform, Vector2.zero, new Vector2(80, 80)).gameObject.AddComponent<Image>();
        icon.Effect = Ui("Effect", icon.transform, Vector2.zero, new Vector2(80, 80)).gameObject.AddComponent<Image>();
        Prologue.ClickIconPrefab = icon;

        var pause = Ui("PauseMenu", Canvas.transform).gameObject.AddComponent<PauseMenuManager>();
        pause.gameObject.AddComponent<Image>().color = new Color(0, 0, 0, 0.8f);
        Button("Continue", pause.transform, new Vector2(0, 120), pause.Continue);
        Button("ToMenu", pause.transform, Vector2.zero, pause.ToMenu);
        Button("Exit", pause.transform, new Vector2(0, -120), pause.Exit);
        pause.gameObject.SetActive(false);
    }

    // A speech or option bubble: background, text (with its effect) and arrow, anchored at the
    // screen's bottom left and pivoted at its bottom centre, as the bubbles' placement expects.
    static T Bubble<T>(string name, Transform parent) where T : Component
    {
        var rect = Ui(name, parent, Vector2.zero, new Vector2(360, 90));
        rect.anchorMin = rect.anchorMax = Vector2.zero;
        rect.pivot = new Vector2(0.5f, 0f);
        var background = Ui("Background", rect, new Vector2(0, 45), new Vector2(360, 90)).gameObject.AddComponent<Image>();
        var text = Text("Text", rect, new Vector2(0, 45), new Vector2(300, 40));
        text.gameObject.AddComponent<TextEffect>();
        text.color = Color.black;
        var arrow = Ui("Arrow", rect, new Vector2(0, -10), new Vector2(30, 20)).gameObject.AddComponent<Image>();
        var bubble = rect.gameObject.AddComponent<T>();
        switch (bubble)
        {
            case SpeechBubble speech:
                (speech.Background, speech.Text, speech.Arrow) = (background, text, arrow);
                break;
            case OptionsBubble option:
                (option.Background, option.Text, option.Arrow) = (background, text, arrow);
                break;
        }
        return bubble;
    }

    // Blank clips named after the SoundRef ids, in folders laid out as SoundRef numbers them.
    void BuildSound(string music)
    {
        Sound = Go("SoundManager").AddComponent<SoundManager>();
        Sound.Data = ScriptableObject.CreateInstance<SoundData>();
        Sound.Data.Mixer = new AudioMixer();
        Sound.Data.Music = new AudioMixerGroup("Music");
        Sound.Data.UI = new AudioMixerGroup("UI");
        Sound.Data.Environment = new AudioMixerGroup("Environment");
        Sound.Data.Ambient = new AudioMixerGroup("Ambient");
        Sound.Data.Foley = new AudioMixerGroup("Foley");
        Sound.Data.SFX = new AudioMixerGroup("SFX");
        Sound.Music = new LevelMusic
        {
            Loops = new[] { new Sound { Clip = Clip(music) } },
            RandomSounds = new[] { new RandomSound { Clips = new[] { Clip("Music_Accent") }, MinDist = 30, MaxDist = 60 } },
        };
        Sound.PrologueMusic = new PrologueMusic
        {
            Loop = new Sound { Clip = Clip("Prologue_Loop") },
            Ambient = new Sound { Clip = Clip("Prologue_Ambient") },
            End = new Sound { Clip = Clip("Prologue_End") },
        };
        var folders = typeof(SoundRef).GetNestedTypes().Select(Folder).ToList();
        Sound.UISounds = folders.Single(f => f.Name == "UI");
        Sound.EnvironmentSounds = folders.Where(f => f.Name != "UI").ToArray();
    }

    static SoundReferenceFolder Folder(Type ids)
    {
        var fields = ids.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(SoundId))
            .Select(f => (Name: f.Name, Id: (SoundId)f.GetValue(null))).OrderBy(f => f.Id.Id).ToList();
        var folder = ScriptableObject.CreateInstance<SoundReferenceFolder>();
        folder.name = folder.Name = fields[0].Id.FolderName;
        folder.Sounds = fields.Where(f => !f.Id.HasVariants).Select(f => new Sound { Clip = Clip(f.Name) }).ToArray();
        folder.SoundVariants = fields.Where(f => f.Id.HasVariants)
            .Select(f => new SoundVariants { Name = f.Name, Clip = new List<AudioClip> { Clip(f.Name) } }).ToArray();
        return folder;
    }

    public static AudioClip Clip(string name)
    {
        return new AudioClip(name);
    }

    public static GameObject Go(string name, Transform parent = null, Vector3 position = default)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>A UI object; without a size it stretches over its parent.</summary>
    public static RectTransform Ui(string name, Transform parent, Vector2 position = default, Vector2 size = default)
    {
        var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        rect.SetParent(parent, false);
        if (size == Vector2.zero)
        {
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
        }
        rect.sizeDelta = size;
        rect.anchoredPosition = position;
        return rect;
    }

    public static TextMeshProUGUI Text(string name, Transform parent, Vector2 position, Vector2 size, string text = "")
    {
        var tmp = Ui(name, parent, position, size).gameObject.AddComponent<TextMeshProUGUI>();
        tmp.text = text;
        return tmp;
    }

    public static Button Button(string name, Transform parent, Vector2 position, UnityAction onClick)
    {
        var rect = Ui(name, parent, position, new Vector2(320, 90));
        rect.gameObject.AddComponent<Image>();
        var button = rect.gameObject.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>Fills a private serialised field, as the scene file would.</summary>
    public static void SetField(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }
}
