/*
 * Holds a serializable array of unit assets that a building asset can list.
 */
using UnityEngine;
using Buildings;

namespace Buildings
{
    public class BuildingActions : MonoBehaviour
    {
        [System.Serializable]
        public class BuildingUnits
        {
            public Units.BasicUnit[] basicUnits;
        }
    }
}
