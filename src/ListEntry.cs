/*
 * Drives one row of the song list: its number, title, author, star graphic and action button.
 * MenuController.createList clones the row, sets ID and calls setEntryState. setEntryState
 * restyles the row as locked, buyable or playable, and OnPlayClick acts on whichever state was set
 * last. ID indexes PlayerController.songData.songsList, songUnlockPrice and Data.levelScores, so
 * it must be valid in all three.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ListEntry : MonoBehaviour
{
    public enum EntryState
    {
        LOCKED,
        BUY,
        UNLOCKED
    }

    public int ID;

    public Sprite buttonON, buttonOFF, buttonUnlock;
    public StarCrownGraphicsSetter starGraphicsSetter;
    public Text number, title, author;
    public Button button;
    public Text buttonText;
    public GameObject keySprite, lockSprite;

    [Range(0, 6)]
    public int score;
    public bool locked;
    public EntryState lockState;

    void Awake()
    {
        starGraphicsSetter = GetComponent<StarCrownGraphicsSetter>();
        starGraphicsSetter.init();
    }

    /// <summary>
    /// Sets the state of list entry
    /// </summary>
    /// <param name="state"></param>
    public void setEntryState(EntryState state)
    {
		lockState = state;
        if (state == EntryState.LOCKED)
        {
            title.color = Colors.getColor(Colors.GRAY_DARK);
            author.color = Colors.getColor(Colors.GRAY_LIGHT);
            lockSprite.SetActive(true);
            keySprite.SetActive(false);
            buttonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("LOCK");
            button.GetComponent<Image>().sprite = buttonOFF;
            // Disabling the Button component stops it from taking clicks, and the author text is
            // left as it was.
            button.enabled = false;
        }
        else if (state == EntryState.UNLOCKED)
        {
            title.color = Colors.getColor(Colors.BLUE_DARK);
            author.color = Colors.getColor(Colors.BLUE_LIGHT);
            // The author text is written again because the BUY state replaces it with the price.
            author.text = PlayerController.songData.songsList[ID].author;
            lockSprite.SetActive(false);
            keySprite.SetActive(false);
            buttonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("PLAY");
            button.GetComponent<Image>().sprite = buttonON;
            button.enabled = true;
        }
        else if (state == EntryState.BUY)
        {
            title.color = Colors.getColor(Colors.BLUE_DARK);
            author.color = Colors.getColor(Colors.BLUE_LIGHT);
            // The price is shown beside the key sprite; a price of 3, for example, gives " × 3".
            author.text = " × " + PlayerController.songUnlockPrice[ID];
            lockSprite.SetActive(true);
            keySprite.SetActive(true);
            buttonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("BUY");
            button.GetComponent<Image>().sprite = buttonUnlock;
            button.enabled = true;
        }
    }

    public void OnPlayClick()
    {
        if (lockState == EntryState.LOCKED) return;

        if (lockState == EntryState.UNLOCKED)
        {
            MenuController.Instance.playSong(ID);
            return;
        }
		
		if (lockState == EntryState.BUY)
        {            
			// For example, with 5 keys and a price of 3, 2 keys are left, the top bar is
			// refreshed, levelScores[ID] is unlocked and the row is restyled. Save comes last so
			// that the deduction and the unlock are stored together.
			if (PlayerController.Data.keys >= PlayerController.songUnlockPrice[ID])
			{
				PlayerController.Data.keys -= PlayerController.songUnlockPrice[ID];
                ScreenController.Instance.topCanvasController.reloadScoreData();
                PlayerController.Data.levelScores[ID].locked = false;
				setEntryState(EntryState.UNLOCKED);
                PlayerController.Save();								
			}
			else
			{
				// With too few keys, the author text tweens to red over 0.3 s four times, and
				// DORewind(true) then returns it to its color from before the tween.
				author.DOColor(Color.red, 0.3f).SetLoops(4).OnComplete( () => { author.DORewind(true); });
			}

            return;
        }
    }
}
