/*
 * Configures one reusable dialog panel in four layouts: a challenge prompt, a challenge result, a
 * lose screen and a win screen. Awake caches the panel's RectTransform, the header's
 * RectTransform, the starting positions of two text lines and the star setter. setDialogType then
 * resets the shared positions and applies one layout's size, offsets, sprites and localized texts,
 * and Start applies whatever dialogType holds. The callbacks for the two buttons are replaced at
 * run time through setOnClickAction and setOnClickExitAction. The score shown in both challenge
 * layouts is read from PlayerController.Data.levelScores[20].
 */
using UnityEngine;
using UnityEngine.UI;

public class CommonDialog : MonoBehaviour
{
    //general options
    public enum DialogType
    {
        CHALLENGE,
        CHALLENGE_RESULT,
        FINISH_WIN,
        FINISH_LOSE
    }

    /// <summary>
    /// The logo is shown in two layouts only: challengeLogoSprite for CHALLENGE and winLogoSprite
    /// for FINISH_WIN.
    /// </summary>
    public Sprite challengeLogoSprite, winLogoSprite;
    /// <summary>
    /// blueTop is the header background for FINISH_LOSE alone, and orangeTop is used by the other
    /// three types.
    /// </summary>
    public Sprite orangeTop, blueTop;
    /// <summary>
    /// blueBtn backs the main button in CHALLENGE and FINISH_WIN, and orangeBtn backs it in the two
    /// layouts whose button restarts.
    /// </summary>
    public Sprite blueBtn, orangeBtn;

    public Image header; //orange
    public Image logo; //orange
    public Text headerText;

    /// <summary>
    /// The content of these three stacked texts changes with each type, and topLine and middleLine
    /// are also moved in some layouts, so Awake records their starting positions.
    /// </summary>
    public Text topLine, middleLine, bottomLine;

    /// <summary>
    /// These are the panel sizes written to sizeDelta: 980x980 for the one-button layouts CHALLENGE
    /// and FINISH_WIN, 980x1160 for FINISH_LOSE and 980x1000 for CHALLENGE_RESULT.
    /// </summary>
    Vector2 standardSize = new Vector2(980, 980);
    Vector2 twoButtonSize = new Vector2(980, 1160);
    Vector2 twoButtonSizeChallengeResult = new Vector2(980, 1000);

    /// <summary>
    /// Awake overwrites this with the StarCrownGraphicsSetter on the same GameObject, so that
    /// component must be present; if it is missing, GetComponent gives null and the init call
    /// throws.
    /// </summary>
    [HideInInspector]
    public StarCrownGraphicsSetter starGraphicSetter;

    public DialogType dialogType;

    public Button dialogButton, exitButton;

    /// <summary>
    /// This rect is assigned in the inspector and moved in every layout, while topContentRect is
    /// taken from the header in Awake.
    /// </summary>
    public RectTransform middleContentRect;

    RectTransform topContentRect;
    /// <summary>
    /// These positions are captured once, before any layout has moved the lines, so each
    /// setDialogType call can put the lines back.
    /// </summary>
    Vector3 topLinePosition, middleLinePosition;

    [Range(0, 3)]
    public int starCount;

    // Use this for initialization
    void Awake()
    {
        // setDialogType uses everything cached here, so it must not run before this Awake. The
        // line positions are read now so later calls can undo the shifts that CHALLENGE_RESULT and
        // FINISH_LOSE make.
        t = GetComponent<RectTransform>();
        topContentRect = header.GetComponent<RectTransform>();
        topLinePosition = topLine.rectTransform.localPosition;
        middleLinePosition = middleLine.rectTransform.localPosition;

        starGraphicSetter = GetComponent<StarCrownGraphicsSetter>();
        // init runs here, before setDialogType calls Activate or Deactivate on the setter.
        starGraphicSetter.init();
    }


