/*
 * Runs the settings screen, which switches between its main content and the About or Instructions
 * subpages by tweening the background, the top bar, the language panel and a back button. Awake
 * records the default positions and size that revertSettingsUI tweens back to, so it must run
 * before any subpage opens. The language control steps through indices 0 to 5 with wraparound,
 * applies the choice through PlayerController and refreshes the menu. The sounds control toggles
 * PlayerController.Data.sounds and swaps the button sprite and label to match.
 */
using UnityEngine.UI;
using UnityEngine;
using SmartLocalization;
using DG.Tweening;
public class SettingsController : MonoBehaviour
{
    public Image soundsButton, langImage;
    public Text soundsButtonText;
    public Sprite[] langSprite;
    public Sprite onButton;
    public Sprite offButton;
    public RectTransform content, contentAbout, contentInstructions;

    public RectTransform top;

    public Text settingsTitle;
    public RectTransform backButton;
    public RectTransform settingsBackground;
    public RectTransform languageBackground;

    const float FADE_IN_TIME = 0.5f;
    const float FADE_OUT_TIME = 0.35f;

    private float settBackDefaultY;
    private Vector2 settBackDefaultSize;
    private float topDefaultY;
    private float langBackDefaultY;
    private float instrDefaultY;

    void Awake()
    {
        // A zero-duration scale tween shrinks the back button at once, so the first subpage opened
        // can grow it from nothing.
        backButton.DOScale(0, 0);
        backButton.gameObject.SetActive(false);
        contentInstructions.gameObject.SetActive(false);
        contentAbout.gameObject.SetActive(false);
        // These values are captured before any tween runs; revertSettingsUI restores these exact
        // values.
        settBackDefaultY = settingsBackground.localPosition.y;
        settBackDefaultSize = new Vector2(settingsBackground.sizeDelta.x, settingsBackground.sizeDelta.y);
        topDefaultY = top.localPosition.y;
        langBackDefaultY = languageBackground.localPosition.y;
        instrDefaultY = contentInstructions.localPosition.y;
    }

    void Start()
    {
        if (PlayerController.Data.sounds)
        {
            soundsButton.sprite = onButton;
        }
        else
        {
            soundsButton.sprite = offButton;
        }
        // langSprite is indexed directly by the stored language, so it needs an entry for each
        // index from 0 to 5.
        langImage.sprite = langSprite[PlayerController.Data.lang];
    }

	public void OnBackButtonClick()
    {
        ScreenController.MenuPlayer.playSingleTileMenu();
        revertSettingsUI();
    }

    public void revertSettingsUI()
    {
        settingsTitle.text = LanguageManager.Instance.GetTextValue("SETTINGS");
        settingsBackground.DOLocalMoveY(settBackDefaultY, FADE_OUT_TIME);

        settingsBackground.DOSizeDelta(settBackDefaultSize, FADE_OUT_TIME);

        // The back button is deactivated only after it finishes shrinking, so the shrink stays
        // visible.
        backButton.DOScale(0, FADE_OUT_TIME).OnComplete(() =>
        {
            backButton.gameObject.SetActive(false);
        });

        // The subpages raise the top bar relative to its current position, so restoring the
        // recorded absolute value undoes that offset.
        top.DOLocalMoveY(topDefaultY, FADE_OUT_TIME);

        languageBackground.DOLocalMoveY(langBackDefaultY, FADE_OUT_TIME);
        content.gameObject.SetActive(true);
        // Only one subpage is expected to be open: About is simply hidden, while Instructions is
        // first snapped back to its recorded Y with a zero-duration tween. That snap lets the next
        // OnInstructionsClick slide it to 0 again from the same starting point.
        if (contentAbout.gameObject.activeInHierarchy)
        {
            contentAbout.gameObject.SetActive(false);
        }
        else if (contentInstructions.gameObject.activeInHierarchy)
        {
            contentInstructions.DOLocalMoveY(instrDefaultY, 0);
            contentInstructions.gameObject.SetActive(false);
        }
    }

