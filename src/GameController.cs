/*
 * Runs one play of a song: it turns tile clicks into score, speeds up the shared
 * MovementController.speed as the score rises, and matches the music pitch to that speed. It also
 * flashes newly reached stars, shows the score, and opens the win, lose and pause dialogs. The
 * song's AudioSource is driven only through methods that return early when
 * PlayerController.Data.sounds is off. At the end, showTopBarAfterScoreAdd turns the final score
 * into stars, crowns, XP and keys and adds them to the player's saved data. The static audioClips
 * list must be filled elsewhere before reloadCurrentSong runs, because clips are looked up by song
 * ID.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Controlls the state of the game, scores, music controler, UI stuff, sets the song...
public class GameController : MonoBehaviour
{
    public bool AUTOPLAYER = false;
    /// <summary>
    /// Only the first instance to run Awake is stored here; later instances leave it unchanged.
    /// </summary>
    public static GameController Instance;    
    private AudioSource audioSource;
    /// <summary>
    /// Indexed by Song.ID, so it needs an entry at every ID a song can have.
    /// </summary>
    public static List<AudioClip> audioClips;
    public AudioClip applauseClip;
    public CommonDialog dialog;
    private RectTransform dialogRect;    
    public GameObject dim;
    public RectTransform gameCanvas;
    public RectTransform pauseDialog;
    [HideInInspector]
    public Song currentSong;
    public SongData songData;
    public float currentScore = 0;    
    [HideInInspector]
    public MovementController movementController;
    /// <summary>
    /// Row ID of the first tile clicked on a DOUBLE row, or -1 when none is being tracked.
    /// </summary>
    int lastDoubleRowTileID = -1;
    public bool paused = false;
    PlayerController pInstance;
    public Image keyOnlyImage;
    public Text scoreText;
    public StarCrownGraphicsSetter starGraphicsSetter;
    Coroutine hideScoreCoroutine;
    [HideInInspector]
    public int lastStarCountValue = 0;

    [HideInInspector]
    public int newStars = 0;
    [HideInInspector]
    public int newCrowns = 0;
    [HideInInspector]
    public int newXP = 0;
    [HideInInspector]
    public int newKeys = 0;

    /// <summary>
    /// The game canvas is shown only while this component is enabled.
    /// </summary>
    private void OnEnable()    
    {
        gameCanvas.gameObject.SetActive(true);
    }

    private void OnDisable()    
    {
        gameCanvas.gameObject.SetActive(false);
    }
    
    public void Awake()
    {
        if (Instance == null)
            Instance = this;

        movementController = GetComponent<MovementController>();
        audioSource = GetComponent<AudioSource>();        
            
        // Replaces the prefab reference with a live copy, so every later use of dialog works on
        // the instance placed under the game canvas.
        dialog = Instantiate(dialog);
        dialog.transform.SetParent(gameCanvas, false);
        dialogRect = dialog.GetComponent<RectTransform>();
        // Parks the dialog above the visible area; the dialogs slide it down to 0 and later send
        // it back up to y 1560.
        dialogRect.localPosition = new Vector3(0, 1500f, 0);
        dialogRect.localScale = new Vector3(1f, 1f, 1f);

        starGraphicsSetter = GetComponent<StarCrownGraphicsSetter>();
    }

    void Start()
    {               
        pInstance = PlayerController.PlayerInstance;
    }

    /// <summary>
    /// With no argument, this only reloads the clip for the current song; passing a song also
    /// switches to it and resets the tiles.
    /// </summary>
    public void reloadCurrentSong(Song newCurrentSong = null)
    {
        if (newCurrentSong != null)
        {
            currentSong = newCurrentSong;
            movementController.resetTiles();
        }

        audioSource.clip = audioClips[currentSong.ID];
    }

    /// <summary>
    /// Blinks the star holder three times between the reached count and a baseline, which is -1
    /// when crowns are reached (more than 3) and 0 otherwise. The holder stays on screen for 0.3 +
    /// 4 × 0.1 + 1.5 = 2.2 seconds in total.
    /// </summary>
    IEnumerator DisplayStarsCoroutine(int numOfStars)
    {              
        if (numOfStars > 3) 
            starGraphicsSetter.setStarCount(-1);                
        else
            starGraphicsSetter.setStarCount(0);        
        
        starGraphicsSetter.starHolder.transform.DOLocalMoveY(670, 0.25f);
        yield return new WaitForSeconds(0.3f);        
        starGraphicsSetter.setStarCount(numOfStars);                
        yield return new WaitForSeconds(0.1f);
        if (numOfStars > 3)
            starGraphicsSetter.setStarCount(-1);
        else
            starGraphicsSetter.setStarCount(0);
        yield return new WaitForSeconds(0.1f);        
        starGraphicsSetter.setStarCount(numOfStars);                        
        yield return new WaitForSeconds(0.1f);
        if (numOfStars > 3)
            starGraphicsSetter.setStarCount(-1);
        else
            starGraphicsSetter.setStarCount(0);
        yield return new WaitForSeconds(0.1f);
        starGraphicsSetter.setStarCount(numOfStars);               
        yield return new WaitForSeconds(1.5f);
        // Sends the holder back up to half the reference canvas height plus its own height, which
        // places it just above the top edge.
        starGraphicsSetter.starHolder.transform.DOLocalMoveY(ScreenController.CANVAS_REFERENCE_RESOLUTION.y / 2 + starGraphicsSetter.starHolderTransform.sizeDelta.y, 0.25f);
    }

    public void DisplayScore()
    {
        // Stops any pending hide, so the score stays up for a full 3 seconds after the latest
        // addition.
        if (hideScoreCoroutine != null)
            StopCoroutine(hideScoreCoroutine);

        scoreText.GetComponent<RectTransform>().DOLocalMoveY(-75f, 0.1f).SetEase(Ease.Linear);

        scoreText.text = currentScore.ToString();
        // Scales the score up to 1.15 as a pulse, then rewinds the tween so it returns to its
        // starting scale.
        scoreText.rectTransform.DOScale(1.15f, 0.1f).OnComplete(() =>
        {            
            scoreText.rectTransform.DORewind();
        });

        hideScoreCoroutine = StartCoroutine(hideScore());
    }

    IEnumerator hideScore()
    {
        yield return new WaitForSeconds(3f);
        scoreText.GetComponent<RectTransform>().DOLocalMoveY(90f, 0.5f).SetEase(Ease.InBack);
    }

    // Adds score to the gameController and displays it with DisplayScore()
    public void addScore(int scoreAddDelta)
    {
        // For song ID 20 the score is not added up; it is set to the absolute scroll speed.
        if (currentSong.ID == 20)
        {
            currentScore = Math.Abs(MovementController.speed);
            DisplayScore();
        }
        else
        {
            // Once the final keys are reached, the score jumps to the CrownC threshold, which
            // getStarCount rates as 6.
            if (movementController.finalKeys)
                currentScore = currentSong.CrownC;
            else
                currentScore += scoreAddDelta;

            // Each point raises the speed by a step that the song computes from the new score, and
            // the pitch then follows the speed. In autoplay the step is applied twice per call.
            MovementController.speed += getCurrentSong().getSpeedIncrement((int)currentScore);
            audioSource.pitch = getCurrentSong().getSongPitchFromSpeed(MovementController.speed);
            if (AUTOPLAYER)
            {
                MovementController.speed += getCurrentSong().getSpeedIncrement((int)currentScore);
                audioSource.pitch = getCurrentSong().getSongPitchFromSpeed(MovementController.speed);
            }

            DisplayScore();

            // Only one tier is flashed per call. A score that skips past two thresholds at once
            // still raises lastStarCountValue by just 1.
            if (getStarCount(currentScore, currentSong) > lastStarCountValue)
            {
                lastStarCountValue++;
                ShowAndGetStarCrownCount();
            }
        }
    }        

    // Shows the Canvas with song info and score
    public void showTopBarOnly()
    {
        ScreenController.Instance.topCanvasController.showTopBar(0.1f, true);
        ScreenController.Instance.topCanvasController.reloadScoreData();
    }

    // hides the Canvas with song info and score
    public void hideTopBar()
    {
        ScreenController.Instance.topCanvasController.hideTopBar(0.1f);
        ScreenController.Instance.topCanvasController.reloadScoreData();
    }

    public void showTopBarAfterScoreAdd()
    {
        // Keeps the best score: the stored score is replaced only when the current one is higher.
        if (currentScore > PlayerController.PlayerInstance.GetLevelScoreForSong(currentSong).scoreCount)
            PlayerController.PlayerInstance.GetLevelScoreForSong(currentSong).scoreCount = currentScore;
        
        int playerPreviousStarCount = 0;
        int playerPreviousCrownCount = 0;

        // starCount holds one combined value from 0 to 6; PlayerController splits it into its star
        // and crown parts.
        playerPreviousStarCount = pInstance.GetStarsOnlyFromStarCount(pInstance.GetLevelScoreForSong(currentSong).starCount);
        playerPreviousCrownCount = pInstance.GetCrownsOnlyFromStarCount(pInstance.GetLevelScoreForSong(currentSong).starCount);

        newCrowns = pInstance.GetCrownsOnlyFromStarCount(getStarCount(currentScore, currentSong));
        newStars = pInstance.GetStarsOnlyFromStarCount(getStarCount(currentScore, currentSong));

        // When this run beats the stored rating, tiers that are new this time earn the multiplied
        // rate, and tiers reached before earn the base rate. For example, with a previous 1 star
        // and a new 3, XP = 2 × xpStar × xpMultiplier + 1 × xpStar.
        if (pInstance.GetLevelScoreForSong(currentSong).starCount < getStarCount(currentScore, currentSong))
        {
            if (newCrowns < 0) newCrowns = 0;            
            if (newStars < 0) newStars = 0;

            if (newStars > playerPreviousStarCount)
            {
                newXP += (newStars - playerPreviousStarCount) * PlayerController.xpStar * PlayerController.xpMultiplier;
                newXP += playerPreviousStarCount * PlayerController.xpStar;
                newKeys += (newStars - playerPreviousStarCount) * PlayerController.keysStar * PlayerController.keysMultiplier;
                newKeys += playerPreviousStarCount * PlayerController.keysStar;
            }

            if (newCrowns > playerPreviousCrownCount)
            {
                newXP += (newCrowns - playerPreviousCrownCount) * PlayerController.xpCrown * PlayerController.xpMultiplier;
                newXP += playerPreviousCrownCount * PlayerController.xpCrown;
                newKeys += (newCrowns - playerPreviousCrownCount) * PlayerController.keysCrown * PlayerController.keysMultiplier;
                newKeys += playerPreviousCrownCount * PlayerController.keysCrown;
            }
        }
        else
        {            
            // When the stored rating is not beaten, every reached tier pays only the base rate.
            // Zeroing the counts afterwards keeps stars and crowns from being shown or added
            // again.
            newXP += newCrowns * PlayerController.xpCrown;
            newXP += newStars * PlayerController.xpStar;
            newKeys += newCrowns * PlayerController.keysCrown;
            newKeys += newStars * PlayerController.keysStar;            

            newCrowns = 0;
            newStars = 0;
        }        

        if (newCrowns > 0)
        {
            // The first argument picks the top-bar counter: 1 crowns, 2 stars, 0 XP, 3 keys. Only
            // the difference from the previous count is added to the saved totals.
            ScreenController.Instance.topCanvasController.showNewText(1, newCrowns - playerPreviousCrownCount, 0.2f);
            PlayerController.Data.crowns += (newCrowns - playerPreviousCrownCount);
        }
        if (newStars > 0)
        {
            ScreenController.Instance.topCanvasController.showNewText(2, newStars - playerPreviousStarCount, 0.2f);
            PlayerController.Data.stars += (newStars - playerPreviousStarCount);
        }
        if (newXP > 0)
        {
            ScreenController.Instance.topCanvasController.showNewText(0, newXP, 0.2f);
            PlayerController.Data.xp += newXP;
        }
        if (newKeys > 0)
        {
            ScreenController.Instance.topCanvasController.showNewText(3, newKeys, 0.2f);
            PlayerController.Data.keys += newKeys;
        }
        
        // IF PLAYER BEATS PREVIOUS SCORE, ASSIGN NEW SCORE TO PREVIOUS
        if (pInstance.GetLevelScoreForSong(currentSong).starCount < getStarCount(currentScore, currentSong))        
            pInstance.GetLevelScoreForSong(currentSong).starCount = getStarCount(currentScore, currentSong);
        
        // The stored rating is updated before levels advance and the top bar is refreshed, so both
        // see the new value.
        PlayerController.PlayerInstance.advanceLevels();
        showTopBarOnly();
    }

    public void ShowAndGetStarCrownCount()
    {        
        StartCoroutine(DisplayStarsCoroutine(getStarCount(currentScore, currentSong)));
    }

    // Returns the number of stars(counting the crowns too) in the current score(int)
    public int getStarCount()
    {
        return getStarCount(currentScore, currentSong);
    }

    /// <summary>
    /// Checks thresholds from highest to lowest, so the first one the score reaches wins. A score
    /// equal to CrownA but below CrownB returns 4. A score below Star1 returns 0.
    /// </summary>
    public int getStarCount(float score, Song song)
    {
        if (score >= song.CrownC)
            return 6;
        else if (score >= song.CrownB)
            return 5;
        else if (score >= song.CrownA)
            return 4;
        else if (score >= song.Star3)
            return 3;
        else if (score >= song.Star2)
            return 2;
        else if (score >= song.Star1)
            return 1;

        return 0;
    }

    public Song getCurrentSong()
    {
        return this.currentSong;
    }

    // Plays the selected song
    public void playSong()
    {
        if (!PlayerController.Data.sounds)
            return;
    
        reloadCurrentSong();
        // Starts at normal pitch and loops. playSongWithNewSpeed instead sets the pitch from the
        // current speed.
        audioSource.pitch = 1;
        audioSource.loop = true;
        audioSource.Play();
    }

    public void playSongWithNewSpeed()
    {
        if (!PlayerController.Data.sounds)
            return;

        audioSource.Stop();
        reloadCurrentSong();
        audioSource.pitch = getCurrentSong().getSongPitchFromSpeed(MovementController.speed);
        audioSource.loop = true;
        audioSource.Play();
    }

    // Coruotine that stops the song and fades it out first
    IEnumerator fadeStop(bool playApplause)
    {
        // Takes 0.04 off the volume over 25 frames, 1.0 in total, which fades a full-volume song
        // to silence.
        for (int i = 0; i < 25; i++)
        {
            audioSource.volume -= 0.04f;
            yield return new WaitForEndOfFrame();
        }

        audioSource.Stop();
        // Puts the volume back to full after stopping, so the next clip does not start silent.
        audioSource.volume = 1f;

        if (playApplause)
        {
            // Pitch is reset because gameplay pitch follows the scroll speed, and the applause
            // should play once at normal pitch.
            audioSource.pitch = 1f;
            audioSource.loop = false;
            audioSource.clip = applauseClip;
            audioSource.Play();
        }
    }

    public void stopSongAndPlayApplause()
    {
        if (!PlayerController.Data.sounds)
            return;

        StartCoroutine(fadeStop(true));
    }
    // fades out and stops the song
    public void stopSong()
    {
        if (!PlayerController.Data.sounds)
            return;

        StartCoroutine(fadeStop(false));
    }

    public void pauseSong()
    {
        if (!PlayerController.Data.sounds)
            return;

        audioSource.Pause();
    }

    public void unPauseSong()
    {
        if (!PlayerController.Data.sounds)
            return;

        audioSource.UnPause();
    }

    public void muteSong()
    {
        if (!PlayerController.Data.sounds)
            return;

        audioSource.volume = 0;
    }

    public void unMuteSong()
    {
        if (!PlayerController.Data.sounds)
            return;

        audioSource.volume = 1;
    }

    public void showLoseDialog()
    {
        // Restores the speed and hides the pause dialog before the lose dialog is shown. The
        // player data is saved first, so the best score below shows the stored value.
        unPause();
        PlayerController.Save();

        dim.SetActive(true);
        dialogRect.DOLocalMove(new Vector3(0, 0, 0), 0.3f);        

        // Song ID 20 gets the challenge result layout; every other song gets the normal lose
        // layout.
        if (currentSong.ID == 20)
            dialog.setDialogType(CommonDialog.DialogType.CHALLENGE_RESULT);
        else
            dialog.setDialogType(CommonDialog.DialogType.FINISH_LOSE);

        dialog.starGraphicSetter.setStarCount(getStarCount());
        dialog.middleLine.text = "" + currentScore;
        dialog.bottomLine.text = SmartLocalization.LanguageManager.Instance.GetTextValue("BEST") + " : " + PlayerController.Data.levelScores[currentSong.ID].scoreCount + " ";

        // Retry: hides the overlay and top-bar texts, resets the tiles, and slides the dialog back
        // off screen.
        dialog.setOnClickAction(() =>
        {
            dim.SetActive(false);
            ScreenController.Instance.topCanvasController.hideTopBar(0.1f);
            ScreenController.Instance.topCanvasController.hideAllNewTexts(0.1f);
            movementController.resetTiles();
            dialogRect.DOLocalMoveY(1560, 0.2f);
        });

        // Exit: returns the top canvas to its default state and goes back to the menu.
        dialog.setOnClickExitAction(() =>
        {
            dim.SetActive(false);
            ScreenController.Instance.topCanvasController.sendBackToDefault();
            backToMenu();
            dialogRect.DOLocalMoveY(1560, 0.2f);
        });
    }

    public void showWinDialog()
    {
        PlayerController.Save();

        dim.SetActive(true);
        dialogRect.DOLocalMove(new Vector3(0, 0, 0), 0.3f);        

        dialog.setDialogType(CommonDialog.DialogType.FINISH_WIN);        
        // Song IDs start at 0, so 1 is added to show a numbering that starts at 1.
        dialog.topLine.text = (getCurrentSong().ID + 1) + ". " + getCurrentSong().title;
        dialog.middleLine.text = "" + currentScore;
        dialog.bottomLine.text = SmartLocalization.LanguageManager.Instance.GetTextValue("MASTERPIECE");

        dialog.starGraphicSetter.setStarCount(getStarCount());        

        dialog.setOnClickAction(() =>
        {
            dim.SetActive(false);            
            ScreenController.Instance.topCanvasController.sendBackToDefault();
            backToMenu();
            dialogRect.DOLocalMoveY(1560, 0.2f);
        });
    }

    public void handleTileClick(int tileRowID, Cube cube)
    {
        // A cube with ID -1 only starts play if it is not already running; it never scores or
        // triggers audio.
        if (cube.ID == -1)
        {
            if (!movementController.playing)
                movementController.startPlaying();

            return;
        }

        if (cube.isKey && !movementController.finalKeys)
        {
            // A key tile sends a copy of the key image from the pointer position toward the top
            // bar, but not during the final keys.
            StartCoroutine(MoveImageFromTo(ScreenController.WorldPointToCanvasPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition))));
        }        

        if (tileRowID >= 0 && tileRowID < currentSong.tileRows.Count)
        {
            if (!cube.isKey && (currentSong.tileRows[tileRowID].type == TileRow.Type.HOLD || currentSong.tileRows[tileRowID].type == TileRow.Type.DOUBLE))
            {
                // For song ID 0, HOLD and DOUBLE rows also call the menu player's single-tile
                // method. A UnityException from that call is printed and the rest of the click
                // goes on.
                if (currentSong.ID == 0)
                {
                    try
                    {
                        ScreenController.MenuPlayer.playSingleTileGame(tileRowID);
                    }
                    catch (UnityException e)
                    {
                        print(e);
                    }
                }
            }
        }

        if (movementController.shouldGenerateKeys)
        {
            // This matches the cube ID just past the song's tiles, the gap, the key tiles and a
            // second gap. For example, with 100 tiles, 3 empty and 5 keys, that is ID 111 when
            // keys are generated and 103 when they are not. Clicking it hides the top bar and
            // restarts the song at the current speed's pitch.
            if (cube.ID == movementController.TOTAL_NUM_OF_TILES + movementController.EMPTY_TILES_BEFORE_KEYS + movementController.KEY_TILES_COUNT + movementController.EMPTY_TILES_BEFORE_KEYS)
            {
                ScreenController.Instance.topCanvasController.hideTopBar(0.1f);
                if (currentSong.ID != 0)
                    playSongWithNewSpeed();
            
                return;
            }
        }
        else
        {
            if (cube.ID == movementController.TOTAL_NUM_OF_TILES + movementController.EMPTY_TILES_BEFORE_KEYS)
            {
                ScreenController.Instance.topCanvasController.hideTopBar(0.1f);
                if (currentSong.ID != 0)
                    playSongWithNewSpeed();

                return;
            }
        }

        // The first row starts the music, except for song ID 0.
        if (tileRowID == 0 && currentSong.ID != 0)        
            playSong();

        if (tileRowID < currentSong.tileRows.Count)
            if (!AUTOPLAYER)
            {
                if (currentSong.tileRows[tileRowID].type == TileRow.Type.DOUBLE)
                {
                    // A click on a different DOUBLE row clears the old record first, so the field
                    // always holds the row of the latest DOUBLE click.
                    if (lastDoubleRowTileID != -1 && lastDoubleRowTileID != tileRowID)                    
                        lastDoubleRowTileID = -1;

                    if (lastDoubleRowTileID == -1)                    
                        lastDoubleRowTileID = tileRowID;
                }
            }   
    }

    public void handleTileRelease(int tileRowID)
    {
        
    }

    void Pause()
    {
        this.paused = true;
        // The speed is saved before being zeroed; unPause puts it back from prePauseSpeed.
        prePauseSpeed = MovementController.speed;
        MovementController.speed = 0;
        dim.SetActive(true);
        pauseDialog.gameObject.SetActive(true);
        pauseSong();
    }

    public void unPause()
    {
        this.paused = false;
        // prePauseSpeed keeps its value until the next Pause, so calling this without a previous
        // Pause restores whatever value it last held.
        MovementController.speed = prePauseSpeed;
        pauseDialog.gameObject.SetActive(false);
        dim.SetActive(false);
        unPauseSong();
    }

    public void backToMenu()
    {
        pauseDialog.gameObject.SetActive(false);
        dim.SetActive(false);
        ScreenController.Instance.showMenuScreen();
        this.paused = false;
    }

    float prePauseSpeed;

    IEnumerator MoveImageFromTo(Vector2 from)
    {
        // Fixed canvas positions: middle is the curve's control point and to is where the key
        // flies to.
        Vector2 middle = new Vector2(-2.8f, 730.3f);
        Vector2 to = new Vector2(325f, 870f);
        
        Image tmpImage = Instantiate(keyOnlyImage, gameCanvas.transform);
        // Overrides the sorting so the flying key draws on the Dim layer, above the game.
        tmpImage.GetComponent<Canvas>().sortingLayerName = "Dim";
        tmpImage.GetComponent<Canvas>().overrideSorting = true;
        tmpImage.GetComponent<Canvas>().sortingOrder = 5;
        RectTransform tmpRct = tmpImage.GetComponent<RectTransform>();
        tmpRct.localScale = new Vector3(1f, 1f, 1f);

        // Quadratic Bezier from `from` through the pull of `middle` toward `to`. It takes about 10
        // steps of 1/60 s, with t running from 0 to about 0.9. The last position is therefore just
        // short of `to` when the image is destroyed.
        for (float t = 0f; t < 1; t += 0.1f)
        {            
            tmpRct.localPosition = new Vector2(
                Mathf.Pow(1 - t, 2f) * from.x + 2 * (1 - t) * t * middle.x + t * t * to.x,
                Mathf.Pow(1 - t, 2f) * from.y + 2 * (1 - t) * t * middle.y + t * t * to.y);

            yield return new WaitForSeconds(1f / 60f);
        }

        Destroy(tmpImage.gameObject);
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Escape is ignored while dim is active. That covers the win and lose dialogs and also
            // the pause dialog, since Pause turns dim on.
            if (!dim.activeInHierarchy)
            {
                if (paused)
                    unPause();
                else
                    Pause();
            }
        }        
    }
}
