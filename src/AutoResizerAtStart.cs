/*
 * At start, widens this RectTransform to 1080 times the screen's height-to-width ratio, keeping
 * its height.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoResizerAtStart : MonoBehaviour
{
    RectTransform r;
    void Start()
    {
        r = GetComponent<RectTransform>();
        r.sizeDelta = new Vector2(((float)Screen.height / Screen.width) * 1080, r.sizeDelta.y);
    }
}
