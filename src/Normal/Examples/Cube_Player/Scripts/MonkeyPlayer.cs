/*
 * Runs one networked monkey unit on Normal Realtime. Its activity and health live in a synced
 * MonkeyModel, and every client turns those flags into legacy Animation clips in Update. Commands
 * come through MoveUnit and through the PickBananas, ChopTree, SmashStones and ThrowBananas
 * toggles, which set local intent flags; when the NavMeshAgent is almost at its destination,
 * Update commits the winning intent to the model. On the owning client a work state starts a
 * repeating Invoke that credits MonkeyPlayerManager and drains the target, and Update ends the
 * work when the target runs dry. Combat uses aggroTarget, a cooldown and
 * MonkeyPlayerManager.SpawnBanana, and removal follows the model's isDestroyed flag.
 */
using UnityEngine;
using Normal.Realtime;
using UnityEngine.AI;
using Monkey;
using TMPro; 
using Units;
using System;

namespace Normal.Examples.Cube_Player.Scripts
{
    /// <summary>
    /// Unity adds an Animator with this component, but the clips played below go through the legacy
    /// Animation component that OnEnable fetches.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class MonkeyPlayer : RealtimeComponent<MonkeyModel>
    {
        /// <summary>
        /// Its isOwnedLocallySelf check restricts resource collection, banana throwing, unit
        /// removal and the depletion checks to the owning client.
        /// </summary>
        private RealtimeView _realtimeView;
        /// <summary>
        /// Supplies ownerIDInHierarchy for the team colour, the ownership request in MoveUnit, and
        /// the ownership test in CheckOwnership and AttackEnemy.
        /// </summary>
        private RealtimeTransform _realtimeTransform;
       
        /// <summary>
        /// Update reads remainingDistance here to decide when the unit has arrived.
        /// </summary>
        public NavMeshAgent navAgent;

        /// <summary>
        /// Awake fills this from UnitHandler with the "king" or "warrior" entry, depending on the
        /// tag.
        /// </summary>
        public UnitStatTypes.Base baseStats;
        
        /// <summary>
        /// These intent flags are local and not synced. On arrival Update commits at most one of
        /// them to the model, in the order smash, pick, chop, throw.
        /// </summary>
        public bool forwardAnim = false;
        public bool throwAnim = false;
        public bool pickAnim = false;
        public bool chopAnim = false;
        public bool smashAnim = false;

        Animator animator;
        int isWalkingHash;
        int isThrowingHash;
        int isPickingHash;
        int isChoppingHash;
        int isSmashingHash;
        private bool isWalking = false;

        public GameObject highlight;

        /// <summary>
        /// Scratch vector reused by MoveUnit to hold the x/z offset added to a destination; its y
        /// stays 0.
        /// </summary>
        private Vector3 monkeyPositionThresholdVector;
        private Vector3 warpTest;

        //Team Cap Object(s)
        public GameObject capTeamBlue;
        public GameObject capTeamYellow;
        public GameObject capTeamGreen;
        public GameObject capTeamRed;

        //Team Helmet Object(s)
        public GameObject helmetBlue;
        public GameObject helmetYellow;
        public GameObject helmetGreen;
        public GameObject helmetRed;

        //Team Crown Object(s)
        public GameObject crownBlue;
        public GameObject crownYellow;
        public GameObject crownGreen;
        public GameObject crownRed;

        //MiniMap Icon Object(s)
        public GameObject minimapIconBlue;
        public GameObject minimapIconYellow;
        public GameObject minimapIconGreen;
        public GameObject minimapIconRed;

        //Tool Object(s)
        public GameObject pickaxe;
        public GameObject axe;

        /// <summary>
        /// Copy of the owner ID taken in Start; SetTeamColor's parameter of the same name hides it
        /// inside that method.
        /// </summary>
        private int clientID;


        public bool isSelected = false;
        public bool shouldMove = false;
        /// <summary>
        /// Within MoveUnit the parameters of the same names hide these three fields, so MoveUnit
        /// leaves them unchanged.
        /// </summary>
        public Vector3 destination;
        public float xPositionThreshold = 0f;
        public float zPositionThreshold = 0f;

        private MonkeyPlayerManager monkeyPlayerManager;
        /// <summary>
        /// Awake points this and the tree references below at whatever instance FindObjectOfType
        /// returns first; because they are public, other code can set a specific target.
        /// </summary>
        public StoneM.StoneManager stoneToWorkOn;

        public BananaTree.BananaTreeManager bananaToPick;
        public BananaTree.BananaTreeManager treeToChop;

        public BananaTree.RedBananaTreeManager redBananaToPick;
        public BananaTree.RedBananaTreeManager redTreeToChop;

        public BananaTree.SilverBananaTreeManager silverBananaToPick;
        public BananaTree.SilverBananaTreeManager silverTreeToChop;

        /// <summary>
        /// These select which tree reference the pick and chop paths use. The Collect methods test
        /// them in the order normal, red, silver, while Update's depletion checks test each one
        /// separately.
        /// </summary>
        public bool normalTree;
        public bool redTree;
        public bool silverTree;

        private Vector3 monkeyDestination;
        private Vector3 _targetMovement;
        private Vector3 _movement;
        private Rigidbody _rigidbody;

        public bool stopped = true;
        public GameObject monkeyInstance;

        public float speed = 35f;

        private Animation _animation;

        /// <summary>
        /// While this is set and the unit is alive, Update keeps the unit in throw mode and attacks
        /// once the agent is within 0.25 of its destination.
        /// </summary>
        public Transform aggroTarget;
        public bool hasAggro;

        /// <summary>
        /// Counts down by deltaTime every frame and is reset to 1.5 after each throw attempt. It
        /// starts at 0, so the first attack is not delayed.
        /// </summary>
        private float atkCooldown;
        private float distance;

        public GameObject unitStatDisplay;

        public bool walkingTowardsEnemy = false;

        /// <summary>
        /// Record which clip this instance has started, so Update calls Play or Stop only when a
        /// model flag changes rather than every frame.
        /// </summary>
        public bool triggerRunAnimation;
        public bool triggerPickAnimation;
        public bool triggerThrowAnimation;
        public bool triggerChopAnimation;
        public bool triggerSmashAnimation;
        public bool triggerIdleAnimation;

        public bool alive;

        /// <summary>
        /// Its currentActiveBanana value picks the banana kind in AttackEnemy: 0 normal, 1 silver,
        /// 2 red.
        /// </summary>
        public AttackMode attackMode;
        public float currentHealth;

        private void Awake() {
            _realtimeView = GetComponent<RealtimeView>();
            _realtimeTransform = GetComponent<RealtimeTransform>();

            // The "MonkeyKing" tag also raises every collection to 30 per tick and swaps the team
            // cap for a crown.
            if(this.tag == "MonkeyKing")
                baseStats = UnitHandler.instance.GetBasicUnitStats("king");
            else 
                baseStats = UnitHandler.instance.GetBasicUnitStats("warrior");

            // FindObjectOfType returns the first active MonkeyPlayerManager, so every monkey
            // shares one manager for resources and spawning.
            monkeyPlayerManager = FindObjectOfType<MonkeyPlayerManager>();

            treeToChop = FindObjectOfType<BananaTree.BananaTreeManager>();
            bananaToPick = FindObjectOfType<BananaTree.BananaTreeManager>();

            redTreeToChop = FindObjectOfType<BananaTree.RedBananaTreeManager>();
            redBananaToPick = FindObjectOfType<BananaTree.RedBananaTreeManager>();

            silverTreeToChop = FindObjectOfType<BananaTree.SilverBananaTreeManager>();
            silverBananaToPick = FindObjectOfType<BananaTree.SilverBananaTreeManager>();

            attackMode = FindObjectOfType<AttackMode>();

            _rigidbody = GetComponent<Rigidbody>();
            
            triggerRunAnimation = false;
            triggerPickAnimation = false;
            triggerThrowAnimation = false;
            triggerChopAnimation = false;
            triggerSmashAnimation = false;
            triggerIdleAnimation = false;

            alive = true;
        }

        private void OnEnable() {
            animator = GetComponent<Animator>();

            isWalkingHash = Animator.StringToHash("isWalking");

            _animation = GetComponent<Animation>();
        }

        /// <summary>
        /// Team visuals come from the transform's owner ID, so they show the client that owned the
        /// unit when it started.
        /// </summary>
        private void Start() {
            SetTeamColor(_realtimeTransform.ownerIDInHierarchy);
            clientID = _realtimeTransform.ownerIDInHierarchy;
            // triggerIdleAnimation stays false here, so if model.isIdling is already true, the
            // first Update plays IdleMonkey again.
            _animation.Play("IdleMonkey");
            
            triggerRunAnimation = false;
            triggerPickAnimation = false;
            triggerThrowAnimation = false;
            triggerChopAnimation = false;
            triggerSmashAnimation = false;
            triggerIdleAnimation = false;

            GetComponent<NavMeshAgent>().enabled = true;
        }
        
        /// <summary>
        /// Update runs in stages: the death check, arrival handling, mapping model flags to clips,
        /// the attack step, and finally the depletion checks, which only the owner reaches.
        /// </summary>
        private void Update() {
            // Death is read from the synced model flag, and the owning client tears the unit down
            // for everyone, so the team's worker count falls once. Clearing alive first makes
            // DestroyMonkey run once, even though isDestroyed stays true.
            if(alive && model.isDestroyed && _realtimeView.isOwnedLocallySelf) {
                alive = false;
                monkeyPlayerManager.DestroyMonkey(this.gameObject, model.isClient);
            } 

            // Zero is excluded because an agent with no path or at rest reports 0. Example: 0.3
            // units left commits a state, and the block repeats every frame while the distance
            // stays in this band.
            if(alive && navAgent.remainingDistance <= 0.4 && navAgent.remainingDistance > 0)
            {

                model.isWalking = false;
                // Each branch leaves exactly one model flag true, so only one work clip can be
                // active after arrival.
                if(smashAnim)
                {
                    model.isSmashing = true;
                    model.isWalking = false;
                    model.isPicking = false;
                    model.isChopping = false;
                    model.isThrowing = false;
                    model.isIdling = false;
                }
                else if (pickAnim)
                {
                    model.isSmashing = false;
                    model.isWalking = false;
                    model.isPicking = true;
                    model.isChopping = false;
                    model.isThrowing = false;
                    model.isIdling = false;
                }
                else if (chopAnim)
                {
                    model.isSmashing = false;
                    model.isWalking = false;
                    model.isPicking = false;
                    model.isChopping = true;
                    model.isThrowing = false;
                    model.isIdling = false;
                    
                }
                else if (throwAnim)
                {
                    model.isSmashing = false;
                    model.isWalking = false;
                    model.isPicking = false;
                    model.isChopping = false;
                    model.isThrowing = true;
                    model.isIdling = false;
                }
                else 
                {
                    model.isSmashing = false;
                    model.isWalking = false;
                    model.isPicking = false;
                    model.isChopping = false;
                    model.isThrowing = false;
                    model.isIdling = true;
                }
            }

            // All six clip blocks follow one pattern: Play once when the model flag turns on, Stop
            // once when it turns off.
            if(model.isIdling)
            {
                if(!triggerIdleAnimation)
                {
                    _animation.Play("IdleMonkey");
                    triggerIdleAnimation = true;
                }
            }
            else 
            {
                if(triggerIdleAnimation)
                {
                    _animation.Stop("IdleMonkey");
                    triggerIdleAnimation = false;
                }
            }


            //Start Walking animation
            if (model.isWalking)
            {
                if(!triggerRunAnimation) 
                {
                    _animation.Play("RunMonkey");
                    triggerRunAnimation = true;
                }
            }
            else {
                if(triggerRunAnimation)
                {
                    _animation.Stop("RunMonkey");
                    triggerRunAnimation = false;
                }
            }

            //Start Throwing animation
            if (model.isThrowing)
            {
                if(!triggerThrowAnimation) 
                {
                    _animation.Play("ThrowMonkey");
                    triggerThrowAnimation = true;
                }
            }
            else 
            {
                if(triggerThrowAnimation)
                {
                    _animation.Stop("ThrowMonkey");
                    triggerThrowAnimation = false;
                }
            }

            //Start Picking Animation
            if (model.isPicking)
            {   
                if(!triggerPickAnimation) 
                {
                    // CancelInvoke stops every pending invoke on this component, so a chop or
                    // smash loop cannot keep running next to the new pick loop.
                    CancelInvoke();
                    _animation.Play("PickBananaMonkey");
                    triggerPickAnimation = true;
                    // The first call comes after 1.7 s, then one every 2.5 s. Ten seconds of
                    // picking gives calls at 1.7, 4.2, 6.7 and 9.2: 4 bananas for a warrior, 120
                    // for a king.
                    if (_realtimeView.isOwnedLocallySelf) InvokeRepeating("CollectBananas", 1.7f, 2.5f);
                }
            }
            else {
                if(triggerPickAnimation)
                {
                    _animation.Stop("PickBananaMonkey");
                    triggerPickAnimation = false;
                    // Dropping the model flag is the only place besides the depletion checks where
                    // Update ends the collection loop.
                    CancelInvoke();
                }
            }

            //Start Chopping Animation
            if (model.isChopping)
            {   
                if(!triggerChopAnimation) 
                {
                    CancelInvoke();
                    _animation.Play("ChopTreeMonkey");
                    triggerChopAnimation = true;
                    // Wood collection follows the same timing as picking.
                    if (_realtimeView.isOwnedLocallySelf) InvokeRepeating("CollectWood", 1.7f, 2.5f);
                }
            }
            else {
                if(triggerChopAnimation)
                {
                    _animation.Stop("ChopTreeMonkey");
                    triggerChopAnimation = false;
                    CancelInvoke();
                }
            }

            //Start Smashing Animation
            if (model.isSmashing)
            {   
                if(!triggerSmashAnimation) 
                {
                    CancelInvoke();
                    _animation.Play("SmashStoneMonkey");
                    triggerSmashAnimation = true;
                    // Stone collection follows the same timing as picking.
                    if (_realtimeView.isOwnedLocallySelf) InvokeRepeating("CollectStones", 1.7f, 2.5f);
                }
            }
            else {
                if(triggerSmashAnimation)
                {
                    _animation.Stop("SmashStoneMonkey");
                    triggerSmashAnimation = false;
                    CancelInvoke();
                }
            }

   

            atkCooldown -= Time.deltaTime;

            // Having a target forces throw intent every frame. The 0.25 attack range is tighter
            // than the 0.4 arrival band and includes 0, so a unit standing still can attack.
            if(aggroTarget != null && alive) {
                if(!throwAnim) {
                    ThrowBananas(true);
                }
                
                if(navAgent != null && navAgent.remainingDistance < 0.25) {
                    transform.LookAt(aggroTarget);
                    AttackEnemy(aggroTarget.gameObject.transform.position);
                }
            } else {
                // Losing the target clears throw mode and sets isIdling directly, leaving the
                // other model flags as they were.
                if(throwAnim) {
                    ThrowBananas(false);
                    model.isIdling = true;
                }
            }
            
            // From here on only the owner runs, so only the owner decides when a target is used
            // up.
            if (_realtimeView.isOwnedLocallySelf == false) return;

            if(smashAnim) {
                // A count of zero or less ends the work: the intent and model flag are cleared,
                // the collection loop stops and the pickaxe is hidden.
                if (stoneToWorkOn.count <= 0)
                    {
                        smashAnim = false;
                        model.isSmashing = false;
                        model.isIdling = true;
                        CancelInvoke();
                        pickaxe.SetActive(false);
                        return;
                    }
            } else if (chopAnim) {
                // The three checks are separate ifs, and only the silver check returns.
                if(normalTree && treeToChop.woodCount <= 0)
                {
                    chopAnim = false;
                    model.isChopping = false;
                    model.isIdling = true;
                    CancelInvoke();
                    axe.SetActive(false);
                }

                if(redTree && redTreeToChop.woodCount <= 0)
                {
                    chopAnim = false;
                    model.isChopping = false;
                    model.isIdling = true;
                    CancelInvoke();
                    axe.SetActive(false);
                }

                if(silverTree && silverTreeToChop.woodCount <= 0)
                {
                    chopAnim = false;
                    model.isChopping = false;
                    model.isIdling = true;
                    CancelInvoke();
                    axe.SetActive(false);
                    return;
                }
            } else if (pickAnim) {
                // Picking has no tool object to hide, so these blocks only clear the state and
                // stop the loop.
                if(normalTree && bananaToPick.bananaCount <= 0)
                {
                    pickAnim = false;
                    model.isPicking = false;
                    model.isIdling = true;
                    CancelInvoke();
                }

                if(redTree && redBananaToPick.bananaCount <= 0)
                {
                    pickAnim = false;
                    model.isPicking = false;
                    model.isIdling = true;
                    CancelInvoke();
                }

                if(silverTree && silverBananaToPick.bananaCount <= 0)
                {
                    pickAnim = false;
                    model.isPicking = false;
                    model.isIdling = true;
                    CancelInvoke();
                }
            }
        
        }

        /// <summary>
        /// Requests transform ownership first so this client can drive the unit. Example:
        /// destination (10,0,5) with thresholds 1.5 and -1 sends the agent to (11.5,0,4).
        /// </summary>
        public void MoveUnit(Vector3 destination, float xPositionThreshold, float zPositionThreshold) 
        {
            _realtimeTransform.RequestOwnership();

            monkeyPositionThresholdVector.Set(xPositionThreshold, 0.0f, zPositionThreshold);
            
            destination = destination + monkeyPositionThresholdVector;

            navAgent.SetDestination(destination);

            // Writes the current position into the model and then back onto the transform, so the
            // unit stays where it is.
            model.position = transform.position;

            _realtimeTransform.transform.position = model.position;

            // Clearing the work flags makes Update stop the clips and collection loops. The local
            // intent flags stay set, so the chosen activity resumes on arrival.
            model.isWalking = true;
            model.isSmashing = false; 
            model.isThrowing = false; 
            model.isPicking = false; 
            model.isChopping = false; 
            model.isIdling = false;
        }

        /// <summary>
        /// Passing true only arms the intent and shows the pickaxe; Update sets isSmashing later,
        /// when the unit arrives.
        /// </summary>
        public void SmashStones(bool destinationIsStone) 
        {
            if(destinationIsStone == true)
            {
                smashAnim = true;
                pickaxe.SetActive(true);
            }
            else 
            {
                smashAnim = false;
                model.isSmashing = false;
                pickaxe.SetActive(false);
            }
        }

        /// <summary>
        /// Called by name through InvokeRepeating, so renaming this method would leave the loop
        /// unable to find it.
        /// </summary>
        public void CollectStones() {
            Debug.Log("Collect Stone Method Invoked");
            if(this.tag == "MonkeyKing")
            {
                monkeyPlayerManager.IncreaseStone(30);
                stoneToWorkOn.DecreaseAvailableStones(30);
            }
            else
            {
                monkeyPlayerManager.IncreaseStone(1);
                stoneToWorkOn.DecreaseAvailableStones(1);

            }
        }

        /// <summary>
        /// Passing true only sets the intent; Update sets the model flag on arrival.
        /// </summary>
        public void PickBananas(bool destinationIsBanana) 
        {
            if(destinationIsBanana == true)
            {
                pickAnim = true;
            }
            else
            {
                pickAnim = false;
                model.isPicking = false;
            }
        }

        /// <summary>
        /// The tree kind is chosen in the order normal, red, silver. If none of the three flags is
        /// set, the call does nothing.
        /// </summary>
        public void CollectBananas() {
            Debug.Log("Collect Bananas Method Invoked");
            if(this.tag == "MonkeyKing")
            {
                if(normalTree)
                {
                    monkeyPlayerManager.IncreaseBananas(30);
                    bananaToPick.DecreaseAvailableBananas(30);
                }
                else if(redTree)
                {
                    monkeyPlayerManager.IncreaseRedBananas(30);
                    redBananaToPick.DecreaseAvailableBananas(30);
                }
                else if (silverTree)
                {
                    monkeyPlayerManager.IncreaseSilverBananas(30);
                    silverBananaToPick.DecreaseAvailableBananas(30);
                }
            }
            else
            {
                if(normalTree)
                {
                    monkeyPlayerManager.IncreaseBananas(1);
                    bananaToPick.DecreaseAvailableBananas(1);
                }
                else if(redTree)
                {
                    monkeyPlayerManager.IncreaseRedBananas(1);
                    redBananaToPick.DecreaseAvailableBananas(1);
                }
                else if (silverTree)
                {
                    monkeyPlayerManager.IncreaseSilverBananas(1);
                    silverBananaToPick.DecreaseAvailableBananas(1);
                }
            }
        }

        /// <summary>
        /// Passing true arms the chop intent and shows the axe; Update sets isChopping later, when
        /// the unit arrives.
        /// </summary>
        public void ChopTree(bool destinationIsTree) 
        {
            if(destinationIsTree == true)
            {
                chopAnim = true;
                axe.SetActive(true);
            }
            else
            {
                chopAnim = false;
                model.isChopping = false;
                axe.SetActive(false);
            }
        }

        /// <summary>
        /// Wood is credited to the manager before the tree kind is checked, so it is added even
        /// when no tree flag is set.
        /// </summary>
        public void CollectWood() {
            Debug.Log("CollectWood Method Invoked");
            Debug.Log("CollectWood");
            if(this.tag == "MonkeyKing")
            {
                Debug.Log("MonkeyKingEnter");
                monkeyPlayerManager.IncreaseWood(30);

                if(normalTree)
                {
                    treeToChop.DecreaseAvailableWood(30);
                }
                else if(redTree)
                {
                    redTreeToChop.DecreaseAvailableWood(30);
                }
                else if (silverTree)
                {
                    silverTreeToChop.DecreaseAvailableWood(30);
                }
            }
            else
            {
                Debug.Log("MonkeyNormalEnter");
                monkeyPlayerManager.IncreaseWood(1);

                if(normalTree)
                {
                    treeToChop.DecreaseAvailableWood(1);
                }
                else if(redTree)
                {
                    redTreeToChop.DecreaseAvailableWood(1);
                }
                else if (silverTree)
                {
                    silverTreeToChop.DecreaseAvailableWood(1);
                }
            }
        }

        /// <summary>
        /// Passing true arms throwAnim, which the arrival block turns into isThrowing unless a work
        /// intent is set, since those come first.
        /// </summary>
        public void ThrowBananas(bool destinationIsEnemy) {
            if(destinationIsEnemy == true)
            {
                throwAnim = true;
            }
            else
            {
                throwAnim = false;
                model.isThrowing = false;
            }
        }

        /// <summary>
        /// On clients that don't own the transform, the agent is pinned to its current position.
        /// </summary>
        public void AttackEnemy(Vector3 target) {
            if(navAgent != null && _realtimeTransform.isOwnedLocallySelf == false) { 
                navAgent.SetDestination(transform.position); 
            }

            if(atkCooldown <= 0f) {
                // Only the owner spends bananas and spawns projectiles; the cooldown is not reset
                // on other clients.
                if (_realtimeView.isOwnedLocallySelf == false) return;
                
                if(model.isThrowing)
                {
                    int bDmg = attackMode.currentActiveBanana;        
                    
                    // Normal bananas need a stock above 3. Example: with 4 the throw goes ahead
                    // and leaves 3, after which normal throws stop.
                    if(bDmg == 0 && monkeyPlayerManager.countBananas > 3)
                    {
                        monkeyPlayerManager.DecreaseBananas(1);
                        // Spawns one unit ahead of the monkey, plus a fixed world offset of (-0.4,
                        // 1.9, -0.4).
                        monkeyPlayerManager.SpawnBanana(transform.position + transform.forward * 1.0f + new Vector3(-0.4f, 1.9f, -0.4f), transform.rotation, target, bDmg);
                    }
                    else if(bDmg == 1 && monkeyPlayerManager.countSilverBananas > 0)
                    {
                        monkeyPlayerManager.DecreaseSilverBananas(1);
                        monkeyPlayerManager.SpawnBanana(transform.position + transform.forward * 1.0f + new Vector3(-0.4f, 1.9f, -0.4f), transform.rotation, target, bDmg);
                    }
                    else if(bDmg == 2 && monkeyPlayerManager.countRedBananas > 0)
                    {
                        monkeyPlayerManager.DecreaseRedBananas(1);
                        monkeyPlayerManager.SpawnBanana(transform.position + transform.forward * 1.0f + new Vector3(-0.4f, 1.9f, -0.4f), transform.rotation, target, bDmg);
                    }

                    // The cooldown resets even when the stock check blocks a throw, so the next
                    // attempt waits 1.5 s.
                    atkCooldown = 1.5f;
                }
                else 
                {
                    // Without isThrowing, the attack clears the throw intent instead of firing.
                    ThrowBananas(false);
                }
            }
        } 

        /// <summary>
        /// Only the invoke loop stops; the model flags, and with them the playing clip, stay as
        /// they were.
        /// </summary>
        public void CancelActivity() {
            CancelInvoke();
        }

        public void SetHighlight(bool val)
        {
            highlight.SetActive(val);
        }

        /// <summary>
        /// Owner IDs 0 to 3 map to blue, yellow, green and red; other IDs show nothing. Pieces are
        /// only switched on, never off.
        /// </summary>
        public void SetTeamColor(int clientID)
        {
            if(clientID == 0)
            {
                if(this.tag != "MonkeyKing")
                    capTeamBlue.SetActive(true);
                else 
                    crownBlue.SetActive(true);

                minimapIconBlue.SetActive(true);
            }
            else if (clientID == 1)
            {
                if(this.tag != "MonkeyKing")
                    capTeamYellow.SetActive(true);
                else 
                    crownYellow.SetActive(true);

                minimapIconYellow.SetActive(true);
            }
            else if (clientID == 2)
            {
                if(this.tag != "MonkeyKing")
                    capTeamGreen.SetActive(true);
                else 
                    crownGreen.SetActive(true);

                minimapIconGreen.SetActive(true);
            }
            else if (clientID == 3)
            {
                if(this.tag != "MonkeyKing")
                    capTeamRed.SetActive(true);
                else 
                    crownRed.SetActive(true);

                minimapIconRed.SetActive(true);
            }
        }
        
        /// <summary>
        /// Health can go below zero, and nothing here stops repeated hits. Setting isDestroyed is
        /// all it takes to trigger removal, which the owning client carries out in Update for
        /// everyone.
        /// </summary>
        public void DecreaseHealth(int decrease) 
        {
            model.health = model.health - decrease; 
            if(model.health <= 0) 
            {
                model.isDestroyed = true;
            }
        }

        /// <summary>
        /// Writes health directly, and a value of 0 or less does not set isDestroyed here.
        /// </summary>
        public void SetHealth(float health) 
        {
            model.health = health; 
        }

        public void SetClientID(int id)
        {
            // Update passes this value to MonkeyPlayerManager.DestroyMonkey when the unit dies.
            model.isClient = id;
        }

        /// <summary>
        /// Damage by tag: normal 10, silver 50, red 100, fireball 10. Example: at 120 health, a red
        /// hit leaves 20 and a normal hit then leaves 10.
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            if(other.gameObject.CompareTag("BananaNormal")) {
                Debug.Log("triggered banana collision");
                DecreaseHealth(10);
            } else if (other.gameObject.CompareTag("BananaSilver")) {
                DecreaseHealth(50);
            } else if (other.gameObject.CompareTag("BananaRed")) {
                DecreaseHealth(100);
            } else if (other.gameObject.CompareTag("Fireball")) {
                DecreaseHealth(10);
            }
        }

        public bool CheckOwnership()
        {
            // Uses transform ownership, which MoveUnit requests, rather than view ownership.
            return _realtimeTransform.isOwnedLocallySelf;
        }

        /// <summary>
        /// The attack cursor shows only over units this client does not own.
        /// </summary>
        void OnMouseEnter() 
        {
            if (CheckOwnership()) 
                return;
            
            CursorManager.Instance.SetCursorType(CursorManager.CursorType.ATTACK);
        }

        void OnMouseOver() 
        {
            if (CheckOwnership()) 
                return;

            if(this.gameObject == null) 
                CursorManager.Instance.SetCursorType(CursorManager.CursorType.CURSOR);

        }

        void OnMouseExit() 
        {
            if (CheckOwnership()) 
                return;
            // Restores the default cursor after an enemy unit.
            CursorManager.Instance.SetCursorType(CursorManager.CursorType.CURSOR);
        }

        /// <summary>
        /// Changes only the stat display; synced health changes go through DecreaseHealth.
        /// </summary>
        public void TakeDamage(int damage) 
        {
            unitStatDisplay.GetComponent<UnitStatDisplay>().instance.TakeDamage(damage);
        }
    }
}
