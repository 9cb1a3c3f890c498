using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using PathologicalGames;
using SRDebugger.Internal;
using SRDebugger.Services;
using SRF.Service;
using UnityEngine;
using Xunit;

public class WorldTests : GameTest
{
    static Vector3 Bottle => BottleControl.Instance.transform.position;

    // The live objects of that name (clones of prefabs included).
    static IEnumerable<GameObject> All(string name)
    {
        return PlayerLoop.Objects.Where(g => g.activeInHierarchy && Commands.Name(g) == name);
    }

    static GameObject Find(string name)
    {
        return All(name).First();
    }

    static bool Playing(string sound)
    {
        return MasterAudio.Playing.Contains(sound);
    }

    int Played(string sound)
    {
        return log.Count(l => l.StartsWith("[MasterAudio] play " + sound));
    }

    void Kick()
    {
        Click("PlayBackdrop");
        Wait(1.3f);
    }

    // A kick with the tweaks panel's horizontal speed set to vx.
    void Kick(float vx)
    {
        Click("TweaksButton");
        float was = Tweak("horizontalSpeed").Value;
        Tweak("horizontalSpeed").Value = vx;
        Click("TweaksCloseButton");
        Kick();
        Tweak("horizontalSpeed").Value = was;
    }

    static UniRx.ReactiveProperty<float> Tweak(string tweak)
    {
        return PlayerLoop.Objects.First(g => g.name == "Tweak_" + tweak).GetComponent<TweakableFloat>().FloatValue;
    }

    void Crash()
    {
        Click("PlayBackdrop");
        Wait(0.3f);
        Click("PlayBackdrop");
        Wait(2f);
    }

    // A saved game at that level index, then the app starts.
    void Level(int level)
    {
        GameData.Instance.CurrentLevel = level;
        GameData.Instance.Save();
        Restart();
    }

