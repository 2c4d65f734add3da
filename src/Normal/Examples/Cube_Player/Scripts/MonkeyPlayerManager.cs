using System.Collections.Generic;
using UnityEngine;
using Normal.Examples.Cube_Player;
using UnityEngine.UI;
using UnityEngine.AI;
using TMPro;
using UnityEngine.EventSystems;
using InputManager;
using Lobby;
using System;
using Normal.Realtime;
using HeadUpDisplay;
using UnityEngine.SceneManagement;
using Interface;
using Interface.UnitDisplay;

namespace Normal.Examples.Cube_Player.Scripts
{
  using Realtime = Normal.Realtime.Realtime;
  /// <summary>
  /// The MonkeyPlayerManager class handles:
  /// 1. instantiation of the monkey as well as resources and game assets with Multiplayer possibility,
  /// 2. connection to the Realtime server and overall management of players (decreasing and increasing e.g. counters)
  /// 3. interface elements like the display of the Banana, Wood, Stone and worker counts
  /// </summary>
  public class MonkeyPlayerManager : MonoBehaviour
    {
        public static MonkeyPlayerManager instance;
        private Realtime _realtime;
        private Realtime connectedRealtime;
        private Vector3 start;
        private Vector3 xPos;
        private Vector3 teamPos;
        // Flags for the blueprint that is currently placed
        private bool bungalow, normalTree, redTree, silverTree;
        // Offsets to create our monkeys round about the clicked bungalow pos x and z
        private int ingameCreationThreshold;
        private int ingameCreationThresholdY;
        // Amount of monkeys of this client taken from the CounterComponent
        private int monkeyCounter;
        private int unitAmount = 4;
        // Counts the amount of X monkeys we currently have
        private int countMonkeys = 1;
        public int countWood = 50;
        public int countBananas = 50;
        public int countStone = 50;
        public int countRedBananas = 50;
        public int countSilverBananas = 50;
        private bool firstMonkeyCreated = false;
        // Gets worker monkeys sep
        public Transform playerUnits;
        public Transform playerBuildings;


        // Interface Displays
        private BananaDisplay bananaDisplay;
        private RedBananaDisplay redBananaDisplay;
        private SilverBananaDisplay silverBananaDisplay;
        private WoodDisplay woodDisplay;
        private StoneDisplay stoneDisplay;
        private WorkerDisplay workerDisplay;

        // gets his clientID
        public int clientID;
        // Gets his camera
        private CameraController cameraController;
        private MinimapCameraController minimapCameraController;
        // Gets his Lobby sync stuffs
        private MonkeyPlayer monkey;
        private HeadUpDisplay.HUD hud;
        private Lobby.LobbyManager lobbyManager;
        private Color color;
        // Gets his enemy team
        public Transform enemyUnits;
        public GameObject highlightPrefab;
        public GameObject blueRingHighlight;
        public GameObject yellowRingHighlight;
        public GameObject greenRingHighlight;
        public GameObject redRingHighlight;
        // List to store our gameObjects
        public List<GameObject> gameObjects = new List<GameObject>();
        // RandomColor for every client
        private readonly Color[] avatarColors = new[] { Color.blue, Color.yellow, Color.green, Color.red };
        public GameObject bananaPrefab;
        public GameObject redBananaPrefab;
        public GameObject silverBananaPrefab;
        public int currentBananaIndex;
        public string[] bananaPrefabs = { "Banana", "SilverBanana", "RedBanana" };
        private string particleName;
        #region ResourcePos
        // Resource Pos x y z
        private Vector3 dinoPos,
            stonePos,
            stoneMediumPos,
            stoneLargePos,
            bananaTreePos,
            bananaTreeRedPos,
            bananaTreeSilverPos;
        private Quaternion stoneRot;

        // Prison
        private Vector3 cageBluePos;
        private Vector3 cageYellowPos;
        private Vector3 cageGreenPos;
        private Vector3 cageRedPos;

        // Spawn Positions tags
        private GameObject[] dinoSpawnPositions;
        private GameObject[] stoneSpawnPositions;
        private GameObject[] stoneMediumSpawnPositions;
        private GameObject[] stoneLargeSpawnPositions;
        private GameObject[] bananaTreeSpawnPositions;
        private GameObject[] bananaTreeRedSpawnPositions;
        private GameObject[] bananaTreeSilverSpawnPositions;
        private GameObject cageBlueSpawnPosition;
        private GameObject cageYellowSpawnPosition;
        private GameObject cageGreenSpawnPosition;
        private GameObject cageRedSpawnPosition;
        #endregion ResourcePos
        #region MonkeyKing Positions and SpawnPositions
        // Monkey King Pos
        private Vector3 monkeyKingPos;
        //Monkey King BluePos
        private Vector3 monkeyKingBluePos;
        // Tag for blue Monkey King Spawn
        private GameObject monkeyKingBlueSpawnPosition;
        // Monkey King YellowPos
        private Vector3 monkeyKingYellowPos;
        // Tag for yellow Monkey King Spawn
        private GameObject monkeyKingYellowSpawnPosition;
        // Monkey King GreenPos
        private Vector3 monkeyKingGreenPos;
        // Tag for green Monkey King Spawn
        private GameObject monkeyKingGreenSpawnPosition;
        // Monkey King RedPos
        private Vector3 monkeyKingRedPos;
        // Tag for red Monkey King Spawn
        private GameObject monkeyKingRedSpawnPosition;
        // MonkeyKing rotation
        private Quaternion rotation180inYAxis;
        #endregion MonkeyKing Pos and Spawns

        // Boolean to check when the Client recognises he has lost. This prevent's dublication bugs and improves stability with much more
        // NetworkTraffic (kind of). We don't have to check every frame when an enemy unit is in our bungalow from our client pov and have
        // much more unneccesary network traffic we don't need.
        private bool triggeredLoosing;

        //Room name under which the game will connect
        private string currentRoomName;

        // Synchronised monkey counter of all clients
        private CounterComponent counterComponent;
        public GameObject monkeyCounterSphere;

