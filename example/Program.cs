using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

/// <summary>
/// The example: the engine's part. It loads the scene, runs the frame loop at real time and reads
/// one command a line from standard input (end of input quits). -name NAME names the host's player;
/// -nographics starts a dedicated server.
/// </summary>
public static class Program
{
    public static void Main()
    {
        var session = new Session();
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        double last = 0, nextCommand = 0.2;
        while (true)
        {
            double now = clock.Elapsed.TotalSeconds;
            if (now >= nextCommand)
            {
                if (lines.TryTake(out string line))
                {
                    float? wait = session.Execute(line, Console.Out);
                    if (wait == null) return;
                    nextCommand = now + wait.Value;
                }
                else if (lines.IsCompleted) return;
            }
            session.Frame((float)Math.Min(now - last, 0.1));
            last = now;
            Thread.Sleep(15);
        }
    }
}
