/*
 * Plays a level automatically by driving the player character as a NavMesh agent. Each frame it
 * chooses between chasing or attacking the nearest Enemy, retreating, and walking to health, ammo,
 * weapon and cube pickups. It also answers game popups and writes a text log and an HTML log.
 * Update runs a throttled scan (findObjects then selectClosestTarget) that fills the shared
 * distance and closest-object fields. It then steers the agent for the current aiState and calls
 * stateMachine, which rewrites aiState from those fields and runs the per-state action such as
 * raycastTarget, Retreat or FindItems. A nine-cell trigger grid that follows the body gives
 * adjacency tests through its cells' tags. InitParameters binds the agent, weapon, camera and UI
 * references the other methods read, and it does nothing while isActive is false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

/// <summary>
/// Every per-frame method is gated on isActive, which Start clears, so the AI runs only after the
/// public isActive field is set and InitParameters is called.
/// </summary>
public class AIPlayer : MonoBehaviour {
    #region public variables
    //public for internal AI
    public enum AIState {
        /// <summary>
        /// While aiState is Retreat or any Pickup*Mode, stateMachine skips its listen and attack
        /// radius checks, and Update steers toward the chosen pickup instead of the enemy.
        /// </summary>
        Idle, Chase, Attack, Retreat, Reload, Melee, Dead, FindItems, CicleWeapons, PickupHealthMode, PickupAmmoMode, PickupWeaponMode,
        PickupDroppedCubeMode
    }
    /// <summary>
    /// Random sign for the sideways part of the fallback retreat vector in Retreat: 1 sends it
    /// toward world +x, -1 toward world -x.
    /// </summary>
    [HideInInspector]
    public int[] ways = new int[] { 1, -1 };
    //Folder of the HTML log and the screenshot on the device
    public static string outputPath = "/mnt/sdcard/DCIM/";
    #endregion

    #region SerializeField variables

    /// <summary>
    /// In this class it is assigned by selectClosestTarget to the nearest Enemy object; Update
    /// treats a null target as the signal to reset every distance and rescan.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    public Transform target;
    /// <summary>
    /// Holds the object struck by the latest firing raycast in raycastTarget, for inspection.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    private GameObject RaycastHitObject;
    /// <summary>
    /// Debug sphere created in Start when useDummyTarget is true; setDummyPosition moves and
    /// colours it and touches it only under the same flag.
    /// </summary>
    private GameObject dummyObject;
    /// <summary>
    /// Written by Update when a pickup is reached, by SetNoTarget, by stateMachine and by the
    /// RetreatTime coroutine; stateMachine reads it both to pick branches and to choose the
    /// per-state action.
    /// </summary>
    [ReadOnly]
    public AIState aiState = AIState.Idle;
    /// <summary>
    /// The nine trigger cells built by createColliderGrid, indexed like gridX and gridZ: 0 is one
    /// cell ahead, 2 right, 6 left, 8 the character's own cell. A cell counts as touching an enemy
    /// when its tag is "Enemy".
    /// </summary>
    [SerializeField]
    [ReadOnly]
    private GameObject[] gridObjects = new GameObject[9];
    [SerializeField]
    [ReadOnly]
    public GameObject[] detectionArray = new GameObject[9];
    /// <summary>
    /// Rebuilt from scratch by each findObjects call and holds only pickups that have a complete
    /// navmesh path; the ammo, weapon and cube lists below follow the same rule.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    private List<GameObject> healthPickups = new List<GameObject>();
    [SerializeField]
    [ReadOnly]
    private List<GameObject> ammoPickups = new List<GameObject>();
    [SerializeField]
    [ReadOnly]
    private List<GameObject> weaponPickups = new List<GameObject>();
    [SerializeField]
    [ReadOnly]
    private List<GameObject> droppedCubesPickups = new List<GameObject>();
    /// <summary>
    /// Lets Retreat set one destination and start one RetreatTime coroutine per retreat; the
    /// coroutine sets it back to true when it ends.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    private bool canRetreat = true;
    /// <summary>
    /// True only when the squared enemy distance exceeds safeMinimumDistance squared; with the
    /// default 400 that means no enemy within 400 units.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    private bool isSafeToPickup = true;
    /// <summary>
    /// Cleared by WeaponsStatus once it finds a ranged weapon with more than 10 bullets; while
    /// still true and holding a melee weapon, stateMachine sends the AI to the nearest weapon
    /// pickup first.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    private bool isFirstTimeWeapon = true;
    /// <summary>
    /// Enables the forward hop in Update when the path to the target is only partial and a navmesh
    /// edge is within 1 unit.
    /// </summary>
    [SerializeField]
    private bool edgePush = true;
    /// <summary>
    /// Unlike the distances below, this holds the agent's remaining path length rather than a
    /// squared distance, and stateMachine compares it directly with listenRadius and attackRadius.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    private float distanceToTarget = Mathf.Infinity;
    /// <summary>
    /// Squared straight-line distance to closestHeathPickup. selectClosestTarget keeps it as a
    /// running minimum, and it is reset to Infinity when that pickup is gone or out of range; the
    /// other pickup distances follow the same rule.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    private float distanceToHealthPickup = Mathf.Infinity;
    [SerializeField]
    [ReadOnly]
    private float distanceToAmmoPickup = Mathf.Infinity;
    private float distanceToWeaponPickup = Mathf.Infinity;
    /// <summary>
    /// Squared distance to the nearest enemy, recomputed from Infinity on every selectClosestTarget
    /// call; with no enemies in the scene it stays at Infinity.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    private float distanceToEnemy = Mathf.Infinity;
    [SerializeField]
    [ReadOnly]
    private float distanceToDroppedCubes = Mathf.Infinity;

    //Configuration variables
    [Space(10)]
    [Header("Configuration")]
    [SerializeField]
    [Range(100f, 500f)]
    private float listenRadius = 350f; //Beyond this distance to the target the AI stays idle
    /// <summary>
    /// Like listenRadius, compared unsquared with the agent's remaining path length in
    /// stateMachine, and squared with distanceToEnemy in raycastTarget; for the default 25 that
    /// square is 625.
    /// </summary>
    [SerializeField]
    [Range(10f, 200f)]
    public float attackRadius = 25f;    //Is a spherical area, which objects inside it could be targets
    /// <summary>
    /// Exclusive upper bound for UnityEngine.Random.Range in stateMachine, where a roll of 0 picks
    /// CicleWeapons and any other roll only logs a recharge. With 2 the odds are even; with 0 or 1
    /// the roll is always 0.
    /// </summary>
    [SerializeField]
    [Range(0, 6f)]
    private int rechargeWeapon = 2; //Set on editor

    //Navmesh Agent params
    [SerializeField]
    private float speed = 3.5f;
    /// <summary>
    /// speed, angularSpeed and acceleration are copied onto the NavMeshAgent every active frame in
    /// Update, so changes in the inspector take effect at once.
    /// </summary>
    [SerializeField]
    private float angularSpeed = 120f;
    [SerializeField]
    private float acceleration = 8f;
    /// <summary>
    /// Working stopping distance that the code keeps changing: pickup modes and FindItems set 0,
    /// and raycastTarget sets 1, 0 or stopDistanceMax. Update then copies it to
    /// agent.stoppingDistance each frame.
    /// </summary>
    [SerializeField]
    private float stopDistance = 1f;
    [SerializeField]
    private float stopDistanceMin = 4f;
    [SerializeField]
    private float stopDistanceMinMelee = 1f;
    /// <summary>
    /// Overwritten on every stateMachine call with stopDistanceMinMelee, or with 1 when the
    /// ranged-weapon test there fails.
    /// </summary>
    [SerializeField]
    private float stopDistanceMax = 10f;

    //AI heuristics configurations variables
    [SerializeField]
    private float zPosOffset = 2f;  //NOT on use yet. Defines an additive offset z position to enemy position
    [SerializeField]
    private float PickupProximity = 10f; //Player can pickup Health and Ammo up to these parameters
    /// <summary>
    /// Compared as it stands with a squared distance, so the default 5 lets cube pickups start
    /// within about 2.24 units.
    /// </summary>
    [SerializeField]
    private float minimalSquareDistanceToDroppedCube = 5f;   //Player can pickup Cubes up to distance
    /// <summary>
    /// Compared with fpsPlayer.hitPoints using a strict greater-than for chasing and attacking and
    /// a strict less-than for item finding, so hit points equal to it pass neither test.
    /// </summary>
    [SerializeField]
    private int minimumHealth = 1;  //Sets the minimum amount of health which the player will find to be safe to attack 
    /// <summary>
    /// In stateMachine it is used squared (160000 for the default) for isSafeToPickup and the
    /// attack override, and unsquared against the squared distanceToEnemy, which forces Attack
    /// inside 20 units.
    /// </summary>
    [SerializeField]
    private float safeMinimumDistance = 400f;   //Minimum distance which there are no threats if it is further then this value is considered Idle, does not matter minimum health
    [SerializeField]
    [Range(0, 1.5f)]
    public float inaccuracy = 0.1f; //Adds some inaccuracy on the enemy detection for the AI, seems like the Unity Raycast is not to accurate
    /// <summary>
    /// getHit stays true for this many seconds after the latest UnderAttack call; each new call
    /// restarts the wait.
    /// </summary>
    [SerializeField]
    public float UnderAttackTime = 2f;  //The amount of time when the AI bullets were shot until is consider and under attack state

    /// <summary>
    /// Limits dieCounter to one increase per death: cleared when a death is counted and restored by
    /// DieCounterTime after its wait.
    /// </summary>
    private bool canUseCounterTime = true;
    [SerializeField]
    private float retreatMaxTime = 4f;  //Sets the amount of time when the player is spending retreating
    [SerializeField]
    private float retreatMaxDistance = 5f;  //Sets the distance when the AI given a side when he is retreating
    /// <summary>
    /// Seconds SetNoTarget lets TargetNoLocked stay true during Attack before switching to Retreat.
    /// </summary>
    [SerializeField]
    private float timeNoLockMax = 5f;   //Sets the tioe when the AI is with no target untile the player change to retreat mode
    /// <summary>
    /// Squared in raycastTarget, so the default 4 covers enemies within 4 units (16 squared).
    /// </summary>
    [SerializeField]
    private float stuckDistance = 4f;   //The minimum distance tha AI can be when he does not see the target to do something different
    [SerializeField]
    private float lookTargetOffset = 0.5f;  //NOT on use yer, it is the offset for looking to the enemy
    /// <summary>
    /// Together with jumpForceZ, a local-space offset applied in one Translate step by the edge hop
    /// in Update: up by jumpForceY and forward by jumpForceZ.
    /// </summary>
    [SerializeField]
    private float jumpForceY = 1f;
    [SerializeField]
    private float jumpForceZ = 1f;

    //For internal use variables
    private float maxTime = 0.2f;

    /// <summary>
    /// Master switch read by Update, InitParameters, timer and OnDrawGizmos; Start sets it to
    /// false.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    public bool isActive;
    [SerializeField]
    [ReadOnly]
    private bool isMelee;
    /// <summary>
    /// Set by playerStatus when the save-me or remove-ads popup is showing and consumed in the same
    /// call; timer also stops counting while it is true.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    private bool isDead;
    /// <summary>
    /// A one-call flag like isDead: set when the earn-ammo popup shows and cleared once the ammo
    /// reward is claimed.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    private bool needAmmo;
    [SerializeField]
    [ReadOnly]
    private bool IAPdead;
    [SerializeField]
    [ReadOnly]
    private bool resultScreenOpen;
    /// <summary>
    /// Refreshed at the top of stateMachine by checkAmmo; true while the active weapon has reserve
    /// ammo or loaded bullets.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    private bool currentWeaponNoEmpty = false;
    /// <summary>
    /// Set by raycastTarget when no enemy is confirmed ahead; SetNoTarget turns a long enough
    /// stretch of it into Retreat.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    private bool TargetNoLocked;
    /// <summary>
    /// Copied each frame in Update from activeWeapon.aiFire, which is the flag this class actually
    /// writes.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    private bool aiFire; //Sets when the AI is firing the weapon
    /// <summary>
    /// Result of NavMesh.Raycast from the character to the target: true when a navmesh boundary
    /// lies on the straight line. It picks the colour of the debug line.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    private bool AIPathBlocked;
    /// <summary>
    /// True when FindClosestEdgeTool finds the nearest navmesh edge under 1 unit away. It gates the
    /// edge hop in Update and decides whether InitParameters switches the agent on.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    private bool AIIsOnOffMeshLink;

    /// <summary>
    /// Unit vector from the character to the target. Update refreshes it only while attacking with
    /// a height gap under 4, and raycastTarget casts along the last stored value.
    /// </summary>
    private Vector3 direction;
    private Vector3 inaccuracyDirection;
    private Vector3 retreatDestination = Vector3.zero;

    /// <summary>
    /// PickupProximity squared, recomputed on each stateMachine call; with 10 it is 100, so health,
    /// ammo and weapon pickups count within 10 units.
    /// </summary>
    private float minimalSquareDistanceToPickup;
    /// <summary>
    /// Integer percent divided by 100f in FindItems. For example, 20 with 90 reserve ammo gives a
    /// threshold of 18 bullets. Left at 0, the threshold is 0, so the ammo branch never fires for
    /// non-negative bullet counts.
    /// </summary>
    [SerializeField]
    private int minimumAmmoPercentage;
    private Coroutine counterTime;
    private Coroutine retreatTimer;
    /// <summary>
    /// Kept so UnderAttack can stop the running ImUnderAttack before starting a new one.
    /// </summary>
    private Coroutine underAttackTimer;

    /// <summary>
    /// SetNoTarget adds to it while unlocked in Attack and clears it only when the target is
    /// reported reachable there, so it keeps its value across a retreat.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    private float timeNoLock;

    [SerializeField]
    private bool useDummyTarget = false;
    [SerializeField]
    private Color[] dummyTargetColor;

    /// <summary>
    /// While true, stateMachine rejects every pickup mode except the first-weapon one, and forces
    /// Attack whenever a target exists.
    /// </summary>
    [ReadOnly]
    public bool getHit; //if the enemy shoot nearby the player, then it gets hit wit ha trigger in the child Player_TriggerColliders.cs
    /// <summary>
    /// Added to the character position to form the origin of the firing raycast in raycastTarget.
    /// </summary>
    [SerializeField]
    private Vector3 heightOffset = new Vector3(0f, 1f, 0f); //the weapon of the enemy is no at the same height of the enemy, 
    [SerializeField]
    private float lateralDistance = 2f; // the lateral error of the raycast RayForward starts at -lateralDistance and ends at lateralDistance

    /// <summary>
    /// Copy of the agent's remaining distance taken in stateMachine; raycastTarget fires
    /// point-blank once it drops under 2.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    private float remainingDistanceToTarget;

    /// <summary>
    /// Accumulator for the refreshTargets throttle, reset to 0 at each full rescan.
    /// </summary>
    private float time;

    /// <summary>
    /// Side length of each grid cell and the spacing between cell centres; squared, it is also the
    /// close-range threshold in stateMachine.
    /// </summary>
    [SerializeField]
    private float gridSize = 1f;

    /// <summary>
    /// With gridZ, gives each cell's offset in cell units, going clockwise from ahead: index 0 is
    /// (0,1), 2 is (1,0), 4 is (0,-1), 6 is (-1,0) and 8 is (0,0), the centre.
    /// </summary>
    private float[] gridX = new float[] { 0f, 1f, 1f, 1f, 0, -1f, -1f, -1f, 0 };
    private float[] gridZ = new float[] { 1f, 1f, 0f, -1f, -1f, -1f, 0f, 1f, 0f };

    /// <summary>
    /// Set on every InitParameters call, so it holds the position at the latest call rather than
    /// the first.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    private Vector3 initPos;

    [Space(10)]
    [Header("Stadistics")]
    [SerializeField]
    [ReadOnly]
    private int dieCounter;   //Counts how many times the AI died
    /// <summary>
    /// Counts claimed ammo rewards: one per playerStatus call that finds the earn-ammo popup
    /// active.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    private int ammoCounter;

    /// <summary>
    /// Active play time summed by timer; past 1200 seconds the session logs its state, takes a
    /// screenshot and quits.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    private float timeInSeconds;    //To count the time passed
    #endregion

    #region private variables
    //Configuration
    [Space(10)]
    [Header("AI internal")]
    private bool warningFlag = true; //Only for one frame

    GameObject AIPlayerP;
    AIPlayerPersistent AIPP;
    Rigidbody _rb;

    //Stadistics reach level
    Scene scene;
    /// <summary>
    /// Scene name without its first five characters, e.g. "level3" becomes "3"; a name shorter than
    /// five characters makes Substring throw.
    /// </summary>
    string level;

    #region Lists
    /// <summary>
    /// Points at the player's own weapon list, reassigned on each WeaponsStatus call.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    List<Weapon> weapons;
    #endregion

    GameObject playerCamera;
    InputControl playerInputControl;
    Movement playerMovement;
    GameObject aimSnapObj;
    GameObject FPSWeaponObj;
    PlayerWeapons playerWeapon;
    /// <summary>
    /// Refreshed from playerWeapon.activeWeapon only in the Attack case of stateMachine, so between
    /// attacks it can differ from the player's current weapon.
    /// </summary>
    Weapon activeWeapon;
    FPSPlayer fpsPlayer;

    #region Pop up Panels
    [SerializeField]
    [ReadOnly]
    private GameObject UI;
    /// <summary>
    /// These popup references are bound by InitParameters through fixed child indices under the
    /// UIManager object, and playerStatus polls their activeSelf on every call.
    /// </summary>
    private GameObject removeAdsPopup;
    private GameObject saveMePopup;
    private GameObject rateUsPopup;
    /// <summary>
    /// Taken from the same child path as removeAdsPopup, so both fields refer to one object.
    /// </summary>
    private GameObject IAPPopup;
    private GameObject powerUpPopup;
    [SerializeField]
    [ReadOnly]
    private UIRemoveAdsGameplay IAPSave;
    [SerializeField]
    [ReadOnly]
    private SaveLifeScript saveLifeScript;
    private GameObject earnAmmoPopup;
    private EarnAmmoScript earnAmmoScript;
    private GameObject UIResultScreen;
    private GameObject continueButton;
    private ResultScreenController resultScreenController;
    #endregion

    /// <summary>
    /// Parent of the nine grid cells; Update copies the character's position and forward onto it
    /// each active frame, so the cells move and turn with the body.
    /// </summary>
    GameObject GridPivot;
    NavMeshAgent agent;
    /// <summary>
    /// Shared NavMeshPath replaced by findObjects, Update and others; setDummyPosition colours the
    /// dummy from whatever path was computed last.
    /// </summary>
    NavMeshPath path;

    #region Analysis enemy distances
    /// <summary>
    /// Vertical gap to the target, set in SetNoTarget; Update aims body and camera straight at the
    /// target only while it is under 4.
    /// </summary>
    [SerializeField]
    private float deltaYpos;
    private float deltaHealthYpos;
    private float deltaWeaponYpos;
    private float deltaAmmoYpos;
    private float deltaCubeYpos;
    #endregion

    #region Targets
    [Space(10)]
    [Header("Targets")]
    [SerializeField]
    [ReadOnly]
    private GameObject[] enemies; //For An enemy should be having a sperical area, then when the player is inside the sphere
    //then the player will start attacking this enemy
    [SerializeField]
    [ReadOnly]
    private GameObject closestHeathPickup;
    [SerializeField]
    [ReadOnly]
    private GameObject closestAmmoPickup;
    [SerializeField]
    [ReadOnly]
    private GameObject closestWeaponPickup;
    [SerializeField]
    [ReadOnly]
    private GameObject closestDroppedCubePickup;
    [SerializeField]
    [ReadOnly]
    private GameObject closestEnemy;
    #endregion

    #endregion

    /// <summary>
    /// Reused by every logging site to build the text passed to writeLog and Debug.
    /// </summary>
    string messageLog = string.Empty;

    #region methods

    /// <summary>
    /// Awake
    /// </summary>
    private void Awake()
    {
        // Create a HTML Document if not exists
        CreateHTMLDocument();
    }

    /// <summary>
    /// Initialization of variables
    /// </summary>
    void Start ()
    {
        // Built first so GridPivot exists before Update moves it; the HTML template was already
        // copied in Awake.
        createColliderGrid();

        if (useDummyTarget)
        {
            // Created once; setDummyPosition moves and recolours it instead of creating new ones.
            dummyObject = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        }

        // Clearing isActive first makes the InitParameters call below return without binding
        // anything.
        isActive = false;
        InitParameters();

        //Player reach scene
        scene = SceneManager.GetActiveScene();
        // "level12" gives "12", which the message below writes back after the word level.
        level = scene.name.Substring(5);

        messageLog = string.Format("Game: <b>{0}</b>, Active scene is <b>level{1}</b>", Application.productName, level);
        Debug.Log(messageLog);
        // Goes to the text log and, when the HTML file exists, before its closing body line.
        writeLog("<p><font color='blue'>" + messageLog + "</font></p>");

        messageLog = string.Format("Bundle: <b>{0}</b>, BVC: <b>{1}</b>", Application.identifier, Application.version);
        Debug.Log(messageLog);
        writeLog("<p><font color='blue'>" + messageLog + "</font></p>");
    }

    void DataTest()
    {
    }
    /// <summary>
    /// Attach to the FPS Player character
    /// </summary>
    public void InitParameters()
    {
        // All bindings are skipped while isActive is false. The method is called again after
        // deaths, ammo rewards, retreats, weapon cycling and a lost target, so each call repeats
        // every scene search and resets input, rigidbody and agent state.
        if(isActive)
        {
            Debug.Log("Player AI init parameters");
            // GameObject.Find returns only active objects, so each named object has to be active
            // when this runs or the GetComponent call that follows gets a null reference.
            AIPlayerP = GameObject.Find("PlayerAIPersistent");
            AIPP = AIPlayerP.GetComponent<AIPlayerPersistent>();
            _rb = GetComponent<Rigidbody>();

            agent = GetComponent<NavMeshAgent>();

            playerInputControl = GetComponent<InputControl>();
            playerMovement = GetComponent<Movement>();
            fpsPlayer = GetComponent<FPSPlayer>();

            //Find Camera
            playerCamera = GameObject.Find("FPS Camera");
            aimSnapObj = GameObject.Find("SnapAimingObject");
            FPSWeaponObj = GameObject.Find("FPS Weapons");
            playerWeapon = FPSWeaponObj.GetComponent<PlayerWeapons>();

            //Disable the input control
            playerCamera.GetComponent<SmoothMouseLook>().enabled = false;
            //Put the player character facing the same direction as the camera looking
            playerCamera.transform.forward = transform.forward;
            // Freezing X rotation and making the body kinematic leaves the NavMeshAgent and direct
            // transform changes in control of movement instead of physics.
            _rb.constraints = RigidbodyConstraints.FreezeRotationX;
            _rb.isKinematic = true;
            // Manual input and movement scripts are switched off so that only this component moves
            // the character.
            playerInputControl.enabled = false;
            playerMovement.enabled = false;
            aimSnapObj.GetComponent<AimingSnap>().enabled = false;
            initPos = transform.position;

            // The lookups below depend on the exact child order under the UIManager object: child
            // 3, child 7, and children 9, 10 and 12 of child 0.
            UI = FindObjectOfType<UIManager>().gameObject;

            powerUpPopup = UI.transform.GetChild(3).gameObject;

            saveMePopup = UI.transform.GetChild(0).GetChild(10).gameObject;
            saveLifeScript = UI.transform.GetChild(0).GetChild(10).GetComponent<SaveLifeScript>();

            earnAmmoPopup = UI.transform.GetChild(0).GetChild(9).gameObject;
            earnAmmoScript = UI.transform.GetChild(0).GetChild(9).GetComponent<EarnAmmoScript>();

            removeAdsPopup = UI.transform.GetChild(0).GetChild(12).gameObject;
            rateUsPopup = UI.transform.GetChild(7).gameObject;

            // Near a navmesh edge the agent keeps its current enabled state instead of being
            // switched on, so an edge hop in progress is not disturbed.
            if (!AIIsOnOffMeshLink)
            {
                agent.enabled = true;
            }

            // Dirty behavior, must be self destroy
            if (transform.GetChild(0).gameObject.name.Contains("player_navmeshagent"))
            {
                // Each call removes at most one first child whose name contains either marker.
                // Destroy takes effect after the current Update loop, so repeated calls within one
                // frame see the same child.
                Destroy(transform.GetChild(0).gameObject);
            }
            else if (transform.GetChild(0).gameObject.name.Contains("player_bounce_effect"))
            {
                Destroy(transform.GetChild(0).gameObject);
            }

            IAPPopup = UI.transform.GetChild(0).GetChild(12).gameObject;
            IAPSave = IAPPopup.GetComponent<UIRemoveAdsGameplay>();

            // FindObject is used instead of GameObject.Find so the result screen is found even
            // while it is inactive.
            UIResultScreen = FindObject("UI (Result Screen)");
            // Fixed child path to the continue button, which playerStatus checks before advancing
            // to the next level.
            continueButton = UIResultScreen.transform.GetChild(0).GetChild(11).GetChild(2).gameObject;
            resultScreenController = UIResultScreen.transform.GetChild(0).GetComponent<ResultScreenController>();
        }
    }

    /// <summary>
    /// Walks every loaded Transform, inactive ones included, and returns the first whose name
    /// matches exactly, or null when none does. Resources.FindObjectsOfTypeAll can also return
    /// prefab and asset objects.
    /// </summary>
    private static GameObject FindObject(string name)
    {
        Transform[] trs= Resources.FindObjectsOfTypeAll<Transform>();
        foreach (Transform tr in trs)
        {
            if(tr.name==name)
            {
                return tr.gameObject;
            }
        }
        return null;
    }


    /// <summary>
    /// Update OP 
    /// </summary>
    private void Update() 
	{
        // Receives the NavMesh.Raycast result below; only its return value is used.
        NavMeshHit hit;

        if (isActive)
        {
            // The rescan inside refreshTargets is throttled, but its playerStatus call runs every
            // frame; SetNoTarget then runs its lock timer against the possibly new target.
            refreshTargets();
            SetNoTarget();

            // Adds play time and ends the session after 20 minutes.
            timer();

            //Data Test
            DataTest();

            //Is working, but the AI stops jumping many times, need to click to create a new navmesh and update the navmesh
            //bake navmesh o obstacles another option???
            FindClosestEdgeTool();

            // The pivot follows the body each frame so that cell 0 always means ahead and cell 8
            // underfoot.
            GridPivot.transform.position = gameObject.transform.position;
            GridPivot.transform.forward = gameObject.transform.forward;

            // Copied for display; the weapon's own flag is the one written elsewhere in this
            // class.
            if (activeWeapon)
                aiFire = activeWeapon.aiFire;

            if (target)
            {
                // Chase and Attack recompute the path to the target every frame, using a new
                // NavMeshPath so its status reflects the current positions.
                if (aiState == AIState.Chase || aiState == AIState.Attack)
                {
                    path = new NavMeshPath();
                    NavMesh.CalculatePath(transform.position, target.position, NavMesh.AllAreas, path);

                    // Colours the debug line: magenta when a navmesh boundary cuts the straight
                    // line to the target, yellow otherwise.
                    AIPathBlocked = NavMesh.Raycast(transform.position, target.position, out hit, NavMesh.AllAreas);
                    Debug.DrawLine(transform.position, target.position, AIPathBlocked ? Color.magenta : Color.yellow);

                    // With a complete path, the destination is set only while the agent is
                    // enabled, since SetDestination needs an active agent.
                    if (path.status == NavMeshPathStatus.PathComplete && agent.enabled)
                    {
                        agent.SetDestination(target.position);
                        setDummyPosition(target.position, path);
                    }
                    else if (path.status == NavMeshPathStatus.PathPartial)
                    {
                        // With a partial path, the agent still heads for the nearest reachable
                        // point, and an edge hop may follow.
                        agent.SetDestination(target.position);
                        setDummyPosition(target.position, path);

                        if (edgePush)
                        {
                            // Near an edge but still on the navmesh, the agent is switched off so
                            // the transform can be moved directly, then switched back on so it
                            // resumes from the new spot.
                            if (AIIsOnOffMeshLink && agent.isOnNavMesh)
                            {
                                messageLog = "AI is on Off Mesh Link... Jumping Forward";
                                Debug.LogFormat(messageLog);
                                writeLog("<p>" + messageLog + "</p>");
                               

                                agent.enabled = false;
                                // Local-space move, applied instantly rather than over time:
                                // jumpForceY up and jumpForceZ along the character's forward.
                                transform.Translate(new Vector3(0, jumpForceY, jumpForceZ));
                                agent.enabled = true;
                            }
                        }
                        else if (path.status == NavMeshPathStatus.PathInvalid)
                        {
                            string message = string.Format("Enemy is not reachable: {0}, path status: {1}, path pending: {2}, Path blocked? {3}, Has path? {4}, Has stop {5}", target.gameObject.name, path.status, agent.pathPending, AIPathBlocked.ToString(), agent.hasPath, agent.isStopped);

                            if (warningFlag)
                            {
                                warningFlag = false;
                            }                          
                        }
                    }
                    else if (agent.enabled)
                    {
                        // Reached with an invalid path while the agent is enabled; the destination
                        // is still set, leaving reachability to the agent.
                        agent.SetDestination(target.position);
                        setDummyPosition(target.position, path);
                    }
                }
                else if (aiState == AIState.PickupHealthMode)
                {
                    //On getting pickups you can't do other thing
                    if (activeWeapon)
                        activeWeapon.aiFire = false;              

                    // A zero stopping distance makes the agent stop on the pickup rather than
                    // short of it.
                    stopDistance = 0f;
                    // Rescans every frame in this mode, bypassing the refreshTargets throttle, so
                    // a collected or removed pickup drops out at once.
                    findObjects();
                    selectClosestTarget();
                    
                    // Both values are squared, so the pickup must be within PickupProximity units.
                    if (closestHeathPickup && distanceToHealthPickup < minimalSquareDistanceToPickup)
                    {
                        path = new NavMeshPath();
                        NavMesh.CalculatePath(transform.position, closestHeathPickup.transform.position, NavMesh.AllAreas, path);

                        //Added a complete path validator
                        if (path.status == NavMeshPathStatus.PathComplete)
                        {
                            // Only a complete path is followed. Otherwise Update returns early,
                            // which skips camera alignment, agent settings and stateMachine for
                            // that frame.
                            agent.SetDestination(closestHeathPickup.transform.position);
                            setDummyPosition(closestHeathPickup.transform.position, path);
                            messageLog = "Going to the Health pickup";
                            Debug.LogFormat(messageLog);
                            writeLog("<p>" + messageLog + "</p>");
                        }
                        else
                            return;
                    }
                    else
                    {
                        // Out of range or gone: resetting to Infinity lets the next
                        // selectClosestTarget pick any pickup anew.
                        distanceToHealthPickup = Mathf.Infinity;
                    }

                    // Arrival test: once under 1 unit from the current destination the mode ends,
                    // and stateMachine chooses again. It also runs on frames where no destination
                    // was set here.
                    if(agent.remainingDistance < 1f)
                    {
                        aiState = AIState.Idle;
                    }
                }
                else if (aiState == AIState.PickupDroppedCubeMode)
                {
                    //On getting pickups you can't do other thing
                    if (activeWeapon)
                        activeWeapon.aiFire = false; 

                    stopDistance = 0f;
                    findObjects();
                    selectClosestTarget();

                    // Unlike the other pickup modes, there is no path check here and the cube must
                    // be active; its radius is the raw minimalSquareDistanceToDroppedCube compared
                    // with a squared distance.
                    if (closestDroppedCubePickup && distanceToDroppedCubes < minimalSquareDistanceToDroppedCube && closestDroppedCubePickup.activeSelf)
                    {
                        agent.SetDestination(closestDroppedCubePickup.transform.position);
                        // path is not recomputed in this mode, so the dummy colour shows whichever
                        // path was computed last.
                        setDummyPosition(closestDroppedCubePickup.transform.position, path);
                    }
                    else
                    {
                        distanceToDroppedCubes = Mathf.Infinity;
                    }

                    if (agent.remainingDistance < 1f)
                    {
                        aiState = AIState.Idle;
                    }
                }
                else if (aiState == AIState.PickupWeaponMode)
                {
                    //On getting pickups you can't do other thing
                    if (activeWeapon)
                        activeWeapon.aiFire = false; 

                    stopDistance = 0f;
                    findObjects();
                    selectClosestTarget();

                    // Same flow as the health mode, applied to weapon pickups.
                    if (closestWeaponPickup && distanceToWeaponPickup < minimalSquareDistanceToPickup)
                    {
                        path = new NavMeshPath();
                        NavMesh.CalculatePath(transform.position, closestWeaponPickup.transform.position, NavMesh.AllAreas, path);

                        //Added a complete path validator
                        if (path.status == NavMeshPathStatus.PathComplete)
                        {
                            agent.SetDestination(closestWeaponPickup.transform.position);
                            setDummyPosition(closestWeaponPickup.transform.position, path);
                            messageLog = "Going to the Weapon pickup";
                            Debug.LogFormat(messageLog);
                            writeLog("<p>" + messageLog + "</p>");
                        }
                        else
                            return;
                    }
                    else
                    {
                        distanceToWeaponPickup = Mathf.Infinity;
                    }

                    if (agent.remainingDistance < 1f)
                    {
                        aiState = AIState.Idle;
                    }
                }
                else if (aiState == AIState.PickupAmmoMode)
                {
                    //On getting pickups you can't do other thing
                    if (activeWeapon)
                        activeWeapon.aiFire = false; 

                    stopDistance = 0f;
                    findObjects();
                    selectClosestTarget();

                    // Same flow as the health mode, applied to ammo pickups.
                    if (closestAmmoPickup && distanceToAmmoPickup < minimalSquareDistanceToPickup)
                    {
                        path = new NavMeshPath();
                        NavMesh.CalculatePath(transform.position, closestAmmoPickup.transform.position, NavMesh.AllAreas, path);

                        //Added a complete path validator
                        if (path.status == NavMeshPathStatus.PathComplete)
                        {
                            agent.SetDestination(closestAmmoPickup.transform.position);
                            setDummyPosition(closestAmmoPickup.transform.position, path);
                            messageLog = "Going to the Ammo pickup";
                            Debug.LogFormat(messageLog);
                            writeLog("<p>" + messageLog + "</p>");
                        }
                        else
                            return;
                    }
                    else
                    {
                        distanceToAmmoPickup = Mathf.Infinity;
                    }

                    
                    if (agent.remainingDistance < 1f)
                    {
                        aiState = AIState.Idle;
                    }
                }
            }
            else
            {
                // No target: every distance is reset so old minimums cannot block the rescan,
                // references are rebound, and a new nearest enemy is chosen in this same frame.
                distanceToEnemy = Mathf.Infinity;
                distanceToAmmoPickup = Mathf.Infinity;
                distanceToHealthPickup = Mathf.Infinity;
                distanceToWeaponPickup = Mathf.Infinity;
                distanceToDroppedCubes = Mathf.Infinity;
                aiFire = false;
                InitParameters();
                findObjects();
                selectClosestTarget();
                messageLog = "Target missing or changing target";
                writeLog("<p><font color='orange'>" + messageLog + "</font></p>");
                Debug.LogWarningFormat("<color=red><b>{0}</b></color>", messageLog);
            }

            // Always look in the same direction of the camera
            playerCamera.transform.forward = transform.forward;

            // When attacking a target less than 4 units above or below, body and camera face it
            // directly, including any vertical tilt; raycastTarget later casts along this stored
            // direction.
            if (target && aiState == AIState.Attack && deltaYpos < 4f)
            {
                direction = (target.position - transform.position).normalized;
                playerCamera.transform.forward = direction;
                transform.forward = direction;
            }

            // Re-applied every frame so the stopping distance changed by pickup modes and
            // raycastTarget reaches the agent.
            agent.speed = speed;
            agent.angularSpeed = angularSpeed;
            agent.acceleration = acceleration;
            agent.stoppingDistance = stopDistance;

            // Runs after this frame's steering, so a state it chooses drives Update's branches
            // from the next frame on.
            stateMachine();

            // Any reference that became null has its distance reset and refreshTargets called.
            // Each call adds Time.deltaTime to the throttle timer, so several nulls in one frame
            // bring the next rescan forward.
            if (null == target)
            {
                distanceToEnemy = Mathf.Infinity;
                refreshTargets();
            }

            if (null == closestHeathPickup)
            {
                distanceToHealthPickup = Mathf.Infinity;
                refreshTargets();
            }

            if (null == closestAmmoPickup)
            {
                distanceToAmmoPickup = Mathf.Infinity;
                refreshTargets();
            }

            if (null == closestWeaponPickup)
            {
                distanceToWeaponPickup = Mathf.Infinity;
                refreshTargets();
            }

            if (null == closestDroppedCubePickup)
            {
                distanceToDroppedCubes = Mathf.Infinity;
                refreshTargets();
            }

        }
	}

    /// <summary>
    /// When useDummyTarget is on, dummyTargetColor needs at least three entries, used in order for
    /// complete, partial and invalid paths.
    /// </summary>
    private void setDummyPosition(Vector3 position, NavMeshPath PathResult)
    {
        if (useDummyTarget)
        {
            dummyObject.transform.position = position;

            switch (PathResult.status)
            {
                case NavMeshPathStatus.PathComplete:
                    dummyObject.GetComponent<Renderer>().material.color = dummyTargetColor[0];
                    break;
                case NavMeshPathStatus.PathPartial:
                    dummyObject.GetComponent<Renderer>().material.color = dummyTargetColor[1];
                    break;
                case NavMeshPathStatus.PathInvalid:
                    dummyObject.GetComponent<Renderer>().material.color = dummyTargetColor[2];
                    break;
            }
        }

    }

    #region Printing imformation to Terminal
    /// <summary>
    /// Searches for enemies on radius
    /// </summary>
    private void refreshTargets()
    {
        // Adds frame time; once it exceeds maxTime (0.2 s by default) the full scan runs, about
        // five times a second.
        time += Time.deltaTime;

        //If is more that maxTime to refreash other objects
        if (time > maxTime)
        {
            time = 0f;
            // Scans first so that selectClosestTarget works on fresh lists.
            findObjects();

            //where the heuristic is:
            selectClosestTarget();

            // isMelee follows the player's current weapon and is refreshed only on rescans.
            isMelee = IsMeleeWeapon(playerWeapon.activeWeapon);

            Debug.LogFormat("<color=orange>Refresh Targets</color>");        
            // May switch to a ranged weapon that still has bullets.
            WeaponsStatus();
        }

        // Runs on every call, not only on rescans, so a popup is handled within a frame of
        // appearing.
        playerStatus();
    }

    /// <summary>
    /// Draw the radius areas on Unity editor
    /// </summary>
    void OnDrawGizmos()
    {
        // Draws the listen, attack and safeMinimumDistance spheres only while the AI is active.
        if(isActive)
        {
            //Gizmos of our spherical area colliders
            Gizmos.color = new Color(0.2F, 0.3F, 0F);
            Gizmos.DrawWireSphere(transform.position, listenRadius);

            Gizmos.color = new Color(0.2F, 0.3F, 0.4F);
            Gizmos.DrawWireSphere(transform.position, attackRadius);

            Gizmos.color = new Color(0.1F, 0.7F, 0.4F);
            Gizmos.DrawWireSphere(transform.position, safeMinimumDistance);
        }
    }
    #endregion

    #region Look for Objects On the scene
    /// <summary>
    /// Find the objects of interest on the play field
    /// </summary>
    private void findObjects()
    {
        // Each FindObjectsOfType call searches the loaded scenes for active objects of that type.
        HealthPickup[] foundHealthPickups = FindObjectsOfType<HealthPickup>();
        AmmoPickupC17[] foundAmmoPickups = FindObjectsOfType<AmmoPickupC17>();
        WeaponPickupC17[] foundWeaponPickups = FindObjectsOfType<WeaponPickupC17>();
        CubePickup[] foundCubePickups = FindObjectsOfType<CubePickup>();
        
        Enemy[] foundEnemies = FindObjectsOfType<Enemy>();

        // The lists are rebuilt rather than merged, so destroyed or collected pickups disappear on
        // the next scan.
        healthPickups.Clear();
        ammoPickups.Clear();
        weaponPickups.Clear();
        droppedCubesPickups.Clear();

        float delta = 0;

        // Enemies are GameObject
        enemies = new GameObject[foundEnemies.Length];

        //Pickups is a GameObject thus we can not take directly their properties
        for (int x = 0; x < foundHealthPickups.Length; x++)
        {
            path = new NavMeshPath();
            NavMesh.CalculatePath(transform.position, foundHealthPickups[x].transform.position, NavMesh.AllAreas, path);
            delta = Mathf.Abs(transform.position.y - foundHealthPickups[x].transform.position.y);

            //Added a complete path validator, No to add tiny pickups outside the edge of navmesh, because then player gets stuck
            if (path.status == NavMeshPathStatus.PathComplete && delta < 100f)
            {
                // A pickup is kept only if it has a complete navmesh path and is less than 100
                // units above or below; any other pickup is logged as unreachable on every scan.
                healthPickups.Add(foundHealthPickups[x].gameObject);
            }
            else
            {
                messageLog = string.Format("Health Pickup {0} is not reachable", foundHealthPickups[x].gameObject.name);
                Debug.LogWarningFormat("{0}", messageLog);
                writeLog("<p>" + messageLog + "</p>");
            }
        }

        //Pickups is a GameObject thus we can not take directly their properties
        for (int x = 0; x < foundAmmoPickups.Length; x++)
        {
            path = new NavMeshPath();
            NavMesh.CalculatePath(transform.position, foundAmmoPickups[x].transform.position, NavMesh.AllAreas, path);
            delta = Mathf.Abs(transform.position.y - foundAmmoPickups[x].transform.position.y);

            //Added a complete path validator, No to add tiny pickups outside the edge of navmesh, because then player gets stuck
            if (path.status == NavMeshPathStatus.PathComplete && delta < 100f)
            {
                ammoPickups.Add(foundAmmoPickups[x].gameObject);
            }
            else
            {
                messageLog = string.Format("Ammo Pickup {0} is not reachable", foundAmmoPickups[x].gameObject.name);
                Debug.LogWarningFormat("{0}", messageLog);
                writeLog("<p>" + messageLog + "</p>");
            }
        }

        //Pickups is a GameObject thus we can not take directly their properties
        for (int x = 0; x < foundWeaponPickups.Length; x++)
        {
            path = new NavMeshPath();
            NavMesh.CalculatePath(transform.position, foundWeaponPickups[x].transform.position, NavMesh.AllAreas, path);
            delta = Mathf.Abs(transform.position.y - foundWeaponPickups[x].transform.position.y);

            //Added a complete path validator, No to add tiny pickups outside the edge of navmesh, because then player gets stuck
            if (path.status == NavMeshPathStatus.PathComplete && delta < 100f)
            {
                weaponPickups.Add(foundWeaponPickups[x].gameObject);
            }
            else
            {
                messageLog = string.Format("Weapon Pickup {0} is not reachable", foundWeaponPickups[x].gameObject.name);
                Debug.LogWarningFormat("{0}", messageLog);
                writeLog("<p>" + messageLog + "</p>");
            }
        }

        //Pickups is a GameObject thus we can not take directly their properties
        for (int x = 0; x < foundCubePickups.Length; x++)
        {
            path = new NavMeshPath();
            NavMesh.CalculatePath(transform.position, foundCubePickups[x].transform.position, NavMesh.AllAreas, path);
            delta = Mathf.Abs(transform.position.y - foundCubePickups[x].transform.position.y);

            //Added a complete path validator, No to add tiny pickups outside the edge of navmesh, because then player gets stuck
            if (path.status == NavMeshPathStatus.PathComplete && delta < 100f)
            {
                droppedCubesPickups.Add(foundCubePickups[x].gameObject);
            }
            else
            {
                messageLog = string.Format("cube Pickup {0} is not reachable", foundCubePickups[x].gameObject.name);
                Debug.LogWarningFormat("{0}", messageLog);
                writeLog("<p>" + messageLog + "</p>");
            }
        }

        // Cannot chekc path because the target (Transform) is a multiple body collider
        // thus, some legs are in the map, but other legss are not on the map
        for (int x = 0; x < enemies.Length; x++)
        {
            // Enemies are copied with no path check, so the target can be unreachable; SetNoTarget
            // and raycastTarget handle that case.
            enemies[x] = foundEnemies[x].gameObject;
        }
    }
    #endregion

    #region Close ponits, set and ckeck targets, if the target is too far go idle, if is closest set as target
    #region Identify weapon as Melee weapon check
    /// <summary>
    /// Identify weapon as Melee weapon check
    /// </summary>
    /// <param name="weapon"></param>
    /// <returns></returns>
    private bool IsMeleeWeapon(Weapon weapon)
    {
        // Matches a fixed set of WeaponID values, MP5_OLD included; any other id counts as ranged.
        if (
            weapon.id == WeaponID.Katana ||
            weapon.id == WeaponID.Machete ||
            weapon.id == WeaponID.MP5_OLD ||            
            weapon.id == WeaponID.BlueSword ||
            weapon.id == WeaponID.DualBlade ||
            weapon.id == WeaponID.GreenSaber ||
            weapon.id == WeaponID.RedSword ||
            weapon.id == WeaponID.Saber ||
            weapon.id == WeaponID.Sword
            )
            return true;
        else
            return false;
    }
    #endregion

    /// <summary>
    /// Switch to retreat state when the target stays unreachable in attack mode
    /// </summary>
    private void SetNoTarget()
    {

        // Acts only in Attack with a target less than 5 units above or below; it also sets the
        // deltaYpos that Update uses for aiming.
        if (target)
        {
            deltaYpos = Mathf.Abs(target.position.y - transform.position.y);

            if (aiState == AIState.Attack && deltaYpos < 5f)
            {
                // Frame time adds up while unlocked, and after timeNoLockMax seconds (5 by
                // default) the AI retreats. The timer is not cleared on that switch, so a later
                // unlocked Attack frame can trigger Retreat again at once.
                if (TargetNoLocked)
                {
                    timeNoLock += Time.deltaTime;

                    if (timeNoLock > timeNoLockMax)
                    {
                        messageLog = "Raycast target: No reachable";
                        Debug.LogWarning(messageLog);
                        writeLog("<p>" + messageLog + "</p>");
                        aiState = AIState.Retreat;
                    }
                }
                else
                {
                    // Logs on every locked frame and restarts the unlocked timer.
                    messageLog = "Raycast target: Reachable";
                    Debug.LogWarning(messageLog);
                    writeLog("<p>" + messageLog + "</p>");
                    timeNoLock = 0f;
                }
            }
        }
    }
    #endregion

    #region Fsm logic
    /// <summary>
    /// Locks for see item state
    /// </summary>
    private void playerStatus()
    {
        #region Player state if obtain power ups
        // Close the power-up popup when it is showing
        if (powerUpPopup.activeSelf)
        {
            // Closes the power-up popup whenever it appears so play continues.
            powerUpPopup.SetActive(false);
        }
        #endregion

        #region player are is set as Active
        // active save me popup was found
        if (saveMePopup.activeSelf)
        {
            // Either the save-me popup or the remove-ads popup marks a death.
            isDead = true;
        }

        // active ammo popup was found
        if (earnAmmoPopup.activeSelf)
        {
            // Consumed further down in this same call.
            needAmmo = true;
        }

        if (removeAdsPopup.activeSelf)
        {
            isDead = true;
        }

        // active continue button on result screen, with the result screen was found
        if (continueButton.activeSelf && UIResultScreen.activeSelf)
        {
            // Set only when both the continue button and the result screen are active.
            resultScreenOpen = true;
        }

        // Is player is dying and IAPPopup activeSelf then is IAPDead = true
        if (IAPPopup.activeSelf)
        {
            // Same object as removeAdsPopup, so a visible remove-ads popup sets both isDead and
            // IAPdead in one call.
            IAPdead = true;
        }

        // close the rate us popup
        if (rateUsPopup.activeSelf)
        {
            // Closed through its own manager on every frame it shows.
            rateUsPopup.GetComponent<RateUsManager>().Close();
        }
        #endregion

        #region Is player is dead!! Game Over
        // Claims the save-life offer, rebinds references and counts the death at most once per
        // DieCounterTime window.
        if (isDead)
        {
            isDead = false;
            saveLifeScript.SaveLife();
            InitParameters();

            if (canUseCounterTime)
            {
                canUseCounterTime = false;
                dieCounter++;
                counterTime = StartCoroutine("DieCounterTime");
            }
        }

        #region Is player dead!! Game Over, but on removeAds
        // Plays the video from the remove-ads popup and rebinds. If the isDead branch above has
        // just cleared canUseCounterTime, the same popup is not counted twice.
        if (IAPdead)
        {
            IAPdead = false;

            IAPSave.WatchVideo();
            InitParameters();

            if (canUseCounterTime)
            {
                canUseCounterTime = false;
                dieCounter++;
                counterTime = StartCoroutine("DieCounterTime");
            }
        }
        #endregion
        #endregion

        #region if player need Ammo
        if (needAmmo)
        {
            needAmmo = false;
            // Claims the reward and counts it; level is recomputed from the scene name as in
            // Start.
            earnAmmoScript.RewardAmmo();
            ammoCounter++;

            level = scene.name.Substring(5);
            InitParameters();
        }
        #endregion
      
        #region game ove 
        if (resultScreenOpen)
        {
            resultScreenOpen = false;
            // Advances from the result screen to the next level.
            resultScreenController.NextLevel();
        }
        #endregion
    }
 
    /// <summary>
    /// Prevents counting the same death more than once
    /// </summary>
    /// <returns></returns>
    IEnumerator DieCounterTime()
    {
        // After two seconds, further deaths can be counted again.
        yield return new WaitForRealSeconds(2f);
        canUseCounterTime = true;
    }

    /// <summary>
    /// if there is ammo or bullets left is true
    /// </summary>
    /// <returns></returns>
    private bool checkAmmo()
    {
        // True when either reserve ammo or loaded bullets remain; false only when both are zero or
        // below.
        if (playerWeapon.activeWeapon.ammo > 0 || playerWeapon.activeWeapon.bulletsLeft > 0)
            return true;
        else
            return false;
    }

    /// <summary>
    /// FSM state logic
    /// </summary>
    private void stateMachine()
    {
        // The order is fixed: fields are refreshed, a pickup mode may be chosen, a nearby enemy or
        // a hit overrides that choice, the range checks run, and finally the switch performs the
        // action for the resulting state.
        Debug.LogFormat("<color=green><b>FINITE STATE MACHINE CALL</b></color>");

        //Minimum Ammo Percentage
        float minimumAmmo = playerWeapon.activeWeapon.ammo * (minimumAmmoPercentage / 100f);

        currentWeaponNoEmpty = checkAmmo();

        // Without a target or an enabled agent, distanceToTarget keeps its previous value.
        if (target && agent.enabled)
        {
            distanceToTarget = agent.remainingDistance;
            remainingDistanceToTarget = agent.remainingDistance;
        }

        if (isMelee)
        {
            // consider agent.radius
            stopDistanceMax = stopDistanceMinMelee;
        }
        else
        {
            // With a ranged weapon, an enemy in the front or own cell during Attack within
            // gridSize (1 unit, squared 1 by default) also gets the melee stop distance.
            if ((gridObjects[0].tag == "Enemy" || gridObjects[8].tag == "Enemy") && aiState == AIState.Attack && distanceToEnemy < (gridSize * gridSize))
                stopDistanceMax = stopDistanceMinMelee;
            else
            {
                // consider agent.radius
                stopDistanceMax = 1f;
            }
        }

        //If the navmesh is badly calculated it will be affected, that is why to put a distance threshold
        minimalSquareDistanceToPickup = (PickupProximity * PickupProximity);

        // Squared comparison: with 400, pickups are allowed only when no enemy is within 400
        // units.
        if (distanceToEnemy > (safeMinimumDistance * safeMinimumDistance))
        {
            isSafeToPickup = true;
        }
        else
            isSafeToPickup = false;

        // distanceToEnemy is squared, so comparing it with the raw 400 forces Attack for enemies
        // within 20 units.
        if (distanceToEnemy < safeMinimumDistance)
        {
            aiState = AIState.Attack;
        }

        //if is first time obtaining a melee weapon we need to get as soon as possible
        if (isMelee && distanceToWeaponPickup < minimalSquareDistanceToPickup && isFirstTimeWeapon)
        {
            // The first-weapon rule ignores getHit and isSafeToPickup, but the override below can
            // still replace it with Attack.
            aiState = AIState.PickupWeaponMode;
            messageLog = "Pickup first weapon";
            Debug.LogFormat(messageLog);
            writeLog("<p>" + messageLog + "</p>");
        }
        else if (!getHit && distanceToHealthPickup < minimalSquareDistanceToPickup && isSafeToPickup && null != closestHeathPickup && healthPickups.Count != 0 && aiState != AIState.Attack)
        {
            // Health comes before cubes, weapons and ammo; each needs no recent hit,
            // isSafeToPickup, a known pickup and a state other than Attack.
            aiState = AIState.PickupHealthMode;
            messageLog = "Pickup closest health pickup";
            Debug.LogFormat(messageLog);
            writeLog("<p>" + messageLog + "</p>");
        }
        else if (!getHit && distanceToDroppedCubes < minimalSquareDistanceToDroppedCube && isSafeToPickup && null != closestDroppedCubePickup && aiState != AIState.Attack)
        {
            // Unlike the other pickup choices, this one does not check that the cube list is
            // non-empty.
            aiState = AIState.PickupDroppedCubeMode;
            messageLog = "Pickup closest cube";
            Debug.LogFormat(messageLog);
            writeLog("<p>" + messageLog + "</p>");
        }
        else if (!getHit && distanceToWeaponPickup < minimalSquareDistanceToPickup && isSafeToPickup && null != closestWeaponPickup && weaponPickups.Count != 0 && aiState != AIState.Attack)
        {
            aiState = AIState.PickupWeaponMode;
            messageLog = "Pickup closest weapon";
            Debug.LogFormat(messageLog);
            writeLog("<p>" + messageLog + "</p>");
        }
        else if (!getHit && distanceToAmmoPickup < minimalSquareDistanceToPickup && isSafeToPickup && null != closestAmmoPickup && ammoPickups.Count != 0 && aiState != AIState.Attack)
        {
            aiState = AIState.PickupAmmoMode;
            messageLog = "Pickup closest ammo";
            Debug.LogFormat(messageLog);
            writeLog("<p>" + messageLog + "</p>");
        }

        // Runs after the pickup choice, so a recent hit or an enemy inside safeMinimumDistance
        // squared turns any state into Attack when a target exists. It then rebinds and rescans
        // immediately.
        if (getHit || distanceToEnemy < (safeMinimumDistance * safeMinimumDistance))
        {
            if (target)
            {
                aiState = AIState.Attack;

                InitParameters();
                findObjects();
                selectClosestTarget();
            }
        }

        //Melee cicle weapon, if has more that 2 melee weapons
        if (isMelee && playerWeapon.weapons.Count > 2 && aiState != AIState.Attack)
        {
            // With a melee weapon and more than two weapons, and outside Attack, CicleWeapons is
            // tried; it switches only when the active weapon's ammo is 0.
            CicleWeapons();
        }

        // The range checks are skipped during Retreat and every pickup mode, so distance does not
        // interrupt them.
        if (aiState != AIState.Retreat && aiState != AIState.PickupHealthMode && aiState != AIState.PickupAmmoMode &&  aiState != AIState.PickupWeaponMode && aiState != AIState.PickupDroppedCubeMode)
        {
            // A path length exactly equal to listenRadius matches none of the three branches and
            // keeps the current state.
            if (distanceToTarget > listenRadius)
            {
                aiState = AIState.Idle;
            }
            else if (distanceToTarget < listenRadius && distanceToTarget > attackRadius)
            {
                // Chase needs hit points above minimumHealth and a weapon with ammo.
                if (fpsPlayer.hitPoints > minimumHealth && currentWeaponNoEmpty)
                    aiState = AIState.Chase;
                else if (!currentWeaponNoEmpty)
                {
                    // Either cycle weapons or keep the state, which leaves any reload to the
                    // weapon; see rechargeWeapon for the odds.
                    int ri = UnityEngine.Random.Range(0, rechargeWeapon);

                    if (ri == 0)
                    {
                        aiState = AIState.CicleWeapons;
                        messageLog = "Switching weapons";
                        Debug.LogFormat(messageLog);
                        writeLog("<p>" + messageLog + "</p>");
                    }
                    else
                    {
                        messageLog = "Recharging Weapon";
                        Debug.LogFormat(messageLog);
                        writeLog("<p>" + messageLog + "</p>");
                    }
                }
                else
                {
                    // Reached when hit points are at or below minimumHealth while the weapon still
                    // has ammo.
                    aiState = AIState.FindItems;
                    messageLog = "Player Finding Items";
                    Debug.LogFormat(messageLog);
                    writeLog("<p>" + messageLog + "</p>");
                }
            }
            else if (distanceToTarget <= attackRadius)
            {
                // A melee weapon attacks regardless of ammo or health.
                if (isMelee)
                {
                    aiState = AIState.Attack;
                    messageLog = "Player Attacking with Melee weapon";
                    Debug.LogFormat(messageLog);
                    writeLog("<p>" + messageLog + "</p>");
                }
                else if (currentWeaponNoEmpty && fpsPlayer.hitPoints > minimumHealth)
                {
                    aiState = AIState.Attack;
                    messageLog = "Player Attacking";
                    Debug.LogFormat(messageLog);
                    writeLog("<p>" + messageLog + "</p>");
                }
                else if (!currentWeaponNoEmpty)
                {
                    int ri = UnityEngine.Random.Range(0, rechargeWeapon);

                    if (ri == 0)
                    {
                        aiState = AIState.CicleWeapons;
                        messageLog = "Switching weapons";
                        Debug.LogFormat(messageLog);
                        writeLog("<p>" + messageLog + "</p>");
                    }
                    else
                    {
                        messageLog = "Recharging Weapon";
                        Debug.LogFormat(messageLog);
                        writeLog("<p>" + messageLog + "</p>");
                    }
                }
                else if (fpsPlayer.hitPoints < minimumHealth)
                {
                    // Hit points exactly equal to minimumHealth with ammo fall through every
                    // branch and keep the current state.
                    aiState = AIState.FindItems;
                    messageLog = "Player Finding Items";
                    Debug.LogFormat(messageLog);
                    writeLog("<p>" + messageLog + "</p>");
                }
            }
        }
        else if (distanceToTarget <= 0f && aiState != AIState.Retreat)
        {
            // Reached only in a pickup mode whose remaining distance is zero or less, and forces a
            // rescan.
            findObjects();
            refreshTargets();
        }
   
        switch (aiState)
        {
            case AIState.Idle:
                TargetNoLocked = false;
                if(activeWeapon)
                    activeWeapon.aiFire = false;
                break;
            case AIState.Chase:
                TargetNoLocked = false;
                if (activeWeapon)
                    activeWeapon.aiFire = false;
                break;
            case AIState.Attack:
                // The only place activeWeapon is refreshed. raycastTarget decides whether to fire,
                // then the body turns to face the target.
                activeWeapon = playerWeapon.activeWeapon;
                raycastTarget();
                transform.LookAt(target);
                break;
            case AIState.Retreat:
                // raycastTarget may set firing on for an enemy in cell 0 or 8, but the line after
                // it sets it off, so the last assignment leaves firing off.
                Retreat();
                raycastTarget();
                if (activeWeapon)
                    activeWeapon.aiFire = false;
                break;
            case AIState.FindItems:
                // FindItems can call stateMachine again in this same frame.
                FindItems();
                if (activeWeapon)
                    activeWeapon.aiFire = false;
                break;
            case AIState.CicleWeapons:
                CicleWeapons();
                if (activeWeapon)
                    activeWeapon.aiFire = false;
                break;
            case AIState.Dead:
                break;
        }
    }

    /// <summary>
    /// CicleWeapons function
    /// </summary>
    private void CicleWeapons()
    {
        // if ammo is zero, select next weapon
        int currentWeaponIndex = playerWeapon.CurrentWeaponIndex;
     
        // Switches only when reserve ammo is exactly 0; the log shows the index from before the
        // switch.
        if (playerWeapon.activeWeapon.ammo == 0)
        {
            playerWeapon.SwitchToNext();

            messageLog = string.Format("<color=green><b>Cicling weapon: {0}, Weapon: {1}</b></color>", currentWeaponIndex, playerWeapon.activeWeapon.id);
            Debug.LogFormat("{0}", messageLog);
            writeLog("<p>" + messageLog + "</p>");
        }

        // Rebinds references after any weapon change.
        InitParameters();
    }

    /// <summary>
    /// Close target function
    /// </summary>
    private void selectClosestTarget() 
	{
        //Evaluate all health pickup
        for (int i = 0; i < healthPickups.Count; i++)
        {
            // The minimum carries over between calls: a pickup replaces the stored one only if it
            // is strictly nearer than the stored squared distance and less than 4 units above or
            // below. For example, with 50 stored and pickups at 80 then 30, 80 is rejected and 50
            // restored, then 30 is accepted.
            if (null != healthPickups[i])
            {
                Transform shortTransform = healthPickups[i].GetComponent<Transform>();
                float minvalHealth = distanceToHealthPickup;
                // Squared distance, so no square root is taken.
                distanceToHealthPickup = (new Vector3(shortTransform.position.x - transform.position.x, shortTransform.position.y - transform.position.y, shortTransform.position.z - transform.position.z)).sqrMagnitude;
                deltaHealthYpos = Mathf.Abs(shortTransform.position.y - transform.position.y);

                //Added a threshold for y value consided as too different to the player
                if (distanceToHealthPickup < minvalHealth && deltaHealthYpos < 4f)
                {
                    closestHeathPickup = healthPickups[i];
                }
                else
                {
                    distanceToHealthPickup = minvalHealth;
                }
            }
        }

        //Evaluate all ammo pickup
        for (int i = 0; i < ammoPickups.Count; i++)
        {
            if (null != ammoPickups[i])
            {
                Transform shortTransform = ammoPickups[i].GetComponent<Transform>();
                float minvalAmmo = distanceToAmmoPickup;
                distanceToAmmoPickup = (new Vector3(shortTransform.position.x - transform.position.x, shortTransform.position.y - transform.position.y, shortTransform.position.z - transform.position.z)).sqrMagnitude;
                deltaAmmoYpos = Mathf.Abs(shortTransform.position.y - transform.position.y);

                //Added a threshold for y value consided as too different to the player
                if (distanceToAmmoPickup < minvalAmmo && deltaAmmoYpos < 4f)
                {
                    closestAmmoPickup = ammoPickups[i];
                }
                else
                {
                    distanceToAmmoPickup = minvalAmmo;
                }
            }
        }

        //Evaluate all weapon pickup
        for (int i = 0; i < weaponPickups.Count; i++)
        {
            if(null != weaponPickups[i])
            {
                Transform shortTransform = weaponPickups[i].GetComponent<Transform>();
                float minvalWeapon = distanceToWeaponPickup;
                distanceToWeaponPickup = (new Vector3(shortTransform.position.x - transform.position.x, shortTransform.position.y - transform.position.y, shortTransform.position.z - transform.position.z)).sqrMagnitude;
                deltaWeaponYpos = Mathf.Abs(shortTransform.position.y - transform.position.y);

                //Added a threshold for y value consided as too different to the player
                if (distanceToWeaponPickup < minvalWeapon && deltaWeaponYpos < 4f)
                {
                    closestWeaponPickup = weaponPickups[i];
                }
                else
                {
                    distanceToWeaponPickup = minvalWeapon;
                }
            }
        }

        //Evaluate all cube pickup
        for (int i = 0; i < droppedCubesPickups.Count; i++)
        {
            if (null != droppedCubesPickups[i])
            {
                Transform shortTransform = droppedCubesPickups[i].GetComponent<Transform>();
                float minvalDropCub = distanceToDroppedCubes;
                distanceToDroppedCubes = (new Vector3(shortTransform.position.x - transform.position.x, shortTransform.position.y - transform.position.y, shortTransform.position.z - transform.position.z)).sqrMagnitude;
                deltaCubeYpos = Mathf.Abs(shortTransform.position.y - transform.position.y);

                //Added a threshold for y value consided as too different to the player
                if (distanceToDroppedCubes < minvalDropCub && deltaCubeYpos < 4f)
                {
                    closestDroppedCubePickup = droppedCubesPickups[i];
                }
                else
                {
                    distanceToDroppedCubes = minvalDropCub;
                }
            }
        }

        //Evaluate all enemies
        distanceToEnemy = Mathf.Infinity;
        // The enemy search starts from Infinity on each call, so the nearest enemy always wins;
        // with no enemies, target keeps its previous value.
        for (int i = 0; i < enemies.Length; i++)
        {
            Transform shortTransform = enemies[i].GetComponent<Transform>();
            float minval = distanceToEnemy;
            distanceToEnemy = (new Vector3(shortTransform.position.x - transform.position.x, shortTransform.position.y - transform.position.y, shortTransform.position.z - transform.position.z)).sqrMagnitude;

            if (distanceToEnemy < minval) 
			{
                closestEnemy = enemies[i];
                // target always follows the current nearest enemy.
                target = closestEnemy.transform;
			}
            else
            {
                distanceToEnemy = minval;
            }

        }
    }

    /// <summary>
    /// Raycasts the target to see if can shoot
    /// </summary>
    private void raycastTarget()
    {
        RaycastHit hit;
        // Works in two steps: a fire decision from grid cells and distances, then a raycast along
        // direction that can override it and set TargetNoLocked.
        Vector3 pos = transform.position + heightOffset;

        Debug.DrawRay(pos, transform.forward * attackRadius, Color.green);

        // An enemy in cell 0 or 8 during Attack within attackRadius (squared, 625 for 25): fire
        // and close to 1 unit.
        if ((gridObjects[0].tag == "Enemy" || gridObjects[8].tag == "Enemy") && aiState == AIState.Attack && distanceToEnemy <= (attackRadius * attackRadius) && target)
        {
            activeWeapon.aiFire = true;
            stopDistance = 1f;
        }
        else if (gridObjects[0].tag == "Enemy" && aiState == AIState.Retreat || gridObjects[8].tag == "Enemy" && aiState == AIState.Retreat && target)
        {
            // Since && binds tighter than ||, the condition above reads as (cell 0 and Retreat) or
            // (cell 8 and Retreat and a target).
            activeWeapon.aiFire = true;    //Added in case that is retreating and have and enemy on the way
        }

        else if (remainingDistanceToTarget < 2f && aiState == AIState.Attack && distanceToEnemy <= 10f && target)
        {
            // Point-blank case: remaining path under 2 and an enemy within about 3.16 units
            // (squared distance 10).
            Debug.LogWarningFormat("<color=blue>Firing!!, ENEMY TO CLOSE!!</color>");
            messageLog = "Firing!!, ENEMY TO CLOSE!!, changing stop distance to 1";
            writeLog("<p>" + messageLog + "</p>");
            activeWeapon.aiFire = true;
            stopDistance = 1f;
        }
        else
        {
            activeWeapon.aiFire = false;
        }

        // With no maxDistance argument the ray length is not limited. The grid cells sit on layer
        // 2 and are not hit.
        if (Physics.Raycast(pos, direction * (attackRadius), out hit))
        {
            RaycastHitObject = hit.transform.gameObject;
            
            // 30 is a squared distance, about 5.48 units.
            if (gridObjects[0].tag == "Enemy" && distanceToEnemy <= 30)
            {
                Debug.LogWarning("Target is in the inner grid");
                
                if (distanceToEnemy <= (attackRadius * attackRadius))
                {
                    Debug.LogWarning("Target is in range");

                    // A non-Enemy hit while an enemy sits in the front cell is taken to mean the
                    // enemy is around a corner. The lock is dropped and a zero stopping distance
                    // lets the agent walk up to it.
                    if (hit.transform.gameObject.tag != "Enemy")
                    {
                        Debug.LogWarning("Target is behind the corner, raycast get no target");
                        TargetNoLocked = true;
                        InitParameters();
                        refreshTargets();
                        SetNoTarget();
                        activeWeapon.aiFire = false;
                        stopDistance = 0f;
                    }
                }
            }
            else if (hit.transform.gameObject.tag == "Enemy" || gridObjects[0].tag == "Enemy" || gridObjects[8].tag == "Enemy")
            {
                // Enemy struck by the ray, or adjacent in cell 0 or 8: the target counts as
                // locked.
                TargetNoLocked = false;
                messageLog = string.Format("Enemy found: {0}", hit.transform.gameObject.name);
                Debug.LogFormat("{0}", messageLog);
                writeLog("<p><font color='blue'>" + messageLog + "</font></p>"); 
                
                if (isMelee)
                {
                    // A melee weapon fires only when the hit is within stopDistanceMax or an enemy
                    // is adjacent.
                    if (hit.distance <= stopDistanceMax || gridObjects[0].tag == "Enemy" || gridObjects[8].tag == "Enemy")
                    {
                        activeWeapon.aiFire = true;
                        messageLog = "Hit with the melee weapon";
                        Debug.LogFormat("{0}", messageLog);
                        writeLog("<p>" + messageLog + "</p>");
                    }
                }
                else
                {
                    activeWeapon.aiFire = true;
                    messageLog = "Firing the weapon";
                    Debug.LogFormat("{0}", messageLog);
                    writeLog("<p>" + messageLog + "</p>");
                }

                // consider agent.radius
                stopDistance = stopDistanceMax;
            }
        }
        else if( gridObjects[0].tag != "Enemy" && aiState == AIState.Attack && distanceToEnemy <= (stuckDistance * stuckDistance))
        {
            // No hit, not adjacent, and close during Attack: the target is unlocked, and with a
            // null target all distances are reset before rescanning.
            activeWeapon.aiFire = false;
            TargetNoLocked = true;
            if (null == target)
            {
                distanceToEnemy = Mathf.Infinity;
                distanceToAmmoPickup = Mathf.Infinity;
                distanceToHealthPickup = Mathf.Infinity;
                distanceToWeaponPickup = Mathf.Infinity;
                distanceToDroppedCubes = Mathf.Infinity;
                refreshTargets();
                InitParameters();
            }
        }
        else
        {
            // Any other case without a hit has the same effect, so SetNoTarget's timer keeps
            // running.
            activeWeapon.aiFire = false;
            TargetNoLocked = true;
            if (null == target)
            {
                distanceToEnemy = Mathf.Infinity;
                distanceToAmmoPickup = Mathf.Infinity;
                distanceToHealthPickup = Mathf.Infinity;
                distanceToWeaponPickup = Mathf.Infinity;
                distanceToDroppedCubes = Mathf.Infinity;
                refreshTargets();
                InitParameters();
            }
        }
    }

    /// <summary>
    /// Retreat function
    /// </summary>
    private void Retreat()
    {
        // Called every frame in Retreat, but canRetreat limits it to one destination per retreat.
        activeWeapon.aiFire = false;

        if (canRetreat)
        {
            //Right back retreat chooses a random side
            Vector3 retreatDestination;
            // A missing left cell sends the retreat to the left and a missing right cell to the
            // right, each retreatMaxDistance away.
            if(null == gridObjects[6])
            {
                retreatDestination = transform.right * -1f * retreatMaxDistance + transform.position;
            }
            else if (null == gridObjects[2])
            {
                retreatDestination = transform.right * retreatMaxDistance + transform.position;
            }
            else
            {
                // Backward diagonal in world axes; with retreatMaxDistance 5 and ways giving 1,
                // the offset is (5,0,-5), about 7.07 units away.
                retreatDestination = new Vector3(ways[UnityEngine.Random.Range(0, ways.Length)], 0, -1f) * retreatMaxDistance + transform.position;
            }
            
            agent.SetDestination(retreatDestination); 
            setDummyPosition(retreatDestination, path);
            messageLog = "Retreating...";
            Debug.LogFormat("{0}", messageLog);
            writeLog("<p>" + messageLog + "</p>");
            canRetreat = false;
            // Starts the timer that ends the retreat, by method name.
            retreatTimer = StartCoroutine("RetreatTime");
        }
    }

    /// <summary>
    /// Coroutine to the retreat
    /// </summary>
    /// <returns></returns>
    IEnumerator RetreatTime()
    {
        // After retreatMaxTime seconds, distanceToTarget is cleared and the agent heads back to
        // the target before control returns through Idle.
        yield return new WaitForSeconds(retreatMaxTime);

        distanceToTarget = Mathf.Infinity;
        if (target)
        {
            agent.SetDestination(target.position);
            setDummyPosition(target.position, path);
        }

        aiState = AIState.Idle;
        InitParameters();
        // Reopened last, so the next Retreat call can start a new retreat.
        canRetreat = true;
    }

    /// <summary>
    /// Find Items function
    /// </summary>
    private void FindItems()
    {
        // Priority is health first, then ammo or a weapon; when neither is needed the state
        // returns to Chase.
        float health = fpsPlayer.hitPoints;
        int bulletsLeft = playerWeapon.activeWeapon.bulletsLeft;
        int maxAmmo = playerWeapon.activeWeapon.ammo;

        // Stops on the item rather than short of it.
        stopDistance = 0f;

        if (health < minimumHealth)
        {
            if (null != closestHeathPickup)
            {
                agent.SetDestination(closestHeathPickup.transform.position);
                setDummyPosition(closestHeathPickup.transform.position, path);
                messageLog = string.Format("Finding Health pickup... distance: {0}", distanceToHealthPickup);
                Debug.LogFormat("{0}", messageLog);
                writeLog("<p>" + messageLog + "</p>");
            }
        }
        else if (bulletsLeft < (maxAmmo * (minimumAmmoPercentage / 100f)))
        {
            // For example, 90 reserve ammo at 20 percent gives 18, so fewer than 18 loaded bullets
            // send the AI for ammo.
            if (null != closestAmmoPickup)
            {
                agent.SetDestination(closestAmmoPickup.transform.position);
                setDummyPosition(closestAmmoPickup.transform.position, path);
                messageLog = string.Format("Finding Ammo pickup... distance: {0}", distanceToAmmoPickup);
                Debug.LogFormat("{0}", messageLog);
                writeLog("<p>"+ messageLog + "</p>");
            }
            else if (null != closestWeaponPickup)
            {
                // A weapon pickup is the fallback when no ammo pickup is known.
                agent.SetDestination(closestWeaponPickup.transform.position);
                setDummyPosition(closestWeaponPickup.transform.position, path);
                messageLog = string.Format("Finding Weapon pickup... distance: {0}", distanceToWeaponPickup);
                Debug.LogFormat("{0}", messageLog);
                writeLog("<p>" + messageLog + "</p>");
            }
        }
        else
        {
            //Enemy updating if none target and wait is to much time to find more pickups
            findObjects();
            refreshTargets();

            //if already got ammo
            aiState = AIState.Chase;
            // Re-enters stateMachine in this same frame with Chase set.
            stateMachine();
        }
    }

    /// <summary>
    /// Check weapon status
    /// </summary>
    private void WeaponsStatus()
    {
        // weapons now points at the player's own list.
        weapons = playerWeapon.weapons;
        int wIndex = playerWeapon.CurrentWeaponIndex;

        int limitSwitch = 100;

        // Only when the weapon is empty or melee. The last ranged weapon with more than 10 bullets
        // wins; e.g. melee at 0, 30 bullets at 1 and 5 at 2 gives index 1.
        if (!currentWeaponNoEmpty || isMelee)
        {
            for (int i = 0; i < weapons.Count; i++)
            {
                if (!IsMeleeWeapon(weapons[i]) && weapons[i].bulletsLeft > 10)
                {
                    isFirstTimeWeapon = false;
                    wIndex = i;
                }
            }
        }

        if (wIndex != playerWeapon.CurrentWeaponIndex)
        {
            // Steps with SwitchToNext until the current index matches the desired one, at most 100
            // steps.
            do
            {
                limitSwitch--;

                playerWeapon.SwitchToNext();

                messageLog = string.Format("Changing weapon: Current {0}, desired {1}", playerWeapon.CurrentWeaponIndex, wIndex);
                Debug.LogFormat("{0}", messageLog);
                writeLog("<p>" + messageLog + "</p>");
            } while (wIndex != playerWeapon.CurrentWeaponIndex && limitSwitch > 0);
        }
    }

    /// <summary>
    /// It was issued by the Player_TriggerColliders.cs
    /// </summary>
    public void UnderAttack()
    {
        // Each hit extends the window: the previous timer is stopped and a new one started.
        getHit = true;

        if (underAttackTimer != null)
            StopCoroutine(underAttackTimer);

        underAttackTimer = StartCoroutine("ImUnderAttack");
    }

    /// <summary>
    /// Coroutine to the under Attack go on
    /// </summary>
    /// <returns></returns>
    IEnumerator ImUnderAttack()
    {
        // Clears getHit once UnderAttackTime seconds pass without another hit.
        yield return new WaitForSeconds(UnderAttackTime);

        getHit = false;
    }
    #endregion

    #region Other methods
    //Time test
    void timer()
    {
        // Counts only while active and not marked dead.
        if (isActive && !isDead)
        { 
            timeInSeconds += Time.deltaTime;

            // Writes a line to both logs on every counting frame.
            writeLog("Time: " + timeInSeconds);

            //kill player if is more that 20 minutes
            if (timeInSeconds > 1200f)
            {
                messageLog = "Time to finish level reach more than 20 minutes";
                writeLog("<p>" + messageLog + "</p>");

                messageLog = string.Format("Game: {0}, Level: {1}", Application.productName, scene.name);
                writeLog("<p>" + messageLog + "</p>");

                messageLog = string.Format("Player position: {0}\nAI state:{1}", transform.position.ToString(), aiState.ToString());
                writeLog("<p>" + messageLog + "</p>");

                if (target)
                {
                    messageLog = string.Format("Target name: {0}\nTarget Position:{1}", target.gameObject.name, target.position.ToString());
                    writeLog("<p>" + messageLog + "</p>");
                }

                // Saved in outputPath, the same folder as the HTML log, so the relative img source
                // below resolves.
                TakeScreenshot();
                writeLog("<p>Screenshot: <img src='Screenshot.png' alt='Last Position' style='width: 1440px; height: 900px;'> </p>");
                Debug.LogError("PlayerAI session terminated!!");
                // Application.Quit has no effect in the editor.
                Application.Quit();
            }
        }
    }

    /// <summary>
    /// Create grid on Player AI
    /// </summary>
    private void createColliderGrid()
    { 
        // The pivot starts at the world origin with no rotation, and the cells are placed around
        // it, so their offsets act as local offsets once Update moves and turns the pivot.
        GridPivot = new GameObject("Grid");
        // Parented to the AIPlayer that FindObjectOfType returns, which is this one when only a
        // single instance exists.
        GridPivot.transform.parent = FindObjectOfType<AIPlayer>().transform;

        for (int i = 0; i < gridObjects.Length; i++)
        {
            GameObject obj = new GameObject("gridOBJ" + i);

            obj.AddComponent<BoxCollider>();
            obj.GetComponent<BoxCollider>().size = new Vector3(gridSize, 2f, gridSize);     //Will graw in x y z dimentios, thus we should keep y size to 2 to avoid misdetections
            obj.GetComponent<BoxCollider>().isTrigger = true;

            // A Rigidbody is needed for trigger events; gravity off and frozen constraints keep
            // the cell from moving on its own.
            obj.AddComponent<Rigidbody>();
            obj.GetComponent<Rigidbody>().useGravity = false;
            obj.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;

            // Each cell gets a GridObjectController.
            obj.AddComponent<GridObjectController>();

            //adding the grid to the player
            obj.transform.position = new Vector3(GridPivot.transform.position.x + gridX[i] * gridSize,
                                                GridPivot.transform.position.y,
                                                GridPivot.transform.position.z + gridZ[i] * gridSize);

            obj.transform.parent = GridPivot.transform;

            gridObjects[i] = obj;
            // Layer 2 is Unity's built-in Ignore Raycast layer, so default-mask raycasts such as
            // the one in raycastTarget pass through the cells.
            obj.layer = 2;

            Debug.LogFormat("<color=green><b>Grid Object {0} created</b></color>", obj.name);
        }
    }

    /// <summary>
    /// The FindClosestEdgeTool is used to add momentum to player, to jump
    /// when reaches a wall
    /// </summary>
    private void FindClosestEdgeTool()
    {
        NavMeshHit hit;
        // When no edge is found, the flag keeps its previous value.
        if (NavMesh.FindClosestEdge(transform.position, out hit, NavMesh.AllAreas))
        {
            Debug.DrawRay(hit.position, Vector3.up, Color.black);

            if (hit.distance < 1f)
            {
                AIIsOnOffMeshLink = true;
            }
            else
            {
                AIIsOnOffMeshLink = false;
            }
        }
    }

    /// <summary>
    /// Log function
    /// </summary>
    /// <param name="message"></param>
    public static void writeLog(string message)
    {
        // The text log gets a trailing newline; the HTML log gets the raw message.
        string accumulatedMessage = message + "\n";
        // Appends to a plain text log under persistentDataPath, which this class never clears.
        File.AppendAllText(Application.persistentDataPath + "/playerAILog.txt", accumulatedMessage);

        CreateEntry("body", message);
    }

    /// <summary>
    /// Creates entries on the outputfile.html
    /// </summary>
    /// <param name="tagName"></param>
    /// <param name="message"></param>
    public static void CreateEntry(string tagName, string message)
    {
        // outputPath is joined directly to the file name, so it must end with a path separator.
        string pathOutput = outputPath + "playerAILog.html";

        //convert name to the html format from the parametre name
        string endValue = string.Format("</{0}>", tagName);

        //Again read the whole file, if the template made it
        if (!File.Exists(pathOutput))
        {
            // No HTML log yet: the message goes only to the text file.
            return;
        }
        string[] allLines = File.ReadAllLines(pathOutput);
        List<string> myList = new List<string>(allLines);

        Debug.LogFormat("Number of lines: {0} Array, Number of lines: {1} List", allLines.Length, myList.Count);

        //Insert the text in the correct context, if the end value stands alone on a line
        int endIndex = myList.IndexOf(endValue);
        // IndexOf needs a line exactly equal to the closing tag, so an indented closing tag is not
        // matched and the message is dropped.
        if (endIndex < 0)
        {
            return;
        }
        // Inserted just before the closing tag, so entries stay inside the body. The whole file is
        // read and rewritten for each message.
        myList.Insert(endIndex, message);
        string[] resultLines = myList.ToArray();

        //Save the file again
        File.WriteAllLines(pathOutput, resultLines);
    }

    /// <summary>
    /// Make a copy of the HTML template file on the Persistent path
    /// </summary>
    public static void CreateHTMLDocument()
    {
        // Both File.Exists checks below test the same template file in persistentDataPath.
        string pathOutput = outputPath + "playerAILog.html";
        string pathTemplate = Path.Combine(Application.persistentDataPath, "playerAILogTemplate.html");

        // Copies the template to a playerAILog.html in persistentDataPath, overwriting any earlier
        // one.
        if (File.Exists(Application.persistentDataPath + "/playerAILogTemplate.html"))
        {
            Debug.Log("HTML Template founded on Resources");
            //Copy the file on the persistent path to update
                File.Copy(Application.persistentDataPath + "/playerAILogTemplate.html", Application.persistentDataPath + "/playerAILog.html", true);
        }
        else
        {
            Debug.Log("HTML Template NOT founded on Resources (1)");
        }

        // Copies the same template to the outputPath log that CreateEntry writes to; overwriting
        // means each Awake restarts the HTML log from the template.
        if (File.Exists(pathTemplate))
        {
            Debug.Log("HTML Template founded on Resources");
            //Copy the file on the persistent path to update
            File.Copy(pathTemplate, pathOutput, true);
        }
        else
        {
            Debug.Log("HTML Template NOT founded on Resources (2)");
        }
    }

    private void ClearLog()
    {
    }
    #endregion
    #endregion
    #region take screenshot
    /// <summary>
    /// Renders the Main Camera offscreen at screen size and writes a PNG into outputPath.
    /// </summary>
    void TakeScreenshot()
    {
        Camera camera = GameObject.Find("Main Camera").GetComponent<Camera>();
        // 24-bit depth buffer so the offscreen render keeps correct depth ordering.
        RenderTexture renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
        camera.targetTexture = renderTexture;
        camera.Render();
        camera.targetTexture = null;
        // ReadPixels reads from RenderTexture.active, so the render texture must be active before
        // the read.
        RenderTexture.active = renderTexture;

        Texture2D texture2D = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        texture2D.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        texture2D.Apply();
        // The active render texture is cleared so later rendering targets the screen again.
        RenderTexture.active = null;
        byte[] bytes = texture2D.EncodeToPNG();
        Destroy(texture2D);

        string filename = outputPath + "Screenshot.png";

        if (!File.Exists(filename))
        {
            File.Delete(filename);
        }
        // WriteAllBytes replaces any existing file with the new image.
        File.WriteAllBytes(filename, bytes);
    }
    #endregion
 }
