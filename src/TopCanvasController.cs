using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The top bar over the menu and the game: level, XP, keys, stars and crowns, with "+amount" texts
/// for what a round adds. It slides up out of view when hidden.
/// </summary>
public class TopCanvasController : MonoBehaviour
{
    public Text levelText, xpText, keysText, starsText, crownsText;

    /// <summary>
    /// The "+amount" texts beside XP (0), crowns (1), stars (2) and keys (3).
    /// </summary>
    public Text[] newTexts = new Text[4];

    const float HIDDEN_OFFSET_Y = 300f;

    RectTransform t;
    float defaultY;

    void Awake()
    {
        t = GetComponent<RectTransform>();
        defaultY = t.localPosition.y;
    }

    public void reloadScoreData()
    {
        levelText.text = "" + PlayerController.Data.level;
        xpText.text = "" + PlayerController.Data.xp;
        keysText.text = "" + PlayerController.Data.keys;
        starsText.text = "" + PlayerController.Data.stars;
        crownsText.text = "" + PlayerController.Data.crowns;
    }

    /// <summary>
    /// Slides the bar into view, with the "+amount" texts as they are (the only way GameController
    /// shows it, keepNewTexts true).
    /// </summary>
    public void showTopBar(float duration, bool keepNewTexts)
    {
        t.DOLocalMoveY(defaultY, duration);
    }

    public void hideTopBar(float duration)
    {
        t.DOLocalMoveY(defaultY + HIDDEN_OFFSET_Y, duration);
    }

    public void showNewText(int which, int amount, float duration)
    {
        newTexts[which].text = "+" + amount;
        newTexts[which].gameObject.SetActive(true);
        newTexts[which].DOFade(1f, duration);
    }

    public void hideAllNewTexts(float duration)
    {
        foreach (Text newText in newTexts)
        {
            newText.DOFade(0f, duration).OnComplete(() => newText.gameObject.SetActive(false));
        }
    }

    /// <summary>
    /// The bar in its menu place at once, without the "+amount" texts.
    /// </summary>
    public void sendBackToDefault()
    {
        t.DOLocalMoveY(defaultY, 0f);
        hideAllNewTexts(0f);
    }
}
