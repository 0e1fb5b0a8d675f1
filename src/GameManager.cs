/*
 * Runs one timed round of hay collecting. A countdown drains faster with every hay collected, each
 * pickup refills it by a shrinking bonus, and the drain eases slower while the player is near the
 * closest hay. Update handles Escape pause toggling, the distance slowdown, the countdown and the
 * UI. Each Hay calls CollectHay on pickup. When time reaches zero, GameOver stops game time,
 * stores a record in PlayerPrefs and starts a coroutine that plays effects and fades in the
 * game-over panel on unscaled time. The pitchfork script reads pause and game-over state through
 * the static Instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake. The pitchfork script reads it through null-checked helpers.
    /// </summary>
    public static GameManager Instance;

    public int hayCollected = 0;
    public float timeLeft = 30f;
    public float maxTimeBonus = 8f;
    public float minTimeBonus = 2f;
    public float timeBonusDecreaseRate = 0.5f;
    public float baseTimeLossRate = 1f;
    public float timeLossRateIncrease = 0.1f;
    /// <summary>
    /// Drain multiplier for the countdown, recomputed on each pickup. With the defaults, five hays
    /// give 1 + 5 × 0.1 = 1.5.
    /// </summary>
    private float currentTimeLossRate = 1f;

    // Distance-based time slowdown settings
    public float maxTimeSlowDistance = 15f;   // Distance at which still slow
    public float minTimeDeductionScale = 0.2f; // How slowed the time is at closest
    public float normalTimeDeductionScale = 1f; // Normal time pass rate
    public float smoothTimeDeduction = 0.5f;    // Smoothing time for scale changes

    /// <summary>
    /// Eased drain multiplier set from hay distance. It targets minTimeDeductionScale when a hay is
    /// at the player and normalTimeDeductionScale at or beyond maxTimeSlowDistance.
    /// </summary>
    private float currentDeductionScale = 1f;

    public Text hayText;
    public Text timeText;
    public GameObject gameOverUI;
    public CanvasGroup gameOverFade;
    public GameObject pauseMenuUI;
    private bool isPaused = false;
    public MonoBehaviour pitchforkScript;
    public GameObject pitchforkObject;
    public ParticleSystem explosionParticles;
    public AudioSource gameOverSound;
    public bool isGameOver = false;

    private const string HIGHSCORE_KEY = "HighestHayCollected";

    private Transform playerTransform;
    private HaySpawner haySpawner;
    /// <summary>
    /// Velocity state that SmoothDamp carries between frames for currentDeductionScale.
    /// </summary>
    private float deductionScaleVelocity;

    void Awake()
    {
        Instance = this;
        // timeScale is global and a scene load does not reset it. Setting it here clears a 0 left
        // by a pause or game over before the reload.
        Time.timeScale = 1f;

        if (gameOverUI != null)
        {
            // Sets the fade group to transparent and leaves the panel hidden, so FadeInGameOver
            // later starts from alpha 0.
            gameOverUI.SetActive(true);
            gameOverFade.alpha = 0f;
            gameOverUI.SetActive(false);
        }

        if (pauseMenuUI != null)
        {
            pauseMenuUI.SetActive(false);
        }

        // The null-conditional avoids a throw when no object carries the Player tag. In that case
        // Update skips the distance slowdown.
        playerTransform = GameObject.FindGameObjectWithTag("Player")?.transform;
        if (playerTransform == null)
        {
            Debug.LogError("GameManager: Gracza nie znaleziono btw...");
        }

        haySpawner = FindObjectOfType<HaySpawner>();
        if (haySpawner == null)
        {
            Debug.LogError("GameManager: O KURWA GDZIE MÓJ CHŁOPAK HAYSPAWNER:sob:");
        }

        // Each round starts at the base drain rate and the normal scale.
        currentTimeLossRate = baseTimeLossRate;
        currentDeductionScale = normalTimeDeductionScale;
    }

    void Update()
    {
        // Escape is read before the pause early-return so it can also resume. After game over it
        // does nothing.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isGameOver)
                return;
            if (isPaused)
                ResumeGame();
            else
                PauseGame();
        }

        // Nothing below runs while paused or after game over, so the countdown, the slowdown
        // easing and the UI stay frozen.
        if (isGameOver || isPaused)
            return;

        // GetActiveHays drops destroyed entries first, so the count only includes live hays.
        if (playerTransform != null && haySpawner != null && haySpawner.GetActiveHays().Count > 0)
        {
            float closestHayDistance = float.MaxValue;

            foreach (GameObject hay in haySpawner.GetActiveHays())
            {
                if (hay != null)
                {
                    float dist = Vector3.Distance(playerTransform.position, hay.transform.position);
                    if (dist < closestHayDistance)
                        closestHayDistance = dist;
                }
            }

            if (closestHayDistance <= maxTimeSlowDistance)
            {
                // With maxTimeSlowDistance 15 and the closest hay 6 away, t is 0.4 and the target
                // is Lerp(0.2, 1, 0.4) = 0.52.
                float t = Mathf.InverseLerp(0f, maxTimeSlowDistance, closestHayDistance);
                float targetDeductionScale = Mathf.Lerp(minTimeDeductionScale, normalTimeDeductionScale, t);
                // SmoothDamp eases toward the target over about smoothTimeDeduction seconds, so
                // the drain does not jump when a different hay becomes closest.
                currentDeductionScale = Mathf.SmoothDamp(currentDeductionScale, targetDeductionScale, ref deductionScaleVelocity, smoothTimeDeduction);
            }
            else
            {
                currentDeductionScale = Mathf.SmoothDamp(currentDeductionScale, normalTimeDeductionScale, ref deductionScaleVelocity, smoothTimeDeduction);
            }
        }
        else
        {
            currentDeductionScale = Mathf.SmoothDamp(currentDeductionScale, normalTimeDeductionScale, ref deductionScaleVelocity, smoothTimeDeduction);
        }

        // For example, rate 1.5 and scale 0.52 remove 0.78 seconds of timeLeft per second of game
        // time.
        timeLeft -= Time.deltaTime * currentTimeLossRate * currentDeductionScale;
        // Clamped at 0 so the display and the game-over check never see a negative value.
        timeLeft = Mathf.Max(0f, timeLeft);

        if (timeLeft <= 0f && !isGameOver)
        {
            GameOver();
        }

        UpdateUI();
    }

    /// <summary>
    /// Stops game time and all audio, shows the pause menu, and disables the pitchfork script so
    /// its input is ignored. It is refused after game over.
    /// </summary>
    public void PauseGame()
    {
        if (isGameOver)
            return;

        isPaused = true;
        Time.timeScale = 0f;
        AudioListener.pause = true;

        if (pauseMenuUI != null)
        {
            pauseMenuUI.SetActive(true);
        }

        if (pitchforkScript != null)
        {
            pitchforkScript.enabled = false;
        }
    }

    /// <summary>
    /// Reverses PauseGame. Unlike PauseGame, it has no game-over check of its own.
    /// </summary>
    public void ResumeGame()
    {
        isPaused = false;
        Time.timeScale = 1f;
        AudioListener.pause = false;

        if (pauseMenuUI != null)
        {
            pauseMenuUI.SetActive(false);
        }

        if (pitchforkScript != null)
        {
            pitchforkScript.enabled = true;
        }
    }

    public void CollectHay()
    {
        hayCollected++;

        // The bonus falls by 0.5 per hay from 8 and is floored at 2. Hay 1 gives 7.5; hay 12 and
        // every later hay give 2.
        float calculatedTimeBonus = Mathf.Max(minTimeBonus, maxTimeBonus - hayCollected * timeBonusDecreaseRate);
        timeLeft += calculatedTimeBonus;

        // Computed from the running total rather than incremented, so repeated calls cannot drift.
        currentTimeLossRate = baseTimeLossRate + (hayCollected * timeLossRateIncrease);

        UpdateUI();
    }

    /// <summary>
    /// Called from Update and CollectHay. Both text fields must be assigned.
    /// </summary>
    private void UpdateUI()
    {
        hayText.text = "Hay collected: " + hayCollected;
        // CeilToInt shows 0.3 seconds as 1, so the display reaches 0 only when timeLeft is exactly
        // 0.
        timeText.text = "TimeLeft: " + Mathf.CeilToInt(timeLeft);

        if (timeLeft <= 10f)
        {
            // Under 10 seconds the text reddens linearly: white at 10, halfway at 5, fully red at
            // 0.
            float t = 1f - timeLeft / 10f;
            timeText.color = Color.Lerp(Color.white, Color.red, t);
        }
        else
        {
            timeText.color = Color.white;
        }
    }

    /// <summary>
    /// Runs the ending once time is out. With timeScale at 0, scaled deltaTime is 0, so everything
    /// after this depends on unscaled time.
    /// </summary>
    void GameOver()
    {
        // The guard stops a second call from saving or starting the sequence again.
        if (isGameOver)
            return;

        isGameOver = true;
        timeLeft = 0;
        Time.timeScale = 0f;
        Cursor.visible = true;

        if (pauseMenuUI != null)
        {
            pauseMenuUI.SetActive(false);
        }

        SaveHighScore();
        StartCoroutine(GameOverSequence());
    }

    void SaveHighScore()
    {
        // A missing key reads as 0, so the first finished round with any hay sets a record.
        int currentHighScore = PlayerPrefs.GetInt(HIGHSCORE_KEY, 0);
        // Only a strictly greater count overwrites the stored value; a tie keeps it.
        if (hayCollected > currentHighScore)
        {
            PlayerPrefs.SetInt(HIGHSCORE_KEY, hayCollected);
            PlayerPrefs.Save();
            Debug.Log($"Highscore: {hayCollected}");
        }
        else
        {
            Debug.Log($"aktualny cwel: {hayCollected}, bez zmiany(może) kurwo: {currentHighScore}");
        }
    }

    IEnumerator GameOverSequence()
    {
        if (pitchforkScript != null)
        {
            pitchforkScript.enabled = false;
        }

        if (explosionParticles != null)
        {
            explosionParticles.Play();
        }

        if (gameOverSound != null)
        {
            gameOverSound.Play();
        }

        // The wait uses real time because timeScale is 0 here, and a scaled wait would not finish.
        yield return new WaitForSecondsRealtime(1f);

        if (pitchforkObject != null)
        {
            pitchforkObject.SetActive(false);
        }

        if (gameOverUI != null)
        {
            gameOverUI.SetActive(true);
        }

        yield return FadeInGameOver();
    }


    IEnumerator FadeInGameOver()
    {
        float t = 0f;
        float fadeDuration = 1.5f;

        while (t < 1f)
        {
            // Unscaled time for the same reason. t reaches 1 after 1.5 real seconds.
            t += Time.unscaledDeltaTime / fadeDuration;
            gameOverFade.alpha = Mathf.SmoothStep(0f, 1f, t);
            yield return null;
        }

        gameOverFade.alpha = 1f;
    }

    /// <summary>
    /// Clears the global time freeze and audio pause before reloading, because a scene load does
    /// not reset them.
    /// </summary>
    public void RestartGame()
    {
        Time.timeScale = 1f;
        AudioListener.pause = false;
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// Applies the same reset, then loads the scene named Menu.
    /// </summary>
    public void GoToMenu()
    {
        Time.timeScale = 1f;
        AudioListener.pause = false;
        SceneManager.LoadScene("Menu");
    }

    /// <summary>
    /// True while the pause menu is shown. The pitchfork script uses this to stop taking input.
    /// </summary>
    public bool IsMenuOpen()
    {
        return pauseMenuUI != null && pauseMenuUI.activeSelf;
    }

    // Toggle pause if not game over
    public void TogglePauseFromButton()
    {
        if (isGameOver)
            return;

        if (isPaused)
            ResumeGame();
        else
            PauseGame();
    }

}
