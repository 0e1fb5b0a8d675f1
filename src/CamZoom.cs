/*
 * Moves this object up and down with the mouse scroll wheel and keeps its height between minY and
 * maxY. Start first places it at height 10.
 */
using UnityEngine;

public class CamZoom : MonoBehaviour
{
    public float zoomSpeed = 10f;
    public float minY = 5f;
    public float maxY = 25f;

    void Start()
    {
        // Starting height is 10
        Vector3 startPos = transform.position;
        startPos.y = 10f;
        transform.position = startPos;
    }

    void Update()
    {
        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if (scroll != 0f)
        {
            Vector3 pos = transform.position;
            // A positive scroll value lowers the height. For example, a scroll of 0.1 with
            // zoomSpeed 10 drops it by 1 unit.
            pos.y -= scroll * zoomSpeed;
            pos.y = Mathf.Clamp(pos.y, minY, maxY);
            transform.position = pos;
        }
    }
}
