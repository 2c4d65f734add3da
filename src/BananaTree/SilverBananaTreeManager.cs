/*
 * Stores how many silver bananas and how much wood a tree has left and shows both in Text labels.
 * Once neither is above zero, it waits 0.1 seconds and asks MonkeyPlayerManager to destroy
 * treeObject. SilverBananaManager and SilverTreeWoodManager read these counts for their cursors.
 */
using System.Collections;
using Normal.Examples.Cube_Player.Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace BananaTree {
    public class SilverBananaTreeManager : MonoBehaviour {
        public int bananaCount;
        public int woodCount;
        public Text bananaCountText;
        public Text woodCountText;
        public GameObject treeObject;
        public GameObject bananaObject;

        Normal.Examples.Cube_Player.Scripts.MonkeyPlayerManager monkeyPlayerManager;

        void Start() {
            // Finds a MonkeyPlayerManager in the scene; RemoveResource needs it, so one must exist
            // by the time both counts run out.
            monkeyPlayerManager = FindObjectOfType<MonkeyPlayerManager>();

            bananaCountText.text = bananaCount.ToString();
            woodCountText.text = woodCount.ToString();
        }

        public void DecreaseAvailableBananas(int decrease) {
            bananaCount -= decrease;
            bananaCountText.text = bananaCount.ToString();

            // Destroy bananatree resource source
            if (bananaCount <= 0 && woodCount <= 0) {
                // Example: with wood already 0, a decrease of 4 on 4 bananas makes both counts
                // zero and starts removal.
                StartCoroutine(RemoveResource(0.1f));
            }
        }

        public void DecreaseAvailableWood(int decrease) {
            woodCount -= decrease;
            woodCountText.text = woodCount.ToString();

            // Destroy bananatree resource source
            if (bananaCount <= 0 && woodCount <= 0) {
                StartCoroutine(RemoveResource(0.1f));
            }
        }

        private IEnumerator RemoveResource(float time) // Destroy resource source after specified amount of time
        {
            yield return new WaitForSeconds(time);
            monkeyPlayerManager.DestroyResource(treeObject);
        }
    }
}
