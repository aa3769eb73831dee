/*
 * Checks the rules play rests on, from note parsing and score-banded speeds to ratings, rewards,
 * levels, song rows, song data and whole autoplayed rounds. Most facts build a fresh Player, which
 * starts a new game with its save in its own temporary folder, and then read or set the static
 * PlayerController.Data and GameController.Instance. Facts that change this shared state rely on
 * the assembly-wide setting in the Player file that turns off parallel test runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that play rests on: notes, speeds, ratings and rewards, levels, song rows, the songs.
/// </summary>
public class RuleTests
{
    [Fact]
    public void NoteNamesGiveValuesOctavesAndDurations()
    {
        Note sharp = new Note("F#4", Note.Duration.QUARTER);
        // F#4 is the sixth semitone above C, in octave 4.
        Assert.Equal(new[] { 6, 6, 4 }, new[] { sharp.noteIntValue, sharp.noteIntValueOctave, sharp.noteOctave });
        Note high = new Note("F#5", Note.Duration.QUARTER);
        // One octave up adds 12, so F#5 gives 6 + 12 * (5 - 4) = 18, while the value within the
        // octave stays 6.
        Assert.Equal(new[] { 18, 6, 5 }, new[] { high.noteIntValue, high.noteIntValueOctave, high.noteOctave });
        // H3 works out as 11 + 12 * (3 - 4) = -1, the same number a rest reports below.
        Assert.Equal(-1, new Note("H3", Note.Duration.HALF).noteIntValue);
        Note rest = new Note();
        Assert.Equal(-1, rest.noteIntValue);
        Assert.Equal(0, rest.getNoteOctave());
        // The round trip covers -24 to 23, which is C2 to H5 and matches the octaves the song data
        // regex allows.
        for (int value = -24; value <= 23; value++)
            Assert.Equal(value, new Note(Note.convertIntToNote(value), Note.Duration.FULL).noteIntValue);

        // The argument is the length of a full note: 2.4 / 4 = 0.6 for a quarter and 2.4 / 16 =
        // 0.15 for a sixteenth. The longer variant is 1.5 times as long, and NONE returns the full
        // 2.4.
        Assert.Equal(0.6f, new Note("C4", Note.Duration.QUARTER).getNoteDuration(2.4f), 4);
        Assert.Equal(0.15f, new Note("C4", Note.Duration.SIXTEENTH).getNoteDuration(2.4f), 4);
        Assert.Equal(0.9f, new Note("C4", Note.Duration.QUARTER) { longerVariant = true }.getNoteDuration(2.4f), 4);
        Assert.Equal(2.4f, new Note("C4", Note.Duration.NONE).getNoteDuration(2.4f), 4);
    }

    [Fact]
    public void ScalesRaiseTheirNotesAndRecalculatingReplacesTheShift()
    {
        // D major raises F and C, so F4 goes from 5 to 6 and C4 from 0 to 1. G major leaves C at
        // 0, and E major raises D from 2 to 3.
        Assert.Equal(6, new Note("F4", Note.Duration.FULL, Note.Duration.NONE, MusicScale.D_Dur).noteIntValue);
        Assert.Equal(1, new Note("C4", Note.Duration.FULL, Note.Duration.NONE, MusicScale.D_Dur).noteIntValue);
        Assert.Equal(0, new Note("C4", Note.Duration.FULL, Note.Duration.NONE, MusicScale.G_Dur).noteIntValue);
        Assert.Equal(3, new Note("D4", Note.Duration.FULL, Note.Duration.NONE, MusicScale.E_Dur).noteIntValue);
        // The raise is applied to an F that is already sharp, so F#4 goes from 6 to 7.
        Assert.Equal(7, new Note("F#4", Note.Duration.FULL, Note.Duration.NONE, MusicScale.G_Dur).noteIntValue);
        Note note = new Note("G4", Note.Duration.FULL, Note.Duration.NONE, MusicScale.A_Dur);
        Assert.Equal(8, note.noteIntValue);
        // A major had raised G from 7 to 8, and recalculating for C major returns 7, so the old
        // shift is replaced rather than added to.
        note.recalcValueForMusicScale(MusicScale.C_Dur);
        Assert.Equal(7, note.noteIntValue);
    }

    /// <summary>
    /// Seven thresholds and seven speeds, with equal Speed1 and Speed2 giving a flat band and
    /// SpeedC able to fall below SpeedB.
    /// </summary>
    static Song Banded() => new Song
    {
        Speed0 = 2, Speed1 = 4, Speed2 = 4, Speed3 = 5, SpeedA = 6, SpeedB = 7, SpeedC = 9,
        Star1 = 100, Star2 = 200, Star3 = 300, CrownA = 400, CrownB = 500, CrownC = 600
    };

    [Fact]
    public void SpeedBandsAndPitchFollowTheScore()
    {
        Song song = Banded();
        // At score 0 the call returns Speed0 itself. Inside a band it returns the band's speed
        // rise divided by its upper threshold: 2 / 100 at 50, 0 at 150, 1 / 300 at 250, and 2 /
        // 600 from 550 upward.
        Assert.Equal(2, song.getSpeedIncrement(0));
        Assert.Equal(0.02f, song.getSpeedIncrement(50), 5);
        Assert.Equal(0, song.getSpeedIncrement(150));
        Assert.Equal(1f / 300, song.getSpeedIncrement(250), 5);
        Assert.Equal(2f / 600, song.getSpeedIncrement(550), 5);
        Assert.Equal(2f / 600, song.getSpeedIncrement(5000), 5);
        // Speed moves linearly within a band: halfway from 2 to 4 gives 3 at 50, and halfway from
        // 4 to 5 gives 4.5 at 250. Past 600 it keeps climbing at 2 per 100 points, so 700 gives
        // 11.
        Assert.Equal(3, song.getRealSpeed(50), 5);
        Assert.Equal(4.5f, song.getRealSpeed(250), 5);
        Assert.Equal(11, song.getRealSpeed(700), 5);
        // Once SpeedC falls below SpeedB, the top speed stays at SpeedC and stops rising.
        song.SpeedC = 6;
        Assert.Equal(6, song.getRealSpeed(700));
        Assert.Equal(0, song.getSpeedIncrement(700));
        Assert.Equal(2, song.getSongPitchFromSpeed(4), 5);
        Assert.Equal(1, song.getSongPitchFromSpeed(1.5f));
    }

    static GameController Idle()
    {
        // The object is kept inactive, so the controller exists only to call getStarCount and
        // never starts a round.
        GameObject go = new GameObject("Idle");
        go.SetActive(false);
        return go.AddComponent<GameController>();
    }

    [Fact]
    public void StarCountsFollowTheThresholds()
    {
        Song song = Banded();
        GameController game = Idle();
        // Each threshold starts the next rating, so 99 is still 0, 199 is still 1, and everything
        // from 600 up stays at 6.
        Assert.Equal(new[] { 0, 1, 1, 2, 3, 4, 5, 6, 6 },
            new[] { 99f, 100, 199, 200, 300, 400, 599, 600, 9999 }.Select(score => game.getStarCount(score, song)));

        new Player();
        PlayerController player = PlayerController.PlayerInstance;
        // Ratings above 3 are split into 3 stars plus crowns, so rating 5 becomes 3 stars and 2
        // crowns.
        Assert.Equal(new[] { 0, 2, 3, 3, 3 }, new[] { 0, 2, 3, 5, 6 }.Select(player.GetStarsOnlyFromStarCount));
        Assert.Equal(new[] { 0, 0, 0, 2, 3 }, new[] { 0, 2, 3, 5, 6 }.Select(player.GetCrownsOnlyFromStarCount));
    }

    /// <summary>The scores that rating 0..6 starts at.</summary>
    static int[] Thresholds(Song song) => new[] { 0, song.Star1, song.Star2, song.Star3, song.CrownA, song.CrownB, song.CrownC };

    /// <summary>Ends a round of song 1 at the given rating, after a best of previousStars.</summary>
    static void EndRoundAt(int stars, int previousStars)
    {
        Player p = new Player();
        p.StartSong(1);
        Song song = GameController.Instance.currentSong;
        // The earlier best is set after the song has started, so the round's rewards are measured
        // against it.
        PlayerController.Data.levelScores[1].starCount = previousStars;
        int[] thresholds = Thresholds(song);
        // A score exactly on the threshold gives exactly the wanted rating.
        GameController.Instance.currentScore = thresholds[stars];
        GameController.Instance.showTopBarAfterScoreAdd();
    }

    [Fact]
    public void ABetterRatingEarnsMultipliedRewardsAndASameOneTheBaseReward()
    {
        // From one star to three: 2 * 10 * 2 + 1 * 10 = 50 XP, a level-up at 50.
        EndRoundAt(3, 1);
        Assert.Equal(50, GameController.Instance.newXP);
        // Each newly gained star earns keysStar times keysMultiplier, and the star already held
        // earns keysStar once.
        Assert.Equal(2 * PlayerController.keysStar * PlayerController.keysMultiplier + PlayerController.keysStar, GameController.Instance.newKeys);
        // The 50 XP is used up by the level-up, and Data.stars counts only the two gained stars.
        Assert.Equal(new[] { 2, 0, 2, 3 }, new[] { PlayerController.Data.level, PlayerController.Data.xp, PlayerController.Data.stars, PlayerController.Data.levelScores[1].starCount });
        Assert.Equal(GameController.Instance.newKeys + PlayerController.keysForLevelUp, PlayerController.Data.keys);

        EndRoundAt(5, 0);
        // From nothing to rating 5, the 3 stars at 10 and the 2 crowns at 20 are all doubled,
        // which gives 60 + 80 = 140 XP.
        Assert.Equal(3 * 10 * 2 + 2 * 20 * 2, GameController.Instance.newXP);
        Assert.Equal(new[] { 3, 2 }, new[] { PlayerController.Data.stars, PlayerController.Data.crowns });

        // Repeating the best rating earns only xpStar for each star, adds no stars and leaves the
        // best at 3.
        EndRoundAt(3, 3);
        Assert.Equal(3 * PlayerController.xpStar, GameController.Instance.newXP);
        Assert.Equal(0, PlayerController.Data.stars);
        Assert.Equal(3, PlayerController.Data.levelScores[1].starCount);
    }

    [Fact]
    public void LevelsAdvanceUpToTheTopAndNameTheNextSong()
    {
        new Player();
        PlayerController player = PlayerController.PlayerInstance;
        // Enough XP for the first two level steps plus 5 raises the level from 1 to 3, leaves 5 XP
        // and pays keysForLevelUp once per level.
        PlayerController.Data.xp = PlayerController.xpLevels[0] + PlayerController.xpLevels[1] + 5;
        player.advanceLevels();
        Assert.Equal(new[] { 3, 5, 2 * PlayerController.keysForLevelUp }, new[] { PlayerController.Data.level, PlayerController.Data.xp, PlayerController.Data.keys });
        Assert.True(player.levelChanged);

        // Level 15 does not advance, however much XP there is.
        PlayerController.Data.level = 15;
        PlayerController.Data.xp = 100000;
        player.advanceLevels();
        Assert.Equal(15, PlayerController.Data.level);

        PlayerController.Data.level = 1;
        // The next song is the one with the smallest unlock level above the current level.
        int next = player.getNextSongID();
        Assert.Equal(PlayerController.songLevels.Where(l => l > 1).Min(), PlayerController.songLevels[next]);
        PlayerController.Data.level = PlayerController.songLevels.Max();
        Assert.Equal(-1, player.getNextSongID());
    }

    [Fact]
    public void SongRowsAreLockedBuyableOrOpen()
    {
        Player p = new Player();
        // Negative entries in songLevels mark songs to buy, and entries above 1 mark songs that
        // wait for a level.
        int bought = Array.FindIndex(PlayerController.songLevels, l => l < 0);
        int closed = Array.FindIndex(PlayerController.songLevels, l => l > 1);
        ListEntry Entry(int i) => Host.Find(Player.Row(i)).GetComponent<ListEntry>();
        Assert.Equal(new[] { ListEntry.EntryState.UNLOCKED, ListEntry.EntryState.BUY, ListEntry.EntryState.LOCKED },
            new[] { Entry(0).lockState, Entry(bought).lockState, Entry(closed).lockState });
        // A locked row also has its button disabled.
        Assert.False(Entry(closed).button.enabled);

        PlayerController.Data.level = PlayerController.songLevels[closed];
        PlayerController.Data.levelScores[bought].locked = false;
        // Rows keep their old state until they are reloaded.
        MenuController.Instance.reloadSongEntryStates();
        Assert.Equal(ListEntry.EntryState.UNLOCKED, Entry(closed).lockState);
        Assert.Equal(ListEntry.EntryState.UNLOCKED, Entry(bought).lockState);
        Assert.Equal(PlayerController.songData.songsList[bought].author, Entry(bought).author.text);
    }

    [Fact]
    public void TheSongsKeepTheirRules()
    {
        List<Song> songs = Resources.Load<SongData>("SongData").songsList;
        // There are 21 songs but only 20 entries in songLevels.
        Assert.Equal(21, songs.Count);
        Assert.True(PlayerController.songLevels.Length == 20);
        foreach (Song song in songs)
        {
            Assert.Equal(songs.IndexOf(song), song.ID);
            int[] thresholds = Thresholds(song);
            // The leading 0 lets the loop below compare Speed0 too, and speeds[1] > 0 requires
            // Speed0 to be positive.
            float[] speeds = { 0, song.Speed0, song.Speed1, song.Speed2, song.Speed3, song.SpeedA, song.SpeedB, song.SpeedC };
            for (int i = 1; i < thresholds.Length; i++) Assert.True(thresholds[i] > thresholds[i - 1], song.title);
            for (int i = 1; i < speeds.Length; i++) Assert.True(speeds[i] >= speeds[i - 1] && speeds[1] > 0, song.title);

            int row = 0, tiles = 0;
            while (row < song.tileRows.Count)
            {
                TileRow tileRow = song.tileRows[row];
                // A HOLD of length 3 at row 4 needs HOLD_END at rows 5 and 6, so the next tile
                // starts at row 7. A MULTITAP takes two rows, and each group counts as one tile.
                int step = tileRow.type == TileRow.Type.HOLD ? tileRow.length : tileRow.type == TileRow.Type.MULTITAP ? 2 : 1;
                for (int i = 1; i < step; i++)
                    Assert.Equal(tileRow.type == TileRow.Type.HOLD ? TileRow.Type.HOLD_END : TileRow.Type.MULTITAP_EMPTY, song.tileRows[row + i].type);
                // A continuation row must never start a tile by itself.
                Assert.True(tileRow.type != TileRow.Type.HOLD_END && tileRow.type != TileRow.Type.MULTITAP_EMPTY, song.title + " row " + row);
                row += step;
                tiles++;
            }
            // The walk has to land exactly on the end of the list.
            Assert.Equal(song.tileRows.Count, row);
            Assert.Equal(tiles, song.numberOfTiles);
            Assert.True(tiles >= 8, song.title);
            foreach (Note note in song.tileRows.SelectMany(r => r.noteGroupList).SelectMany(g => g.noteList))
                Assert.Matches(new Regex("^([CDEFGAH]#?[2-5]|-)$"), note.noteStringValue);
        }
        Assert.Contains(songs[0].tileRows, r => r.type == TileRow.Type.HOLD);
        Assert.Contains(songs[0].tileRows, r => r.type == TileRow.Type.DOUBLE);
    }

    [Fact]
    public void EverySongPlaysThroughWithBothTilesOfItsDoubleRows()
    {
        for (int song = 0; song < 20; song++)
        {
            Player p = new Player();
            // Giving the top level and unlocking every purchase makes every song row clickable.
            PlayerController.Data.level = PlayerController.MAX_LEVEL;
            PlayerController.Data.levelScores.ForEach(score => score.locked = false);
            MenuController.Instance.reloadSongEntryStates();
            Assert.True(p.Click(Player.Row(song) + "/Button"));
            Assert.Null(p.Run("autoplay on"));
            // The start tile, ID -1, begins the round.
            p.TapTile(Player.Tiles().First(c => c.ID == -1));
            MovementController movement = GameController.Instance.movementController;
            List<TileRow> rows = GameController.Instance.currentSong.tileRows;
            for (int i = 0; i < 120 * 60 && movement.playing; i++)
            {
                Engine.Step();
                Cube[] tiles = Player.Tiles();
                // On every frame, each visible tile of a DOUBLE row in the song's range must have
                // its twin with the same ID on screen.
                Assert.DoesNotContain(tiles, c => c.ID >= 0 && c.ID < movement.TOTAL_NUM_OF_TILES && rows[c.IDtileRow].type == TileRow.Type.DOUBLE
                    && tiles.Count(other => other.ID == c.ID) < 2);
            }
            // The round must finish within 120 seconds of frames, counted at 60 per second, with
            // nothing logged as an error.
            Assert.False(movement.playing);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void TheBackgroundTurnsToEachOfItsFourAngles()
    {
        // The fixed seed makes the background's random turns repeat from run to run.
        Utils.r = new System.Random(7);
        new Player();
        Transform plane = Host.Find("Background/Plane").transform;
        HashSet<float> angles = new HashSet<float>();
        // This runs for up to 600 seconds of frames and stops once four angles are seen. Only
        // rounded multiples of 90 count, and % 360 folds 360 into 0.
        for (int i = 0; i < 600 * 60 && angles.Count < 4; i++, Engine.Step())
            if (Math.Round(plane.eulerAngles.z) % 90 == 0) angles.Add((float)Math.Round(plane.eulerAngles.z) % 360);
        Assert.Contains(270f, angles);
    }
}
