/*
 * Calls GoCircle on the scene's CameraCirclePlayer only while circleGoing is true; otherwise it
 * does nothing.
 */
using UnityEngine;

public class StopCircling : MonoBehaviour
{

    public void EndCircling() {
        CameraCirclePlayer cameraCirclePlayer = FindObjectOfType(typeof(CameraCirclePlayer)) as CameraCirclePlayer;
        if (cameraCirclePlayer != null && cameraCirclePlayer.circleGoing == true)
        {
            cameraCirclePlayer.GoCircle();
        }
    }
}
