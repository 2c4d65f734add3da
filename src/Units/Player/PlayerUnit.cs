/*
 * Carries a set of base stats (aggro range, attack range, attack speed) on a scene object.
 */
using UnityEngine;
using Units;

namespace Units.Player
{    
    public class PlayerUnit : MonoBehaviour
    {
        public UnitStatTypes.Base baseStats;
    }
}
