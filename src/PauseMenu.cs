using UnityEngine;

/// <summary>
/// The pause menu of the scene loader; turning it off hides this object.
/// </summary>
public class PauseMenu : MonoBehaviour
{
    public void MenuOff()
    {
        gameObject.SetActive(false);
    }
}
