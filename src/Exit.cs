/*
 * Quits the application and logs a message when ExitApp is called.
 */
using UnityEngine;

public class Exit : MonoBehaviour
{
    public void ExitApp()
    {
        Application.Quit();
        Debug.Log("i quit");
    }
}
