using UnityEngine;

/// <summary>
/// The pause menu of the scene loader. Without a menu object assigned, this object is the menu.
/// </summary>
public class PauseMenu : MonoBehaviour
{
    public GameObject menu;

    public void MenuOff()
    {
        if (menu != null)
            menu.SetActive(false);
        else
            gameObject.SetActive(false);
    }
}
