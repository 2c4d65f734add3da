using UnityEngine;

namespace Buildings
{
    // Each building needs a scriptable object to set stats, building prefab, icons for HUD etc for each building
    [CreateAssetMenu(fileName = "Building", menuName = "New Building/Basic")]
    public class BasicBuilding : ScriptableObject
    {
        [Space(15)]
        [Header("Building Settings")]
        public BuildingType type;
        public enum BuildingType { Barracks, Cage }

        /// <summary>
        /// Hides the inherited Object.name. Code reading name through an Object reference still
        /// gets the asset name.
        /// </summary>
        public new string name;
        public GameObject buildingPrefab;

        public BuildingActions.BuildingUnits units;

        [Space(15)]
        [Header("Building Base Stats")]

        [Space(40)]
        public BuildingStatTypes.Base baseStats;
    }
}
