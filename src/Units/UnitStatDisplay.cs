using UnityEngine;
using UnityEngine.UI;
using Normal.Realtime;

namespace Units
{
    /// <summary>
    /// Holds a unit's health and shows it on healthText. Every client applies the hits it sees;
    /// at zero or below the unit is removed for everyone, once per client.
    /// </summary>
    public class UnitStatDisplay : MonoBehaviour
    {
        // Callers reach the display through this reference, which points at the component itself
        public UnitStatDisplay instance;

        public float maxHealth;
        public float currentHealth;
        public Text healthText;

        private bool isDead;

        void Awake()
        {
            instance = this;

            // A unit set up without a current health starts at full health
            if (currentHealth == 0)
                currentHealth = maxHealth;

            UpdateHealthText();
        }

        public void TakeDamage(int damage)
        {
            if (isDead)
                return;

            currentHealth -= damage;
            UpdateHealthText();

            if (currentHealth <= 0)
            {
                isDead = true;
                RemoveUnit();
            }
        }

        private void UpdateHealthText()
        {
            if (healthText != null)
                healthText.text = currentHealth.ToString();
        }

        /// <summary>
        /// The unit is the object of the nearest RealtimeView at or above this display. Without one
        /// nothing is networked, so only this object is destroyed, and only here.
        /// </summary>
        private void RemoveUnit()
        {
            RealtimeView unit = GetComponentInParent<RealtimeView>();
            if (unit != null)
                Normal.Realtime.Realtime.Destroy(unit.gameObject);
            else
                Destroy(gameObject);
        }
    }
}
