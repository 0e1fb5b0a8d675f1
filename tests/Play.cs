using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The stand-in's engine state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads a scene that the example builds and plays it with the example's commands.
/// </summary>
public abstract class Play
{
    protected readonly StringWriter log = new StringWriter();

    protected Play()
    {
        Console.SetOut(log);
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
        UnityEngine.Random.InitState(1);
        Time.timeScale = 1f;
        Application.quitRequested = false;
        Input.SetMouseButton(0, false);
        Input.SetMouseButton(1, false);
        Scenes.Register();
    }

    protected static string Scene => SceneManager.GetActiveScene().name;
    protected static GameManager Manager => GameManager.Instance;

    protected static void Load(string scene) => SceneManager.LoadScene(scene);
    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    protected static void Run(params string[] lines)
    {
        foreach (string line in lines)
            Program.Run(line);
    }

    // Lets the countdown reach 0.
    protected static void RunOutOfTime()
    {
        Manager.timeLeft = 0.01f;
        Run("wait 0.1");
    }

    // The high score as a new run reads it from the file.
    protected static int SavedHighScore()
    {
        PlayerPrefs.path = PlayerPrefs.path;
        return PlayerPrefs.GetInt("HighestHayCollected");
    }

    // The mouse command that puts the cursor over a point on the map.
    protected static string MouseOver(Vector3 point)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(point);
        return FormattableString.Invariant($"mouse {p.x} {p.y}");
    }
}
