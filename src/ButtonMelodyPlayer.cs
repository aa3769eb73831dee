/*
 * Plays a song's tile rows as sound, one row per call, on a pool of AudioSource components.
 * setMenuSong must run first to set the song and note timing; until then every play call returns
 * early. Each row runs as a coroutine that starts one note group per frame, and each group starts
 * all its notes at once on free sources, adding sources when all are busy. A note plays for its
 * duration, then fades out and resets its source's volume to 1 so the source can be reused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ButtonMelodyPlayer : MonoBehaviour
{
    private List<AudioSource> audioSources = new List<AudioSource>();
    private Song currentSong;
    /// <summary>
    /// Semitone offset added to every note before its pitch is computed.
    /// </summary>
    private int transpose = -4;
    public List<AudioClip> audioClips;
    private float fullNoteDuration;
    /// <summary>
    /// Row cursor for menu playback; currentTileGame is a separate cursor for gameplay, and
    /// setMenuSong resets only this one.
    /// </summary>
    private int currentTile = 0;
    public int currentTileGame = 0;

	// Use this for initialization
	void Awake ()
    {
        // Seeds the pool with the AudioSources already on this object; more are added on demand.
        audioSources.AddRange(GetComponents<AudioSource>());
    }

    public void setMenuSong(Song song)
    {
        currentSong = song;
        currentTile = 0;

        // Each finer reference note doubles the full-note length, e.g. FULL gives 0.6 and QUARTER
        // 2.4; a value not listed keeps the previous length.
        switch (currentSong.tempo.referenceNote)
        {
            case Note.Duration.FULL:
                fullNoteDuration = 0.6f;
                break;
            case Note.Duration.HALF:
                fullNoteDuration = 1.2f;
                break;
            case Note.Duration.QUARTER:
                fullNoteDuration = 2.4f;
                break;
            case Note.Duration.EIGHT:
                fullNoteDuration = 4.8f;
                break;
            case Note.Duration.SIXTEENTH:
                fullNoteDuration = 9.6f;
                break;
        }
    }

    public void playSingleTileMenu()
    {
        if (!PlayerController.Data.sounds) { return; }
        if (currentSong == null) { return; }

        StartCoroutine(playTileRow(currentTile));

        // Wraps after the last row: with 5 rows the test is currentTile > 3, so after row 4 plays
        // the cursor returns to 0.
        if (currentTile > (currentSong.tileRows.Count - 2))
        {
            currentTile = 0;
        }
        else
        {
            currentTile++;
        }
    }

    public void playSingleTileGame()
    {
        if (!PlayerController.Data.sounds) { return; }
        if (currentSong == null) { return; }


        StartCoroutine(playTileRow(currentTileGame));

        if (currentTileGame > (currentSong.tileRows.Count - 2))
        {
            currentTileGame = 0;
        }
        else
        {
            currentTileGame++;
        }
    }

    public void playSingleTileGame(int tileRowID)
    {
        if (!PlayerController.Data.sounds) { return; }
        if (currentSong == null) { return; }


        // Plays the given row without moving currentTileGame.
        StartCoroutine(playTileRow(tileRowID));
    }

    IEnumerator playTileRow(int tileID)
    {
        List<NoteGroup> noteGroupList = currentSong.tileRows[tileID].noteGroupList;

        for (int i = 0; i < noteGroupList.Count; i++)
        {
            StartCoroutine(playSingleGroup(noteGroupList[i]));
            // Waiting one frame between groups staggers their start times.
            yield return null;
        }        
    }

    IEnumerator playSingleGroup(NoteGroup noteGroup)
    {
        List<Note> notesList = noteGroup.noteList;

        if (notesList.Count > 0)
        {
            for (int b = 0; b < notesList.Count; b++)
            {
                Note note = notesList[b];
                StartCoroutine(playSingleNote(note, getFreeAudioSourceID()));
            }
        }
        yield return null;
    }

    IEnumerator playSingleNote(Note note, int audioSourceID)
    {
        if (note == null) { yield break; }
        // Rests, marked by -1 or "-", use no audio source.
        if ((note.noteIntValue == -1) || (note.noteStringValue == "-")) { yield break; }

        // The octave picks the sample clip (octave 1 uses audioClips[0]), and pitch then shifts
        // within that clip.
        audioSources[audioSourceID].clip = audioClips[note.noteOctave - 1];

        // Equal-tempered ratio: with value 4 and transpose -4 the exponent is 0 and pitch is 1;
        // each step of 12 doubles it.
        audioSources[audioSourceID].pitch = Mathf.Pow(2, (note.noteIntValueOctave + transpose) / 12.0f);

        audioSources[audioSourceID].Play();

        yield return new WaitForSeconds(note.getNoteDuration(fullNoteDuration));

        // Volume falls by 2 per second, so a fade from 1 lasts about half a second.
        while (audioSources[audioSourceID].volume > 0.01f)
        {
            audioSources[audioSourceID].volume -= 2f * Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        audioSources[audioSourceID].Stop();
        audioSources[audioSourceID].volume = 1;
    }

    /// <summary>
    /// Picks the first idle source; a source that is still fading counts as playing.
    /// </summary>
    int getFreeAudioSourceID()
    {
        for (int a = 0; a < audioSources.Count; a++)
        {
            if (!audioSources[a].isPlaying)
            {
                return a;
            }
        }

        Debug.Log("No free audiosources! Creating new one.");
        audioSources.Add(gameObject.AddComponent<AudioSource>());
        return audioSources.Count - 1;
    }

    float getShortestNoteInList(List<Note> noteList)
    {
        // Returns 99999 for an empty list.
        float shortestDuration = 99999;

        for (int noteID = 0; noteID < noteList.Count; noteID++)
        {
            float noteDuration = noteList[noteID].getNoteDuration(fullNoteDuration);

            if (noteDuration < shortestDuration)
            {
                shortestDuration = noteDuration;
            }
        }

        return shortestDuration;
    }
}