    public void OnSwitchLanguageClick(bool right)
    {
        ScreenController.MenuPlayer.playSingleTileMenu();
        if (right)
        {
            // Wraps around the six language indices: stepping right from 5 gives 0, and stepping
            // left from 0 gives 5.
            if (PlayerController.Data.lang == 5)
            {
                PlayerController.Data.lang = 0;
            }
            else
            {
                PlayerController.Data.lang++;
            }
        }
        else
        {
            if (PlayerController.Data.lang == 0)
            {
                PlayerController.Data.lang = 5;
            }
            else
            {
                PlayerController.Data.lang--;
            }
        }
        // The flag dims to 0.2 over 0.1 s, swaps its sprite when that fade completes, then fades
        // back to full opacity.
        langImage.DOFade(0.2f, 0.1f).OnComplete( () =>
        {
            langImage.sprite = langSprite[PlayerController.Data.lang];
            langImage.DOFade(1f, 0.1f);
        });
        // The new language is applied before the sounds label is rewritten below, so the label
        // comes out in the newly chosen language.
        PlayerController.PlayerInstance.setLangByID(PlayerController.Data.lang);
        MenuController.Instance.reloadSongEntryStates();
        if (PlayerController.Data.sounds)
        {
            soundsButtonText.text = LanguageManager.Instance.GetTextValue("SOUNDS_ON");
        }
        else
        {
            soundsButtonText.text = LanguageManager.Instance.GetTextValue("SOUNDS_OFF");
        }
    }

    public void OnSoundsClick()
    {
        if (PlayerController.Data.sounds)
        {
            soundsButtonText.text = LanguageManager.Instance.GetTextValue("SOUNDS_OFF");
            PlayerController.Data.sounds = false;
            soundsButton.sprite = offButton;
        }
        else
        {
            soundsButtonText.text = LanguageManager.Instance.GetTextValue("SOUNDS_ON");
            // The click is played only in the branch that turns sounds on.
            ScreenController.MenuPlayer.playSingleTileMenu();
            PlayerController.Data.sounds = true;
            soundsButton.sprite = onButton;
        }
    }

    public void OnAboutClick()
    {
        ScreenController.MenuPlayer.playSingleTileMenu();
        settingsTitle.text = LanguageManager.Instance.GetTextValue("ABOUT");
        // The back button must be activated before its scale tween so that the grow-in animation
        // can be seen.
        backButton.gameObject.SetActive(true);
        backButton.DOScale(1, FADE_IN_TIME);

        contentAbout.gameObject.SetActive(true);
        settingsBackground.DOLocalMoveY(0, FADE_IN_TIME);
        // About uses a 980 x 960 background, raises the top bar 15 units and moves the language
        // panel down to y = -1280.
        settingsBackground.DOSizeDelta(new Vector2(980, 960), FADE_IN_TIME);
        top.DOLocalMoveY(top.localPosition.y + 15f, FADE_IN_TIME);
        languageBackground.DOLocalMoveY(-1280, FADE_IN_TIME);
        content.gameObject.SetActive(false);
    }

    public void OnInstructionsClick()
    {
        ScreenController.MenuPlayer.playSingleTileMenu();
        settingsTitle.text = LanguageManager.Instance.GetTextValue("INSTRUCTIONS");

        backButton.gameObject.SetActive(true);
        backButton.DOScale(1, FADE_IN_TIME);

        contentInstructions.gameObject.SetActive(true);
        contentInstructions.DOLocalMoveY(0, FADE_IN_TIME);

        settingsBackground.DOLocalMoveY(0, FADE_IN_TIME);
        // Instructions uses a taller 980 x 1280 background and raises the top bar 175 units.
        settingsBackground.DOSizeDelta(new Vector2(980, 1280), FADE_IN_TIME);

        top.DOLocalMoveY(top.localPosition.y + 175f, FADE_IN_TIME);

        languageBackground.DOLocalMoveY(-1280, FADE_IN_TIME);
        content.gameObject.SetActive(false);
    }
}
