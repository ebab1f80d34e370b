/*
 * Stores the canvas controller passed to SetCanvasInstance; nothing else happens.
 */
using UnityEngine;

public class SettingPageController : MonoBehaviour
{
    private CanvasController canvasInstance;

    public void SetCanvasInstance(CanvasController canvas)
    {
        canvasInstance = canvas;
    }
}
