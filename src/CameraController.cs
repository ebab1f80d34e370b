/*
 * Moves the camera to the next level: it tweens the rotation back to (30, 45, 0) and shifts the
 * position by an offset chosen from the current and target rotations and the wall thickness. When
 * the rotation stays the same, the camera moves the full thickness along one axis. A quarter turn
 * moves half the thickness on both x and z.
 */
using UnityEngine;
using DG.Tweening;

public class CameraController : MonoBehaviour 
{
    /// <summary>
    /// The position the camera will reach once the move tween ends, computed when the move starts.
    /// </summary>
    public Vector3 LatestCameraPositionBeforeNextLevel;
    public void RotateCameraToOriginalRotation()
    {
        Vector3 DefaultCameraRotationEulerAngles = new Vector3(30, 45, 0);

        transform.DORotate(DefaultCameraRotationEulerAngles, 0.5f);
    }

    /// <summary>
    /// The rotations are compared exactly against 0, 90, 180 and 270.
    /// </summary>
    public void MoveCameraForNextLevel(float CurrentRotation, float TargetRotation, float WallThickness)
    {
        RotateCameraToOriginalRotation();

        // Stays zero for pairs that are not listed, such as 0 to 180; the camera then only
        // rotates, and the recorded position is its current one.
        Vector3 distance = new Vector3();

        //camera ketika posisinya depan
        if(CurrentRotation == 0 && TargetRotation == 0)
        {
            // Example: with WallThickness 4 this gives (0, 0, -4).
            distance = new Vector3(0, 0, -WallThickness);
        }
        else if(CurrentRotation == 0 && TargetRotation == 270)
        {
            // Example: 0 to 270 with WallThickness 4 gives (2, 0, -2).
            distance = new Vector3(WallThickness/2, 0, -WallThickness/2);
        }
        else if(CurrentRotation == 0 && TargetRotation == 90)
        {
            distance = new Vector3(-WallThickness/2, 0, -WallThickness/2);
        }

        //camera posisinya kanan
        else if(CurrentRotation == 90 && TargetRotation == 90)
        {
            distance = new Vector3(-WallThickness, 0, 0);
        }
        else if(CurrentRotation == 90 && TargetRotation == 180)
        {
             distance = new Vector3(-WallThickness/2, 0, WallThickness/2);
        }
        else if(CurrentRotation == 90 && TargetRotation == 0)
        {
            distance = new Vector3(-WallThickness/2, 0, -WallThickness/2);
        }

        //kamera posisinya ke belakang
        else if(CurrentRotation == 180 && TargetRotation == 180)
        {
            distance = new Vector3(0, 0, WallThickness);
        }
        else if(CurrentRotation == 180 && TargetRotation == 90)
        {
            distance = new Vector3(-WallThickness/2, 0, WallThickness/2);
        }
        else if(CurrentRotation == 180 &&TargetRotation == 270)
        {
            distance = new Vector3(WallThickness/2, 0, WallThickness/2);
        }

        //kamera posisinya kiri
        else if(CurrentRotation == 270 && TargetRotation == 270)
        {
            distance = new Vector3(WallThickness, 0, 0);
        }
        else if(CurrentRotation == 270 && TargetRotation == 0)
        {
            distance = new Vector3(WallThickness/2, 0, -WallThickness/2);
        }
        else if(CurrentRotation == 270 && TargetRotation == 180)
        {
            distance = new Vector3(WallThickness/2, 0, WallThickness/2);
        }

        // Based on the position at call time, so a move tween that is still running is not
        // accounted for.
        LatestCameraPositionBeforeNextLevel = transform.position + distance;
        // A blendable move adds to any other move tweens running at the same time instead of
        // replacing them.
        transform.DOBlendableLocalMoveBy(distance, 0.5f);
        
    }

    

	
}
