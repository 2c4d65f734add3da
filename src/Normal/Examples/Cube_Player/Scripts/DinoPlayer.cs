using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using Normal.Realtime;
using Units;

namespace Normal.Examples.Cube_Player.Scripts
{
    /// <summary>
    /// Movement runs through the NavMeshAgent. The Animation component must also hold the IdleDino
    /// and RunDino clips.
    /// </summary>
    [RequireComponent(typeof(NavMeshAgent))]
    public class DinoPlayer : RealtimeComponent<Dino.DinoModel>
    {
        // VARIABLE DECLARATION

        private RealtimeView _realtimeView; //Realtime view to sync
        private RealtimeTransform _realtimeTransform; //Realtime transform to sync
        private NavMeshAgent navAgent;

        // Info related to this unit stats
        public UnitStatTypes.Base baseStats; 

        //These variables are used to detect enemy units when aggro
        Collider[] rangeColliders;
        private Transform aggroTarget;
        private UnitStatDisplay aggroUnit;
        private bool hasAggro;

        // Used for calculating distance between aggroTarget and this player
        private float distance;

        // Used for cooling down attack speed
        private float atkCooldown;

        private bool isWalking;

        //Used for displaying/updating HP values
        public Animator animator;
        public int isWalkingHash;
        public bool forwardAnim;
        public GameObject unitStatDisplay;

        //Used to play animations
        private Animation _animation;

        //Used to handle player controller, making the player move to mouse position with left mouse button
        public Transform target;
        public float speed = 5.0f;
        private Quaternion targetRotation = Quaternion.identity;
        public float rotateSpeed = 100.0f;

        // Store current fireball to be checked if we can fire again
        private GameObject fireballInstance;
        private bool fireballActive;

        // Get references to navmeshagent and animation
        void OnEnable()
        {
            navAgent = GetComponent<NavMeshAgent>();
            _animation = GetComponent<Animation>();
        }
        
        /// <summary>
        /// UnitHandler.instance must already be set here, because the "warrior" stats are fetched
        /// in this Awake.
        /// </summary>
        void Awake()
        {
            // Get Realtime objects for syncing
            _realtimeView = GetComponent<RealtimeView>();
            _realtimeTransform = GetComponent<RealtimeTransform>();

            // Initialize player unit stats
            baseStats = UnitHandler.instance.GetBasicUnitStats("warrior");
        }

        // ============================================================

        void Start()
        {
            // On spawn play idle animation
            _animation.Play("IdleDino");
        }

        // ============================
        // On every frame update stuff:

        void Update()
        {
            // Decrease cooldown timer every frame by seconds since last frame
            atkCooldown -= Time.deltaTime;

            // The cooldown keeps falling below zero while the dino has no target, so the first
            // attack after gaining aggro fires at once.
            if (!hasAggro) // If this unit doesnt have an aggro target then check for enemy targets in range
            { 
                CheckForEnemyTargets(); 
            }
            else // If it has an aggro target then rotate to it, move to it, and attack it
            {
                transform.LookAt(aggroTarget);
                // Must run before Attack, because it refreshes distance, which Attack reads.
                MoveToAggroTarget();
                Attack();
            }

            // Check if our fireball got destroyed if it did we can fire again
            if (fireballInstance == null)
            {
                // A destroyed Unity object compares equal to null, so this frees the single
                // fireball slot once the projectile is gone.
                fireballActive = false;
            }
        }

        // ============================
        // Untility methods:

        // This method checks for players within aggro range and if there is a player
        // then aggro it
        private void CheckForEnemyTargets()
        {
            // Get colliders within aggro range
            rangeColliders = Physics.OverlapSphere(transform.position, baseStats.aggroRange);
            // Takes the first matching collider in OverlapSphere order, not the nearest one. The
            // layer test needs pUnitLayer to hold exactly one layer: a unit on layer 8 gives 1 <<
            // 8 = 256, which must equal the mask value.
            int i = 0;
            // Loop through those colliders in range 
            while (i < rangeColliders.Length)
            {
                // Check and see if the collider is a player collider 
                if (1 << rangeColliders[i].gameObject.layer == UnitHandler.instance.pUnitLayer.value) 
                {
                    // Get the aggro target game object, stats and raise hasAggro
                    aggroTarget = rangeColliders[i].gameObject.transform;
                    aggroUnit = aggroTarget.gameObject.GetComponentInChildren<UnitStatDisplay>();
                    hasAggro = true;
                    return;

                }
                i++;
            }
        }

