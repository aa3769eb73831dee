using System.Collections.Generic;
using System.IO;
using SmartLocalization;
using UnityEngine;

/// <summary>
/// Best score, rating and lock state of one song.
/// </summary>
[System.Serializable]
public class LevelScore
{
    public bool locked;
    /// <summary>
    /// 0..6: stars 1..3, then crowns 4..6.
    /// </summary>
    public int starCount;
    public float scoreCount;
}

/// <summary>
/// The player's saved data.
/// </summary>
[System.Serializable]
public class PlayerData
{
    public bool sounds = true;
    /// <summary>
    /// Language id 0..5, see PlayerController.setLangByID.
    /// </summary>
    public int lang = 0;
    public int level = 1;
    /// <summary>
    /// Progress inside the current level.
    /// </summary>
    public int xp = 0;
    public int keys = 0;
    public int stars = 0;
    public int crowns = 0;
    /// <summary>
    /// One per song of songData, by song ID.
    /// </summary>
    public List<LevelScore> levelScores = new List<LevelScore>();
}

/// <summary>
/// Holds the player's data, the song list and the rules of levels and rewards. The engine wakes it
/// before the other scripts, which reach it through its statics.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public static PlayerController PlayerInstance;
    public static PlayerData Data;
    public static SongData songData;

    /// <summary>
    /// The level at which each listed song opens; a negative value marks a song bought with keys.
    /// Song 20, the challenge, is not listed.
    /// </summary>
    public static int[] songLevels = { 1, 1, 1, -1, 2, 2, 3, -1, 3, 4, 5, -1, 6, 7, 8, -1, 9, 10, 12, 14 };
    public static int[] songUnlockPrice = { 0, 0, 0, 10, 0, 0, 0, 20, 0, 0, 0, 30, 0, 0, 0, 40, 0, 0, 0, 0 };

    /// <summary>
    /// The XP that levels 1..14 need; 15 is the top level.
    /// </summary>
    public static int[] xpLevels = { 50, 80, 110, 140, 170, 200, 240, 280, 320, 360, 400, 450, 500, 550 };
    public const int MAX_LEVEL = 15;
    public static int keysForLevelUp = 5;
    public static int xpStar = 10;
    public static int xpCrown = 20;
    public static int xpMultiplier = 2;
    public static int keysStar = 1;
    public static int keysCrown = 2;
    public static int keysMultiplier = 2;

    static readonly string[] languageCodes = { "en", "de", "fr", "es", "cs", "pl" };

    /// <summary>
    /// The same SongData asset that GameController is given.
    /// </summary>
    public SongData songDataAsset;

    [HideInInspector]
    public bool levelChanged = false;

    static string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, "player.json"); }
    }

    void Awake()
    {
        PlayerInstance = this;
        songData = songDataAsset;

        // The stored songs name their notes only; their values follow from each song's scale.
        foreach (Song song in songData.songsList)
            foreach (TileRow row in song.tileRows)
                foreach (NoteGroup group in row.noteGroupList)
                    foreach (Note note in group.noteList)
                        note.recalcValueForMusicScale(song.musicScale);

        if (File.Exists(SavePath))
        {
            Data = JsonUtility.FromJson<PlayerData>(File.ReadAllText(SavePath));
        }
        else
        {
            Data = new PlayerData();
            for (int i = 0; i < songData.songsList.Count; i++)
            {
                Data.levelScores.Add(new LevelScore { locked = i < songLevels.Length && songLevels[i] < 0 });
            }
        }

        setLangByID(Data.lang);
    }

    public static void Save()
    {
        File.WriteAllText(SavePath, JsonUtility.ToJson(Data));
    }

    public LevelScore GetLevelScoreForSong(Song song)
    {
        return GetLevelScoreForSongID(song.ID);
    }

    public LevelScore GetLevelScoreForSongID(int id)
    {
        return Data.levelScores[id];
    }

    /// <summary>
    /// The stars of a 0..6 rating: 5 is three stars and two crowns.
    /// </summary>
    public int GetStarsOnlyFromStarCount(int starCount)
    {
        return Mathf.Min(starCount, 3);
    }

    public int GetCrownsOnlyFromStarCount(int starCount)
    {
        return Mathf.Max(starCount - 3, 0);
    }

    /// <summary>
    /// Spends XP on level-ups while it reaches the level's need; each gives keysForLevelUp keys.
    /// </summary>
    public void advanceLevels()
    {
        while (Data.level < MAX_LEVEL && Data.xp >= xpLevels[Data.level - 1])
        {
            Data.xp -= xpLevels[Data.level - 1];
            Data.level++;
            Data.keys += keysForLevelUp;
            levelChanged = true;
        }
    }

    /// <summary>
    /// The listed song that opens at the lowest level above the player's, or -1.
    /// </summary>
    public int getNextSongID()
    {
        int next = -1;
        for (int i = 0; i < songLevels.Length; i++)
        {
            if (songLevels[i] > Data.level && (next < 0 || songLevels[i] < songLevels[next]))
            {
                next = i;
            }
        }
        return next;
    }

    public void setLangByID(int id)
    {
        LanguageManager.Instance.ChangeLanguage(languageCodes[id]);
    }
}
