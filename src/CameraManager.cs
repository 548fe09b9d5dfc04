/*
 * Drives camera framing and screen effects. ZoomIn and ZoomOut set the Zoom state, a target
 * position and an orthographic size, and tell the BackgroundManager; Update then eases the camera
 * toward those targets every frame. Spawn and ground positions use the Zoom state and the x offset
 * from SetOffset. RewindEffects switches grayscale and noise and fades blur and vignette over a
 * quarter second, so Start must have cached those components first.
 */
using System.Collections;
using System.Collections.Generic;
using Kino;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class CameraManager : MonoBehaviour
{
    public enum Zooms
    {
        In,
        Out
    }

    public Zooms Zoom;

    private float xOffset;

    private Vector3 targetPosition;
    private float targetSize;
    private float zoomSpeed = 2f;

    private Vector3 inPosition = new Vector3(0f, 0f, -10f);
    private Vector3 inSpawn = new Vector3(0f, 0.3f, 0f);
    private float inSize = 5f;
    private Vector3 outPosition = new Vector3(0f, 1.3f, -10f);
    private Vector3 outSpawn = new Vector3(0f, 2.86f, 0f);
    private float outSize = 6.38f;
    private Vector3 ground = new Vector3(0f, -8.5f, 0f);

    void Awake()
    {
        // Starts on the zoomed-out framing, so the camera eases there from its scene position.
        targetPosition = outPosition;
        targetSize = outSize;
    }

    MotionBlur motionBlur;
    Grayscale grayScale;
    VignetteAndChromaticAberration vignette;
    NoiseAndScratches noise;

    [HideInInspector]
    public Ramp gradient;

    // Use this for initialization
    void Start () 
    {
        motionBlur = GetComponent<MotionBlur>();
        grayScale = GetComponent<Grayscale>();
        vignette = GetComponent<VignetteAndChromaticAberration>();
        noise = GetComponent<NoiseAndScratches>();
        gradient = GetComponent<Ramp>();
    }
	
    public void SetOffset(float offset)
    {
        xOffset = offset;
    }

    public Vector2 GetSpawnPosition()
    {
        if (Zoom == Zooms.In)
        {
            // The Vector3 converts to the Vector2 return type, dropping z.
            return new Vector3(xOffset, inSpawn.y, inSpawn.z);
        }
        return new Vector3(xOffset, outSpawn.y, outSpawn.z);
    }

    public Vector2 GetGroundPosition()
    {
        return new Vector2(xOffset, ground.y);
    }

    public void NewTileAdded(int count, Skins skin)
    {
        if (skin == Skins.Karasawa)
        {
            ZoomOut();
            return;
        }

        // For other skins, five or fewer tiles zooms in and six or more zooms out.
        if (count <= 5)
        {
            ZoomIn();
            return;
        }
		
        ZoomOut();
    }

    public void ZoomIn(float speed = 1f)
    {
        Zoom = Zooms.In;
        targetPosition = inPosition;
        targetSize = inSize;
        zoomSpeed = speed;

        FindObjectOfType<BackgroundManager>().ZoomBackground(true);
    }

    public void ZoomOut(float speed = 1f)
    {
        Zoom = Zooms.Out;
        targetPosition = outPosition;
        targetSize = outSize;
        zoomSpeed = speed;

        FindObjectOfType<BackgroundManager>().ZoomBackground(false);
    }

    void Update()
    {
        // Each frame covers deltaTime*zoomSpeed of the remaining gap, e.g. 0.016 at 60 fps and
        // speed 1, so the motion slows near the target.
        Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, targetSize, Time.deltaTime * zoomSpeed);
        transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * zoomSpeed);
    }

    public void RewindEffects(bool activate)
    {
        StartCoroutine(C_RewindEffects(activate));
    }

    IEnumerator C_RewindEffects(bool activate)
    {
        grayScale.enabled = activate;
        noise.enabled = activate;

        float elapsedTime = 0;
        float percentage = activate ? 0 : 1;
        float targetPercentage = activate ? 1 : 0;
        float time = 0.25f;

        while (elapsedTime < time)
        {
            // Lerping from the running value makes progress compound; when activating, the first
            // pass has elapsed 0 and keeps percentage at 0.
            percentage = Mathf.Lerp(percentage, targetPercentage, elapsedTime / time);
            elapsedTime += Time.deltaTime;
            motionBlur.blurAmount = 0.8f * percentage;
            vignette.intensity = 0.27f * percentage;
            yield return new WaitForEndOfFrame();
        }
    }

    public void ToggleGradient(bool show)
    {

    }
}
