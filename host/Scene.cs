// The start's scene: builds in code the objects that the game's scene and prefabs would hold, with
// the components, names, tags and links the scripts look up. No art: meshes, sprites, materials and
// clips are blank placeholders named as the code looks them up.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Load is the entry point: it resets the engine, sets the platform and preferences, and hands
/// Build to the engine, which fills gm and the three collections as it creates objects.
/// </summary>
public class Scene
{
    public GameManager gm;
    /// <summary>
    /// The scene's scripts by type name, for the host's click command.
    /// </summary>
    public readonly Dictionary<string, MonoBehaviour> scripts = new Dictionary<string, MonoBehaviour>();
    /// <summary>
    /// The screens, panels and buttons that the status line names while they are active.
    /// </summary>
    public readonly List<GameObject> screens = new List<GameObject>();
    /// <summary>
    /// The UI texts that the status line prints while they are active.
    /// </summary>
    public readonly List<Graphic> texts = new List<Graphic>();

    /// <summary>
    /// Builds the scene as a fresh launch on the given platform, with preferences from the named
    /// file when there is one.
    /// </summary>
    public static Scene Load(RuntimePlatform platform, string prefsFile = null)
    {
        Engine.Reset();
        Application.platform = platform;
        if (prefsFile != null)
        {
            PlayerPrefs.UseFile(prefsFile);
        }
        Scene scene = new Scene();
        // Build is handed to Engine.Load rather than called here; the scene's fields are filled
        // when the engine runs it.
        Engine.Load(scene.Build);
        return scene;
    }

    /// <summary>
    /// Registers the component for the click command under its type name when it is a
    /// MonoBehaviour; the first one of a type wins, so a second Add of the same type keeps the
    /// earlier entry. Scripts added with AddComponent directly, such as Car or Log on the prefabs,
    /// are never clickable.
    /// </summary>
    T Add<T>(GameObject go) where T : Component
    {
        T component = go.AddComponent<T>();
        if (component is MonoBehaviour script && !scripts.ContainsKey(typeof(T).Name))
        {
            scripts[typeof(T).Name] = script;
        }
        return component;
    }

