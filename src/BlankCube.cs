/*
 * Base tile that caches its RectTransform in Awake and forwards Awake and Update to virtual hooks
 * that subclasses override.
 */
using UnityEngine;

public class BlankCube : MonoBehaviour
{
    public RectTransform t;
    private Renderer r;

    void Awake()
    {
        t = GetComponent<RectTransform>();
        DoOnAwake();
    }


    void Update()
    {
        DoOnUpdate();
    }

    public virtual void DoOnAwake() { }
    public virtual void DoOnUpdate() { }

    /// <summary>
    /// Scale y counts as height around the center, e.g. height 4 at y 1 gives top 3 and bottom -1.
    /// </summary>
    public float getTopEdgePositionY() {
        return t.localScale.y / 2 + t.position.y;
    }

    internal float getBottomEdgePositionY()
    {
        return - t.localScale.y / 2 + t.position.y;
    }

    public Vector3 getCenterPosition()
    {
        return t.position;
    }

    public Renderer getRenderer()
    {
        if (r == null)
        {
            r = GetComponent<Renderer>();
        }
        return r;
    }
}
