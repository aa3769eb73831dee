/*
 * A tile that turns pointer events into score and visual feedback. A tap on a tile with ID 0 or
 * more scores, key tiles add keys until the final-keys phase, and non-hold tiles shrink briefly
 * and fade. Hold tiles show a circle and two gradient sprites: initCircleSprite places them and
 * parents them to the tile, setCirclePos detaches them and follows the finger while getHoldScore
 * adds a point per quarter-screen climbed, and OnPointerReleased reattaches and fades them.
 * DoOnAwake must have cached the sprite renderers before either fade runs.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Cube : BlankCube
{
    /// <summary>
    /// Stays -3 until assignNextId; since lastCreatedID also starts at -3, the first two tiles get
    /// -2 and -1 and do not score on tap, and the third gets 0.
    /// </summary>
    public int ID = -3;
    /// <summary>
    /// Shared by every Cube; resetID sets it back for all of them.
    /// </summary>
    public static int lastCreatedID = -3;
    private Note note;
    public int IDtileRow;
    public Cube subQuadDouble;
	public Text startText;
	public bool isHold = false;
    public bool isKey = false;
    public RectTransform circleSprite;
    public RectTransform gradientSprite;
    public RectTransform gradientBottomSprite;    
    private bool bonusScoreWholeHold = false;
    public bool wasClicked;
    float circleSizeHalf;
    float GRADIENT_SCALE_CONST;
    float gradientSizeHalf;
    Vector3 tempCirclePos;
    Vector3 tempGradientPos;
    Vector3 tempGradientBottomPos;
    Vector3 tempGradientBottomScale;
    bool fadeFinished = true;
    bool breakFade = false;
    SpriteRenderer gradientSpriteRenderer;
    SpriteRenderer gradientBottomSpriteRenderer;
    int holdPositionMultiplier = 1;
    public RectTransform root;
    bool lockedToQuad;
    Vector2 hitPos;

    public void OnPointerDown()
    {
        if (ID >= 0)
        {
            if (!isKey || GameController.Instance.movementController.finalKeys)
            {
                GameController.Instance.addScore(1);
            }
        }
        if (isKey && !GameController.Instance.movementController.finalKeys)
        {
            PlayerController.Data.keys++;
            GameController.Instance.showTopBarOnly();
        }

        if (!isHold)
        {
            // DORewind on the transform returns its tweens to their start, so the tile springs
            // back to full size after shrinking 5% in 0.15 s.
            t.DOScaleX(t.localScale.x * 0.95f, 0.15f).OnComplete(() =>
            {
                t.DORewind();
            });
            t.DOScaleY(t.localScale.y * 0.95f, 0.15f).OnComplete(() =>
            {
                t.DORewind();
            });
            getRenderer().material.DOFade(0.2f, 0.25f);
        }
    }

    public void OnPointerAutoplayer()
    {
        if (ID >= 0 && !isKey)
        {
            GameController.Instance.addScore(1);
        }
    }

    public void OnPointerPressed(Vector2 pointerPosition)
    {
        if (isHold)
        {
            getHoldScore(pointerPosition);
            setCirclePos(pointerPosition);
        }
    }

    /// <summary>
    /// Uses the position last given to setHitPos, or zero if none was given.
    /// </summary>
    public void OnPointerPressed()
    {
        OnPointerPressed(hitPos);
    }

    public void OnPointerReleased()
    {        
        if (isHold && wasClicked)
        {            
            // Reattached so the faded sprites travel with the tile again.
            lockOntoQuad();
            getRenderer().material.DOFade(0.2f, 0.25f);
            fadeFinished = false;
            gradientSpriteRenderer.DOFade(0.2f, 0.25f);
            // If initCircleSprite ran while this fade was still going, the fade would undo its
            // instant full alpha, so the callback restores it.
            gradientBottomSpriteRenderer.DOFade(0.2f, 0.25f).OnComplete(()=> 
            {
                fadeFinished = true;
                if(breakFade)
                {                    
                    gradientSpriteRenderer.DOFade(1f, 0f);
                    gradientBottomSpriteRenderer.DOFade(1f, 0f);
                }
                breakFade = false;
            });
            bonusScoreWholeHold = false;
        }
    }

    public override void DoOnAwake()
    {
        base.DoOnAwake();
        // Hidden until initCircleSprite shows them; the renderers cached below are needed by the
        // fades in initCircleSprite and OnPointerReleased.
        circleSprite.gameObject.SetActive(false);
        gradientSprite.gameObject.SetActive(false);
        gradientBottomSprite.gameObject.SetActive(false);
        gradientSpriteRenderer = gradientSprite.GetComponent<SpriteRenderer>();
        gradientBottomSpriteRenderer = gradientBottomSprite.GetComponent<SpriteRenderer>();
        holdPositionMultiplier = 1;
        bonusScoreWholeHold = false;
    }


    public override void DoOnUpdate()
    {
        base.DoOnUpdate();
        if (startText != null)
        {
            // The midpoint of the top and bottom edges is the tile's center, e.g. top 3 and bottom
            // -1 give 1.
            startText.GetComponent<RectTransform>().position = new Vector3(t.position.x, getTopEdgePositionY() - (getTopEdgePositionY() - getBottomEdgePositionY()) / 2);
        }
    }

    public void assignNoteToPlay(Note note)
	{
        this.note = note;
    }

    public void assignNextId()
    {
        lastCreatedID++;
        this.ID = lastCreatedID;
    }

    public void resetID()
    {
        this.ID = -3;
        lastCreatedID = -3;
    }

    /// <summary>
    /// Initializes the circle sprite and gradient sprites
    /// </summary>
    public void initCircleSprite()
    {
        if (!fadeFinished)
        {
            // Tells the running release fade to restore full alpha when it finishes.
            breakFade = true;
        }

        circleSprite.gameObject.SetActive(true);
        gradientSprite.gameObject.SetActive(true);
        gradientBottomSprite.gameObject.SetActive(true);
        
        gradientSpriteRenderer.DOFade(1f, 0f);
        gradientBottomSpriteRenderer.DOFade(1f, 0f);
        // The circle sits 0.75 above the tile's bottom edge, at z -2, in front of the gradients at
        // -1.5.
        tempCirclePos = new Vector3(t.localPosition.x, t.localPosition.y - t.localScale.y / 2 + 0.75f, -2);
        circleSprite.localPosition = tempCirclePos;

        //Gradient
        //300f is specified by gradient sprite sheet, if the size will change we will need to change it
        //Thats why we store it once

        if (GRADIENT_SCALE_CONST == 0)
        {
            // Set on the first call only, so the sizes below keep the tile width of that call;
            // gradientSizeHalf works out to half that width, e.g. width 2 gives 1.
            GRADIENT_SCALE_CONST = gradientSprite.localScale.y;

            circleSizeHalf = circleSprite.localScale.x / 2;
            gradientSprite.localScale = new Vector2(GRADIENT_SCALE_CONST * t.localScale.x, GRADIENT_SCALE_CONST * t.localScale.x);
            gradientSizeHalf = gradientSprite.localScale.y / GRADIENT_SCALE_CONST / 2;
        }

        tempGradientBottomScale = new Vector3(gradientSprite.localScale.x, 1);
        gradientBottomSprite.localScale = tempGradientBottomScale;

        tempGradientPos = new Vector3(t.localPosition.x, t.localPosition.y - t.localScale.y / 2 + gradientSizeHalf, -1.5f);
        gradientSprite.localPosition = tempGradientPos;

        tempGradientBottomPos = new Vector3(t.localPosition.x, t.localPosition.y - t.localScale.y / 2 + 0.005f, -1.5f);
        gradientBottomSprite.localPosition = tempGradientBottomPos;

        lockOntoQuad();
    }

    public void disableCircleSprite()
    {
        circleSprite.gameObject.SetActive(false);
        gradientSprite.gameObject.SetActive(false);
        unlockFromQuad();
    }

    public void lockOntoQuad()
    {
        lockedToQuad = true;
        // SetParent keeps world positions by default, so the sprites stay where they are and from
        // then on move with the tile.
        circleSprite.SetParent(t);
        gradientSprite.SetParent(t);
        gradientBottomSprite.SetParent(t);
    }

    public void unlockFromQuad()
    {
        lockedToQuad = false;
        circleSprite.SetParent(root);
        gradientSprite.SetParent(root);
        gradientBottomSprite.SetParent(root);
    }

    /// <summary>
    /// Validates if hold pressed on the right position
    /// </summary>
    /// <param name="mousePosition"></param>
    /// <returns></returns>
    public bool isValidHoldStartPosition(Vector2 mousePosition)
    {
        if (!this.isHold)
        {
            return true;
        }
        //if user touches beglown half of bottom board => later could be 0.75
        // (initial screenheight percentage offset) 
        // + (1 percentage of screenHeight - initial offset)/2
        // NOT CONST because eventually all tiles sizes could be adjusted and own bottom line offset could be set
        //NOTE: correctly calculated and changed for single tap protection
        if (mousePosition.y > getBottomEdgePositionY() && mousePosition.y < getBottomEdgePositionY() + ((ScreenController.cameraHeight / 4) * 1.5f))
        {
            return true;
        }
        return false;
    }

    private void getHoldScore(Vector2 pos)
    {
        // The tile height in quarter-screen steps; with height 6 and camera height 8 this is 3, so
        // points come as the finger passes 2 and 4 above the bottom edge, and the multiplier stops
        // at 3.
        float maxScorePerQuadCount = t.localScale.y / (ScreenController.cameraHeight / 4);

        if (pos.y >
                getBottomEdgePositionY() + ((ScreenController.cameraHeight / 4) * holdPositionMultiplier) && holdPositionMultiplier < maxScorePerQuadCount)
        {
            GameController.Instance.addScore(1);
            holdPositionMultiplier++;
        }
    }

    public void setHitPos(Vector2 pos)
    {
        hitPos = pos;
    }

    /// <summary>
    /// Sets circle and gradient sprite position in proportion to the users touch position
    /// </summary>
    /// <param name="pos">Touch position</param>
    public void setCirclePos(Vector2 pos)
    {
        if (lockedToQuad)
        {
            unlockFromQuad();
        }
        Vector2 circlePos = new Vector2(pos.x, pos.y);        

        //if user goes out of gradient sprite limits - circle should use only limits
        if (circlePos.y < (getBottomEdgePositionY() + circleSizeHalf)) circlePos.y = getBottomEdgePositionY() + circleSizeHalf;
        else
            if (circlePos.y > (getTopEdgePositionY() - circleSizeHalf)) circlePos.y = getTopEdgePositionY() - circleSizeHalf;
        tempCirclePos.y = circlePos.y;
        circleSprite.localPosition = tempCirclePos;

        //same as above, but now we increase the gradient scale in case quad size changes
        if (pos.y < (getBottomEdgePositionY() + gradientSizeHalf))
        {
            pos.y = (getBottomEdgePositionY() + gradientSizeHalf);
        }
        else
        if (pos.y > (getTopEdgePositionY() - gradientSizeHalf))
        {
            // Reaching the top edge earns one bonus point per press; OnPointerReleased re-arms it.
            if (!bonusScoreWholeHold)
            {
                bonusScoreWholeHold = true;
                GameController.Instance.addScore(1);
            }
            pos.y = (getTopEdgePositionY() - gradientSizeHalf);
        }
        tempGradientPos.y = pos.y;
        gradientSprite.localPosition = tempGradientPos;

        // The bar spans from the bottom edge to the gradient's lower edge; with the gradient
        // center 3 above the bottom edge and gradientSizeHalf 1, the y scale is 200 and the bar's
        // center sits 1 above the edge.
        tempGradientBottomScale.y = ((pos.y - gradientSizeHalf) - getBottomEdgePositionY()) * 100;
        gradientBottomSprite.localScale = tempGradientBottomScale;
        tempGradientBottomPos.y = getBottomEdgePositionY() + (tempGradientBottomScale.y / 100 / 2);
        gradientBottomSprite.localPosition = tempGradientBottomPos;
    }
}
