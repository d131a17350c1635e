// The Advocate chapters' scenes on the common rig: the advocate's flat (intro, small advocates,
// decision, typewriter, the law's first part and the start of Lenka's escape) and the two law scenes.
using UnityEngine;

public static partial class Scenes
{
    static void RegisterAdvocate()
    {
        Host.Scenes["Advocate"] = () => AnimatorsSet(Advocate);
        Host.Scenes["LawAdvocate"] = () => AnimatorsSet(LawAdvocate);
        Host.Scenes["LawAdvocate2"] = () => AnimatorsSet(LawAdvocate2);
    }

    // A scene file holds each object's Animator as DraggableObject.Reset found it; Init's own
    // lookup misses it on the objects that start inactive (small advocates, merged doors...).
    static void AnimatorsSet(System.Action build)
    {
        build();
        foreach (var draggable in Object.FindObjectsOfType<DraggableObject>(true))
        {
            draggable.Animator ??= draggable.GetComponent<Animator>();
        }
    }

    // The advocate's flat: hallway, kitchen, office and closet; the typewriter with the courtroom
    // and K.'s room, whose witnesses hang on hooks; the first law rooms; Lenka's closet.
    static void Advocate()
    {
        var rig = Rig.Build("Music_Advocate");
        rig.Row(StageName.Hallway, StageName.Kitchen, StageName.AdvocateOffice);
        var intro = rig.Director<AdvocateIntroDirector>();
        var small = rig.Director<AdvocateSmallAdvocatesDirector>();
        var decision = rig.Director<AdvocateDecisionDirector>();
        var typewriter = rig.Director<AdvocateTypewriterDirector>();
        var law = rig.Director<AdvocateLawDirector>();
        var lenka = rig.Director<LenkaEscapeStartDirector>();

        intro.AdvocateBranchDirector = small;
        intro.LenksBranchDirector = lenka;
        intro.BrokenPlate = Scenery("BrokenPlate", rig[StageName.Hallway].transform, new Vector3(-2.2f, 0, -1f), false);

        small.AdvocateDecisionDirector = decision;
        SmallAdvocates(rig, small);

        decision.AdvocateTypewriterDirector = typewriter;
        decision.AdvocateLawDirector = law;
        decision.Typewriter = rig.Obj("Typewriter", StageName.Typewriter, new Vector3(-1.6f, 0.7f, -0.8f), new Vector3(0.6f, 0.4f, 0.5f));

        typewriter.MusicLoop = Rig.Clip("Music_Typewriter");
        typewriter.CourtRoomHookLeft = rig.Obj("CourtRoomHookLeft", StageName.Courtroom, new Vector3(-0.9f, 1.3f, 0.2f), HookSize);
        typewriter.CourtRoomHookRight = rig.Obj("CourtRoomHookRight", StageName.Courtroom, new Vector3(1.7f, 1.3f, 0.2f), HookSize);
        typewriter.KRoomHookLeft = rig.Obj("KRoomHookLeft", StageName.RoomJosefK, new Vector3(-0.9f, 1.3f, 0.2f), HookSize);
        typewriter.KRoomHookRight = rig.Obj("KRoomHookRight", StageName.RoomJosefK, new Vector3(1f, 1.3f, 0.2f), HookSize);

        // Three small doors in the left room merge into the middle and then the final door, which
        // stands in place of a wall segment; the right room's two doors lead into each other.
        law.MusicLoop = Rig.Clip("Music_Law");
        law.Door1 = ScaledDoor(rig, "Door1", StageName.Law1, new Vector3(-2.2f, 0, 0.2f), 0.6f, true);
        law.Door2 = ScaledDoor(rig, "Door2", StageName.Law1, new Vector3(-0.8f, 0, 0.2f), 0.6f, true);
        law.Door3 = ScaledDoor(rig, "Door3", StageName.Law1, new Vector3(1.9f, 0, 0.2f), 0.6f, true);
        law.MidDoor1 = ScaledDoor(rig, "MidDoor1", StageName.Law1, new Vector3(0, 0, 0.2f), 0.8f, true);
        law.FinalDoor = ScaledDoor(rig, "FinalDoor", StageName.Law1, new Vector3(-1.5f, 0, 0.4f), 1f, false);
        law.MidDoor1.gameObject.SetActive(false);
        law.FinalDoor.gameObject.SetActive(false);
        law.BackWallSegment = Scenery("BackWallSegment", rig[StageName.Law1].transform, new Vector3(-1.5f, 0, 0.6f), true);
        law.DoorRight1 = rig.Door("DoorRight1", StageName.Law2, new Vector3(-2f, 0, 0.3f));
        law.DoorRight2 = rig.Door("DoorRight2", StageName.Law2, new Vector3(2.2f, 0, 0.3f));
        law.HelpArrows = ArrowPair(rig[StageName.Law1].transform);

        // Lenka's branch: three boxes in her closet merge into the final box the player jumps into.
        lenka.MusicLoop = Rig.Clip("Music_LenkaEscape");
        lenka.Box1 = rig.Obj("Box1", StageName.ClosetLenka, new Vector3(-2.3f, 0, 0.2f), Vector3.one * 0.7f);
        lenka.Box2 = rig.Obj("Box2", StageName.ClosetLenka, new Vector3(-0.6f, 0, 0.2f), Vector3.one * 0.7f);
        lenka.Box3 = rig.Obj("Box3", StageName.ClosetLenka, new Vector3(1.9f, 0, 0.2f), Vector3.one * 0.7f);
        lenka.MidBox1 = rig.Obj("MidBox1", StageName.ClosetLenka, new Vector3(0.6f, 0, 0.2f), Vector3.one, false);
        lenka.FinalBox = rig.Obj("FinalBox", StageName.ClosetLenka, new Vector3(0.6f, 0, 0.3f), Vector3.one * 1.4f, false);
        lenka.FinalBoxSnapPoint = Rig.Go("FinalBoxSnapPoint", lenka.FinalBox.transform, new Vector3(0, 0, -0.9f)).transform;
        lenka.HelpArrows = ArrowPair(rig[StageName.ClosetLenka].transform);
    }

