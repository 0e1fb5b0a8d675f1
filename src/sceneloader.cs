/*
 * Loads the scene named in sceneToLoad when LoadScene is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class sceneloader : MonoBehaviour
{
    public string sceneToLoad = "";

    public void LoadScene()
    {
        SceneManager.LoadScene(sceneToLoad);
    }
}
