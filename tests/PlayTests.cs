/*
 * Plays level runs through the base class's taps and waits, then checks what they leave behind:
 * the bottle's position and landing count, the rooms the world has built and the texts on screen.
 * Tests that need a saved level or gem count write it, save and call Restart, so the scene is
 * rebuilt from that save before the first tap.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

/// <summary>
/// The level's play from the start to a crash or a win, and the rules it rests on.
/// </summary>
public class PlayTests : GameTest
{
    static BottleControl Bottle => BottleControl.Instance;
    static WorldControl World => WorldControl.Instance;

    void Kicks(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Click("PlayBackdrop");
            // 1.3 s is enough for one kick to come down: after it the tests expect the bottle
            // grounded on the next shelf.
            Wait(1.3f);
        }
    }

    static void Near(float expected, float actual)
    {
        // Passes when the two values differ by at most 0.01.
        Assert.Equal(expected, actual, 0.01f);
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        // z is not compared.
        Near(expected.x, actual.x);
        Near(expected.y, actual.y);
    }

    // The progress the bar shows with the bottle `distance` past the start of level 0.
    static string Bar(float distance)
    {
        // The span runs from the last checkpoint, at the start the level room's spawn point, to
        // the level room's end; the int cast truncates, so a span of 12 and a distance of 2.5 read
        // 20% (20.8 cut down).
        return (int)(100f * distance / (World.Rooms[1].EndPointPos.x - World.LastCheckpoint.x)) + "%";
    }

    [Fact]
    public void StartShowsMenuLevelBottleAndAsksConsentOnce()
    {
        Assert.Equal("TAP TO PLAY", Text("TapToPlay"));
        Assert.Equal(GameScene.ProductName, Text("GameName"));
        // Level 0 with an empty save gives three rooms, the level room between two empty ones.
        Assert.Equal(new[] { "EmptyRoom", "Room1", "EmptyRoom" }, World.Rooms.Select(r => Commands.Name(r.gameObject)));
        Near(Vector3.zero, World.Rooms[0].transform.position);
        for (int i = 1; i < World.Rooms.Count; i++)
        {
            Near(World.Rooms[i - 1].EndPointPos, World.Rooms[i].startPoint.position);
        }
        Near(World.Rooms[1].SpawnPointPos, World.LastCheckpoint);
        // After a second the bottle has settled half a unit above the checkpoint and is grounded.
        Wait(1f);
        Near(World.LastCheckpoint + Vector3.up * 0.5f, Bottle.transform.position);
        Assert.False(Bottle.IsInAir);

        // The consent text comes back on each restart until it is accepted, and not after that.
        Assert.NotNull(Text("GdprText"));
        Restart();
        Assert.NotNull(Text("GdprText"));
        Click("AcceptButton");
        Assert.Null(Text("GdprText"));
        Restart();
        Assert.Null(Text("GdprText"));
        Assert.Equal("TAP TO PLAY", Text("TapToPlay"));
    }

    [Fact]
    public void TapOnMenuStartsLevelKicksBottleAndShowsHud()
    {
        GameData.Instance.CurrentLevel = 2;
        GameData.Instance.Gems = 40;
        GameData.Instance.Save();
        Restart();
        Assert.Null(Text("LevelCurrent"));

        Click("Backdrop");
        Assert.Null(Text("TapToPlay"));
        Assert.True(Bottle.IsInAir);
        // Exactly one sound is playing, and it is the jump.
        Assert.Single(MasterAudio.Playing, "bottle_jump");
        // CurrentLevel is zero-based: the saved 2 shows as 3, and the next level as 4.
        Assert.Equal("3", Text("LevelCurrent"));
        Assert.Equal("4", Text("LevelNext"));
        Assert.Equal("40", Text("Gems"));
    }

    [Fact]
    public void KickLandsOnNextShelfAndProgressRises()
    {
        Vector3 start = Bottle.transform.position;
        Click("Backdrop");
        Wait(1.3f);
        // Each landed kick moves the bottle GameScene.Step to the right.
        Near(start + Vector3.right * GameScene.Step, Bottle.transform.position);
        Assert.False(Bottle.IsInAir);
        Assert.Equal(1, Bottle.TotalLanded);
        Assert.Equal(Bar(GameScene.Step), Text("ProgressBar"));

        Kicks(1);
        Near(start + Vector3.right * 2f * GameScene.Step, Bottle.transform.position);
        Assert.Equal(2, Bottle.TotalLanded);
        Assert.Equal(Bar(2f * GameScene.Step), Text("ProgressBar"));
    }

    // On level 6 the crash lands on the seam of two rooms' floors: it touches both, and dies once.
    [Fact]
    public void DoubleTapCrashesShowsPercentAndTapRestarts()
    {
        GameData.Instance.CurrentLevel = 5;
        GameData.Instance.Save();
        Restart();
        Vector3 start = Bottle.transform.position;
        Click("Backdrop");
        Wait(1.3f);
        // A second kick lands; the third is tapped again 0.2 s into its flight, which crashes it.
        Click("PlayBackdrop");
        Wait(1.3f);
        Click("PlayBackdrop");
        Wait(0.2f);
        Click("PlayBackdrop");
        Wait(2f);
        // Within 0.2 of where the third room begins.
        Assert.InRange(Bottle.transform.position.x - World.Rooms[2].startPoint.position.x, -0.2f, 0.2f);
        Assert.Equal(1, log.Count(l => l == "Bottle died"));
        Assert.Equal(1, GameData.Instance.GamesPlayed);
        string bar = Text("ProgressBar");
        Assert.NotEqual("0%", bar);
        // The game-over header repeats the progress the bar showed at the crash.
        Assert.Equal(bar + " COMPLETED", Text("GameOverHeader"));

        Click("GameOverPanel");
        Assert.Null(Text("GameOverHeader"));
        Assert.Null(Text("LevelCurrent"));
        Assert.Equal("TAP TO PLAY", Text("TapToPlay"));
        // A crash keeps the level, and the bottle is back where it started.
        Assert.Equal(5, GameData.Instance.CurrentLevel);
        Near(start, Bottle.transform.position);
        Click("Backdrop");
        Wait(0.1f);
        Assert.Equal("0%", Text("ProgressBar"));
    }

    [Fact]
    public void FinishWinsGemsAfterHalfSecondAndNextLevelIsKept()
    {
        Click("Backdrop");
        Wait(1.3f);
        // With the first kick that makes 13 landings; the flight of the 14th kick ends in the win.
        Kicks(12);
        Click("PlayBackdrop");
        // Up to 90 frames, 1.5 s, for the win to be logged.
        for (int i = 0; i < 90 && !Logged("isWon:True"); i++)
        {
            Wait(1f / 60f);
        }
        Assert.True(Logged("isWon:True"));
        // The reward shows between 0.45 s and 0.55 s after the win is logged: nothing at 0.45,
        // then the header and 25 gems at 0.55.
        Wait(0.45f);
        Assert.Null(Text("GameOverHeader"));
        Assert.Equal(0, GameData.Instance.Gems);
        Wait(0.1f);
        Assert.Equal("LEVEL COMPLETED!", Text("GameOverHeader"));
        Assert.Equal("+25", Text("GemsReward"));
        Assert.Equal("25", Text("GameOverGems"));
        Assert.Equal("25", Text("Gems"));

        Click("GameOverPanel");
        // Leaving the win's game-over screen moves to level index 1, built with Room2, and a
        // restart keeps both.
        Assert.Equal(1, GameData.Instance.CurrentLevel);
        Assert.Equal("Room2", Commands.Name(World.Rooms[1].gameObject));
        Restart();
        Assert.Equal(1, GameData.Instance.CurrentLevel);
        Assert.Equal(25, GameData.Instance.Gems);
        Assert.Equal("Room2", Commands.Name(World.Rooms[1].gameObject));
    }

    // UIManager reacts after GameManager's state is entered: it clears the old state's screens
    // before showing the new one, and the HUD reads the level GamePlay_Enter has set up.
    [Fact]
    public void StateChangesShowScreensAfterTheStateIsSetUp()
    {
        Click("Backdrop");
        Assert.Equal("1", Text("LevelCurrent"));
        // Wins without kicks; 0.6 s covers the half second before the game-over screen.
        GamePlayControl.Instance.FinishLevel();
        Wait(0.6f);
        Assert.Equal("LEVEL COMPLETED!", Text("GameOverHeader"));

        Click("GameOverPanel");
        Assert.Null(Text("GameOverHeader"));
        Assert.Null(Text("LevelCurrent"));
        Assert.Equal("TAP TO PLAY", Text("TapToPlay"));
        Click("Backdrop");
        Assert.Null(Text("TapToPlay"));
        Assert.Equal("2", Text("LevelCurrent"));
        Assert.Equal("3", Text("LevelNext"));
    }

    // A revive picks the last spawnable room the bottle has passed and its last save point behind it.
    [Fact]
    public void ReviveChoosesSavePointBehindBottle()
    {
        float[] saves = World.Rooms[1].savePoints.Select(s => s.position.x).ToArray();
        Assert.Equal(4, saves.Length);
        // One unit past a save point revives there; one unit short of the fourth gives the third.
        Assert.Equal(saves[0], Revive(saves[0] + 1f));
        Assert.Equal(saves[1], Revive(saves[1] + 1f));
        Assert.Equal(saves[2], Revive(saves[3] - 1f));
        // Past the level room, in the closing empty room that can't be a spawn room.
        Assert.Equal(saves[3], Revive(World.Rooms[2].SpawnPointPos.x + 1f));

        // Random level 3: RandomRoom3, RandomRoom1, RandomRoom3, RandomRoom2 between the empty room
        // and the finish room; a random room's first save point stands past its spawn point, where
        // a bottle behind it revives.
        GameData.Instance.CurrentLevel = 3;
        GameManager.Instance.StartLevel();
        Assert.Equal(7, World.Rooms.Count);
        RoomDef third = World.Rooms[3];
        // Half a unit past the spawn point revives at the spawn point; half a unit before it, the
        // bottle is still in the previous room, whose first save point is taken.
        Assert.Equal(third.SpawnPointPos.x, Revive(third.SpawnPointPos.x + 0.5f));
        Assert.Equal(World.Rooms[2].savePoints[0].position.x, Revive(third.SpawnPointPos.x - 0.5f));
        Assert.Equal(third.savePoints[0].position.x, Revive(third.EndPointPos.x - 0.1f));
    }

    float Revive(float x)
    {
        // y and z are set to 0, so only x decides the checkpoint.
        Bottle.transform.position = new Vector3(x, 0f, 0f);
        World.ReviveLevel();
        return World.LastCheckpoint.x;
    }

    [Fact]
    public void GemsRewardTiers()
    {
        // Pairs of level index and reward: 25 below 5, 50 from 5 to 29, 75 from 30 to 59, 100 from
        // 60 up; -1 gives 50.
        int[,] tiers = { { 0, 25 }, { 4, 25 }, { 5, 50 }, { 29, 50 }, { 30, 75 }, { 59, 75 }, { 60, 100 }, { 200, 100 }, { -1, 50 } };
        for (int i = 0; i < tiers.GetLength(0); i++)
        {
            GameData.Instance.CurrentLevel = tiers[i, 0];
            Assert.Equal(tiers[i, 1], GameManager.Instance.GemsReward);
        }
        // VIP triples the tier: 25 becomes 75, and 100 becomes 300.
        GameData.Instance.IsVip = true;
        GameData.Instance.CurrentLevel = 0;
        Assert.Equal(75, GameManager.Instance.GemsReward);
        GameData.Instance.CurrentLevel = 60;
        Assert.Equal(300, GameManager.Instance.GemsReward);
    }
}
