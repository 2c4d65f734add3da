/*
 * Lets a placed building carry its base health, armor and attack.
 */
using UnityEngine;
using Buildings;

namespace Buildings.Player
{    
    public class PlayerBuilding : MonoBehaviour
    {
        public BuildingStatTypes.Base baseStats;
    }
}