    /// <summary>
    /// The callback takes no arguments, so callers capture any data they need; MenuController, for
    /// example, passes a lambda that calls playSong(20).
    /// </summary>
    public delegate void OnClickHandler();
    OnClickHandler handler;
    OnClickHandler exitHandler;
    RectTransform t;

    void Start()
    {
        // Every dialog opens in the challenge layout unless a caller already chose another type.
        setDialogType(dialogType);
    }

    /// <summary>
    /// Sets the action that will be called when start button is clicked
    /// </summary>
    /// <param name="newHandler"></param>
    public void setOnClickAction(OnClickHandler newHandler)
    {
        // The listener reads the field only when clicked, so a null handler throws at click time
        // and not here. RemoveAllListeners drops listeners added earlier from script, so repeated
        // calls leave one listener instead of stacking them.
        handler = newHandler;
        dialogButton.onClick.RemoveAllListeners();
        dialogButton.onClick.AddListener(() =>
        {
            handler();
        });
    }

    /// <summary>
    /// Sets the action that will be called when exit button is clicked
    /// </summary>
    /// <param name="newHandler"></param>
    public void setOnClickExitAction(OnClickHandler newHandler)
    {
        // This follows the same scheme as setOnClickAction, but for the exit button and its own
        // field.
        exitHandler = newHandler;
        exitButton.onClick.RemoveAllListeners();
        exitButton.onClick.AddListener(() =>
        {
            exitHandler();
        });
    }

