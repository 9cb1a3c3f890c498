/*
 * Builds the game's whole scene in code and wires it the way a saved scene would be wired. Build
 * is the one entry point. It sets the shared statics `prefabs` and `plain`, which every helper
 * below reads, so no helper may run before Build. Objects are created in a fixed order, and Add
 * and Set then fill each component's serialized fields by name through reflection. Rooms are
 * generated from the stop strings, and each position is derived from Top, Step, Ride and Boost.
 * Screens, rooms and other templates hang under the inactive Prefabs holder. The screens reach
 * UIManager through a ScreensSettings asset, and the rooms reach WorldControl through its fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DarkTonic.MasterAudio;
using DG.Tweening;
using DG.Tweening.Core;
using EnhancedUI.EnhancedScroller;
using PathologicalGames;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// The game's one scene, built as the editor's scene file would hold it: the real components with
/// their serialized fields set by reflection. Prefabs live under the inactive "Prefabs" holder.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Written into Application.productName as the first step of Build.
    /// </summary>
    public const string ProductName = "Bottle Game";

    // Room geometry: shelf tops stand at Top, one kick (Step) apart; a skateboard rides the bottle
    // Ride further, a fan blows it Boost further.
    public const float Top = 1f, Step = 2.405f, Ride = 1f, Boost = 0.5f, Width = 1f;

    // Filled images the console's show command reads as a percentage.
    public static readonly HashSet<string> FilledImages = new HashSet<string> { "ProgressBar", "SecondChanceTimer" };

    // Level rooms as stops after the start shelf; "+" marks a save point.
    static readonly string[] RegularRooms =
    {
        "Lamp Microwave Toaster Loudspeaker+ Candy Sound Animated Tv+ Fan Skateboard Vertical Cleaner Breaking Shelf+",
        "Shelf Lamp Shelf+ Microwave Shelf Sound",
        "Candy Shelf Shelf+ Animated Shelf Tv",
    };
    /// <summary>
    /// Each string becomes a RandomRoom with no start save point and no finish. For "Shelf Lamp+
    /// Shelf" the stops land at x 3.6075, 6.0125 and 8.4175, the only save point is at the Lamp's
    /// 6.0125, and the room ends at 9.62.
    /// </summary>
    static readonly string[] RandomRoomsStops = { "Shelf Lamp+ Shelf", "Microwave Shelf+ Candy", "Sound Shelf+ Tv", "Animated Shelf+ Shelf" };

    /// <summary>
    /// DeclaredOnly keeps GetField to the one type it is called on. Set therefore walks BaseType
    /// itself to reach fields declared on base classes, including private ones that a derived
    /// type's GetField would not return.
    /// </summary>
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>
    /// The inactive holder that Room, Window, Bottles and the pool parent their templates under; it
    /// must be set before any of those run.
    /// </summary>
    static Transform prefabs;
    /// <summary>
    /// Default material for every Renderer call. Off compares against it to tell whether a renderer
    /// still carries its untouched material.
    /// </summary>
    static Material plain;

    public static void Build()
    {
        Application.productName = ProductName;
        // Must exist before World and the Renderer calls, which assign it as sharedMaterial.
        plain = new Material { name = "Placeholder" };

        // Creation order is wake order: the context injects first, GamePlayControl wakes before
        // GameManager and UIManager subscribe to it.
        GameObject context = Go("SceneContext");
        context.AddComponent<SceneContext>();
        GamePlayControl gamePlay = Go("GamePlay").AddComponent<GamePlayControl>();
        GameManager manager = Go("GameManager").AddComponent<GameManager>();
        WorldControl world = Go("World").AddComponent<WorldControl>();
        // The bottle starts at x 0 and y 5, above the first room's floor top at y 0.
        GameObject bottle = Go("Bottle", null, 0f, 5f);
        bottle.tag = "Player";
        Rigidbody body = bottle.AddComponent<Rigidbody>();
        body.useGravity = false; // BottleControl adds its own
        // A 0.4 by 1 by 0.4 collider centred on the bottle's origin, handed to BottleControl as
        // its "box".
        BoxCollider box = Box(bottle, 0.4f, 1f, 0.4f);
        BottleControl bottleControl = bottle.AddComponent<BottleControl>();
        UIManager uiManager = Go("UIManager").AddComponent<UIManager>();
        // Deactivated at once, so everything later parented here stays inactive in the hierarchy
        // until it is cloned elsewhere.
        prefabs = Go("Prefabs").transform;
        prefabs.gameObject.SetActive(false);

        // Has to follow the Prefabs holder because its bottle models are parented there. The one
        // settings asset is shared by the bottle, the shop items, the VIP item and the shop
        // screen.
        BottlesSettings bottles = Bottles();
        // The installer receives the manager and the gameplay control as fields, and the
        // SceneContext on the same object runs it.
        Add<ZEnjectDefaultMonoInstaller>(context, "gameManager", manager, "gamePlayControl", gamePlay);
        Set(gamePlay, "bottle", bottleControl);
        Set(bottleControl, "body", body, "modelRoot", Go("BottleModel", bottle.transform).transform, "box", box, "bottlesSettings", bottles);

        LevelColor[] colors = new LevelColor[4];
        for (int i = 0; i < colors.Length; i++)
        {
            // Four colour pairs that shift per index. Walls run from (0.3, 0.5, 0.9) at i 0 to
            // (0.75, 0.5, 0.45) at i 3, and floor green drops from 0.85 to 0.55.
            colors[i] = new LevelColor { wallColor = new Color(0.3f + 0.15f * i, 0.5f, 0.9f - 0.15f * i), floorColor = new Color(0.9f, 0.85f - 0.1f * i, 0.7f) };
        }
        // Each AudioClip.Create call gives a mono clip of 44100 samples at 44100 Hz, so one second
        // long, created without streaming.
        Set(manager, "gamePlay", gamePlay, "bottle", bottleControl, "world", world,
            "levelColors", new LevelColorData { configColors = colors },
            "loudspeakerSounds", new[] { AudioClip.Create("loudspeaker_music", 44100, 1, 44100, false), AudioClip.Create("loudspeaker_voice", 44100, 1, 44100, false) });

        // Runs after the bottle and manager exist but only needs `prefabs` and `plain`. The room
        // templates it builds go to WorldControl, not to the manager.
        World(world);

        IAPSettings iap = ScriptableObject.CreateInstance<IAPSettings>();
        iap.buyItems = new List<BuyItemData>
        {
            new BuyItemData { buyItemType = EBuyItemType.RemoveAds, ingameID = "remove_ads", androidId = "com.example.bottlegame.removeads", iosId = "com.example.bottlegame.removeads", description = "Remove ads" },
            new BuyItemData { buyItemType = EBuyItemType.VipAccess, ingameID = "vip_access", androidId = "com.example.bottlegame.vip", iosId = "com.example.bottlegame.vip", isSubscription = true, description = "VIP access" },
        };

        // The managers of the services.
        GameObject ads = Go("AdsController");
        Add<AdsController>(ads);
        // Kept as a local because the main menu's restore button is wired to its RestorePurchases.
        IAPManager iapManager = Add<IAPManager>(Go("IAPManager"), "iapSettings", iap);
        Add<RemoteConfig>(Go("RemoteConfig"));
        Add<MasterAudio>(Go("MasterAudio"));

        // The rig stands at (0, 4, -10). Both cameras are its children, so CameraFollow moving the
        // rig carries them together.
        GameObject rig = Go("CameraRig", null, 0f, 4f, -10f);
        GameObject camera = Go("MainCamera", rig.transform);
        Add<CameraFovAdjuster>(camera, "thisCamera", camera.AddComponent<Camera>());
        GameObject vipCamera = Go("VipCamera", rig.transform, 0f, 1f, 2f);
        vipCamera.AddComponent<Camera>();
        // The follow script tracks the bottle's transform with an offset of (-2, -3, 10) and a
        // 1080 by 1920 reference aspect.
        Add<CameraFollow>(rig, "trackingObject", bottle.transform, "sourceAspect", new Vector2(1080f, 1920f), "offset", new Vector3(-2f, -3f, 10f));
        Add<CameraVipMode>(rig, "standardCamera", camera, "vipCamera", vipCamera);

        // The pool sits under the inactive holder; the PoolTester on a root object gets it through
        // its "poolPrefab" field.
        GameObject pool = Go("EffectsPool", prefabs);
        Add<SpawnPool>(pool, "poolName", "Effects");
        Add<DeleteAndCreateInSameFrame>(Go("PoolTester"), "poolPrefab", pool.GetComponent<SpawnPool>());

        // The canvas: screen roots, banner back, consent windows and the debug panel.
        Transform canvas = Ui("Canvas", null).transform;
        GameObject screens = Ui("Screens", canvas);
        Add<SafeScreenResizer>(screens, "screenRoot", Rect(screens));
        GameObject hudRoot = Ui("HudRoot", canvas), waitingRoot = Ui("WaitingRoot", canvas);
        // A 1080 by 150 strip at y -900, hidden at first. The same RectTransform goes to
        // AdsController and to the canvas's BannerBackResizer.
        GameObject bannerBack = Ui("BannerBack", canvas, 0f, -900f, 1080f, 150f);
        bannerBack.SetActive(false);
        Set(ads.GetComponent<AdsController>(), "bannerBack", bannerBack);
        Add<BannerBackResizer>(canvas.gameObject, "bannerBack", Rect(bannerBack));

        GameObject gdpr = Ui("Gdpr", canvas);
        GameObject gdprView = Ui("GdprView", gdpr.transform);
        GdprUI gdprUI = Add<GdprUI>(gdpr, "rootView", gdprView);
        Label("GdprText", gdprView.transform, "We use your data to show you ads and to improve the game. Do you agree?");
        // Btn registers these handlers as persistent calls on the buttons, which stay scene
        // objects on the canvas.
        Btn("AcceptButton", gdprView.transform, gdprUI.OnAcceptBtnClick);
        Btn("DeclineButton", gdprView.transform, gdprUI.OnDeclineBtnClick);
        GameObject warning = Ui("GdprWarning", canvas);
        GameObject warningView = Ui("GdprWarningView", warning.transform);
        Add<GdprWarning>(warning, "rootView", warningView);
        Label("GdprWarningText", warningView.transform, "You declined the use of your data.");
        // This button is built with no call and given a plain runtime listener. The lambda hides
        // the warning view directly, without going through GdprWarning.
        Btn("WarningOkButton", warningView.transform, null).onClick.AddListener(() => warningView.SetActive(false));

        // Reads the bottle's tweakable fields as they stand at this point, so the panel's starting
        // values are whatever BottleControl holds once added.
        DebugPanel(canvas, manager, bottleControl);

        Transform waitingView;
        // The waiting screen is built under the holder like the others. Its label is added here
        // because Window only makes the empty view.
        WaitingScreen waiting = Window<WaitingScreen>("WaitingScreen", EScreenType.WaitingScreen, "WaitingView", out waitingView);
        Label("WaitingScreenText", waitingView, "PLEASE WAIT...");
        ScreensSettings settings = ScriptableObject.CreateInstance<ScreensSettings>();
        // The HUD reaches UIManager through hudPrefab, apart from the screensPrefabs list.
        settings.hudPrefab = Hud(gamePlay);
        settings.screensPrefabs = new List<ScreenData>
        {
            Data(EScreenType.MainMenuScreen, MainMenu(manager, iapManager)),
            Data(EScreenType.GameOverScreen, GameOver()),
            Data(EScreenType.SecondChanceScreen, SecondChance()),
            Data(EScreenType.VipReminderScreen, VipReminder(iap)),
            Data(EScreenType.WaitingScreen, waiting.gameObject),
            Data(EScreenType.ShopScreen, Shop(bottles)),
        };
        // Last step: UIManager gets the screen roots, the settings asset and both controllers once
        // every object they point at exists.
        Set(uiManager, "screensRoot", screens, "hudRoot", hudRoot, "waitingRoot", waitingRoot, "screensSettings", settings,
            "gamePlay", gamePlay, "gameManager", manager);
    }

    // ---- the world ----

    static void World(WorldControl world)
    {
        // Regular rooms are played in list order, and random rooms go into a RandomRooms asset.
        List<RoomDef> regular = new List<RoomDef>(), random = new List<RoomDef>();
        for (int i = 0; i < RegularRooms.Length; i++)
        {
            // The second level ends without a finish point, so the finish room follows it.
            regular.Add(Room("Room" + (i + 1), RegularRooms[i], i != 1));
        }
        for (int i = 0; i < RandomRoomsStops.Length; i++)
        {
            // A random room's first save point is its marked stop, past the start shelf.
            random.Add(Room("RandomRoom" + (i + 1), RandomRoomsStops[i], false, false));
        }
        RandomRooms randomRooms = ScriptableObject.CreateInstance<RandomRooms>();
        randomRooms.prefabs = random;

        GameObject finish = Go("Finish", prefabs);
        Add<Finish>(finish);
        // A trigger Width wide and 3 tall, centred on the Finish object's origin.
        Box(finish, Width, 3f, 1f).isTrigger = true;
        GameObject title = Go("Title", prefabs, 0f, 4f, 1f);
        Add<GameTitle>(title);
        title.AddComponent<MeshRenderer>().sharedMaterial = plain;
        // Placed at the room's floor under the spawn point: its trigger reaches over the start shelf.
        GameObject checkpoint = Go("Checkpoint", prefabs);
        Add<Checkpoint>(checkpoint, "thisAnimator", checkpoint.AddComponent<Animator>());
        // The box is 2 × Top + 2, so 4 tall, centred on the checkpoint. Placed at floor level y 0,
        // it reaches from -2 to 2, which takes in the start shelf's top at Top 1.
        Box(checkpoint, Width, 2f * Top + 2f, 1f).isTrigger = true;

        // The empty room uses null stops and comes out 3 × Step = 7.215 long with no shelf. The
        // finish room uses "": a start shelf, a start save and FinishPos above that shelf, with
        // the room ending at x 1.2025. The empty room is passed as a GameObject, the finish room
        // as its RoomDef.
        Set(world, "roomsPrefabs", regular, "randomRooms", randomRooms, "emptyRoomPrefab", Room("EmptyRoom", null, false).gameObject,
            "finishRoomPrefab", Room("FinishRoom", "", true), "finishPrefab", finish.transform, "titlePrefab", title.transform,
            "CheckpointPrefab", checkpoint.transform);
    }

    // A room from its stops: a start shelf under the spawn point, then one stop a kick further
    // each; null stops make the empty room. The finish point stands on the last shelf, where the
    // room ends, so the progress is full there.
    static RoomDef Room(string name, string stops, bool finish, bool startSave = true)
    {
        GameObject room = Go(name, prefabs);
        Transform t = room.transform;
        // The start shelf stands half a kick in, at 1.2025, and each stop adds one Step or more.
        float x = Step / 2f;
        List<Transform> saves = new List<Transform>();
        Transform spawn = Go("SpawnPoint", t, x, Top).transform;
        if (stops != null)
        {
            Solid("StartShelf", t, x);
            if (startSave)
            {
                saves.Add(Go("SavePoint", t, x, Top).transform);
            }
            string last = "";
            foreach (string stop in stops.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                // `last` still holds the previous stop here, so the extra distance belongs to the
                // gap after a Skateboard or Fan. In Room1, Fan at x puts Skateboard at x + 2.905
                // and Vertical a further 3.405 on.
                x += Step + (last == "Skateboard" ? Ride : last == "Fan" ? Boost : 0f);
                // The "+" is trimmed before use, so "Tv+" is built as a Tv and is still tested as
                // a Skateboard or Fan on the next pass.
                last = stop.TrimEnd('+');
                Stop(t, last, x);
                if (stop.EndsWith("+"))
                {
                    // A save point stands on the stop itself at height Top, where the bottle
                    // lands.
                    saves.Add(Go("SavePoint", t, x, Top).transform);
                }
            }
        }
        // A finish room ends exactly at its last stop, where FinishPos stands; any other room gets
        // half a kick of floor beyond. Room2 ending with Sound at x 13.2275 gets end 14.43.
        float end = stops == null ? 3f * Step : finish ? x : x + Step / 2f;
        // Centred at end / 2 with width end, so the floor spans 0 to end. Its centre at -0.5 and
        // height 1 put its top at y 0.
        GameObject floor = Go("Floor", t, end / 2f, -0.5f);
        floor.layer = LayerMask.NameToLayer("Ground");
        Box(floor, end, 1f, 4f);
        // The wall is only rendered, with no collider, standing at z 2 behind the shelves.
        GameObject wall = Go("Wall", t, end / 2f, 3f, 2f);
        // StartPoint and EndPoint bound the room at 0 and end. FinishPos is null unless `finish`,
        // and only rooms with stops may be spawn rooms.
        RoomDef def = Add<RoomDef>(room, "startPoint", Go("StartPoint", t).transform, "endPoint", Go("EndPoint", t, end).transform,
            "spawnPoint", spawn, "finishPos", finish ? Go("FinishPos", t, x, Top).transform : null, "savePoints", saves.ToArray(),
            "canBeSpawnRoom", stops != null);
        Add<RoomBlock>(room, "wallRender", Renderer(wall), "floorRender", Renderer(floor));
        if (stops != null)
        {
            // Only rooms with stops get a CheckpointCreator, so the empty room never makes
            // checkpoints.
            Add<CheckpointCreator>(room, "room", def);
        }
        return def;
    }

    // One stop whose top stands at Top, at x in the room.
    static void Stop(Transform room, string kind, float x)
    {
        // Each case places its object so the landing surface sits at Top, like a plain shelf. Any
        // unknown kind, such as "Shelf", becomes a plain solid under that name.
        GameObject go;
        switch (kind)
        {
            case "Lamp":
                go = Solid("Lamp", room, x);
                Light light = Go("LampLight", go.transform, 0f, 1.5f).AddComponent<Light>();
                // The light starts off; RoomLamp receives both it and the on and off materials for
                // switching.
                light.enabled = false;
                // Off is called twice. The first call swaps the plain material for "LampOff", and
                // the second finds it no longer plain and returns the same renderer, so lampOffMat
                // is that off material.
                Add<RoomLamp>(go, "lampLight", light, "lampMesh", Off(go, "Lamp"), "lampOffMat", Off(go, "Lamp").sharedMaterial, "lampOnMat", Mat("LampOn"));
                break;
            case "Microwave":
                go = Solid("Microwave", room, x);
                Add<RoomMicrowave>(go, "microwaveMesh", Off(go, "Microwave"), "microwaveOffMat", Off(go, "Microwave").sharedMaterial, "microwaveOnMat", Mat("MicrowaveOn"));
                break;
            case "Toaster":
                Solid("ToasterBody", room, x);
                // A solid body at shelf height carries the bottle, and this 1-tall trigger above
                // it, centred at Top + 0.5, spans Top to Top + 1.
                go = Go("Toaster", room, x, Top + 0.5f);
                Box(go, Width, 1f, 1f).isTrigger = true;
                Add<RoomToaster>(go, "firstToast", Toast("Toast1", go.transform, -0.2f), "secondToast", Toast("Toast2", go.transform, 0.2f));
                break;
            case "Loudspeaker":
                go = Solid("Loudspeaker", room, x);
                Add<RoomLoudspeaker>(go, "thisAnimator", go.AddComponent<Animator>());
                break;
            case "Candy":
                go = Solid("CandyMachine", room, x);
                Add<CandyMachine>(go, "emitter", Go("Candies", go.transform, 0f, 0.5f).AddComponent<ParticleSystem>());
                break;
            case "Sound":
                // A plain shelf whose collider sound is given by name.
                Add<ColliderSound>(Solid("SoundShelf", room, x), "soundOnCollide", "wood_shelf_01");
                break;
            case "Animated":
                go = Solid("AnimatedShelf", room, x);
                Add<ColliderAnimator>(go, "animator", go.AddComponent<Animator>());
                break;
            case "Tv":
                go = Solid("TvShelf", room, x);
                // The renderer given to UVNoise is the one Solid just added with the plain
                // material.
                Add<UVNoise>(go, "renderModel", go.GetComponent<MeshRenderer>());
                break;
            case "Fan":
                // A plain shelf carries the bottle and the fan is a separate object.
                Solid("Shelf", room, x);
                // Beside the shelf, where the rising bottle passes through its wind.
                go = Go("DeskFan", room, x + 0.6f, Top + 1.5f);
                // Centred at Top + 1.5 and 2 tall, the wind trigger spans Top + 0.5 to Top + 2.5,
                // 0.6 to the right of the shelf's centre.
                Box(go, 0.4f, 2f, 1f).isTrigger = true;
                Add<DeskFanBlow>(go, "windBlowParticles", Go("Wind", go.transform).AddComponent<ParticleSystem>(), "maxDistance", 1f, "blowPower", 4f);
                break;
            case "Skateboard":
                go = Go("Skateboard", room, x, Top + 0.5f);
                Box(go, 0.8f, 1.2f, 1f).isTrigger = true;
                // The deck sits 0.6 below the trigger's centre, at Top - 0.1, so with its 0.2
                // thickness its top is at Top, as on any shelf.
                Solid("SkateboardDeck", go.transform, 0f, -0.6f, 1.2f);
                // The stop point lies Ride beyond this stop, the same extra distance Room adds
                // before the next stop.
                Add<SkateboardMover>(go, "thisTransform", go.transform, "destination", Go("SkateboardStop", room, x + Ride, Top).transform, "duration", 0.8f);
                break;
            case "Vertical":
                // The board moves between -0.1 and 0.1 as set on VerticalMover.
                Set(Mover<VerticalMover>("MovingShelf", room, x), "minY", -0.1f, "maxY", 0.1f);
                break;
            case "Cleaner":
                CleanerMover cleaner = Mover<CleanerMover>("Cleaner", room, x);
                Set(cleaner, "cleanerHand", Go("CleanerHand", cleaner.transform, 0f, 0.3f).transform, "minX", -0.2f, "maxX", 0.2f);
                break;
            case "Breaking":
                Mover<BreakRightMover>("BreakingShelf", room, x);
                break;
            default:
                Solid(kind, room, x);
                break;
        }
    }

    // A shelf board with its mover, under the ShelfObject holder it moves around.
    static T Mover<T>(string name, Transform room, float x) where T : GenericInteractive
    {
        // The holder is set at Top - 0.1, and the board at its local origin, so the board's top
        // meets Top.
        GameObject holder = Go(name, room, x, Top - 0.1f);
        GameObject board = Solid(name + "Board", holder.transform, 0f, 0f);
        // A kinematic body lets the mover drive the board without physics pushing it.
        board.AddComponent<Rigidbody>().isKinematic = true;
        T mover = board.AddComponent<T>();
        // The ShelfObject on the holder gets a one-element array holding the board's mover.
        Add<ShelfObject>(holder, "movers", new GenericInteractive[] { mover });
        return mover;
    }

    static Rigidbody Toast(string name, Transform toaster, float x)
    {
        // Toasts sit inside the toaster at local y -0.3, z 0.7, on a layer looked up by name, and
        // stay kinematic until the toaster uses them.
        GameObject go = Go(name, toaster, x, -0.3f, 0.7f);
        go.layer = LayerMask.NameToLayer("IgnoreCollision");
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.isKinematic = true;
        Box(go, 0.15f, 0.3f, 0.1f);
        // The resetter gets the toast's position, rotation and rigidbody flags, plus its body.
        Add<RoomObjectResetter>(go, "resetPosition", true, "resetRotation", true, "resetRigidbody", true, "thisRigidbody", body);
        return body;
    }

    /// <summary>
    /// The default y of Top - 0.1 and box height 0.2 put the top at Top. The BoxCollider is centred
    /// on the object's origin, since only its size is set.
    /// </summary>
    static GameObject Solid(string name, Transform parent, float x, float y = Top - 0.1f, float width = Width)
    {
        GameObject go = Go(name, parent, x, y);
        Box(go, width, 0.2f, 1f);
        Renderer(go);
        return go;
    }

    // ---- the bottles ----

    static BottlesSettings Bottles()
    {
        // One entry per EBottleType except NONE, each with a model template named after the type.
        BottlesSettings settings = ScriptableObject.CreateInstance<BottlesSettings>();
        settings.bottleList = new List<BottleData>();
        settings.premiumBottleList = new List<BottleData>();
        foreach (EBottleType type in Enum.GetValues(typeof(EBottleType)))
        {
            string name = type.ToString();
            if (type == EBottleType.NONE)
            {
                continue;
            }
            // The model prefab is named after its bottle: the shop's cells are tapped by that name.
            GameObject model = Go(name, prefabs);
            model.AddComponent<MeshRenderer>().sharedMaterial = Mat(name);
            // Only Bottle17 is marked as Instagram. The group comes from the name prefix, so
            // "BottlePremium…" is Premium, "BottleAds…" is ForAds and anything else is
            // ForCurrency.
            BottleData data = new BottleData { bottleType = type, bottlePrefab = model, isInstagram = type == EBottleType.Bottle17,
                groupType = name.StartsWith("BottlePremium") ? EBottleGroupType.Premium : name.StartsWith("BottleAds") ? EBottleGroupType.ForAds : EBottleGroupType.ForCurrency };
            (data.groupType == EBottleGroupType.Premium ? settings.premiumBottleList : settings.bottleList).Add(data);
        }
        return settings;
    }

    // ---- the screens ----

    static T Window<T>(string name, EScreenType type, string viewName, out Transform view) where T : WindowUI
    {
        // Created under the inactive holder. The view child is returned through `view` so callers
        // can fill it, and the component gets its type, view and a new Animator.
        GameObject go = Ui(name, prefabs);
        view = Ui(viewName, go.transform).transform;
        return Add<T>(go, "screenType", type, "rootView", view.gameObject, "animatorUI", go.AddComponent<Animator>());
    }

    static GameObject MainMenu(GameManager manager, IAPManager iap)
    {
        Transform v;
        MainMenuScreen menu = Window<MainMenuScreen>("MainMenuScreen", EScreenType.MainMenuScreen, "MainMenuView", out v);
        Btn("Backdrop", v, manager.BackDropClick);
        Text title = Label("GameName", v, "%PRODUCT_NAME%");
        Add<GameNameReplacer>(title.gameObject, "target", title, "parameter", "%PRODUCT_NAME%");
        Label("TapToPlay", v, "TAP TO PLAY");
        Btn("ShopButton", v, menu.OnShopBtnClick);
        Btn("VipModeButton", v, menu.OnVipModeBtnClick);

        GameObject panel = Ui("SettingsPanel", v);
        Transform p = panel.transform;
        SettingsPanel settings = panel.AddComponent<SettingsPanel>();
        // The settings panel gets its background at 45 by 300 and the transforms of three buttons.
        // The vibro entry is a bare UI object with no Button.
        Set(settings, "settingsBg", Rect(Ui("SettingsBg", p, 0f, 0f, 45f, 300f)),
            "soundButtonTransform", Btn("SoundButton", p, settings.OnSoundBtnClick).transform, "vibroButtonTransform", Ui("VibroButton", p).transform,
            "restorePurchaseButtonTransform", Btn("RestoreButton", p, iap.RestorePurchases).transform);
        // Hidden at first; the SettingsButton below calls ChangeSate on the panel's component.
        panel.SetActive(false);
        Btn("SettingsButton", v, settings.ChangeSate);
        return menu.gameObject;
    }

    static GameObject Hud(GamePlayControl gamePlay)
    {
        Transform v;
        GamePlayUI hud = Window<GamePlayUI>("Hud", EScreenType.MainMenuScreen, "HudView", out v);
        Btn("PlayBackdrop", v, gamePlay.Backdrop_PointerDown);
        GameObject progress = Ui("LevelProgress", v, 0f, -80f);
        // The level bar shows current and next labels around the ProgressBar image, which the
        // console reports as a percentage.
        LevelProgressUI progressUI = Add<LevelProgressUI>(progress, "labelA", Label("LevelCurrent", progress.transform, "1"),
            "labelB", Label("LevelNext", progress.transform, "2"), "levelProgress", Img("ProgressBar", progress.transform));
        Set(hud, "levelProgress", progressUI, "gemsLabel", Label("Gems", v, "0"));
        return hud.gameObject;
    }

    static GameObject GameOver()
    {
        Transform v;
        // The whole panel is the tap target: its taps reach GameOverUI on the screen's root.
        GameOverUI over = Window<GameOverUI>("GameOverScreen", EScreenType.GameOverScreen, "GameOverPanel", out v);
        // The gem icon at (300, 800) is where this screen's flying gems go.
        RectTransform target = Rect(Ui("GameOverGemsIcon", v, 300f, 800f));
        Set(over, "fadeAnimator", Ui("Fade", v).AddComponent<Animator>(), "btnReward", Btn("RewardButton", v, null),
            "txtHeader", Label("GameOverHeader", v, ""), "diamondsValueText", Label("GameOverGems", v, "0"),
            "gemsLabel", Label("GemsReward", v, ""), "flyingGems", Flying(v, target));
        return over.gameObject;
    }

    static GameObject SecondChance()
    {
        Transform v;
        SecondChanceScreen screen = Window<SecondChanceScreen>("SecondChanceScreen", EScreenType.SecondChanceScreen, "SecondChanceView", out v);
        GameObject root = Ui("SecondChanceRoot", v);
        Btn("SecondChanceButton", root.transform, screen.OnSecondChanceClick);
        Set(screen, "secondChanceRoot", root, "secondChanceTimeImage", Img("SecondChanceTimer", root.transform),
            "noThanksBtn", Btn("NoThanksButton", v, screen.OnNoThanksBtnClick).gameObject,
            "diamondsValueText", Label("SecondChanceGems", v, "0"), "completePercentText", Label("SecondChancePercent", v, "0%"));
        return screen.gameObject;
    }

    static GameObject VipReminder(IAPSettings iap)
    {
        Transform v;
        VipReminderScreen vip = Window<VipReminderScreen>("VipReminderScreen", EScreenType.VipReminderScreen, "VipReminderView", out v);
        Label("VipTitle", v, "VIP ACCESS");
        Set(vip, "subscribeBtnSubText", Label("VipPrice", v, ""), "descriptionMainText", Label("VipDescription", v, ""), "iapSettings", iap);
        Btn("VipStartButton", v, vip.OnStartForFreeBtnClick);
        Btn("VipCloseButton", v, vip.OnCloseBtnClick);
        Btn("PrivacyButton", v, vip.OnPrivacyPolicyClick);
        Btn("TermsButton", v, vip.OnSubscriptionTermsClick);
        return vip.gameObject;
    }

    static GameObject Shop(BottlesSettings bottles)
    {
        // A bottle's cell: the model under ItemModel is what a tap hits.
        GameObject item = Ui("ShopItem", prefabs);
        Transform i = item.transform;
        GameObject adsCount = Ui("AdsCount", i);
        Text adsCountText = Label("AdsCountText", adsCount.transform, "");
        adsCount.SetActive(false);
        Image vipIcon = Img("VipIcon", i);
        vipIcon.gameObject.SetActive(false);
        Add<ShopBottleItemView>(item, "modelRoot", Ui("ItemModel", i).transform, "borderImage", Img("ItemBorder", i),
            "instaIconImage", Img("InstaIcon", i), "vipIconImage", vipIcon, "adsCountRoot", adsCount, "adsCountText", adsCountText,
            "bottlesSettings", bottles);

        GameObject page = Ui("ShopPage", prefabs, 0f, 0f, 900f, 1100f);
        Add<DynamicBuyGroupListView>(page, "bottlesRoot", Ui("PageBottles", page.transform).transform,
            "bottlesVipRoot", Ui("PageVipBottles", page.transform).transform, "bottleItemViewPrefab", item.GetComponent<ShopBottleItemView>());

        Transform v;
        ShopScreen shop = Window<ShopScreen>("ShopScreen", EScreenType.ShopScreen, "ShopView", out v);
        GameObject list = Ui("BottleList", v);
        Transform l = list.transform;
        // ScrollTitleData is a non-public nested type, so the title list is made by reflection as
        // a List of that type and cast to IList to be filled.
        Type titleType = typeof(DynamicBuyItemsListPanel).GetNestedType("ScrollTitleData", BindingFlags.NonPublic);
        IList titles = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(titleType));
        string[] names = { "BUY WITH GEMS", "WATCH ADS", "VIP BOTTLES" };
        for (int g = 0; g < names.Length; g++)
        {
            // CreateInstance with true accepts a non-public constructor. Title g is tied to the
            // group type whose underlying value is g, and its colour runs from (0, 0.6, 0.9) to
            // (0.4, 0.6, 0.9).
            titles.Add(Set(Activator.CreateInstance(titleType, true), "bottleGroupType", (EBottleGroupType)g, "color", new Color(0.2f * g, 0.6f, 0.9f),
                "textColor", Color.white, "titleStr", names[g]));
        }
        List<Image> dots = new List<Image>();
        // Four page dots are handed to the panel as scrollPageDots.
        for (int d = 1; d <= 4; d++)
        {
            dots.Add(Img("PageDot" + d, l));
        }
        Add<DynamicBuyItemsListPanel>(list, "listTitleImage", Img("ShopTitleBar", l), "listTitleText", Label("ShopTitle", l, ""),
            "scroller", Ui("Scroller", l, 0f, 0f, 900f, 1100f).AddComponent<EnhancedScroller>(), "itemPrefab", page.GetComponent<DynamicBuyGroupListView>(),
            "scrollPageDots", dots, "titlesData", titles);

        GameObject vipItem = Ui("VipBottleItem", v);
        Add<ShopBottleVipItemView>(vipItem, "modelRoot", Ui("VipItemModel", vipItem.transform).transform, "bottlesSettings", bottles);

        Button unlock = Btn("UnlockRandomButton", v, shop.OnUnlockRandomBtnClick);
        Label("UnlockRandomPrice", unlock.transform, "1000");
        // Loops -1 with Yoyo keeps the unlock button pulsing between its scale and 1.1 with no
        // end.
        DOTweenAnimation pulse = Add<DOTweenAnimation>(unlock.gameObject, "animationType", DOTweenAnimationType.Scale, "endValueV3", new Vector3(1.1f, 1.1f, 1f),
            "duration", 0.5f, "loops", -1, "loopType", LoopType.Yoyo, "easeType", Ease.InOutSine);
        RectTransform gemsIcon = Rect(Ui("ShopGemsIcon", v, 300f, 850f));
        Set(shop, "currentBottleRoot", Ui("CurrentBottle", v).transform,
            "unlockRandomButton", unlock, "unlockRandomButtonDisable", Ui("UnlockRandomDisabled", v), "unlockRandomButtonTween", pulse,
            "giftAdsButton", Btn("GiftAdsButton", v, shop.OnGiftAdsBtnClick),
            "diamondsValueText", Label("ShopGems", v, "0"), "dynamicBuyItemsListPanel", list.GetComponent<DynamicBuyItemsListPanel>(),
            "bottlesSettings", bottles, "flyingGems", Flying(v, gemsIcon));
        Btn("ShopCloseButton", v, shop.OnCloseBtnClick);
        return shop.gameObject;
    }

    // Flying gems: a "+100" label tweened up and a burst of particles drawn to the gems counter.
    static FlyingsGems Flying(Transform parent, RectTransform to)
    {
        GameObject go = Ui("FlyingGems", parent);
        Text label = Label("FlyingGemsLabel", go.transform, "+100");
        // Both tweens wait to be played (autoPlay false): a 200-unit rise and a grow to 1.5.
        Add<DOTweenAnimation>(label.gameObject, "animationType", DOTweenAnimationType.LocalMove, "endValueV3", new Vector3(0f, 200f, 0f), "autoPlay", false);
        Add<DOTweenAnimation>(label.gameObject, "animationType", DOTweenAnimationType.Scale, "endValueV3", new Vector3(1.5f, 1.5f, 1f), "autoPlay", false);
        label.gameObject.SetActive(false);
        // Particles fly at speed 5 from a GemsFrom point made here to the counter icon passed in.
        return Add<FlyingsGems>(go, "thisTransform", Rect(go), "coinsParticles", Ui("GemParticles", go.transform).AddComponent<ParticleSystem>(),
            "particleSpeed", 5f, "flyingGemsLabel", label, "targetFrom", Rect(Ui("GemsFrom", parent)), "targetTo", to);
    }

    static void DebugPanel(Transform canvas, GameManager manager, BottleControl bottle)
    {
        GameObject panel = Ui("DebugPanel", canvas);
        GameObject view = Ui("TweaksView", panel.transform);
        Transform v = view.transform;
        // Name and value pairs; each name is both a BottleTweaks field and part of an object name,
        // such as Tweak_gravity, which the console's tweak command looks up.
        object[] tweaks = { "gravity", bottle.gravity, "horizontalSpeed", bottle.firstKickVector.x, "verticalSpeed", bottle.firstKickVector.y,
            "speedFlip", bottle.speedKoeff, "overshootKoeff", bottle.overshootTimeKoeff };
        BottleTweaks bottleTweaks = Add<BottleTweaks>(panel, "bottle", bottle, "rootView", view);
        // Steps by two over the pairs. Each TweakableFloat starts from the bottle's value, boxed
        // into `value`, and is stored in the BottleTweaks field with the pair's name.
        for (int i = 0; i < tweaks.Length; i += 2)
        {
            Set(bottleTweaks, tweaks[i], Add<TweakableFloat>(Ui("Tweak_" + tweaks[i], v), "value", tweaks[i + 1]));
        }
        Text info = Label("RigidBodyInfo", v, "");
        // The debug label gets the bottle's Rigidbody, the one Build added.
        Add<RigidBodyInfoUI>(info.gameObject, "label", info, "body", bottle.GetComponent<Rigidbody>());
        Btn("LevelUpButton", v, manager.IncreaseLevel);
        Btn("LevelDownButton", v, manager.DecreaseLevel);
        Btn("TweaksCloseButton", v, bottleTweaks.Hide);
        Btn("TweaksButton", panel.transform, bottleTweaks.Show);
    }

    // ---- plain helpers ----

    static ScreenData Data(EScreenType type, GameObject prefab)
    {
        return new ScreenData { screenType = type, screenPrefab = prefab };
    }

    static GameObject Go(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f)
    {
        GameObject go = new GameObject(name);
        Place(go, parent, x, y, z);
        return go;
    }

    static GameObject Ui(string name, Transform parent, float x = 0f, float y = 0f, float width = 100f, float height = 100f)
    {
        // Passing RectTransform to the constructor gives the object a RectTransform instead of a
        // plain Transform, so Rect can find it.
        GameObject go = new GameObject(name, typeof(RectTransform));
        Place(go, parent, x, y, 0f);
        // UI objects default to 100 by 100 unless a size is given.
        Rect(go).sizeDelta = new Vector2(width, height);
        return go;
    }

    static void Place(GameObject go, Transform parent, float x, float y, float z)
    {
        if (parent != null)
        {
            // With false, the parent's transform doesn't rewrite the child's values, so the x, y
            // and z set next are always local to the parent.
            go.transform.SetParent(parent, false);
        }
        go.transform.localPosition = new Vector3(x, y, z);
    }

    static RectTransform Rect(GameObject go)
    {
        return go.GetComponent<RectTransform>();
    }

    static Text Label(string name, Transform parent, string text)
    {
        Text label = Ui(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Image Img(string name, Transform parent)
    {
        return Ui(name, parent).AddComponent<Image>();
    }

    // A button wired as the editor wires one: a persistent call, so a clone calls its own target.
    static Button Btn(string name, Transform parent, UnityAction call)
    {
        Image image = Img(name, parent);
        Button button = image.gameObject.AddComponent<Button>();
        // A null call leaves the button with no listener, for callers that wire it afterwards or
        // need only the Button.
        if (call != null)
        {
            button.onClick.AddPersistentListener(call);
        }
        return button;
    }

    static BoxCollider Box(GameObject go, float x, float y, float z)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(x, y, z);
        return box;
    }

    static MeshRenderer Renderer(GameObject go)
    {
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = plain;
        return renderer;
    }

    // The renderer of a switchable object, showing its "off" material.
    static MeshRenderer Off(GameObject go, string name)
    {
        // The object must already carry a MeshRenderer, as Solid gives it. The swap happens only
        // while the material is still `plain`, so repeat calls return the same off material.
        MeshRenderer renderer = go.GetComponent<MeshRenderer>();
        if (renderer.sharedMaterial == plain)
        {
            renderer.sharedMaterial = Mat(name + "Off");
        }
        return renderer;
    }

    static Material Mat(string name)
    {
        return new Material { name = name };
    }

    static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        // The component is added first, so its fields are filled on a live instance and it is
        // returned ready for chaining.
        return Set(go.AddComponent<T>(), fields);
    }

    // Sets fields by name, as a scene file does, whatever their access and on whichever base type.
    static T Set<T>(T target, params object[] fields)
    {
        // The arguments alternate name and value; an odd count fails at fields[i + 1].
        for (int i = 0; i < fields.Length; i += 2)
        {
            FieldInfo field = null;
            // The search goes from the runtime type up through each base type and stops at the
            // first type that declares the name.
            for (Type type = target.GetType(); field == null && type != null; type = type.BaseType)
            {
                field = type.GetField((string)fields[i], Fields);
            }
            // A name found on no type leaves `field` null, and this call then throws. The value is
            // stored as given, so its type must suit the field.
            field.SetValue(target, fields[i + 1]);
        }
        return target;
    }
}
