/*
 * At start, unloads unused assets, keeps the screen from sleeping, and sets the camera to
 * orthographic size 10 with a fixed 720 by 1280 aspect of 0.5625, whatever the screen's shape.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour
{
    public static readonly float CameraWidth = 720.0f;
    public static readonly float CameraHeight = 1280.0f;
    public static readonly float OrthographicSize = 10.0f;

    protected virtual void Start()
    {
        Resources.UnloadUnusedAssets();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        GetComponent<Camera>().orthographicSize = OrthographicSize;
        GetComponent<Camera>().aspect = CameraWidth / CameraHeight;
    }
}
