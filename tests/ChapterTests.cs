// The chapters played from their scene's start until the next scene loads.
using System.Linq;
using Xunit;

public class FlatCourtroomChapterTests
{
    static string Clicks(int count)
    {
        return string.Concat(Enumerable.Repeat("click\nwait 2\n", count));
    }

    // Flat -> Courtroom: phone, guard, living room, warden, wardrobe and suit, warden
    // talk, door; Ctrl+F skips to the end.
    [Fact]
    public void FlatLeadsToCourtroom()
    {
        var output = Play.Run("Flat", PlayTests.FlatPrologue + "drag Player Phone\n" + PlayTests.FirstGuard
            + "drag Player right\ndrag Player Guard1\nwait 1\n" + Clicks(6) + "drag Player right\ndrag Player Warden\nwait 3\n"
            + Clicks(4) + "drag Player Wardrobe\nwait 1\ndrag Player Suit\nwait 2\ndrag Player Warden\nwait 3\n" + Clicks(7)
            + "drag Player left\ndrag Player Door\nwait 6");
        Play.InOrder(output, "sound: F_O_Phone", "log: starting FirstGuard", "log: starting LivingRoomIntro",
            "sound: G_O_Room_shift", "log: starting RoomBNoCoat", "sound: F_O_Wardrobe_open", "sound: F_O_Dress_K",
            "log: starting WardenTalk", "text: For now, yes.", "sound: G_O_Door_open_K", "scene: Courtroom");
        Play.InOrder(Play.Run("Flat", "wait 1\nkey LeftControl+F\nwait 1"), "scene: Flat", "scene: Courtroom");
    }

    // Courtroom -> Advocate: the judge's dialogue, then the floor opens; Ctrl+F skips.
    [Fact]
    public void CourtroomLeadsToAdvocate()
    {
        var output = Play.Run("Courtroom", "wait 3\nclick\nclick\nwait 3\nclick\nclick\nwait 5\ndrag Player Judge\nwait 1\n"
            + Clicks(11) + "wait 3");
        Play.InOrder(output, "log: starting Courtroom", "text: At last. You should have been here an hour ago.",
            "text: The hearing is over. The floor will see you out.", "sound: G_O_Fall_start", "scene: Advocate");
        Play.InOrder(Play.Run("Courtroom", "wait 1\nkey LeftControl+F\nwait 1"), "scene: Courtroom", "scene: Advocate");
    }
}
