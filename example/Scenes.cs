/*
 * Registers code builders for the Intro, Menu and Game scenes at build indexes 0, 1 and 2, and
 * defines UIButton, the component that the click command searches for. Each builder runs inside
 * Engine.Load, which holds back Awake until the builder returns, so fields set after AddComponent
 * are already in place when the scripts wake. Buttons are ordinary objects given a UIButton whose
 * onClick calls a method of a game script; a button can also be tied to a panel that must be
 * active for it to be clickable.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// A UI button: the click command calls onClick while its panel (if any) shows.
/// </summary>
public class UIButton : MonoBehaviour
{
    public GameObject panel;
    public Action onClick;
}

/// <summary>
/// Builds the game's three scenes in plain C#, with the objects and inspector values that the
/// scripts need; art stays blank.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Clearing first keeps a second Register from duplicating entries. A scene's position in
        // the list is its build index, and its name is what LoadScene(string) matches.
        SceneManager.scenes.Clear();
        SceneManager.scenes.Add(("Intro", BuildIntro));
        SceneManager.scenes.Add(("Menu", BuildMenu));
        SceneManager.scenes.Add(("Game", BuildGame));
    }

    static void Button(GameObject button, GameObject panel, Action onClick)
    {
        UIButton b = button.AddComponent<UIButton>();
        b.panel = panel;
        b.onClick = onClick;
    }

    /// <summary>
    /// Adding the RectTransform first replaces the object's plain Transform. That is what lets
    /// callers cast transform to RectTransform, as is done for FakeCursor and RadarIcon.
    /// </summary>
    static T UI<T>(string name) where T : Component, new()
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        return go.AddComponent<T>();
    }

    static void BuildIntro()
    {
        GameObject video = new GameObject("IntroVideo");
        // With a length of 3, the video ends after about 180 frames of 1/60 s at time scale 1.
        video.AddComponent<VideoPlayer>().clip = new VideoClip { length = 3 };
        video.AddComponent<Intro>().nextSceneName = "Menu";
        escmenuandroid back = video.AddComponent<escmenuandroid>();
        back.sceneToLoad = "Menu";
        Button(new GameObject("LoadScene"), null, back.LoadScene);
    }

    static void BuildMenu()
    {
        Image panel = UI<Image>("Panel");
        panel.color = Color.black;
        panel.gameObject.AddComponent<FadeOutMenu>();
        sceneloader play = UI<sceneloader>("Play");
        play.sceneToLoad = "Game";
        Button(play.gameObject, null, play.LoadScene);
        Exit exit = UI<Exit>("Exit");
        Button(exit.gameObject, null, exit.ExitApp);
        new GameObject("ExitOnEsc").AddComponent<ExitOnEsc>();
    }

    static void BuildGame()
    {
        GameObject cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.transform.position = new Vector3(0f, 10f, 0f);
        cam.AddComponent<Camera>();
        cam.AddComponent<CamZoom>();

        GameObject fork = new GameObject("Pitchfork") { tag = "Player" };
        // Trigger tests treat localScale as the box size, so the fork is a 0.3 by 0.3 by 1.5 box.
        fork.transform.localScale = new Vector3(0.3f, 0.3f, 1.5f);
        fork.AddComponent<Rigidbody>();
        fork.AddComponent<Collider>();
        pitchfork pf = fork.AddComponent<pitchfork>();
        pf.chargeText = UI<Text>("ChargeText");
        pf.fakeCursor = (RectTransform)UI<Image>("FakeCursor").transform;
        pf.chargingSound = fork.AddComponent<AudioSource>();
        pf.pumpingSound = fork.AddComponent<AudioSource>();
        pf.releaseSound = fork.AddComponent<AudioSource>();
        pf.nearMaxChargeParticles = fork.AddComponent<ParticleSystem>();

        GameObject map = new GameObject("Map");
        map.transform.localScale = new Vector3(30f, 0f, 30f);
        map.AddComponent<Renderer>();

        // A prefab is not in Engine.objects, so it gets no messages or collisions itself;
        // Instantiate is what makes copies of it in the scene.
        ParticleSystem sparks = Engine.Prefab("HaySparks").AddComponent<ParticleSystem>();
        sparks.main.duration = 0.5f;
        sparks.main.startLifetime.constantMax = 0.5f;
        GameObject hayPrefab = Engine.Prefab("Hay");
        hayPrefab.AddComponent<Renderer>();
        // Only one side of a pair needs to be a trigger, so this lets hay copies overlap the
        // fork's plain collider and raise OnTriggerEnter.
        hayPrefab.AddComponent<Collider>().isTrigger = true;
        Hay hay = hayPrefab.AddComponent<Hay>();
        hay.touchParticle = sparks;
        hay.touchSound = new AudioClip();

        HaySpawner spawner = new GameObject("HaySpawner").AddComponent<HaySpawner>();
        spawner.mapPlane = map.transform;
        spawner.hayPrefab = hayPrefab;

        GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.hayText = UI<Text>("HayText");
        gm.timeText = UI<Text>("TimeText");
        gm.gameOverFade = UI<CanvasGroup>("GameOverPanel");
        // The game over panel and its fade group are one object, so Show prints that panel's
        // alpha.
        gm.gameOverUI = gm.gameOverFade.gameObject;
        gm.pauseMenuUI = UI<Image>("PauseMenu").gameObject;
        gm.pitchforkScript = pf;
        gm.pitchforkObject = fork;
        gm.explosionParticles = new GameObject("Explosion").AddComponent<ParticleSystem>();
        gm.gameOverSound = gm.gameObject.AddComponent<AudioSource>();

        Radar radar = new GameObject("Radar").AddComponent<Radar>();
        radar.pitchforkTransform = fork.transform;
        radar.PitchforkRadarIcon = (RectTransform)UI<Image>("RadarIcon").transform;

        // Restart and Menu are built twice, once per panel, so a click reaches whichever copy's
        // panel is active. Pause has no panel and is clickable whenever its own object is active.
        Button(UI<Image>("Pause").gameObject, null, gm.TogglePauseFromButton);
        Button(UI<Image>("Resume").gameObject, gm.pauseMenuUI, gm.ResumeGame);
        Button(UI<Image>("Restart").gameObject, gm.gameOverUI, gm.RestartGame);
        Button(UI<Image>("Menu").gameObject, gm.gameOverUI, gm.GoToMenu);
        Button(UI<Image>("Restart").gameObject, gm.pauseMenuUI, gm.RestartGame);
        Button(UI<Image>("Menu").gameObject, gm.pauseMenuUI, gm.GoToMenu);
    }
}
