/// <summary>
/// Defines a fixed catalogue of sound identifiers, grouped into nested static classes with one
/// class per category, plus a flat array All that lists every one of them. Each identifier is built
/// from three values: a number, the category name repeated as a string, and a flag. Within a
/// category the numbers start at 0 separately for the false flag and for the true flag, so a number
/// alone does not pick out one sound. Other code, such as the stage manager and the step handler,
/// passes these fields straight to the sound manager, so they are the names other code uses for
/// sounds.
/// </summary>
public static class SoundRef
{
    /// <summary>
    /// Built by hand in the same order as the nested classes and their fields, with 25 + 4 + 3 + 4
    /// + 15 + 12 + 7 = 70 entries. A sound added to a nested class is missing here until it is also
    /// listed. Reading a nested class's field runs that class's static initializer first, so every
    /// entry is filled in even though All is declared before the classes.
    /// </summary>
    public static SoundId[] All = new[] {
        SoundRef.Advocate.A_L_Moving_on_hook, 
        SoundRef.Advocate.A_O_Bed_pick, 
        SoundRef.Advocate.A_O_Bed_put, 
        SoundRef.Advocate.A_O_Box_combine_s1, 
        SoundRef.Advocate.A_O_Box_combine_s2, 
        SoundRef.Advocate.A_O_Box_open_big, 
        SoundRef.Advocate.A_O_Box_open, 
        SoundRef.Advocate.A_O_Cabinet_close, 
        SoundRef.Advocate.A_O_Cabinet_open, 
        SoundRef.Advocate.A_O_Confession_transition, 
        SoundRef.Advocate.A_O_Cupboard_down_close, 
        SoundRef.Advocate.A_O_Cupboard_down_open, 
        SoundRef.Advocate.A_O_Cupboard_up_close, 
        SoundRef.Advocate.A_O_Cupboard_up_open, 
        SoundRef.Advocate.A_O_Door_combine_s1, 
        SoundRef.Advocate.A_O_Door_combine_s2, 
        SoundRef.Advocate.A_O_Door_mini_open, 
        SoundRef.Advocate.A_O_Fridge_close, 
        SoundRef.Advocate.A_O_Fridge_open, 
        SoundRef.Advocate.A_O_Hook_put, 
        SoundRef.Advocate.A_O_LittleLayer_suck, 
        SoundRef.Advocate.A_O_Plate_brake, 
        SoundRef.Advocate.A_O_Typewriter, 
        SoundRef.Advocate.A_O_LittleLawyer_drop, 
        SoundRef.Advocate.A_O_LittleLawyer_walk, 
        SoundRef.Confusion.C_L_globe_spin, 
        SoundRef.Confusion.C_L_Picture_scrapeL, 
        SoundRef.Confusion.C_L_Picture_scrapeR, 
        SoundRef.Confusion.C_O_Book_fly, 
        SoundRef.Execution.E_O_Hat_put, 
        SoundRef.Execution.E_O_Kneel_down, 
        SoundRef.Execution.E_O_Knife_out, 
        SoundRef.Flat.F_O_Clothes_take, 
        SoundRef.Flat.F_O_Dress_K, 
        SoundRef.Flat.F_O_Phone, 
        SoundRef.Flat.F_O_Wardrobe_open, 
        SoundRef.General.G_MO_decisionpoint, 
        SoundRef.General.G_O_Door_open_K, 
        SoundRef.General.G_O_Drop_K, 
        SoundRef.General.G_O_Drop_other, 
        SoundRef.General.G_O_Fall_start_door, 
        SoundRef.General.G_O_Fall_start, 
        SoundRef.General.G_O_Falldown_big, 
        SoundRef.General.G_O_Falldown_K, 
        SoundRef.General.G_O_Falldown_man, 
        SoundRef.General.G_O_Falldown_woman, 
        SoundRef.General.G_O_Room_shift, 
        SoundRef.General.G_O_Light_switch, 
        SoundRef.General.G_O_Walk_K, 
        SoundRef.General.G_O_Walk_man, 
        SoundRef.General.G_O_Walk_woman, 
        SoundRef.Law.L_O_Door_enter, 
        SoundRef.Law.L_O_Door_out, 
        SoundRef.Law.L_O_enter_ink, 
        SoundRef.Law.L_O_Fall_start_ink, 
        SoundRef.Law.L_O_Picture_combine_s1, 
        SoundRef.Law.L_O_Picture_combine_s2, 
        SoundRef.Law.L_O_Attorney_walk_L, 
        SoundRef.Law.L_O_Attorney_walk_M, 
        SoundRef.Law.L_O_Lena_walk_L, 
        SoundRef.Law.L_O_Lena_walk_M, 
        SoundRef.Law.L_O_Paper_eat, 
        SoundRef.Law.L_O_Paper_land, 
        SoundRef.UI.UI_L_Bubble_over, 
        SoundRef.UI.UI_L_Picked_over, 
        SoundRef.UI.UI_L_Picked, 
        SoundRef.UI.UI_O_Bubble_click, 
        SoundRef.UI.UI_O_Drop, 
        SoundRef.UI.UI_O_Pick, 
        SoundRef.UI.UI_O_Text_appear
    };
    
