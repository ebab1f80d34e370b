using UnityEngine;

/// <summary>
/// Tweens the target camera's orthographic size when the device turns between portrait and
/// landscape. Flat and unknown readings are ignored.
/// </summary>
public class CamOrientationFOV : MonoBehaviour
{
    DeviceOrientation currentOrientation;
    // Assign your camera to this field.
    public Camera target;
    // The original size of the camera.
    private float originalSize;
    // The portrait aspect ratio.
    private float portraitAspect;
    // The landscape aspect ratio.
    private float landscapeAspect;
    private float toPortraitSize = 6f;
    public float ToPortraitSize { get { return toPortraitSize; } }
    private float toLandscapeSize = 3.37f;
    public float ToLandscapeSize { get { return toLandscapeSize; } }
    // The time at which the animation started.
    private float animationStartTime;
    // The duration of the animation.
    private float switchTimeSeconds;
    // Are we animating towards portrait?
    private bool animateToPortrait;
    // Are we animating towards landscape?
    private bool animateToLandscape;

    public void Awake()
    {
        // Grab the camera component attached to this object if it wasn't supplied via
        // the editor.
        if (target == null)
        {
            target = GetComponent<Camera>();
        }
        // Calculate the portrait and landscape aspects.
        float shortSide = Mathf.Min(Screen.width, Screen.height);
        float longSide = Mathf.Max(Screen.width, Screen.height);
        // Example: 1080×1920 gives portraitAspect 1.78 and landscapeAspect 0.5625, whichever way
        // the screen is held at Awake.
        portraitAspect = longSide / shortSide;
        landscapeAspect = shortSide / longSide;
        // Store the original orthographic size for interpolation.
        originalSize = target.orthographicSize;
        // The original orthographic size is designed for a portrait orientation.
        toPortraitSize = originalSize;
        // Calculate the landscape size.
        toLandscapeSize = landscapeAspect * originalSize;
    }

    void Start ()
    {
        // initial orientation; lying flat or unknown counts as portrait, the size the camera is made for
        currentOrientation = Input.deviceOrientation;
        if (currentOrientation == DeviceOrientation.FaceUp || currentOrientation == DeviceOrientation.FaceDown || currentOrientation == DeviceOrientation.Unknown)
        {
            currentOrientation = DeviceOrientation.Portrait;
        }
    }

    /// <summary>
    /// switchTimeSeconds must be above zero. With 0, the first frame divides 0 by 0 and produces a
    /// NaN size.
    /// </summary>
    public void AnimateTowards(bool towardsLandscape, float switchTimeSeconds)
    {
        // Store how long the animation takes.
        this.switchTimeSeconds = switchTimeSeconds;
        // Store which direction we're going in.
        animateToLandscape = towardsLandscape;
        animateToPortrait = !towardsLandscape;
        // Start the animation.
        animationStartTime = Time.time;
    }

    /// <summary>
    /// Snaps to originalSize whichever direction was animating.
    /// </summary>
    public void AnimationComplete()
    {
        animateToLandscape = false;
        animateToPortrait = false;
        target.orthographicSize = originalSize;
    }

    public void LateUpdate()
    {
        if (animateToLandscape || animateToPortrait)
        {
            // How far into the animation are we?
            float progress = (Time.time - animationStartTime) / switchTimeSeconds;
            
            // Clamp it so we don't get any silly effects and immediately stop if
            // we reach the end.
            if (progress >= 1f)
            {
                progress = 1f;
            }
            // Apply the appropriate interpolation for the direction we're going in.
            if (animateToLandscape)
            {
                target.orthographicSize = Mathf.Lerp(originalSize, toLandscapeSize, progress);
            }
            else if (animateToPortrait)
            {
                target.orthographicSize = Mathf.Lerp(toLandscapeSize, toPortraitSize, progress);
            }
            // Do we need to stop the animation now?
            if (progress == 1f)
            {
                animateToLandscape = false;
                animateToPortrait = false;
            }
        }
    }

    void Update () 
    {
        switch (Input.deviceOrientation)
        {
            case DeviceOrientation.FaceUp:
            case DeviceOrientation.FaceDown:
            case DeviceOrientation.Unknown:
                break;

            default:
                // The stored orientation updates only on non-flat readings. Portrait, then face
                // up, then landscape still counts as portrait to landscape.
                if (currentOrientation != Input.deviceOrientation)
                {
                    // Left to right, or portrait to upside down, only updates the stored
                    // orientation without animating.
                    switch (Input.deviceOrientation)
                    {
                        case DeviceOrientation.LandscapeLeft:
                            if (currentOrientation == DeviceOrientation.Portrait ||currentOrientation == DeviceOrientation.PortraitUpsideDown)
                            {
                                AnimateTowards(true, 0.5f);
                            }
                            break;
                        case DeviceOrientation.LandscapeRight:
                            if (currentOrientation == DeviceOrientation.Portrait ||currentOrientation == DeviceOrientation.PortraitUpsideDown)
                            {
                                AnimateTowards(true, 0.5f);
                            }
                            break;

                        case DeviceOrientation.Portrait:
                            if (currentOrientation == DeviceOrientation.LandscapeLeft ||currentOrientation == DeviceOrientation.LandscapeRight)
                            {
                                AnimateTowards(false, 0.5f);
                            }
                            break;

                        case DeviceOrientation.PortraitUpsideDown:
                            if (currentOrientation == DeviceOrientation.LandscapeLeft ||currentOrientation == DeviceOrientation.LandscapeRight)
                            {
                                AnimateTowards(false, 0.5f);
                            }
                            break;
                    }
                    currentOrientation = Input.deviceOrientation;
                }
                break;
        }

    }
}
