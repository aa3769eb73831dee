/*
 * Runs the main menu as a singleton. It slides three tab panels sideways, builds the song list
 * once, and keeps the scores, entry states and shared challenge dialog in step with
 * PlayerController data. Awake finds the settings controller and the challenge dialog. Start
 * selects the music tab, makes the dialog's button play song 20 and builds the list. OnEnable and
 * reloadScoreData refresh the top bar, the dialog and the star counts. ListEntry rows call back
 * through Instance to play songs, and Escape closes the progress dialog or saves and quits.
 */
using DG.Tweening;
using SmartLocalization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuController : MonoBehaviour
{
    #region references/fields
    /// <summary>
    /// Only the first Awake to run sets this; later instances leave it unchanged.
    /// </summary>
    public static MenuController Instance;

    bool menuFullyLoaded = false;

    /// <summary>
    /// The tabs sit 1280 units apart on X, and a switch tweens each of them over 0.5 seconds.
    /// </summary>
    private float tabSwitchDuration = 0.5f;
    private float tabSwitchDistance = 1280.0f;
    public Transform menuCanvas;

    public enum Tabs
    {
        MUSIC,
        CHALLENGE,
        SETTINGS
    }

        private int currentTab;

    public ProgressDialog progressDialog;

    public Transform musicTab;
    public Transform challengeTab;
    public Transform settingsTab;

    /// <summary>
    /// This is the first child of challengeTab, found in Awake; Start, reloadScoreData and the
    /// progress dialog methods all rely on it.
    /// </summary>
    CommonDialog challengeCommonDialog;

    [HideInInspector]
    public SettingsController settingsController;

    public Transform musicTabBtn;
    public Transform challengeTabBtn;
    public Transform settingsTabBtn;

    /// <summary>
    /// createList fills this list and nothing else does. While it is empty, createList may still
    /// build, and reloadSongEntryStates and the star loop in reloadScoreData do nothing.
    /// </summary>
    List<ListEntry> listEntryArray = new List<ListEntry>();

    public Transform listEntryPrefabParent;
    public ListEntry listEntryPrefab;

    #endregion

    #region logic 

    private void Awake()
    {
        if (Instance == null) Instance = this;
        settingsController = settingsTab.GetComponent<SettingsController>();
        challengeCommonDialog = challengeTab.GetChild(0).GetComponent<CommonDialog>();
    }

    /// <summary>
    /// Coroutine Creates song selection list
    /// </summary>
    IEnumerator createList()
    {
        // A second run returns at once, so rows are never duplicated. Because there is no yield
        // return, StartCoroutine runs the whole body in one call.
        if (listEntryArray.Count != 0) yield break;

        List<Song> songList = PlayerController.songData.songsList;
        // For example, with 10 songs and a row height of 200, addedH is 10*260 = 2600; with a
        // parent height of 1000, deltaH is 2600 - 500 = 2100.
        float addedH = songList.Count * (listEntryPrefab.GetComponent<RectTransform>().sizeDelta.y + 60);
        float deltaH = addedH - (listEntryPrefabParent.GetComponent<RectTransform>().sizeDelta.y / 2);

        //deaktywacja prefaba
        listEntryPrefab.gameObject.SetActive(false);
        // The parent height becomes half its old height plus addedH plus 180, which is 500 + 2600
        // + 180 = 3280 in the example; the row positions below read this new height.
        listEntryPrefabParent.GetComponent<RectTransform>().sizeDelta = new Vector2(listEntryPrefabParent.GetComponent<RectTransform>().sizeDelta.x, listEntryPrefabParent.GetComponent<RectTransform>().sizeDelta.y / 2 + addedH + 180);

        // The loop runs to songLevels.Length but indexes songList and levelScores with i, so both
        // need at least that many entries.
        for (int i = 0; i < PlayerController.songLevels.Length; i++)
        {
            // The template was deactivated, so each clone starts inactive and is shown only when
            // it is activated at the end of its pass.
            listEntryArray.Add(Instantiate(listEntryPrefab));
            ListEntry le = listEntryArray[i];
            le.ID = i;
            le.number.text = "" + (i + 1);
            le.title.text = songList[i].title;
            le.author.text = songList[i].author;

            le.transform.SetParent(listEntryPrefabParent);
            RectTransform lert = le.GetComponent<RectTransform>();
            lert.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            // In the example, row i starts at y = -1640 - i*260 + 90, which is -1550 for the first
            // row and -1810 for the second.
            lert.localPosition =
                new Vector3(
                    540,
                    -(listEntryPrefabParent.GetComponent<RectTransform>().sizeDelta.y / 2) - i * (lert.sizeDelta.y + 60) + 90,
                    0
                    );

            // A negative songLevels entry with a locked score gives BUY; a met level requirement
            // with an unlocked score gives UNLOCKED; anything else gives LOCKED. For example,
            // songLevels 3 with Data.level 5 and an unlocked score gives UNLOCKED.
            // reloadSongEntryStates repeats this rule, so the two must stay in step.
            if (PlayerController.songLevels[i] < 0 && PlayerController.Data.levelScores[i].locked)
            {
                le.setEntryState(ListEntry.EntryState.BUY);
            }
            else if (PlayerController.songLevels[i] <= PlayerController.Data.level && (!PlayerController.Data.levelScores[i].locked))
            {
                le.setEntryState(ListEntry.EntryState.UNLOCKED);
            }
            else
            {
                le.setEntryState(ListEntry.EntryState.LOCKED);
            }

            le.starGraphicsSetter.setStarCount(PlayerController.Data.levelScores[songList[i].ID].starCount);

            le.gameObject.SetActive(true);
        }

        //ustalenie ostatecznej lokalizacji elementów listy
        listEntryPrefabParent.GetChild(0).GetComponent<RectTransform>().localPosition = new Vector2(540, listEntryPrefabParent.GetChild(0).GetComponent<RectTransform>().localPosition.y + (deltaH / 2) + 90);
        // Each row then moves up by deltaH/2, which is 1050 in the example, so the first row ends
        // at y -500 and the second at -760; the parent's first child, moved just before, gets an
        // extra 90.
        foreach (var element in listEntryArray)
        {
            element.GetComponent<RectTransform>().localPosition = new Vector3(540, element.GetComponent<RectTransform>().localPosition.y + (deltaH / 2), 0);
        }

        // Star counts are set again through reloadScoreData now that the rows exist, and
        // menuFullyLoaded is set only after that.
        reloadScoreData(true);
        menuFullyLoaded = true;
    }

    /// <summary>
    /// Reload song selection statistics
    /// </summary>
    public void reloadSongEntryStates()
    {
        // This reapplies createList's state rule to the existing rows, for example after
        // Data.level or a locked flag has changed.
        foreach (var entry in listEntryArray)
        {
            if (PlayerController.songLevels[entry.ID] < 0 && PlayerController.Data.levelScores[entry.ID].locked)
            {
                entry.setEntryState(ListEntry.EntryState.BUY);
            }
            else if (PlayerController.songLevels[entry.ID] <= PlayerController.Data.level && (!PlayerController.Data.levelScores[entry.ID].locked))
            {
                entry.setEntryState(ListEntry.EntryState.UNLOCKED);
            }
            else
            {
                entry.setEntryState(ListEntry.EntryState.LOCKED);
            }
        }
    }

    /// <summary>
    /// Activate specified song from menu
    /// </summary>
    /// <param name="id"></param>
    public void playSong(int id)
    {
        // Plays the menu tap sound, then hands the song id to ScreenController's game screen.
        ScreenController.MenuPlayer.playSingleTileMenu();
        ScreenController.Instance.showGameScreen(id);
    }

    /// <summary>
    /// Same as action button
    /// </summary>
    public void OnSelectTabClick(int tabID)
    {
        ScreenController.MenuPlayer.playSingleTileMenu();
        selectTab(tabID);
    }

    /// <summary>
    /// Select one of the three tabs in menu
    /// </summary>
    /// <param name="selectTab"></param>
    public void selectTab(int selectTab)
    {
        // The selected tab goes to x 0 and each other tab to (its index minus the selected index)
        // times 1280; selecting 2, for example, puts music at -2560 and challenge at -1280. Only
        // the selected tab button's Image is enabled. A value outside 0 to 2 moves nothing, but it
        // is still stored and revertSettingsUI still runs.
        currentTab = selectTab;
        switch (selectTab)
        {
            case 0:
                musicTabBtn.gameObject.GetComponent<Image>().enabled = true;
                challengeTabBtn.gameObject.GetComponent<Image>().enabled = false;
                settingsTabBtn.gameObject.GetComponent<Image>().enabled = false;

                musicTab.DOLocalMoveX(0 * tabSwitchDistance, tabSwitchDuration, false);
                challengeTab.DOLocalMoveX(1 * tabSwitchDistance, tabSwitchDuration, false);
                settingsTab.DOLocalMoveX(2 * tabSwitchDistance, tabSwitchDuration, false);
                break;
            case 1:
                musicTabBtn.gameObject.GetComponent<Image>().enabled = false;
                challengeTabBtn.gameObject.GetComponent<Image>().enabled = true;
                settingsTabBtn.gameObject.GetComponent<Image>().enabled = false;

                musicTab.DOLocalMoveX(-1 * tabSwitchDistance, tabSwitchDuration, false);
                challengeTab.DOLocalMoveX(0 * tabSwitchDistance, tabSwitchDuration, false);
                settingsTab.DOLocalMoveX(1 * tabSwitchDistance, tabSwitchDuration, false);
                break;
            case 2:
                musicTabBtn.gameObject.GetComponent<Image>().enabled = false;
                challengeTabBtn.gameObject.GetComponent<Image>().enabled = false;
                settingsTabBtn.gameObject.GetComponent<Image>().enabled = true;

                musicTab.DOLocalMoveX(-2 * tabSwitchDistance, tabSwitchDuration, false);
                challengeTab.DOLocalMoveX(-1 * tabSwitchDistance, tabSwitchDuration, false);
                settingsTab.DOLocalMoveX(0 * tabSwitchDistance, tabSwitchDuration, false);
                break;
        }

        // This runs on every selection, including reselecting the current tab.
        settingsController.revertSettingsUI();
    }

    /// <summary>
    /// Called from Unity when gameobject is activated
    /// </summary>
    void OnEnable()
    {
        // The progress dialog is parked at y 1500 only when its t is set, but it is hidden either
        // way.
        if (progressDialog.t != null)
        {
            progressDialog.t.localPosition = new Vector3(0, 1500, 0);
        }
        progressDialog.gameObject.SetActive(false);
        menuCanvas.gameObject.SetActive(true);
        // This also runs on the first enable, which comes before Start, so at that point the row
        // list is still empty and the star loop does nothing.
        reloadScoreData(true);
    }

    /// <summary>
    /// Called from Unity, when gameobject is deactivated
    /// </summary>
    void OnDisable()
    {
        if (menuCanvas != null)
        {
            menuCanvas.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Called from Unity to init all play-time variables
    /// </summary>
    void Start()
    {
        selectTab(0);

        // The challenge dialog's main button plays song 20 whenever it is clicked.
        challengeCommonDialog.setOnClickAction(() =>
            {
                playSong(20);
            });
        // Passing false skips the star loop because the rows do not exist yet; createList ends
        // with a full reload.
        reloadScoreData(false);
        StartCoroutine(createList());
    }

    void Update()
    {
		// Escape, which is also the Android back key, closes the progress dialog when it is open;
		// otherwise progress is saved before the app quits.
		if (Input.GetKeyUp(KeyCode.Escape))
        {
			if (progressDialog.gameObject.activeInHierarchy)
                hideProgressDialog();
            else
			{
				PlayerController.Save();
				Application.Quit();
			}
        }
    }
    #endregion

    /// <summary>
    /// Reload scores data and apply it to proper ui elements
    /// </summary>
    /// <param name="fullReload"></param>
    public void reloadScoreData(bool fullReload)
    {
        //reload top bar 
        ScreenController.Instance.topCanvasController.reloadScoreData();

        //reload challenge screen
        challengeCommonDialog.setDialogType(CommonDialog.DialogType.CHALLENGE);

        // Row i's stars come from GetLevelScoreForSongID(i), so a row's position in the list
        // stands in for its song ID. The dialog reset above also reloads its best score and
        // replaces any other layout it had.
        if (fullReload == true)
        {
            for (int i = 0; i < listEntryArray.Count; i++)
            {
                listEntryArray[i].starGraphicsSetter.setStarCount(PlayerController.PlayerInstance.GetLevelScoreForSongID(i).starCount);
            }
        }
    }

    /// <summary>
    /// Show progress dialog
    /// </summary>
    public void showProgressDialog()
    {
        // Nothing happens while the menu canvas is hidden. Otherwise the challenge dialog's canvas
        // drops to the Dim layer with order -1, so that the progress dialog draws over it.
        if (!menuCanvas.gameObject.activeInHierarchy) return;

        challengeCommonDialog.GetComponent<Canvas>().sortingLayerName = "Dim";
        challengeCommonDialog.GetComponent<Canvas>().sortingOrder = -1;
        ScreenController.MenuPlayer.playSingleTileMenu();
        progressDialog.show();
    }

    /// <summary>
    /// Hide progress dialog 
    /// </summary>
    public void hideProgressDialog()
    {
        // Both the layer and the order are restored here, whereas setDialogType restores only the
        // layer name.
        challengeCommonDialog.GetComponent<Canvas>().sortingLayerName = "Dialog";
        challengeCommonDialog.GetComponent<Canvas>().sortingOrder = 0;
        progressDialog.hide();
    }
}
