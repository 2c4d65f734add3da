using UnityEngine;
using Normal.Realtime;
using Normal.Examples.Cube_Player.Scripts;

/// <summary>
/// Flies a fireball in a straight line to the position it was given at launch. Only the client
/// that owns the fireball moves it; the others see its synced transform.
/// </summary>
public class ProjectileMove : MonoBehaviour
{
    public Vector3 target;                  // Target position to hit, set once by the dino
    public float speed = 15f;               // Units per second

    private RealtimeView _realtimeView;
    private bool arrived;

    void Awake()
    {
        _realtimeView = GetComponent<RealtimeView>();
    }

    // Update is called once per frame
    void Update()
    {
        if (arrived || !_realtimeView.isOwnedLocallySelf)
            return;

        transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);

        // On arrival the fireball is removed for everyone, which lets the dino fire again
        if (Vector3.Distance(transform.position, target) < 0.01f)
        {
            arrived = true;
            MonkeyPlayerManager.instance.DestroyUnit(gameObject);
        }
    }
}
