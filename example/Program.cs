/*
 * Runs the scene that BuildScene assembles in a console loop. Each frame it resets both paddle
 * axes and turns any waiting keys into axis values or a Pause click. It then advances the engine
 * by a sixtieth of a second and prints the HUD line with the ball and paddle positions. The tests
 * build their scene through the same BuildScene, so what they check is what this loop shows.
 */
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.UIElements;

// Does the engine's part: builds the scene in code, feeds the keys in as input axes, runs 60 frames a
// second and prints what the HUD and the objects show.
public static class Program
{
    public static void Main()
    {
        var (hud, ball, left, right) = BuildScene();
        VisualElement root = hud.GetComponent<UIDocument>().rootVisualElement;
        Label count = root.Q<Label>("Count");
        Stopwatch clock = Stopwatch.StartNew();
        string shown = null;
        for (int frame = 1; ; frame++)
        {
            // Axes go back to 0 every frame, so a key moves its paddle only in the frame it was
            // read; holding a key relies on the console's key repeat.
            Input.SetAxis("Left", 0);
            Input.SetAxis("Right", 0);
            // Console.KeyAvailable throws when input is redirected, so keys are read only from a
            // real console.
            while (!Console.IsInputRedirected && Console.KeyAvailable)
            {
                switch (Console.ReadKey(true).Key)
                {
                    case ConsoleKey.W: Input.SetAxis("Left", 1); break;
                    case ConsoleKey.S: Input.SetAxis("Left", -1); break;
                    case ConsoleKey.UpArrow: Input.SetAxis("Right", 1); break;
                    case ConsoleKey.DownArrow: Input.SetAxis("Right", -1); break;
                    case ConsoleKey.P: root.Q<Button>("Pause").Click(); break;
                    case ConsoleKey.Q: return;
                }
            }
            Engine.RunFrame(1f / 60);
            string hudShows = (count.style.display == DisplayStyle.Flex ? $"count {count.text}  " : "")
                + $"score {root.Q<Label>("LeftScore").text} - {root.Q<Label>("RightScore").text}"
                + (Time.timeScale == 0 ? "  paused" : "");
            // A line is printed when the HUD text changes and on every 30th frame, about twice a
            // second, so positions still show while the text stays the same.
            if (hudShows != shown || frame % 30 == 0)
            {
                shown = hudShows;
                Vector3 at = ball.transform.position;
                Console.WriteLine($"{hudShows}  ball ({at.x:0.00}, {at.y:0.00})  paddles "
                    + $"{left.transform.position.y:0.00} | {right.transform.position.y:0.00}");
            }
            // Sleeps until this frame's due time, frame × 1000 / 60 ms by integer division (frame
            // 3 is due at 50 ms; at 42 ms elapsed it sleeps 8), and not at all when behind.
            Thread.Sleep(Math.Max(0, frame * 1000 / 60 - (int)clock.ElapsedMilliseconds));
        }
    }

    // What the game's scene would hold, with the paddles authored in a 10 by 10 layout.
    public static (GameObject hud, GameObject ball, GameObject left, GameObject right) BuildScene()
    {
        GameObject hud = new GameObject();
        // The UXML is read from the program's own folder, the first time rootVisualElement is
        // read.
        hud.AddComponent<UIDocument>().uxmlPath = AppContext.BaseDirectory + "HUD.uxml";
        hud.AddComponent<UIScript>();
        // Orthographic size 5 at 16:9 gives a view 10 tall and about 17.78 wide.
        Camera camera = new GameObject().AddComponent<Camera>();
        (camera.orthographicSize, camera.aspect) = (5, 16f / 9);
        GameObject ball = new GameObject();
        ball.AddComponent<Rigidbody2D>();
        // main returns a struct, but its setters write to the particle system, so setting them
        // through this local copy takes effect.
        ParticleSystem.MainModule confettis = ball.AddComponent<ParticleSystem>().main;
        confettis.startSize = new ParticleSystem.MinMaxCurve(0.05f, 0.15f);
        confettis.startSpeed = new ParticleSystem.MinMaxCurve(1, 3);
        ball.AddComponent<TrailRenderer>();
        ball.AddComponent<BallBehavior>().HUD = hud;
        return (hud, ball, Paddle("Left", -4.5f), Paddle("Right", 4.5f));
    }

    static GameObject Paddle(string axis, float x)
    {
        GameObject paddle = new GameObject();
        paddle.transform.position = new Vector3(x, 0, 0);
        paddle.AddComponent<Rigidbody2D>();
        // The axis name is "Left" or "Right", the same names Main sets with Input.SetAxis.
        paddle.AddComponent<Controllable>().Input = axis;
        startTransform fit = paddle.AddComponent<startTransform>();
        (fit.OriginWidth, fit.OriginHeight) = (10, 10);
        return paddle;
    }
}
