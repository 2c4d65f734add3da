// Test helpers: the room server stand-in in-process on a free loopback port, one in-process game
// client driven by the example's commands with frames stepped here, and example client processes
// for the jobs that need several players.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Example;
using Normal.Examples.Cube_Player.Scripts;
using Normal.Realtime;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public sealed class ServerFixture : IDisposable
    {
        public readonly RoomServer.Server Server = new RoomServer.Server(0);

        public ServerFixture()
        {
            Server.Start();
            Environment.SetEnvironmentVariable("ROOM_SERVER", "127.0.0.1:" + Server.Port);
        }

        public void Dispose() => Server.Stop();
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<ServerFixture> { }

    /// The one in-process client (the engine is process-wide), started fresh for each test.
    public class Client
    {
        public readonly StringWriter Output = new StringWriter();
        public readonly Commands Commands;

        public Client()
        {
            Engine.Reset();
            Program.Setup();
            Commands = new Commands(Output, paced: false);
            Commands.Step(1);
        }

        public static string NewRoom() => "room-" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public void Run(params string[] lines)
        {
            foreach (var line in lines) Commands.Run(line);
        }

        /// Steps frames until the condition holds; network replies arrive in real time.
        public void StepUntil(Func<bool> condition, double seconds = 10, string what = "condition")
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out waiting for " + what + "\n" + Output);
                Engine.Frame();
                Thread.Sleep(1);
            }
        }

        /// Runs the given seconds of game time.
        public void Wait(float seconds) => Commands.Step((int)Math.Round(seconds / 0.02f));

        /// Menu -> Game scene connected to a new room as client 0 with its spawns in place.
        public MonkeyPlayerManager Join(string room = null)
        {
            Run("type InputFieldRoomName " + (room ?? NewRoom()), "press Play");
            StepUntil(() => Manager != null && Realtime.connected && Monkeys(Manager.clientID).Count == 4, what: "join");
            Wait(0.1f);
            return Manager;
        }

        public MonkeyPlayerManager Manager => MonkeyPlayerManager.instance != null ? MonkeyPlayerManager.instance : null;
        public Normal.Realtime.Realtime Realtime => UnityEngine.Object.FindObjectOfType<Normal.Realtime.Realtime>();

        public static List<MonkeyPlayer> Monkeys(int owner) => UnityEngine.Object.FindObjectsOfType<MonkeyPlayer>()
            .Where(m => m.GetComponent<RealtimeView>().ownerIDSelf == owner).ToList();

        public static T Find<T>(Func<T, bool> where = null) where T : UnityEngine.Object
            => UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(where ?? (_ => true));

        public static string Text(string name) => Find<UnityEngine.UI.Text>(t => t.name == name)?.text;

        /// Selects the given units (the first by click, the rest by shift-click) and right-clicks.
        public void Order(IEnumerable<GameObject> units, string target)
        {
            bool first = true;
            foreach (var unit in units)
            {
                if (!first) Run("key LeftShift");
                Run("click left " + Index(unit));
                Wait(0.04f);
                first = false;
            }
            Run("click right " + target);
            Wait(0.04f);
        }

        /// A monkey's synced model (protected, as in the SDK).
        public static Monkey.MonkeyModel Model(MonkeyPlayer m) => (Monkey.MonkeyModel)typeof(RealtimeComponent<Monkey.MonkeyModel>)
            .GetProperty("model", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(m);

        /// The index `show` prints for an object.
        public static int Index(GameObject go) => Commands.WorldObjects().IndexOf(go);
    }

    /// An example client in its own process, fed commands on standard input.
    public sealed class ProcessClient : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();

        public ProcessClient(int port)
        {
            var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false,
            };
            info.Environment["ROOM_SERVER"] = "127.0.0.1:" + port;
            process = Process.Start(info);
            process.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
        }

        public string Output { get { lock (output) return output.ToString(); } }

        public void Send(params string[] lines)
        {
            foreach (var line in lines) process.StandardInput.WriteLine(line);
            process.StandardInput.Flush();
        }

        /// Sends `show` until its printout satisfies the check, stepping the in-process client (if
        /// any) at about real time meanwhile; returns that printout.
        public string Seen(Client c, Func<string, bool> ok, string what, double seconds = 15)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                int start = Output.Length;
                Send("show", "wait 0");
                string shown = "";
                var poll = Stopwatch.StartNew();
                while (poll.Elapsed.TotalSeconds < 3 && !(shown = Output.Substring(start)).Contains("> waited 0 s"))
                {
                    if (c != null) Engine.Frame();
                    Thread.Sleep(c != null ? 10 : 20);
                }
                if (ok(shown)) return shown;
                if (watch.Elapsed.TotalSeconds > seconds) throw new Exception("process never showed " + what + ":\n" + shown);
            }
        }

        public void Dispose()
        {
            try { Send("quit"); if (!process.WaitForExit(5000)) process.Kill(); } catch (Exception) { }
            process.Dispose();
        }
    }
}
