/*
 * Shows a rating on three images, using star sprites for counts 0 to 3 and crown sprites for 4 to
 * 6, with -1 shown as three unlit crowns. Awake caches the holder's RectTransform and fills the
 * image slots, and setStarCount then picks a lit or unlit sprite for each slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarCrownGraphicsSetter : MonoBehaviour
{
	public GameObject starHolder;
	public Sprite onStarSprite, offStarSprite, onCrownSprite, offCrownSprite;

	public Image[] stars = new Image[3];

	[HideInInspector]
	public RectTransform starHolderTransform;
		// Use this for initialization
	void Awake ()
	{
		starHolderTransform = starHolder.GetComponent<RectTransform> ();
		init ();
	}

	public void init ()
	{
		// Slots are filled from the holder's first three children only when the first slot is
		// empty, so images assigned in the Inspector are kept.
		if (stars [0] == null) {
			stars [0] = starHolder.transform.GetChild (0).GetComponent<Image> ();
			stars [1] = starHolder.transform.GetChild (1).GetComponent<Image> ();
			stars [2] = starHolder.transform.GetChild (2).GetComponent<Image> ();
		}
	}

	public void Deactivate ()
	{
		starHolder.SetActive (false);
	}

	public void Activate ()
	{
		starHolder.SetActive (true);
	}

	public void setStarCount (int starCount)
	{
		// For example, a count of 5 gives lit, lit and unlit crowns, and a count of 2 gives lit,
		// lit and unlit stars. Counts outside -1 to 6 leave the sprites unchanged.
		switch (starCount) {
		case(6):
			stars [0].sprite = onCrownSprite;
			stars [1].sprite = onCrownSprite;
			stars [2].sprite = onCrownSprite;
			break;
		case(5):
			stars [0].sprite = onCrownSprite;
			stars [1].sprite = onCrownSprite;
			stars [2].sprite = offCrownSprite;
			break;
		case(4):
			stars [0].sprite = onCrownSprite;
			stars [1].sprite = offCrownSprite;
			stars [2].sprite = offCrownSprite;
			break;
		case(3):
			stars [0].sprite = onStarSprite;
			stars [1].sprite = onStarSprite;
			stars [2].sprite = onStarSprite;
			break;
		case(2):
			stars [0].sprite = onStarSprite;
			stars [1].sprite = onStarSprite;
			stars [2].sprite = offStarSprite;
			break;
		case(1):
			stars [0].sprite = onStarSprite;
			stars [1].sprite = offStarSprite;
			stars [2].sprite = offStarSprite;
			break;
		case(0):
			stars [0].sprite = offStarSprite;
			stars [1].sprite = offStarSprite;
			stars [2].sprite = offStarSprite;
			break;
		case(-1):
			stars [0].sprite = offCrownSprite;
			stars [1].sprite = offCrownSprite;
			stars [2].sprite = offCrownSprite;
			break;
		
		}
	}

}
