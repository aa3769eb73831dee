using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents a single song
/// </summary>
[System.Serializable]
public class Song
{
    public int ID;

    public string title;
    public string author = string.Empty;
    public string midiFileName = string.Empty;
    public float GoldMultiplier = 0.0f;
    public int Star1;
    public int Star2;
    public int Star3;
    public int CrownA;
    public int CrownB;
    public int CrownC;
    public float Speed0;
    public float Speed1;
    public float Speed2;
    public float Speed3;
    public float SpeedA;
    public float SpeedB;
    public float SpeedC;
    /// <summary>
    /// Drives Note.adjustNoteToScale when notes are built for this song.
    /// </summary>
    public MusicScale musicScale = MusicScale.C_Dur;

    public Tempo tempo = new Tempo();
    public List<TileRow> tileRows;

    //Used al import for comparing rows count
    public int IMPORTED_numberOfTiles = 0;
    public int IMPORTED_tileRowsCount = 0;
    //Per one full repetiotion
    public int numberOfTiles = 0;

    /// <summary>
    /// Tempo subclass
    /// </summary>
    [System.Serializable]
    public class Tempo
    {
        public int BPM;
        public Note.Duration referenceNote = Note.Duration.QUARTER;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Song"/> class
    /// </summary>
    public Song()
    {
        // tileRows is never null after either constructor.
        tileRows = new List<TileRow>();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Song"/> class
    /// with the provided title
    /// </summary>
    /// <param name="title">
    /// The song title
    /// </param>
    public Song(string title)
    {
        this.title = title;
        this.tileRows = new List<TileRow>();
    }

    /// <summary>
    /// Gets the song speed for the current score
    /// </summary>
    /// <param name="score"></param>
    /// <returns></returns>
    public float getRealSpeed(int score)
    {
        // Star1 through CrownC are score thresholds that must ascend, and each one must be
        // non-zero wherever its division is reached.
        if (score <= 0)
        {
            return Speed0;
        }
        else
        if (score < Star1)
        {
            // When the next speed is not higher, the speed jumps to it; otherwise it rises from the
            // band's speed to the next across the band, e.g. Speed0 2, Speed1 4, Star1 100 at
            // score 50 gives 3.
            return Speed1 - Speed0 <= 0 ? Speed1 : Speed0 + ((Speed1 - Speed0) / Star1) * score;
        }
        else
        if (score < Star2)
        {
            return Speed2 - Speed1 <= 0 ? Speed2 : Speed1 + ((Speed2 - Speed1) / (Star2 - Star1)) * (score - Star1);
        }
        else
        if (score < Star3)
        {
            return Speed3 - Speed2 <= 0 ? Speed3 : Speed2 + ((Speed3 - Speed2) / (Star3 - Star2)) * (score - Star2);
        }
        else
        if (score < CrownA)
        {
            return SpeedA - Speed3 <= 0 ? SpeedA : Speed3 + ((SpeedA - Speed3) / (CrownA - Star3)) * (score - Star3);
        }
        else
        if (score < CrownB)
        {
            return SpeedB - SpeedA <= 0 ? SpeedB : SpeedA + ((SpeedB - SpeedA) / (CrownB - CrownA)) * (score - CrownA);
        }
        else
        if (score < CrownC)
        {
            return SpeedC - SpeedB <= 0 ? SpeedC : SpeedB + ((SpeedC - SpeedB) / (CrownC - CrownB)) * (score - CrownB);
        }
        else
        if (score >= CrownC)
        {
            // Past CrownC there is no cap; speed keeps growing with score as in the last band.
            return SpeedC - SpeedB <= 0 ? SpeedC : SpeedC + ((SpeedC - SpeedB) / (CrownC - CrownB)) * (score - CrownC);
        }

        return Speed0;
    }

    /// <summary>
    /// Gets the speed that one more point adds at the current score
    /// </summary>
    /// <param name="score"></param>
    /// <returns></returns>
    public float getSpeedIncrement(int score)
    {
        // Returns the per-point slope of the current band, or 0 when that band does not speed up.
        if (score <= 0)
        {
            return Speed0;
        }
        else
        if (score < Star1)
        {
            return Speed1 - Speed0 <= 0 ? 0 : ((Speed1 - Speed0) / Star1);
        }
        else
        if (score < Star2)
        {
            return Speed2 - Speed1 <= 0 ? 0 : ((Speed2 - Speed1) / Star2);
        }
        else
        if (score < Star3)
        {
            return Speed3 - Speed2 <= 0 ? 0 : ((Speed3 - Speed2) / Star3);
        }
        else
        if (score < CrownA)
        {
            return SpeedA - Speed3 <= 0 ? 0 : ((SpeedA - Speed3) / CrownA);
        }
        else
        if (score < CrownB)
        {
            return SpeedB - SpeedA <= 0 ? 0 : ((SpeedB - SpeedA) / CrownB);
        }
        else
        if (score < CrownC)
        {
            return SpeedC - SpeedB <= 0 ? 0 : ((SpeedC - SpeedB) / CrownC);
        }
        else
        if (score >= CrownC)
        {
            return SpeedC - SpeedB <= 0 ? 0 : ((SpeedC - SpeedB) / CrownC);
        }

        return Speed0;
    }

    /// <summary>
    /// Pitch scales with speed relative to Speed0, e.g. twice Speed0 gives 2; slower speeds keep
    /// pitch at 1, and Speed0 must be above 0.
    /// </summary>
    public float getSongPitchFromSpeed(float currentSpeed){
        if (currentSpeed > 0 && currentSpeed > Speed0) {            
            return 1.0f + ( currentSpeed / Speed0 - 1.0f) * 1f;
        }
        return 1f;
    }

    public string getMidiFileName()
    {
        return midiFileName;
    }
}
