/*
 * Connects on-screen buttons and hotkeys to player actions. Each plant method hands its blueprint
 * prefab to the static MonkeyPlayerManager instance, and Update maps Q, W, A and S to those same
 * methods and H to the minimap toggle. The remaining methods write resource counts into text
 * labels, switch on the win or lose panel, or leave the scene or the room.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Normal.Examples.Cube_Player.Scripts;

namespace HeadUpDisplay
{
    public class HUD : MonoBehaviour
    {
        public GameObject plantBlueprint;
        public GameObject redTreeBlueprint;
        public GameObject silverTreeBlueprint;
        public GameObject bungalowBlueprint;

        public GameObject stoneWindow;
        public Text stoneObjectQuantity;

        public GameObject bananaWindow;
        public Text bananaObjectQuantity;

        public GameObject woodWindow;
        public Text woodObjectQuantity;

        public GameObject loseScreen;
        public GameObject winScreen;

        public void Menu()
        {
            // Goes back one entry in the build settings order, for example from scene 2 to scene
            // 1.
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex-1);

        }

        public void PlantBananaTree()
        {
            MonkeyPlayerManager.instance.PlantBananaTreeBlueprint(plantBlueprint);
        }

        public void PlantBungalow()
        {
            MonkeyPlayerManager.instance.PlantBungalowBlueprint(bungalowBlueprint);
        }

        public void PlantRedBananaTree()
        {
            MonkeyPlayerManager.instance.PlantRedBananaTreeBlueprint(redTreeBlueprint);
        }

        public void PlantSilverBananaTree()
        {
            MonkeyPlayerManager.instance.PlantSilverBananaTreeBlueprint(silverTreeBlueprint);
        }

        /// <summary>
        /// Shows the integer as plain decimal text, so 12 becomes "12".
        /// </summary>
        public void UpdateStoneText(int text)
        {
            stoneObjectQuantity.text = text.ToString();
        }

        public void UpdateBananaText(int text)
        {
            bananaObjectQuantity.text = text.ToString();
        }

        public void UpdateWoodText(int text)
        {
            woodObjectQuantity.text = text.ToString();
        }

        void Update()
        {
            // Each key is checked separately, so several keys pressed in the same frame all fire,
            // in this order.
            if (Input.GetKeyDown(KeyCode.Q))
            {
                PlantBungalow();
            } 
            if (Input.GetKeyDown(KeyCode.W))
            {
                PlantBananaTree();
            }
            if (Input.GetKeyDown(KeyCode.A))
            {
                PlantSilverBananaTree();
            }
            if (Input.GetKeyDown(KeyCode.S))
            {
                PlantRedBananaTree();
            }
            if (Input.GetKeyDown(KeyCode.H))
            {
                // Relies on a MinimapWindow having already run Awake and stored itself in its
                // static field.
                Minimap.MinimapWindow.ShowOrHide();
            }
        }

        public void DisplayLoseScreen()
        {
            loseScreen.SetActive(true);
        }

        public void DisplayWinScreen()
        {
            winScreen.SetActive(true);
        }

        public void DisconnectFromRoom()
        {
            MonkeyPlayerManager.instance.Finish();
        }
    }
}
