using UnityEngine;

namespace Units
{
    // Each unit needs a scriptable object to set stats, unit prefab etc for each unit
    [CreateAssetMenu(fileName = "Unit", menuName = "New Unit/Basic")]
    public class BasicUnit : ScriptableObject
    {
        /// <summary>
        /// Hides the inherited Object.name. Code reading name through an Object reference still
        /// gets the asset name.
        /// </summary>
        [Space(15)]
        [Header("Unit Settings")]
        public new string name;
        public GameObject unitPrefab;

        [Space(15)]
        [Header("Unit Base Stats")]

        [Space(40)]
        public UnitStatTypes.Base baseStats;
    }
}
