/*
 * Drifts a background plane through random positions and occasional right-angle turns, as a chain
 * of eased tweens, while particles play. Awake caches the plane's transform, and Start, which
 * needs it, works out how far the center may stray; StartMovement then begins the chain. Each
 * step's tween callback starts the next randomMove coroutine, and moveCoroutineLock makes that
 * coroutine wait until the previous rotation ends. ForceStopMovement ends the chain, clears the
 * lock and eases the plane back to center.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BackgroundController : MonoBehaviour {
    
    public GameObject plane;
    public ParticleSystem particles;
    Coroutine moveCoroutine;
    float maxYrange;
    float maxXrange;
    Vector3 pos;
    float STATIC_Z = 11f;
    float rot = 0f;
    float[] rotationAngles = { 0f, 90f, 180f, 270f };
    float precision = 10000f;
    Transform planeTransform;
    bool moveCoroutineLock = false;
    
    void Awake()
    {
        planeTransform = plane.transform;
    }
	
    void Start()
    {
        pos = new Vector3();
        pos.z = STATIC_Z;
        // Half of how far the plane's scale exceeds the camera width, e.g. a scale of 30 and a
        // width of 20 give 5, so x targets fall between -5 and 5.
        maxXrange = (planeTransform.localScale.x - ScreenController.cameraWidth) / 2;
        maxYrange = (planeTransform.localScale.y - ScreenController.cameraHeight) / 2;
    }

    public void StartMovement()
    {
        moveCoroutine = StartCoroutine(randomMove());
        particles.Play();
	}

    public void ForceStopMovement()
    {
        StopCoroutine(moveCoroutine);
        // The running move's OnComplete would start the next move, so it goes too.
        planeTransform.DOKill();
        // Cleared so the next StartMovement does not wait on a lock that no tween callback will
        // release any more.
        moveCoroutineLock = false;
        planeTransform.DOMove(new Vector3(0, 0, STATIC_Z), getRandomFloat(0.75f, 4.0f)).SetEase(Ease.InOutSine).OnComplete(() =>
        {
            particles.Pause();
        });
    }

    public void bringToLoadingLayer()
    {
        gameObject.layer = 9; //loading
        pos.z = STATIC_Z;
    }

    public void bringToDefaultLayer()
    {
        gameObject.layer = 0; //default
        pos.z = STATIC_Z;
    }

    #region bg movement

    IEnumerator randomMove()
    {
        rot = rotationAngles[Utils.r.Next(0, rotationAngles.Length)];
        pos.x = getRandomFloat(-maxXrange, maxXrange);
        pos.y = getRandomFloat(-maxYrange, maxYrange);
        
        while(moveCoroutineLock)
        {
            yield return new WaitForEndOfFrame();
        }
        moveCoroutineLock = true;
        if (rot != planeTransform.eulerAngles.z && Utils.r.Next(0, 100) < 15)
        {
            planeTransform.DOMove(new Vector3(0, 0, STATIC_Z), getRandomFloat(0.75f, 4.0f)).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                planeTransform.DORotate(new Vector3(0, 0, rot), getRandomFloat(0.75f, 4.0f)).SetEase(Ease.InOutSine).OnComplete(() => moveCoroutineLock = false);
                // Started before the rotation ends; it picks its target, then waits on the lock,
                // which the rotation's callback clears.
                moveCoroutine = StartCoroutine(randomMove());
            });
        }
        else
        {
            planeTransform.DOMove(pos, getRandomFloat(0.75f, 4.0f)).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                moveCoroutineLock = false;
                moveCoroutine = StartCoroutine(randomMove());
            });
        }
        // The coroutine ends here; the next step comes from a tween callback, not from a loop.
        yield return null;
    }

    float getRandomFloat(float min, float max)
    {
        // Scales the bounds to integers, draws between them and scales back, keeping four decimal
        // places, e.g. 0.75 and 4.0 become 7500 and 40000.
        return (Utils.r.Next((int)(min * precision), (int)(max * precision))) / precision;
    }

    Vector3 RotateCornerAroundPoint(Vector3 Point, Vector3 Pivot, Vector3 Euler)
    {
        if (Euler.x == 0 && Euler.y == 0 && Euler.z == 0)
            return Point;

        Vector3 dir = Point - Pivot; // get point direction relative to pivot
        dir = Quaternion.Euler(Euler) * dir; // rotate it
        Point = dir + Pivot; // calculate rotated point
        return Point; // return it
    }
    #endregion
}