    /// <summary>
    /// Advocate numbers its flag-false entries 0 to 22, then restarts at 0 for its two flag-true
    /// entries, 25 fields in all.
    /// </summary>
    public static class Advocate
    {
        /// <summary>
        /// The arguments are the index within its category and flag, the category string, which
        /// matches the class name, and the flag.
        /// </summary>
        public static SoundId A_L_Moving_on_hook = new SoundId(0, "Advocate", false);
        public static SoundId A_O_Bed_pick = new SoundId(1, "Advocate", false);
        public static SoundId A_O_Bed_put = new SoundId(2, "Advocate", false);
        public static SoundId A_O_Box_combine_s1 = new SoundId(3, "Advocate", false);
        public static SoundId A_O_Box_combine_s2 = new SoundId(4, "Advocate", false);
        public static SoundId A_O_Box_open_big = new SoundId(5, "Advocate", false);
        public static SoundId A_O_Box_open = new SoundId(6, "Advocate", false);
        public static SoundId A_O_Cabinet_close = new SoundId(7, "Advocate", false);
        public static SoundId A_O_Cabinet_open = new SoundId(8, "Advocate", false);
        public static SoundId A_O_Confession_transition = new SoundId(9, "Advocate", false);
        public static SoundId A_O_Cupboard_down_close = new SoundId(10, "Advocate", false);
        public static SoundId A_O_Cupboard_down_open = new SoundId(11, "Advocate", false);
        public static SoundId A_O_Cupboard_up_close = new SoundId(12, "Advocate", false);
        public static SoundId A_O_Cupboard_up_open = new SoundId(13, "Advocate", false);
        public static SoundId A_O_Door_combine_s1 = new SoundId(14, "Advocate", false);
        public static SoundId A_O_Door_combine_s2 = new SoundId(15, "Advocate", false);
        public static SoundId A_O_Door_mini_open = new SoundId(16, "Advocate", false);
        public static SoundId A_O_Fridge_close = new SoundId(17, "Advocate", false);
        public static SoundId A_O_Fridge_open = new SoundId(18, "Advocate", false);
        public static SoundId A_O_Hook_put = new SoundId(19, "Advocate", false);
        public static SoundId A_O_LittleLayer_suck = new SoundId(20, "Advocate", false);
        public static SoundId A_O_Plate_brake = new SoundId(21, "Advocate", false);
        public static SoundId A_O_Typewriter = new SoundId(22, "Advocate", false);
        /// <summary>
        /// Reuses 0 and 1 from above: A_L_Moving_on_hook and this entry differ only in the third
        /// argument, so the flag must be kept whenever ids are compared or stored.
        /// </summary>
        public static SoundId A_O_LittleLawyer_drop = new SoundId(0, "Advocate", true);
        public static SoundId A_O_LittleLawyer_walk = new SoundId(1, "Advocate", true);

    }
    /// <summary>
    /// Three flag-false entries numbered 0 to 2 and one flag-true entry at 0.
    /// </summary>
    public static class Confusion
    {
        public static SoundId C_L_globe_spin = new SoundId(0, "Confusion", false);
        public static SoundId C_L_Picture_scrapeL = new SoundId(1, "Confusion", false);
        public static SoundId C_L_Picture_scrapeR = new SoundId(2, "Confusion", false);
        /// <summary>
        /// Shares index 0 with C_L_globe_spin; only the flag tells them apart.
        /// </summary>
        public static SoundId C_O_Book_fly = new SoundId(0, "Confusion", true);

    }
    /// <summary>
    /// All three entries are flag false, numbered 0 to 2, so a new flag-false sound here would take
    /// 3.
    /// </summary>
    public static class Execution
    {
        public static SoundId E_O_Hat_put = new SoundId(0, "Execution", false);
        public static SoundId E_O_Kneel_down = new SoundId(1, "Execution", false);
        public static SoundId E_O_Knife_out = new SoundId(2, "Execution", false);

    }
    /// <summary>
    /// Four flag-false entries numbered 0 to 3, and no flag-true entries.
    /// </summary>
    public static class Flat
    {
        public static SoundId F_O_Clothes_take = new SoundId(0, "Flat", false);
        public static SoundId F_O_Dress_K = new SoundId(1, "Flat", false);
        public static SoundId F_O_Phone = new SoundId(2, "Flat", false);
        public static SoundId F_O_Wardrobe_open = new SoundId(3, "Flat", false);

    }
    /// <summary>
    /// Eleven flag-false entries numbered 0 to 10, then four flag-true entries that restart at 0.
    /// </summary>
    public static class General
    {
        public static SoundId G_MO_decisionpoint = new SoundId(0, "General", false);
        public static SoundId G_O_Door_open_K = new SoundId(1, "General", false);
        public static SoundId G_O_Drop_K = new SoundId(2, "General", false);
        public static SoundId G_O_Drop_other = new SoundId(3, "General", false);
        public static SoundId G_O_Fall_start_door = new SoundId(4, "General", false);
        public static SoundId G_O_Fall_start = new SoundId(5, "General", false);
        public static SoundId G_O_Falldown_big = new SoundId(6, "General", false);
        public static SoundId G_O_Falldown_K = new SoundId(7, "General", false);
        public static SoundId G_O_Falldown_man = new SoundId(8, "General", false);
        public static SoundId G_O_Falldown_woman = new SoundId(9, "General", false);
        /// <summary>
        /// StageManager.SetStages plays this one whenever stages are rearranged with an animation.
        /// </summary>
        public static SoundId G_O_Room_shift = new SoundId(10, "General", false);
        /// <summary>
        /// Numbering restarts at 0 here because the flag changes, so a new flag-true General sound
        /// would take 4.
        /// </summary>
        public static SoundId G_O_Light_switch = new SoundId(0, "General", true);
        public static SoundId G_O_Walk_K = new SoundId(1, "General", true);
        /// <summary>
        /// The step handler falls back to this entry or to G_O_Walk_woman when no size flag decides
        /// the sound.
        /// </summary>
        public static SoundId G_O_Walk_man = new SoundId(2, "General", true);
        public static SoundId G_O_Walk_woman = new SoundId(3, "General", true);

    }
    /// <summary>
    /// Six flag-false entries numbered 0 to 5 and six flag-true entries also numbered 0 to 5, so
    /// every index in this category is used twice.
    /// </summary>
    public static class Law
    {
        public static SoundId L_O_Door_enter = new SoundId(0, "Law", false);
        public static SoundId L_O_Door_out = new SoundId(1, "Law", false);
        public static SoundId L_O_enter_ink = new SoundId(2, "Law", false);
        public static SoundId L_O_Fall_start_ink = new SoundId(3, "Law", false);
        public static SoundId L_O_Picture_combine_s1 = new SoundId(4, "Law", false);
        public static SoundId L_O_Picture_combine_s2 = new SoundId(5, "Law", false);
        /// <summary>
        /// The step handler picks the four walk entries from here for big and mid steps; index 0
        /// matches L_O_Door_enter apart from the flag.
        /// </summary>
        public static SoundId L_O_Attorney_walk_L = new SoundId(0, "Law", true);
        public static SoundId L_O_Attorney_walk_M = new SoundId(1, "Law", true);
        public static SoundId L_O_Lena_walk_L = new SoundId(2, "Law", true);
        public static SoundId L_O_Lena_walk_M = new SoundId(3, "Law", true);
        public static SoundId L_O_Paper_eat = new SoundId(4, "Law", true);
        public static SoundId L_O_Paper_land = new SoundId(5, "Law", true);

    }
    /// <summary>
    /// Three flag-false entries numbered 0 to 2 and four flag-true entries numbered 0 to 3.
    /// </summary>
    public static class UI
    {
        public static SoundId UI_L_Bubble_over = new SoundId(0, "UI", false);
        public static SoundId UI_L_Picked_over = new SoundId(1, "UI", false);
        public static SoundId UI_L_Picked = new SoundId(2, "UI", false);
        /// <summary>
        /// Index 0 again, told apart from UI_L_Bubble_over only by the true flag.
        /// </summary>
        public static SoundId UI_O_Bubble_click = new SoundId(0, "UI", true);
        public static SoundId UI_O_Drop = new SoundId(1, "UI", true);
        public static SoundId UI_O_Pick = new SoundId(2, "UI", true);
        public static SoundId UI_O_Text_appear = new SoundId(3, "UI", true);

    }
}
