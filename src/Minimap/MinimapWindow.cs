/*
 * Keeps the last woken minimap in a static field so the static toggle can flip its object on or
 * off from anywhere.
 */
using UnityEngine;

namespace Minimap
{
    public class MinimapWindow : MonoBehaviour
    {
        static MinimapWindow instance;

        private void Awake() 
        {
            instance = this;
        }

        public static void ShowOrHide()
        {
            if(instance.gameObject.active)
            {
                instance.gameObject.SetActive(false);
            } else 
            {
                instance.gameObject.SetActive(true);
            }
        }

    }
}