      private void Awake()
      {
        // Singleton instance
        instance = this;

        // monkeyCounterSphere must be assigned in the Inspector and carry a CounterComponent,
        // because every monkey count reads and writes through it.
        counterComponent = monkeyCounterSphere.GetComponent<CounterComponent>();
        _realtime = GetComponent<Realtime>();
        // Get current room name
        currentRoomName = PlayerPrefs.GetString("Room", "No Name");
        // Connect to the Realtime server using a Realtime component
        _realtime.Connect(currentRoomName, null);

        // DidConnectToRoom sets clientID, colour and spawns. Until it runs, clientID keeps its
        // serialised value.
        _realtime.didConnectToRoom += DidConnectToRoom;
        cameraController = FindObjectOfType<CameraController>();
        minimapCameraController = FindObjectOfType<MinimapCameraController>();
        bananaDisplay = FindObjectOfType<BananaDisplay>();
        redBananaDisplay = FindObjectOfType<RedBananaDisplay>();
        silverBananaDisplay = FindObjectOfType<SilverBananaDisplay>();
        woodDisplay = FindObjectOfType<WoodDisplay>();
        stoneDisplay = FindObjectOfType<StoneDisplay>();
        workerDisplay = FindObjectOfType<WorkerDisplay>();
        hud = FindObjectOfType<HUD>();
        lobbyManager = FindObjectOfType<LobbyManager>();
        triggeredLoosing = false;
      }
      private void Update()
      {
        // Get the current amount of monkeys of this client
        monkeyCounter = counterComponent.GetMonkeyCountClient(clientID);
        // Handles mouse input from client to move their units from A -> B
        InputManager.InputHandler.instance.HandleUnitMovement(MonkeyPlayerManager.instance);
        
        // Update Banana and Wood count on the top of the screen
        bananaDisplay.UpdateText(countBananas);
        redBananaDisplay.UpdateText(countRedBananas);
        silverBananaDisplay.UpdateText(countSilverBananas);
        woodDisplay.UpdateText(countWood);
        stoneDisplay.UpdateText(countStone);
        UpdateMonkeyCountDisplay();

        // Checks every time if the count of monkeyWorkers are above or equals to 1 in order to check if the client can win or if he will lose
        // Variable triggeredLossing will trigger the loosing only once and will not trigger it if the client is disconnecting on purpose
        // We take the clients global count of units and not the amount he owns from his game object list
        if (_realtime.connected && monkeyCounter <= 0 && !triggeredLoosing)
        {
          // Variable triggeredLoosing checks if player lost
          triggeredLoosing = true;
          lobbyManager._clientSync.DecreaseActiveClients(1);
          // Display lose screen with HUD panel
          hud.DisplayLoseScreen();
        }

        // Check if client has won, key value will be decreased by 1 everytime a player lost a game
        // This will make sure that the global value is known inside the game and the realtimeserver event model will make sure that always the latest
        // val will be uploaded into the data model
        if (!triggeredLoosing && lobbyManager.clientCount >= 2 && lobbyManager._clientSync.GetActiveClients() <= 1)
        {
          hud.DisplayWinScreen();
        }

      }
      /// <summary>
      /// Displays the monkey count of this client
      /// </summary>
      private void UpdateMonkeyCountDisplay()
      {
        // Client IDs outside 0 to 3 leave the worker display unchanged.
        if (clientID == 0)
        {
          workerDisplay.UpdateText(counterComponent.GetMonkeyCountClient(0));
        }
        else if (clientID == 1)
        {
          workerDisplay.UpdateText(counterComponent.GetMonkeyCountClient(1));
        }
        else if (clientID == 2)
        {
          workerDisplay.UpdateText(counterComponent.GetMonkeyCountClient(2));
        }
        else if (clientID == 3)
        {
          workerDisplay.UpdateText(counterComponent.GetMonkeyCountClient(3));
        }
      }
      /// <summary>
      /// Increases the monkey counter of a client on the CounterComponent
      /// </summary>
      /// <param name="byNumber"></param>
      /// <param name="clientID"></param>
      public void increaseMonkeyCounter(int byNumber, int clientID)
      {
        counterComponent.IncreaseMonkeyCountClient(byNumber, clientID);
      }
      /// <summary>
      /// Decreases the monkey counter of a client on the CounterComponent
      /// </summary>
      /// <param name="byNumber"></param>
      /// <param name="transferredID"></param>
      public void decreaseMonkeyCounter(int byNumber, int transferredID)
      {
        counterComponent.DecreaseMonkeyCountClient(transferredID);
      }
      /// <summary>
      /// Subscriber method that gets clients data when connecting to realtime.
      /// Here we instantiate all units and check which client it is (clientID) to place them right.
      /// Also camera is placed to his pos
      /// </summary>
      /// <param name="realtime"></param>
      private void DidConnectToRoom(Realtime realtime)
        {
          // Get our ID here
          clientID = GetComponent<Realtime>().clientID;
          //Get color
          color = avatarColors[clientID % avatarColors.Length];
          // Set camera to our player ID
          cameraController.SetCamera(clientID);
          minimapCameraController.SetMinimapCamera(clientID);
          connectedRealtime = realtime;
          // Create our monkeies
          CreateUnit("WorkerMonkeyR", realtime, unitAmount, false);
          // Rotation is needed in order to instantiate his spawn rigth in front of the other team
          rotation180inYAxis = new Quaternion(0, 180f, 0, 0);
          // Get Blue Monkey King
          monkeyKingBlueSpawnPosition = GameObject.FindGameObjectWithTag("BlueMonkeyKingPosition");
          monkeyKingBluePos = monkeyKingBlueSpawnPosition.transform.position;
          // Yellow King
          monkeyKingYellowSpawnPosition = GameObject.FindGameObjectWithTag("YellowMonkeyKingPosition");
          monkeyKingYellowPos = monkeyKingYellowSpawnPosition.transform.position;
          // Green King
          monkeyKingGreenSpawnPosition = GameObject.FindGameObjectWithTag("GreenMonkeyKingPosition");
          monkeyKingGreenPos = monkeyKingGreenSpawnPosition.transform.position;
          // Red King
          monkeyKingRedSpawnPosition = GameObject.FindGameObjectWithTag("RedMonkeyKingPosition");
          monkeyKingRedPos = monkeyKingRedSpawnPosition.transform.position;
          // Create cages
          // Bluecage
          cageBlueSpawnPosition = GameObject.FindGameObjectWithTag("BlueCagePosition");
          cageBluePos = cageBlueSpawnPosition.transform.position;
          // Yellow
          cageYellowSpawnPosition = GameObject.FindGameObjectWithTag("YellowCagePosition");
          cageYellowPos = cageYellowSpawnPosition.transform.position;
          // Green
          cageGreenSpawnPosition = GameObject.FindGameObjectWithTag("GreenCagePosition");
          cageGreenPos = cageGreenSpawnPosition.transform.position;
          // Red
          cageRedSpawnPosition = GameObject.FindGameObjectWithTag("RedCagePosition");
          cageRedPos = cageRedSpawnPosition.transform.position;
        // Team 0 (Blue team)
        if (clientID == 0)
          {
            // Create resources (spawn positions are defined in unity)
            CreateCage(cageBluePos, Quaternion.identity, "BlueCage");
            CreateBlueMonkeyKingModel(monkeyKingBluePos, rotation180inYAxis);
        // Get dino prefab tagged in scene and spawn them
        dinoSpawnPositions = GameObject.FindGameObjectsWithTag("DinoPosition");
            foreach (GameObject dinoSpawnPos in dinoSpawnPositions)
            {
              dinoPos = dinoSpawnPos.transform.position;
              CreateDino(dinoPos, Quaternion.identity);
            }
            // Get Stone prefab tagged in scene and spawn them
            stoneRot = new Quaternion(0, -90f, -90f, 0);
            stoneSpawnPositions = GameObject.FindGameObjectsWithTag("StonePosition");
            foreach (GameObject stoneSpawnPos in stoneSpawnPositions)
            {
              stonePos = stoneSpawnPos.transform.position;
              CreateStone(stonePos, stoneRot);
            }
            // Get Medium Stone prefab tagged in scene and spawn them
            stoneRot = new Quaternion(0, -90f, -90f, 0);
            stoneMediumSpawnPositions = GameObject.FindGameObjectsWithTag("MediumStonePosition");
            foreach (GameObject stoneMediumSpawnPos in stoneMediumSpawnPositions)
            {
              stoneMediumPos = stoneMediumSpawnPos.transform.position;
              CreateStoneMedium(stoneMediumPos, stoneRot);
            }
            // Get Large Stone prefab tagged in scene and spawn them
            stoneRot = new Quaternion(0, -90f, -90f, 0);
            stoneLargeSpawnPositions = GameObject.FindGameObjectsWithTag("LargeStonePosition");
            foreach (GameObject stoneLargeSpawnPos in stoneLargeSpawnPositions)
            {
              stoneLargePos = stoneLargeSpawnPos.transform.position;
              CreateStoneLarge(stoneLargePos, stoneRot);
            }
            // Get BananaTree prefab tagged in scene and spawn them
            bananaTreeSpawnPositions = GameObject.FindGameObjectsWithTag("BananaTreePosition");
            foreach (GameObject bananaTreeSpawnPos in bananaTreeSpawnPositions)
            {
              bananaTreePos = bananaTreeSpawnPos.transform.position;
              PlantBananaTree(bananaTreePos, Quaternion.identity);
            }
            // Get BananaTreeRed prefab tagged in scene and spawn them
            bananaTreeRedSpawnPositions = GameObject.FindGameObjectsWithTag("RedBananaTreePosition");
            foreach (GameObject bananaTreeRedSpawnPos in bananaTreeRedSpawnPositions)
            {
              bananaTreeRedPos = bananaTreeRedSpawnPos.transform.position;
              PlantRedBananaTree(bananaTreeRedPos, Quaternion.identity);
            }
            // Get BananaTreeSilver prefab tagged in scene and spawn them
            bananaTreeSilverSpawnPositions = GameObject.FindGameObjectsWithTag("SilverBananaTreePosition");
            foreach (GameObject bananaTreeSilverSpawnPos in bananaTreeSilverSpawnPositions)
            {
              bananaTreeSilverPos = bananaTreeSilverSpawnPos.transform.position;
              PlantSilverBananaTree(bananaTreeSilverPos, Quaternion.identity);
            }
          }
        // Team 1 (Yellow team)
        if (clientID == 1)
        {
          CreateCage(cageYellowPos, Quaternion.identity, "YellowCage");
          CreateYellowMonkeyKingModel(monkeyKingYellowPos, rotation180inYAxis);
        }
        // Team 2 (Green team)
        if (clientID == 2)
        {
          CreateCage(cageGreenPos, Quaternion.identity, "GreenCage");
          CreateGreenMonkeyKingModel(monkeyKingGreenPos, rotation180inYAxis);
        }
        // Team 3 (Red team)
        if (clientID == 3)
        {
          CreateCage(cageRedPos, Quaternion.identity, "RedCage");
          CreateRedMonkeyKingModel(monkeyKingRedPos, rotation180inYAxis);
        }
        // Connect to Lobby and see if the other clients have completed their synchronisation progress
        ConnectLobby();
      }

