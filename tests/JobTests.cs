// One short test per job of the game, through the example's scenes, prefabs and commands.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BananaTree;
using Normal.Examples.Cube_Player.Scripts;
using StoneM;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Joins the "game" collection, so every test shares the one in-process room server from
    /// ServerFixture. Parallel runs are turned off for the assembly, so tests run one after another
    /// on the process-wide engine. Each test starts with new Client(), which resets the engine and
    /// rebuilds the menu. Join picks a fresh room name, so no test sees another's scene or room.
    /// </summary>
    [Collection("game")]
    public class JobTests
    {
        /// <summary>
        /// Types a fresh room name, presses Play and steps frames until Realtime is connected,
        /// because server replies arrive in real time rather than per frame. A second Client resets
        /// the engine back to the menu, so Quit is pressed on a fresh menu.
        /// </summary>
        [Fact]
        public void MenuLoadsTheGameInTheTypedRoomAndQuitEnds()
        {
            var client = new Client();
            var room = Client.NewRoom();
            client.Run("type InputFieldRoomName " + room, "press Play");
            client.StepUntil(() => client.Realtime != null && client.Realtime.connected, what: "connection");
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            // The typed name is kept in PlayerPrefs under "Room". A missing key reads as the ""
            // default and fails the comparison.
            Assert.Equal(room, PlayerPrefs.GetString("Room", ""));

            client = new Client();
            client.Run("press Quit");
            Assert.True(Application.isQuitRequested);
        }

        /// <summary>
        /// Join returns only once the manager exists, Realtime is connected and four monkeys belong
        /// to this client. So the checks here see client 0's finished spawn: both cameras over the
        /// blue start, four blue-capped monkeys each with a ring child, and the world objects
        /// client 0 creates.
        /// </summary>
        [Fact]
        public void JoiningSpawnsTheTeamAndClientZerosWorld()
        {
            var client = new Client();
            var manager = client.Join();
            Assert.Equal(0, manager.clientID);
            Assert.False(Client.Find<UnityEngine.UI.Text>(t => t.name == "WaitingText").enabled);
            Assert.NotNull(GameObject.Find("HUD"));
            var rig = GameObject.Find("CameraRig").transform.position;
            // Only x and z are compared, so the rig's height plays no part in the check.
            Assert.Equal(new Vector2(78, -77), new Vector2(rig.x, rig.z));
            var minimap = GameObject.Find("MinimapCamera").transform.position;
            Assert.Equal(new Vector2(72, -72), new Vector2(minimap.x, minimap.z));
            var monkeys = Client.Monkeys(0);
            Assert.Equal(4, monkeys.Count);
            Assert.All(monkeys, m => Assert.True(m.capTeamBlue.activeSelf));
            // Transform.Find matches child names exactly, so the instantiated ring is looked up
            // under its "(Clone)" name.
            Assert.All(monkeys, m => Assert.NotNull(m.transform.Find("BlueRing(Clone)")));
            Assert.Equal("4", Client.Text("WorkersCount"));
            Assert.NotNull(GameObject.FindGameObjectWithTag("BlueCage"));
            Assert.NotNull(GameObject.FindGameObjectWithTag("FakeBlueKing"));
            Assert.Equal(4, GameObject.FindGameObjectsWithTag("EnemyUnits").Length);
            Assert.Equal(4, GameObject.FindGameObjectsWithTag("RockLarge").Length);
            Assert.Equal(4, Object.FindObjectsOfType<BananaTree.SilverBananaTreeManager>().Length);
        }

        // ---- shared helpers ----
        static GameObject Go(string name) => GameObject.Find(name);
        /// <summary>
        /// Projects the object with the example's ScreenPoint and truncates to whole pixels, giving
        /// the "x y" text that the mouse commands take.
        /// </summary>
        static string At(GameObject go) { var p = Example.Commands.ScreenPoint(go); return (int)p.x + " " + (int)p.y; }
        /// <summary>
        /// Gives the object's index in the list `show` prints; the click commands take that index
        /// in place of a pixel.
        /// </summary>
        static string Target(GameObject go) => Client.Index(go).ToString();
        /// <summary>
        /// Orders one unit. Client.Order left-clicks it without shift, so it becomes the only
        /// selection, then right-clicks the target by index.
        /// </summary>
        static void Send(Client client, Component unit, GameObject target) => client.Order(new[] { unit.gameObject }, Target(target));
        static bool Highlighted(MonkeyPlayer m) => m.highlight.activeSelf;
        /// <summary>
        /// Compares by distance, within 0.01 by default, since values that pass through rotations
        /// and projections are not exact.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual, float within = 0.01f)
            => Assert.True(Vector3.Distance(expected, actual) < within, "expected " + expected + ", got " + actual);
        /// <summary>
        /// Works like At, but for a world point through the main camera. The int cast drops the
        /// fraction, so the pixel can sit up to one pixel off the exact projection.
        /// </summary>
        static string Screen(Vector3 world) { var p = Camera.main.WorldToScreenPoint(world); return (int)p.x + " " + (int)p.y; }
        static float Health(MonkeyPlayer m) => Client.Model(m).health;

        /// <summary>
        /// Holding the mouse at the right edge pans the rig. Before StartButton is pressed, the rig
        /// must stay put; after it, x grows and stops at the 100 limit within 10 s.
        /// </summary>
        [Fact]
        public void CameraPansWithinLimitsRotatesZoomsAndHTogglesTheMinimap()
        {
            var client = new Client();
            client.Join();
            var rig = Go("CameraRig").transform;
            var start = rig.position;
            client.Run("mouse 1279 360", "wait 0.5");
            Assert.Equal(start, rig.position);                      // no panning before Start
            client.Run("press StartButton", "wait 0.5");
            Assert.True(rig.position.x > start.x);
            client.Run("wait 10");
            Assert.Equal(100f, rig.position.x, 3);                  // held at the pan limit
            // The mouse is moved away from the edge first, so panning does not keep shifting the
            // rig while it is rotated.
            client.Run("mouse 640 360", "rotate 5 -2");
            // Near is used because eulerAngles is read back from a quaternion and carries small
            // float error.
            Near(new Vector3(20, 13, 0), rig.eulerAngles);          // on from the start heading 323
            var cam = Camera.main.transform;
            var before = cam.position;
            client.Run("scroll 1", "wait 0.02");                    // zoomSpeed 20 along the view
            Near(before + cam.forward * 20, cam.position);
            // The window is looked up by name. After the first H, GameObject.Find no longer sees
            // it, and after the second H it sees it again.
            client.Run("key H", "wait 0.02");
            Assert.Null(Go("MinimapWindow"));
            client.Run("key H", "wait 0.02");
            Assert.NotNull(Go("MinimapWindow"));
        }

        /// <summary>
        /// Monkey 0 is selected by index. Order then reselects monkeys 0 and 1 and right-clicks
        /// pixel (700, 300). That pixel is raycast beforehand to get the ground point the walk
        /// should reach.
        /// </summary>
        [Fact]
        public void SelectedMonkeysWalkSpreadOutAndAMoveCancelsGathering()
        {
            var client = new Client();
            client.Join();
            var monkeys = Client.Monkeys(0);
            client.Run("click left " + Target(monkeys[0].gameObject), "wait 0.04");
            Assert.True(Highlighted(monkeys[0]) && monkeys[0].isSelected);
            Assert.False(Highlighted(monkeys[1]));
            Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(700, 300, 0)), out var hit);
            client.Order(monkeys.Take(2).Select(m => m.gameObject), "700 300");
            Assert.True(Highlighted(monkeys[1]));
            client.Wait(4);
            // Wait(4) steps 200 frames of 0.02 s. The first monkey ends on the clicked point and
            // the second ends 2 units along +x from it, which is the spreading out.
            Near(hit.point, monkeys[0].transform.position);
            Near(hit.point + new Vector3(2, 0, 0), monkeys[1].transform.position);

            // Monkey 2 alone is sent to the rock. Once its first stone raises the count to 51, a
            // right-click on ground at (72, 0, -74) gives it a move order. Six seconds later the
            // count must still be 51, showing that the move ended the gathering.
            Send(client, monkeys[2], Go("Rock(Clone)"));
            client.StepUntil(() => client.Manager.countStone == 51, what: "first stone");
            client.Run("click right " + Screen(new Vector3(72, 0, -74)));
            client.Wait(6);
            Assert.Equal(51, client.Manager.countStone);
        }

        /// <summary>
        /// The four monkeys go to four sources in turn. Waiting for the last one, red bananas, to
        /// reach 51 also gives the earlier three time to gather. Their HUD counts must then read
        /// 51, and each source's own label must read 9.
        /// </summary>
        [Fact]
        public void GatheringStoneBananasAndWoodMovesTheCountsAndAnEmptyRockGoes()
        {
            var client = new Client();
            var manager = client.Join();
            var m = Client.Monkeys(0);
            var rock = Go("Rock(Clone)").GetComponent<StoneManager>();
            var tree = Client.Find<BananaTreeManager>();
            var red = Client.Find<RedBananaTreeManager>();
            var silver = Client.Find<SilverBananaTreeManager>();
            Send(client, m[0], rock.gameObject);
            Send(client, m[1], tree.bananaObject);
            Send(client, m[2], tree.transform.Find("Trunk").gameObject);
            Send(client, m[3], red.bananaObject);
            client.StepUntil(() => Client.Text("RedBananasCount") == "51", what: "red bananas");
            Assert.Equal(("51", "9"), (Client.Text("StoneCount"), rock.countText.text));
            Assert.Equal(("51", "9"), (Client.Text("BananasCount"), tree.bananaCountText.text));
            Assert.Equal(("51", "9"), (Client.Text("WoodCount"), tree.woodCountText.text));
            Assert.Equal("9", red.bananaCountText.text);
            // The same monkey is re-sent to the silver tree. Its first silver banana makes that
            // count 51 and the tree's label 9.
            Send(client, m[3], silver.bananaObject);
            client.StepUntil(() => Client.Text("SilverBananasCount") == "51", what: "silver bananas");
            Assert.Equal("9", silver.bananaCountText.text);

            client.Wait(23);                                        // 10 ticks of 2.5 s empty the rock
            // A destroyed object compares equal to null, so this is how the rock's removal shows.
            Assert.True(rock == null);
            // 60 is the earlier 51 plus the 9 the rock still held.
            Assert.Equal("60", Client.Text("StoneCount"));
            Assert.NotNull(Go("SmashedStoneEffect(Clone)"));
        }

        /// <summary>
        /// Q starts a bungalow blueprint that follows the mouse on the ground at y 0. A left click
        /// places BungaTeamBlue at the blueprint's last position, removes the blueprint and spawns
        /// the build effect, leaving 20 wood and 30 stone.
        /// </summary>
        [Fact]
        public void BuildingPlacesTheBlueprintedBuildingWithItsEffect()
        {
            var client = new Client();
            var manager = client.Join();
            client.Run("key Q", "mouse 700 300", "wait 0.06");
            var blueprint = Go("BungalowBlueprint(Clone)").transform;
            var first = blueprint.position;
            client.Run("mouse 600 250", "wait 0.04");
            Assert.NotEqual(first, blueprint.position);
            Assert.Equal(0f, blueprint.position.y, 3);
            var placed = blueprint.position;
            client.Run("click left 600 250", "wait 0.04");
            Assert.Null(Go("BungalowBlueprint(Clone)"));
            Assert.Equal(placed, Go("BungaTeamBlue(Clone)").transform.position);
            Assert.NotNull(Go("BuildBungaEffect(Clone)"));
            Assert.Equal(("20", "30"), (Client.Text("WoodCount"), Client.Text("StoneCount")));
            client.Run("key Q", "wait 0.04");                       // 20 wood: too few
            Assert.Null(Go("BungalowBlueprint(Clone)"));

            // 103 bananas fund the three plantings below. W, A and S each start a plant blueprint,
            // and a click at (500, 200) adds one tree of that kind plus its effect.
            manager.countBananas = 103;
            foreach (var (key, prefab, effect) in new[] { ("W", "Resource_Bananatree", "PlantBananaTreeEffect"),
                ("A", "SilverBananaTree", "PlantSilverBananaTreeEffect"), ("S", "RedBananaTree", "PlantRedBananaTreeEffect") })
            {
                // Trees are counted by clone name before and after, since earlier trees of a kind
                // carry the same name.
                int trees = Object.FindObjectsOfType<GameObject>().Count(g => g.name == prefab + "(Clone)");
                client.Run("key " + key, "wait 0.04", "click left 500 200", "wait 0.04");
                Assert.Equal(trees + 1, Object.FindObjectsOfType<GameObject>().Count(g => g.name == prefab + "(Clone)"));
                Assert.NotNull(Go(effect + "(Clone)"));
            }
            // The plantings used up all 103 bananas and left 40 silver bananas. So the last W
            // press finds too few bananas and shows no blueprint.
            Assert.Equal(("0", "40"), (Client.Text("BananasCount"), Client.Text("SilverBananasCount")));
            client.Run("key W", "wait 0.04");                       // no bananas left
            Assert.Null(Go("PlantBlueprint(Clone)"));
        }

        /// <summary>
        /// The bungalow is placed by Q and a click, then clicked by name. At exactly 50 bananas
        /// nothing is bought. At 60, a fifth worker appears within 8 units of the bungalow and 10
        /// bananas remain, the 50 price taken off 60.
        /// </summary>
        [Fact]
        public void ClickingOwnBungalowBuysAWorkerForFiftyBananas()
        {
            var client = new Client();
            var manager = client.Join();
            client.Run("key Q", "mouse 700 300", "wait 0.04", "click left 700 300", "wait 0.04");
            var bungalow = Go("BungaTeamBlue(Clone)");
            client.Run("click left BungaTeamBlue(Clone)", "wait 0.04");   // 50 bananas: too few
            Assert.Equal((4, 50), (Client.Monkeys(0).Count, manager.countBananas));
            manager.countBananas = 60;
            client.Run("click left BungaTeamBlue(Clone)", "wait 0.04");
            Assert.Equal("10", Client.Text("BananasCount"));
            Assert.Equal(5, Client.Monkeys(0).Count);
            Assert.Equal("5", Client.Text("WorkersCount"));
            var worker = Client.Monkeys(0).Last().transform.position;
            Assert.True(Vector3.Distance(worker, bungalow.transform.position) < 8);
        }

        /// <summary>
        /// With only 3 bananas the monkey reaches the dino but throws nothing, so health stays at
        /// 200. Switching to red bananas makes it throw one, taking the red count from 50 to 49.
        /// Within 6 more seconds of normal throws the dino dies and the enemy count drops from 4 to
        /// 3.
        /// </summary>
        [Fact]
        public void MonkeysThrowTheChosenBananasAtADinoUntilItDies()
        {
            var client = new Client();
            var manager = client.Join();
            var dino = Go("DinoGreen(Clone)");
            var health = dino.GetComponentInChildren<Units.UnitStatDisplay>();
            manager.countBananas = 3;                               // normal bananas need more than 3
            Send(client, Client.Monkeys(0)[0], dino);
            client.Wait(7);                                         // walked there, tried to throw
            Assert.Equal((200f, 3), (health.currentHealth, manager.countBananas));
            client.Run("press RedBananas");
            client.StepUntil(() => manager.countRedBananas == 49, what: "a red banana thrown");
            client.Run("press NormalBananas");
            manager.countBananas = 50;
            // Wait(1.4) steps 70 frames and Wait(0.2) 10 more, 80 frames in all. The throw due 1.5
            // s after the red one therefore lands inside the second wait.
            client.Wait(1.4f);
            Assert.Equal(50, manager.countBananas);                 // one throw per 1.5 s
            client.Wait(0.2f);
            Assert.Equal(49, manager.countBananas);
            Assert.True(health.currentHealth < 200);
            client.Wait(6);
            Assert.True(dino == null);
            Assert.Equal(3, GameObject.FindGameObjectsWithTag("EnemyUnits").Length);
        }

        /// <summary>
        /// The monkey walks to a point 12 units along +x and -z from the dino's start. After 6 s,
        /// the dino must be more than 5 units closer to the monkey than its start was. The monkey's
        /// synced health must also be under 100.
        /// </summary>
        [Fact]
        public void ADinoChasesAMonkeyInRangeAndItsFireballsHurt()
        {
            var client = new Client();
            client.Join();
            var dino = Go("DinoGreen(Clone)").transform;
            var monkey = Client.Monkeys(0)[0];
            var start = dino.position;
            client.Order(new[] { monkey.gameObject }, Screen(start + new Vector3(12, 0, -12)));
            client.Wait(6);
            Assert.True(Vector3.Distance(dino.position, monkey.transform.position) < Vector3.Distance(start, monkey.transform.position) - 5);
            Assert.True(Health(monkey) < 100);
        }

        /// <summary>
        /// The cage's private healthBlue field is read by reflection. Each banana type is chosen in
        /// turn, and the loop steps until the health drops before checking what is left. Silver
        /// takes 5 (19 to 14) and red takes 10 (14 to 4).
        /// </summary>
        [Fact]
        public void BananasBreakTheOwnCageAndFreeARealKingThatGathersThirty()
        {
            var client = new Client();
            var manager = client.Join();
            var cage = Client.Find<CageManager>();
            var field = typeof(CageManager).GetField("healthBlue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            int CageHealth() => (int)field.GetValue(cage);
            Send(client, Client.Monkeys(0)[0], cage.gameObject);
            foreach (var (button, left) in new[] { ("NormalBananas", 19), ("SilverBananas", 14), ("RedBananas", 4) })
            {
                int before = CageHealth();
                client.Run("press " + button);
                client.StepUntil(() => CageHealth() < before, what: button + " hit");
                Assert.Equal(left, CageHealth());
            }
            // The monkey keeps throwing until the cage is destroyed. The fake king is then gone,
            // and a real king of client 0 stands with tag MonkeyKing, 500 health and a crown
            // instead of the cap.
            client.StepUntil(() => cage == null, what: "cage gone");
            client.Wait(0.1f);
            Assert.Null(GameObject.FindGameObjectWithTag("FakeBlueKing"));
            Assert.NotNull(Go("BlueMonkeyKingAppearing(Clone)"));
            var king = Client.Monkeys(0).Single(m => m.CompareTag("MonkeyKing"));
            Assert.Equal(500f, Health(king));
            Assert.True(king.crownBlue.activeSelf && !king.capTeamBlue.activeSelf);
            // Sent to a rock, the king is highlighted, and its single gather adds 30 stone.
            Send(client, king, Go("Rock(Clone)"));
            Assert.True(Highlighted(king));
            int stone = manager.countStone;
            client.StepUntil(() => manager.countStone != stone, what: "king gathers");
            Assert.Equal(stone + 30, manager.countStone);
            king.DecreaseHealth(500);                               // the king was never a counted worker
            client.StepUntil(() => king == null, what: "king dies");
            client.Wait(0.1f);
            Assert.Equal("4", Client.Text("WorkersCount"));
        }

        /// <summary>
        /// GetActiveClients reads 1 after joining. A type 2 banana spawned just above each monkey,
        /// aimed at its feet, removes all four within 0.1 s. The worker count becomes 0, LoseScreen
        /// appears and the active clients drop to 0. Disconnect then closes Realtime, and Menu
        /// loads the menu scene one frame later.
        /// </summary>
        [Fact]
        public void LosingAllMonkeysShowsTheLoseScreenThenDisconnectAndMenu()
        {
            var client = new Client();
            var manager = client.Join();
            var sync = Client.Find<ClientSyncSpace.ClientSync>();
            Assert.Equal(1, sync.GetActiveClients());
            Assert.Null(Go("LoseScreen"));
            foreach (var m in Client.Monkeys(0))                    // a red banana (100) on each monkey
                manager.SpawnBanana(m.transform.position + Vector3.up, Quaternion.identity, m.transform.position, 2);
            client.Wait(0.1f);
            Assert.Empty(Client.Monkeys(0));
            Assert.Equal("0", Client.Text("WorkersCount"));
            Assert.NotNull(Go("LoseScreen"));
            Assert.Equal(0, sync.GetActiveClients());
            client.Run("press Disconnect");
            client.StepUntil(() => !client.Realtime.connected, what: "disconnect");
            client.Run("press Menu", "wait 0.02");
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// A bungalow and a banana tree are planted directly through the manager so every hover
        /// target exists. For each target, the mouse rests on it and the named cursor must show.
        /// Moving to ground at (72, 0, -74) must then bring back CURSOR.
        /// </summary>
        [Fact]
        public void HoveringSetsTheMatchingCursorAndLeavingTheDefault()
        {
            var client = new Client();
            var manager = client.Join();
            manager.PlantBungalow(new Vector3(70, 0, -80), Quaternion.identity);
            manager.PlantBananaTree(new Vector3(64, 0, -88), Quaternion.identity);
            client.Wait(0.04f);
            var tree = Client.Find<BananaTreeManager>();
            var targets = new (GameObject, string)[] { (Go("Rock(Clone)"), "STONE"), (tree.bananaObject, "BANANAS"),
                (Client.Find<RedBananaTreeManager>().bananaObject, "RED_BANANAS"), (Client.Find<SilverBananaTreeManager>().bananaObject, "SILVER_BANANAS"),
                (tree.transform.Find("Trunk").gameObject, "WOOD"), (Go("BungaTeamBlue(Clone)"), "CLICK"),
                (Go("gefaengnis(Clone)"), "ATTACK"), (Go("DinoGreen(Clone)"), "ATTACK") };
            foreach (var (target, cursor) in targets)
            {
                client.Run("mouse " + At(target), "wait 0.02");
                // The null-conditional read makes an unset cursor fail the comparison instead of
                // throwing.
                Assert.Equal(cursor, Cursor.current?.name);
                client.Run("mouse " + Screen(new Vector3(72, 0, -74)), "wait 0.02");
                Assert.Equal("CURSOR", Cursor.current.name);
            }
            // The last tree found is hovered and emptied while the mouse stays on it. One frame
            // later, the cursor must fall back to CURSOR without the mouse moving.
            var planted = Object.FindObjectsOfType<BananaTreeManager>().Last();    // not the first tree
            client.Run("mouse " + At(planted.bananaObject), "wait 0.02");
            planted.DecreaseAvailableBananas(planted.bananaCount);  // picked empty while hovered
            client.Wait(0.02f);
            Assert.Equal("CURSOR", Cursor.current.name);
        }

        [Fact]
        public void TargetBillboardsPauseMenuHudTextsAndSceneLoads()
        {
            var client = new Client();
            client.Join();
            var target = Go("Target").transform;                    // made at (0, 5, 0)
            Assert.Equal(Vector3.zero, target.position);            // NavMeshInstantiator put it on the ground
            // Clicking ground at (60, 0, -80) puts the target 1.5 above that point, and the
            // following rotate leaves it there. The 0.3 tolerance absorbs the pixel truncation in
            // Screen.
            client.Run("click left " + Screen(new Vector3(60, 0, -80)), "wait 0.02", "rotate 4 -3");
            Near(new Vector3(60, 1.5f, -80), target.position, 0.3f);       // a pixel is ~0.15
            var label = Go("Rock(Clone)").GetComponentInChildren<UnityEngine.UI.Text>().transform;
            // The rock's label copies the main camera's rotation, and a monkey's minimap icon
            // copies the minimap camera's, even after the rotate above.
            Near(Camera.main.transform.eulerAngles, label.eulerAngles);
            var icon = Client.Monkeys(0)[0].minimapIconBlue.transform;
            Near(Go("MinimapCamera").transform.eulerAngles, icon.eulerAngles);

            Assert.NotNull(Go("PauseMenuUI(Clone)"));               // made by MenuSceneLoader
            client.Run("press NextCamera");
            Assert.Equal(("CloseUpCamera", null), (Client.Text("CameraName"), Go("OverviewCamera")));
            client.Run("press NextCamera");
            Assert.Equal(("OverviewCamera", null), (Client.Text("CameraName"), Go("CloseUpCamera")));
            // Console output is redirected only around the press and restored in finally, so a
            // failing press does not leave later output captured.
            var console = System.Console.Out;
            var printed = new StringWriter();
            System.Console.SetOut(printed);
            try { client.Run("press OpenWebsite"); } finally { System.Console.SetOut(console); }
            Assert.Contains("OpenURL https://example.org/", printed.ToString());

            var hud = Client.Find<HeadUpDisplay.HUD>();
            hud.UpdateStoneText(7); hud.UpdateBananaText(8); hud.UpdateWoodText(9);
            Assert.Equal(("7", "8", "9"), (hud.stoneObjectQuantity.text, hud.bananaObjectQuantity.text, hud.woodObjectQuantity.text));
            // The banana tree display shows the passed number over 3.
            Interface.UnitDisplay.BananatreeDisplay.instance.UpdateText(2);
            Assert.Equal("2/3", Client.Text("BananaTreesCount"));

            var manager = client.Manager;
            client.Run("press ResetLevel", "wait 0.02");
            // ResetLevel rebuilds the Game scene: the old manager reference now compares equal to
            // null, and a new manager exists.
            Assert.True(manager == null && client.Manager != null);  // the Game scene was built anew
            var pauseMenu = Go("PauseMenu");
            // The pause menu hides at once, while the switch to the menu scene shows only after a
            // frame.
            client.Run("press LoadMenuScene");
            Assert.False(pauseMenu.activeSelf);
            client.Wait(0.02f);
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// Hovering the rock turns its PopUpPanel on, and moving to (640, 710) turns it off. The
        /// rock's ResourceSource holds 10. Gathering 4 leaves 6 with one change event. Gathering
        /// the other 6 raises a second event, and the rock is gone a frame later.
        /// </summary>
        [Fact]
        public void ResourceSourcesStoneExplosionStatsAndKingCalls()
        {
            var client = new Client();
            var manager = client.Join();
            var rock = Go("Rock(Clone)");
            var popup = rock.transform.Find("PopUpPanel").gameObject;
            client.Run("mouse " + At(rock), "wait 0.02");
            Assert.True(popup.activeSelf);
            client.Run("mouse 640 710", "wait 0.02");
            Assert.False(popup.activeSelf);
            var source = rock.GetComponent<Resources.ResourceSource>();
            int changes = 0;
            source.onQuantityChange.AddListener(() => changes++);
            source.GatherResource(4, Player.PlayerManager.instance);
            Assert.Equal((6, 1), (source.quantity, changes));
            source.GatherResource(6, Player.PlayerManager.instance);
            client.Wait(0.02f);
            Assert.True(rock == null && changes == 2);

            // Exploding a medium rock spawns 125 objects named Cube, and all are removed within
            // 5.02 s of game time.
            Go("Rock2_Medium(Clone)").GetComponent<StoneManager>().explode();
            Assert.Equal(125, Object.FindObjectsOfType<GameObject>().Count(g => g.name == "Cube"));
            client.Wait(5.02f);
            Assert.Equal(0, Object.FindObjectsOfType<GameObject>().Count(g => g.name == "Cube"));

            // A hand-built unit under an Archers group in playerUnits takes SetBasicStats down its
            // unknown-type path. It logs that archer cannot be found and leaves that unit's stats
            // null, while the monkeys get the warrior stats from UnitHandler. The log handler is
            // removed in finally.
            var players = Player.PlayerManager.instance;
            var archer = new GameObject("Archer");
            archer.transform.parent = new GameObject("Archers").transform;
            archer.transform.parent.parent = players.playerUnits;
            archer.AddComponent<Units.Player.PlayerUnit>().baseStats = new Units.UnitStatTypes.Base();
            var logs = new List<string>();
            Application.LogCallback log = (line, _, _) => logs.Add(line);
            Application.logMessageReceived += log;
            try { players.SetBasicStats(players.playerUnits); players.SetBasicStats(players.playerBuildings); }
            finally { Application.logMessageReceived -= log; }
            Assert.All(Client.Monkeys(0), m => Assert.Same(Units.UnitHandler.instance.warrior.baseStats, m.GetComponent<Units.Player.PlayerUnit>().baseStats));
            Assert.Null(archer.GetComponent<Units.Player.PlayerUnit>().baseStats);
            Assert.Contains("Unit Type: archer could not be found or does not exist!", logs);
            // Barrak's stats from BuildingHandler carry 500 health, and the unknown "tower" gives
            // null.
            Assert.Equal(500, Go("Barrak").GetComponent<Buildings.Player.PlayerBuilding>().baseStats.health);
            Assert.Null(Buildings.BuildingHandler.instance.GetBasicBuildingStats("tower"));

            // A king is instantiated through Realtime and fitted by hand with the agent, animator,
            // Realtime transform, collider, highlight and tools it uses. One frame is stepped
            // before it takes an order.
            var king = Normal.Realtime.Realtime.Instantiate("MonkeyKingBlue", new Vector3(70, 0, -80), Quaternion.identity, true, true, true, client.Realtime);
            king.AddComponent<UnityEngine.AI.NavMeshAgent>().speed = 10;
            king.AddComponent<Animator>();
            king.AddComponent<Normal.Realtime.RealtimeTransform>();
            king.AddComponent<BoxCollider>().center = new Vector3(0, 1, 0);
            var k = king.AddComponent<MonkeyKingPlayer>();
            (k.highlight, k.pickaxe, k.axe) = (new GameObject("KingRing"), new GameObject("Pickaxe"), new GameObject("Axe"));
            client.Wait(0.02f);
            // On a large rock the king is selected and smashing, and its first smash takes stone
            // from 50 to 55.
            Send(client, k, Go("Rock3_Large(Clone)"));
            Assert.True(k.isSelected && k.smashAnim);
            client.StepUntil(() => manager.countStone != 50, what: "king smashes");
            Assert.Equal(55, manager.countStone);
            Send(client, k, Go("DinoGreen(Clone)"));                // throws on arrival, 5 bananas each
            // Sent to the dino, the king throws 5 bananas at a time. This shows as the count
            // reaching 45, with a Banana object in the scene.
            client.StepUntil(() => manager.countBananas == 45, what: "king throws");
            Assert.NotNull(Go("Banana(Clone)"));

            k.redTreeToChop.DecreaseAvailableWood(k.redTreeToChop.woodCount);   // another kind used up
            Send(client, k, k.treeToChop.transform.Find("Trunk").gameObject);
            client.StepUntil(() => manager.countWood == 55, what: "king chops");
            // The normal banana tree is emptied before the king is sent to the red tree's bananas,
            // and the red count then reaches 55.
            k.bananaToPick.DecreaseAvailableBananas(k.bananaToPick.bananaCount);
            Send(client, k, k.redBananaToPick.bananaObject);
            client.StepUntil(() => manager.countRedBananas == 55, what: "king picks");
        }
    }
}
