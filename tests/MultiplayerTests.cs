// The multi-player parts of the jobs: the in-process client plays one seat, example client
// processes (fed typed commands, read through `show`) play the others.
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using ClientSyncSpace;
using HeadUpDisplay;
using Lobby;
using Monkey;
using Normal.Examples.Cube_Player.Scripts;
using Normal.Realtime;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Sharing the "game" xUnit collection with RuleTests keeps these tests from running in
    /// parallel, and each test class gets the same ServerFixture instance through its constructor.
    /// </summary>
    [Collection("game")]
    public class MultiplayerTests
    {
        readonly ServerFixture fixture;
        public MultiplayerTests(ServerFixture fixture) => this.fixture = fixture;

        /// <summary>
        /// Starts a separate client process on the fixture server's port; with a room name it types
        /// it and presses Play at once, and with null it stays at the menu so the caller can join
        /// later, as FifthPlayerBackToMenu does.
        /// </summary>
        ProcessClient Player(string room)
        {
            var p = new ProcessClient(fixture.Server.Port);
            if (room != null) p.Send("type InputFieldRoomName " + room, "press Play");
            return p;
        }

        /// The in-process room server's join and leave lines (it prints them to the console).
        static readonly System.Text.StringBuilder serverLog = new System.Text.StringBuilder();
        /// <summary>
        /// Passes every character and string on to the original console writer and also appends it
        /// to serverLog, so the tests can look for the room server's join and leave lines.
        /// </summary>
        sealed class Tee : System.IO.TextWriter
        {
            readonly System.IO.TextWriter inner;
            public Tee(System.IO.TextWriter inner) => this.inner = inner;
            public override System.Text.Encoding Encoding => inner.Encoding;
            public override void Write(char c) { inner.Write(c); lock (serverLog) serverLog.Append(c); }
            public override void Write(string s) { inner.Write(s); lock (serverLog) serverLog.Append(s); }
        }
        /// <summary>
        /// Console.Out is replaced once per process by the static constructor, and Synchronized
        /// serializes writes that come from more than one thread; serverLog keeps growing across
        /// tests, so the checks on it name the room to avoid matching an earlier test's lines.
        /// </summary>
        static MultiplayerTests() => Console.SetOut(System.IO.TextWriter.Synchronized(new Tee(Console.Out)));
        /// <summary>
        /// A plain substring search over everything written so far, done under the same lock the
        /// Tee appends with.
        /// </summary>
        static bool Logged(string line) { lock (serverLog) return serverLog.ToString().Contains(line); }

        /// <summary>
        /// Counts non-overlapping regex matches; since `.` does not cross a newline, a pattern such
        /// as `owner=0 .*CapBlue` only matches when both parts are on the same line of output.
        /// </summary>
        internal static int Count(string shown, string pattern) => Regex.Matches(shown, pattern).Count;

        /// Steps the in-process client at about real time for the given seconds.
        static void Idle(Client c, double seconds)
        {
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < seconds) { Engine.Frame(); Thread.Sleep(10); }
        }

        /// <summary>
        /// Gives the marker's position in Vector3.ToString form, the same text the process output
        /// prints after pos=, which is why the cage assertion regex-escapes it.
        /// </summary>
        static string Pos(string markerTag) => GameObject.FindGameObjectWithTag(markerTag).transform.position.ToString();

        /// <summary>
        /// Returns the first object with the given name whose position equals the tagged marker's
        /// position under Unity's approximate Vector3 ==; it returns null when there is none, and
        /// the marker is looked up again for each candidate.
        /// </summary>
        static GameObject At(string markerTag, string name) => UnityEngine.Object.FindObjectsOfType<GameObject>()
            .FirstOrDefault(g => g.name == name && g.transform.position == GameObject.FindGameObjectWithTag(markerTag).transform.position);

        static float Health(MonkeyPlayer m) => Client.Model(m).health;

        static int ActiveClients() => Client.Find<ClientSync>().GetActiveClients();

        /// <summary>
        /// Reads the lobby label for a slot by name, e.g. slot 2 reads the text of "Player2Status".
        /// </summary>
        static string Status(int slot) => Client.Find<TMPro.TextMeshProUGUI>(t => t.name == "Player" + slot + "Status").text;

        [Fact]
        public void EveryoneSeesEveryonesSpawns()
        {
            var client = new Client();
            var room = Client.NewRoom();
            client.Join(room);
            using var p = Player(room);
            // The in-process client joins first and becomes client 0, and the process becomes
            // client 1; the loop keeps stepping until all four of client 1's monkeys exist and a
            // cage clone stands on the yellow marker.
            client.StepUntil(() => Client.Monkeys(1).Count == 4 && At("YellowCagePosition", "gefaengnis(Clone)") != null,
                what: "client 1's monkeys and cage");
            client.Wait(0.1f);
            Assert.All(Client.Monkeys(1), m => Assert.True(m.capTeamYellow.activeSelf));
            string blueCage = Pos("BlueCagePosition");
            // The process must report its own clientID 1 and see client 0's four PlayerUnits
            // monkeys with blue caps before its output is checked.
            var shown = p.Seen(client, s => s.Contains("clientID: 1") && Count(s, @"WorkerMonkeyR\(Clone\) tag=PlayerUnits .* owner=0 .*CapBlue") == 4,
                "client 0's monkeys");
            Assert.Equal(4, Count(shown, @"WorkerMonkeyR\(Clone\) .* owner=1 .*CapYellow"));
            // Client 0's cage has to appear in the other player's view exactly at the blue marker
            // position read locally.
            Assert.Matches(@"gefaengnis\(Clone\) tag=\w+ pos=" + Regex.Escape(blueCage), shown);
            Assert.Equal(4, Count(shown, @"DinoGreen\(Clone\) tag=EnemyUnits"));
            foreach (var rock in new[] { "Rock", "Rock2_Medium", "Rock3_Large" })
                Assert.Equal(4, Count(shown, "] " + rock + @"\(Clone\)"));
            foreach (var tree in new[] { "Resource_Bananatree", "RedBananaTree", "SilverBananaTree" })
                Assert.Equal(4, Count(shown, "] " + tree + @"\(Clone\)"));
        }

        [Fact]
        public void LobbySlotsStartForEveryoneAndLateJoinerBackToMenu()
        {
            var client = new Client();
            var room = Client.NewRoom();
            client.Join(room);
            using var p = Player(room);
            client.StepUntil(() => Status(2) == "entered", what: "slot 2 entered");
            Assert.Equal("entered", Status(1));
            // GameObject.Find only returns active objects, so a null for YouTagYellow means the
            // yellow tag is inactive or absent on this client, which plays blue.
            Assert.True(GameObject.Find("YouTagBlue").activeSelf);
            Assert.Null(GameObject.Find("YouTagYellow"));
            Assert.NotNull(GameObject.Find("StartButton"));
            p.Seen(client, s => s.Contains("text Player1Status: entered") && s.Contains("text Player2Status: entered")
                && s.Contains("button StartButton"), "both slots entered");

            client.Run("press StartButton");
            client.Wait(0.1f);
            Assert.Null(GameObject.Find("LobbyScreen"));
            var rig = GameObject.Find("CameraRig").transform;
            var before = rig.position;
            // The rig position is saved beforehand, so any change after moving the mouse to y 719
            // counts as a camera pan.
            client.Run("mouse 640 719");
            client.Wait(0.3f);
            Assert.NotEqual(before, rig.position);

            // The process mouse starts at the centre so its first snapshot is taken before any
            // pan; the later sequence moves it to y 719 and back to the centre before the
            // comparison.
            p.Send("mouse 640 360");
            var first = p.Seen(client, s => !s.Contains("Player1Status") && !s.Contains("button StartButton"), "lobby hidden");
            p.Send("mouse 640 719", "wait 0.3", "mouse 640 360");
            // Extracts the two-part screen= value from the Ground line; a change in it between
            // snapshots shows that the process's camera moved.
            string Ground(string s) => Regex.Match(s, @"\] Ground .* screen=(\S+ \S+)").Groups[1].Value;
            p.Seen(client, s => Ground(s) != Ground(first), "camera panned");

            // A third player joining after the start is expected to be taken in as client 2 and
            // dropped, which the server log shows, and then to land on the menu.
            using var late = Player(room);
            client.StepUntil(() => Logged($"leave room '{room}' client 2"), what: "the late joiner in and out");
            late.Seen(client, s => s.Contains("scene: Menu") && s.Contains("button Play"), "the menu");
        }

        [Fact]
        public void FifthPlayerBackToMenu()
        {
            var client = new Client();
            var room = Client.NewRoom();
            client.Join(room);
            // Together with the in-process client, these three processes fill four seats; they are
            // not in a using, so the finally block disposes them.
            var others = Enumerable.Range(0, 3).Select(_ => Player(room)).ToList();
            // Created without a room, so it waits at the menu until the other three players have
            // their monkeys and only then joins as a fifth player.
            using var fifth = Player(null);
            try
            {
                client.StepUntil(() => Enumerable.Range(1, 3).All(id => Client.Monkeys(id).Count == 4), 20, "three more players");
                fifth.Send("type InputFieldRoomName " + room, "press Play");
                client.StepUntil(() => Logged($"join room '{room}' client 4") && Logged($"leave room '{room}' client 4"), what: "the fifth in and out");
                fifth.Seen(client, s => s.Contains("scene: Menu") && s.Contains("button Play"), "the menu");
            }
            finally { others.ForEach(o => o.Dispose()); }
        }

        /// Selects the thrower and right-clicks the target from a view of the yellow corner: the
        /// view moves from the own corner by the corners' distance, as a player would scroll there.
        static void Attack(Client client, MonkeyPlayer thrower, GameObject target)
        {
            client.Wait(0.04f); // a button pressed just before keeps the next frame's clicks on the UI
            client.Run("click left " + Client.Index(thrower.gameObject));
            client.Wait(0.04f);
            var rig = GameObject.Find("CameraRig").transform;
            // The same 150 is added back below, so the rig ends where it started; only the
            // right-click is issued from the shifted view.
            rig.position += new Vector3(-150, 0, 0);
            client.Run("click right " + Client.Index(target));
            client.Wait(0.04f);
            rig.position += new Vector3(150, 0, 0);
        }

        [Fact]
        public void BananasHurtEnemyMonkeysAndKillAtZero()
        {
            var client = new Client();
            var room = Client.NewRoom();
            var manager = client.Join(room);
            using var p = Player(room);
            // Waiting for health 100 on all four monkeys makes sure the synced models have arrived
            // before any damage is dealt.
            client.StepUntil(() => Client.Monkeys(1).Count == 4 && Client.Monkeys(1).All(m => Health(m) == 100), what: "client 1's monkeys");
            client.Run("press StartButton", "press NormalBananas");
            var victim = Client.Monkeys(1)[0];
            var thrower = Client.Monkeys(0)[0];
            manager.countBananas = 4; manager.countSilverBananas = 0; manager.countRedBananas = 0; // one normal throw
            Attack(client, thrower, victim.gameObject);
            client.StepUntil(() => Health(victim) < 100, 20, "a normal hit");
            // The extra two seconds let any further hits land before the exact value is checked: a
            // normal banana takes 100 to 90, and a silver one takes 90 to 40.
            client.Wait(2);
            Assert.Equal(90, Health(victim));
            manager.countSilverBananas = 1;
            client.Run("press SilverBananas");
            client.StepUntil(() => Health(victim) < 90, 20, "a silver hit");
            client.Wait(2);
            Assert.Equal(40, Health(victim));
            manager.countRedBananas = 1;
            client.Run("press RedBananas");
            // Destroyed Unity objects compare equal to null, so this waits for the red banana to
            // destroy the victim, which has 40 health left.
            client.StepUntil(() => victim == null, 20, "the victim's death");
            var shown = p.Seen(client, s => s.Contains("text WorkersCount: 3"), "worker count 3");
            // After the death, the other player's own view must still show three yellow-capped
            // monkeys, and the local counter must also give 3 for client 1.
            Assert.Equal(3, Count(shown, @"owner=1 .*CapYellow"));
            Assert.Equal(3, Client.Find<CounterComponent>().GetMonkeyCountClient(1));
        }

        [Fact]
        public void LastMonkeyGoneLosesAndLastPlayerWins()
        {
            var client = new Client();
            var room = Client.NewRoom();
            client.Join(room);
            using var p = Player(room);
            client.StepUntil(() => Client.Monkeys(1).Count == 4 && Status(2) == "entered", what: "client 1 in the lobby");
            p.Seen(client, s => s.Contains("text Player1Status: entered"), "both slots");
            // Stepping for half a second lets the active client count settle before it is recorded
            // as the baseline.
            Idle(client, 0.5);
            int active = ActiveClients();
            client.Run("press StartButton", "press RedBananas");
            var hud = Client.Find<HUD>();
            // Each enemy gets a fresh thrower from home, from the east end of the row westwards
            // (a thrower coming from the west is hit by its own banana too).
            var throwers = Client.Monkeys(0);
            for (int k = 0; k < 4; k++)
            {
                // The target is the remaining enemy monkey with the largest x, and throwers[k] is
                // a different thrower for each of the four kills.
                var target = Client.Monkeys(1).OrderByDescending(m => m.transform.position.x).First();
                Attack(client, throwers[k], target.gameObject);
                client.StepUntil(() => target == null, 30, "a kill");
            }
            p.Seen(client, s => s.Contains("text LoseText"), "the lose screen");
            // The whole process output is searched, so the losing player must never have shown a
            // win screen.
            Assert.DoesNotContain("WinText", p.Output);
            Idle(client, 1);
            // When the loser drops out, the active count must fall by exactly one from the
            // baseline, which leaves this client alone and shows its win screen.
            Assert.Equal(active - 1, ActiveClients());
            Assert.True(hud.winScreen.activeSelf, $"no win screen: activeClients {ActiveClients()}, {active} with two players");
            Assert.False(hud.loseScreen.activeSelf);
        }
    }
}