      /// <summary>
      /// Creates a monkey at the clicked bungalow if the bungalow belongs to this client, the pointer is not over the UI
      /// and the client has enough bananas
      /// </summary>
      /// <param name="unitCount"></param>
      /// <param name="clickPosition"></param>
      /// <param name="clientIDBungalow"></param>
      public void CreateMonkeyFromOutside(int unitCount, Vector3 clickPosition, int clientIDBungalow)
      {
        // Requires at least 53 bananas but spends 50, so a client holding 50 to 52 bananas cannot
        // buy a worker. The new unit spawns 5 units to the right of the clicked point, and the
        // click is ignored when it lands on UI or on another client's bungalow.
        if (!EventSystem.current.IsPointerOverGameObject() && clientIDBungalow == clientID && countBananas >= 53)
        {
          DecreaseBananas(50);
          CreateUnitBungalowClick("WorkerMonkeyR", connectedRealtime, unitCount, true, clickPosition.x + 5f, clickPosition.z);
        }
      }

      /// <summary>
      /// Goes back to the previous scene if the game has already started, otherwise changes the lobby status of this client
      /// </summary>
      private void ConnectLobby()
      {
        // Going back one build index assumes the lobby scene comes directly before this one.
        if (lobbyManager._clientSync.GetGameStarted())
        {
          SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex - 1);
          _realtime.Disconnect();
        }
        if (clientID == 0)
        {
          lobbyManager.ChangeStatusOfPlayer(0);
        }
        else if (clientID == 1)
        {
          lobbyManager.ChangeStatusOfPlayer(1);
        }
        else if (clientID == 2)
        {
          lobbyManager.ChangeStatusOfPlayer(2);
        }
        else if (clientID == 3)
        {
          lobbyManager.ChangeStatusOfPlayer(3);
        }
        else
        {
          // More than four clients, this one can't take part
          SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex - 1);
          _realtime.Disconnect();
        }
      }

      /// <summary>
      /// Disconnects from the Realtime server
      /// </summary>
      public void Finish()
      {
        _realtime.Disconnect();
        Debug.Log("disconnected");
      }

      /// <summary>
      /// Create unit from bungalow
      /// </summary>
      /// <param name="prefabName"></param>
      /// <param name="realtime"></param>
      /// <param name="unitCount"></param>
      /// <param name="ingameCreation"></param>
      /// <param name="clickedX"></param>
      /// <param name="clickedZ"></param>
      private void CreateUnitBungalowClick(string prefabName, Realtime realtime, int unitCount, bool ingameCreation, float clickedX, float clickedZ)
      {
        // Increase Monkey Counter on the client's CounterComponent location everytime a unit has been created
        increaseMonkeyCounter(unitCount, clientID);

        // Spawn round about the clicked bungalow, blue and yellow in front, green and red behind
        if (clientID == 0 || clientID == 1)
        {
          // Each call places one unit on a grid around the click. X offsets run 0, 2, 4 … 14
          // (eight per row), then X resets and the row steps by 2. Rows run 0, 2, 4, 6 and then
          // wrap back to 0, so the 33rd unit reuses the first slot.
          teamPos.Set(clickedX + ingameCreationThreshold, 20f, clickedZ - ingameCreationThresholdY);
        }
        else if (clientID == 2 || clientID == 3)
        {
          // Green and red bungalows face the other way, so their rows grow toward +Z, while blue
          // and yellow rows grow toward −Z.
          teamPos.Set(clickedX + ingameCreationThreshold, 20f, clickedZ + ingameCreationThresholdY);
        }
        if (clientID >= 0 && clientID <= 3)
        {
          // Check if our target spawn pos is reachable from position to positionNav
          NavMeshHit navmeshHit;
          // Snaps the spawn point to the nearest NavMesh point within 500 units so the added
          // NavMeshAgent starts on the mesh. If no point is found, the unsnapped position is still
          // used for the spawn.
          if (NavMesh.SamplePosition(teamPos, out navmeshHit, 500, NavMesh.AllAreas))
          {
            teamPos = navmeshHit.position;
          }
          else
          {
            Debug.LogError("Could not find position on NavMesh!");
          }
        }

        // In Normcore the three booleans are ownedByClient, preventOwnershipTakeover and
        // destroyWhenOwnerOrLastClientLeaves. Units are owned by this client and vanish when it
        // leaves.
        GameObject item = Realtime.Instantiate(prefabName,
                                               teamPos,
                                               Quaternion.identity,
                                               true,
                                               true,
                                               true,
                                               realtime                     // Register and instantiate this object using the Realtime instance
                                             );
        // Add Navmesh agent to spawned unit for NavNode movement
        item.AddComponent<NavMeshAgent>();
        item.transform.parent = GameObject.Find("Warriors").transform;
        // Add to list
        gameObjects.Add(item);
        // Add gameObjects with HighlightRing per client
        if (clientID == 0)
        {
          GameObject blueCircle = Instantiate(blueRingHighlight, item.transform);
          item.GetComponent<MonkeyPlayer>().highlight = blueCircle;
        }
        else if (clientID == 1)
        {
          GameObject yellowCircle = Instantiate(yellowRingHighlight, item.transform);
          item.GetComponent<MonkeyPlayer>().highlight = yellowCircle;
        }
        else if (clientID == 2)
        {
          GameObject greenCircle = Instantiate(greenRingHighlight, item.transform);
          item.GetComponent<MonkeyPlayer>().highlight = greenCircle;
        }
        else if (clientID == 3)
        {
          GameObject redCircle = Instantiate(redRingHighlight, item.transform);
          item.GetComponent<MonkeyPlayer>().highlight = redCircle;
        }

        // Pass clientID and health attr based on MonkeyPlayer component
        item.GetComponent<MonkeyPlayer>().SetHealth(100);
        item.GetComponent<MonkeyPlayer>().SetClientID(clientID);
        // Move the next spawn position, start a new row after a few monkeys
        ingameCreationThreshold += 2;
        if (ingameCreationThreshold >= 15)
        {
          ingameCreationThreshold = 0;
          ingameCreationThresholdY += 2;
        }
        if (ingameCreationThresholdY >= 8)
        {
          ingameCreationThresholdY = 0;
        }
      }

      /// <summary>
      /// Creates the initial row of units for this client next to its team position.
      /// The created units are registered to the realtime server and synchronized,
      /// therefore we don't have to write any network syncing methods.
      /// </summary>
      /// <param name="prefabName"></param>
      /// <param name="realtime"></param>
      /// <param name="unitCount"></param>
      /// <param name="ingameCreation"></param>
      private void CreateUnit(string prefabName, Realtime realtime, int unitCount, bool ingameCreation)
      {
        // Increase Monkey Counter on the client's CounterComponent location everytime a unit has been created
        increaseMonkeyCounter(unitCount, clientID);
        // Initial x value for being able to create unit column wise
        float x = 0;

        // 4 clients => 4 positions
        if (clientID == 0)
        {
          teamPos.Set(75, 1, -85);
            // Check if our target spawn pos is reachable from position to positionNav
            NavMeshHit navmeshHit;
          // Fixed base positions per team are (±75, y, ±85): blue at (75, −85), yellow at (−75,
          // −85), green at (−75, 85), red at (75, 85). The height is replaced by the NavMesh
          // sample.
          if (NavMesh.SamplePosition(teamPos, out navmeshHit, 500, NavMesh.AllAreas))
          {
            teamPos = navmeshHit.position;
          }
          else
          {
            Debug.LogError("Could not find position on NavMesh!");
          }
        }
        else if (clientID == 1)
        {
          teamPos.Set(-75, 20, -85);
            // Check if our target spawn pos is reachable from position to positionNav
            NavMeshHit navmeshHit;
          if (NavMesh.SamplePosition(teamPos, out navmeshHit, 500, NavMesh.AllAreas))
          {
            teamPos = navmeshHit.position;
          }
          else
          {
            Debug.LogError("Could not find position on NavMesh!");
          }
        }
        else if (clientID == 2)
        {
          teamPos.Set(-75, 20, 85);
            // Check if our target spawn pos is reachable from position to positionNav
            NavMeshHit navmeshHit;
          if (NavMesh.SamplePosition(teamPos, out navmeshHit, 500, NavMesh.AllAreas))
          {
            teamPos = navmeshHit.position;
          }
          else
          {
            Debug.LogError("Could not find position on NavMesh!");
          }
        }
        else if (clientID == 3)
        {
          teamPos.Set(75, 20, 85);
            // Check if our target spawn pos is reachable from position to positionNav
            NavMeshHit navmeshHit;
          if (NavMesh.SamplePosition(teamPos, out navmeshHit, 500, NavMesh.AllAreas))
          {
            teamPos = navmeshHit.position;
          }
          else
          {
            Debug.LogError("Could not find position on NavMesh!");
          }
        }

        x = 0;
        // Creates unit in row. Each monkey will spawn next to each other depending on unitCount
        for (int i = 0; i < unitCount; i++)
        {
          // We override our position by setting the specific x so that it will always spawn next to each other
          xPos.Set(x, 0, 0);
          // If the NavMesh sample failed, the row is placed around the raw team position.
          GameObject item = Realtime.Instantiate(prefabName,
                                                 xPos + teamPos,
                                                 Quaternion.identity,
                                                 true,
                                                 true,
                                                 true,
                                                 realtime                     // Register and instantiate this object using the Realtime instance
                                               );
          // Add Navmesh agent to spawned unit for NavNode movement
          item.AddComponent<NavMeshAgent>();
          // A scene object named "Warriors" must exist, or Find returns null and the parent
          // assignment throws.
          item.transform.parent = GameObject.Find("Warriors").transform;
          // Add to list
          gameObjects.Add(item);
          // Add gameObjects with HighlightRing per client
          if (clientID == 0)
          {
            GameObject blueCircle = Instantiate(blueRingHighlight, item.transform);
            item.GetComponent<MonkeyPlayer>().highlight = blueCircle;
          }
          else if (clientID == 1)
          {
            GameObject yellowCircle = Instantiate(yellowRingHighlight, item.transform);
            item.GetComponent<MonkeyPlayer>().highlight = yellowCircle;
          }
          else if (clientID == 2)
          {
            GameObject greenCircle = Instantiate(greenRingHighlight, item.transform);
            item.GetComponent<MonkeyPlayer>().highlight = greenCircle;
          }
          else if (clientID == 3)
          {
            GameObject redCircle = Instantiate(redRingHighlight, item.transform);
            item.GetComponent<MonkeyPlayer>().highlight = redCircle;
          }

          // Pass clientID and health attr based on MonkeyPlayer component
          item.GetComponent<MonkeyPlayer>().SetHealth(100);
          item.GetComponent<MonkeyPlayer>().SetClientID(clientID);
          // Method increases to unit to create them all in a unit column
          x += 3f;
        }
        // After creating for the first time we now set it to true
        firstMonkeyCreated = true;
      }

     /// <summary>
    /// Counts the units below the "Warriors" child of playerUnits
    /// </summary>
    /// <returns></returns>
      private int CountMonkeyUnits()
      {
        // This returns the child count of the last child named "Warriors". If none is found, the
        // previous value is kept, which starts at 1.
        foreach (Transform child in playerUnits)
        {
          if(child.name == "Warriors")
          {
            countMonkeys = child.childCount;
          }
        }
        return countMonkeys;
      }
      /// <summary>
      /// IncreaseWood method that is accessable from other classes
      /// </summary>
      /// <param name="increase"></param>
      public void IncreaseWood(int increase)
      {
        countWood += increase;
        woodDisplay.UpdateText(countWood);
      }
      /// <summary>
      /// IncreaseStone method that is accessable from other classes
      /// </summary>
      /// <param name="increase"></param>
      public void IncreaseStone(int increase)
      {
        countStone += increase;
        stoneDisplay.UpdateText(countStone);
      }
      /// <summary>
      /// IncreaseBananas method that is accessable from other classes
      /// </summary>
      /// <param name="increase"></param>
      public void IncreaseBananas(int increase)
      {
        countBananas += increase;
        bananaDisplay.UpdateText(countBananas);
      }
      /// <summary>
      /// IncreaseRedBananas method that is accessable from other classes
      /// </summary>
      /// <param name="increase"></param>
      public void IncreaseRedBananas(int increase)
      {
        countRedBananas += increase;
        redBananaDisplay.UpdateText(countRedBananas);
      }
      /// <summary>
      /// IncreaseSilverBananas method that is accessable from other classes
      /// </summary>
      /// <param name="increase"></param>
      public void IncreaseSilverBananas(int increase)
      {
        countSilverBananas += increase;
        silverBananaDisplay.UpdateText(countSilverBananas);
      }
      /// <summary>
      /// DecreaseBananas method that is accessable from other classes
      /// </summary>
      /// <param name="decrease"></param>
      public void DecreaseBananas(int decrease)
      {
        countBananas -= decrease;
        bananaDisplay.UpdateText(countBananas);
      }
      /// <summary>
      /// DecreaseRedBananas method that is accessable from other classes
      /// </summary>
      /// <param name="decrease"></param>
      public void DecreaseRedBananas(int decrease)
      {
        countRedBananas -= decrease;
        redBananaDisplay.UpdateText(countRedBananas);
      }
      /// <summary>
      /// DecreaseSilverBananas method that is accessable from other classes
      /// </summary>
      /// <param name="decrease"></param>
      public void DecreaseSilverBananas(int decrease)
      {
        countSilverBananas -= decrease;
        silverBananaDisplay.UpdateText(countSilverBananas);
      }
      /// <summary>
      /// Plants a blueprint (dummy) banana tree on the scene for user who can see it an can follow the mouse (Dynamic Snapping)
      /// It instantiates a blueprint and checkes how many ressources the player has to spawn the blueprint
      /// </summary>
      /// <param name="plantBlueprint"></param>
      public void PlantBananaTreeBlueprint(GameObject plantBlueprint)
      {
        // Only plant banana tree blueprint if user got at least 3 bananas
        if (countBananas > 2)
        {
          this.normalTree = true;
          Instantiate(plantBlueprint);
          countBananas -= 3;
        }
      }
      /// <summary>
      /// Plants a blueprint (dummy) bungalow on the scene for user who can see it an can follow the mouse (Dynamic Snapping)
      /// It instantiates a blueprint and checkes how many ressources the player has to spawn the blueprint
      /// </summary>
      /// <param name="plantBlueprint"></param>
      public void PlantBungalowBlueprint(GameObject plantBlueprint)
      {
        // Only plant bungalow blueprint if user got at least 30 wood and 20 stone
        if (countWood > 29 && countStone > 19)
        {
          bungalow = true;
          Instantiate(plantBlueprint);
          countWood -= 30;
          countStone -= 20;
        }
      }
      /// <summary>
      /// Plants a blueprint (dummy) RedBanaTree on the scene for user who can see it an can follow the mouse (Dynamic Snapping)
      /// It instantiates a blueprint and checkes how many ressources the player has to spawn the blueprint
      /// </summary>
      /// <param name="plantBlueprint"></param>
      public void PlantRedBananaTreeBlueprint(GameObject plantBlueprint)
      {
        // Only plant red banana tree blueprint if user got at least 10 SilverBananas
        if (countSilverBananas > 9)
        {
          redTree = true;
          Instantiate(plantBlueprint);
          countSilverBananas -= 10;
        }
      }
      /// <summary>
      /// Plants a blueprint (dummy) SilverBananaTree on the scene for user who can see it an can follow the mouse (Dynamic Snapping)
      /// It instantiates a blueprint and checkes how many ressources the player has to spawn the blueprint
      /// </summary>
      /// <param name="plantBlueprint"></param>
      public void PlantSilverBananaTreeBlueprint(GameObject plantBlueprint)
      {
        // Only plant silver banana tree blueprint if user got at least 100 bananas 
        if (countBananas > 99)
        {
          silverTree = true;
          Instantiate(plantBlueprint);
          countBananas -= 100;
        }
      }
      /// <summary>
      /// Instantiates the object of the placed blueprint (bungalow, banana tree etc.) with the Realtime server, so every client sees it
      /// </summary>
      /// <param name="pos"></param>
      /// <param name="rotation"></param>
      public void PasteObject(Vector3 pos, Quaternion rotation)
      {
        // Bungalow snapping
        if (bungalow)
        {
          PlantBungalow(pos, rotation);
          bungalow = false;
          SpawnBungaParticles(pos, rotation);
          // Banana Tree snapping
        }
        else if (normalTree)
        {
          PlantBananaTree(pos, rotation);
          normalTree = false;
          SpawnPlantParticles(pos, rotation, "NormalTree");
          // Silver Banana Tree snapping
        }
        else if (silverTree)
        {
          PlantSilverBananaTree(pos, rotation);
          silverTree = false;
          SpawnPlantParticles(pos, rotation, "SilverTree");
        }
        // Red Banana Tree snapping
        else if (redTree)
        {
          PlantRedBananaTree(pos, rotation);
          redTree = false;
          SpawnPlantParticles(pos, rotation, "RedTree");
        }
      }
      /// <summary>
      /// Instantiates the bungalow of the team of the client who is handling this method
      /// </summary>
      /// <param name="pos"></param>
      /// <param name="rotation"></param>
      public void PlantBungalow(Vector3 pos, Quaternion rotation)
      {
        if (clientID == 0)
        {
          // The team's bungalow prefab is owned by this client, and Normcore removes it when this
          // client leaves.
          Realtime.Instantiate("BungaTeamBlue", pos, rotation, true,
                                                          true,
                                                          true,
                                                          _realtime
                                                        );
        }
        else if (clientID == 1)
        {
          Realtime.Instantiate("BungaTeamYellow", pos, rotation, true,
                                                                 true,
                                                                 true,
                                                                 _realtime
                                                               );
        }
        else if (clientID == 2)
        {
          Realtime.Instantiate("BungaTeamGreen", pos, rotation, true,
                                                                 true,
                                                                 true,
                                                                 _realtime
                                                               );
        }
        else if (clientID == 3)
        {
          Realtime.Instantiate("BungaTeamRed", pos, rotation, true,
                                                                 true,
                                                                 true,
                                                                 _realtime
                                                               );
        }
      }
      /// <summary>
      /// Instantiates a banatree everywhere, does not matter which client
      /// </summary>
      /// <param name="pos"></param>
      /// <param name="rotation"></param>
      public void PlantBananaTree(Vector3 pos, Quaternion rotation)
      {
        // Trees are not owned by any client (first flag false), so they stay in the room after the
        // planting client leaves.
        Realtime.Instantiate("Resource_Bananatree",
                                                        pos,
                                                        rotation,
                                                        false,
                                                        true,
                                                        true,
                                                        _realtime
                                                        );
      }
    public void PlantRedBananaTree(Vector3 pos, Quaternion rotation)
    {
      Realtime.Instantiate("RedBananaTree",
                                                      pos,
                                                      rotation,
                                                      false,
                                                      true,
                                                      true,
                                                      _realtime
                                                      );
    }
    public void PlantSilverBananaTree(Vector3 pos, Quaternion rotation)
    {
      Realtime.Instantiate("SilverBananaTree",
                                                      pos,
                                                      rotation,
                                                      false,
                                                      true,
                                                      true,
                                                      _realtime
                                                      );
    }




    #region Ingame spawning: Particles, Resources, Units, Fire, Explosion, etc.
    // Spawner methods are centralised here so every spawn uses the Realtime instance of this client
    public GameObject SpawnFireball(Vector3 pos, Quaternion rotation)
    {
      return Realtime.Instantiate("Fireball",
                                            pos,
                                            rotation,
                                            true,
                                            true,
                                            true,
                                            _realtime
                                        );
    }
    public GameObject SpawnBanana(Vector3 pos, Quaternion rotation, Vector3 target, int bananaId)
    {
      string usedBanana = "Banana";
      // Depends on banana ID we select the right Banana
      if (bananaId == 0)
      {
        usedBanana = "Banana";
      }
      else if (bananaId == 1)
      {
        usedBanana = "SilverBanana";
      }
      else
      {
        usedBanana = "RedBanana";
      }

      GameObject newBanana = Realtime.Instantiate(usedBanana,
                                            pos,
                                            rotation,
                                            true,
                                            true,
                                            true,
                                            _realtime
                                        );
      // The spawned prefab must carry a BananaJump component, or this throws.
      newBanana.GetComponent<BananaJump>().target = target;
      return newBanana;
    }
    public GameObject SpawnExplosion(Vector3 pos, Quaternion rotation)
    {
      return Realtime.Instantiate("Fire",
                                          pos,
                                          rotation,
                                          true,
                                          true,
                                          true,
                                          _realtime
                                    );
    }
    public GameObject SpawnPlantParticles(Vector3 pos, Quaternion rotation, string plantType)
    {
      // An unrecognised plantType keeps whatever particleName was set by the previous call.
      if (plantType == "NormalTree")
      {
        particleName = "PlantBananaTreeEffect";
      }
      else if (plantType == "RedTree")
      {
        particleName = "PlantRedBananaTreeEffect";
      }
      else if (plantType == "SilverTree")
      {
        particleName = "PlantSilverBananaTreeEffect";
      }
      return Realtime.Instantiate(particleName,
                                          pos,
                                          rotation,
                                          true,
                                          true,
                                          true,
                                          _realtime
                                  );
    }
    public GameObject SpawnBungaParticles(Vector3 pos, Quaternion rotation)
    {
      return Realtime.Instantiate("BuildBungaEffect",
                                        pos,
                                        rotation,
                                        true,
                                        true,
                                        true,
                                        _realtime
                                );
    }
    public GameObject SpawnStoneParticles(Vector3 pos, Quaternion rotation)
    {
      return Realtime.Instantiate("SmashedStoneEffect",
                                        pos,
                                        rotation,
                                        true,
                                        true,
                                        true,
                                        _realtime
                                );
    }
    public GameObject SpawnStoneMediumParticles(Vector3 pos, Quaternion rotation)
    {
      return Realtime.Instantiate("SmashedStoneMediumEffect",
                                        pos,
                                        rotation,
                                        true,
                                        true,
                                        true,
                                        _realtime
                                );
    }
    public GameObject SpawnStoneLargeParticles(Vector3 pos, Quaternion rotation)
    {
      return Realtime.Instantiate("SmashedStoneLargeEffect",
                                        pos,
                                        rotation,
                                        true,
                                        true,
                                        true,
                                        _realtime
                                );
    }
    public GameObject SpawnBlueMonkeyKingParticles(Vector3 pos, Quaternion rotation)
    {
      // King-appearing effects are unowned, so they outlive the client that spawned them.
      return Realtime.Instantiate("BlueMonkeyKingAppearing",
                                        pos,
                                        rotation,
                                        false,
                                        true,
                                        true,
                                        _realtime
                                );
    }
    public GameObject SpawnYellowMonkeyKingParticles(Vector3 pos, Quaternion rotation)
    {
      return Realtime.Instantiate("YellowMonkeyKingAppearing",
                                        pos,
                                        rotation,
                                        false,
                                        true,
                                        true,
                                        _realtime
                                );
    }
    public GameObject SpawnGreenMonkeyKingParticles(Vector3 pos, Quaternion rotation)
    {
      return Realtime.Instantiate("GreenMonkeyKingAppearing",
                                        pos,
                                        rotation,
                                        false,
                                        true,
                                        true,
                                        _realtime
                                );
    }
    public GameObject SpawnRedMonkeyKingParticles(Vector3 pos, Quaternion rotation)
    {
      return Realtime.Instantiate("RedMonkeyKingAppearing",
                                        pos,
                                        rotation,
                                        false,
                                        true,
                                        true,
                                        _realtime
                                );
    }
    /// <summary>
    /// Destroy the actual unit for this monkey class. Suitable for untouched monkeies
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="transferredClientID"></param>
    public void DestroyMonkey(GameObject obj, int transferredClientID)
    {
      if(obj == null)
      {
        return;
      }
      // This matches on the clone name, so it only affects objects spawned from the
      // "WorkerMonkeyR" prefab. Real kings use that prefab too, but were never counted, so the
      // shared worker count is lowered only for workers.
      if (obj.name == "WorkerMonkeyR(Clone)")
      {
        // The object is destroyed in Realtime before it is removed from the selection, so the
        // selection list may hold a destroyed reference for the rest of this frame.
        Realtime.Destroy(obj);
        // A monkey that is destroyed cannot be targeted anymore, remove it from target list
        InputManager.InputHandler.instance.selectedMonkeys.Remove(obj);
        // Also we decrease the amount of monkeeis for the team by 1
        if (!obj.CompareTag("MonkeyKing")) decreaseMonkeyCounter(1, transferredClientID);
      }
    }
    /// Destroy a unit for all clients. 
    public void DestroyUnit(GameObject obj)
    {
      if (obj == null)
      {
        return;
      }
      // Check if object is own Monkey, destroy it parentally for all the other clients
      if (obj.GetComponent<RealtimeView>().isOwnedLocallySelf)
      {
        // Destroy Real Time object
        Realtime.Destroy(obj);
        // Remove selected object aswell
        if (obj.name == "WorkerMonkeyR(Clone)")
        {
          InputManager.InputHandler.instance.selectedMonkeys.Remove(obj);
        }
      }
    }
    /// <summary>
    /// Destroy a resource with realtime
    /// </summary>
    /// <param name="resource"></param>
    public void DestroyResource(GameObject resource)
    {
      Realtime.Destroy(resource);
    }

    #region Spawn Monkey Kings
    /// <summary>
    /// This method creates a specfic character for each teamside. The user won't be able to interact but acts as a character on the scene.
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="rotation"></param>
    public void CreateBlueMonkeyKingModel(Vector3 pos, Quaternion rotation)
    {
      // The rotation is normalised here so that the unnormalised 180° value from DidConnectToRoom
      // becomes a valid quaternion.
      rotation = rotation.normalized;
      Realtime.Instantiate("MonkeyKingBlue",
                                      pos,
                                      rotation,
                                      false,
                                      true,
                                      true,
                                      _realtime
                                        );
    }
    public void CreateYellowMonkeyKingModel(Vector3 pos, Quaternion rotation)
    {
      rotation = rotation.normalized;
      Realtime.Instantiate("MonkeyKingYellow",
                                      pos,
                                      rotation,
                                      false,
                                      true,
                                      true,
                                      _realtime
                                        );
    }
    public void CreateGreenMonkeyKingModel(Vector3 pos, Quaternion rotation)
    {
      rotation = rotation.normalized;
      Realtime.Instantiate("MonkeyKingGreen",
                                      pos,
                                      rotation,
                                      false,
                                      true,
                                      true,
                                      _realtime
                                        );
    }
    public void CreateRedMonkeyKingModel(Vector3 pos, Quaternion rotation)
    {
      rotation = rotation.normalized;
      Realtime.Instantiate("MonkeyKingRed",
                                      pos,
                                      rotation,
                                      false,
                                      true,
                                      true,
                                      _realtime
                                        );
    }
    /// <summary>
    /// Creates the real monkey king unit of a team at its spawn position
    /// </summary>
    /// <param name="prefabName"></param>
    /// <param name="realtime"></param>
    /// <param name="teamColor"></param>
    private void CreateMonkeyKing(string prefabName, Realtime realtime, string teamColor)
    {
      // A team colour other than these four keeps the previous monkeyKingPos and still adds 20 to
      // it.
      if (teamColor == "blue") { monkeyKingPos = monkeyKingBluePos; }
      else if (teamColor == "yellow") { monkeyKingPos = monkeyKingYellowPos; }
      else if (teamColor == "green") { monkeyKingPos = monkeyKingGreenPos; }
      else if (teamColor == "red") { monkeyKingPos = monkeyKingRedPos; }

      // Make them float slight above, otherwise model lays in the underground
      monkeyKingPos += new Vector3(0, 20f, 0);
      // Check if our target spawn pos is reachable from position to positionNav
      NavMeshHit navmeshHit;
      if (NavMesh.SamplePosition(monkeyKingPos, out navmeshHit, 500, NavMesh.AllAreas))
      {
        monkeyKingPos = navmeshHit.position;
      }
      else
      {
        Debug.LogError("Could not find position on NavMesh!");
      }

      // Quaternion
      rotation180inYAxis = new Quaternion(0, 180f, 0, 0); // rotate yEuler by 180°

      rotation180inYAxis = rotation180inYAxis.normalized;
      // The real king is owned by this client through the Realtime instance passed in, and is
      // removed when this client leaves.
      GameObject item = Realtime.Instantiate(prefabName,
                                        monkeyKingPos,
                                        rotation180inYAxis,
                                        true,
                                        true,
                                        true,
                                        realtime           // Register and instantiate this object using the Realtime instance
                                      );
      item.transform.parent = GameObject.Find("Warriors").transform;
      // The tag is set after the unit joins the shared unit list, so code that tells kings from
      // workers must look at the tag, not the prefab name.
      item.tag = "MonkeyKing";
      gameObjects.Add(item);

      // Add corresponding ring highlights at spawn
      if (clientID == 0)
      {
        GameObject blueCircle = Instantiate(blueRingHighlight, item.transform);
        item.GetComponent<MonkeyPlayer>().highlight = blueCircle;
      }
      else if (clientID == 1)
      {
        GameObject yellowCircle = Instantiate(yellowRingHighlight, item.transform);
        item.GetComponent<MonkeyPlayer>().highlight = yellowCircle;
      }
      else if (clientID == 2)
      {
        GameObject greenCircle = Instantiate(greenRingHighlight, item.transform);
        item.GetComponent<MonkeyPlayer>().highlight = greenCircle;
      }
      else if (clientID == 3)
      {
        GameObject redCircle = Instantiate(redRingHighlight, item.transform);
        item.GetComponent<MonkeyPlayer>().highlight = redCircle;
      }
      // Pass health attr based on MonkeyPlayer component
      item.GetComponent<MonkeyPlayer>().SetHealth(500);
    }
    /// Create Blue Monkey King
    public void CreateRealBlueMonkeyKing(GameObject fakeMonkeyKing)
    {
      // Destroy initial dummy fake monkey king model
      Realtime.Destroy(fakeMonkeyKing);
      // Create real monkey king with the first Playercharacter prefab
      if (clientID == 0)
      {
        CreateMonkeyKing("WorkerMonkeyR", connectedRealtime, "blue");
      }
      SpawnBlueMonkeyKingParticles(monkeyKingBluePos, Quaternion.identity);
    }
    /// Create Yellow Monkey King
    public void CreateRealYellowMonkeyKing(GameObject fakeMonkeyKing)
    {
      // Destroy initial dummy fake monkey king model
      Realtime.Destroy(fakeMonkeyKing);
      // Create real monkey king with the first Playercharacter prefab
      if (clientID == 1)
      {
        CreateMonkeyKing("WorkerMonkeyR", connectedRealtime, "yellow");
      }
      SpawnYellowMonkeyKingParticles(monkeyKingYellowPos, Quaternion.identity);
    }
    /// Create Green Monkey King
    public void CreateRealGreenMonkeyKing(GameObject fakeMonkeyKing)
    {
      // Destroy initial dummy fake monkey king model
      Realtime.Destroy(fakeMonkeyKing);
      // Create real monkey king with the first Playercharacter prefab
      if (clientID == 2)
      {
        CreateMonkeyKing("WorkerMonkeyR", connectedRealtime, "green");
      }
      SpawnGreenMonkeyKingParticles(monkeyKingGreenPos, Quaternion.identity);
    }
    // Create Red Monkey King
    public void CreateRealRedMonkeyKing(GameObject fakeMonkeyKing)
    {
      // Destroy initial dummy fake monkey king model
      Realtime.Destroy(fakeMonkeyKing);
      // Create real monkey king with the first Playercharacter prefab
      if (clientID == 3)
      {
        CreateMonkeyKing("WorkerMonkeyR", connectedRealtime, "red");
      }
      SpawnRedMonkeyKingParticles(monkeyKingRedPos, Quaternion.identity);
    }
    #endregion
    // spawn resource from tag prefab sender from unity
    // send prefab und pos to here, method has the realtime instance etc.
    public void CreateDino(Vector3 pos, Quaternion rotation)
    {
      // The rotation argument is not applied, so dinos always spawn unrotated.
      Realtime.Instantiate("DinoGreen",
                                            pos,
                                            Quaternion.identity,
                                            false,
                                            true,
                                            true,
                                            _realtime
                                        );
    }
    // spawn resource from tag prefab sender from unity
    // send prefab und pos to here, method has the realtime instance etc.
    public void CreateStone(Vector3 pos, Quaternion rotation)
    {
      // Delete extraordinary scalings out of rotation, otherwise we have initially scaled stones that can't be harvested
      rotation = rotation.normalized;
      Realtime.Instantiate("Rock",
                                      pos,
                                      rotation,
                                      false,
                                      true,
                                      true,
                                      _realtime
                                        );
    }
    // spawn resource from tag prefab sender from unity
    // send prefab und pos to here, method has the realtime instance etc.
    public void CreateStoneMedium(Vector3 pos, Quaternion rotation)
    {
      // Delete extraordinary scalings out of rotation, otherwise we have initially scaled stones that can't be harvested
      rotation = rotation.normalized;
      Realtime.Instantiate("Rock2_Medium",
                                      pos,
                                      rotation,
                                      false,
                                      true,
                                      true,
                                      _realtime
                                        );
    }
    // spawn resource from tag prefab sender from unity
    // send prefab und pos to here, method has the realtime instance etc.
    public void CreateStoneLarge(Vector3 pos, Quaternion rotation)
    {
      // Delete extraordinary scalings out of rotation, otherwise we have initially scaled stones that can't be harvested
      rotation = rotation.normalized;
      Realtime.Instantiate("Rock3_Large",
                                      pos,
                                      rotation,
                                      false,
                                      true,
                                      true,
                                      _realtime
                                        );
    }
    // spawn resource from tag prefab sender from unity
    // send prefab und pos to here, method has the realtime instance etc.
    public void CreateCage(Vector3 pos, Quaternion rotation, string cageTag)
    {
      // Cages are unowned, so they stay in the room after their team's client leaves. The tag is
      // set on this client's instance after spawning.
      GameObject item = Realtime.Instantiate("gefaengnis",
                                      pos,
                                      rotation,
                                      false,
                                      true,
                                      true,
                                      _realtime
                                        );
      // The tag identifies which team's cage this is.
      item.tag = cageTag;
    }
    #endregion
  }
}
