using System;
using UnityEngine;

namespace Units
{
    public class UnitStatTypes : MonoBehaviour
    {
        [Serializable]
        public class Base
        {
            /// <summary>
            /// aggroRange is the radius of the enemy search and the farthest distance a target is
            /// still chased; atkRange + 1 is the attack and stopping distance; atkSpeed is the
            /// cooldown in seconds between attacks.
            /// </summary>
            public float aggroRange;
            public float atkRange;
            public float atkSpeed;
            
        }
    }
}
