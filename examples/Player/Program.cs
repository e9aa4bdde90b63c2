/*
 * The start: does the host's part. Registers the scenes, loads LoadingScreen, then runs frames at
 * 30 per second of real time while typed commands arrive on standard input, one a line (read on
 * a background thread, so frames keep running between commands). The stand-ins print their lines
 * (log lines, addresses opened, clips played) as they come; after each command the Player adds
 * what the command said (for show, the screen).
 * End of input or "quit" ends.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Program
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static double nextFrame;

        public static void Main(string[] args)
        {
            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(delegate ()
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                lines.CompleteAdding();
            });
            reader.IsBackground = true;

            Scenes.RegisterAll();
            Commands.RunFrames = PacedFrames;
            try
            {
                SceneManager.LoadScene("LoadingScreen");
            }
            catch (Exception e)
            {
                Host.Print("Exception: " + e);
            }
            reader.Start();

            nextFrame = clock.Elapsed.TotalSeconds;
            while (!Commands.QuitRequested)
            {
                string line;
                if (lines.TryTake(out line))
                {
                    // The stand-ins' own lines are on the console already.
                    Console.Out.Write(Commands.Perform(line));
                    Console.Out.Flush();
                }
                else if (lines.IsCompleted)
                {
                    break;
                }
                else
                {
                    PacedFrames(1);
                }
            }
        }

        /// <summary>Runs n frames, each when its 1/30 s of real time has come.</summary>
        private static void PacedFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                double wait = nextFrame - clock.Elapsed.TotalSeconds;
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
                else if (wait < -0.5)
                {
                    nextFrame = clock.Elapsed.TotalSeconds;
                }
                nextFrame += Host.FrameTime;
                Commands.Frame();
            }
        }
    }
}
