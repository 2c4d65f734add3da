/*
 * Defines the serializable base building stats (health, armor, attack) used by building assets and
 * placed buildings.
 */
using System;
using UnityEngine;

namespace Buildings
{
    public class BuildingStatTypes : MonoBehaviour
    {
        [Serializable]
        public class Base
        {
            public float health;
            public float armor;
            public float attack;
            
        }
    }
}
