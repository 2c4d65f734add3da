/*
 * Moves a networked monkey king and runs the gathering or throwing job it was sent to do, but only
 * on the client that owns its RealtimeView. Callers first set an activity flag with SmashStones,
 * PickBananas, ChopTree or ThrowBananas, then call MoveUnit, which sets a NavMeshAgent destination
 * and raises forwardAnim. When Update sees the agent within 1 unit of its goal, it clears
 * forwardAnim and starts a repeating timer for each raised flag. Each tick moves 5 units of a
 * resource between a target manager and MonkeyPlayerManager. Moving again, or emptying the target,
 * cancels every running timer.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.AI;
using Normal.Realtime;
using static Units.UnitStatTypes;
using BananaTree;
using Monkey;
using StoneM;

namespace Normal.Examples.Cube_Player.Scripts
{
    [RequireComponent(typeof(NavMeshAgent))]
    [RequireComponent(typeof(Animator))]
    public class MonkeyKingPlayer : RealtimeComponent<MonkeyModel>
    {
        /// <summary>
        /// Read in Update and in collision handling so that only the owning client acts.
        /// </summary>
        private RealtimeView _realtimeView;

        private RealtimeTransform _realtimeTransform;
        private NavMeshAgent navAgent;

        public Base baseStats;

        public bool forwardAnim;

        public bool throwAnim;
        public bool pickAnim;
        public bool chopAnim;
        public bool smashAnim;
        private Animator animator;
        private int isWalkingHash;
        private int isThrowingHash;
        private int isPickingHash;
        private int isChoppingHash;
        private int isSmashingHash;
        
        public GameObject highlight;
        /// <summary>
        /// Scratch vector reused by MoveUnit to hold the (x, 0, z) offset added to each
        /// destination.
        /// </summary>
        Vector3 monkeyPositionThresholdVector;
        
        public GameObject crownBlue;
        public GameObject crownYellow;
        public GameObject crownGreen;
        public GameObject crownRed;

        public GameObject minimapIconBlue;
        public GameObject minimapIconYellow;
        public GameObject minimapIconGreen;
        public GameObject minimapIconRed;

        public AttackMode attackMode;
        public GameObject pickaxe;
        public GameObject axe;

        private int clientID;
        public bool isSelected = false;
        public bool shouldMove;

        /// <summary>
        /// The offset destination stored by MoveUnit; AttackDestination throws at this point.
        /// </summary>
        public Vector3 destination;
        public float xPositionThreshold;
        public float zPositionThreshold;
        public float speed = 35;

        MonkeyPlayerManager monkeyPlayerManager;
        public StoneManager stoneToWorkOn;
        public BananaTreeManager bananaToPick, treeToChop;
        public RedBananaTreeManager redBananaToPick, redTreeToChop;
        public SilverBananaTreeManager silverBananaToPick, silverTreeToChop;
        public bool normalTree, redTree, silverTree;

        private Vector3 _targetMovement;
        private Vector3 _movement;
        private Rigidbody _rigidbody;
        public GameObject monkeyInstance;

        void Awake()
        {
            _realtimeView = GetComponent<RealtimeView>();
            _realtimeTransform = GetComponent<RealtimeTransform>();
            monkeyPlayerManager = FindObjectOfType<MonkeyPlayerManager>();
            // Each pick/chop pair of fields holds the same object found here. The normalTree,
            // redTree and silverTree flags pick which pair Collect* and Update use.
            treeToChop = FindObjectOfType<BananaTreeManager>();
            bananaToPick = FindObjectOfType<BananaTreeManager>();
            redTreeToChop = FindObjectOfType<RedBananaTreeManager>();
            redBananaToPick = FindObjectOfType<RedBananaTreeManager>();
            silverTreeToChop = FindObjectOfType<SilverBananaTreeManager>();
            silverBananaToPick = FindObjectOfType<SilverBananaTreeManager>();
            attackMode = FindObjectOfType<AttackMode>();
            _rigidbody = GetComponent<Rigidbody>();
        }

        private void OnEnable()
        {
            navAgent = GetComponent<NavMeshAgent>();
            animator = GetComponent<Animator>();
            // Only isWalkingHash is read back, by GetBool in Update; the later SetBool calls pass
            // the parameter names as strings.
            isWalkingHash = Animator.StringToHash("isWalking");
            isThrowingHash = Animator.StringToHash("isThrowing");
            isPickingHash = Animator.StringToHash("isPicking");
            isChoppingHash = Animator.StringToHash("isChopping");
            isSmashingHash = Animator.StringToHash("isSmashing");
        }

        void Start() 
        {

        }

        void Update()
        {
            // Clients that do not own the unit skip animation and resource logic entirely.
            if (!_realtimeView.isOwnedLocallySelf)
                return;

            bool isWalking = animator.GetBool(isWalkingHash);

            // Arrival branch. forwardAnim is raised by MoveUnit and cleared here, so the
            // activities start once per move. They also need isWalking, which is set only after a
            // frame spent more than 1 unit away.
            if (navAgent.remainingDistance <= 1.0f)
            {
                if (forwardAnim)
                {
                    forwardAnim = false;
                    if (isWalking)
                    {
                        animator.SetBool("isWalking", false);
                        if (smashAnim)
                        {
                            animator.SetBool("isSmashing", true);
                            // First tick 1.7 s after arrival, then every 2.5 s, e.g. at 1.7, 4.2
                            // and 6.7 s. Each raised flag starts its own timer, so two flags run
                            // two timers.
                            InvokeRepeating("CollectStones", 1.7f, 2.5f);
                        }
                        if (pickAnim)
                        {
                            animator.SetBool("isPicking", true);
                            InvokeRepeating("CollectBananas", 1.7f, 2.5f);
                        }
                        if(chopAnim)
                        {
                            animator.SetBool("isChopping", true);
                            InvokeRepeating("CollectWood", 1.7f, 2.5f);
                        }
                        if(throwAnim)
                        {
                            animator.SetBool("isThrowing", true);
                            InvokeRepeating("AttackDestination", 1.7f, 2.5f);
                        }
                    }
                }
            }
            else
            {
                if (!forwardAnim)
                {
                    forwardAnim = true;
                }

                if (!isWalking)
                {
                    animator.SetBool("isWalking", true);
                }

                // While the agent is still travelling, every frame clears all activity animations
                // and cancels all timers. A started job therefore never survives a new move.
                animator.SetBool("isSmashing", false);
                animator.SetBool("isPicking", false);
                animator.SetBool("isChopping", false);
                animator.SetBool("isThrowing", false);
                CancelActivity();                   
            }

            // Counts are polled every frame, so the job stops in the frame after a tick empties
            // the target. This check reads stoneToWorkOn whenever smashAnim is set.
            if (smashAnim && stoneToWorkOn.count <= 0)
            {
                smashAnim = false;
                animator.SetBool("isSmashing", false);
                CancelActivity();
                pickaxe.SetActive(false);
            }

            if (chopAnim)
            {
                // Chopping stops once the tree of the kind being chopped reports no wood.
                if((normalTree && treeToChop.woodCount <= 0) || (redTree && redTreeToChop.woodCount <= 0) || (silverTree && silverTreeToChop.woodCount <= 0))
                {
                    chopAnim = false;
                    animator.SetBool("isChopping", false);
                    CancelActivity();
                    axe.SetActive(false);
                }
            }

            if (pickAnim)
            {
                // Picking stops once the tree of the kind being picked reports no bananas.
                if ((normalTree && bananaToPick.bananaCount <= 0) || (redTree && redBananaToPick.bananaCount <= 0) || (silverTree && silverBananaToPick.bananaCount <= 0))
                {
                    pickAnim = false;
                    animator.SetBool("isPicking", false);
                    CancelActivity();
                }
            }
        }

        public void MoveUnit(Vector3 destination, float xPositionThreshold, float zPositionThreshold)
        {
            // Ownership of the networked transform is requested before moving, so the local
            // position is the one that gets synced.
            _realtimeTransform.RequestOwnership();
            monkeyPositionThresholdVector.Set(xPositionThreshold, 0f, zPositionThreshold);
            // Example: destination (10, 0, 10) with thresholds 2 and -1 becomes (12, 0, 9). The y
            // coordinate is never shifted.
            destination+= monkeyPositionThresholdVector;
            this.destination = destination;
            navAgent.SetDestination(destination);
            // Copies the current position into the model and back to the transform before walking
            // starts.
            model.position = transform.position;
            _realtimeTransform.transform.position = model.position;
            // Arms the arrival branch in Update; without this no activity would start after the
            // move.
            forwardAnim = true;
        }

        /// <summary>
        /// Sets the flag read on arrival; call it before MoveUnit finishes. It also shows or hides
        /// the pickaxe.
        /// </summary>
        public void SmashStones(bool destinationIsStone)
        {
            if (destinationIsStone)
            {
                smashAnim = true;
                pickaxe.SetActive(true);
            }
            else
            {
                smashAnim = false;
                pickaxe.SetActive(false);
            }
        }
        /// <summary>
        /// Run by name from InvokeRepeating. Credits the player 5 stone and removes 5 from the
        /// current stone.
        /// </summary>
        public void CollectStones()
        {
            monkeyPlayerManager.IncreaseStone(5);
            stoneToWorkOn.DecreaseAvailableStones(5);
        }

        public void PickBananas(bool destinationIsBanana)
        {
            if(destinationIsBanana)
            {
                pickAnim = true;
            }
            else
            {
                pickAnim = false;
            }
        }

        /// <summary>
        /// Run by name from InvokeRepeating. The first raised flag, in the order normal, red,
        /// silver, picks the banana type. With no flag raised nothing is transferred.
        /// </summary>
        public void CollectBananas()
        {
            if(normalTree == true)
            {
                Debug.Log("collect normal bananas");
                monkeyPlayerManager.IncreaseBananas(5);
                bananaToPick.DecreaseAvailableBananas(5);
            }
            else if(redTree == true)
            {
                Debug.Log("collect red bananas");
                monkeyPlayerManager.IncreaseRedBananas(5);
                redBananaToPick.DecreaseAvailableBananas(5);
            }
            else if(silverTree == true)
            {
                Debug.Log("collect silver bananas");
                monkeyPlayerManager.IncreaseSilverBananas(5);
                silverBananaToPick.DecreaseAvailableBananas(5);
            }
        }

        public void ChopTree(bool destinationIsTree)
        {
            if(destinationIsTree)
            {
                chopAnim = true;
                axe.SetActive(true);
            }
            else
            {
                chopAnim = false;
                axe.SetActive(false);
            }
        }

        /// <summary>
        /// Run by name from InvokeRepeating. The player gets 5 wood before the tree kind is
        /// checked, so it is credited even when no kind flag is raised.
        /// </summary>
        public void CollectWood()
        {
            monkeyPlayerManager.IncreaseWood(5);

            if (normalTree == true)
            {
                Debug.Log("collect normal wood");
                treeToChop.DecreaseAvailableWood(5);
            }
            else if(redTree == true)
            {
                Debug.Log("collect red wood");
                redTreeToChop.DecreaseAvailableWood(5);
            }
            else if(silverTree == true)
            {
                Debug.Log("collect silver wood");
                silverTreeToChop.DecreaseAvailableWood(5);
            }
            
        }

        public void ThrowBananas(bool destinationIsEnemy)
        {
            if(destinationIsEnemy)
            {
                throwAnim = true;
            }
            else
            {
                throwAnim = false;
            }
        }

        public void AttackEnemy(Vector3 target)       
        {
            Debug.Log("Attack");              
            int currentBananaToThrow = attackMode.currentActiveBanana;
            // Spawn point is 1 unit ahead and 1.5 units up from the king. The banana type index
            // comes from AttackMode at the moment of the throw.
            monkeyPlayerManager.SpawnBanana(transform.position + (transform.forward * 1) + new Vector3(0, 1.5f, 0), transform.rotation, target, currentBananaToThrow);                        
            // Each throw costs 5 bananas, taken from the player's stock through the manager.
            monkeyPlayerManager.DecreaseBananas(5);
        }

        /// <summary>
        /// The repeating throw started on arrival. Invoke calls only methods without parameters,
        /// so this one throws at the point the king was sent to.
        /// </summary>
        public void AttackDestination()
        {
            AttackEnemy(destination);
        }

        public void CancelActivity()
        {
            // CancelInvoke with no arguments stops every Invoke timer on this component. Stopping
            // one job therefore also stops any other job running at the same time.
            CancelInvoke();
        }

        public void SetHighlight(bool val)
        {
            highlight.SetActive(val);
        }

        /// <summary>
        /// IDs 0 to 3 show the blue, yellow, green or red minimap icon; any other ID shows none.
        /// Icons are only ever turned on here, and the crown objects are not touched.
        /// </summary>
        public void SetTeamColor(int clientID)
        {
            if (clientID == 0)
                minimapIconBlue.SetActive(true);

            if (clientID == 1)
                minimapIconYellow.SetActive(true);

            if (clientID == 2)
                minimapIconGreen.SetActive(true);

            if (clientID == 3)
                minimapIconRed.SetActive(true);
        }

        public void OnCollisionEnter(Collision other)
        {
            if (!_realtimeView.isOwnedLocallySelf)
                return;

            // Only a collision with an object tagged "Fireball" removes the unit;
            // MonkeyPlayerManager does the removal.
            if (!other.gameObject.CompareTag("Fireball")) return;
            monkeyPlayerManager.DestroyUnit(gameObject);
        }

        private void OnDestroy()
        {
           
        }        
    }
}