    // Ten small advocates fall into the office and walk to their rooms: five to the closet (one
    // hides in the cabinet, one in the fridge, one under the bed) and five to the kitchen (one in
    // each cupboard), one hole in each of the two rooms. A container opens once its advocate is in.
    static void SmallAdvocates(Rig rig, AdvocateSmallAdvocatesDirector small)
    {
        const StageName closet = StageName.Closet, kitchen = StageName.Kitchen;
        small.Hole1 = FloorHole(rig, "Hole1", closet, true);
        small.Hole2 = FloorHole(rig, "Hole2", kitchen, false);
        small.ClosetCabinet = Hideout(rig, "ClosetCabinet", closet, new Vector3(-0.9f, 1.8f, 0.5f), new Vector3(1f, 0.8f, 0.5f));
        small.ClosetFridge = Hideout(rig, "ClosetFridge", closet, new Vector3(2.4f, 0, 0.3f), new Vector3(0.8f, 1.8f, 0.6f));
        small.Bed = Hideout(rig, "Bed", closet, new Vector3(-1.9f, 0, 0.2f), new Vector3(1.6f, 0.6f, 1f));
        small.KitchenCounter = Hideout(rig, "KitchenCounter", kitchen, new Vector3(-2.2f, 1.8f, 0.5f), new Vector3(1f, 0.8f, 0.5f));
        small.KitchenCabinet = Hideout(rig, "KitchenCabinet", kitchen, new Vector3(-2.2f, 0, 0.3f), new Vector3(1.2f, 0.9f, 0.6f));
        small.BedAdvocateTarget = Rig.Go("BedAdvocateTarget", rig[closet].transform, new Vector3(-0.8f, 0, -1.2f)).transform;
        small.FallMusic = new Sound { Clip = Rig.Clip("Music_SmallAdvocatesFall") };
        small.HornMusic = new Sound { Clip = Rig.Clip("Music_SmallAdvocatesHorn") };

        var drop = small.DropAdvocates = Rig.Go("DropAdvocates").AddComponent<PeriodicallyDropObjects>();
        drop.StageName = StageName.AdvocateOffice;
        drop.MinDelayBetweenDrops = 0.3f;
        drop.MaxDelayBetweenDrops = 0.8f;
        drop.PuffParticlesPrefab = Host.Prefab(Rig.Go("Puff"));
        drop.PuffParticlesPrefab.AddComponent<ParticleSystem>();

        small.ClosetCabinetAdvocate = SmallAdvocate(rig, drop, "ClosetCabinetAdvocate", closet, new Vector3(-0.9f, 1.85f, 0.2f), small.ClosetCabinet, true);
        SmallAdvocate(rig, drop, "SmallAdvocate0", closet, new Vector3(-0.7f, 0, -1.1f));
        SmallAdvocate(rig, drop, "SmallAdvocate1", kitchen, new Vector3(-1.2f, 0, -1.1f));
        small.KitchenCounterAdvocate = SmallAdvocate(rig, drop, "KitchenCounterAdvocate", kitchen, new Vector3(-2.2f, 1.85f, 0.2f), small.KitchenCounter, true);
        small.BedAdvocate = SmallAdvocate(rig, drop, "BedAdvocate", closet, new Vector3(-1.9f, 0.1f, 0.2f), small.Bed, false, 90f);
        SmallAdvocate(rig, drop, "SmallAdvocate2", kitchen, new Vector3(-0.5f, 0, -0.6f));
        small.ClosetFridgeAdvocate = SmallAdvocate(rig, drop, "ClosetFridgeAdvocate", closet, new Vector3(2.4f, 0.5f, 0f), small.ClosetFridge, true);
        SmallAdvocate(rig, drop, "SmallAdvocate3", closet, new Vector3(0.5f, 0, -0.9f));
        small.KitchenCabinetAdvocate = SmallAdvocate(rig, drop, "KitchenCabinetAdvocate", kitchen, new Vector3(-2.2f, 0.1f, -0.05f), small.KitchenCabinet, true);
        SmallAdvocate(rig, drop, "SmallAdvocate4", kitchen, new Vector3(2.5f, 0, -1f));
    }

