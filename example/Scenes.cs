// The engine's part: the two scenes, built in code with every object the scripts look up or are
// given. Build index 0 is "Menu", 1 is "Game". Creation order is the order in which Awake runs.
using Buildings;
using HeadUpDisplay;
using Interface.UnitDisplay;
using Lobby;
using Menu;
using Minimap;
using Normal.Examples.Cube_Player.Scripts;
using Normal.Realtime;
using PlayerStatus;
using StartGame;
using TMPro;
using Units;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    /// <summary>
    /// Builds each scene when it loads. Objects are created in the order their Awake methods need,
    /// so moving a block can change what a script finds.
    /// </summary>
    static class Scenes
    {
        public static void Register()
        {
            // Index 0 is the scene Program.Setup loads first.
            SceneManager.AddScene(0, "Menu", BuildMenu);
            SceneManager.AddScene(1, "Game", BuildGame);
        }

        static void BuildMenu()
        {
            var menu = Obj("MainMenu").AddComponent<MainMenu>();
            var canvas = Obj("MenuCanvas");
            var input = Child(canvas, "InputFieldRoomName").AddComponent<TMP_InputField>();
            // When editing ends, the menu reads the room name. Because the type command raises
            // onEndEdit, "type InputFieldRoomName x" reaches this listener.
            input.onEndEdit.AddListener(_ => menu.ReadRoomName());
            Button(canvas, "Play", menu.PlayGame);
            Button(canvas, "Quit", menu.QuitGame);
            Obj("EventSystem").AddComponent<EventSystem>();
        }

        static void BuildGame()
        {
            // CameraController.SetCamera hides the first Text there is: the waiting text.
            Label(Obj("Canvas"), "WaitingText", "Waiting for the room...");
            Obj("EventSystem").AddComponent<EventSystem>();

            var unitHandler = Obj("UnitHandler").AddComponent<UnitHandler>();
            // Layer 8 as a bit mask, 1 << 8 = 256, so the handler selects only player units.
            unitHandler.pUnitLayer = 1 << Prefabs.PlayerUnitLayer;
            // Private unit fields are set by name. The warrior asset has aggro range 20, attack
            // range 8 and attack speed 2; the king has 25, 10 and 1.5.
            Set(unitHandler, "warrior", UnitAsset("Warrior", 20f, 8f, 2f));
            Set(unitHandler, "king", UnitAsset("King", 25f, 10f, 1.5f));
            var buildingHandler = Obj("BuildingHandler").AddComponent<BuildingHandler>();
            var barrak = ScriptableObject.CreateInstance<BasicBuilding>();
            barrak.name = "Barrak";
            barrak.type = BasicBuilding.BuildingType.Barracks;
            // A barracks asset with 500 health, 5 armor and no attack, placed in the handler's
            // private field.
            barrak.baseStats = new BuildingStatTypes.Base { health = 500, armor = 5, attack = 0 };
            Set(buildingHandler, "barraks", barrak);

            var playerUnits = Obj("PlayerUnits");
            Child(playerUnits, "Warriors");
            var enemyUnits = Obj("EnemyUnits");
            var playerBuildings = Obj("PlayerBuildings");
            // Builds the PlayerBuildings/Barraks/Barrak path with the building script on the
            // innermost object.
            Child(Child(playerBuildings, "Barraks"), "Barrak").AddComponent<Buildings.Player.PlayerBuilding>();
            var playerManager = Obj("PlayerManager").AddComponent<Player.PlayerManager>();
            // The same three container transforms also go to MonkeyPlayerManager below, so both
            // managers work on the same objects.
            playerManager.playerUnits = playerUnits.transform;
            playerManager.enemyUnits = enemyUnits.transform;
            playerManager.playerBuildings = playerBuildings.transform;

            var cursors = Obj("CursorManager").AddComponent<CursorManager>();
            // Eight placeholder textures, each named after the CursorType value at its index, so
            // show's cursor line prints the type name.
            cursors.cursors = new Texture2D[8];
            for (int i = 0; i < cursors.cursors.Length; i++)
                cursors.cursors[i] = new Texture2D(32, 32) { name = ((CursorManager.CursorType)i).ToString() };
            Obj("InputHandler").AddComponent<InputManager.InputHandler>();
            var attackMode = Obj("AttackMode").AddComponent<AttackMode>();
            // The buttons select banana kinds: 0 normal, 1 silver, 2 red.
            Button(attackMode.gameObject, "NormalBananas", () => attackMode.SetActiveBanana(0));
            Button(attackMode.gameObject, "SilverBananas", () => attackMode.SetActiveBanana(1));
            Button(attackMode.gameObject, "RedBananas", () => attackMode.SetActiveBanana(2));

            // Three scene objects, each with a network view and one sync script; the manager below
            // is handed the counter sphere.
            var counterSphere = Obj("MonkeyCounterSphere");
            counterSphere.AddComponent<RealtimeView>();
            counterSphere.AddComponent<CounterComponent>();
            var clientSync = Obj("ClientSync");
            clientSync.AddComponent<RealtimeView>();
            clientSync.AddComponent<ClientSyncSpace.ClientSync>();
            var startGameSync = Obj("StartGameSync");
            startGameSync.AddComponent<RealtimeView>();
            startGameSync.AddComponent<StartGameSync>();
            BuildLobby();
            BuildHud();

            // The manager looks the HUD, its displays and the lobby up in Awake, before the camera
            // controller hides the HUD.
            var realtime = Obj("Realtime");
            realtime.AddComponent<Realtime>();
            // The player manager shares its object with Realtime.
            var manager = realtime.AddComponent<MonkeyPlayerManager>();
            manager.monkeyCounterSphere = counterSphere;
            manager.playerUnits = playerUnits.transform;
            manager.playerBuildings = playerBuildings.transform;
            manager.enemyUnits = enemyUnits.transform;
            // The generic highlight uses the blue ring, the same template as blueRingHighlight.
            manager.highlightPrefab = Prefabs.Rings[0];
            manager.blueRingHighlight = Prefabs.Rings[0];
            manager.yellowRingHighlight = Prefabs.Rings[1];
            manager.greenRingHighlight = Prefabs.Rings[2];
            manager.redRingHighlight = Prefabs.Rings[3];
            // These names match prefabs registered in Prefabs.Register.
            manager.bananaPrefab = UnityEngine.Resources.Load<GameObject>("Banana");
            manager.silverBananaPrefab = UnityEngine.Resources.Load<GameObject>("SilverBanana");
            manager.redBananaPrefab = UnityEngine.Resources.Load<GameObject>("RedBanana");
            Obj("MonkeyKingPlayerManager").AddComponent<MonkeyKingPlayerManager>();

            var rig = Obj("CameraRig");
            var controller = rig.AddComponent<CameraController>();
            // Panning is limited to 100 on each axis; zoom ranges from 10 to 120 at speed 20.
            controller.panLimit = new Vector2(100, 100);
            controller.zoomSpeed = 20;
            controller.minZoomDist = 10;
            controller.maxZoomDist = 120;
            // The camera sits 40 up and 35 back from the rig, tilted 45 degrees down. It carries
            // the MainCamera tag, which Camera.main looks for, so ScreenPoint and show depend on
            // it.
            var mainCamera = Tagged("Main Camera", "MainCamera", rig.transform, 0, 40, -35);
            mainCamera.transform.localEulerAngles = new Vector3(45, 0, 0);
            mainCamera.AddComponent<Camera>();
            // The minimap camera sits 120 up and looks straight down.
            var minimapCamera = Obj("MinimapCamera", null, 0, 120, 0);
            minimapCamera.transform.eulerAngles = new Vector3(90, 0, 0);
            minimapCamera.AddComponent<Camera>();
            minimapCamera.AddComponent<MinimapCameraController>();

            var ground = Tagged("Ground", "Ground");
            // A 240 x 1 x 240 box centered at -0.5, so its top is at y 0 and it covers -120 to 120
            // in x and z.
            Box(ground, 240, 1, 240, -0.5f);
            BuildMarkers();

            // The loader gets the pause-menu template built in Prefabs.
            Obj("MenuSceneLoader").AddComponent<MenuSceneLoader>().menuUI = Prefabs.PauseMenuUI;
            // The target object starts 5 up and carries the mouse-placement and nav-mesh scripts.
            var target = Obj("Target", null, 0, 5, 0);
            target.AddComponent<UnityStandardAssets.SceneUtils.PlaceTargetWithMouse>();
            target.AddComponent<NavMeshInstantiator>();
        }

        static BasicUnit UnitAsset(string name, float aggroRange, float atkRange, float atkSpeed)
        {
            // Each unit asset is a fresh ScriptableObject carrying only a name and base stats.
            var unit = ScriptableObject.CreateInstance<BasicUnit>();
            unit.name = name;
            unit.baseStats = new UnitStatTypes.Base { aggroRange = aggroRange, atkRange = atkRange, atkSpeed = atkSpeed };
            return unit;
        }

        static void BuildLobby()
        {
            var lobby = Obj("Lobby").AddComponent<LobbyManager>();
            var screen = Child(lobby.gameObject, "LobbyScreen");
            lobby._lobbyScreen = screen;
            // Each lobby slot gets its own sync type on its status object.
            Set(lobby, "_player1Status", Status<PlayerStatusSync>(screen, 1));
            Set(lobby, "_player2Status", Status<Player2StatusSync>(screen, 2));
            Set(lobby, "_player3Status", Status<Player3StatusSync>(screen, 3));
            Set(lobby, "_player4Status", Status<Player4StatusSync>(screen, 4));
            Set(lobby, "youTagBlue", Art(screen, "YouTagBlue"));
            Set(lobby, "youTagYellow", Art(screen, "YouTagYellow"));
            Set(lobby, "youTagGreen", Art(screen, "YouTagGreen"));
            Set(lobby, "youTagRed", Art(screen, "YouTagRed"));
            // The start button is created hidden, and the lobby receives its object so it can show
            // it.
            var start = Button(screen, "StartButton", lobby.StartGameButtonPressed);
            start.gameObject.SetActive(false);
            Set(lobby, "startButton", start.gameObject);
        }

        static TextMeshProUGUI Status<TSync>(GameObject screen, int slot) where TSync : Component
        {
            // Slot objects are named "Player1Status" to "Player4Status"; each gets a network view
            // before its sync script.
            var label = Child(screen, "Player" + slot + "Status");
            label.AddComponent<RealtimeView>();
            var text = label.AddComponent<TextMeshProUGUI>();
            // Every slot starts with the text "empty".
            text.text = "empty";
            label.AddComponent<TSync>();
            return text;
        }

        static void BuildHud()
        {
            var hudObject = Obj("HUD");
            var hud = hudObject.AddComponent<HUD>();
            hud.plantBlueprint = Prefabs.PlantBlueprint;
            hud.redTreeBlueprint = Prefabs.RedTreeBlueprint;
            hud.silverTreeBlueprint = Prefabs.SilverTreeBlueprint;
            hud.bungalowBlueprint = Prefabs.BungalowBlueprint;
            // Each display gets a "<name>Display" child holding a "<name>Count" label. The lambda
            // stores that label because each display type has its own countText field.
            Display<BananaDisplay>(hudObject, "Bananas", (d, t) => d.countText = t);
            Display<RedBananaDisplay>(hudObject, "RedBananas", (d, t) => d.countText = t);
            Display<SilverBananaDisplay>(hudObject, "SilverBananas", (d, t) => d.countText = t);
            Display<WoodDisplay>(hudObject, "Wood", (d, t) => d.countText = t);
            Display<StoneDisplay>(hudObject, "Stone", (d, t) => d.countText = t);
            Display<WorkerDisplay>(hudObject, "Workers", (d, t) => d.countText = t);
            Display<BananatreeDisplay>(hudObject, "BananaTrees", (d, t) => d.countText = t);
            // The windows and end screens start inactive, with their quantity or message labels
            // inside.
            hud.stoneWindow = Art(hudObject, "StoneWindow");
            hud.stoneObjectQuantity = Label(hud.stoneWindow, "StoneQuantity", "");
            hud.bananaWindow = Art(hudObject, "BananaWindow");
            hud.bananaObjectQuantity = Label(hud.bananaWindow, "BananaQuantity", "");
            hud.woodWindow = Art(hudObject, "WoodWindow");
            hud.woodObjectQuantity = Label(hud.woodWindow, "WoodQuantity", "");
            hud.loseScreen = Art(hudObject, "LoseScreen");
            Label(hud.loseScreen, "LoseText", "You lost!");
            hud.winScreen = Art(hudObject, "WinScreen");
            Label(hud.winScreen, "WinText", "You won!");
            Button(hudObject, "Bungalow", hud.PlantBungalow);
            Button(hudObject, "BananaTree", hud.PlantBananaTree);
            Button(hudObject, "SilverTree", hud.PlantSilverBananaTree);
            Button(hudObject, "RedTree", hud.PlantRedBananaTree);
            Button(hudObject, "Menu", hud.Menu);
            Button(hudObject, "Disconnect", hud.DisconnectFromRoom);
            Obj("MinimapWindow").AddComponent<MinimapWindow>();
        }

        static void Display<T>(GameObject hud, string name, System.Action<T, Text> setText) where T : Component
        {
            var display = Child(hud, name + "Display").AddComponent<T>();
            setText(display, Label(display.gameObject, name + "Count", ""));
        }

        /// Spawn markers: each team's cage, king and resources near its corner (the corner's signs
        /// are sx and sz), a dino between each corner and the middle.
        static void BuildMarkers()
        {
            // The same team order as Prefabs.Teams.
            string[] teams = { "Blue", "Yellow", "Green", "Red" };
            // Corner signs per team: Blue (+x, -z), Yellow (-x, -z), Green (-x, +z), Red (+x, +z).
            int[] sx = { 1, -1, -1, 1 };
            int[] sz = { -1, -1, 1, 1 };
            var markers = Obj("SpawnMarkers");
            for (int i = 0; i < 4; i++)
            {
                // For example, Blue's cage marker is at (90, 0, -68) with tag "BlueCagePosition".
                // Only cage and king tags name a team; the resource and dino tags are shared by
                // all four corners.
                Tagged(teams[i] + "CageMarker", teams[i] + "CagePosition", markers.transform, sx[i] * 90, 0, sz[i] * 68);
                Tagged(teams[i] + "KingMarker", teams[i] + "MonkeyKingPosition", markers.transform, sx[i] * 90, 0, sz[i] * 76);
                Tagged(teams[i] + "StoneMarker", "StonePosition", markers.transform, sx[i] * 62, 0, sz[i] * 72);
                Tagged(teams[i] + "MediumStoneMarker", "MediumStonePosition", markers.transform, sx[i] * 54, 0, sz[i] * 80);
                Tagged(teams[i] + "LargeStoneMarker", "LargeStonePosition", markers.transform, sx[i] * 52, 0, sz[i] * 66);
                Tagged(teams[i] + "BananaTreeMarker", "BananaTreePosition", markers.transform, sx[i] * 68, 0, sz[i] * 62);
                Tagged(teams[i] + "RedBananaTreeMarker", "RedBananaTreePosition", markers.transform, sx[i] * 60, 0, sz[i] * 56);
                Tagged(teams[i] + "SilverBananaTreeMarker", "SilverBananaTreePosition", markers.transform, sx[i] * 74, 0, sz[i] * 54);
                // Dino markers sit at (plus or minus 38, 0, plus or minus 44), the markers nearest
                // the middle.
                Tagged(teams[i] + "DinoMarker", "DinoPosition", markers.transform, sx[i] * 38, 0, sz[i] * 44);
            }
        }
    }
}
