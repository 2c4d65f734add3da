// The engine's part: registers the scenes and prefabs, loads the menu and runs the frame loop in
// real time, reading the player's commands from standard input between frames.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Program
    {
        /// Registers the prefabs and scenes and loads the menu (at the end of the first frame).
        public static void Setup()
        {
            Prefabs.Register();
            Scenes.Register();
            SceneManager.LoadScene(0);
            Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        }

        public static void Main()
        {
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.Add("quit");
            }) { IsBackground = true }.Start();

            Application.quitting += () => Console.WriteLine("> application quit");
            Setup();
            var commands = new Commands(Console.Out, paced: true);
            commands.Step(1);
            while (!commands.Quit && !Application.isQuitRequested)
            {
                while (!commands.Quit && lines.TryTake(out var line)) commands.Run(line);
                commands.Step(1);
            }
        }
    }
}
