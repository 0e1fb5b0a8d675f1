/*
 * Quits the application and logs a message on the frame Escape goes down.
 */
using UnityEngine;

public class ExitOnEsc : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
            Debug.Log("i quit this shitass game.");
        }
    }
}
