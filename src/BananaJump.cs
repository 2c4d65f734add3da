using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Normal.Examples.Cube_Player.Scripts;

public class BananaJump : MonoBehaviour
{
    public Vector3 target;                  // Target position to hit
    public float firingAngle = 45.0f;       // Firing angle
    public float gravity = 9.8f;
    public GameObject banana;
    public Collider collider;
    private bool alive=true;

    MonkeyPlayerManager monkeyPlayerManager;

    void Awake(){
    }


    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(SimulateProjectile());
        banana = gameObject;
        Physics.IgnoreLayerCollision(7,7);
        //Get script component

        monkeyPlayerManager = FindObjectOfType<MonkeyPlayerManager>();

    }

    IEnumerator SimulateProjectile()
    {
        // Wait until banana is instantiated
        yield return new WaitForSeconds(1f);

        // Calculate distance to target
        float target_Distance = Vector3.Distance(banana.transform.position, target);

        // Calculate the velocity needed to throw the object to the target at specified angle.
        float velocitySquared = target_Distance / (Mathf.Sin(2*firingAngle * Mathf.Deg2Rad) / gravity);
        float Vx = Mathf.Sqrt(velocitySquared) * Mathf.Cos(firingAngle * Mathf.Deg2Rad);
        float Vy = Mathf.Sqrt(velocitySquared) * Mathf.Sin(firingAngle * Mathf.Deg2Rad);

        // Calculate flight time.
        float flightDuration = target_Distance / Vx;

        // Run flight time
        float elapse_time = 0;
        while (elapse_time < flightDuration && alive)
        {
            banana.transform.Translate(0, (Vy - (gravity * elapse_time)) * Time.deltaTime, Vx * Time.deltaTime);
            elapse_time += Time.deltaTime; 
            yield return null;
        }

        if(alive){
            monkeyPlayerManager.DestroyUnit(this.gameObject);
        }
    }

    void OnTriggerEnter(Collider other){
        //when banana collides with ground
        if(other.gameObject.CompareTag("Ground")){
            monkeyPlayerManager.SpawnExplosion(gameObject.transform.position, gameObject.transform.rotation);
            monkeyPlayerManager.DestroyUnit(this.gameObject);
            alive = false;
        }

        if(other.gameObject.CompareTag("EnemyUnits")){
            monkeyPlayerManager.SpawnExplosion(gameObject.transform.position, gameObject.transform.rotation);
            monkeyPlayerManager.DestroyUnit(this.gameObject);
            alive=false;
            //damage the enemy unit
            other.GetComponent<DinoPlayer>().TakeDamage(50);
        }

        if(other.gameObject.CompareTag("PlayerUnits")){
            //if not the player's own unit
            if(!other.gameObject.GetComponent<MonkeyPlayer>().CheckOwnership()){
                monkeyPlayerManager.SpawnExplosion(gameObject.transform.position, gameObject.transform.rotation);
                monkeyPlayerManager.DestroyUnit(this.gameObject);
                alive=false;
            }
        }
    }
}
