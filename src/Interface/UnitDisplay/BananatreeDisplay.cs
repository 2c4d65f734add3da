/*
 * Shows a value out of three: Start sets count to 3 and shows "3/3", and UpdateText(2) shows "2/3"
 * without touching count; the last awakened instance is static.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Interface.UnitDisplay {
    public class BananatreeDisplay : MonoBehaviour {
        public int count;
        public Text countText;

        public static BananatreeDisplay instance;

        void Start() {
            count = 3;
            countText.text = count.ToString() + "/3";
        }

        void Awake() {
            instance = this;
        }

        public void UpdateText(int text) {
            countText.text = text.ToString() + "/3";
        }
    }
}
