using UnityEngine;

namespace Units
{
    // Each unit needs a scriptable object to set its stats
    [CreateAssetMenu(fileName = "Unit", menuName = "New Unit/Basic")]
    public class BasicUnit : ScriptableObject
    {
        [Space(15)]
        [Header("Unit Base Stats")]
        public UnitStatTypes.Base baseStats;
    }
}
