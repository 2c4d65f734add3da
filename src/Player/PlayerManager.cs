/*
 * In Awake, stores itself as the static instance and gives every unit under playerUnits and every
 * building under playerBuildings the base stats that UnitHandler or BuildingHandler return for its
 * category name. The enemyUnits group is walked without being changed.
 */
using UnityEngine;
using Units;
using Units.Player;

namespace Player {
    public class PlayerManager : MonoBehaviour {
        public static PlayerManager instance;

        public Transform playerUnits;
        public Transform enemyUnits;
        public Transform playerBuildings;

        void Awake()
        {
          instance = this;

          SetBasicStats(playerUnits);
          SetBasicStats(enemyUnits);
          SetBasicStats(playerBuildings);
        }

        public void SetBasicStats(Transform type)
        {
          foreach(Transform t in type)
          {
            foreach(Transform u in t)
            {
              // Cuts the category's last letter and lower-cases the rest, so a category named
              // "Workers" gives "worker"; an empty name would throw.
              string unitName = t.name.Substring(0, t.name.Length - 1).ToLower();

              if(type == playerUnits)
              {
                u.GetComponent<PlayerUnit>().baseStats = UnitHandler.instance.GetBasicUnitStats(unitName);
              }
              else if(type == enemyUnits)
              {
              }
              else if(type == playerBuildings)
              {
                u.GetComponent<Buildings.Player.PlayerBuilding>().baseStats = Buildings.BuildingHandler.instance.GetBasicBuildingStats(unitName);
              }
            }
          }
        }
    }
}
