/*
 * Checks the rules beneath the job tests, grouped by script. For GameManager these are the bonus,
 * the loss rate, the slowdown near bales, the high score and the pause guard. The other tests
 * cover Hay's single count, HaySpawner's placement and cleanup, the pitchfork's cancel and
 * cooldown, and FadeOutMenu without an Image. Each test reaches its edge case by setting fields or
 * moving objects by hand, then advances time with the same commands as the job tests.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the jobs rest on, grouped by script.
/// </summary>
public class RuleTests : Play
{
    [Fact]
    public void GameManagerBonusFallsToItsFloorAndLossRateGrows()
    {
        Load("Game");
        // No slowdown near bales, so the clock runs at the plain loss rate.
        Manager.maxTimeSlowDistance = 0f;
        // The bonus for the nth bale is 8 − 0.5n, floored at 2. For example, n = 1 gives 7.5, n =
        // 12 reaches 2, and n = 13 and 14 stay at 2.
        for (int n = 1; n <= 14; n++)
        {
            float before = Manager.timeLeft;
            Manager.CollectHay();
            Assert.Equal(Mathf.Max(2f, 8f - n * 0.5f), Manager.timeLeft - before, 3);
        }
        float start = Manager.timeLeft;
        Run("wait 1");
        // After 14 bales the clock loses 1 + 14 × 0.1 = 2.4 seconds per second.
        Assert.Equal(1f + 14 * 0.1f, start - Manager.timeLeft, 2);
    }

    [Fact]
    public void GameManagerCountdownRunsSlowerNearABale()
    {
        Load("Game");
        Run("wait 0.02");
        Transform fork = Manager.pitchforkObject.transform;
        // Far from every bale, the clock loses about 2 s over 2 s. Two units from a bale it must
        // lose less than half of that.
        fork.position = new Vector3(1000f, 0f, 0f);
        // The first 2 s wait settles the new position before the next 2 s are measured.
        Run("wait 2");
        float far = Manager.timeLeft;
        Run("wait 2");
        far -= Manager.timeLeft;
        fork.position = Find<HaySpawner>().GetActiveHays()[0].transform.position + new Vector3(2f, 0f, 0f);
        Run("wait 2");
        float near = Manager.timeLeft;
        Run("wait 2");
        near -= Manager.timeLeft;
        Assert.InRange(far, 1.9f, 2.1f);
        Assert.True(near < far / 2f);
    }

    [Fact]
    public void GameManagerOnlyRaisesTheHighScore()
    {
        // A stored 5 beats this run's 1, so the saved value must stay 5.
        PlayerPrefs.SetInt("HighestHayCollected", 5);
        PlayerPrefs.Save();
        Load("Game");
        Manager.CollectHay();
        RunOutOfTime();
        Assert.Equal(5, SavedHighScore());
    }

    [Fact]
    public void GameManagerDoesNotPauseAfterGameOver()
    {
        Load("Game");
        RunOutOfTime();
        // Both the key and the button try to pause after game over, and neither one opens the
        // pause menu.
        Run("key Escape", "click Pause");
        Assert.False(Manager.pauseMenuUI.activeSelf);
    }

    [Fact]
    public void HayCountsOnceHoweverOftenTouched()
    {
        Load("Game");
        Run("wait 0.02");
        GameObject bale = Find<HaySpawner>().GetActiveHays()[0];
        Transform fork = Manager.pitchforkObject.transform;
        // A trigger on the fork too, so a second touch fires again.
        fork.GetComponent<Collider>().isTrigger = true;
        // Touch, leave, then touch again: the bale still counts once.
        fork.position = bale.transform.position;
        Run("wait 0.01");
        fork.position = new Vector3(1000f, 0f, 0f);
        Run("wait 0.01");
        fork.position = bale.transform.position;
        Run("wait 0.01");
        Assert.Equal(1, Manager.hayCollected);
    }

    [Fact]
    public void HaySpawnerWarnsAndAddsNoBaleWhenNoPlaceIsFound()
    {
        Load("Game");
        // With 100 units of spacing only one bale fits, and the spawner logs a warning instead of
        // adding more.
        Find<HaySpawner>().minSpawnDistance = 100f;
        Run("wait 0.02");
        Assert.Single(Find<HaySpawner>().GetActiveHays());
        Assert.Contains("Warning: HaySpawner", log.ToString());
    }

    [Fact]
    public void HaySpawnerDropsDestroyedBales()
    {
        Load("Game");
        Run("wait 0.02");
        HaySpawner spawner = Find<HaySpawner>();
        // This destroys a bale without collecting it. After the next step the bale has left the
        // list and no replacement is added.
        Object.Destroy(spawner.GetActiveHays()[0]);
        Run("wait 0.02");
        Assert.Equal(spawner.maxHayCount - 1, spawner.GetActiveHays().Count);
    }

    [Fact]
    public void PitchforkRightButtonCancelsWithoutLaunch()
    {
        Load("Game");
        // Pressing the right button during a charge cancels it. After both buttons are released,
        // the fork has no velocity and the charge text is hidden.
        Run("mouse 600 300", "down 0", "wait 0.5", "down 1", "wait 0.1", "up 0", "up 1", "wait 0.1");
        pitchfork fork = Find<pitchfork>();
        Assert.Equal(Vector3.zero, fork.GetComponent<Rigidbody>().velocity);
        Assert.False(fork.chargeText.enabled);
    }

    [Fact]
    public void PitchforkChargeFromEightyGivesTheLongCooldown()
    {
        Load("Game");
        pitchfork fork = Find<pitchfork>();
        // A 2 s charge reaches the long cooldown. A press 2 s after the launch is refused, and a
        // press about 0.6 s after that is accepted.
        Run("mouse 600 300", "down 0", "wait 2", "up 0", "wait 2", "down 0", "wait 0.1");
        Assert.False(fork.chargeText.enabled);
        Run("up 0", "wait 0.5", "down 0", "wait 0.1");
        Assert.True(fork.chargeText.enabled);
    }

    [Fact]
    public void FadeOutMenuWithoutAnImageRemovesOnlyItself()
    {
        Load("Menu");
        // An object that has FadeOutMenu but no Image: after one step the component is gone while
        // its object remains.
        GameObject plain = new GameObject("Plain");
        FadeOutMenu fade = plain.AddComponent<FadeOutMenu>();
        Run("wait 0.01");
        Assert.True(fade == null);
        Assert.False(plain == null);
    }
}
