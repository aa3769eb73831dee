/*
 * Plays the game end to end through the engine as a player would. Each test starts a Player,
 * clicks objects named by slash-separated scene paths, taps or holds tiles, presses Escape and
 * lets frames pass with Wait or Engine.Step, then checks texts, positions, audio and saved data.
 * Show returns the screen as text in which each shown element appears as its path, a colon and its
 * text, so assertions search it with Contains. Game state sits in statics such as
 * GameController.Instance, PlayerController.Data and MovementController.speed. A new Player given
 * an earlier SaveFolder shows what the next start loads.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test for each thing the game does, run from the example host as a player would.
/// </summary>
public class PlayTests
{
    /// <summary>
    /// Looks the object up by path and reads its Text. A path that finds nothing gives null, as row
    /// 20 does below, and the call then throws rather than failing an assertion.
    /// </summary>
    static string TextAt(string path) => Host.Find(path).GetComponent<Text>().text;
    /// <summary>
    /// The AudioSource on the game controller that plays the round's song; tests read its
    /// isPlaying, clip and pitch.
    /// </summary>
    static AudioSource GameAudio => GameController.Instance.GetComponent<AudioSource>();
    /// <summary>
    /// True while any AudioSource on the menu player is playing; a tab click and the song 0 hold
    /// both start it.
    /// </summary>
    static bool MelodyPlays => ScreenController.MenuPlayer.GetComponents<AudioSource>().Any(a => a.isPlaying);
    /// <summary>
    /// Text for a key in the current language, so checks of localised labels hold whichever
    /// language is set.
    /// </summary>
    static string L(string key) => SmartLocalization.LanguageManager.Instance.GetTextValue(key);
    /// <summary>
    /// Path of the cloned end-of-round dialog, which the lose, win and challenge tests all read.
    /// </summary>
    const string DIALOG = "GameCanvas/Dialog(Clone)";

    [Fact]
    public void StartShowsTopBarSongRowsChallengeAndSettings()
    {
        Player p = new Player();
        string screen = p.Show();
        Assert.Contains("TopCanvas/TopBar/Level: 1", screen);
        Assert.Contains("TopCanvas/TopBar/Keys: 0", screen);
        Assert.Contains(Player.Row(0) + "/Title: " + PlayerController.songData.songsList[0].title, screen);
        Assert.Contains(Player.Row(0) + "/Button/Text: " + L("PLAY"), screen);
        // Row 3 is for sale: its Author text shows the price of 10 keys and its button reads BUY,
        // the price the buying test spends.
        Assert.Contains(Player.Row(3) + "/Author:  × 10", screen);
        Assert.Contains(Player.Row(3) + "/Button/Text: " + L("BUY"), screen);
        // Row 19, the last one, is locked and numbered 20, counting from one. Find gives null for
        // row 20, so the menu lists twenty songs.
        Assert.Contains(Player.Row(19) + "/Button/Text: " + L("LOCK"), screen);
        Assert.Contains(Player.Row(19) + "/Number: 20", screen);
        Assert.Null(Host.Find(Player.Row(20)));
        Assert.Equal(L("BEST"), TextAt("MenuCanvas/ChallengeTab/ChallengeDialog/Middle/TopLine"));
        Assert.Equal(L("TILES_SEC"), TextAt("MenuCanvas/ChallengeTab/ChallengeDialog/Middle/BottomLine"));
        Assert.Equal(L("CHALLENGE"), TextAt("MenuCanvas/ChallengeTab/ChallengeDialog/DialogButton/Text"));
        // The challenge best is 0 before any challenge round.
        Assert.Equal("0", TextAt("MenuCanvas/ChallengeTab/ChallengeDialog/Middle/MiddleLine"));
        Assert.NotNull(Host.Find("MenuCanvas/SettingsTab/Content/SoundsButton"));
        // The menu background is already drifting; the background test checks that it stops for a
        // song.
        Assert.True(Player.BackgroundMoves(10));
    }

    [Fact]
    public void TabButtonsSlideTheTabsAndPlayTheMenuMelody()
    {
        Player p = new Player();
        // Silent before any click; a tab button starts the menu melody.
        Assert.False(MelodyPlays);
        Assert.True(p.Click("MenuCanvas/ChallengeTabButton"));
        Assert.True(MelodyPlays);
        // One second lets the slide finish. After it the chosen tab sits at x 0 and the music tab
        // at x -1280, both checked to three decimals.
        p.Wait(1);
        Assert.Equal(0, Host.Find("MenuCanvas/ChallengeTab").transform.localPosition.x, 3);
        Assert.Equal(-1280, Host.Find("MenuCanvas/MusicTab").transform.localPosition.x, 3);
        Assert.True(p.Click("MenuCanvas/SettingsTabButton"));
        p.Wait(1);
        Assert.Equal(0, Host.Find("MenuCanvas/SettingsTab").transform.localPosition.x, 3);
        Assert.Contains("MenuCanvas/SettingsTab/Content/SoundsButton", p.Show());
    }

    [Fact]
    public void BuyingASongTakesItsPriceOrFlashesThePriceRed()
    {
        Player p = new Player();
        Text price = Host.Find(Player.Row(3) + "/Author").GetComponent<Text>();
        // With 0 keys the click is handled but buys nothing, so keys stay 0 and the price flashes
        // instead.
        Assert.True(p.Click(Player.Row(3) + "/Button"));
        Assert.Equal(0, PlayerController.Data.keys);
        p.Wait(0.2f);
        // At 0.2 seconds the price text is red, with green below 0.3. It is back to BLUE_LIGHT 1.2
        // seconds later.
        Assert.True(price.color.g < 0.3f);
        p.Wait(1.2f);
        Assert.Equal(Colors.getColor(Colors.BLUE_LIGHT), price.color);

        PlayerController.Data.keys = 12;
        // With 12 keys, the price of 10 leaves 2. The button turns to PLAY and the top bar shows
        // 2.
        Assert.True(p.Click(Player.Row(3) + "/Button"));
        Assert.Equal(2, PlayerController.Data.keys);
        Assert.Equal(L("PLAY"), TextAt(Player.Row(3) + "/Button/Text"));
        Assert.Equal("2", TextAt("TopCanvas/TopBar/Keys"));
        // A new Player on the same SaveFolder must still find row 3 unlocked.
        new Player(p.SaveFolder);
        Assert.False(PlayerController.Data.levelScores[3].locked);
    }

    [Fact]
    public void TappingTilesScoresAndSpeedsTheSongUp()
    {
        Player p = new Player();
        // Clicking row 1's button opens song 1, showing its title and a best score of 0.
        Assert.True(p.Click(Player.Row(1) + "/Button"));
        Assert.Equal(PlayerController.songData.songsList[1].title, TextAt("GameCanvas/Info"));
        Assert.Equal(L("BEST_SCORE") + ": 0", TextAt("GameCanvas/Info/Best"));
        // The tile with ID -1 is the start tile; tapping it sets the tiles moving.
        p.TapTile(Player.Tiles().First(c => c.ID == -1));
        Assert.True(GameController.Instance.movementController.playing);
        // Speed is read at the start so that the later check shows play has sped the song up. The
        // music's pitch must also end above 1.
        float startSpeed = MovementController.speed;
        p.PlayThrough(3);
        Assert.True(GameController.Instance.currentScore >= 10);
        Assert.Equal(GameController.Instance.currentScore.ToString(), TextAt("GameCanvas/Top/Score"));
        Assert.True(MovementController.speed > startSpeed);
        Assert.True(GameAudio.isPlaying);
        // Row 1 plays the clip named Song1.
        Assert.Equal("Song1", GameAudio.clip.name);
        Assert.True(GameAudio.pitch > 1);
    }

    [Fact]
    public void Song0HoldScoresWhileHeldAndPlaysThroughTheMelodyPlayer()
    {
        Player p = new Player();
        p.StartSong(0);
        // A hold tile not yet pressed whose pixel y, as PixelOf gives it, is below 1000.
        Cube Hold() => Player.Tiles().FirstOrDefault(c => c.isHold && !c.wasClicked && Player.PixelOf(c).y < 1000);
        // Plays on until such a hold has come on screen.
        p.PlayThrough(60, () => Hold() != null);
        Cube hold = Hold();
        float score = GameController.Instance.currentScore;
        Vector3 at = Player.PixelOf(hold);
        // The finger goes down 420 pixels lower than PixelOf's point for the hold. One Engine.Step
        // makes Input see the finger appear where there was none, which counts as mouse-down and a
        // touch that has begun.
        Input.SetFinger(new Vector2(at.x, at.y - 420));
        Engine.Step();
        Assert.True(MelodyPlays);
        // The finger is held for 1.5 seconds. Lifting it and stepping once more then gives a
        // mouse-up and an ended touch.
        p.Wait(1.5f);
        Input.SetFinger(null);
        Engine.Step();
        int length = GameController.Instance.currentSong.tileRows[hold.IDtileRow].length;
        // For a hold of length 4, the expected score is the score before the press plus 5.
        Assert.Equal(score + 1 + (length - 1) + 1, GameController.Instance.currentScore);
        // The melody player was playing during the hold, and the round's own AudioSource is silent
        // after the release.
        Assert.False(GameAudio.isPlaying);
        // No tile other than a hold is left showing its circle sprite.
        Assert.DoesNotContain(Player.Tiles(), c => !c.isHold && c.circleSprite.gameObject.activeSelf);
    }

    [Fact]
    public void ATapBesideTheTilesEndsTheRoundInTheLoseDialog()
    {
        Player p = new Player();
        p.StartSong(1);
        p.PlayThrough(2);
        // A tap just above a row's top edge low on the screen falls in the forgiven foot of the row above.
        float row = ScreenController.cameraHeight / 4;
        // Low tiles have their top edge between one and 1.9 rows below the centre, a row being a
        // quarter of the camera height. With a camera height of 8 a row is 2, so the edge lies
        // between -2 and -3.8.
        bool Low(Cube c) => c.getTopEdgePositionY() < -row && c.getTopEdgePositionY() > -1.9f * row;
        p.PlayThrough(5, () => Player.Tiles().Any(Low));
        // The tap point sits 5% of a row above that top edge.
        float y = Player.Tiles().First(Low).getTopEdgePositionY() + 0.05f * row;
        // Picks the first of the column centres at -1.5, -0.5, 0.5 and 1.5 quarter-widths of the
        // camera where no tile covers the tap point, so the tap touches no tile.
        float x = new[] { -1.5f, -0.5f, 0.5f, 1.5f }.Select(column => column * ScreenController.cameraWidth / 4).First(cx => !Player.Tiles()
            .Any(c => System.Math.Abs(c.t.position.x - cx) < c.t.localScale.x / 2 && System.Math.Abs(c.t.position.y - y) < c.t.localScale.y / 2));
        Vector3 edge = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
        p.Hold(edge.x, edge.y, 0);
        // The stray tap is forgiven and play goes on.
        Assert.True(GameController.Instance.movementController.playing);
        Cube next = Player.Tiles().First(c => c.ID >= 0 && !c.wasClicked);
        Vector3 at = Player.PixelOf(next);
        // Adding half of the 1080-pixel width, wrapped with %, moves the tap two columns away from
        // the next tile, so it misses: a tile at x 135 gets a tap at 675.
        p.Hold((at.x + Screen.width / 2) % Screen.width, at.y, 0);
        // This miss stops play, and the wait lets the lose dialog appear.
        Assert.False(GameController.Instance.movementController.playing);
        p.Wait(2);
        string screen = p.Show();
        Assert.Contains(DIALOG + "/Header/HeaderText: " + L("GAME_OVER"), screen);
        Assert.Contains(DIALOG + "/Middle/MiddleLine: " + GameController.Instance.currentScore, screen);
        Assert.Contains(DIALOG + "/Middle/BottomLine: " + L("BEST"), screen);
        // The game-over header keeps white text, and the dialog has a Stars line.
        Assert.Equal(Colors.getColor(Colors.WHITE), Host.Find(DIALOG + "/Header/HeaderText").GetComponent<Text>().color);
        Assert.Contains(DIALOG + "/Stars:", screen);
    }

    [Fact]
    public void ATileLeftToSlideOffScrollsBackAndEndsTheRound()
    {
        Player p = new Player();
        p.StartSong(1);
        // With no taps, this steps at most 300 frames until speed turns negative, which is the
        // scroll back.
        for (int i = 0; i < 300 && MovementController.speed > 0; i++) Engine.Step();
        Assert.True(MovementController.speed < 0);
        // Play still counts as going on during the scroll back; the lose dialog follows within 2
        // seconds.
        Assert.True(GameController.Instance.movementController.playing);
        p.Wait(2);
        Assert.Contains(DIALOG + "/Header/HeaderText: " + L("GAME_OVER"), p.Show());
    }

    [Fact]
    public void ASongPlayedThroughAddsRewardsLevelsUpAndWins()
    {
        Player p = new Player();
        p.StartSong(0);
        p.PlayThrough();
        // Afterwards keys exceed 50, and one second on, the saved stars, crowns, level and best
        // score show the rewards.
        Assert.True(PlayerController.Data.keys > 50);
        p.Wait(1);
        Assert.Equal(6, PlayerController.Data.levelScores[0].starCount);
        Assert.Equal(3, PlayerController.Data.stars);
        Assert.Equal(3, PlayerController.Data.crowns);
        Assert.True(PlayerController.Data.level > 1);
        // The song's saved best equals the round's score.
        Assert.Equal(GameController.Instance.currentScore, PlayerController.Data.levelScores[0].scoreCount);
        string screen = p.Show();
        // The progress dialog shows the level-up and the top bar the new XP. Closing the dialog
        // with BackButton then brings the win dialog with MASTERPIECE.
        Assert.Contains("ProgressCanvas/ProgressDialog/XpProgress: " + L("LEVEL_UPGRADE"), screen);
        Assert.Contains("TopCanvas/TopBar/NewXP: +", screen);
        Assert.True(p.Click("ProgressCanvas/ProgressDialog/BackButton"));
        p.Wait(1);
        Assert.Contains(DIALOG + "/Middle/BottomLine: " + L("MASTERPIECE"), p.Show());
    }

    [Fact]
    public void RestartPlaysAgainAndQuitGoesBackToTheMenu()
    {
        Player p = new Player();
        p.StartSong(1);
        // Six seconds with no taps end the round in its dialog.
        p.Wait(6);
        // DialogButton restarts the round: the score is back to 0 and the start tile is back.
        Assert.True(p.Click(DIALOG + "/DialogButton"));
        Assert.Equal(0, GameController.Instance.currentScore);
        Assert.Contains(Player.Tiles(), c => c.ID == -1);
        p.TapTile(Player.Tiles().First(c => c.ID == -1));
        // Another six idle seconds end the second round. ExitButton then goes back to the menu and
        // deactivates the game controller's object.
        p.Wait(6);
        Assert.True(p.Click(DIALOG + "/ExitButton"));
        p.Wait(1);
        Assert.False(GameController.Instance.gameObject.activeSelf);
        Assert.Contains(Player.Row(0) + "/Button/Text", p.Show());
    }

    [Fact]
    public void EscapePausesTheRoundAndResumeGoesOn()
    {
        Player p = new Player();
        p.StartSong(1);
        p.PlayThrough(1);
        float speed = MovementController.speed;
        // Escape pauses: speed drops to 0 and the song stops.
        p.Key(KeyCode.Escape);
        Assert.Equal(0, MovementController.speed);
        Assert.False(GameAudio.isPlaying);
        // A tile's position must not change across 2 seconds of pause.
        Vector3 tile = Player.Tiles()[1].t.position;
        p.Wait(2);
        Assert.Equal(tile, Player.Tiles()[1].t.position);
        Assert.True(p.Click("GameCanvas/PauseDialog/ResumeButton"));
        // Resume puts back exactly the speed held before the pause.
        Assert.Equal(speed, MovementController.speed);
        Assert.True(GameAudio.isPlaying);
        p.Key(KeyCode.Escape);
        // From a second pause, MenuButton leaves for the Menu object, which is active again.
        Assert.True(p.Click("GameCanvas/PauseDialog/MenuButton"));
        Assert.True(Host.Find("Menu").activeSelf);
    }

    [Fact]
    public void TheChallengeSpeedsUpScoresItsSpeedAndShowsTheBest()
    {
        Player p = new Player();
        // Opens the challenge tab and waits for its slide before pressing its button, which starts
        // song 20.
        p.Click("MenuCanvas/ChallengeTabButton");
        p.Wait(1);
        Assert.True(p.Click("MenuCanvas/ChallengeTab/ChallengeDialog/DialogButton"));
        Assert.Equal(20, GameController.Instance.currentSong.ID);
        // TopLine's position in the round's dialog is kept, to check later that showing the win
        // dialog does not move it.
        Vector3 topLineAt = Host.Find(DIALOG + "/Middle/TopLine").transform.localPosition;
        p.TapTile(Player.Tiles().First(c => c.ID == -1));
        p.PlayThrough(20);
        // The challenge score after PlayThrough(20) must be above 4.5, a bound that need not be a
        // whole number.
        Assert.True(GameController.Instance.currentScore > 4.5f);
        float score = GameController.Instance.currentScore;
        // Ten idle seconds end the round. The score becomes song 20's saved best and is shown
        // under a white GAME_OVER header.
        p.Wait(10);
        Assert.Equal(score, PlayerController.Data.levelScores[20].scoreCount);
        Assert.Contains(DIALOG + "/Middle/MiddleLine: " + score, p.Show());
        Assert.Equal(L("GAME_OVER"), TextAt(DIALOG + "/Header/HeaderText"));
        Assert.Equal(Colors.getColor(Colors.WHITE), Host.Find(DIALOG + "/Header/HeaderText").GetComponent<Text>().color);
        GameController.Instance.showWinDialog();
        Assert.Equal(topLineAt, Host.Find(DIALOG + "/Middle/TopLine").transform.localPosition);
    }

    [Fact]
    public void SoundsOffSilencesAndTheLanguageSwitchChangesTexts()
    {
        Player p = new Player();
        // Sounds off is saved in Data.sounds. Once it is off, neither the menu melody nor the
        // round's song plays.
        Assert.True(p.Click("MenuCanvas/SettingsTab/Content/SoundsButton"));
        Assert.False(PlayerController.Data.sounds);
        p.Click("MenuCanvas/SettingsTabButton");
        p.StartSong(1);
        p.PlayThrough(2);
        Assert.False(MelodyPlays || GameAudio.isPlaying);
        p.Key(KeyCode.Escape);
        p.Click("GameCanvas/PauseDialog/MenuButton");

        HashSet<string> playWords = new HashSet<string>();
        // There are six languages. Each press of RightButton moves lang on by one, each language
        // shows a different word for PLAY, and the first press shows the flag-de sprite.
        for (int lang = 0; lang < 6; lang++)
        {
            Assert.Equal(lang, PlayerController.Data.lang);
            playWords.Add(TextAt(Player.Row(0) + "/Button/Text"));
            Assert.True(p.Click("MenuCanvas/SettingsTab/Language/RightButton"));
            p.Wait(0.3f);
            if (lang == 0) Assert.Equal("flag-de", Host.Find("MenuCanvas/SettingsTab/Language/Flag").GetComponent<Image>().sprite.name);
        }
        Assert.Equal(6, playWords.Count);
        // Six presses wrap lang back to 0, and LeftButton from 0 wraps it to 5.
        Assert.Equal(0, PlayerController.Data.lang);
        p.Click("MenuCanvas/SettingsTab/Language/LeftButton");
        Assert.Equal(5, PlayerController.Data.lang);

        // About and Instructions each set the settings title, and BackButton hides the About
        // panel.
        Assert.True(p.Click("MenuCanvas/SettingsTab/Content/AboutButton"));
        Assert.Equal(L("ABOUT"), TextAt("MenuCanvas/SettingsTab/Top/Title"));
        Assert.True(Host.Find("MenuCanvas/SettingsTab/About").activeInHierarchy);
        Assert.True(p.Click("MenuCanvas/SettingsTab/BackButton"));
        Assert.False(Host.Find("MenuCanvas/SettingsTab/About").activeInHierarchy);
        Assert.True(p.Click("MenuCanvas/SettingsTab/Content/InstructionsButton"));
        Assert.Equal(L("INSTRUCTIONS"), TextAt("MenuCanvas/SettingsTab/Top/Title"));
    }

    [Fact]
    public void TheProgressDialogShowsLevelXpKeysAndNextSong()
    {
        Player p = new Player();
        // With 25 xp, the dialog shows 25 over the first level's threshold.
        PlayerController.Data.xp = 25;
        Assert.True(p.Click("TopCanvas/TopBar/LevelButton"));
        p.Wait(0.5f);
        string screen = p.Show();
        Assert.Contains("ProgressCanvas/ProgressDialog/Level: 1", screen);
        Assert.Contains("ProgressCanvas/ProgressDialog/XpProgress: 25/" + PlayerController.xpLevels[0], screen);
        Assert.Contains("ProgressCanvas/ProgressDialog/KeysForLevelUp/Keys: x " + PlayerController.keysForLevelUp, screen);
        int next = PlayerController.PlayerInstance.getNextSongID();
        Assert.Contains("ProgressCanvas/ProgressDialog/NextSong/Name: " + PlayerController.songData.songsList[next].title, screen);
        // The filled bar's half width must be 300 × xp / threshold, checked to two decimals. With
        // a threshold of 100 that is 75, a sizeDelta.x of 150.
        Assert.Equal(300 * 25f / PlayerController.xpLevels[0], Host.Find("ProgressCanvas/ProgressDialog/BarHolder/Bar/LevelIndicator/Filled").GetComponent<RectTransform>().sizeDelta.x / 2, 2);
        Assert.True(p.Click("ProgressCanvas/ProgressDialog/BackButton"));
        p.Wait(0.5f);
        Assert.False(Host.Find("ProgressCanvas/ProgressDialog").activeSelf);
        // Escape closes a reopened progress dialog instead of quitting.
        p.Click("TopCanvas/TopBar/LevelButton");
        p.Key(KeyCode.Escape);
        p.Wait(0.5f);
        Assert.False(Host.Find("ProgressCanvas/ProgressDialog").activeSelf);
        Assert.False(p.Quit);
    }

    [Fact]
    public void EscapeInTheMenuSavesAndQuitsAndTheNextStartLoadsIt()
    {
        Player p = new Player();
        // Escape in the menu quits and writes player.json into the save folder.
        PlayerController.Data.keys = 7;
        PlayerController.Data.lang = 2;
        PlayerController.Data.levelScores[4].scoreCount = 33;
        p.Key(KeyCode.Escape);
        Assert.True(p.Quit);
        Assert.True(File.Exists(Path.Combine(p.SaveFolder, "player.json")));

        // A new Player on that folder reads back the keys and the song 4 score, and the top bar
        // shows 7.
        Player again = new Player(p.SaveFolder);
        Assert.Equal(7, PlayerController.Data.keys);
        Assert.Equal(33, PlayerController.Data.levelScores[4].scoreCount);
        Assert.Equal("7", TextAt("TopCanvas/TopBar/Keys"));
        // With lang 2 loaded, the row 0 label is the localised PLAY word, not Play.
        Assert.Equal(L("PLAY"), TextAt(Player.Row(0) + "/Button/Text"));
        Assert.NotEqual("Play", TextAt(Player.Row(0) + "/Button/Text"));
    }

    [Fact]
    public void TheAutoplayerPlaysASongThrough()
    {
        Player p = new Player();
        Assert.True(p.Click(Player.Row(1) + "/Button"));
        // Run takes a text command and returns null for autoplay on.
        Assert.Null(p.Run("autoplay on"));
        p.TapTile(Player.Tiles().First(c => c.ID == -1));
        // At most 120 × 60 = 7200 steps, which is 120 seconds at the fixed 1/60-second deltaTime,
        // until play stops.
        for (int i = 0; i < 120 * 60 && GameController.Instance.movementController.playing; i++) Engine.Step();
        Assert.False(GameController.Instance.movementController.playing);
        // The autoplayer must score at least one point per tile of song 1 and leave Engine.Errors
        // empty.
        Assert.True(GameController.Instance.currentScore >= PlayerController.songData.songsList[1].numberOfTiles);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheBackgroundDriftsInTheMenuAndReturnsToTheCentreForASong()
    {
        // Right after Scene.Build the background is on layer 9, and one Engine.Step moves it to
        // layer 0.
        Scene.Build();
        Assert.Equal(9, Host.Find("Background").layer);
        Engine.Step();
        Assert.Equal(0, Host.Find("Background").layer);
        Player host = new Player();
        Transform plane = Host.Find("Background/Plane").transform;
        Assert.True(Player.BackgroundMoves(10));
        host.Click(Player.Row(0) + "/Button");
        // 4.1 seconds after a song starts, the plane rests at (0, 0, 11) and no longer drifts.
        host.Wait(4.1f);
        Assert.Equal(new Vector3(0, 0, 11), plane.position);
        Assert.False(Player.BackgroundMoves(6));
        Assert.Equal(new Vector3(0, 0, 11), plane.position);
    }

    [Fact]
    public void TheBackdropIsResizedToTheScreen()
    {
        new Player();
        // 1920 is Screen.height, the long side of the 1080 by 1920 portrait screen, so the
        // backdrop is sized along it.
        Assert.Equal(1920, Host.Find("MenuCanvas/Backdrop").GetComponent<RectTransform>().sizeDelta.x);
    }
}
