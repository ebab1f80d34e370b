/*
 * Holds the canvas controller passed to setCanvasController, nothing more.
 */
using UnityEngine;

public class CharacterPageManager : MonoBehaviour
{
    private CanvasController canvasController;

    public void setCanvasController(CanvasController canvas)
    {
        canvasController = canvas;
    }
}
