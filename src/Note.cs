/*
 * Models a note parsed from a name such as "C#4", with H in place of B and "-" for a rest. The
 * constructors store the name first and then derive noteIntValue as semitones from C4, noteOctave
 * from the last character and noteIntValueOctave as the step within the octave. The scale-aware
 * constructor and recalcValueForMusicScale add one semitone to the letters that a sharp key
 * raises. convertIntToNote turns semitone values back into names, and getNoteDuration turns the
 * duration into time from a full-note length.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each member's number comes from its position in this list, so reordering changes the values.
/// </summary>
public enum MusicScale { C_Dur, G_Dur, D_Dur, A_Dur, E_Dur }; //ファイルにScaleに対応する記述があるので、
//順番はここの通りにしておくように！

/// <summary>
/// Represents a single note, it's note int value and it's duration.
/// </summary>
[System.Serializable]
public class Note
{

    /// <summary>
    /// NONE, like any value that getNoteDuration does not list, counts as a full note.
    /// </summary>
    public enum Duration { FULL, HALF, QUARTER, EIGHT, SIXTEENTH, NONE };

    public Duration duration;

    public Duration delayDuration;

    /// <summary>
    /// Multiplies the computed duration by 1.5.
    /// </summary>
    public bool longerVariant;

    /// <summary>
    /// Semitones from C4 plus any scale raise; a rest is -1.
    /// </summary>
    public int noteIntValue;

    public string noteStringValue;

    public int noteOctave;
    /// <summary>
    /// Step within the octave, C 0 to H 11, plus 1 for a '#'; the scale raise is not added here.
    /// </summary>
    public int noteIntValueOctave;

    /* MIDI conversion support - debug params */
    public int _MIDI_startTime;
    public int _MIDI_endTime;
    /* Capturing additional data during mid->xml conversion - setting this 
     * bool after import will enable mirror Show Value On OK Button */
    public int _MIDI_startTimeAdj;
    public int _MIDI_endTimeAdj;
    public bool _MIDI_startTimeNote;

    /// <summary>
    /// Without a scale, no raise is applied.
    /// </summary>
    public Note(string note, Duration duration)
    {
        // The name goes in first because getNoteOctave and adjustNoteToScale read the field, not
        // the argument.
        this.noteStringValue = note;
        this.noteIntValue = this.convertNoteToInt(note);
        this.noteOctave = this.getNoteOctave();
        this.noteIntValueOctave = convertNoteToIntOctave(note);
        this.duration = duration;
        this.delayDuration = Duration.NONE;
    }

    public Note(string note, Duration duration, Duration delayDuration)
    {
        this.noteStringValue = note;
        this.noteIntValue = this.convertNoteToInt(note);
        this.noteOctave = this.getNoteOctave();
        this.noteIntValueOctave = convertNoteToIntOctave(note);
        this.duration = duration;
        this.delayDuration = delayDuration;
    }

    public Note(string note, Duration duration, Duration delayDuration, MusicScale scale)
    {
        this.noteStringValue = note;
        this.noteIntValue = this.convertNoteToInt(note) + adjustNoteToScale(scale);
        this.noteOctave = this.getNoteOctave();
        this.noteIntValueOctave = convertNoteToIntOctave(note);
        this.duration = duration;
        this.delayDuration = delayDuration;
    }

    public Note()
    {
        // A rest; noteOctave and noteIntValueOctave keep their default of 0.
        this.noteStringValue = "-";
        this.noteIntValue = this.convertNoteToInt(this.noteStringValue);
        this.duration = Duration.FULL;
        this.delayDuration = Duration.NONE;
    }

    public Note GetCopy()
    {
        // The object initializer runs after the default constructor and overwrites every field it
        // set, so the copy matches without parsing the name again.
        return new Note()
        {
            duration = this.duration,
            delayDuration = this.delayDuration,
            longerVariant = this.longerVariant,
            noteIntValue = this.noteIntValue,
            noteStringValue = this.noteStringValue,
            _MIDI_startTime = this._MIDI_startTime,
            _MIDI_endTime = this._MIDI_endTime,
            _MIDI_startTimeAdj = this._MIDI_startTimeAdj,
            _MIDI_endTimeAdj = this._MIDI_endTimeAdj,
            _MIDI_startTimeNote = this._MIDI_startTimeNote,
            noteOctave = this.noteOctave,
            noteIntValueOctave = this.noteIntValueOctave
        };
    }

    public void recalcValueForMusicScale(MusicScale scale)
    {
        // Recomputed from the name rather than added to the old value, so repeated calls with
        // different scales do not accumulate.
        noteIntValue = this.convertNoteToInt(noteStringValue) + adjustNoteToScale(scale);
        noteOctave = this.getNoteOctave();
        noteIntValueOctave = convertNoteToIntOctave(noteStringValue);
    }

    public void recalcValue()
    {
        // noteIntValue is left as it is, scale raise included.
        noteOctave = this.getNoteOctave();
        noteIntValueOctave = convertNoteToIntOctave(noteStringValue);
    }

    public int getNoteOctave()
    {
        // Reads the last character, e.g. "F#4" gives 4; a rest or a name of any other length gives
        // 0, and a non-digit last character makes int.Parse throw.
        if (noteStringValue != "-" && (noteStringValue.Length == 2 || noteStringValue.Length == 3))
        {
            return int.Parse(noteStringValue.Substring(noteStringValue.Length - 1));
        }
        return 0;
    }

    private int adjustNoteToScale(MusicScale scale)
    {
        // Each sharp key adds one more letter: G raises F, D adds C, A adds G, E adds D; e.g. "F4"
        // in D_Dur gives 5 + 1 = 6. C_Dur falls to the default of 0.
        switch (scale)
        {
            case MusicScale.G_Dur:
                if (noteStringValue.StartsWith("F"))
                {
                    return 1;
                }
                break;
            case MusicScale.D_Dur:
                if (noteStringValue.StartsWith("F") || noteStringValue.StartsWith("C"))
                {
                    return 1;
                }
                break;
            case MusicScale.A_Dur:
                if (noteStringValue.StartsWith("F") || noteStringValue.StartsWith("C") || noteStringValue.StartsWith("G"))
                {
                    return 1;
                }
                break;
            case MusicScale.E_Dur:
                if (noteStringValue.StartsWith("F") || noteStringValue.StartsWith("C") || noteStringValue.StartsWith("G") || noteStringValue.StartsWith("D"))
                {
                    return 1;
                }
                break;
            default:
                return 0;
        }
        return 0;
    }

    public string getDebugValue(MusicScale scale)
    {
        // For "F4" in D_Dur this gives "6(+1):4 5".
        return (noteIntValue + "(+" + adjustNoteToScale(scale) + "):" + noteOctave + " " + noteIntValueOctave);
    }

    /// <summary>
    /// Covers C2 to H5; any value outside falls back to "C4".
    /// </summary>
    public static string convertIntToNote(int note)
    {
        // Sharps come back with '#', e.g. 6 gives "F#4".
        switch (note)
        {
            case -24: return "C2";
            case -23: return "C#2";
            case -22: return "D2";
            case -21: return "D#2";

            case -20: return "E2";

            case -19: return "F2";
            case -18: return "F#2";
            case -17: return "G2";
            case -16: return "G#2";

            case -15: return "A2";
            case -14: return "A#2";
            case -13: return "H2";

            case -12: return "C3";
            case -11: return "C#3";
            case -10: return "D3";
            case -9: return "D#3";

            case -8: return "E3";

            case -7: return "F3";
            case -6: return "F#3";
            case -5: return "G3";
            case -4: return "G#3";

            case -3: return "A3";
            case -2: return "A#3";
            case -1: return "H3";

            case 0: return "C4";
            case 1: return "C#4";
            case 2: return "D4";
            case 3: return "D#4";

            case 4: return "E4";

            case 5: return "F4";
            case 6: return "F#4";
            case 7: return "G4";
            case 8: return "G#4";

            case 9: return "A4";
            case 10: return "A#4";
            case 11: return "H4";

            case 12: return "C5";
            case 13: return "C#5";
            case 14: return "D5";
            case 15: return "D#5";

            case 16: return "E5";

            case 17: return "F5";
            case 18: return "F#5";
            case 19: return "G5";
            case 20: return "G#5";

            case 21: return "A5";
            case 22: return "A#5";
            case 23: return "H5";

            default: return "C4";

        }
    }

    /// <summary>
    /// Converts a note to its corresponding int value
    /// Starting at C4 as 0
    /// </summary>
    /// <param name="note">The note, for example: C5 or F#4</param>
    /// <returns>An int value for the input note</returns>
    private int convertNoteToIntOctave(string note)
    {
        int returnValue = 0;
        // A '#' anywhere adds 1 and the first letter adds its step; a rest or an unknown letter
        // adds nothing, so "-" gives 0 and "F#4" gives 6.
        if (note.Contains("#"))
        {
            returnValue += 1;
        }
        if (note.Length > 0)
        {
            switch (note.Substring(0, 1))
            {
                case "C": returnValue += 0; break;
                case "D": returnValue += 2; break;

                case "E": returnValue += 4; break;

                case "F": returnValue += 5; break;
                case "G": returnValue += 7; break;
                case "A": returnValue += 9; break;
                case "H": returnValue += 11; break;
            }
        }

        return returnValue;
    }

    /// <summary>
    /// Converts a note to its corresponding int value
    /// Starting at C4 as 0
    /// </summary>
    /// <param name="note">The note, for example: C5 or F#4</param>
    /// <returns>An int value for the input note</returns>
    private int convertNoteToInt(string note)
    {
        int returnValue = 0;
        if (note.Contains("#"))
        {
            returnValue += 1;
        }
        // The sharp is counted first and then stripped so one case serves both, e.g. "F#4" becomes
        // 1 + 5 = 6; an unmatched name such as "C6" keeps only that 1 or 0.
        note = note.Replace("#", string.Empty);
        switch (note)
        {
            case "C2": returnValue += -24; break;
            case "D2": returnValue += -22; break;

            case "E2": returnValue += -20; break;

            case "F2": returnValue += -19; break;
            case "G2": returnValue += -17; break;
            case "A2": returnValue += -15; break;
            case "H2": returnValue += -13; break;

            case "C3": returnValue += -12; break;
            case "D3": returnValue += -10; break;

            case "E3": returnValue += -8; break;

            case "F3": returnValue += -7; break;
            case "G3": returnValue += -5; break;
            case "A3": returnValue += -3; break;
            case "H3": returnValue += -1; break;

            case "C4": returnValue += 0; break;
            case "D4": returnValue += 2; break;

            case "E4": returnValue += 4; break;

            case "F4": returnValue += 5; break;
            case "G4": returnValue += 7; break;
            case "A4": returnValue += 9; break;
            case "H4": returnValue += 11; break;

            case "C5": returnValue += 12; break;
            case "D5": returnValue += 14; break;

            case "E5": returnValue += 16; break;

            case "F5": returnValue += 17; break;
            case "G5": returnValue += 19; break;
            case "A5": returnValue += 21; break;
            case "H5": returnValue += 23; break;

            // Assigned, not added, so a rest is -1.
            case "-": returnValue = -1; break;
        }
        return returnValue;
    }

    /// <summary>
    /// Calculates and returns the note duration
    /// </summary>
    /// <returns>The note duration</returns>
    public float getNoteDuration(float FullNoteDuration)
    {
        // E.g. a full-note length of 2 gives 0.5 for QUARTER, and 0.75 with longerVariant.
        float noteDuration = 0f;
        switch (this.duration)
        {
            case Duration.FULL: noteDuration = FullNoteDuration; break;
            case Duration.HALF: noteDuration = FullNoteDuration / 2; break;
            case Duration.QUARTER: noteDuration = FullNoteDuration / 4; break;
            case Duration.EIGHT: noteDuration = FullNoteDuration / 8; break;
            case Duration.SIXTEENTH: noteDuration = FullNoteDuration / 16; break;
            default: noteDuration = FullNoteDuration; break;
        }
        return longerVariant ? noteDuration * 1.5f : noteDuration;
    }

}
