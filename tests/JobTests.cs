// One short test per job of the game, through the example's scenes, prefabs and commands.
using System.Linq;
using Normal.Examples.Cube_Player.Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    [Collection("game")]
    public class JobTests
    {
        [Fact]
        public void Job01_MenuLoadsTheGameInTheTypedRoomAndQuitEnds()
        {
            var client = new Client();
            var room = Client.NewRoom();
            client.Run("type InputFieldRoomName " + room, "press Play");
            client.StepUntil(() => client.Realtime != null && client.Realtime.connected, what: "connection");
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            Assert.Equal(room, PlayerPrefs.GetString("Room", ""));

            client = new Client();
            client.Run("press Quit");
            Assert.True(Application.isQuitRequested);
        }

        [Fact]
        public void Job02_JoiningSpawnsTheTeamAndClientZerosWorld()
        {
            var client = new Client();
            var manager = client.Join();
            Assert.Equal(0, manager.clientID);
            Assert.False(Client.Find<UnityEngine.UI.Text>(t => t.name == "WaitingText").enabled);
            Assert.NotNull(GameObject.Find("HUD"));
            var rig = GameObject.Find("CameraRig").transform.position;
            Assert.Equal(new Vector2(78, -77), new Vector2(rig.x, rig.z));
            var minimap = GameObject.Find("MinimapCamera").transform.position;
            Assert.Equal(new Vector2(72, -72), new Vector2(minimap.x, minimap.z));
            var monkeys = Client.Monkeys(0);
            Assert.Equal(4, monkeys.Count);
            Assert.All(monkeys, m => Assert.True(m.capTeamBlue.activeSelf));
            Assert.All(monkeys, m => Assert.NotNull(m.transform.Find("BlueRing(Clone)")));
            Assert.Equal("4", Client.Text("WorkersCount"));
            Assert.NotNull(GameObject.FindGameObjectWithTag("BlueCage"));
            Assert.NotNull(GameObject.FindGameObjectWithTag("FakeBlueKing"));
            Assert.Equal(4, GameObject.FindGameObjectsWithTag("EnemyUnits").Length);
            Assert.Equal(4, GameObject.FindGameObjectsWithTag("RockLarge").Length);
            Assert.Equal(4, Object.FindObjectsOfType<BananaTree.SilverBananaTreeManager>().Length);
        }
    }
}
