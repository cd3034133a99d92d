/*
 * Builds the game scene in code from the CSV tables in the repository's data folder.
 * Host.BeginScene comes first. The inactive "Prefabs" root is created before any Prefab call,
 * since that static field is the parent of every prefab. After that come cameras, managers (one
 * root object each, named after its component), map tiles from Map.csv, UI screens, event objects
 * and their click handlers, and last Host.EndScene. Small helpers make the named objects; the
 * nested behaviours run later in the game loop to end animation states, name language rows and
 * start clips after a delay.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Creates what the game's scene holds, by name, from the tables in a data
/// folder: managers, the island's tiles, the screens under UIManager, prefabs under the inactive
/// "Prefabs" root, tappable objects with their ClickEvents and the animator states the game needs.
/// Host.EndScene then fills the other serialized fields with placeholders and wakes everything.
/// </summary>
public static class SceneBuilder
{
    // Tile layout of WorldMapClickReceiver.PointToCoordinate: columns 1.49 wide, rows 1.72 high,
    // odd columns half a row up; a tile stands at the middle of its cell.
    const float TileWidth = 1.49f;
    /// <summary>
    /// A tile's centre is half a cell in from the cell's corner; TilePosition shows how these two
    /// sizes are used.
    /// </summary>
    const float TileHeight = 1.72f;

    /// <summary>
    /// Parent of every prefab and template. Build creates it at the start, and because it stays
    /// inactive its children never wake.
    /// </summary>
    static GameObject prefabs;

    /// <summary>
    /// The repository's data/ folder, found by walking up from the program's folder.
    /// </summary>
    public static string DefaultDataDir()
    {
        // Walks from the program's folder up to the filesystem root and returns the first "data"
        // folder holding Map.csv. The tables come from here, not from the save folder Program
        // sets.
        for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            string data = Path.Combine(dir.FullName, "data");
            if (File.Exists(Path.Combine(data, "Map.csv")))
                return data;
        }
        throw new DirectoryNotFoundException("no data/Map.csv above " + AppContext.BaseDirectory);
    }

    public static Vector3 TilePosition(int x, int y)
    {
        // Cell (0,0) gives (0.745, 0.86). Cell (1,0) gives x = 1.49 + 0.745 = 2.235 and y = 0.86 +
        // 0.86 = 1.72, half a row higher because the column is odd.
        return new Vector3(x * TileWidth + TileWidth / 2, y * TileHeight + TileHeight / 2 + (x % 2 == 1 ? TileHeight / 2 : 0), 0);
    }

    public static void Build()
    {
        string dataDir = DefaultDataDir();
        // Must come before any object is made; Host.EndScene at the end closes what this opens.
        Host.BeginScene();
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);

        Obj("EventSystem", null).AddComponent<EventSystem>();
        GameObject cameraObject = Obj("Main Camera", null);
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>().orthographicSize = 6f;
        MoveCamera moveCamera = cameraObject.AddComponent<MoveCamera>();

        TableManager tables = Manager<TableManager>();
        // Each table becomes a TextAsset named after its file without the extension; Table has the
        // details.
        tables.MonsterCSVFile = Table(dataDir, "Monster.csv");
        tables.GroundTableCSVFile = Table(dataDir, "Ground.csv");
        tables.GroundInfoTableCSVFile = Table(dataDir, "GroundInfo.csv");
        tables.WaterRankTableCSVFile = Table(dataDir, "WaterRank.csv");
        tables.LocalizationTextCSVFile = Table(dataDir, "Localization.csv");
        tables.AchievementTextCSVFile = Table(dataDir, "Achievement.csv");
        GlobalDefine define = Manager<GlobalDefine>();
        Manager<AnalyticsManager>();
        Manager<ParameterFacade>();
        Manager<XmasMissionData>();
        AudioManager audio = Manager<AudioManager>();
        audio.BackgroundSources = new List<AudioSource>();
        for (int i = 1; i <= 8; i++)
        {
            // Layer 1 sounds at first; the others are silent until chosen (AudioManager fades them).
            audio.BackgroundSources.Add(Add<AudioSource>(audio.gameObject, "Background" + i));
            audio.BackgroundSources[i - 1].volume = i == 1 ? audio.MaxVolume : 0f;
        }

        // The island: one child per map row, its views one per ground type its height can show.
        GameObject worldMap = Obj("WorldMap", null);
        // The WorldMap's collider is what tile taps end at, since tiles themselves have no
        // collider.
        worldMap.AddComponent<WorldMap>();
        worldMap.AddComponent<BoxCollider2D>();
        WorldMapClickReceiver receiver = worldMap.AddComponent<WorldMapClickReceiver>();
        worldMap.AddComponent<WaveManager>().wave = Vanish(Prefab("Wave"), 1f);
        WorldMapGrid grid = worldMap.AddComponent<WorldMapGrid>();
        grid._GridPrefab = Prefab("GridCell");
        receiver.worldMapGrid = grid;
        // Keyed by height. A height in Map.csv that has no row here makes the lookup throw, and
        // Build fails.
        Dictionary<int, GroundTableData> groundRows = new CSVReader<GroundTableData>().loadTable(tables.GroundTableCSVFile);
        // One map per river, keyed by the order column, so each river's tiles come out in that
        // order whatever the file's row order is; a duplicate order number in one river makes Add
        // throw.
        SortedDictionary<int, TileGround>[] rivers = { new SortedDictionary<int, TileGround>(), new SortedDictionary<int, TileGround>() };
        // Bounds of all tile centres. They are used to centre the camera and to place the ships
        // outside the island.
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, 0), max = new Vector3(float.MinValue, float.MinValue, 0);
        Vector3? ice = null;
        foreach (string[] row in Csv(Path.Combine(dataDir, "Map.csv")))
        {
            // Columns: x, y, height, river (0 none, 1 or 2), then the tile's order along its river
            // (read only for river tiles).
            int x = int.Parse(row[0]), y = int.Parse(row[1]), height = int.Parse(row[2]), river = int.Parse(row[3]);
            Vector3 p = TilePosition(x, y);
            GameObject tile = Obj("Tile_" + x + "_" + y, worldMap, p.x, p.y);
            tile.AddComponent<GameTile>().Coordinate = new Vector3(x, y, 0);
            TileGround ground = tile.AddComponent<TileGround>();
            ground._Height = height;
            // Skips repeats, so a ground type listed twice for one height gets a single view.
            HashSet<int> types = new HashSet<int>();
            foreach (int type in groundRows[height].grounds)
            {
                if (types.Add(type))
                {
                    // Each view is a child named after its GroundType, with its own sprite and
                    // three Plant sprites.
                    TileGroundView view = Add<TileGroundView>(tile, ((GroundType)type).ToString());
                    view.E_ViewType = (GroundType)type;
                    view.gameObject.AddComponent<SpriteRenderer>();
                    for (int k = 1; k <= 3; k++)
                        Add<SpriteRenderer>(view.gameObject, "Plant" + k);
                }
            }
            if (river > 0)
                rivers[river - 1].Add(int.Parse(row[4]), ground);
            min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), 0);
            max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), 0);
            // The first height-0 tile in file order holds the ice mountain; if there is none, it
            // goes to the centre.
            if (height == 0 && ice == null)
                ice = p;
        }
        // SortedDictionary.Values come in ascending key order.
        define._River1.AddRange(rivers[0].Values);
        define._River2.AddRange(rivers[1].Values);
        Vector3 center = new Vector3((min.x + max.x) / 2, (min.y + max.y) / 2, 0);
        // The camera is moved back to z = -10 so it looks at the z = 0 tiles.
        cameraObject.transform.position = new Vector3(center.x, center.y, -10f);

        Manager<Player>()._WorldMap = worldMap;
        GameController game = Manager<GameController>();
        // Made as a child of GameController and left inactive.
        game.OpeningObject = Obj("Opening", game.gameObject);
        game.OpeningObject.AddComponent<OpeningManager>();
        game.OpeningObject.AddComponent<BoxCollider2D>();
        game.OpeningObject.SetActive(false);
        game.newbieManager = Add<NewbieManager>(game.gameObject, "Newbie");

        // The ground panel is returned because its tile field is set around EndScene below.
        UIGroundInfoPanel panel = BuildUI(grid);

        EventViewManager events = Manager<EventViewManager>();
        GameObject eventRoot = events.gameObject;
        // The ships sit 3 units outside the tile bounds: left, right and below the centre. The two
        // passenger ships share one click handler.
        events._TourGroupAnimator = Tappable("TourGroupShip", eventRoot, min.x - 3f, center.y, events.OnClickEventShip).AddComponent<Animator>();
        events._HotelShipAnimator = Tappable("HotelShip", eventRoot, max.x + 3f, center.y, events.OnClickEventShip).AddComponent<Animator>();
        events._GoodShipAnimator = Tappable("GoodShip", eventRoot, center.x, min.y - 3f, events.OnClickGoodShip).AddComponent<Animator>();
        events._HumanPrefab1 = Tourist("Tourist1");
        events._HumanPrefab2 = Tourist("Tourist2");
        events._HotelPrefab = Prefab("Hotel");
        events._HotelPrefab.AddComponent<AudioSource>();
        Click(events._HotelPrefab, events.OnClickHotel);
        events._StonePrefab = Prefab("Stone");
        events._FirePrefabs = new List<GameObject> { Prefab("Fire1"), Prefab("Fire2") };
        events._CleanerPrefab = Vanish(Prefab("Cleaner"), 2f);
        events._PosionPrefab = Vanish(Prefab("Poison"), 2f);
        events._DNAStorePrefab = Vanish(Prefab("DNAStore"), 2f);
        events._DNARecoverPrefab = Vanish(Prefab("DNARecover"), 2f);
        events._ExperimentPrefab = Prefab("LakeExperiment");
        events._HunterCampPrefab = Prefab("HunterCamp");
        events._TourGroupSoundNode = Add<AudioSource>(eventRoot, "TourGroupSound").gameObject;
        events._TourGroupSoundNode.SetActive(false);
        events._camera = moveCamera;
        // Starts at the origin and hidden.
        events.LakeMonsterShadow = Tappable("LakeMonsterShadow", eventRoot, 0, 0, events.OnClickLakeMonster);
        events.LakeMonsterShadow.SetActive(false);

        CloudManager cloud = Manager<CloudManager>();
        GameObject cloudObject = Tappable("Cloud", cloud.gameObject, center.x, center.y, cloud.OnClickCloud);
        cloud.CloudObject = cloudObject.AddComponent<Animator>();
        // A Hello state whose exit clears the cloud's emotion flag (see OnCloudHelloEnd).
        cloud.CloudObject.AddState("Hello", 1f, new OnCloudHelloEnd());
        foreach (string part in new[] { "Eve", "Mouth", "Flush" })
            Add<SpriteRenderer>(cloudObject, part);
        cloud.smoke1 = Vanish(Prefab("Smoke1"), 1.5f);
        cloud.smoke2 = Vanish(Prefab("Smoke2"), 1.5f);

        Manager<TimeLineManager>();
        Manager<ADManager>();

        XmasEventManager xmas = Manager<XmasEventManager>();
        xmas.Santa = Tappable("Santa", xmas.gameObject, 0, 0, xmas.OnClickSanta).AddComponent<Animator>();
        xmas.Santa.gameObject.SetActive(false);
        xmas.ElfList = new List<GameObject>();
        for (int i = 0; i < 4; i++)
        {
            // A copy made each time round the loop. A C# for-loop has one shared i, so capturing
            // it directly would give every elf's handler the value 4.
            int index = i;
            GameObject elf = Tappable("Elf_" + i, xmas.gameObject, 0, 0, () => xmas.OnClickElf(index));
            elf.AddComponent<Animator>();
            elf.SetActive(false);
            xmas.ElfList.Add(elf);
        }
        xmas.SnowmanPrefab = Prefab("Snowman");
        // A collider and ClickEvent with no listener: a tap reaches it and runs nothing.
        Click(xmas.SnowmanPrefab, null);
        xmas.XmasTree = Prefab("XmasTree");
        xmas.XmasRainforestTree = Prefab("XmasRainforestTree");
        xmas.XmasFlower = Prefab("XmasFlower");

        GameObject monster = Prefab("MonsterView");
        monster.AddComponent<BoxCollider2D>();
        monster.AddComponent<MonsterView>();
        AnimalReaction reaction = Add<AnimalReaction>(monster, "Reaction");
        reaction.EmotionRoot = Obj("Emotion", reaction.gameObject);
        reaction.EmotionRoot.SetActive(false);
        Manager<MonsterViewManager>().MonsterViewPrefab = monster;
        Manager<ToxicEffectControl>().ToxicPrefab = Prefab("ToxicMark");

        SimulationManager simulation = Manager<SimulationManager>();
        // Four recipes, one per model, with rid 1 to 4, because Count is read before each Add. The
        // water effects are copied from GlobalDefine.
        simulation.simprop = new SimulationProperty { recipe = new List<RecipeItem>() };
        foreach (string model in new[] { "AllRandom", "NearbyToTop", "AroundToTop", "NearbyToUpgrade" })
            simulation.simprop.recipe.Add(new RecipeItem
            {
                rid = simulation.simprop.recipe.Count + 1, model_type = model, memo = model, energy_cost_water = 100,
                water_inc_const_river = define.WaterConsumeSubtractionRiverEffect, water_inc_rate_river = define.WaterConsumeMultiplierRiverEffect,
                water_dec_const_desert = define.WaterConsumeAddendDesertEffect, water_dec_rate_desert = define.WaterConsumeMultiplierDesertEffect
            });
        SimulationUIEvents tools = Manager<SimulationUIEvents>();
        tools.worldMap = worldMap;
        tools.musicButton = Btn(tools.gameObject, "MusicButton");
        // Empty clips that only carry names.
        tools.musics = new List<AudioClip> { new AudioClip { name = "Music1" }, new AudioClip { name = "Music2" } };
        Manager<DemoControl>();
        Manager<PushNotificationManager>();

        // The windmill stands in the middle of the island, the ice mountain on its first ice tile, showing level 1.
        GameObject mill = Obj("windmill", null, center.x, center.y);
        mill.AddComponent<Animator>();
        mill.AddComponent<BoxCollider2D>();
        mill.AddComponent<windmill>();
        WindmillView millView = mill.AddComponent<WindmillView>();
        millView.Windmill = Add<SpriteRenderer>(mill, "Tower");
        millView.Blade = Add<SpriteRenderer>(mill, "Blade");
        // Sprites named Windmill1 to Windmill4 and Blade1 to Blade2.
        millView.WindmillSprite = Sprites("Windmill", 4);
        millView.BladeSprite = Sprites("Blade", 2);
        // Falls back to the island centre when no height-0 tile was found.
        GameObject iceMountain = Obj("IceMountain", null, (ice ?? center).x, (ice ?? center).y);
        IceMountainView iceView = iceMountain.AddComponent<IceMountainView>();
        // Only level 1 is visible at the start.
        iceView.IceLevel1 = Obj("IceLevel1", iceMountain);
        (iceView.IceLevel2 = Obj("IceLevel2", iceMountain)).SetActive(false);
        (iceView.IceLevel3 = Obj("IceLevel3", iceMountain)).SetActive(false);
        (iceView.IceLevel4 = Obj("IceLevel4", iceMountain)).SetActive(false);

        // Tile fields that the game fills while it runs start empty (no placeholder tile).
        TileGround anyTile = define._River1[0];
        // A real tile is put in these fields only while EndScene runs, so they count as set and
        // get no placeholder; then they are cleared again.
        receiver.currentOpenTile = events.LakeTile = panel.tagetInfoTileGround = anyTile;
        Host.EndScene();
        receiver.currentOpenTile = events.LakeTile = panel.tagetInfoTileGround = null;
    }

    // The screens under UIManager, its overlays and effects; returns the ground panel.
    static UIGroundInfoPanel BuildUI(WorldMapGrid grid)
    {
        UIManager ui = Manager<UIManager>();
        GameObject root = ui.gameObject;
        ui.loadingScreen = Obj("LoadingScreen", root);
        ui.loadingMask = Obj("LoadingMask", root);
        ui.coinText = Add<Text>(root, "CoinText");
        ui.energyText = Add<Text>(root, "EnergyText");
        ui.gainEffectArea = Add<GainEffectArea>(root, "GainEffectArea");
        ui.gainEffectArea.EnergyEffectPrefab = Prefab("EnergyIcon");
        ui.gainEffectArea.EnergyEffectPrefab.AddComponent<GainEffectIcon>();
        ui.gainEffectArea.CoinEffectPrefab = Prefab("CoinIcon");
        ui.gainEffectArea.CoinEffectPrefab.AddComponent<GainEffectIcon>();
        ui.shineEffect = Obj("ShineEffect", root);
        ui.shineEffect.SetActive(false);
        ui.hintLabel = Add<UIHintLabel>(root, "HintLabel");
        ui.hintLabel.label = Add<Text>(ui.hintLabel.gameObject, "Label");
        Animator hint = ui.hintLabel.gameObject.AddComponent<Animator>();
        hint.AddState("Show", 0.5f, new OnHintShowEnd());
        hint.AddState("Hide", 0.5f, new OnHintHideEnd());
        ui.worldMapGrid = grid;
        ui.RainAnimation = Vanish(Prefab("RainAnimation"), 2f);
        ui.SunAnimation = Vanish(Prefab("SunAnimation"), 2f);

        // Home and the function buttons start visible; every other screen starts hidden (see
        // Screen).
        GameObject home = Screen<BasicUIController>(root, UITAG.HomeScreen, UIDisplayType.Normal).gameObject;
        home.SetActive(true);
        Screen<UIFunctionButton>(root, UITAG.FunctionButton, UIDisplayType.Unique).gameObject.SetActive(true);
        UIGroundInfoPanel panel = Screen<UIGroundInfoPanel>(root, UITAG.GroundInfo, UIDisplayType.PopUp);
        TextPopUp popUp = Screen<TextPopUp>(root, UITAG.TextPopUp, UIDisplayType.PopUp);
        popUp.yesButton = Btn(popUp.gameObject, "YesButton");
        popUp.noButton = Btn(popUp.gameObject, "NoButton");
        Screen<UICloudTalkDialog>(root, UITAG.CloudTalk, UIDisplayType.PopUp);

        // Store cells: an Animator each with four Texts (price, buy, name, content); 6 diamond packs
        // and the 11 products that UIStore.OnEnable fills.
        UIStore store = Screen<UIStore>(root, UITAG.Store, UIDisplayType.Normal);
        store.Diamondpageview = Add<UIPageView>(store.gameObject, "DiamondPages");
        store.productPageview = Add<UIPageView>(store.gameObject, "ProductPages");
        for (int i = 1; i <= 6; i++)
            StoreCell(store.Diamondpageview.gameObject, "Diamond" + i);
        // Sized 12 so the index matches the product number; index 0 is unused.
        Text[][] cells = new Text[12][];
        for (int i = 1; i <= 11; i++)
            cells[i] = StoreCell(store.productPageview.gameObject, "Product" + i);
        // The windmill and item cells show their state in their own texts; a land contract's total
        // sits in an item of its cell, shown only while the price is above 0.
        store.WindmillText = cells[4][1];
        store.WindmillContentText = cells[4][3];
        // Put on the cell object itself, which is the parent of its Price text.
        store.WindmillIcon = Add<Image>(cells[4][0].transform.parent.gameObject, "Icon");
        store.MeteorText = cells[5][1];
        store.CleanerText = cells[6][1];
        store.DNAStoreText = cells[7][1];
        store.PosionText = cells[9][1];
        // The hotel total hangs under Product10 and the reserve total under Product11.
        store.HotelContractPriceItemObject = Obj("HotelTotal", cells[10][0].transform.parent.gameObject);
        store.HotelContractPriceText = Add<Text>(store.HotelContractPriceItemObject, "Price");
        store.ReserveContractPriceItemObject = Obj("ReserveTotal", cells[11][0].transform.parent.gameObject);
        store.ReserveContractPriceText = Add<Text>(store.ReserveContractPriceItemObject, "Price");
        store.DiamondButton = Btn(store.gameObject, "DiamondButton");
        store.ProductButton = Btn(store.gameObject, "ProductButton");

        // UITAG.Camrea is used as it is declared.
        UICamera camera = Screen<UICamera>(root, UITAG.Camrea, UIDisplayType.Normal);
        camera.SnapShotPrefab = Vanish(Prefab("SnapShot"), 3f);
        camera.SnapShotPrefab.AddComponent<SnapShotEffect>();
        UIAlbum album = Screen<UIAlbum>(root, UITAG.Album, UIDisplayType.Normal);
        album.albumItemPrefab = Prefab("AlbumItem");
        album.albumItemPrefab.AddComponent<AlbumItem>();

        // The timeline starts when its start line's animation ends (EndStateTimeLineAnim).
        TimeLineUIController timeline = Screen<TimeLineUIController>(root, UITAG.Timeline, UIDisplayType.Normal);
        ui.timeLineUI = timeline;
        timeline.scrollView = Obj("ScrollView", timeline.gameObject);
        timeline.scrollViewContent = Obj("Content", timeline.scrollView);
        timeline.group = Obj("Group", timeline.scrollViewContent);
        timeline.startLine = TimeLineLine(timeline.group, "StartLine").GetComponent<Image>();
        // A zero-length End state. Autoplay enters it half a second after the line appears, and
        // its behaviour starts the timeline.
        timeline.startLine.gameObject.AddComponent<Animator>().AddState("End", 0f, new EndStateTimeLineAnim());
        Autoplay(timeline.startLine.gameObject, "End", 0.5f);
        timeline.endLine = TimeLineLine(timeline.group, "EndLine");
        // Templates for later lines and nodes, kept under the inactive prefab root.
        timeline.line = TimeLineLine(prefabs, "TimeLineLine");
        timeline.node = Obj("TimeLineNode", prefabs);
        TimeLineNodeItem node = timeline.node.AddComponent<TimeLineNodeItem>();
        node.icon = Add<Image>(timeline.node, "Icon").gameObject;
        node.line = Add<Image>(timeline.node, "Line").gameObject;

        Screen<UISetting>(root, UITAG.Setting, UIDisplayType.Normal);
        LanguageSelect language = Screen<LanguageSelect>(root, UITAG.LanguageSelect, UIDisplayType.Normal);
        language.langItem = Prefab("LanguageItem");
        language.langItem.AddComponent<Button>();
        language.langItem.AddComponent<LanguageItem>();
        // Renames each copied row after the language at its position (see LanguageRowName).
        language.langItem.AddComponent<LanguageRowName>();
        Screen<EndingLayout>(root, UITAG.Ending, UIDisplayType.Normal);
        Screen<UICredits>(root, UITAG.Credits, UIDisplayType.PopUp);
        UIRecoverSelect recover = Screen<UIRecoverSelect>(root, UITAG.Recovery, UIDisplayType.Normal);
        recover.pageview = Add<UIPageView>(recover.gameObject, "Pages");
        recover.IllustrationIconObject = Prefab("RecoverIcon");
        recover.IllustrationIconObject.AddComponent<Button>();
        recover.IllustrationIconObject.AddComponent<UIRecoverSelectIcon>();
        Screen<UIRatingPopUp>(root, UITAG.Rating, UIDisplayType.PopUp);
        UIXmasMission xmas = Screen<UIXmasMission>(root, UITAG.Xmas, UIDisplayType.Normal);
        xmas.GiftEffectPrefab = Prefab("GiftIcon");
        xmas.GiftEffectPrefab.AddComponent<GainEffectIcon>();
        // The event's button on the home screen (top right, in screen pixels): gifts fly to it.
        xmas.GiftLocation = Btn(home, "XmasButton").gameObject;
        xmas.GiftLocation.transform.localPosition = new Vector3(1250, 680, 0);
        return panel;
    }

    /// <summary>
    /// SetParent keeps local values, so x and y are relative to the parent; for root objects they
    /// are world coordinates.
    /// </summary>
    static GameObject Obj(string name, GameObject parent, float x = 0, float y = 0)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static T Add<T>(GameObject parent, string name) where T : Component
    {
        return Obj(name, parent).AddComponent<T>();
    }

    // A root object named after its component.
    static T Manager<T>() where T : Component
    {
        // E.g. Manager<TableManager>() makes a root object named "TableManager".
        return Add<T>(null, typeof(T).Name);
    }

    static T Screen<T>(GameObject root, UITAG tag, UIDisplayType type) where T : BasicUIController
    {
        // Named after its tag, e.g. "Store", and left inactive.
        T screen = Add<T>(root, tag.ToString());
        screen._UITAG = tag;
        screen._DisplayType = type;
        screen.gameObject.SetActive(false);
        return screen;
    }

    // A prefab: kept under the inactive "Prefabs" root, with a sprite.
    static GameObject Prefab(string name)
    {
        // Created under the inactive root, so the template never runs itself.
        GameObject go = Obj(name, prefabs);
        go.AddComponent<SpriteRenderer>();
        return go;
    }

    static GameObject Tourist(string name)
    {
        GameObject go = Prefab(name);
        go.AddComponent<Role>()._RoleAnimator = go.AddComponent<Animator>();
        return go;
    }

    // A tap on it (with its collider) runs action through its ClickEvent.
    static void Click(GameObject go, UnityAction action)
    {
        go.AddComponent<BoxCollider2D>();
        ClickEvent click = go.AddComponent<ClickEvent>();
        // Replaces any existing event with a new one. A null action leaves it with no listener.
        click.EndCallBackFunction = new UnityEvent();
        if (action != null)
            click.EndCallBackFunction.AddListener(action);
    }

    static GameObject Tappable(string name, GameObject parent, float x, float y, UnityAction action)
    {
        GameObject go = Obj(name, parent, x, y);
        go.AddComponent<SpriteRenderer>();
        Click(go, action);
        return go;
    }

    static Button Btn(GameObject parent, string name)
    {
        Button button = Add<Button>(parent, name);
        Add<Text>(button.gameObject, "Label");
        return button;
    }

    static Text[] StoreCell(GameObject parent, string name)
    {
        GameObject cell = Obj(name, parent);
        cell.AddComponent<Animator>();
        foreach (string text in new[] { "Price", "Buy", "Name", "Content" })
            Add<Text>(cell, text);
        // Passing true includes inactive children. The texts come back in child order, which
        // BuildUI's indexes depend on.
        return cell.GetComponentsInChildren<Text>(true);
    }

    // A line of the timeline: an Image that fills while its TimeLineItem plays.
    static GameObject TimeLineLine(GameObject parent, string name)
    {
        GameObject go = Obj(name, parent);
        // Starts empty; TimeLineItem fills it while that item plays.
        go.AddComponent<Image>().fillAmount = 0f;
        go.AddComponent<TimeLineItem>().line = go;
        return go;
    }

    // The object removes itself `seconds` after it appears (its animation's end state).
    static GameObject Vanish(GameObject go, float seconds)
    {
        // A zero-length End state whose OnEnterSnapShotEnd behaviour removes the object once
        // Autoplay triggers it.
        go.AddComponent<Animator>().AddState("End", 0f, new OnEnterSnapShotEnd());
        Autoplay(go, "End", seconds);
        return go;
    }

    static void Autoplay(GameObject go, string state, float delay)
    {
        PlayOnEnable clip = go.AddComponent<PlayOnEnable>();
        clip.State = state;
        clip.Delay = delay;
    }

    static List<Sprite> Sprites(string name, int count)
    {
        List<Sprite> list = new List<Sprite>();
        for (int i = 1; i <= count; i++)
            list.Add(new Sprite { name = name + i });
        return list;
    }

    static TextAsset Table(string dataDir, string file)
    {
        // E.g. "Monster.csv" becomes a TextAsset named "Monster".
        return new TextAsset(File.ReadAllText(Path.Combine(dataDir, file))) { name = Path.GetFileNameWithoutExtension(file) };
    }

    // Data rows of a plain CSV file (no quoted fields), header skipped.
    static IEnumerable<string[]> Csv(string path)
    {
        // Row 0 is the header and is skipped. Lines that are blank or whitespace are skipped, and
        // fields are split on every comma.
        string[] lines = File.ReadAllLines(path);
        for (int i = 1; i < lines.Length; i++)
        {
            if (lines[i].Trim().Length > 0)
                yield return lines[i].Split(',');
        }
    }

    /// <summary>
    /// Scene side of the cloud's Hello animation: when it ends the cloud takes taps and talks again.
    /// </summary>
    public class OnCloudHelloEnd : StateMachineBehaviour
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Lets the cloud react to taps again once Hello has finished.
            Singleton<CloudManager>.Instance.isEmotion = false;
        }
    }

    /// <summary>
    /// Names a language row after its language once placed (LanguageItem_Japanese): the rows are
    /// copies of one prefab, laid out in LanguageSelect.langType's order.
    /// </summary>
    public class LanguageRowName : MonoBehaviour
    {
        void Start()
        {
            // The row's index among its siblings picks the enum value. For an index with no enum
            // value, GetName returns null and the name is just "LanguageItem_".
            for (int i = 0; i < transform.parent.childCount; i++)
            {
                if (transform.parent.GetChild(i) == transform)
                    name = "LanguageItem_" + Enum.GetName(typeof(LanguageSelect.langType), i);
            }
        }
    }

    /// <summary>
    /// Scene side of an animation clip that plays when its object appears: after Delay seconds it
    /// enters the animator state State (whose behaviours end the clip).
    /// </summary>
    public class PlayOnEnable : MonoBehaviour
    {
        /// <summary>
        /// Name of the trigger set on the Animator when the delay is over.
        /// </summary>
        public string State;
        /// <summary>
        /// Seconds to wait after the object becomes active.
        /// </summary>
        public float Delay;

        /// <summary>
        /// Seconds since enabling; -1 marks that the trigger has already fired for this appearance.
        /// </summary>
        private float _timer;

        void OnEnable()
        {
            // Reset on every enable, so the clip plays again each time the object reappears.
            _timer = 0f;
        }

        void Update()
        {
            if (_timer < 0f)
                return;
            // Frame times add up until Delay is reached; with Delay 0 it fires on the first
            // Update.
            _timer += Time.deltaTime;
            if (_timer >= Delay)
            {
                // Set before the trigger so that it fires once per appearance.
                _timer = -1f;
                // Every object given one of these by Autoplay already has its Animator added
                // before.
                GetComponent<Animator>().SetTrigger(State);
            }
        }
    }
}
