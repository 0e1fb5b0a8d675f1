/*
 * Run turns each input line into either a change of Input state or whole 1/60 s frames of
 * Engine.Step. Main must call Scenes.Register before LoadScene(0), because Register fills the
 * scene list that the load reads. Click and Show both filter Engine.objects through Shown, so only
 * active objects whose button panel, if any, is also active can be clicked or listed.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: loads Intro, then runs frames of 1/60 s on commands from standard input,
/// one a line, until the input ends or the game quits. An optional argument seeds Random.
/// </summary>
public static class Program
{
    const float Frame = 1f / 60f;

    public static void Main(string[] args)
    {
        // The invariant culture makes float.Parse accept '.' decimals, and makes the F2 and F3
        // numbers that Show prints use '.' on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        if (args.Length > 0)
            UnityEngine.Random.InitState(int.Parse(args[0]));
        Scenes.Register();
        SceneManager.LoadScene(0);
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
            Run(line);
    }

    public static void Run(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Three kinds of bad input are all reported as one Unknown command line: missing arguments
        // (IndexOutOfRangeException), bad numbers (FormatException) and unknown KeyCode names
        // (ArgumentException from Enum.Parse). An unknown first word is thrown as FormatException
        // so it lands in the same catch, and any other exception is not caught.
        try
        {
            switch (w.FirstOrDefault())
            {
                case null:
                    break;
                case "wait":
                    // Seconds become whole frames. For example, wait 0.5 gives 0.5 / (1/60) = 30
                    // steps, and wait 0.01 rounds 0.6 up to 1 step. Zero or negative waits run no
                    // frames, and the loop also stops as soon as a frame requests quit.
                    for (int i = (int)Math.Round(float.Parse(w[1]) / Frame); i > 0 && !Application.quitRequested; i--)
                        Engine.Step(Frame);
                    break;
                case "mouse":
                    // The mouse, down and up commands only set Input state without stepping, so
                    // scripts first see the change on the next wait, key or scroll frame.
                    Input.mousePosition = new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0f);
                    break;
                case "down":
                case "up":
                    Input.SetMouseButton(int.Parse(w[1]), w[0] == "down");
                    break;
                case "key":
                    Input.PressKey(Enum.Parse<KeyCode>(w[1]));
                    Engine.Step(Frame);
                    break;
                case "scroll":
                    Input.Scroll(float.Parse(w[1]));
                    Engine.Step(Frame);
                    break;
                case "click":
                    Click(w[1]);
                    break;
                case "show":
                    Show();
                    break;
                default:
                    throw new FormatException();
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            Console.WriteLine("Unknown command: " + line);
        }
    }

    static bool Shown(GameObject o)
    {
        UIButton b = o.GetComponent<UIButton>();
        return o.activeSelf && (b == null || b.panel == null || b.panel.activeSelf);
    }

    static void Click(string name)
    {
        // Names need not be unique. The Game scene has two Restart and two Menu buttons, one per
        // panel, and Shown lets only the one whose panel is active match; if several still match,
        // the first in creation order wins.
        GameObject button = Engine.objects.FirstOrDefault(o => o.name == name && o.GetComponent<UIButton>() != null && Shown(o));
        if (button == null)
            Console.WriteLine("No button " + name + " to click here");
        else
            button.GetComponent<UIButton>().onClick();
    }

    static void Show()
    {
        Console.WriteLine("Scene " + SceneManager.GetActiveScene().name + ", cursor " + (Cursor.visible ? "shown" : "hidden")
            + (AudioListener.pause ? ", sound paused" : ""));
        foreach (GameObject o in Engine.objects.Where(Shown))
        {
            string s = "  " + o.name + " at " + o.transform.position;
            Vector3 turned = o.transform.eulerAngles;
            if (turned.sqrMagnitude > 1e-4f)
                s += " turned " + turned;
            Text text = o.GetComponent<Text>();
            if (text != null && text.enabled)
                s += " text \"" + text.text + "\" colour " + text.color;
            Image image = o.GetComponent<Image>();
            if (image != null)
                s += " colour " + image.color;
            CanvasGroup group = o.GetComponent<CanvasGroup>();
            if (group != null)
                s += " alpha " + group.alpha.ToString("F2");
            Console.WriteLine(s);
        }
    }
}
