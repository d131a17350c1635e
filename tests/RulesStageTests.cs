// Rules of StageManager, Stage and CameraManager: the stage loop, centring, panning, lookups, camera.
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesStageTests : RulesBase
{
    static readonly StageName[] Three = { StageName.Kitchen, StageName.Hallway, StageName.RoomMissB };

    StageManager Stages => Rig.StageManager;

    float X(StageName name) => Rig[name].transform.position.x;

    // SetStages hides the others and loops the named (one is its own neighbour), the next right and the last wrapped left.
    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    public void SetStagesLinksAndSpacesTheLoop(int count)
    {
        LoadRig();
        Stages.SetStages(Three);
        var names = Three.Take(count).ToArray();
        Show(names);
        for (int i = 0; i < count; i++)
        {
            var stage = Rig[names[i]];
            Assert.Same(Rig[names[(i + 1) % count]], stage.NextStage);
            Assert.Same(Rig[names[(i + count - 1) % count]], stage.PrevStage);
            Assert.Equal(i * 2 <= count ? 6f * i : 6f * (i - count), stage.transform.position.x, 2);
        }
        Assert.All(Three.Skip(count), n => Assert.False(Rig[n].gameObject.activeSelf));
    }

    // With one stage, panning stops 2 units off centre; with three it is free.
    [Fact]
    public void MoveStagesIsBoundedForOneStage()
    {
        LoadRig();
        Show(StageName.Kitchen);
        Stages.MoveStages(1.5f);
        Stages.MoveStages(1f);
        Assert.Equal(1.5f, X(StageName.Kitchen), 3);
        Show(Three);
        Stages.MoveStages(5f);
        Assert.Equal(5f, X(StageName.Kitchen), 3);
    }

    // CenterCameraOn takes the short way round: from Kitchen to RoomMissB on its left, the stages slide right.
    [Fact]
    public void CenterCameraOnGoesTheShortWayRound()
    {
        LoadRig();
        Show(Three);
        Assert.Equal(-6f, X(StageName.RoomMissB), 3);
        Stages.CenterCameraOn(Rig[StageName.RoomMissB], 0.2f);
        Host.Run(0.05f);
        Assert.InRange(X(StageName.RoomMissB), -5.9f, -0.1f);
        Host.Run(0.3f);
        Assert.Equal(0f, X(StageName.RoomMissB), 3);
        Assert.Equal(6f, X(StageName.Kitchen), 3);
    }

    // A point on an edge is on no stage (logged, Closet); an object on no stage is logged, ClosetLenka.
    [Fact]
    public void StageLookupsOnEdgeOrNowhere()
    {
        LoadRig();
        Show(StageName.Hallway, StageName.Kitchen, StageName.RoomMissB);
        Assert.Equal(StageName.Hallway, Stages.GetStageForPosition(new Vector3(2.9f, 0, 0)));
        Assert.Equal(StageName.Kitchen, Stages.GetStageForPosition(new Vector3(3.1f, 0, 0)));
        Assert.DoesNotContain("error:", Out.ToString());
        Assert.Equal(StageName.Closet, Stages.GetStageForPosition(new Vector3(3f, 0, 0)));
        Assert.Contains("error: position not found on any stage", Out.ToString());
        Rig.Manager.SetCharacter(ObjectType.Lenka, StageName.Kitchen);
        Assert.Equal(StageName.Kitchen, Stages.GetObjectStage(Rig.Characters[ObjectType.Lenka]));
        Assert.Equal(StageName.ClosetLenka, Stages.GetObjectStage(Rig.Characters[ObjectType.Judge]));
        Assert.Contains("error: object not found on any stage", Out.ToString());
    }

    // An animated change slides in the named side's neighbour from 3 units over 1 s, holding input, with the room shift.
    [Fact]
    public void AnimatedSetStagesSlidesTheNeighbourIn()
    {
        LoadRig();
        Show(Three);
        Stages.SetStages(Three, StageAnimType.AnimOnlyRight);
        Assert.True(Stages._isInAnim);
        Assert.Equal(9f, X(StageName.Hallway), 3);
        Assert.Equal(-6f, X(StageName.RoomMissB), 3);
        Host.Run(1.05f);
        Assert.False(Stages._isInAnim);
        Assert.Equal(6f, X(StageName.Hallway), 3);
        Assert.Contains("sound: G_O_Room_shift", Out.ToString());
    }

    // A shake begun during a move ends at the move's target, not where it began.
    [Fact]
    public void CameraShakeDuringMoveEndsAtTheTarget()
    {
        LoadRig();
        var camera = Rig.Camera;
        camera.ChangeCameraAngle(CameraAngle.Zoomed, 0.1f);
        camera.CameraShake(0.5f, 0f, 0.3f);
        Host.Run(0.7f);
        Near(camera.Poses[(int)CameraAngle.Zoomed].position, camera.Cam.transform.position);
    }
}
