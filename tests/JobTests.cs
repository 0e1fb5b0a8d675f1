/*
 * Drives the built scenes end to end. Each test loads Intro, Menu or Game, feeds text commands to
 * Program.Run (wait, click, key, mouse, down, up, scroll), then checks the active scene name,
 * found objects or GameManager.Instance. The Play base constructor gives each test its own
 * PlayerPrefs file, random seed 1, time scale 1, a cleared quit flag and released mouse buttons,
 * so every test starts from the same state. Scene changes from clicks and keys are asserted right
 * after the command, with no wait.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test for each job of the game.
/// </summary>
public class JobTests : Play
{
    [Fact]
    public void IntroVideoEndsInTheMenu()
    {
        Load("Intro");
        // The waits of 2.9 and then 0.2 seconds bracket a switch at about 3 seconds: the scene is
        // still Intro before it and Menu after it.
        Run("wait 2.9");
        Assert.Equal("Intro", Scene);
        Run("wait 0.2");
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void EscapeOrTheButtonGoesBackToTheMenu()
    {
        Load("Intro");
        Run("key Escape");
        Assert.Equal("Menu", Scene);
        // Reloads Intro so the button path starts from the same state as the Escape path.
        Load("Intro");
        Run("click LoadScene");
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void MenuPanelFadesOutThenGoes()
    {
        Load("Menu");
        Image panel = Find<FadeOutMenu>().GetComponent<Image>();
        Run("wait 0.5");
        // At 0.5 s an alpha near 0.5 fits a fade over about one second. By 1.1 s the panel's
        // object is destroyed, which Unity's overloaded == reports as null.
        Assert.InRange(panel.color.a, 0.45f, 0.55f);
        Run("wait 0.6");
        Assert.True(panel.gameObject == null);
    }

    [Fact]
    public void PlayButtonLoadsTheGame()
    {
        Load("Menu");
        Run("click Play");
        Assert.Equal("Game", Scene);
    }

    [Fact]
    public void ExitButtonAndEscapeQuit()
    {
        Load("Menu");
        Run("click Exit");
        Assert.True(Application.quitRequested);
        Assert.Contains("i quit", log.ToString());
        // Clears the flag so the Escape check below can't pass on the earlier click.
        Application.quitRequested = false;
        Run("key Escape");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void BalesSpawnApartOnTheMap()
    {
        Load("Game");
        // A short wait lets the spawner place its bales before they are read.
        Run("wait 0.02");
        HaySpawner spawner = Find<HaySpawner>();
        Bounds map = spawner.mapPlane.GetComponent<Renderer>().bounds;
        Vector3[] bales = spawner.GetActiveHays().Select(h => h.transform.position).ToArray();
        Assert.Equal(spawner.maxHayCount, bales.Length);
        for (int i = 0; i < bales.Length; i++)
        {
            Assert.Equal(0f, bales[i].y);
            Assert.InRange(bales[i].x, map.min.x, map.max.x);
            Assert.InRange(bales[i].z, map.min.z, map.max.z);
            // Compares each bale only with the earlier ones, so every pair is checked once.
            for (int j = 0; j < i; j++)
                Assert.True(Vector3.Distance(bales[i], bales[j]) >= spawner.minSpawnDistance);
        }
    }

    [Fact]
    public void ForkChargesThenFliesTowardTheCursor()
    {
        Load("Game");
        pitchfork fork = Find<pitchfork>();
        // The cursor sits at (600, 300) and the button is held for 1 s, which gives 49% charge and
        // a fork yaw of about 90 degrees. After release the velocity points along +x at about 5,
        // and the camera's x lies between 1 and the fork's x.
        Run("mouse 600 300", "down 0", "wait 1");
        Assert.Equal("49%", fork.chargeText.text);
        Assert.True(fork.chargeText.enabled && fork.chargeText.color.g < 1f);
        Assert.True(fork.fakeCursor.gameObject.activeSelf && !Cursor.visible);
        Assert.InRange(fork.transform.eulerAngles.y, 85f, 95f);
        Run("up 0", "wait 0.5");
        Vector3 velocity = fork.GetComponent<Rigidbody>().velocity;
        Assert.InRange(velocity.x, 4.9f, 5.1f);
        Assert.InRange(velocity.z, -0.1f, 0.1f);
        Assert.InRange(Camera.main.transform.position.x, 1f, fork.transform.position.x);
        Run("down 0", "wait 0.1");
        // A new press 0.1 s after the launch leaves the charge text hidden.
        Assert.False(fork.chargeText.enabled);
    }

    [Fact]
    public void CollectedBaleScoresFliesOffAndGoes()
    {
        Load("Game");
        Run("wait 0.02");
        HaySpawner spawner = Find<HaySpawner>();
        // Picks the bale nearest the world origin.
        GameObject bale = spawner.GetActiveHays().OrderBy(h => h.transform.position.sqrMagnitude).First();
        float before = Manager.timeLeft;
        Run(MouseOver(bale.transform.position), "down 0", "wait 1", "up 0");
        // Polls in 0.01 s steps, at most 200 times (2 s), until the first collection counts, so
        // the test doesn't rely on an exact flight time.
        for (int i = 0; i < 200 && Manager.hayCollected == 0; i++)
            Run("wait 0.01");
        Assert.Equal("Hay collected: 1", Manager.hayText.text);
        Assert.True(Manager.timeLeft > before + 5f);
        Assert.True(bale.transform.localScale.y < 0.6f);
        // The count is still maxHayCount while the collected bale is no longer listed, so a new
        // bale has taken its place.
        Assert.Equal(spawner.maxHayCount, spawner.GetActiveHays().Count);
        Assert.DoesNotContain(bale, spawner.GetActiveHays());
        Run("wait 0.5");
        // Half a second later the collected bale has risen above y = 5 and turned. It is destroyed
        // within a further 3.5 s.
        Assert.True(bale.transform.position.y > 5f && bale.transform.eulerAngles.y != 0f);
        Run("wait 3.5");
        Assert.True(bale == null);
    }

    [Fact]
    public void CountdownShowsTheTimeAndReddens()
    {
        Load("Game");
        Run("wait 1");
        // After 1 s the time left is below 30, yet the label still reads 30, so the label rounds
        // up.
        Assert.InRange(Manager.timeLeft, 28f, 29.9f);
        Assert.Equal("TimeLeft: 30", Manager.timeText.text);
        Assert.Equal("Hay collected: 0", Manager.hayText.text);
        Assert.Equal(Color.white, Manager.timeText.color);
        // Setting timeLeft directly skips a long wait. One short step later the label reads 5 and
        // the green channel is about half.
        Manager.timeLeft = 5f;
        Run("wait 0.01");
        Assert.Equal("TimeLeft: 5", Manager.timeText.text);
        Assert.InRange(Manager.timeText.color.g, 0.45f, 0.55f);
    }

    [Fact]
    public void EscapePausesAndTheButtonResumes()
    {
        Load("Game");
        // Pauses half a second in. The following 1 s wait must leave timeLeft unchanged while the
        // time scale is 0.
        Run("wait 0.5", "key Escape");
        float left = Manager.timeLeft;
        Run("wait 1");
        Assert.Equal(left, Manager.timeLeft);
        Assert.True(Time.timeScale == 0f && AudioListener.pause);
        Assert.True(Manager.pauseMenuUI.activeSelf && !Manager.pitchforkScript.enabled);
        Run("click Resume", "wait 0.5");
        Assert.True(Manager.timeLeft < left);
        Assert.True(Time.timeScale == 1f && !AudioListener.pause);
        Assert.True(!Manager.pauseMenuUI.activeSelf && Manager.pitchforkScript.enabled);
    }

    [Fact]
    public void GameOverFadesInAndKeepsTheHighScore()
    {
        Load("Game");
        // Two collections before the time runs out make 2 the high score that is read back from
        // the file.
        Manager.CollectHay();
        Manager.CollectHay();
        RunOutOfTime();
        Assert.True(Manager.isGameOver && Time.timeScale == 0f);
        Assert.True(Manager.explosionParticles.isPlaying && Manager.gameOverSound.isPlaying);
        Assert.True(Manager.pitchforkObject.activeSelf && !Manager.gameOverUI.activeSelf);
        // Although the time scale is 0, one second later the fork is hidden and the game-over UI
        // is shown. Its fade is at full alpha by 2.5 s.
        Run("wait 1");
        Assert.True(!Manager.pitchforkObject.activeSelf && Manager.gameOverUI.activeSelf);
        Assert.InRange(Manager.gameOverFade.alpha, 0f, 0.5f);
        Run("wait 1.5");
        Assert.Equal(1f, Manager.gameOverFade.alpha);
        Assert.Equal(2, SavedHighScore());
    }

    [Fact]
    public void RestartPlaysAgainAndMenuLeaves()
    {
        Load("Game");
        RunOutOfTime();
        // Waits past the 1 s delay so the Restart button is showing.
        Run("wait 1.1", "click Restart", "wait 0.5");
        Assert.Equal("Game", Scene);
        Assert.False(Manager.isGameOver);
        Assert.InRange(Manager.timeLeft, 29f, 29.99f);
        // Restarting from the pause menu must also unpause the audio.
        Run("key Escape", "click Restart", "wait 0.1");
        Assert.False(AudioListener.pause);
        RunOutOfTime();
        Run("wait 1.1", "click Menu");
        Assert.Equal("Menu", Scene);
        Assert.Equal(1f, Time.timeScale);
        // Leaving through the pause menu's Menu button must likewise clear the audio pause.
        Run("click Play", "wait 0.1", "key Escape", "click Menu");
        Assert.True(Scene == "Menu" && !AudioListener.pause);
    }

    [Fact]
    public void ScrollZoomsWithinLimits()
    {
        Load("Game");
        Run("wait 0.1");
        Transform cam = Camera.main.transform;
        // The camera starts at height 10. A scroll of 0.2 lowers it by 2, so one scroll unit is 10
        // units of height. A scroll of -5 would raise it by 50, so the camera stops at maxY.
        Assert.Equal(10f, cam.position.y, 3);
        Run("scroll 0.2");
        Assert.Equal(8f, cam.position.y, 3);
        Run("scroll -5");
        Assert.Equal(Find<CamZoom>().maxY, cam.position.y);
    }

    [Fact]
    public void RadarIconTurnsAgainstTheFork()
    {
        Load("Game");
        Run("mouse 600 300", "down 0", "wait 1");
        Radar radar = Find<Radar>();
        float heading = radar.pitchforkTransform.eulerAngles.y;
        Assert.InRange(heading, 85f, 95f);
        // The icon's z rotation is 360 minus the fork's yaw, about 270 for a heading of 90,
        // compared to one decimal place.
        Assert.Equal(360f - heading, radar.PitchforkRadarIcon.localRotation.eulerAngles.z, 1);
    }
}
