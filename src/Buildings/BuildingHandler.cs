/*
 * Gives global access to building base stats: Awake stores this component in a static field, and a
 * string key picks the matching building asset.
 */
using UnityEngine;
using Buildings;

namespace Buildings
{
    public class BuildingHandler : MonoBehaviour
    {

        public static BuildingHandler instance;

        [SerializeField] BasicBuilding barraks;

        void Awake()
        {
            instance = this;
        }

        public BuildingStatTypes.Base GetBasicBuildingStats(string type)
        {
            BasicBuilding stats;

            switch (type)
            {    
                // Only this exact lowercase key matches; any other string, null included, is
                // logged and returns null.
                case "barrak":
                    stats = barraks;
                    break;
               
                default:
                    Debug.Log("Unit Type: " + type + " could not be found or does not exist!");
                    return null;
            }
            return stats.baseStats;
        }
    }
}
