/*
 * Runs the game from a console. A background thread feeds typed lines into a queue. The main
 * thread steps the engine by the real seconds elapsed, runs at most one queued command per pass
 * unless a wait is pending, and sleeps about 10 ms between passes.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

/// <summary>
/// The engine's part when the game is run by hand: makes the start object, runs frames in real
/// time on this thread, and runs the commands typed on standard input between frames.
/// </summary>
static class Program
{
    static readonly ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
    /// <summary>
    /// Clock second before which queued commands stay queued while frames keep stepping; wait 2
    /// typed at 5.0 s holds further commands until 7.0 s.
    /// </summary>
    static double waitUntil;

    static void Main()
    {
        // Console.ReadLine blocks, so a background thread reads and the frame loop takes the lines.
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                commands.Enqueue(line);
            // End of input queues quit after any lines already read, so the loop ends once those
            // have run.
            commands.Enqueue("quit");
        });
        reader.IsBackground = true;
        reader.Start();

        Console.WriteLine("commands: click PATH | tree [PATH] | drag PATH X1 Y1 X2 Y2 | pos PATH | wait SECONDS | spawn ASSET_PATH | quit");
        new GameObject("GameStart").AddComponent<GameStart>();

        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        while (true)
        {
            double now = clock.Elapsed.TotalSeconds;
            // The delta covers the previous sleep and command, so the first step gets only the few
            // moments since the clock started.
            Engine.Step((float)(now - last));
            last = now;

            string line;
            if (now >= waitUntil && commands.TryDequeue(out line) && !Run(line.Trim(), now))
                return;
            Thread.Sleep(10);
        }
    }

    // false on quit
    static bool Run(string line, double now)
    {
        // Splits into the command word and the rest: "drag Panel 1 2 3 4" gives "drag" and "Panel
        // 1 2 3 4".
        string[] parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
            return true;
        string arg = parts.Length > 1 ? parts[1].Trim() : null;
        try
        {
            switch (parts[0])
            {
                case "click":
                    Engine.Click(arg);
                    break;
                case "tree":
                    Console.Write(Engine.Tree(arg));
                    break;
                case "wait":
                    waitUntil = now + double.Parse(arg, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case "drag":
                    string[] words = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    float[] points = Array.ConvertAll(words[1..], word => float.Parse(word, System.Globalization.CultureInfo.InvariantCulture));
                    Engine.Drag(Engine.Find(words[0]), new Vector2(points[0], points[1]), new Vector2(points[2], points[3]));
                    break;
                case "pos":
                    Console.WriteLine(Engine.Find(arg).transform.position);
                    break;
                case "spawn":
                    UnityEngine.Object.Instantiate(Engine.LoadAsset(arg, typeof(GameObject)));
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("unknown command: " + parts[0]);
                    break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("error: " + e.Message);
        }
        return true;
    }
}