    /// <summary>
    /// Parent is set before localPosition, so position is relative to the parent, or a world
    /// position when parent is null. Every object gets a tag, Untagged unless one is given.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, Vector3 position = default(Vector3), string tag = "Untagged")
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        go.transform.parent = parent;
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>
    /// Creates the object with a RectTransform in place of a Transform; x and y become its anchored
    /// position and width and height its size, in the 1080 by 1920 units the canvases use.
    /// </summary>
    static GameObject Ui(string name, Transform parent, float x, float y, float width, float height)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.parent = parent;
        RectTransform rect = (RectTransform)go.transform;
        rect.anchoredPosition = new Vector2(x, y);
        rect.sizeDelta = new Vector2(width, height);
        return go;
    }

    /// <summary>
    /// Listed images join screens so the status line names them while active; the full-screen
    /// overlays and flashes pass false to stay out of it.
    /// </summary>
    Image Img(string name, Transform parent, float x, float y, float width, float height, bool listed = true)
    {
        GameObject go = Ui(name, parent, x, y, width, height);
        if (listed)
        {
            screens.Add(go);
        }
        return go.AddComponent<Image>();
    }

    /// <summary>
    /// Every label gets the same 300 by 80 box and is always listed in texts.
    /// </summary>
    T Label<T>(string name, Transform parent, float x, float y) where T : Graphic
    {
        T text = Ui(name, parent, x, y, 300, 80).AddComponent<T>();
        texts.Add(text);
        return text;
    }

    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger = false)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    static AudioSource Sound(GameObject go, string clip)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = new AudioClip(clip);
        return source;
    }

    /// <summary>
    /// An inactive template that a pool clones; every pooled item carries ReusuableItem.
    /// </summary>
    static GameObject Prefab(string name, string tag = "Untagged")
    {
        GameObject go = Make(name, null, Vector3.zero, tag);
        go.SetActive(false);
        go.AddComponent<ReusuableItem>();
        return go;
    }

    /// <summary>
    /// Vehicles are tagged Car and get a solid box 0.9 wide and 0.8 high resting on y 0, as deep
    /// along z as the length; e.g. the compact's 1.5 gives a box reaching 0.75 to each side of its
    /// centre. The sound clip takes the vehicle's name.
    /// </summary>
    GameObject Vehicle(string name, float length)
    {
        GameObject go = Prefab(name, "Car");
        Car car = go.AddComponent<Car>();
        car.gm = gm;
        car.carLength = length;
        Box(go, new Vector3(0, 0.4f, 0), new Vector3(0.9f, 0.8f, length));
        Sound(go, name);
        return go;
    }

    /// <summary>
    /// Trees and rocks are only a template and a solid box 0.8 by 1 by 0.8 centred on the origin,
    /// with no script.
    /// </summary>
    static GameObject Blocker(string name)
    {
        GameObject go = Prefab(name);
        Box(go, Vector3.zero, new Vector3(0.8f, 1, 0.8f));
        return go;
    }

    /// <summary>
    /// Logs and leaves share the Log tag and two boxes as long as length along z: a solid slab 0.2
    /// high whose top is at top, and a trigger from 0.1 below top to 0.5 above it. For a log top is
    /// 0, giving a slab from -0.2 to 0 and a trigger from -0.1 to 0.5; a leaf sits 0.5 lower, and
    /// only a log lifts its inner child by 0.357.
    /// </summary>
    GameObject Floating(string name, bool log, float length)
    {
        GameObject go = Prefab(name, "Log");
        GameObject inner = Make("inner", go.transform, new Vector3(0, log ? 0.357f : 0, 0));
        float top = log ? 0 : -0.5f;
        Box(go, new Vector3(0, top - 0.1f, 0), new Vector3(1, 0.2f, length));
        Box(go, new Vector3(0, top + 0.2f, 0), new Vector3(1, 0.6f, length), true);
        if (log)
        {
            Log script = go.AddComponent<Log>();
            script.gm = gm;
            script.logLength = length;
            script.inner = inner;
        }
        else
        {
            Leaf script = go.AddComponent<Leaf>();
            script.gm = gm;
            script.inner = inner;
        }
        return go;
    }

    /// <summary>
    /// A lane 50 wide along x and 1 deep along z, with spawn points at its two ends.
    /// </summary>
    static GameObject Lane(string name, string tag, bool floor)
    {
        GameObject go = Prefab(name, tag);
        // The two spawn points sit on the lane's ends at x -25 and 25, matching the 50-wide boxes.
        Make("spawnLeft1", go.transform, new Vector3(-25, 0, 0));
        Make("spawnRight1", go.transform, new Vector3(25, 0, 0));
        // With a floor, a solid box fills y -1 to 0 and a trigger y 0 to 1 above it; the river
        // passes false and adds its own trigger below.
        if (floor)
        {
            Box(go, new Vector3(0, -0.5f, 0), new Vector3(50, 1, 1));
            Box(go, new Vector3(0, 0.5f, 0), new Vector3(50, 1, 1), true);
        }
        // Every lane gets an ItemManager, which the host's lanes command reads from each lane.
        go.AddComponent<ItemManager>();
        return go;
    }

    /// <summary>
    /// Each crossing sits at x on the track and 0.6 forward along z, just past the lane's 0.5
    /// half-depth. Its four lights are MeshRenderer children, and only the two lit ones get a glow
    /// child.
    /// </summary>
    GameObject CrossingLights(Transform track, float x)
    {
        GameObject go = Make("Crossing", track, new Vector3(x, 0, 0.6f));
        Crossing crossing = go.AddComponent<Crossing>();
        GameObject Light(string name)
        {
            GameObject light = Make(name, go.transform);
            light.AddComponent<MeshRenderer>();
            return light;
        }
        crossing.leftLightOn = Light("leftLightOn");
        crossing.leftLightOff = Light("leftLightOff");
        crossing.rightLightOn = Light("rightLightOn");
        crossing.rightLightOff = Light("rightLightOff");
        Make("glow", crossing.leftLightOn.transform).AddComponent<MeshRenderer>();
        Make("glow", crossing.rightLightOn.transform).AddComponent<MeshRenderer>();
        return go;
    }

    /// <summary>
    /// A start area 50 wide reaching 17.5 units back from z 0.5, with its floor on its root.
    /// </summary>
    static void StartFloor(GameObject zone)
    {
        // The 18-deep boxes centred at z -8.5 give the span in the summary; as on lanes, the solid
        // box lies below y 0 and the trigger above it, and an ItemManager is added as lanes have.
        zone.tag = "Floor";
        Box(zone, new Vector3(0, -0.5f, -8.5f), new Vector3(50, 1, 18));
        Box(zone, new Vector3(0, 0.5f, -8.5f), new Vector3(50, 1, 18), true);
        zone.AddComponent<ItemManager>();
    }

    /// <summary>
    /// Order matters: the GameManager comes first because later builders store gm in scripts;
    /// BuildPlayer precedes BuildUi, which writes into gm.player; BuildUi precedes BuildScreens,
    /// which reads gm.player.canOverlay, gm.imgContinue and gm.buttonContainer; and the camera is
    /// placed after the player exists.
    /// </summary>
    void Build()
    {
        GameObject managerObject = Make("GameManager");
        gm = Add<GameManager>(managerObject);
        // Each of these clip names becomes its own AudioSource on the GameManager object, while
        // the music and river sound live on separate objects.
        foreach (string clip in new[] { "intro", "death", "splash", "thump", "rev", "wood1", "wood2", "wood3", "leaf", "horn 1", "prompt", "gift2", "prize 1", "open prize" })
        {
            Sound(managerObject, clip);
        }
        gm.music = Sound(Make("Music"), "music");
        gm.music.loop = true;
        gm.riverSound = Sound(Make("River Sound"), "river");
        gm.riverSound.loop = true;
        // The river sound starts playing and looping at volume 0, so it runs silently from launch.
        gm.riverSound.volume = 0;
        gm.riverSound.Play();
        gm.continueSprite = new Sprite("continue");
        gm.continueFlashingSprite = new Sprite("continue flashing");
        gm.soundOff = new Sprite("sound off");
        gm.sound1 = new Sprite("sound 1");
        gm.sound2 = new Sprite("sound 2");
        gm.sound3 = new Sprite("sound 3");
        gm.matRoadBarrier = new Material("road barrier");
        gm.fastRacerGlass = new Material("fast racer glass");
        gm.spriteMaterial = new Material("sprite");
        gm.fontMaterial = new Material("font");
        gm.logoOverlayMaterial = new Material("logo overlay");
        gm.logo = Make("Logo");
        // The logo is listed so the status line names it while it is active.
        screens.Add(gm.logo);

        BuildPlayer();
        BuildWorld();
        BuildPrefabs();
        BuildUi();
        BuildScreens();

        GameObject camera = Make("Main Camera", null, default(Vector3), "MainCamera");
        camera.AddComponent<Camera>().fieldOfView = 10;
        gm.cam = Add<CameraController>(camera);
        gm.cam.player = gm.player;
        // The camera goes to the player's position plus startingPositionDelta, so look runs from
        // camera to player. Pitch is the angle of look below the horizontal and yaw its heading
        // about y, so the camera faces the player; e.g. a delta of (0, 10, -10) gives look (0,
        // -10, 10), pitch 45 and yaw 0.
        Vector3 look = -gm.cam.startingPositionDelta;
        camera.transform.position = gm.player.transform.position - look;
        camera.transform.rotation = Quaternion.Euler(Mathf.Atan2(-look.y, new Vector2(look.x, look.z).magnitude) * Mathf.Rad2Deg, Mathf.Atan2(look.x, look.z) * Mathf.Rad2Deg, 0);

        gm.pm = Add<PurchaseManager>(Make("PurchaseManager"));
        gm.pm.gm = gm;
    }

    void BuildPlayer()
    {
        // The player starts 0.1 above ground at z -5, on the start floor that reaches back to z
        // -17.5.
        GameObject player = Make("Player", null, new Vector3(0, 0.1f, -5));
        player.AddComponent<Rigidbody>();
        gm.player = Add<PlayerController>(player);
        PlayerController p = gm.player;
        p.gm = gm;
        p.skinContainer = Make("SkinContainer", player.transform);
        p.arrow = Make("Arrow", player.transform);
        p.explosionMark = Make("ExplosionMark", player.transform);
        p.ears = Make("Ears", player.transform);
        GameObject smoke = Make("SmokeGenerator", player.transform);
        // smokeGeneratorPrefab holds a live child of the player, not an inactive template made by
        // Prefab.
        p.smokeGeneratorPrefab = Add<SmokeGenerator>(smoke);
        p.smokeGeneratorPrefab.gm = gm;

        GameObject assets = Make("Assets");
        gm.skinAssetsContainer = Make("SkinAssets", assets.transform);
        // Five skins, each keyed by object name with its display name in PrettyName, sit under
        // SkinAssets with a solid box 0.6 by 0.7 by 0.6 resting on y 0; only IceCreamTruck also
        // gets its own script and a speaker point 0.8 up.
        foreach ((string name, string pretty) in new[] { ("SmartCar", "SMART CAR"), ("IceCreamTruck", "ICE CREAM TRUCK"), ("Cop", "COP"), ("PizzaCar", "PIZZA CAR"), ("Delorean", "DELOREAN") })
        {
            GameObject skin = Make(name, gm.skinAssetsContainer.transform);
            skin.AddComponent<CarSkin>().PrettyName = pretty;
            Box(skin, new Vector3(0, 0.35f, 0), new Vector3(0.6f, 0.7f, 0.6f));
            if (name == "IceCreamTruck")
            {
                IceCreamTruck truck = skin.AddComponent<IceCreamTruck>();
                truck.gm = gm;
                truck.speakerPhone = Make("speakerPhone", skin.transform, new Vector3(0, 0.8f, 0));
            }
        }
    }

    void BuildWorld()
    {
        GameObject zone = Make("SpawnZone");
        StartFloor(zone);
        // Both start zones get the same floor at the origin; the first carries SpawnZone, the
        // second SpawnZoneOne with trees and a spawn point.
        gm.spawnZone = Add<SpawnZone>(zone);
        gm.spawnZone.gm = gm;

        GameObject one = Make("SpawnZoneOne");
        StartFloor(one);
        gm.spawnOne = Add<SpawnZoneOne>(one);
        gm.spawnOne.gm = gm;
        // Trees stand in rows z -1 to -8 and columns x -6 to 6 wherever the column is at least 5
        // from centre or the row is the last: four per row for seven rows plus thirteen across the
        // back, 41 in all, walling the start on the left, right and back.
        for (int z = 0; z < 8; z++)
        {
            for (int x = -6; x <= 6; x++)
            {
                if (Math.Abs(x) >= 5 || z == 7)
                {
                    Make("TreePlaceholder", one.transform, new Vector3(x, 0.5f, -z - 1), "TreePlaceholder").AddComponent<MeshRenderer>();
                }
            }
        }
        // The spawn marker sits at local z -3, inside the walls, with a MeshRenderer like the
        // trees.
        Make("PlayerSpawn", one.transform, new Vector3(0, 0, -3)).AddComponent<MeshRenderer>();
    }

    void BuildPrefabs()
    {
        // Each length sets both carLength and the box depth, from 1.5 for the compact up to 10 for
        // the train.
        gm.movingTruckPrefab = Vehicle("moving truck", 3);
        gm.wagonPrefab = Vehicle("wagon", 2);
        gm.semiTruckPrefab = Vehicle("semi truck", 4);
        gm.compactPrefab = Vehicle("compact", 1.5f);
        gm.trainPrefab = Vehicle("train", 10);
        gm.tree1Prefab = Blocker("tree1");
        gm.tree2Prefab = Blocker("tree2");
        gm.tree3Prefab = Blocker("tree3");
        gm.tree4Prefab = Blocker("tree4");
        gm.rockPrefab = Blocker("rock");

        // Unlike the blockers, the cone gets a Rigidbody, its own script and sound, and a 0.3 by
        // 0.6 by 0.3 solid box.
        gm.conePrefab = Prefab("cone", "Cone");
        gm.conePrefab.AddComponent<Rigidbody>();
        Sound(gm.conePrefab, "cone");
        Box(gm.conePrefab, Vector3.zero, new Vector3(0.3f, 0.6f, 0.3f));
        gm.conePrefab.AddComponent<Cone>().gm = gm;

        // Log lengths are 2, 3 and 4 along z; the leaf is 1 long.
        gm.log1Prefab = Floating("Log1", true, 2);
        gm.log2Prefab = Floating("Log2", true, 3);
        gm.log3Prefab = Floating("Log3", true, 4);
        gm.leafPrefab = Floating("Leaf", false, 1);

        gm.goldPrefab = Prefab("gold", "Gold");
        gm.goldPrefab.AddComponent<Gold>();
        gm.goldPrefab.AddComponent<MeshRenderer>();
        Sound(gm.goldPrefab, "coin");
        // Gold has only a trigger box, so nothing collides with it as a solid.
        Box(gm.goldPrefab, Vector3.zero, new Vector3(0.5f, 0.5f, 0.5f), true);

        gm.smokePrefab = Prefab("smoke");
        gm.smokePrefab.AddComponent<MeshRenderer>();
        gm.smokePrefab.AddComponent<Smoke>();
        gm.waterSplashPrefab = Prefab("water splash");
        gm.waterSplashPrefab.AddComponent<Rigidbody>();
        gm.notePrefab = Prefab("note");
        Note note = gm.notePrefab.AddComponent<Note>();
        note.gm = gm;
        note.inner = Make("inner", gm.notePrefab.transform).AddComponent<SpriteRenderer>();
        gm.carWrapper = Prefab("car wrapper");
        gm.laneSperatorPrefab = Prefab("lane seperator");

        gm.oneLaneRoadPrefab = Lane("one lane road", "Road", true);
        gm.oneLaneRoadPrefab.AddComponent<MeshRenderer>();
        OneLaneRoadController road = gm.oneLaneRoadPrefab.AddComponent<OneLaneRoadController>();
        road.gm = gm;
        road.matRoad1 = new Material("road 1");
        road.matRoad2 = new Material("road 2");
        // Roads, rivers and train tracks each get a TrafficGenerator; the grass median does not.
        gm.oneLaneRoadPrefab.AddComponent<TrafficGenerator>().gm = gm;

        gm.riverPrefab = Lane("river", "River", false);
        // The river has no floor: its only box is a trigger from y -1.1 to -0.1, below where the
        // other lanes keep a solid box.
        Box(gm.riverPrefab, new Vector3(0, -0.6f, 0), new Vector3(50, 1, 1), true);
        gm.riverPrefab.AddComponent<River>().gm = gm;
        gm.riverPrefab.AddComponent<TrafficGenerator>().gm = gm;

        gm.grassMedianPrefab = Lane("grass median", "Median", true);
        GrassMedian median = gm.grassMedianPrefab.AddComponent<GrassMedian>();
        median.gm = gm;
        median.grass = Make("grass", gm.grassMedianPrefab.transform);
        median.grass.AddComponent<MeshRenderer>();
        median.grassTexture1 = new Material("grass 1");
        median.grassTexture2 = new Material("grass 2");

        gm.trainTrackPrefab = Lane("train track", "TrainTrack", true);
        gm.trainTrackPrefab.AddComponent<TrainTrack>().gm = gm;
        gm.trainTrackPrefab.AddComponent<TrafficGenerator>().gm = gm;
        // The track carries a bell clip and two crossings, at x -3 and 3.
        Sound(gm.trainTrackPrefab, "bell");
        CrossingLights(gm.trainTrackPrefab.transform, -3);
        CrossingLights(gm.trainTrackPrefab.transform, 3);
    }

    void BuildUi()
    {
        // Both canvases are 1080 by 1920; only the overlay gets a GraphicRaycaster and
        // EventSystem, and the buttons and screens hang off it, while the main canvas holds the
        // joystick and drag markers.
        GameObject main = Ui("MainCanvas", null, 0, 0, 1080, 1920);
        gm.canMain = main.AddComponent<Canvas>();
        GameObject overlay = Ui("OverlayCanvas", null, 0, 0, 1080, 1920);
        overlay.AddComponent<Canvas>();
        overlay.AddComponent<GraphicRaycaster>();
        overlay.AddComponent<EventSystem>();
        Transform ui = overlay.transform;
        PlayerController p = gm.player;
        // canOverlay is set here because BuildScreens takes its transform as the parent of every
        // screen.
        p.canOverlay = overlay.GetComponent<Canvas>();

        gm.movingBackground = Ui("MovingBackground", ui, 0, 0, 1080, 1920);
        gm.movingBackground.AddComponent<Image>();
        gm.movingBackground.AddComponent<MovingBackground>();
        gm.imgOverlay = Img("Overlay", ui, 0, 0, 1080, 1920, false);
        gm.panCompanyOverlay = Img("CompanyOverlay", ui, 0, 0, 1080, 1920).gameObject;

        gm.buttonContainer = Ui("ButtonContainer", ui, 0, 0, 1080, 400);
        // The four buttons sit in a row at y -800, 200 apart from x -300 to 300, under the
        // ButtonContainer that CarSelection also receives.
        p.imgCars = Img("CarsButton", gm.buttonContainer.transform, -300, -800, 180, 180);
        gm.imgSound = Img("SoundButton", gm.buttonContainer.transform, -100, -800, 180, 180);
        gm.imgPhone = Img("PhoneButton", gm.buttonContainer.transform, 100, -800, 180, 180);
        p.imgOptions = Img("OptionsButton", gm.buttonContainer.transform, 300, -800, 180, 180);

        gm.txtGoldAmount = Label<TextMeshProUGUI>("GOLD", ui, 400, 880);
        // The player and the manager refer to the same GOLD label, the player by its GameObject.
        p.txtGoldAmount = gm.txtGoldAmount.gameObject;
        p.goldIcon = Ui("GoldIcon", ui, 300, 880, 60, 60);
        gm.txtBest = Label<TextMeshProUGUI>("BEST", ui, -400, 880);
        gm.txtCurrentScore = Label<TextMeshProUGUI>("SCORE", ui, 0, 800);
        p.currentScore = gm.txtCurrentScore;
        gm.imgContinue = Img("Continue", ui, 0, -600, 400, 150).gameObject;

        gm.joystick = Make("Joystick", main.transform, new Vector3(0, -500, 0));
        screens.Add(gm.joystick);
        p.joystickCenter = Make("JoystickCenter", gm.joystick.transform);
        p.joystickStick = Make("JoystickStick", gm.joystick.transform);
        p.joystickBoxes = Make("JoystickBoxes", gm.joystick.transform);
        // Four boxes stack 0.2 apart upward from the joystick's centre.
        for (int i = 0; i < 4; i++)
        {
            Make("Box" + i, p.joystickBoxes.transform, new Vector3(0, i * 0.2f, 0));
        }
        p.imgLine = (RectTransform)Ui("Line", main.transform, 0, 0, 10, 100).transform;
        p.imgMouseStart = (RectTransform)Ui("MouseStart", main.transform, 0, 0, 50, 50).transform;
        p.imgMouseEnd = (RectTransform)Ui("MouseEnd", main.transform, 0, 0, 50, 50).transform;
        p.imgCircleButton = (RectTransform)Ui("CircleButton", main.transform, 0, 0, 100, 100).transform;
        p.imgCircleZone = (RectTransform)Ui("CircleZone", main.transform, 0, 0, 300, 300).transform;

        gm.panelMobileAd = Img("PhoneAdPanel", ui, 0, 0, 900, 1400).gameObject;
        // The ad panel is listed but hidden at launch, so the status line names it only once it is
        // activated.
        gm.panelMobileAd.SetActive(false);

        GameObject tutorial = Ui("Tutorial", ui, 0, -200, 400, 400);
        screens.Add(tutorial);
        gm.tut = Add<Tutorial>(tutorial);
        GameObject pivot = Ui("FingerPivot", tutorial.transform, 0, 0, 10, 10);
        gm.tut.imgFinger = (RectTransform)Ui("Finger", pivot.transform, 0, 0, 80, 80).transform;

        gm.confettiContainer = Ui("ConfettiContainer", ui, 0, 0, 1080, 1920);
        // The confetti template has no parent and is inactive, carrying ReusuableItem like the
        // Prefab templates, but is built as a UI element with a RawImage.
        gm.confettiPrefab = Ui("confetti", null, 0, 245, 20, 20);
        gm.confettiPrefab.SetActive(false);
        gm.confettiPrefab.AddComponent<RawImage>();
        gm.confettiPrefab.AddComponent<ReusuableItem>();
    }

    void BuildScreens()
    {
        Transform ui = gm.player.canOverlay.transform;

        GameObject noticeObject = Ui("Notice", ui, 0, 0, 1080, 1920);
        Notice notice = gm.notice = Add<Notice>(noticeObject);
        notice.gm = gm;
        notice.inner = Ui("Inner", noticeObject.transform, 0, 0, 1080, 1920);
        // Each notice panel is listed and gets a child named Inner; the Find calls below depend on
        // that name to put the gift and prize buttons on it.
        GameObject Panel(string name, float y)
        {
            GameObject panel = Ui(name, notice.inner.transform, 0, y, 900, 250);
            screens.Add(panel);
            Ui("Inner", panel.transform, 0, 0, 900, 250);
            return panel;
        }
        // The three panels stack at y 400, 100 and -200 inside the notice's inner object.
        notice.panEarnNotice = Panel("EarnPanel", 400);
        notice.panGiftNotice = Panel("GiftPanel", 100);
        notice.panPrizeNotice = Panel("PrizePanel", -200);
        notice.giftButton = notice.panGiftNotice.transform.Find("Inner").gameObject.AddComponent<Image>();
        notice.prizeButton = notice.panPrizeNotice.transform.Find("Inner").gameObject.AddComponent<Image>();
        notice.giftSprite = new Sprite("gift");
        notice.giftSpriteFlashing = new Sprite("gift flashing");
        notice.prizeSprite = new Sprite("prize");
        notice.prizeSpriteFlashing = new Sprite("prize flashing");
        notice.txtNextGiftTime = Label<Text>("NextGift", noticeObject.transform, 0, -500);

        GameObject giftObject = Make("Gift");
        screens.Add(giftObject);
        Gift gift = gm.gift = Add<Gift>(giftObject);
        gift.gm = gm;
        gift.giftInner = Make("GiftInner", giftObject.transform);
        gift.panPrizeOverlay = Img("GiftOverlay", ui, 0, 0, 1080, 1920, false).gameObject;
        gift.goldGiftContainer = Ui("GoldGift", ui, 0, 300, 400, 200);
        gift.txtGoldAmount = Label<TextMeshProUGUI>("GIFT GOLD", gift.goldGiftContainer.transform, 0, 0).gameObject;
        gift.flash = Img("GiftFlash", ui, 0, 0, 1080, 1920, false);
        // Gift's overlay, gold container and flash hang off the overlay canvas, not the Gift
        // object, so each is hidden on its own before the Gift root is.
        gift.panPrizeOverlay.SetActive(false);
        gift.goldGiftContainer.SetActive(false);
        gift.flash.gameObject.SetActive(false);
        giftObject.SetActive(false);

        GameObject machineObject = Make("PrizeMachine");
        screens.Add(machineObject);
        PrizeMachine machine = gm.machine = Add<PrizeMachine>(machineObject);
        machine.gm = gm;
        machine.prizeMachineInner = Make("PrizeMachineInner", machineObject.transform);
        GameObject container = Make("PrizeContainer", machine.prizeMachineInner.transform);
        for (int i = 0; i < 4; i++)
        {
            Make("Prize" + i, container.transform, new Vector3(i * 0.5f - 0.75f, 0, 0));
        }
        machine.knob = Make("Knob", machine.prizeMachineInner.transform, new Vector3(0, -2, 1));
        machine.winningPrize = Make("WinningPrize", machineObject.transform);
        machine.panPrizeOverlay = Img("MachineOverlay", ui, 0, 0, 1080, 1920, false).gameObject;
        machine.imgPlayMachine = Img("PlayMachineButton", ui, 0, -400, 400, 150).gameObject;
        machine.txtNewMessage = Label<Text>("NEW", ui, 0, 600).gameObject;
        machine.txtItemName = Label<Text>("PRIZE", ui, 0, 500).gameObject;
        // The prize machine reuses the manager's Continue image rather than getting one of its
        // own.
        machine.imgContinue = gm.imgContinue;
        machine.flash = Img("MachineFlash", ui, 0, 0, 1080, 1920, false);
        // Each machine part on the overlay starts hidden, while the machine root with its knob and
        // prizes stays active and listed.
        machine.imgPlayMachine.SetActive(false);
        machine.txtNewMessage.SetActive(false);
        machine.txtItemName.SetActive(false);
        machine.panPrizeOverlay.SetActive(false);
        machine.flash.gameObject.SetActive(false);

        GameObject selectionObject = Make("CarSelection");
        screens.Add(selectionObject);
        CarSelection selection = gm.carSelection = Add<CarSelection>(selectionObject);
        selection.gm = gm;
        selection.carContainer = Make("CarContainer", selectionObject.transform);
        // Car selection shares the manager's ButtonContainer.
        selection.buttonContainer = gm.buttonContainer;
        selection.panPrizeOverlay = Img("SelectionOverlay", ui, 0, 0, 1080, 1920, false);
        selection.imgCarConfirm = Img("ConfirmButton", ui, 200, -600, 200, 150);
        selection.imgBuy = Img("BuyButton", ui, -200, -600, 200, 150);
        selection.imgBackButton = Img("BackButton", ui, -400, 800, 150, 150).gameObject;
        selection.imgLock = Img("Lock", ui, 0, 0, 150, 150).gameObject;
        selection.txtItemName = Label<Text>("CAR", ui, 0, 500);
        selection.txtItemName.gameObject.SetActive(false);
        selection.imgLock.SetActive(false);
        selection.imgBuy.gameObject.SetActive(false);
        selection.imgCarConfirm.gameObject.SetActive(false);
        selection.panPrizeOverlay.gameObject.SetActive(false);
        // Everything car selection uses starts hidden, its root included, unlike the prize
        // machine.
        selectionObject.SetActive(false);
    }
}
