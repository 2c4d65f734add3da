// The rules the jobs rest on, through the game's own code: its generated models' wire code, the
// local change cache of a reliable model, and the room's rules as game clients meet them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Normal.Examples.Cube_Player.Scripts;
using Normal.Realtime;
using Normal.Realtime.Serialization;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// In the same xUnit collection as MultiplayerTests, so these tests never run alongside it and
    /// use the same server fixture.
    /// </summary>
    [Collection("game")]
    public class RuleTests
    {
        readonly ServerFixture fixture;
        public RuleTests(ServerFixture fixture) => this.fixture = fixture;

        /// <summary>
        /// Includes non-public instance members, so reflection can reach the models' protected
        /// WriteLength, Write and Read and the stream's ToArray.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// Runs the model's own (protected) WriteLength and Write; fails if they disagree.
        static byte[] Write(RealtimeModel model, StreamContext context)
        {
            var type = model.GetType();
            // WriteLength runs first because its result sizes the WriteStream; the bytes Write
            // actually produced are then compared with it.
            int length = (int)type.GetMethod("WriteLength", Any).Invoke(model, new object[] { context });
            var stream = new WriteStream(length);
            type.GetMethod("Write", Any).Invoke(model, new object[] { stream, context });
            var bytes = (byte[])typeof(WriteStream).GetMethod("ToArray", Any).Invoke(stream, null);
            Assert.True(length == bytes.Length, $"{type.Name}: WriteLength {length}, Write wrote {bytes.Length} ({context.fullModel}/{context.reliableChannel})");
            return bytes;
        }

        /// <summary>
        /// Reads with a context whose full, reliable and unreliable flags are all false, update ID
        /// 0 and a fresh dispatcher.
        /// </summary>
        static void Read(RealtimeModel model, byte[] data) => model.GetType().GetMethod("Read", Any)
            .Invoke(model, new object[] { new ReadStream(data), new StreamContext(false, false, false, 0, new StreamEventDispatcher()) });

        /// <summary>
        /// Builds the flags so that only one of them is set, e.g. Context(true, false, 0) gives
        /// full only, Context(false, true, 1) gives reliable only, and Context(false, false, 0)
        /// gives unreliable only.
        /// </summary>
        static StreamContext Context(bool full, bool reliable, uint updateID, StreamEventDispatcher dispatcher = null) =>
            new StreamContext(full, reliable && !full, !reliable && !full, updateID, dispatcher ?? new StreamEventDispatcher());

        static readonly Type[] Models =
        {
            typeof(CounterModel), typeof(ClientSyncModel), typeof(Monkey.MonkeyModel), typeof(Dino.DinoModel),
            typeof(PlayerStatusSyncModel), typeof(Player2StatusSyncModel), typeof(Player3StatusSyncModel),
            typeof(Player4StatusSyncModel), typeof(StartGameSyncModel),
        };

        /// <summary>
        /// Values differ by index, e.g. for i = 2 an int is -2003 and a float is -4.5f; unsupported
        /// types give null, which leaves that property out of the test.
        /// </summary>
        static object Sample(Type type, int i) =>
            type == typeof(int) ? -3 - 1000 * i : type == typeof(float) ? -2.5f - i : type == typeof(bool) ? (object)true
            : type == typeof(string) ? "entered ü" + i : type == typeof(Vector3) ? new Vector3(1.5f, -2, 3 + i) : null;

        [Fact]
        public void EveryModelWritesTheLengthItCountsAndAFullRoundTripRestoresItsValues()
        {
            foreach (var type in Models)
            {
                // Only writable public properties declared on the model type itself with a
                // supported type are set and compared.
                var props = type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                    .Where(p => p.CanWrite && p.DeclaringType == type && Sample(p.PropertyType, 0) != null).ToList();
                Assert.True(props.Count > 0, type.Name);
                var model = (RealtimeModel)Activator.CreateInstance(type);
                for (int i = 0; i < props.Count; i++) props[i].SetValue(model, Sample(props[i].PropertyType, i));
                // The changes as deltas on both channels, then the whole model.
                Write(model, Context(false, true, 1));
                Write(model, Context(false, false, 0));
                var copy = (RealtimeModel)Activator.CreateInstance(type);
                Read(copy, Write(model, Context(true, false, 0)));
                foreach (var (p, i) in props.Select((p, i) => (p, i)))
                    Assert.True(Equals(Sample(p.PropertyType, i), p.GetValue(copy)), $"{type.Name}.{p.Name}: {p.GetValue(copy)}");
            }
        }

        [Fact]
        public void AReliableLocalChangeWinsUntilItsEchoThenTheRoomValueCounts()
        {
            var dispatcher = new StreamEventDispatcher();
            var model = new ClientSyncModel();
            var events = new List<int>();
            model.activeClientsDidChange += (_, v) => events.Add(v);
            // Builds the full-model bytes that another client holding the given value would send.
            byte[] Remote(int value) { var other = new ClientSyncModel { activeClients = value }; return Write(other, Context(true, false, 0)); }

            model.activeClients = 2;                                   // local: at once, with its event
            Assert.Equal((2, 1), (model.activeClients, events.Count));
            var sent = Write(model, Context(false, true, 7, dispatcher)); // in flight as update 7
            Read(model, Remote(5));          // another client's value meanwhile
            // The remote 5 neither replaces the pending local 2 nor raises an event.
            Assert.Equal((2, 1), (model.activeClients, events.Count));
            Read(model, sent);              // the echo of update 7
            // Fires the dispatcher that was passed to the update 7 write, with that same update
            // ID.
            typeof(StreamEventDispatcher).GetMethod("Fire", Any).Invoke(dispatcher, new object[] { 7u });
            Assert.Equal(2, model.activeClients);
            Read(model, Remote(-4));         // now the room's value counts
            Assert.Equal(-4, model.activeClients);
            // Only the local 2 and the later room value -4 raised events; the remote 5 and the
            // echo raised none.
            Assert.Equal(new[] { 2, -4 }, events);
        }

        [Fact]
        public void TheRoomGivesTheLowestFreeIdKeepsPreventedOwnersDropsTheLeaversUnitsAndBringsJoinersUpToDate()
        {
            var client = new Client();
            var room = Client.NewRoom();
            client.Join(room);
            // Becomes client 1; it is not in a using because it is disposed midway to test
            // leaving.
            var first = new ProcessClient(fixture.Server.Port);
            first.Send("type InputFieldRoomName " + room, "press Play");
            client.StepUntil(() => Client.Monkeys(1).Count == 4, what: "client 1's monkeys");
            client.Wait(0.1f);

            // Taking over another player's monkey is refused, an unowned dino is granted.
            var theirs = Client.Monkeys(1)[0].GetComponent<RealtimeView>();
            var dino = GameObject.Find("DinoGreen(Clone)").GetComponent<RealtimeView>();
            theirs.RequestOwnership();
            dino.RequestOwnership();
            // The process view is used as the point where the ownership answers have reached the
            // other player.
            first.Seen(client, s => MultiplayerTests.Count(s, @"DinoGreen\(Clone\) .* owner=0") == 1, "the dino owned by 0");
            Assert.Equal((1, 0), (theirs.ownerIDSelf, dino.ownerIDSelf));

            // The leaver's monkeys go for everyone; its unowned cage stays.
            first.Dispose();
            client.StepUntil(() => Client.Monkeys(1).Count == 0, what: "client 1's monkeys gone");
            // Both cages remain after client 1's monkeys are removed.
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<CageManager>().Length);

            // The next joiner takes the free ID 1 and gets the room's state: owners and slots.
            using var second = new ProcessClient(fixture.Server.Port);
            second.Send("type InputFieldRoomName " + room, "press Play");
            // The new joiner reports clientID 1 again, the lowest free ID, and must see the lobby
            // slots along with the dino and monkeys still owned by client 0.
            var shown = second.Seen(client, s => s.Contains("clientID: 1") && s.Contains("text Player2Status: entered"), "the join");
            Assert.Equal(1, MultiplayerTests.Count(shown, @"DinoGreen\(Clone\) .* owner=0"));
            Assert.Equal(4, MultiplayerTests.Count(shown, @"WorkerMonkeyR\(Clone\) .* owner=0"));
            Assert.Contains("text Player1Status: entered", shown);
        }

        [Fact]
        public void AnotherPlayersGatheringMonkeyGivesThisPlayerNothing()
        {
            var client = new Client();
            var room = Client.NewRoom();
            var manager = client.Join(room);
            using var p = new ProcessClient(fixture.Server.Port);
            p.Send("type InputFieldRoomName " + room, "press Play");
            var shown = p.Seen(client, s => MultiplayerTests.Count(s, @"WorkerMonkeyR\(Clone\) .* owner=1") == 4, "client 1's monkeys");
            // Takes the bracketed index in front of the first line that matches the pattern in the
            // process output, which is the index the click commands use.
            string Index(string pattern) => System.Text.RegularExpressions.Regex.Match(shown, @"\[(\d+)\] " + pattern).Groups[1].Value;
            // The process selects one of its own monkeys and right-clicks the rock whose position
            // starts at x -62.
            p.Send("click left " + Index(@"WorkerMonkeyR\(Clone\) .* owner=1"), "wait 0.1", "click right " + Index(@"Rock\(Clone\) tag=Rock pos=\(-62"));
            var theirs = Client.Monkeys(1);
            client.StepUntil(() => theirs.Any(m => Client.Model(m).isSmashing), what: "client 1 smashing");
            client.Wait(5);                                            // two of their ticks
            // The stone the other player's monkey gathers must not reach this client's manager,
            // whose count has to read 50.
            Assert.Equal(50, manager.countStone);
        }
    }
}