    // A hole in the floor of a room with its light.
    static DraggableObject FloorHole(Rig rig, string name, StageName stage, bool active)
    {
        var hole = rig.Obj(name, stage, new Vector3(1.5f, 0, -0.4f), new Vector3(0.9f, 0.5f, 0.2f), active);
        Rig.Go("Light", hole.transform, new Vector3(0, 0.6f, -0.3f)).AddComponent<Light>();
        return hole;
    }

    // A cabinet, fridge or bed that a small advocate hides in.
    static DraggableObject Hideout(Rig rig, string name, StageName stage, Vector3 position, Vector3 size)
    {
        var container = rig.Obj(name, stage, position, size);
        container.Collider = container.GetComponent<Collider>();
        return container;
    }

    // A small advocate dropped by PeriodicallyDropObjects, with its target point on the room's
    // stage; a hidden one vanishes there until its container opens, a lying one waits under the bed.
    static DraggableObject SmallAdvocate(Rig rig, PeriodicallyDropObjects drop, string name, StageName stage, Vector3 target,
        DraggableObject container = null, bool hidden = false, float roll = 0f)
    {
        var advocate = Rig.Obj(name, null, Vector3.zero, new Vector3(0.35f, 0.6f, 0.3f), false);
        advocate.ObjectType = ObjectType.SmallAdvocate;
        var point = Rig.Go(name + "Target", rig[stage].transform, target).AddComponent<SnapPoint>();
        point.ObjectType = ObjectType.SmallAdvocate;
        point.transform.localRotation = Quaternion.Euler(0, 0, roll);
        drop.DropInfos.Add(new DropInfo
        {
            Object = advocate, TargetPoint = point, OnArriveActivate = container, Hidden = hidden, Draggable = roll == 0f,
        });
        return advocate;
    }

    // A door of the rig at a scale; LetDoorDraggable for the small doors that are merged.
    static DraggableObject ScaledDoor(Rig rig, string name, StageName stage, Vector3 position, float scale, bool draggable)
    {
        var door = rig.Door(name, stage, position);
        door.transform.localScale = Vector3.one * scale;
        door.GetComponentInChildren<Door>().LetDoorDraggable = draggable;
        return door;
    }

    // Scenery that is not dragged: a plate, a wall segment.
    static GameObject Scenery(string name, Transform parent, Vector3 position, bool active)
    {
        var prop = Rig.Go(name, parent, position);
        prop.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
        prop.SetActive(active);
        return prop;
    }