    [Fact]
    public void LevelsPastTheRegularRoomsComeFromTheDataFile()
    {
        // Index 5 is past the three regular rooms: entry 5 of the data file, then the finish room.
        Level(5);
        JArray data = JArray.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "RandomLevels.json")));
        List<string> rooms = data[5]["roomsIndexes"].ToObject<int[]>().Select(i => WorldControl.Instance.RandomRoomsPrefabs[i].name).ToList();
        rooms.Insert(0, "EmptyRoom");
        rooms.AddRange(new[] { "FinishRoom", "EmptyRoom" });
        Assert.Equal(rooms, WorldControl.Instance.Rooms.Select(r => Commands.Name(r.gameObject)));
        // Four level colours: the sixth level wears the second.
        LevelColor colour = GameManager.Instance.levelColors.configColors[1];
        Assert.All(All("Wall"), w => Assert.Equal(colour.wallColor, w.GetComponent<MeshRenderer>().material.color));
        Assert.All(All("Floor"), f => Assert.Equal(colour.floorColor, f.GetComponent<MeshRenderer>().material.color));

        // The data file's last level is won but not passed.
        Level(data.Count - 1);
        Click("Backdrop");
        Wait(1.3f);
        for (int i = 0; i < 20 && Text("GameOverHeader") == null; i++)
        {
            Kick();
        }
        Assert.Equal("LEVEL COMPLETED!", Text("GameOverHeader"));
        Click("GameOverPanel");
        Click("Backdrop");
        Assert.Equal(data.Count.ToString(), Text("LevelCurrent"));
    }

    [Fact]
    public void RoomObjectsReactToTheBottle()
    {
        // Level 1: Lamp Microwave Toaster Loudspeaker Candy Sound Animated Tv Fan Skateboard Vertical Cleaner Breaking Shelf.
        Material tv = Find("TvShelf").GetComponent<MeshRenderer>().sharedMaterial;
        Vector2 noise = tv.mainTextureOffset;
        Wait(0.4f);
        Assert.NotEqual(noise, tv.mainTextureOffset);
        Assert.True(Playing("vacuum_edited") && Playing("ventilator"));
        Transform toast = Find("Toast1").transform;
        Rigidbody toastBody = toast.GetComponent<Rigidbody>();
        Vector3 toastAt = toast.localPosition;

        Click("Backdrop");
        Wait(1.3f);
        MeshRenderer lamp = Find("Lamp").GetComponent<MeshRenderer>();
        Assert.True(Find("LampLight").GetComponent<Light>().enabled);
        Assert.Equal("LampOn", lamp.sharedMaterial.name);
        Assert.True(Playing("light_on"));
        Kick();
        MeshRenderer microwave = Find("Microwave").GetComponent<MeshRenderer>();
        Assert.Equal("MicrowaveOn", microwave.sharedMaterial.name);
        // The toasts pop up meeting nothing, and collide once they fall.
        Click("PlayBackdrop");
        Wait(1f);
        Assert.False(toastBody.isKinematic);
        Assert.True(toastBody.velocity.y > 0f);
        Assert.Equal(LayerMask.NameToLayer("IgnoreCollision"), toast.gameObject.layer);
        Assert.True(toast.localPosition.y > toastAt.y);
        Wait(0.3f);
        Assert.Equal("MicrowaveOff", microwave.sharedMaterial.name);
        Kick();
        Assert.Equal(LayerMask.NameToLayer("Default"), toast.gameObject.layer);
        Assert.True(toast.localPosition.y < toastAt.y); // it came back down
        Assert.Equal(new[] { "Loudspeaker" }, Find("Loudspeaker").GetComponent<Animator>().Triggers);
        Assert.Contains(MasterAudio.Playing, s => s.StartsWith("loudspeaker_"));
        Kick();
        ParticleSystem candies = Find("Candies").GetComponent<ParticleSystem>();
        Assert.True(candies.isPlaying);
        Kick();
        Assert.True(Playing("wood_shelf_01"));
        Kick();
        Animator shelf = Find("AnimatedShelf").GetComponent<Animator>();
        Assert.Equal(new[] { "onCollide" }, shelf.Triggers);
        Kick();
        Assert.Equal(new[] { "onCollide", "onLeave" }, shelf.Triggers);
        Kick();
        float fanShelf = Bottle.x;
        Kick();
        // The fan blew the rising bottle on; it landed on the skateboard, which rides it to its stop.
        Assert.True(Logged("Fan catched player bottle"));
        Transform board = Find("Skateboard").transform;
        Assert.Equal(board, BottleControl.Instance.transform.parent);
        Assert.True(Playing("skateboard_rolling"));
        Wait(0.6f);
        Assert.Equal(Find("SkateboardStop").transform.position.x, board.position.x, 0.01f);
        Assert.True(Bottle.x > fanShelf + GameScene.Step + GameScene.Ride + 0.4f);
        Assert.False(Playing("skateboard_rolling"));
        Assert.False(candies.isPlaying);
        Kick();
        Assert.Null(BottleControl.Instance.transform.parent);
        Transform vertical = Find("MovingShelfBoard").transform;
        float y = vertical.position.y;
        Kick();
        Assert.NotEqual(y, vertical.position.y);
        Transform cleaner = Find("CleanerBoard").transform;
        float x = cleaner.position.x;
        Kick();
        Assert.NotEqual(x, cleaner.position.x);
        Assert.True(Playing("wood_shelf_02"));
        Transform breaking = Find("BreakingShelfBoard").transform;
        Assert.InRange(breaking.rotation.eulerAngles.z, 330f, 359f);
        Kick();
        Assert.Equal("LEVEL COMPLETED!", Text("GameOverHeader"));

        // Put away (as a pool would), the room's objects are as new, and stay so when it is back.
        WorldControl.Instance.Rooms[1].gameObject.SetActive(false);
        Assert.Equal(toastAt, toast.localPosition);
        Assert.True(toastBody.isKinematic);
        Assert.Equal(Vector3.zero, toastBody.velocity);
        Assert.Equal(LayerMask.NameToLayer("IgnoreCollision"), toast.gameObject.layer);
        Assert.Equal("LampOff", lamp.sharedMaterial.name);
        Assert.Equal(Quaternion.identity, breaking.rotation);
        WorldControl.Instance.Rooms[1].gameObject.SetActive(true);
        Wait(3f);
        Assert.Equal(Quaternion.identity, breaking.rotation);
    }

    [Fact]
    public void LoudspeakerRestsTenSeconds()
    {
        Click("Backdrop");
        Wait(1.3f);
        Kick();
        Kick();
        Kick();
        Assert.Equal(1, Played("loudspeaker_"));
        // Five landings, then a crash: the revive puts the bottle back on the loudspeaker 4 s later.
        Kick();
        Crash();
        Click("SecondChanceButton");
        Wait(0.5f);
        Assert.Equal(new[] { "Loudspeaker" }, Find("Loudspeaker").GetComponent<Animator>().Triggers);
        Assert.Equal(1, Played("loudspeaker_"));
        Wait(6f);
        Crash();
        Click("GameOverPanel");
        Click("Backdrop");
        Wait(1.3f);
        Kick();
        Kick();
        Kick();
        Assert.Equal(2, Played("loudspeaker_"));
    }

    [Fact]
    public void CameraFollowsForwardOnlyButBothWaysInVipMode()
    {
        Transform rig = CameraFollow.Instance.transform;
        GameObject standard = PlayerLoop.Objects.First(g => g.name == "MainCamera"), vip = PlayerLoop.Objects.First(g => g.name == "VipCamera");
        // Without VIP the VIP-mode button offers VIP and switches nothing.
        Click("VipModeButton");
        Assert.Equal("VIP ACCESS", Text("VipTitle"));
        Assert.True(standard.activeSelf && !vip.activeSelf && !GameData.Instance.VipModeEnabled);
        Click("VipCloseButton");
        UnityEngine.Purchasing.UnityPurchasing.ApprovePurchases = true;
        Click("ShopButton");
        Wait(0.1f);
        Commands.Run("swipe 3");
        Click("BottlePremium1");
        Click("VipStartButton");
        Wait(0.5f);
        Assert.True(GameData.Instance.IsVip);
        Click("ShopCloseButton");

        Click("Backdrop");
        Wait(1.3f);
        float x = rig.position.x;
        Assert.Equal(Bottle.x + 2f, x, 0.01f); // the rig stands 2 ahead of the bottle
        // Kicked back to the start shelf (a tweak of the debug panel), the bottle leaves the camera behind.
        Kick(-2.615f);
        Assert.True(Bottle.x < x - 3f);
        Assert.Equal(x, rig.position.x);
        Crash();
        Click("GameOverPanel");

        Assert.True(standard.activeSelf && !vip.activeSelf);
        Click("VipModeButton");
        Assert.True(vip.activeSelf && !standard.activeSelf);
        Click("Backdrop");
        Wait(1.3f);
        Kick(-2.615f);
        Assert.Equal(Bottle.x + 2f, rig.position.x, 0.01f);
    }

    [Fact]
    public void DebugTools()
    {
        // The pool tester makes the pool at start, after 2 s destroys it by name and makes it again, 2 s later all.
        GameObject pool = Find("EffectsPool");
        Assert.True(PoolManager.Pools.ContainsKey("Effects"));
        Wait(1.5f);
        Assert.True(PoolManager.Pools.ContainsKey("Effects"));
        Assert.NotEqual(pool, Assert.Single(All("EffectsPool")));
        Wait(2f);
        Assert.False(PoolManager.Pools.ContainsKey("Effects"));
        Assert.Empty(All("EffectsPool"));

        // SRDebugger started before the scene loaded: its console holds the scene's first lines.
        Assert.True(SRDebug.IsInitialized);
        Assert.Contains(SRServiceManager.GetService<IConsoleService>().AllEntries, e => e.Message == "Ads Controller Awake");

        // The debug keys: Space kicks; LeftShift held slows time to a hundredth, let go it runs again.
        Click("Backdrop");
        Wait(1.3f);
        Commands.Run("key Space");
        Wait(1.3f);
        Assert.Equal(2, BottleControl.Instance.TotalLanded);
        Click("PlayBackdrop");
        float x = Bottle.x;
        Commands.Run("key LeftShift 1");
        Assert.InRange(Bottle.x - x, 0f, 0.1f);
        Wait(1.3f);
        Assert.Equal(3, BottleControl.Instance.TotalLanded);
        Crash();
        Click("GameOverPanel");

        Click("TweaksButton");
        Assert.Equal("nothing named Tweak_nothing", Commands.Run("tweak Tweak_nothing 1"));
        Click("LevelUpButton");
        Click("LevelUpButton");
        Click("LevelUpButton");
        Click("LevelDownButton");
        Assert.Equal(2, GameData.Instance.CurrentLevel);
        Commands.Run("tweak Tweak_verticalSpeed 8");
        Click("Backdrop");
        Wait(0.05f);
        Assert.Equal("3", Text("LevelCurrent"));
        string info = Text("RigidBodyInfo");
        Assert.InRange(float.Parse(info.Substring(info.IndexOf("vY:") + 3), System.Globalization.CultureInfo.InvariantCulture), 6f, 8f);
        Click("LevelDownButton");
        Click("LevelDownButton");
        Click("LevelDownButton");
        Assert.Equal(0, GameData.Instance.CurrentLevel);
        Click("TweaksCloseButton");
        Assert.Null(Text("RigidBodyInfo"));
        Assert.Equal("Tweak_verticalSpeed is hidden", Commands.Run("tweak Tweak_verticalSpeed 1"));

        BugReportScreenshotUtil.ScreenshotData = null;
        GameManager.Instance.StartCoroutine(BugReportScreenshotUtil.ScreenshotCaptureCo());
        Wait(0.05f);
        byte[] png = BugReportScreenshotUtil.ScreenshotData;
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
        Assert.Equal(Screen.width, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
        Assert.Equal(Screen.height, (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);

        // DOSpiral circles out from the start across its axis (forward by default), speed x duration away at the end.
        Transform spiral = new GameObject("Spiral").transform;
        Vector3 start = new Vector3(1f, 2f, 3f);
        spiral.localPosition = start;
        spiral.DOSpiral(1f);
        Wait(0.25f);
        Vector3 a = spiral.localPosition - start;
        Wait(0.25f);
        Vector3 b = spiral.localPosition - start;
        float ra = Vector3.Distance(a, Vector3.zero), rb = Vector3.Distance(b, Vector3.zero);
        Assert.True(a.z == 0f && b.z == 0f && ra > 0.1f && rb > ra);
        Assert.True(Vector3.Dot(a, b) < 0.5f * ra * rb);
        Wait(0.6f);
        Assert.Equal(1f, Vector3.Distance(spiral.localPosition, start), 0.001f);
    }
}
