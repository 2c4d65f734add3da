using UnityEngine;

/// <summary>
/// Holds the banana type the monkeys throw: 0 normal, 1 silver, 2 red. The attack-mode buttons
/// choose it.
/// </summary>
public class AttackMode : MonoBehaviour
{
    public int currentActiveBanana;

    // Called by the attack-mode buttons with the banana type of the button
    public void SetActiveBanana(int banana)
    {
        currentActiveBanana = banana;
    }
}