    // Two arrow sprites that fade in as a hint.
    static GameObject ArrowPair(Transform stage)
    {
        var arrows = Rig.Go("HelpArrows", stage, new Vector3(0, 2.6f, 0));
        Rig.Go("ArrowLeft", arrows.transform, new Vector3(-1f, 0, 0)).AddComponent<SpriteRenderer>();
        Rig.Go("ArrowRight", arrows.transform, new Vector3(1f, 0, 0)).AddComponent<SpriteRenderer>();
        return arrows;
    }

    // The second law scene: three rooms joined by doors; three small paintings in the left room
    // merge into the big picture the player walks into.
    static void LawAdvocate()
    {
        var rig = Rig.Build("Music_Law");
        var law = rig.Director<AdvocateLawDirector2>();
        var picture = new Vector3(0.6f, 0.6f, 0.1f);
        law.SmallPic1 = rig.Obj("SmallPic1", StageName.Law1, new Vector3(-1.3f, 1.8f, 0.5f), picture);
        law.SmallPic2 = rig.Obj("SmallPic2", StageName.Law1, new Vector3(-0.1f, 1.8f, 0.5f), picture);
        law.SmallPic3 = rig.Obj("SmallPic3", StageName.Law1, new Vector3(1.1f, 1.8f, 0.5f), picture);
        law.MidPic1 = rig.Obj("MidPic1", StageName.Law1, new Vector3(0, 1.7f, 0.5f), new Vector3(0.9f, 0.8f, 0.1f), false);
        law.BigPic1 = rig.Obj("BigPic1", StageName.Law1, new Vector3(0, 0, 0.6f), new Vector3(2.2f, 2.4f, 0.2f), false);
        law.BigPictureSnapPoint1 = Rig.Go("BigPictureSnapPoint1", law.BigPic1.transform, new Vector3(0, 0, 0.3f)).transform;
        law.BigPictureSnapPoint2 = Rig.Go("BigPictureSnapPoint2", law.BigPic1.transform, new Vector3(0, 0, -0.5f)).transform;
        law.ParticlesFall = Rig.Go("ParticlesFall", law.BigPic1.transform, new Vector3(0, 1.2f, -0.2f));
        law.ParticlesFall.AddComponent<ParticleSystem>();
        law.ParticlesFall.SetActive(false);
        law.HelpArrows = ArrowPair(rig[StageName.Law1].transform);
        law.ImageSound = new Sound { Clip = Rig.Clip("Music_Image") };

        // Door1 <-> Door3 join the middle and the left room; Door2 -> Door4 -> Door5 -> Door2 go round.
        law.Door1 = rig.Door("Door1", StageName.Law2, new Vector3(-2.2f, 0, 0.3f));
        law.Door2 = rig.Door("Door2", StageName.Law2, new Vector3(2.2f, 0, 0.3f));
        law.Door3 = rig.Door("Door3", StageName.Law1, new Vector3(-2.4f, 0, 0.3f));
        law.Door4 = rig.Door("Door4", StageName.Law3, new Vector3(-2.2f, 0, 0.3f));
        law.Door5 = rig.Door("Door5", StageName.Law1, new Vector3(2.4f, 0, 0.3f));
    }

    // The third law scene: twelve piles of files in the three rooms, four in each, which the
    // advocate eats; each pile has its signal handler and particles.
    static void LawAdvocate2()
    {
        var rig = Rig.Build("Music_Law");
        var law = rig.Director<AdvocateLawDirector3>();
        var rooms = new[] { StageName.Law3, StageName.Law2, StageName.Law1 };
        var spots = new[] { -2.4f, -1.4f, 0.6f, 2.4f };
        law.Piles = new DraggableObject[12];
        for (int i = 0; i < law.Piles.Length; i++)
        {
            var pile = rig.Obj("Piles" + i, rooms[i / 4], new Vector3(spots[i % 4], 0, -0.6f + (i % 2) * 0.3f), new Vector3(0.5f, 0.3f, 0.4f));
            Rig.Go("Signal", pile.transform).AddComponent<AnimationSignalHandler>();
            var particles = Rig.Go("Particles", pile.transform, new Vector3(0, 0.3f, 0));
            particles.AddComponent<ParticleSystem>();
            particles.SetActive(false);
            law.Piles[i] = pile;
        }
        var hole = Rig.Go("HoleEffect", rig[StageName.Law2].transform, new Vector3(0, 0, -2f));
        law.HoleEffect = hole.AddComponent<ParticleSystem>();
        hole.SetActive(false);
    }
}