        // This method attacks the aggro target if within attack range
        private void Attack()
        {
            // If the aggrotarget isn't null and the player isnt within attack range then stop
            // Also if cooldown is not finished then we cant fire yet
            if (atkCooldown <= 0 && distance <= baseStats.atkRange + 1)
            {
                // Uses atkRange + 1, the same value as the stopping distance set in
                // MoveToAggroTarget, so the dino stops where it can fire.
                if (aggroTarget == null)
                {
                    Debug.Log("NULL");
                    hasAggro = false;
                }

                // Spawns the fireball 1 unit ahead and 1.5 up, turned -90 degrees from the dino's
                // facing. The projectile gets the target position as a Vector3 value taken in this
                // frame.
                if (aggroTarget != null) 
                {
                    // Attack by creating a projectile that will target this aggrotarget
                    if (!fireballActive)
                    {
                        // Instantiate our fireball
                        fireballInstance = MonkeyPlayerManager.instance.SpawnFireball(transform.position + transform.forward * 1.0f + new Vector3(0, 1.5f, 0), transform.rotation * Quaternion.Euler(0, -90, 0));
                        // Keep track of what our target is
                        fireballInstance.GetComponent<ProjectileMove>().target = aggroTarget.position;

                        // Raise fireball active since we spawned one
                        fireballActive = true;
                    }

                    // Dino has attacked so it cannot move yet
                    _animation.Stop("IdleDino");
                    // The cooldown restarts even when a fireball is still in flight and no new one
                    // was spawned.
                    atkCooldown = baseStats.atkSpeed;
                }
            }
        }

        // Move to the aggrotarget
        private void MoveToAggroTarget()
        {
            // If the agrrotarget is null then stop moving
            if (aggroTarget == null)
            {
                // The dino stops by sending the agent to its own position. Ownership is requested
                // so the stop is synced. Only a destroyed target drops aggro.
                navAgent.SetDestination(transform.position);
                _realtimeTransform.RequestOwnership(); // Request for syncing this unit
                _realtimeView.RequestOwnership(); //Request for syncing this unit
                _animation.Stop("RunDino"); // Stop the running animation

                // Drop aggro
                hasAggro = false;
                return;
            }

            // Check the distance between us and our aggro target
            distance = Vector3.Distance(aggroTarget.position, transform.position);

            // Sync the aggro target position on the model and set the "in combat" range
            model.position = aggroTarget.position;
            // For example, atkRange 3 makes the agent stop 4 units from the target.
            navAgent.stoppingDistance = baseStats.atkRange + 1;

            // If the distance betwenn us and our aggro target is less than our aggro range
            // and greater than our atkrange then move
            if (distance <= baseStats.aggroRange && !(distance <= navAgent.stoppingDistance))
            {
                // The dino moves only between the stopping distance and aggroRange. Beyond
                // aggroRange it idles but keeps its target.
                _realtimeTransform.RequestOwnership(); //Request for syncing this unit
                _realtimeView.RequestOwnership(); //Request for syncing this unit
                // Set destination to the position of our aggrotarget
                navAgent.SetDestination(aggroTarget.position);


                _realtimeTransform.RequestOwnership(); //Request for syncing this unit
                _realtimeView.RequestOwnership(); //Request for syncing this unit
                // Play moving animation
                _animation.Play("RunDino");
            } 
            else
            {
                _animation.Stop("RunDino"); // Stop the running animation
                _realtimeTransform.RequestOwnership(); //Request for syncing this unit
                _realtimeView.RequestOwnership(); //Request for syncing this unit
                _animation.Play("IdleDino"); // Play the idle animation

            }
        }

        //Used if this character has a mesh with walking animations. This script enables animations to be played back if the agent is moving//
        private void walk()
        {
            // The walking flag clears within 1 unit of the destination and is set again only when
            // farther away. Reading it first means the animator is written only when the value
            // changes.
            isWalking = animator.GetBool(isWalkingHash);
            if(navAgent.remainingDistance <= 1.0f)
            {
                if(isWalking)
                {
                    animator.SetBool(isWalkingHash, false);
                }
            }
            else if(!isWalking)
            {
                animator.SetBool(isWalkingHash, true);
            }
        }

        // This used the display script function to tak the damage within any collider that can hit it
        public void TakeDamage(int damage)
        {
            // Damage goes to the UnitStatDisplay on the assigned object, so unitStatDisplay must
            // be set.
            unitStatDisplay.GetComponent<UnitStatDisplay>().instance.TakeDamage(damage); // Grab display script from prefab
        }

        // Take damage when hit by bananas
        public void OnCollisionEnter(Collision other)
        {
            Debug.Log(this.gameObject.GetInstanceID().ToString() + "collided");
            // The tags exclude each other, so one collision deals 10, 20 or 50 damage.
            if (other.gameObject.CompareTag("BananaNormal"))
            {
                unitStatDisplay.GetComponent<UnitStatDisplay>().instance.TakeDamage(10);
            }
            if (other.gameObject.CompareTag("BananaSilver"))
            {
                unitStatDisplay.GetComponent<UnitStatDisplay>().instance.TakeDamage(20);
            }
            if (other.gameObject.CompareTag("BananaRed"))
            {
                unitStatDisplay.GetComponent<UnitStatDisplay>().instance.TakeDamage(50);
            }
        }

        
        //Changes the player cursor display//
        private void OnMouseEnter()
        {   
            // Skipped while the pointer is over UI, so hovering a panel above the dino keeps the
            // current cursor.
            if (!EventSystem.current.IsPointerOverGameObject())
            {
                CursorManager.Instance.SetCursorType(CursorManager.CursorType.ATTACK);

            }
        }

        private void OnMouseOver()
        {
            if(ReferenceEquals(gameObject, null))
            {
                CursorManager.Instance.SetCursorType(CursorManager.CursorType.CURSOR);
            }
        }

        private void OnMouseExit()
        {
            CursorManager.Instance.SetCursorType(CursorManager.CursorType.CURSOR);
        }
    }
}
