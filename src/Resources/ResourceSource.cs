/*
 * Lowers quantity by each gathered amount, destroys the object once it reaches zero or below, and
 * raises onQuantityChange after every call.
 */
using Player;
using UnityEngine;
using UnityEngine.Events;

namespace Resources {
    public class ResourceSource : MonoBehaviour {
        public ResourceType type;
        public int quantity;
        public UnityEvent onQuantityChange;

        public void GatherResource(int amount, PlayerManager gatheringPlayer) {
            quantity -= amount;

            if (quantity <= 0) {
                // Destroy is deferred to the end of the frame, so the event below still fires.
                Destroy(gameObject);
            }
            onQuantityChange?.Invoke();
        }
    }
}
