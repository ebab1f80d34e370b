/*
 * Holds a player reference and a canvas given through setCanvasController.
 */
using UnityEngine;

public class CarPageManager : MonoBehaviour
{
    public PlayerController player;
    private CanvasController canvasController;

    public void setCanvasController(CanvasController canvas)
    {
        canvasController = canvas;
    }
}
