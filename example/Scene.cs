/*
 * Builds the whole object graph the game scripts expect, in code. This covers the named
 * GameObjects, their components and inspector references, blank sprites, audio clips and prefabs.
 * Load registers Build with the host under Name before loading it, so any reload runs Build again;
 * Build starts by replacing the two static tables. Objects come from Make, which records each
 * under its name, and Get, which reuses a recorded object or makes it under the parent that Layout
 * gives. Fill then fills a component's empty public fields with objects named after them. Build's
 * order matters: every name later read from named, including those in Captions and Hidden, must
 * have been made by then, or the indexer throws KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene as the Unity scene holds it: every object and inspector field the
/// scripts read, blank sprites, clips named after their fields, and the prefabs.
/// </summary>
public static class Scene
{
    /// <summary>
    /// The name Load registers Build under and then loads.
    /// </summary>
    public const string Name = "Game";
    /// <summary>
    /// The bar spacing below is built from this, and GameManager.wallThickness receives the same
    /// value.
    /// </summary>
    public const float WallThickness = 4;
    /// <summary>
    /// Copied onto the Car's nextCarLevelRequirement and the Character's nextCrownRequirement
    /// respectively.
    /// </summary>
    public const int CarRequirement = 10, CrownRequirement = 6;

    // Parent: children, for the UI objects that sit inside a panel.
    const string Layout = "ScoreUI:ScoreTMP,BestScoreTMP;CoinHUDUI:CoinHUDImage,coinLabel;TitleUI:TitleFirstRowUI,TitleSecondRowUI,MainPlayButton;"
        + "CarButtonUI:CarButtonImage;polaroid:polaroidText;ContinueUI:CoinPayToContinueButton,CoinPayLabel,ContinueCoinImage,ContinueByCoinLabel,"
        + "WatchAdsToContinueButton,WatchAdsToContinueLabel,WatchAdsToContinueImage;ScoreMultiplierProgressBackground:ScoreMultiplierLabel,"
        + "ScoreMultiplierLabelAnimation,ScoreMultiplierProgress,ScoreMultiplierMaxTMP;unlockingUI:unlockingPlayButton,unlockingPlayCarButton,"
        + "unlockingNextButton,unlockingCloseButton,unlockingChestCoinButton;CarPage:carScrollView;CharacterPage:characterScrollView;"
        + "bannerCoinFrenzy:bannerCoinFrenzyButton,bannerCoinFrenzyImage,bannerCoinFrenzyText,coinFrenzyButton;bannerCoinsToGo:bannerCoinsToGoText;"
        + "bannerEarnedCoins:bannerEarnedCoinsText;bannerCoinFrenzyTimer:bannerCoinFrenzyTimerText;"
        + "bannerCarProgress:carProgressLayer,carImage,carTargetImage,carProgressLabel;bannerCharacterProgress:crownProgressLayer,characterImage,crownImage,crownProgressLabel";

    // What the scene holds switched off.
    const string Hidden = "ScoreUI ScoreMultiplierProgressBackground ScoreMultiplierMaxTMP GameOverUI ContinueUI ContinueUIForTutorial RealGameOverUI "
        + "polaroid unlockingUI unlockingPlayButton unlockingPlayCarButton unlockingNextButton unlockingCloseButton SettingPage CarPage CharacterPage "
        + "CharacterCamera UnlockingCamera FullScreenBlurredBackground ContinueUIBlurredBackground smallScore smallBestScore Banner bannerCharacterProgress "
        + "bannerCarProgress bannerCoinFrenzy bannerEarnCoins bannerUnlockChest bannerCoinFrenzyTimer bannerCoinsToGo bannerEarnedCoins PerfectSymbol Chest";

    // What the panels and buttons say.
    const string Captions = "TitleUI:TITLE;MainPlayButton:PLAY;CarButtonUI:CARS;GameOverUI:GAME OVER MENU;RealGameOverUI:GAME OVER;"
        + "ContinueUIForTutorial:TRY AGAIN;ContinueByCoinLabel:CONTINUE;WatchAdsToContinueLabel:WATCH AD TO CONTINUE;unlockingPlayButton:PLAY;"
        + "unlockingPlayCarButton:PLAY WITH THIS CAR;unlockingNextButton:NEXT;unlockingCloseButton:CLOSE;unlockingChestCoinButton:OPEN FOR 200 COINS;"
        + "bannerEarnCoins:WATCH A VIDEO FOR 30 COINS;bannerUnlockChest:OPEN A CHEST;SettingPage:SETTINGS;CarPage:CARS PAGE;CharacterPage:CHARACTERS PAGE";

    // The bars' turns about the vertical axis, and the step from each bar to the next; the
    // camera's step between the same turns (CameraController) keeps the next bar in view.
    static readonly int[] BarRotations = { 0, 0, 270, 270, 0, 90, 90 };
    /// <summary>
    /// W is a full step and H a half step along an axis.
    /// </summary>
    const float W = WallThickness, H = WallThickness / 2;
    /// <summary>
    /// Bar i moves on by BarSteps[i % 7]. Traced: Bar0 at the origin, Bar1 at (0,0,-4), Bar2 at
    /// (2,0,-6), Bar3 at (6,0,-6). The seven x steps sum to 0 and the z steps to -12, so every
    /// seventh bar lies 12 units further along -z with the same turn. Both arrays need the same
    /// length for turn and step to stay paired.
    /// </summary>
    static readonly Vector3[] BarSteps = { new Vector3(0, 0, -W), new Vector3(H, 0, -H), new Vector3(W, 0, 0), new Vector3(H, 0, -H),
        new Vector3(-H, 0, -H), new Vector3(-W, 0, 0), new Vector3(-H, 0, -H) };

    /// <summary>
    /// Name to object. A later Make with the same name replaces the entry, so of the forty children
    /// named "Bar" only the last is kept.
    /// </summary>
    static Dictionary<string, GameObject> named;
    /// <summary>
    /// Child name to parent name, parsed from Layout.
    /// </summary>
    static Dictionary<string, string> parents;

    /// <summary>Registers the scene, so that a restart builds it again, and loads it.</summary>
    public static void Load()
    {
        // Registering first means a later reload of Name finds Build and builds a fresh scene.
        UnityHost.RegisterScene(Name, Build);
        UnityHost.LoadScene(Name);
        // The first frame is drawn before any input can come.
        UnityHost.Run(UnityHost.FrameSeconds);
    }

    static GameObject Make(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name);
        // With worldPositionStays false the object keeps its local values under the new parent. A
        // null parent leaves it at the root.
        go.transform.SetParent(parent, false);
        foreach (Type t in components) go.AddComponent(t);
        return named[name] = go;
    }

    static GameObject Prefab(string name, params Type[] components)
    {
        GameObject go = Make(name, null, components);
        // The object is made and recorded like any other, then handed to the host as a prefab.
        UnityHost.MakePrefab(go);
        return go;
    }

    /// <summary>
    /// A child's parent is resolved by name first, recursively, and the parent argument only places
    /// the topmost ancestor. For example, Get("ScoreTMP", canvas) finds ScoreUI as its Layout
    /// parent and makes ScoreUI under the canvas. It then makes ScoreTMP under ScoreUI. An existing
    /// object is returned where it is, whatever parent is passed.
    /// </summary>
    static GameObject Get(string name, Transform parent) =>
        named.TryGetValue(name, out GameObject go) ? go : Make(name, parents.TryGetValue(name, out string p) ? Get(p, parent).transform : parent);

    // Fills each unset inspector field with an object named after it (with the component the field asks for).
    static void Fill(Component c, Transform parent)
    {
        // Only public instance fields declared on the component's own class are visited; inherited
        // ones are not.
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            // Fields set before Fill survive, such as player and canvasInstance on the banner.
            // Value-type fields are never null, so they are always skipped. Fields of other types,
            // such as lists, stay null.
            if (f.GetValue(c) != null) continue;
            if (f.FieldType == typeof(GameObject)) f.SetValue(c, Get(f.Name, parent));
            else if (typeof(Component).IsAssignableFrom(f.FieldType))
            {
                GameObject go = Get(f.Name, parent);
                // An existing component of the field's type on the named object is reused, so two
                // fields with one name share a single object and component.
                f.SetValue(c, go.GetComponent(f.FieldType) ?? go.AddComponent(f.FieldType));
            }
            else if (f.FieldType == typeof(AudioClip)) f.SetValue(c, new AudioClip(f.Name));
        }
    }

    /// <summary>
    /// Each name gets a sprite named prefix plus name: Sprites("gold ", cars) makes "gold "
    /// followed by each car name, in the enum's order.
    /// </summary>
    static List<Sprite> Sprites(string prefix, IEnumerable<string> names) => names.Select(n => new Sprite(prefix + n)).ToList();

    public static void Build()
    {
        named = new Dictionary<string, GameObject>();
        // "ScoreUI:ScoreTMP,BestScoreTMP" becomes ScoreTMP→ScoreUI and BestScoreTMP→ScoreUI. A
        // child listed under two parents makes ToDictionary throw.
        parents = Layout.Split(';').SelectMany(p => p.Split(':')[1].Split(',').Select(child => (child, parent: p.Split(':')[0]))).ToDictionary(x => x.child, x => x.parent);

        GameManager game = Make("GameManager", null, typeof(GameManager), typeof(AudioSource)).GetComponent<GameManager>();
        Make("FlowSingleton", null, typeof(FlowSingleton));

        var player = Make("Player", null, typeof(PlayerController)).GetComponent<PlayerController>();
        // One sprite per enum name in each list, and further down one prefab per name, all in the
        // order Enum.GetNames returns.
        string[] cars = Enum.GetNames(typeof(CarClass.CarType)), characters = Enum.GetNames(typeof(CharacterClass.CharacterType));
        player.CarBasicUIList = Sprites("basic ", cars);
        player.CarSilverUIList = Sprites("silver ", cars);
        player.CarGoldUIList = Sprites("gold ", cars);
        player.CharacterColorUIList = Sprites("", characters);

        var mainCamera = Make("Main Camera", null, typeof(Camera), typeof(CameraController), typeof(CamOrientationFOV));
        mainCamera.tag = "MainCamera";
        mainCamera.GetComponent<Camera>().orthographicSize = 6;
        // Pitched down 30 degrees and turned 45 degrees about the vertical.
        mainCamera.transform.eulerAngles = new Vector3(30, 45, 0);
        // Looking at the first bar's centre.
        mainCamera.transform.position = Vector3.zero - mainCamera.transform.forward * 20;
        Make("CharacterCamera", null, typeof(Camera));
        Make("UnlockingCamera", null, typeof(Camera));
        Make("EventSystem", null, typeof(EventSystem));

        var stage = Make("UnlockingStage", null, typeof(UnlockingController)).GetComponent<UnlockingController>();
        // Made under the stage so it sits at the stage's origin. Hidden turns it off at the end of
        // Build.
        stage.chest = Make("Chest", stage.transform);
        // Made in bronze, silver, gold order, which is the order UnlockingController indexes by.
        stage.crownList = new[] { "crownBronze", "crownSilver", "crownGold" }.Select(n => Make(n, stage.transform)).ToList();

        // The canvas is laid out in screen pixels, its centre at the screen's centre.
        GameObject canvasObject = Make("Canvas", null, typeof(CanvasController), typeof(AudioSource));
        // Integer division: an odd screen width or height loses the half pixel.
        canvasObject.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        var canvas = canvasObject.GetComponent<CanvasController>();
        GameObject banner = Make("Banner", canvasObject.transform, typeof(BannerController), typeof(BannerProgressController));
        var bannerProgress = banner.GetComponent<BannerProgressController>();
        // Set before Fill so that Fill leaves them as they are.
        bannerProgress.player = player;
        bannerProgress.canvasInstance = canvas;
        bannerProgress.crownList = Sprites("", Enum.GetNames(typeof(CharacterClass.CrownLevel)));
        // The banner controller is filled first. Names it shares with the progress controller are
        // then found by Get and reused, not made twice.
        Fill(banner.GetComponent<BannerController>(), banner.transform);
        Fill(bannerProgress, banner.transform);
        // Both layers exist only after the Fill above.
        bannerProgress.carProgressLayer.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 40);
        bannerProgress.crownProgressLayer.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 40);

        canvas.bannerManager = banner.GetComponent<BannerController>();
        // These names were made by the Fill calls above; bannerCarProgress, for one, came in as
        // the Layout parent of carProgressLayer.
        canvas.CarProgressUI = named["bannerCarProgress"];
        canvas.CharacterProgressUI = named["bannerCharacterProgress"];
        canvas.bannerUnlockChestUI = named["bannerUnlockChest"];
        canvas.myUnlockingController = stage;
        canvas.CoinGiftPrefab = Prefab("CoinGift", typeof(Image)).GetComponent<Image>();
        canvas.tapSFXList = new List<AudioClip> { new AudioClip("tapSFX1"), new AudioClip("tapSFX2") };
        // Made here under the canvas, so that carScrollView, asked for later, nests under this
        // CarPage through Layout.
        Make("CarPage", canvasObject.transform, typeof(CarPageManager)).GetComponent<CarPageManager>().player = player;
        Make("CharacterPage", canvasObject.transform, typeof(CharacterPageManager));
        Make("SettingPage", canvasObject.transform, typeof(SettingPageController));
        // Fill adds a component only where a field's type asks for one. Objects reached by name or
        // through GameObject fields get their text or image here, before the canvas is filled.
        foreach (string n in new[] { "smallScore", "smallBestScore", "coinLabel", "ScoreMultiplierLabel", "ScoreMultiplierLabelAnimation" })
            Get(n, canvasObject.transform).AddComponent<TextMeshProUGUI>();
        foreach (string n in new[] { "CarButtonImage", "ScoreMultiplierProgress", "WatchAdsToContinueButton" })
            Get(n, canvasObject.transform).AddComponent<Image>();
        Fill(canvas, canvasObject.transform);
        // Initial readings, written after Fill has made the objects.
        canvas.ScoreTMP.text = "0";
        named["ScoreMultiplierLabel"].GetComponent<TextMeshProUGUI>().text = "x1";
        canvas.ScoreMultiplierMaxTMP.text = "MAX";

        // The bridge block and what it makes.
        GameObject bridge = Prefab("Bridge", typeof(BridgeController), typeof(AudioSource), typeof(MeshRenderer), typeof(Rigidbody), typeof(ParticleSystem));
        var bridgeController = bridge.GetComponent<BridgeController>();
        // The particle system on the bridge itself, set before Fill so it is kept.
        bridgeController.tapBridgeParticle = bridge.GetComponent<ParticleSystem>();
        bridgeController.SmallStarPrefab = Prefab("SmallStar", typeof(SpriteRenderer));
        bridgeController.warningSignPrefab = Prefab("WarningSign");
        Fill(bridgeController, bridge.transform);

        GameObject coin = Prefab("Coin");
        var bars = new List<GameObject>();
        Vector3 barPosition = Vector3.zero;
        // Forty bars are premade, each turned and placed as traced at BarSteps, with a child named
        // Bar.
        for (int i = 0; i < 40; i++)
        {
            GameObject bar = Make("Bar" + i, null, typeof(BarController));
            bar.transform.position = barPosition;
            bar.transform.eulerAngles = new Vector3(0, BarRotations[i % BarRotations.Length], 0);
            // Stretched three times along the bar's local x.
            bar.transform.localScale = new Vector3(3, 1, 1);
            bar.GetComponent<BarController>().coinPrefab = coin;
            bar.GetComponent<BarController>().canvas = canvas;
            Make("Bar", bar.transform);
            bars.Add(bar);
            barPosition += BarSteps[i % BarSteps.Length];
        }

        GameObject car = Make("Car", null, typeof(CarClass));
        car.layer = 10;
        car.GetComponent<CarClass>().nextCarLevelRequirement = CarRequirement;
        GameObject character = Make("Character", null, typeof(CharacterClass));
        character.GetComponent<CharacterClass>().nextCrownRequirement = CrownRequirement;

        game.canvas = canvas;
        game.mainCamera = mainCamera.GetComponent<CameraController>();
        game.currentCar = car.GetComponent<CarClass>();
        game.currentCharacter = character.GetComponent<CharacterClass>();
        // The i-th enum name gets the enum value i.
        game.carPrefabs = cars.Select((n, i) => { GameObject p = Prefab(n, typeof(CarClass)); p.GetComponent<CarClass>().carType = (CarClass.CarType)i; return p; }).ToList();
        game.characterPrefabs = characters.Select((n, i) => { GameObject p = Prefab(n, typeof(CharacterClass)); p.GetComponent<CharacterClass>().charType = (CharacterClass.CharacterType)i; return p; }).ToList();
        game.bridgePrefab = bridge;
        game.bridgeMaterials = new List<Material> { new Material("car game"), new Material("TI Silver Mine"), new Material("TI Gold Rose") };
        game.bars = bars;
        game.wallThickness = WallThickness;
        // Filled last and with no parent, so any GameManager field still empty becomes a root
        // object.
        Fill(game, null);

        foreach (string[] caption in Captions.Split(';').Select(c => c.Split(':')))
            (named[caption[0]].GetComponent<Text>() ?? named[caption[0]].AddComponent<Text>()).text = caption[1];
        // Switched off only after every object is built and captioned. Each name listed must
        // already be in named.
        foreach (string n in Hidden.Split(' ')) named[n].SetActive(false);
    }
}
