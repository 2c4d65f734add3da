using UnityEngine;
using Units;

namespace Units
{
    public class UnitHandler : MonoBehaviour
    {

        public static UnitHandler instance;

        // Unit assets whose base stats are handed out by key
        public BasicUnit warrior;
        public BasicUnit king;

        // Layer of the players' units; the dino aggroes on colliders whose layer bit equals it
        public LayerMask pUnitLayer;

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Only the keys "warrior" and "king" are recognised. Any other string is logged and
        /// returns null, so callers must handle null.
        /// </summary>
        public UnitStatTypes.Base GetBasicUnitStats(string type)
        {
            BasicUnit stats;

            switch (type)
            {
                case "warrior":
                    stats = warrior;
                    break;

                case "king":
                    stats = king;
                    break;

                default:
                    Debug.Log("Unit Type: " + type + " could not be found or does not exist!");
                    return null;
            }
            return stats.baseStats;
        }
    }
}
