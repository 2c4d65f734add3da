/*
 * Shows the worker number in countText; Awake makes this the static instance, Start shows 0, and
 * UpdateText(5) displays "5" but keeps count as it was.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Interface.UnitDisplay {
    public class WorkerDisplay : MonoBehaviour {
        public int count;
        public Text countText;

        public static WorkerDisplay instance;

        void Start() {
            count = 0;
            countText.text = count.ToString();
        }

        void Awake() {
            instance = this;
        }

        public void UpdateText(int text) {
            countText.text = text.ToString();
        }
    }
}
