/*
 * Loads sceneToLoad, Menu by default, when Escape goes down or LoadScene is called. On Android the
 * back button also reports as Escape.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class escmenuandroid : MonoBehaviour
{
    public string sceneToLoad = "Menu";

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SceneManager.LoadScene(sceneToLoad);
        }
    }

    public void LoadScene()
    {
        SceneManager.LoadScene(sceneToLoad);
    }
}
