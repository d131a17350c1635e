/// <summary>
/// Kinds of draggable objects; characters are found and named by it (also as Yarn speakers).
/// Unknown must stay first: it is the default TargetType of an Interaction made for one target,
/// and InteractWith skips Unknown.
/// </summary>
public enum ObjectType
{
    Unknown,
    None,
    Player,
    Lenka,
    Advocate,
    SmallAdvocate,
    SmallAdvocateBox,
    AdvocateHole,
    Guard1,
    Guard2,
    Judge,
    Warden,
    Elsa,
    Father,
    Gurbachova,
}

/// <summary>
/// RoomJosefK must stay first: FlatDirector shows new StageName[1], the default value, and then
/// activates RoomJosefK.
/// </summary>
public enum StageName
{
    RoomJosefK,
    RoomMissB,
    LivingRoom,
    Kitchen,
    Hallway,
    Closet,
    ClosetLenka,
    AdvocateOffice,
    Typewriter,
    Courtroom,
    Law1,
    Law2,
    Law3,
}

/// <summary>
/// Which CrazyTown ending is played; None is the reset value.
/// </summary>
public enum EndingType
{
    None,
    AdvocateConfession,
    AdvocateLaw,
    LenkaConfession,
    LenkaAdvocates,
}

public enum CrazyTownEndingCharacter
{
    Lenka,
    Advocate,
}

public enum CrazyTownEndingDoor
{
    GuiltyNotGuilty,
    Postponed,
    ApparentRelease,
    ActualRelease,
}

/// <summary>
/// Animator triggers, set by their value as the trigger id.
/// </summary>
public enum AnimatorTrigger
{
    IdleTrigger,
    Idle2Trigger,
    Idle3Trigger,
    Idle3LTrigger,
    Idle3RTrigger,
    WalkTrigger,
    FloatTrigger,
    LandTrigger,
    LandHardTrigger,
    FallTrigger,
    DoorTrigger,
    DoorNofallTrigger,
    OpenTrigger,
    CloseTrigger,
    EatTrigger,
    ChangeTrigger,
    HangTrigger,
    HeadacheTrigger,
    KneelTrigger,
}

public enum GlowStrength
{
    None,
    Low,
    High,
}

public enum StageAnimType
{
    None,
    AnimBothSides,
    AnimOnlyLeft,
    AnimOnlyRight,
}

/// <summary>
/// One camera pose each; CameraManager.Poses holds them in this order.
/// </summary>
public enum CameraAngle
{
    Default,
    Dialogue,
    DialogueBigChar,
    Zoomed,
    ImageWalk,
}

/// <summary>
/// Mixer group of an environment sound; anything but SFX plays on Foley.
/// </summary>
public enum SoundType
{
    Foley,
    SFX,
}
