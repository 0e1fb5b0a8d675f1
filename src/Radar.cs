/*
 * Each frame, rotates a radar icon in the screen plane to match the pitchfork's heading.
 */
using UnityEngine;
using UnityEngine.UI;

public class Radar : MonoBehaviour
{
    public Transform pitchforkTransform;
    public RectTransform PitchforkRadarIcon;

    void Update()
    {
        if (pitchforkTransform == null || PitchforkRadarIcon == null)
            return;

        float playerAngleY = pitchforkTransform.eulerAngles.y;
        // Negated because yaw seen from above turns the opposite way to a UI z rotation.
        PitchforkRadarIcon.localRotation = Quaternion.Euler(0f, 0f, -playerAngleY);
    }
}