    /// <summary>
    /// Loads dialog type
    /// </summary>
    public void setDialogType(DialogType type)
    {
        // The type is stored so it can be read back, and Start reapplies whatever this field
        // holds.
        dialogType = type;

        // These default button and line positions are set first, and each case below overrides
        // whatever it needs.
        dialogButton.GetComponent<RectTransform>().localPosition = new Vector3(0, -434, 0);
        exitButton.GetComponent<RectTransform>().localPosition = new Vector3(0, -484, 0);
        topLine.rectTransform.localPosition = topLinePosition;
        middleLine.rectTransform.localPosition = middleLinePosition;

        // Every call puts the canvas back on the Dialog layer. MenuController.showProgressDialog
        // moves it to Dim with order -1, so a call made while the progress dialog is open lifts
        // the panel to Dialog again but leaves sortingOrder at -1.
        GetComponent<Canvas>().sortingLayerName = "Dialog";

        switch (type)
        {
            // This is the single-button prompt: the exit button and header text are hidden and the
            // challenge logo is shown. The middle line shows scoreCount from levelScores[20], the
            // same index that MenuController's challenge button passes to playSong.
            case DialogType.CHALLENGE:
                starGraphicSetter.Deactivate();
                headerText.gameObject.SetActive(false);
                exitButton.gameObject.SetActive(false);

                dialogButton.GetComponent<RectTransform>().localPosition = new Vector2(0, -434);

                topContentRect.localPosition = new Vector2(0, 421);
                middleContentRect.localPosition = new Vector2(0, 0);

                t.sizeDelta = standardSize;

                topLine.text = SmartLocalization.LanguageManager.Instance.GetTextValue("BEST");
                // Concatenating with "" turns the int score into text, and this throws if
                // levelScores has fewer than 21 entries.
                middleLine.text = "" + PlayerController.Data.levelScores[20].scoreCount;
                bottomLine.text = SmartLocalization.LanguageManager.Instance.GetTextValue("TILES_SEC");

                header.sprite = orangeTop;

                dialogButton.image.sprite = blueBtn;
                dialogButton.transform.GetChild(0).GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("CHALLENGE");
                exitButton.transform.GetChild(0).GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("QUIT");
                logo.gameObject.SetActive(true);
                logo.sprite = challengeLogoSprite;
                break;

            // This is a two-button layout under a Game Over header, in a 980x1000 panel. The main
            // button ends at y -260 and the exit button below it at -433, since the later
            // assignment in this case replaces the -311.
            case DialogType.CHALLENGE_RESULT:
                starGraphicSetter.Deactivate();
                headerText.gameObject.SetActive(true);
                exitButton.gameObject.SetActive(true);

                dialogButton.GetComponent<RectTransform>().localPosition = new Vector2(0, -311);

                topContentRect.localPosition = new Vector2(0, 414);
                middleContentRect.localPosition = new Vector2(0, 169);

                t.sizeDelta = twoButtonSizeChallengeResult;

                dialogButton.GetComponent<RectTransform>().localPosition = new Vector3(0, -260, 0);
                exitButton.GetComponent<RectTransform>().localPosition = new Vector3(0, -433, 0);

                // In this layout the middle and top lines are moved down; the next type starts
                // from their first positions again.
                middleLine.GetComponent<RectTransform>().localPosition = new Vector2(0, 40);
                topLine.rectTransform.localPosition = new Vector2(0, -98);

                // The header text is white in both layouts that show it with a Game Over title.
                headerText.color = Colors.getColor(Colors.WHITE);
                headerText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("GAME_OVER");
                topLine.text = SmartLocalization.LanguageManager.Instance.GetTextValue("TILES_SEC");
                middleLine.text = "" + PlayerController.Data.levelScores[20].scoreCount;
                bottomLine.text = SmartLocalization.LanguageManager.Instance.GetTextValue("TILES_SEC");

                header.sprite = orangeTop;

                dialogButton.image.sprite = orangeBtn;
                dialogButton.transform.GetChild(0).GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("RESTART");
                exitButton.transform.GetChild(0).GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("QUIT");

                logo.gameObject.SetActive(false);
                break;

            // This is the only layout that activates the star graphic and uses the blue header.
            // The panel grows to 980x1160 to fit the stars and two buttons, and the exit button
            // drops to -525.
            case DialogType.FINISH_LOSE:
                starGraphicSetter.Activate();
                headerText.gameObject.SetActive(true);
                exitButton.gameObject.SetActive(true);

                dialogButton.GetComponent<RectTransform>().localPosition = new Vector2(0, -340);
                exitButton.GetComponent<RectTransform>().localPosition = new Vector3(0, -525, 0);

                topContentRect.localPosition = new Vector2(0, 495);
                middleContentRect.localPosition = new Vector2(0, 60);
                // Only middleLine moves in this layout; topLine stays at its cached position and
                // its text is emptied.
                middleLine.rectTransform.localPosition = new Vector2(0, -98.5f);

                t.sizeDelta = twoButtonSize;

                topLine.text = "";
                middleLine.text = "1234";
                bottomLine.text = "Best: 1234";

                header.sprite = blueTop;

                headerText.color = Colors.getColor(Colors.WHITE);
                headerText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("GAME_OVER");

                dialogButton.image.sprite = orangeBtn;
                dialogButton.transform.GetChild(0).GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("RESTART");

                exitButton.transform.GetChild(0).GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("QUIT");

                logo.gameObject.SetActive(false);
                break;

            // The geometry and hidden exit button match CHALLENGE, but this layout shows the win
            // logo, an OK button and a localized bottom line.
            case DialogType.FINISH_WIN:
                starGraphicSetter.Deactivate();
                headerText.gameObject.SetActive(false);
                exitButton.gameObject.SetActive(false);

                dialogButton.GetComponent<RectTransform>().localPosition = new Vector2(0, -434);

                topContentRect.localPosition = new Vector2(0, 421);
                middleContentRect.localPosition = new Vector2(0, 0);

                t.sizeDelta = standardSize;

                topLine.text = "99. Jingle Bells";
                middleLine.text = "12345";
                bottomLine.text = SmartLocalization.LanguageManager.Instance.GetTextValue("MASTERPIECE");

                header.sprite = orangeTop;

                headerText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("GAME_OVER");
                dialogButton.image.sprite = blueBtn;
                dialogButton.transform.GetChild(0).GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("OK");
                logo.gameObject.SetActive(true);
                logo.sprite = winLogoSprite;
                break;
        }

    }
}
