/*
 * Drives the battle camera. Each frame it zooms an orthographic main camera and a perspective
 * background camera by the distance between two ship transforms, and eases the shake parent back
 * to rest. Shakes are rate-limited by a timer that Update advances. In the menus a coroutine
 * glides the background camera sideways between screens. OnMatchStart cancels that glide,
 * recentres the background camera, and turns off both the blur and the menu FOV tween.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using UnityStandardAssets.Utility;

public class CameraController : MonoSingleton<CameraController>
{
    public FollowTarget cameraFollow;
    public Transform myShip;
    public Transform enemyShip;
    public float distance;
    public Camera mainCamera;
    public Camera backgroundCamera;
    public GameObject shakerParent;
    /// <summary>
    /// Seconds since the last accepted shake; Update advances it even while no ships are assigned.
    /// </summary>
    float shakeTimer = 0;
    public float smoothTime = 0.1f;
    private Vector3 velocity = Vector3.zero;
    float shakeCooldown = 1;
    public Vector2 range = new Vector2(3, 18);
    public float speed = 1f;
    TweenFOV backCameraMainMenuTween;

    public override void Init()
    {
        base.Init();
        cameraFollow = GetComponent<FollowTarget>();
        backCameraMainMenuTween = backgroundCamera.GetComponent<TweenFOV>();
    }

    void Update()
    {
        shakeTimer += Time.deltaTime;
        // Zoom does nothing until both ship transforms are set; GameController sets them once an
        // enemy is found.
        if (myShip == null || enemyShip == null)
            return;

        // Measured in the XY plane, since converting to Vector2 drops z. Example with the default
        // range 3 to 18: ships 10 apart give size 10 and FOV target 60; ships 25 apart clamp to 18
        // and FOV 68. Lerping by deltaTime*speed covers part of the gap each frame, so the zoom
        // eases instead of jumping.
        distance = Vector2.Distance(myShip.position, enemyShip.position);
        float targetSize = distance;
        targetSize = Mathf.Clamp(targetSize, range.x, range.y);
        mainCamera.orthographicSize = Mathf.Lerp(mainCamera.orthographicSize, targetSize, Time.deltaTime * speed);
        float targetFieldOfView = 50 + targetSize;
        backgroundCamera.fieldOfView = Mathf.Lerp(backgroundCamera.fieldOfView, targetFieldOfView, Time.deltaTime * speed);
        if (mainCamera.transform.localPosition != Vector3.zero)
        {
            // iTween shakes displace shakerParent, so this smooths it back to its local origin.
            shakerParent.transform.localPosition = Vector3.SmoothDamp(shakerParent.transform.localPosition, Vector3.zero, ref velocity, smoothTime);
        }
    }
    
    /// <summary>
    /// Calls within shakeCooldown (1 second by default) of the last accepted shake are dropped. The
    /// timer starts at 0, so shakes in the first second are dropped too.
    /// </summary>
    public void ShakeMainCam(float shakeAmount, float shakeDuration)
    {
        if (shakeTimer < shakeCooldown)
            return;
        shakeTimer = 0;
        iTween.ShakePosition(shakerParent, Vector3.one * shakeAmount, shakeDuration);
    }

    public void ShowBlur(bool show)
    {
        backgroundCamera.GetComponent<BlurOptimized>().enabled = show;
    }

    internal void OnMatchStart()
    {
        ShowBlur(false);
        StopAllCoroutines();
        backgroundCamera.transform.localPosition = Vector3.zero;
        backCameraMainMenuTween.enabled = false;
        backgroundCamera.fieldOfView = 60;
    }

    /// <summary>
    /// Indices 0, 1 and 2 map to x of -5, 0 and 5, and any other index targets the origin.
    /// </summary>
    internal void MoveBackgroundCamera(int screenIndex)
    {
        Vector3 target = Vector3.zero;
        switch (screenIndex)
        {
            case 0:
                target.x = -5;
                break;
            case 1:
                target.x = 0;
                break;
            case 2:
                target.x = 5;
                break;
        }
        // Cancels any earlier glide, and every other coroutine on this component, so only one
        // glide runs.
        StopAllCoroutines();
        StartCoroutine(MoveBackgroundCameraCR(target));
    }

    Vector3 currentVelocity;
    float backSmoothTime = 2;
    /// <summary>
    /// Takes one SmoothDamp step per frame with a 2-second smooth time, and runs until the position
    /// equals the target or StopAllCoroutines ends it.
    /// </summary>
    private IEnumerator MoveBackgroundCameraCR(Vector3 target)
    {
        while (true)
        {
            yield return null;
            if (backgroundCamera.transform.localPosition != target)
            {
                backgroundCamera.transform.localPosition = Vector3.SmoothDamp(backgroundCamera.transform.localPosition, target, ref currentVelocity, backSmoothTime);
            }
            else
            {
                break;
            }
        }
    }
}
