/*
 * Builds the whole game scene in code between Engine.BeginScene and Engine.EndScene: the camera,
 * the player and screen controllers, the top bar, the progress dialog, the menu with its three
 * tabs, the inactive prefabs and the inactive game screen. Small helpers create each object with a
 * local position and size, then add a Text, Image or Button, or wire a star row, a dialog or the
 * tile template. Build is therefore one long list of placements in canvas units of a 1080 by 1920
 * screen. A listener that points at a controller is added only once that controller exists, and
 * one SongData asset is shared by PlayerController and GameController.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The game's scene, built in code as the engine's editor would have it: objects, the game's
/// components on them, their inspector fields and the buttons' listeners. Components are added in
/// the order their Awake and OnEnable need: PlayerController and ScreenController first.
/// </summary>
public static class Scene
{
    static Sprite Art(string name) => new Sprite { name = name };

    static GameObject Make(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 100, bool active = true)
    {
        // Each object is parented with worldPositionStays false, so x and y are local to the
        // parent, and a null parent makes a root object. The object is set active or inactive only
        // after its place and size are set. Every later helper goes through here, and the size is
        // written through the object's RectTransform.
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(w, h);
        go.SetActive(active);
        return go;
    }

    static RectTransform Rect(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 100) =>
        Make(name, parent, x, y, w, h).GetComponent<RectTransform>();

    static Text Label(string name, Transform parent, string text = "", float x = 0, float y = 0)
    {
        Text label = Make(name, parent, x, y).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Image Picture(string name, Transform parent, string sprite = null, float x = 0, float y = 0)
    {
        Image image = Make(name, parent, x, y).AddComponent<Image>();
        image.sprite = sprite == null ? null : Art(sprite);
        return image;
    }

    /// <summary>A button with an Image and, as child 0, its label.</summary>
    static Button Press(string name, Transform parent, string label, UnityAction onClick = null, float x = 0, float y = 0)
    {
        // The Text label is added right after the Button, before any other child, so GetChild(0)
        // on a pressed button finds it, as the list entry and the sounds button rely on.
        Button button = Picture(name, parent, "button", x, y).gameObject.AddComponent<Button>();
        Label("Text", button.transform, label);
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    static StarCrownGraphicsSetter Stars(GameObject on, Transform holderParent, float y = 0)
    {
        StarCrownGraphicsSetter setter = on.AddComponent<StarCrownGraphicsSetter>();
        // The holder goes under holderParent, which need not be the object carrying the setter;
        // the game screen puts the setter on Game and the holder on GameCanvas. The three stars
        // sit at x -100, 0 and 100 and all start with the off sprite.
        setter.starHolder = Make("Stars", holderParent, 0, y, 300, 100);
        for (int i = 0; i < 3; i++) Picture("Star" + i, setter.starHolder.transform, "starOff", (i - 1) * 100);
        setter.onStarSprite = Art("starOn");
        setter.offStarSprite = Art("starOff");
        setter.onCrownSprite = Art("crownOn");
        setter.offCrownSprite = Art("crownOff");
        return setter;
    }

    /// <summary>The result/challenge dialog, once in the challenge tab and once as GameController's prefab.</summary>
    static CommonDialog Dialog(string name, Transform parent)
    {
        GameObject go = Make(name, parent, 0, 0, 980, 980);
        go.AddComponent<Canvas>();
        // The star row is added before CommonDialog, and it sits 250 units above the dialog's
        // centre.
        Stars(go, go.transform, 250);
        CommonDialog dialog = go.AddComponent<CommonDialog>();
        dialog.header = Picture("Header", go.transform);
        dialog.headerText = Label("HeaderText", dialog.header.transform);
        dialog.logo = Picture("Logo", go.transform);
        dialog.middleContentRect = Rect("Middle", go.transform);
        dialog.topLine = Label("TopLine", dialog.middleContentRect);
        dialog.middleLine = Label("MiddleLine", dialog.middleContentRect);
        dialog.bottomLine = Label("BottomLine", dialog.middleContentRect);
        dialog.dialogButton = Press("DialogButton", go.transform, "");
        dialog.exitButton = Press("ExitButton", go.transform, "");
        dialog.challengeLogoSprite = Art("challengeLogo");
        dialog.winLogoSprite = Art("winLogo");
        dialog.orangeTop = Art("orangeTop");
        dialog.blueTop = Art("blueTop");
        dialog.blueBtn = Art("blueButton");
        dialog.orangeBtn = Art("orangeButton");
        return dialog;
    }

    static Cube TileTemplate(Transform parent)
    {
        GameObject tile = Make("Tile", parent, 100, 100);
        GameObject quad = Make("Cube", tile.transform);
        // Host.Show lists a Cube as a tile only if it carries this tag, so clones that lose it
        // would not be printed.
        quad.tag = "pianotile";
        quad.AddComponent<MeshRenderer>();
        quad.AddComponent<MeshFilter>();
        quad.AddComponent<BoxCollider>();
        Cube cube = quad.AddComponent<Cube>();
        cube.circleSprite = Make("Circle", quad.transform).GetComponent<RectTransform>();
        cube.circleSprite.localScale = new Vector3(0.5f, 0.5f, 1);
        cube.gradientSprite = Make("Gradient", quad.transform).GetComponent<RectTransform>();
        cube.gradientBottomSprite = Make("GradientBottom", quad.transform).GetComponent<RectTransform>();
        foreach (RectTransform sprite in new[] { cube.circleSprite, cube.gradientSprite, cube.gradientBottomSprite })
            sprite.gameObject.AddComponent<SpriteRenderer>();
        cube.root = tile.GetComponent<RectTransform>();
        tile.AddComponent<Tile>().quad = cube;
        return cube;
    }

    /// <summary>Builds the scene and wakes it; the first frame then runs the Starts.</summary>
    public static void Build()
    {
        // Both statics are cleared before a new scene begins, so nothing from an earlier Build
        // stays reachable through them.
        MenuController.Instance = null;
        GameController.Instance = null;
        Engine.BeginScene();
        // This one asset goes to PlayerController at 292 and to GameController at 439.
        SongData songs = Resources.Load<SongData>("SongData");

        GameObject camera = Make("Main Camera", null);
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        // ScreenController reads this size as a view 5 × 2 = 10 world units high; for a 1080 by
        // 1920 screen (aspect 0.5625) it is 5.625 units wide.
        camera.AddComponent<Camera>().orthographicSize = 5;

        // Player is the first object with a script, matching the summary's rule that
        // PlayerController wakes before the rest.
        Make("Player", null).AddComponent<PlayerController>().songDataAsset = songs;

        GameObject background = Make("Background", null);
        BackgroundController backgroundController = background.AddComponent<BackgroundController>();
        backgroundController.plane = Make("Plane", background.transform);
        // With the camera at z -10, the plane lies 21 units in front of it, and its 16 by 16 scale
        // is larger than the 10-unit-high view.
        backgroundController.plane.transform.localPosition = new Vector3(0, 0, 11);
        backgroundController.plane.transform.localScale = new Vector3(16, 16, 1);
        backgroundController.particles = Make("Particles", background.transform).AddComponent<ParticleSystem>();

        ScreenController screen = Make("Screen", null).AddComponent<ScreenController>();
        // ScreenController's Awake calls backgroundController, so the background is built above
        // this line.
        screen.backgroundController = backgroundController;

        GameObject melody = Make("MenuPlayer", null);
        for (int i = 0; i < 4; i++) melody.AddComponent<AudioSource>();
        screen.menuPlayer = melody.AddComponent<ButtonMelodyPlayer>();
        // Range(1, 5) yields 1 to 5, so five clips Piano1..Piano5 are shared by the four
        // AudioSources added above.
        screen.menuPlayer.audioClips = Enumerable.Range(1, 5).Select(i => Resources.Load<AudioClip>("Audio/Piano" + i)).ToList();

        // The top bar, over both screens.
        GameObject topCanvas = Make("TopCanvas", null, 0, 0, 1080, 1920);
        topCanvas.AddComponent<Canvas>();
        // The bar's centre is at 880 with a height of 160, spanning 800..960 under a canvas top
        // edge of 960. TopCanvasController hides it at 880 + 300 = 1180, past the y < 1000 that
        // Host.Show counts as on screen.
        GameObject bar = Make("TopBar", topCanvas.transform, 0, 880, 1080, 160);
        TopCanvasController top = bar.AddComponent<TopCanvasController>();
        screen.topCanvasController = top;
        top.levelText = Label("Level", bar.transform, "", -420);
        top.xpText = Label("XP", bar.transform, "", -240);
        top.keysText = Label("Keys", bar.transform, "", 0);
        top.starsText = Label("Stars", bar.transform, "", 200);
        top.crownsText = Label("Crowns", bar.transform, "", 400);
        // The order of names follows TopCanvasController.newTexts: XP 0, crowns 1, stars 2, keys
        // 3. Each newX matches the x of its counterpart label, and each "+amount" text sits 60
        // units below it.
        string[] newNames = { "NewXP", "NewCrowns", "NewStars", "NewKeys" };
        float[] newX = { -240, 400, 200, 0 };
        for (int i = 0; i < 4; i++)
        {
            top.newTexts[i] = Label(newNames[i], bar.transform, "", newX[i], -60);
            // The texts start hidden; showNewText activates one when a round adds to it.
            top.newTexts[i].gameObject.SetActive(false);
        }
        Button levelButton = Press("LevelButton", bar.transform, "Progress", null, -420);

        // The progress dialog, over both screens.
        GameObject progressCanvas = Make("ProgressCanvas", null, 0, 0, 1080, 1920);
        progressCanvas.AddComponent<Canvas>();
        // The dim starts inactive, unlike the dialog beside it.
        RectTransform progressDim = Make("Dim", progressCanvas.transform, 0, 0, 1080, 1920, false).GetComponent<RectTransform>();
        GameObject progressGo = Make("ProgressDialog", progressCanvas.transform, 0, 0, 980, 760);
        ProgressDialog progress = progressGo.AddComponent<ProgressDialog>();
        progress.dim = progressDim;
        progress.topBgImage = Picture("TopBackground", progressGo.transform, null, 0, 300);
        progress.blueSpriteBg = Art("blueTop");
        progress.orangeSpriteBg = Art("orangeTop");
        progress.textLevelValue = Label("Level", progressGo.transform, "", 0, 300);
        progress.textXpProgress = Label("XpProgress", progressGo.transform, "", 0, 200);
        RectTransform barHolder = Rect("BarHolder", progressGo.transform, 0, 120, 600, 40);
        RectTransform levelBar = Rect("Bar", barHolder, 0, 0, 600, 40);
        progress.levelIndicator = Rect("LevelIndicator", levelBar, 0, 0, 600, 40);
        Rect("Filled", progress.levelIndicator);
        Rect("Empty", progress.levelIndicator);
        GameObject keysRow = Make("KeysForLevelUp", progressGo.transform, 0, 20);
        progress.textKeysForLevelUp = Label("Keys", keysRow.transform);
        progress.textUpgradeRewards = Label("UpgradeRewards", progressGo.transform, "Level up rewards", 0, 80);
        progress.nextSongUnlockHolder = Make("NextSong", progressGo.transform, 0, -100).transform;
        Label("Caption", progress.nextSongUnlockHolder, "Next song", 0, 40);
        progress.nextSongName = Label("Name", progress.nextSongUnlockHolder);
        progress.backButton = Press("BackButton", progressGo.transform, "", null, 0, -280);

        // The menu.
        GameObject menuCanvas = Make("MenuCanvas", null, 0, 0, 1080, 1920);
        menuCanvas.AddComponent<Canvas>();
        Make("Backdrop", menuCanvas.transform, 0, 0, 1080, 1920).AddComponent<AutoResizerAtStart>();
        RectTransform musicTab = Rect("MusicTab", menuCanvas.transform, 0, 0, 1080, 1600);
        // The content's x of -540 cancels the list entry's 540, so the row lands centred at x 0.
        RectTransform content = Rect("Content", musicTab, -540, 1500, 1080, 1600);
        GameObject row = Make("ListEntry", content, 540, 0, 1080, 200);
        StarCrownGraphicsSetter rowStars = Stars(row, row.transform, 0);
        rowStars.starHolder.transform.localPosition = new Vector3(200, 0, 0);
        // This row is the template the menu is given as listEntryPrefab at 411, and its play
        // button calls this entry's OnPlayClick.
        ListEntry entry = row.AddComponent<ListEntry>();
        entry.number = Label("Number", row.transform, "", -460);
        entry.title = Label("Title", row.transform, "", -200, 30);
        entry.author = Label("Author", row.transform, "", -200, -30);
        entry.button = Press("Button", row.transform, "", entry.OnPlayClick, 400);
        entry.buttonText = entry.button.transform.GetChild(0).GetComponent<Text>();
        entry.keySprite = Make("Key", row.transform, 60);
        entry.lockSprite = Make("Lock", row.transform, 300);
        entry.buttonON = Art("buttonOn");
        entry.buttonOFF = Art("buttonOff");
        entry.buttonUnlock = Art("buttonUnlock");

        // The tabs sit 1280 apart along x. Host.Show drops anything with |x| ≥ 600, so only a tab
        // slid to x 0 is listed.
        RectTransform challengeTab = Rect("ChallengeTab", menuCanvas.transform, 1280, 0, 1080, 1600);
        Dialog("ChallengeDialog", challengeTab);

        RectTransform settingsTab = Rect("SettingsTab", menuCanvas.transform, 2560, 0, 1080, 1600);
        SettingsController settings = settingsTab.gameObject.AddComponent<SettingsController>();
        settings.settingsBackground = Rect("Background", settingsTab, 0, 100, 980, 800);
        settings.top = Rect("Top", settingsTab, 0, 480);
        settings.settingsTitle = Label("Title", settings.top, "Settings");
        settings.content = Rect("Content", settingsTab);
        Button sounds = Press("SoundsButton", settings.content, "Sounds on", settings.OnSoundsClick, 0, 200);
        settings.soundsButton = sounds.image;
        settings.soundsButtonText = sounds.transform.GetChild(0).GetComponent<Text>();
        settings.onButton = Art("soundsOn");
        settings.offButton = Art("soundsOff");
        Press("AboutButton", settings.content, "About", settings.OnAboutClick, 0, 0);
        Press("InstructionsButton", settings.content, "Instructions", settings.OnInstructionsClick, 0, -200);
        settings.languageBackground = Rect("Language", settingsTab, 0, -500, 980, 200);
        settings.langImage = Picture("Flag", settings.languageBackground);
        // The flags follow the same order as PlayerController's language codes, so one lang id
        // 0..5 indexes both.
        settings.langSprite = new[] { "en", "de", "fr", "es", "cs", "pl" }.Select(code => Art("flag-" + code)).ToArray();
        // The lambdas fix the direction: false for the left arrow, true for the right.
        Press("LeftButton", settings.languageBackground, "<", () => settings.OnSwitchLanguageClick(false), -300);
        Press("RightButton", settings.languageBackground, ">", () => settings.OnSwitchLanguageClick(true), 300);
        settings.contentAbout = Rect("About", settingsTab);
        Label("Text", settings.contentAbout, "A game of tapping tiles to music.");
        settings.contentInstructions = Rect("Instructions", settingsTab, 0, -400);
        Label("Text", settings.contentInstructions, "Tap the tiles as they come down; never tap beside them or let one pass.");
        settings.backButton = Press("BackButton", settingsTab, "Back", settings.OnBackButtonClick, 0, -450).GetComponent<RectTransform>();

        GameObject menuGo = Make("Menu", null);
        MenuController menu = menuGo.AddComponent<MenuController>();
        screen.menuController = menu;
        menu.menuCanvas = menuCanvas.transform;
        menu.progressDialog = progress;
        menu.musicTab = musicTab;
        menu.challengeTab = challengeTab;
        menu.settingsTab = settingsTab;
        menu.listEntryPrefabParent = content;
        menu.listEntryPrefab = entry;
        string[] tabNames = { "MusicTabButton", "ChallengeTabButton", "SettingsTabButton" };
        Transform[] tabButtons = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            // The loop variable is copied per pass. A lambda capturing i itself would see 3 after
            // the loop and pass that for every tab.
            int tab = i;
            // The buttons land at x -360, 0 and 360 along the bottom edge at y -880, labelled
            // Music, Challenge and Settings.
            tabButtons[i] = Press(tabNames[i], menuCanvas.transform, tabNames[i].Replace("TabButton", ""), () => menu.OnSelectTabClick(tab), (i - 1) * 360, -880).transform;
        }
        menu.musicTabBtn = tabButtons[0];
        menu.challengeTabBtn = tabButtons[1];
        menu.settingsTabBtn = tabButtons[2];
        // The top bar's level button opens the progress dialog; it is wired here because the menu
        // now exists.
        levelButton.onClick.AddListener(menu.showProgressDialog);

        // Prefabs: active themselves, outside the running scene.
        GameObject prefabs = Make("Prefabs", null, 0, 0, 100, 100, false);
        CommonDialog dialogPrefab = Dialog("Dialog", prefabs.transform);
        Image keyImage = Picture("KeyImage", prefabs.transform, "key");
        keyImage.gameObject.AddComponent<Canvas>();

        // The game screen, inactive until a song starts.
        GameObject gameCanvas = Make("GameCanvas", null, 0, 0, 1080, 1920, false);
        gameCanvas.AddComponent<Canvas>();
        GameObject gameGo = Make("Game", null, 0, 0, 100, 100, false);
        gameGo.AddComponent<AudioSource>();
        // The game's star holder sits at y 1100, above the 1000 limit Host.Show uses for on
        // screen.
        Stars(gameGo, gameCanvas.transform, 1100);
        GameController game = gameGo.AddComponent<GameController>();
        MovementController movement = gameGo.AddComponent<MovementController>();
        screen.gameController = game;
        game.songData = songs;
        game.gameCanvas = gameCanvas.GetComponent<RectTransform>();
        game.dialog = dialogPrefab;
        game.keyOnlyImage = keyImage;
        game.applauseClip = Resources.Load<AudioClip>("Audio/Applause");
        RectTransform scoreHolder = Rect("Top", gameCanvas.transform, 0, 960);
        // The score sits at 960 + 90 = 1050 in canvas units and starts at "0".
        game.scoreText = Label("Score", scoreHolder, "0", 0, 90);
        movement.startText = Label("StartText", gameCanvas.transform, "START");
        movement.infoText = Label("Info", gameCanvas.transform);
        Label("Best", movement.infoText.transform, "", 0, -40);
        // The tile template sits under the inactive Game object, and MovementController gets its
        // Tile as rootTile.
        movement.rootTile = TileTemplate(gameGo.transform).root.GetComponent<Tile>();
        game.dim = Make("Dim", gameCanvas.transform, 0, 0, 1080, 1920, false);
        game.pauseDialog = Rect("PauseDialog", gameCanvas.transform, 0, 0, 800, 600);
        // Rect takes no active flag, so the pause dialog is built active and switched off here.
        game.pauseDialog.gameObject.SetActive(false);
        Label("Title", game.pauseDialog, "Paused", 0, 200);
        // Resume and Menu call GameController's unPause and backToMenu directly.
        Press("ResumeButton", game.pauseDialog, "Resume", game.unPause, 0, 0);
        Press("MenuButton", game.pauseDialog, "Menu", game.backToMenu, 0, -200);

        // The scene is closed only after every field and listener is set; by Build's summary the
        // Starts then run on the first frame.
        Engine.EndScene();
    }
}
