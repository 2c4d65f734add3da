// The engine's part: the prefabs, by the names the scripts instantiate. Art is a blank placeholder
// (an empty object) and effects are empty objects; components, tags, layers, colliders and the
// fields the scripts read are set here as the prefab assets would hold them.
using BananaTree;
using Normal.Examples.Cube_Player.Scripts;
using Normal.Realtime;
using StoneM;
using Units;
using Units.Player;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    /// <summary>
    /// Registers each prefab name with a builder that adds network views, colliders, tags, layers
    /// and script fields. A few results are also kept in static fields for Scenes to hand to
    /// scripts directly.
    /// </summary>
    static class Prefabs
    {
        /// <summary>
        /// Shared with Scenes, which turns PlayerUnitLayer into the mask 1 &lt;&lt; 8 = 256 for the
        /// unit handler.
        /// </summary>
        public const int BananaLayer = 7;
        public const int PlayerUnitLayer = 8;
        public const int EnemyUnitLayer = 9;
        /// <summary>
        /// The order Blue, Yellow, Green, Red fixes the Rings indices and matches the corner order
        /// in Scenes.BuildMarkers.
        /// </summary>
        static readonly string[] Teams = { "Blue", "Yellow", "Green", "Red" };

        // Templates handed to scripts through fields (not instantiated by name over the network).
        public static GameObject[] Rings = new GameObject[4];
        /// <summary>
        /// These are null until Register runs, so Register must come before the game scene is
        /// built; Program.Setup calls it before Scenes.Register and the first load.
        /// </summary>
        public static GameObject BungalowBlueprint, PlantBlueprint, RedTreeBlueprint, SilverTreeBlueprint, PauseMenuUI;

        public static void Register()
        {
            GameObject.CreatePrefab("WorkerMonkeyR", Monkey);
            GameObject.CreatePrefab("DinoGreen", Dino);
            // Size and stone count grow together: Rock is 2 units with 10 stones, Rock2_Medium 3
            // with 30, and Rock3_Large 4 with 60. The tag tells the kinds apart.
            GameObject.CreatePrefab("Rock", go => Rock(go, "Rock", 2f, 10));
            GameObject.CreatePrefab("Rock2_Medium", go => Rock(go, "RockMedium", 3f, 30));
            GameObject.CreatePrefab("Rock3_Large", go => Rock(go, "RockLarge", 4f, 60));
            // All three tree kinds share one builder. Only the manager, banana and wood component
            // types differ.
            GameObject.CreatePrefab("Resource_Bananatree", Tree<BananaTreeManager, BananaManager, WoodManager>);
            GameObject.CreatePrefab("RedBananaTree", Tree<RedBananaTreeManager, RedBananaManager, RedTreeWoodManager>);
            GameObject.CreatePrefab("SilverBananaTree", Tree<SilverBananaTreeManager, SilverBananaManager, SilverTreeWoodManager>);
            GameObject.CreatePrefab("gefaengnis", go =>
            {
                go.AddComponent<RealtimeView>();
                // A 4-unit cube centered 2 up, so its base rests on the object's origin; the cage
                // starts with 20 health.
                Box(go, 4, 4, 4, 2);
                go.AddComponent<CageManager>().health = 20;
                Art(go, "CageModel", true);
            });
            for (int i = 0; i < 4; i++)
            {
                // A fresh local on each pass, so every lambda keeps its own team name even if its
                // builder runs after the loop has moved on.
                string team = Teams[i];
                GameObject.CreatePrefab("MonkeyKing" + team, go =>
                {
                    // Each king tag names its team, e.g. "FakeBlueKing".
                    go.tag = "Fake" + team + "King";
                    go.AddComponent<RealtimeView>();
                    Art(go, "KingModel", true);
                });
                GameObject.CreatePrefab("BungaTeam" + team, go =>
                {
                    go.tag = "Bungalow";
                    go.AddComponent<RealtimeView>();
                    Box(go, 6, 4, 6, 2);
                    go.AddComponent<BungaManager>();
                    Art(go, "BungalowModel", true);
                });
                GameObject.CreatePrefab(team + "MonkeyKingAppearing", Effect);
                // Each ring template is created inactive and stored at its team's index. The game
                // scene's manager gets them as highlight templates.
                Rings[i] = GameObject.CreatePrefab(team + "Ring", go => go.SetActive(false));
            }
            GameObject.CreatePrefab("Banana", go => Banana(go, "BananaNormal"));
            GameObject.CreatePrefab("SilverBanana", go => Banana(go, "BananaSilver"));
            GameObject.CreatePrefab("RedBanana", go => Banana(go, "BananaRed"));
            GameObject.CreatePrefab("Fireball", go =>
            {
                go.tag = "Fireball";
                go.AddComponent<RealtimeView>();
                go.AddComponent<RealtimeTransform>();
                Kinematic(go);
                var sphere = go.AddComponent<SphereCollider>();
                sphere.radius = 0.5f;
                sphere.isTrigger = true;
                go.AddComponent<ProjectileMove>();
            });
            foreach (var effect in new[] { "Fire", "PlantBananaTreeEffect", "PlantRedBananaTreeEffect", "PlantSilverBananaTreeEffect",
                "BuildBungaEffect", "SmashedStoneEffect", "SmashedStoneMediumEffect", "SmashedStoneLargeEffect" })
                GameObject.CreatePrefab(effect, Effect);

            // Blueprints are kept in fields and handed to the HUD rather than spawned by name.
            BungalowBlueprint = GameObject.CreatePrefab("BungalowBlueprint", go => go.AddComponent<Resources.BlueprintScript>());
            PlantBlueprint = GameObject.CreatePrefab("PlantBlueprint", go => go.AddComponent<Resources.BlueprintScript>());
            RedTreeBlueprint = GameObject.CreatePrefab("RedTreeBlueprint", go => go.AddComponent<Resources.BlueprintScript>());
            SilverTreeBlueprint = GameObject.CreatePrefab("SilverTreeBlueprint", go => go.AddComponent<Resources.BlueprintScript>());
            PauseMenuUI = GameObject.CreatePrefab("PauseMenuUI", PauseMenuBuild);
        }

        static void Effect(GameObject go)
        {
            go.AddComponent<RealtimeView>();
        }

        static void Monkey(GameObject go)
        {
            // Player-unit tag and layer, network view and transform sync, a nav agent at speed 10,
            // and a 0.8 x 2 x 0.8 box whose center at 1 puts its base on the origin.
            go.tag = "PlayerUnits";
            go.layer = PlayerUnitLayer;
            go.AddComponent<RealtimeView>();
            go.AddComponent<RealtimeTransform>();
            go.AddComponent<Animator>();
            go.AddComponent<Animation>();
            var agent = go.AddComponent<NavMeshAgent>();
            agent.speed = 10f;
            Kinematic(go);
            Box(go, 0.8f, 2f, 0.8f, 1f);
            go.AddComponent<PlayerUnit>();
            // The stat display sits 2.5 above the pivot with 100 max health.
            var stats = Child(go, "UnitStatDisplay", 0, 2.5f, 0);
            stats.AddComponent<UnitStatDisplay>().maxHealth = 100;
            var monkey = go.AddComponent<MonkeyPlayer>();
            monkey.navAgent = agent;
            monkey.unitStatDisplay = stats;
            // Each team's cap, helmet and crown are created inactive. The monkey script holds all
            // twelve so it can switch on the set for its team.
            monkey.capTeamBlue = Art(go, "CapBlue");
            monkey.capTeamYellow = Art(go, "CapYellow");
            monkey.capTeamGreen = Art(go, "CapGreen");
            monkey.capTeamRed = Art(go, "CapRed");
            monkey.helmetBlue = Art(go, "HelmetBlue");
            monkey.helmetYellow = Art(go, "HelmetYellow");
            monkey.helmetGreen = Art(go, "HelmetGreen");
            monkey.helmetRed = Art(go, "HelmetRed");
            monkey.crownBlue = Art(go, "CrownBlue");
            monkey.crownYellow = Art(go, "CrownYellow");
            monkey.crownGreen = Art(go, "CrownGreen");
            monkey.crownRed = Art(go, "CrownRed");
            // Four minimap icons, one per team, each raised by MinimapIcon.
            monkey.minimapIconBlue = MinimapIcon(go, "MinimapIconBlue");
            monkey.minimapIconYellow = MinimapIcon(go, "MinimapIconYellow");
            monkey.minimapIconGreen = MinimapIcon(go, "MinimapIconGreen");
            monkey.minimapIconRed = MinimapIcon(go, "MinimapIconRed");
            // The pickaxe and axe start inactive like the team gear.
            monkey.pickaxe = Art(go, "Pickaxe");
            monkey.axe = Art(go, "Axe");
        }

        static GameObject MinimapIcon(GameObject parent, string name)
        {
            var icon = Art(parent, name);
            // Overrides the origin position that Art gave the child, raising the icon 10 units
            // above the unit.
            icon.transform.localPosition = new Vector3(0, 10, 0);
            icon.AddComponent<LookAtMinimapCamera>();
            return icon;
        }

        static void Dino(GameObject go)
        {
            // Set up like Monkey but with the enemy tag and layer, speed 6, a 2 x 3 x 3 box
            // centered 1.5 up, a stat display at 4 with 200 max health, and a model shown from the
            // start.
            go.tag = "EnemyUnits";
            go.layer = EnemyUnitLayer;
            go.AddComponent<RealtimeView>();
            go.AddComponent<RealtimeTransform>();
            var agent = go.AddComponent<NavMeshAgent>();
            agent.speed = 6f;
            go.AddComponent<Animation>();
            var animator = go.AddComponent<Animator>();
            Kinematic(go);
            Box(go, 2f, 3f, 3f, 1.5f);
            var stats = Child(go, "UnitStatDisplay", 0, 4f, 0);
            stats.AddComponent<UnitStatDisplay>().maxHealth = 200;
            var dino = go.AddComponent<DinoPlayer>();
            dino.unitStatDisplay = stats;
            dino.animator = animator;
            Art(go, "DinoModel", true);
        }

        static void Rock(GameObject go, string tag, float size, int count)
        {
            go.tag = tag;
            go.AddComponent<RealtimeView>();
            // A cube of side size centered at size/2, so it rests on the origin: size 3 spans y 0
            // to 3.
            Box(go, size, size, size, size / 2);
            // The count label floats one unit above the top, e.g. at 4 for a medium rock.
            var label = Billboard(go, "RockStones", size + 1);
            var stone = go.AddComponent<StoneManager>();
            // The stone count is held twice, in StoneManager and in the ResourceSource, and both
            // start from the same number.
            stone.count = count;
            stone.countText = label;
            stone.stoneObject = go;
            var source = go.AddComponent<Resources.ResourceSource>();
            source.type = Resources.ResourceType.Stone;
            source.quantity = count;
            // The event is created before the listener is added, so quantity changes reach the
            // pop-up UI.
            source.onQuantityChange = new UnityEvent();
            var ui = go.AddComponent<Resources.ResourceSourceUI>();
            ui.popUpPanel = Art(go, "PopUpPanel");
            ui.resource = source;
            source.onQuantityChange.AddListener(ui.OnResourceQuantityChange);
        }

        /// A tree of any kind: its manager (the three kinds share field names), bananas and trunk.
        static void Tree<TManager, TBananas, TWood>(GameObject go)
            where TManager : MonoBehaviour where TBananas : MonoBehaviour where TWood : MonoBehaviour
        {
            go.AddComponent<RealtimeView>();
            // The banana crown child sits 4 up, with a 3 x 2 x 3 box centered on the child itself.
            var bananas = Child(go, "Bananas", 0, 4f, 0);
            Box(bananas, 3f, 2f, 3f);
            bananas.AddComponent<TBananas>();
            var trunk = Child(go, "Trunk");
            // A 1 x 3 x 1 trunk box centered 1.5 up, spanning y 0 to 3.
            Box(trunk, 1f, 3f, 1f, 1.5f);
            trunk.AddComponent<TWood>();
            var manager = go.AddComponent<TManager>();
            // Fields are set by name through Build.Set because the three manager types share field
            // names but no common type here. A manager lacking one of these names throws
            // ArgumentException during registration.
            Set(manager, "bananaCount", 10);
            Set(manager, "woodCount", 10);
            Set(manager, "treeObject", go);
            Set(manager, "bananaObject", bananas);
            // The banana count label sits at 6 and the wood label at 3.5; both turn toward the
            // camera.
            Set(manager, "bananaCountText", Billboard(go, "TreeBananas", 6f));
            Set(manager, "woodCountText", Billboard(go, "TreeWood", 3.5f));
        }

        static Text Billboard(GameObject parent, string name, float height)
        {
            var label = Label(parent, name, "");
            // The height is local to the parent, so the label moves with the object.
            label.transform.localPosition = new Vector3(0, height, 0);
            label.gameObject.AddComponent<LookAtCamera>();
            return label;
        }

        static void Banana(GameObject go, string tag)
        {
            go.tag = tag;
            // All three banana kinds share layer 7 and differ only in tag.
            go.layer = BananaLayer;
            go.AddComponent<RealtimeView>();
            go.AddComponent<RealtimeTransform>();
            Kinematic(go);
            var sphere = go.AddComponent<SphereCollider>();
            sphere.radius = 0.25f;
            sphere.isTrigger = true;
            // A trigger sphere of radius 0.25, also handed to BananaJump as its collider.
            go.AddComponent<BananaJump>().collider = sphere;
        }

        /// The pause-menu UI that MenuSceneLoader instantiates: scene and URL loading, a camera
        /// switch between two views and a level reset.
        static void PauseMenuBuild(GameObject go)
        {
            var loader = go.AddComponent<SceneAndURLLoader>();
            var menu = Child(go, "PauseMenu");
            menu.AddComponent<PauseMenu>();
            // Loads the scene named "Menu", build index 0.
            Button(menu, "LoadMenuScene", () => loader.SceneLoad("Menu"));
            Button(menu, "OpenWebsite", () => loader.LoadURL("https://example.org/"));
            // The overview view starts active and the close-up inactive. The switch gets both in
            // that order plus a label for the camera name.
            var views = new[] { Art(menu, "OverviewCamera", true), Art(menu, "CloseUpCamera") };
            var cameraSwitch = menu.AddComponent<CameraSwitch>();
            cameraSwitch.objects = views;
            cameraSwitch.text = Label(menu, "CameraName", "");
            Button(menu, "NextCamera", cameraSwitch.NextCamera);
            // The reset object only carries LevelReset; no button is wired to it here.
            Child(menu, "ResetLevel").AddComponent<LevelReset>();
        }
    }
}
