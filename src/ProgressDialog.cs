/*
 * Shows the player's level, XP toward the next level and the next song to unlock in a panel that
 * slides in from above and back out with DOTween. show and showLevelUp both turn on the dim layer,
 * the panel and the bar, refresh the text from PlayerController's static data and tween the panel
 * to y = 0. hide tweens it back to y = 1500, deactivates it once the tween ends and runs an
 * optional callback. Awake must run before any of these, because it parks the panel off screen and
 * finds the bar.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using UnityEngine.Events;

public class ProgressDialog : MonoBehaviour
{
    [HideInInspector]
    public RectTransform t;

    public RectTransform levelIndicator;
    public Text textLevelValue;
    public Text textKeysForLevelUp;
    public Text textXpProgress;
    public Text textUpgradeRewards;
    public Image topBgImage;
    public Sprite blueSpriteBg;
    public Sprite orangeSpriteBg;

    RectTransform bar;
    public Button backButton;
    public RectTransform dim;

    public Text nextSongName;
    public Transform nextSongUnlockHolder;

    [Range(0, 100)]
    public int percent;

    /// <summary>
    /// Splits the indicator width between its first two children: the left child is the filled part
    /// and the right child is the rest. For example, with w = 600 and percent = 25, wLeft = 150 and
    /// the right child is 450 wide. The left child is centred at -300 + 75 = -225 and the right
    /// child at -300 + 150 + 225 = 75.
    /// </summary>
    void updateLevelIndicator(float percent)
    {
        Debug.Log("Update level to %: "+ percent);
        RectTransform leftInd = levelIndicator.GetChild(0).GetComponent<RectTransform>();
        RectTransform rightInd = levelIndicator.GetChild(1).GetComponent<RectTransform>();
        float w = levelIndicator.sizeDelta.x;
        float h = levelIndicator.sizeDelta.y;
        // A zero or negative percent gives an empty left part instead of a negative width.
        float wLeft = percent <= 0 ? 0 : (w / 100 * percent);
        leftInd.sizeDelta = new Vector2(wLeft, h);
        rightInd.sizeDelta = new Vector2(w - wLeft, h);

        leftInd.anchoredPosition = new Vector2(-w/2 + wLeft/2, 0);
        rightInd.anchoredPosition = new Vector2(-w/2 + leftInd.sizeDelta.x + rightInd.sizeDelta.x/2, 0);
    }

	void Awake ()
    {
        t = GetComponent<RectTransform>();
        t.localPosition = new Vector3(0, 1500, 0);
        // The bar is the indicator's parent; show toggles it, and the max-level layout moves the
        // bar's own parent.
        bar = levelIndicator.parent.GetComponent<RectTransform>();
    }

	void Update ()
    {
	
	}

    public void reloadProgressDialogData()
    {
        textLevelValue.text = string.Empty + PlayerController.Data.level;
        textKeysForLevelUp.text = "x " + PlayerController.keysForLevelUp;

        if (PlayerController.Data.level < PlayerController.MAX_LEVEL)
        {
            // xpLevels is indexed by level - 1, so level 1 reads xpLevels[0] as the XP needed.
            textXpProgress.text = PlayerController.Data.xp + "/" + PlayerController.xpLevels[PlayerController.Data.level - 1];
            // A negative next song ID means there is no song left to unlock, so the unlock row is
            // hidden.
            if (PlayerController.PlayerInstance.getNextSongID() < 0)
            {
                nextSongUnlockHolder.gameObject.SetActive(false);
            }
            else
            {
                nextSongName.text = PlayerController.songData.songsList[PlayerController.PlayerInstance.getNextSongID()].title;
            }
            // Turns XP into a percentage of the level target; for example, 30 XP of 120 needed
            // gives 100 / 120 * 30 = 25.
            updateLevelIndicator(100f / PlayerController.xpLevels[PlayerController.Data.level - 1] * PlayerController.Data.xp);
        }
        else
        {
            // At max level there is no XP target, so the panel shrinks, the key, XP and reward
            // rows are hidden, and the bar is shown full.
            t.sizeDelta = new Vector2(980, 464);
            backButton.GetComponent<RectTransform>().localPosition = new Vector3(0, -36f, 0);
            bar.transform.parent.GetComponent<RectTransform>().localPosition = new Vector3(0f, 79f, 0);
            textKeysForLevelUp.transform.parent.gameObject.SetActive(false);
            textXpProgress.gameObject.SetActive(false);
            textUpgradeRewards.gameObject.SetActive(false);
            nextSongUnlockHolder.gameObject.SetActive(false);

            updateLevelIndicator(100);
        }
    }

    public void show()
    {
        dim.gameObject.SetActive(true);
        this.gameObject.SetActive(true);
        bar.gameObject.SetActive(true);
        topBgImage.sprite = blueSpriteBg;

        t.DOLocalMoveY(0f, 0.25f);

        reloadProgressDialogData();
        backButton.transform.GetChild(0).GetComponent<Text>().text = LanguageManager.Instance.GetTextValue("BACK");
        // hide clears every back button listener, so each show adds exactly one fresh handler.
        setButtonAction(delegate { hide(); });
    }

    public void showLevelUp(bool levelChanged = false)
    {
        // Reloads first, because the XP label is overwritten with the level-up text below;
        // reloading afterwards would put the XP numbers back.
        reloadProgressDialogData();
        dim.gameObject.SetActive(true);
        this.gameObject.SetActive(true);
        bar.gameObject.SetActive(true);
        topBgImage.sprite = orangeSpriteBg;
        t.DOLocalMoveY(0f, 0.25f);
        backButton.transform.GetChild(0).GetComponent<Text>().text = LanguageManager.Instance.GetTextValue("OK");
        textXpProgress.text = LanguageManager.Instance.GetTextValue("LEVEL_UPGRADE");
        PlayerController.PlayerInstance.levelChanged = false;
        // A star count of 6 leads to the win dialog after the panel closes, and any other count
        // leads to the lose dialog.
        if (GameController.Instance.getStarCount() == 6)
        {
            setButtonAction(delegate { hide(() => GameController.Instance.showWinDialog()); });
        }
        else
        {
            setButtonAction(delegate { hide(() => GameController.Instance.showLoseDialog()); });
        }
    }

    public void hide(UnityAction e = null)
    {
        ScreenController.MenuPlayer.playSingleTileMenu();
        dim.gameObject.SetActive(false);
        // The panel is deactivated only when the slide-out tween completes, so it stays visible
        // while it animates; the callback runs after that.
        t.DOLocalMoveY(1500f, 0.15f).OnComplete( () =>
        {
            this.gameObject.SetActive(false);
            if(e != null)
                e();
        });

        // Listeners are removed at once, not after the tween, so a second tap during the slide-out
        // finds no handler.
        backButton.onClick.RemoveAllListeners();
    }

    public void setButtonAction(UnityAction e)
    {
        // Adds to the existing listeners rather than replacing them, and relies on hide having
        // cleared the old ones.
        backButton.onClick.AddListener(e);
    }
}
