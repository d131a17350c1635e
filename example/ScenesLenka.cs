// Lenka's chapters and the endings on the common rig: LawLenka, LawLenka2, LenkaDecision, CrazyTown
// and Execution.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static readonly Vector3 PictureSize = new Vector3(0.6f, 0.5f, 0.1f);
    static readonly Vector3 FigureSize = new Vector3(0.3f, 0.9f, 0.2f);
    static readonly Vector3 HookSize = new Vector3(0.3f, 0.3f, 0.1f);

    /// <summary>
    /// The ending of a direct start of CrazyTown or Execution, which the chapter before sets when
    /// played: an EndingType ("LenkaAdvocates") or a character and a door ("Advocate,Postponed").
    /// The first of the two scenes loaded takes it.
    /// </summary>
    public static string Ending;

    static void RegisterLenka()
    {
        Host.Scenes["LawLenka"] = LawLenka;
        Host.Scenes["LawLenka2"] = LawLenka2;
        Host.Scenes["LenkaDecision"] = LenkaDecision;
        Host.Scenes["CrazyTown"] = CrazyTown;
        Host.Scenes["Execution"] = Execution;
    }

    // The law offices with Lenka: the paintings on Law3 merge into the big picture; doors 1 and 3
    // lead to each other, 2, 4 and 5 round in a loop.
    static void LawLenka()
    {
        var rig = Rig.Build("Music_Law");
        var law = rig.Director<LenkaEscapeDirector>();
        law.Door1 = rig.Door("Door1", StageName.Law2, new Vector3(-2.3f, 0, 0.3f));
        law.Door2 = rig.Door("Door2", StageName.Law2, new Vector3(2.3f, 0, 0.3f));
        law.Door3 = rig.Door("Door3", StageName.Law1, new Vector3(-2.3f, 0, 0.3f));
        law.Door4 = rig.Door("Door4", StageName.Law1, new Vector3(2.3f, 0, 0.3f));
        law.Door5 = rig.Door("Door5", StageName.Law3, new Vector3(-2.3f, 0, 0.3f));
        law.SmallPic1 = rig.Obj("SmallPic1", StageName.Law3, new Vector3(-1.3f, 1.7f, 0.4f), PictureSize);
        law.SmallPic2 = rig.Obj("SmallPic2", StageName.Law3, new Vector3(0.8f, 1.7f, 0.4f), PictureSize);
        law.SmallPic3 = rig.Obj("SmallPic3", StageName.Law3, new Vector3(2f, 1.7f, 0.4f), PictureSize);
        law.MidPic1 = rig.Obj("MidPic1", StageName.Law3, new Vector3(0, 1.7f, 0.4f), new Vector3(0.9f, 0.7f, 0.1f), false);
        law.BigPic1 = rig.Obj("BigPic1", StageName.Law3, new Vector3(1.4f, 0, 0.45f), new Vector3(1.4f, 2.2f, 0.1f), false);
        var law3 = rig[StageName.Law3].transform;
        law.BigPictureSnapPoint2 = Rig.Go("BigPictureSnapPoint2", law3, new Vector3(1.4f, 0, -0.2f)).transform;
        law.BigPictureSnapPoint1 = Rig.Go("BigPictureSnapPoint1", law3, new Vector3(1.4f, 0, 0.7f)).transform;
        law.ParticlesFall = Particles("ParticlesFall", law3, new Vector3(1.4f, 0, 0.3f)).gameObject;
        law.HelpArrows = Rig.Go("HelpArrows", law3, new Vector3(0, 2.6f, 0.3f));
        Rig.Go("Arrow0", law.HelpArrows.transform, new Vector3(-0.6f, 0, 0)).AddComponent<SpriteRenderer>();
        Rig.Go("Arrow1", law.HelpArrows.transform, new Vector3(0.6f, 0, 0)).AddComponent<SpriteRenderer>();
        law.ImageSound = new Sound { Clip = Rig.Clip("Music_Image") };
    }

    // The law offices again: twelve piles of files, four on each stage, for Lenka to eat.
    static void LawLenka2()
    {
        var rig = Rig.Build("Music_Law");
        var law = rig.Director<LenkaEscapeEndDirector>();
        var stages = new[] { StageName.Law2, StageName.Law3, StageName.Law1 };
        var xs = new[] { -2.5f, -1.7f, 1.7f, 2.5f };
        law.Piles = Enumerable.Range(0, 12).Select(i =>
        {
            var pile = rig.Obj("Piles" + i, stages[i / 4], new Vector3(xs[i % 4], 0, -0.3f), new Vector3(0.5f, 0.3f, 0.4f));
            Rig.Go("Signal", pile.transform).AddComponent<AnimationSignalHandler>();
            Particles("Particles", pile.transform, Vector3.zero);
            return pile;
        }).ToArray();
        law.HoleEffect = Particles("HoleEffect", rig[StageName.Law2].transform, Vector3.zero);
    }

    // Lenka's closet: the typewriter (the small advocates: closet and kitchen with their hooks and
    // hiding places) or the hook in the courtroom (the confession before the witnesses).
    static void LenkaDecision()
    {
        var rig = Rig.Build("Music_LenkaDecision");
        var decision = rig.Director<LenkaDecisionDirector>();
        var advocates = rig.Director<LenkaSmallAdvocatesDirector>();
        var confession = rig.Director<LenkaConfessionDirector>();
        decision.LenkaAdvocatesDirector = advocates;
        decision.LenkaConfessionDirector = confession;
        decision.Typewriter = rig.Obj("Typewriter", StageName.Typewriter, new Vector3(1.6f, 0.8f, -0.6f), new Vector3(0.6f, 0.4f, 0.4f));
        decision.Hook = rig.Obj("Hook", StageName.Courtroom, new Vector3(1f, 2.4f, -1.5f), HookSize);

        const StageName closet = StageName.ClosetLenka, kitchen = StageName.Kitchen;
        advocates.ClosetCabinet = rig.Obj("ClosetCabinet", closet, new Vector3(-2.5f, 0, 0.2f), new Vector3(0.8f, 1.6f, 0.6f));
        advocates.ClosetFridge = rig.Obj("ClosetFridge", closet, new Vector3(2.4f, 0, 0.2f), new Vector3(0.8f, 1.8f, 0.6f));
        advocates.KitchenCounter = rig.Obj("KitchenCounter", kitchen, new Vector3(-2.5f, 0, 0.2f), new Vector3(1f, 1f, 0.6f));
        advocates.KitchenCabinet = rig.Obj("KitchenCabinet", kitchen, new Vector3(2.5f, 1.5f, 0.3f), new Vector3(0.8f, 0.8f, 0.4f));
        advocates.Bed = rig.Obj("Bed", kitchen, new Vector3(1.2f, 0, 0.3f), new Vector3(1.6f, 0.6f, 1f));
        // Figures 0 and 2 of the closet wait in the cabinet and the fridge, kitchen 0 in the
        // counter, kitchen 1 lies under the bed.
        advocates.ClosetSmallAdvocates = Figures(rig, "ClosetSmallAdvocates", closet, -2.5f, 1.2f, 2.4f);
        advocates.KitchenSmallAdvocates = Figures(rig, "KitchenSmallAdvocates", kitchen, -2.5f, 1.2f, 2.6f);
        var underBed = advocates.KitchenSmallAdvocates[1].transform;
        underBed.localPosition = new Vector3(1.2f, -0.3f, 0.45f);
        underBed.localRotation = Quaternion.Euler(0, 0, 90);
        advocates.ClosetHooks = Hooks(rig, "ClosetHooks", closet, false);
        advocates.KitchenHooks = Hooks(rig, "KitchenHooks", kitchen, true);
        advocates.BedAdvocateTarget = Rig.Go("BedAdvocateTarget", rig[kitchen].transform, new Vector3(0.7f, 0, -0.9f)).transform;
        advocates.FridgeLight = Rig.Go("FridgeLight", rig[closet].transform, new Vector3(2.4f, 1.2f, -0.2f)).AddComponent<Light>();
        advocates.FridgeLight.gameObject.SetActive(false);
        advocates.HoleParticles = Particles("HoleParticles", rig[closet].transform, Vector3.zero);

        // The court: its light dims, the witnesses' light comes up; the empty benches give way to
        // the audience.
        var court = rig[StageName.Courtroom].transform;
        var before = court.GetComponentInChildren<Light>();
        before.name = "CourtroomLightsBefore0";
        confession.CourtroomLightsBefore = new[] { before };
        var after = Rig.Go("CourtroomLightsAfter0", court, new Vector3(0, 4, -1));
        confession.CourtroomLightsAfter = new[] { after.AddComponent<Light>() };
        after.SetActive(false);
        confession.FadeOutBlack = Overlay(rig, "FadeOutBlack", Color.clear);
        confession.DisableObjects = new[] { Rig.Go("DisableObjects0", court, new Vector3(0, 0, 1f)) };
        confession.EnableObjects = new[] { Rig.Go("EnableObjects0", court, new Vector3(0, 0, 1.5f)) };
        confession.EnableObjects[0].SetActive(false);
        rig.Snap(StageName.Courtroom, ObjectType.Elsa, -2.4f, -1.4f);
        rig.Snap(StageName.Courtroom, ObjectType.Gurbachova, -1.3f, -0.6f);
        rig.Snap(StageName.Courtroom, ObjectType.Judge, -0.1f, 0.6f);
        rig.Snap(StageName.Courtroom, ObjectType.Warden, 2.3f, -1.4f);
    }

    // The confusion: the advocate's office or Lenka's kitchen, then the hallway and Law1 with a door
    // each; the object groups of the four endings; the small advocates of Lenka's.
    static void CrazyTown()
    {
        TakeEnding();
        var rig = Rig.Build("Music_CrazyTown");
        var town = rig.Director<CrazyTownDirector>();
        town.AdvocateConfessionDirector = rig.Director<CrazyTownAdvocateConfessionDirector>();
        town.AdvocateLawDirector = rig.Director<CrazyTownAdvocateLawDirector>();
        town.LenkaConfessionDirector = rig.Director<CrazyTownLenkaConfessionDirector>();
        town.LenkaAdvocatesDirector = rig.Director<CrazyTownLenkaAdvocatesDirector>();
        town.DoorLeft = rig.Door("DoorLeft", StageName.Hallway, new Vector3(-2.3f, 0, 0.3f));
        town.DoorRight = rig.Door("DoorRight", StageName.Law1, new Vector3(2.3f, 0, 0.3f));
        town.LenkaAnim = Rig.Go("LenkaAnim").AddComponent<CrazyTownLenkaAnim>();
        town.AdvocateAnim = Rig.Go("AdvocateAnim").AddComponent<CrazyTownAdvocateAnim>();
        town.AD_ConfessionObjects = Group(rig, "AD_ConfessionObjects", StageName.AdvocateOffice);
        town.AD_LawObjects = Group(rig, "AD_LawObjects", StageName.AdvocateOffice);
        town.LE_ConfessionObjects = Group(rig, "LE_ConfessionObjects", StageName.Kitchen);
        town.LE_AdvocatesObjects = Group(rig, "LE_AdvocatesObjects", StageName.Kitchen);
        town.LenkaAdvocatesDirector.SmallAdvocatesHallway = Figures(rig, "SmallAdvocatesHallway", StageName.Hallway, 1.2f, 1.8f, 2.4f);
        town.LenkaAdvocatesDirector.SmallAdvocatesLaw1 = Figures(rig, "SmallAdvocatesLaw1", StageName.Law1, -2.4f, -1.8f, -1.2f);
    }

    // The living room with the guards and the door, K.'s room with the wardrobe and the hat; then
    // the fall, the execution ground and the final message.
    static void Execution()
    {
        TakeEnding();
        var rig = Rig.Build("Music_Execution");
        var execution = rig.Director<ExecutionDirector>();
        execution.Door = rig.Door("Door", StageName.LivingRoom, new Vector3(2.3f, 0, 0.3f));
        execution.DoorShade = Rig.Go("DoorShade", execution.Door.transform, new Vector3(0, 1.1f, -0.15f));
        execution.Wardrobe = rig.Obj("Wardrobe", StageName.RoomJosefK, new Vector3(-2.2f, 0, 0.2f), new Vector3(1.2f, 2.2f, 0.6f));
        execution.HatInWardrobe = rig.Obj("HatInWardrobe", StageName.RoomJosefK, new Vector3(-2.2f, 1.2f, -0.3f),
            new Vector3(0.4f, 0.2f, 0.3f), false);
        execution.KafkaHat = Rig.Go("KafkaHat", rig.Characters[ObjectType.Player].transform, new Vector3(0, 1.8f, 0));
        execution.KafkaHat.SetActive(false);
        execution.CharactersWrapper = Rig.Go("CharactersWrapper").transform;
        execution.ExecutionGround = Rig.Go("ExecutionGround", execution.CharactersWrapper, new Vector3(0, -1.82f, 0));
        execution.ExecutionGround.SetActive(false);
        execution.BlackOverlay = Overlay(rig, "BlackOverlay", new Color(0.05f, 0.05f, 0.05f, 0f));
        execution.FinalMessage = Rig.Ui("FinalMessage", rig.Canvas.transform);
        execution.FinalMessage.gameObject.SetActive(false);
        Rig.Text("Text", execution.FinalMessage, new Vector2(0, 60), new Vector2(1200, 160), "The End");
        var small = Rig.Text("SmallText", execution.FinalMessage, new Vector2(0, -80), new Vector2(1200, 80), "after Franz Kafka");
        small.gameObject.AddComponent<TextEffect>();
        small.gameObject.SetActive(false);
        execution.FinalMusic = Rig.Clip("Music_Final");
        execution.FinalMusicTitle = new Sound { Clip = Rig.Clip("Music_FinalTitle") };
    }

    // Sets the statics named by Ending (once) for a direct start.
    static void TakeEnding()
    {
        foreach (var word in (Ending ?? "").Split(',', '+', ':').Where(w => w != ""))
        {
            if (Enum.TryParse(word, out EndingType type))
            {
                CrazyTownDirector.EndingType = type;
            }
            else if (Enum.TryParse(word, out CrazyTownEndingCharacter character))
            {
                ExecutionDirector.EndingCharacter = character;
            }
            else if (Enum.TryParse(word, out CrazyTownEndingDoor door))
            {
                ExecutionDirector.EndingDoor = door;
            }
            else
            {
                Host.Print("error: no ending " + word);
            }
        }
        Ending = null;
    }

    // Small advocates (named field + index) standing on a stage at the given x, hidden until shown.
    static DraggableObject[] Figures(Rig rig, string field, StageName stage, params float[] xs)
    {
        return xs.Select((x, i) =>
        {
            var figure = rig.Character(ObjectType.SmallAdvocate);
            figure.name = field + i;
            figure.transform.SetParent(rig[stage].transform, false);
            figure.transform.localPosition = new Vector3(x, 0, -0.5f);
            figure.transform.localScale = Vector3.one * (FigureSize.y / Rig.CharacterSize.y);
            return figure;
        }).ToArray();
    }

    // Three hooks on the back wall above the player.
    static DraggableObject[] Hooks(Rig rig, string field, StageName stage, bool active)
    {
        return Enumerable.Range(0, 3)
            .Select(i => rig.Obj(field + i, stage, new Vector3(0.6f * (i - 1), 2.3f, 0.4f), HookSize, active)).ToArray();
    }

    static GameObject[] Group(Rig rig, string field, StageName stage)
    {
        return new[] { Rig.Go(field + "0", rig[stage].transform, new Vector3(0, 0, 1f)) };
    }

    static ParticleSystem Particles(string name, Transform parent, Vector3 position)
    {
        var go = Rig.Go(name, parent, position);
        go.SetActive(false);
        return go.AddComponent<ParticleSystem>();
    }

    // A full-screen image over the game, hidden; taps go through it to the pages.
    static Image Overlay(Rig rig, string name, Color color)
    {
        var image = Rig.Ui(name, rig.Canvas.transform).gameObject.AddComponent<Image>();
        image.color = color;
        image.raycastTarget = false;
        image.gameObject.SetActive(false);
        return image;
    }
}
