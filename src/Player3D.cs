/*
 * Runs a player character on the x–y plane through a CharacterController. Update reads input into
 * a per-key state table, handles the pause, clear, chapter and stage menus, then runs one of three
 * states (normal, dead, dash attack) unless the scene is fading. The normal state integrates
 * velocity, acceleration and per-frame distance under gravity. It uses raycasts from the
 * controller's capsule to find ground, ceilings and walls, which drive wall riding, jumps and
 * double jumps; IsSandwichedInBetween applies the same kind of probe to sandwiching objects. The
 * dash attack spends the combo gauge, moves along the aim direction and sweeps for enemies. Menus
 * freeze time through Time.timeScale and clear the key table when they close, so the closing press
 * does not reach gameplay.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Ionic.Zlib;
using UnityEngine.EventSystems;
using InControl;

public class Player3D : MonoBehaviour
{
    public float speed = 3;
    public bool enableDoubleJump = true;
    public float jumpForce = 200;
    public float dashForce = 100;
    /// <summary>
    /// Vertical acceleration in units per second squared, applied while airborne. UpdateWallRiding
    /// also uses its sign to pick the clamp range when the player detaches from a wall.
    /// </summary>
    public float gravity =-8;
    /// <summary>
    /// Per-second threshold. The falling animation starts once a frame's vertical distance drops
    /// below fallingDist * Time.deltaTime, for example -0.2 * 0.0167 ≈ -0.0033 at 60 fps.
    /// </summary>
    public float fallingDist = -0.2f;
    /// <summary>
    /// Per-second threshold for a ground jump after walking off a ledge. While the animation is
    /// still Stand or Run and no jump is active, a frame's vertical distance above safeJumpingDist
    /// * Time.deltaTime still counts as safe footing.
    /// </summary>
    public float safeJumpingDist = -0.1f;
    /// <summary>
    /// Starting value of wallAccel after a wall jump or a key-driven detach. wallAccel then decays
    /// by |wallAddForce| per second while the push away from the wall lasts.
    /// </summary>
    public float wallForce = 150;
    /// <summary>
    /// Multiplier on gravity while sliding down a wall. gravityScaleTime ramps it from 0 to full
    /// strength at gravityScaleAnimSpeed per second, so 1.5 reaches full slide after about 0.67 s.
    /// </summary>
    public float gravityScaleForWallRiding = 3;
    public float gravityScaleAnimSpeed = 1.5f;
    /// <summary>
    /// Ramp factor between 0 and 1 for wall-slide gravity. It resets to 0 on each fresh wall
    /// contact.
    /// </summary>
    private float gravityScaleTime = 0;
    public bool enableWallRiding = true;
    /// <summary>
    /// Rates per second at which holding a key against the wall push lowers wallAddForce. The
    /// jumping value is loaded on wall contact and the falling value on a key-driven detach.
    /// </summary>
    public float wallSubForceInJumping = 0.013f;
    public float wallSubForceInFalling = 0.056f;
    /// <summary>
    /// The bleed rate currently in use, switched between the two values above.
    /// </summary>
    private float wallSubForce = 0.013f;
    /// <summary>
    /// Horizontal speed of the push away from a wall. It is set to speed on contact and lowered by
    /// counter-steering, and it can fall below zero, which UpdateWallRiding treats as a cue to end
    /// riding when no direction key is held.
    /// </summary>
    private float wallAddForce;
    /// <summary>
    /// Remaining push budget after leaving a wall. While it is above zero, NormalState sets
    /// velocity.x from wallAddForce. Jumps, landings and airborne collisions from a non-upward
    /// direction zero it.
    /// </summary>
    public float wallAccel;
    /// <summary>
    /// Direction of the wall push. True pushes toward negative x; it is set opposite to the side of
    /// the wall just left.
    /// </summary>
    private bool leftJumpOnWallRiding;
    public bool wallRiding;
    private bool leftWallRiding;
    /// <summary>
    /// When true, walls are probed even with no direction key held. When false, releasing both
    /// direction keys ends wall riding.
    /// </summary>
    public bool autoWallRidingMode = true;
    // 다음과 같은 이유로 필요에 따라 지연 기능 추가.
    // : 점프 상태에서 원하는 방향으로 이동했지만 벽타기를 하는 충돌체가 플레이어 충돌체를 넘어가 있어서 
    //   벽타기 정지 로직이 곧바로 실행되는 경우를 대비.
    public float detachDelayOfWallRiding = 0.048f;   
    // 다음과 같은 이유로 필요에 따라 벽타기 정지 기능을 늦추는 로직 추가.
    // : 방향키를 입력해서 점프하면 곧바로 정지 기능이 호출되어 방향키를 누르는 것과 벽타기 효과가 겹치면서 
    //   벽타기 바닥에 플레이어가 흡착되는 현상이 발생하여 흡착되지 않도록 지연 플래그 추가.
    public float disableDelayOfWallRiding = 0.098f;
    /// <summary>
    /// Seconds elapsed since a delayed wall-riding stop began, compared against
    /// disableDelayOfWallRiding.
    /// </summary>
    private float disableWallRidingTime = 0;
    public bool disableWallRidingMode = false;
    /// <summary>
    /// Collider currently being ridden. Whether it is null or disabled decides if leaving the wall
    /// is delayed.
    /// </summary>
    private Collider colliderOfWallRiding;

    public bool jump = false;
    public bool doubleJump = false;
    /// <summary>
    /// Set after the first head bump of a jump, so the bump sound and rumble play at most once
    /// until the jump flags reset.
    /// </summary>
    public bool jumpHitSnd = false;

    private Color afterColor = Color.white;
    /// <summary>
    /// Single-precision machine epsilon, used as a near-zero threshold for velocities, alpha and
    /// wallAccel.
    /// </summary>
    private float epsilon = 1.192093E-07f;
    /// <summary>
    /// Grounded result from the previous NormalState frame. A change from false to true while not
    /// rising triggers the landing sound, rumble and effect.
    /// </summary>
    private bool preIsGrounded = true;


    public Transform bottom;
    public Transform center;
    public LayerMask whatIsGround;
    public LayerMask whatIsSandObjs;
    public LayerMask whatIsInactive;
    public LayerMask whatIsWall;
    public LayerMask whatIsEnemy;
    /// <summary>
    /// Layer mask for moving platforms and ceiling checks, copied from the scene's core values in
    /// Awake. It stays empty when no core values exist.
    /// </summary>
    private LayerMask whatIsDynamicObjs;

    public ProgressBar dashBar;
    public ProgressBar comboBar;

    public GameObject pauseMenu;
    public GameObject clearMenu;
    public GameObject newHighScoreUI;
    public GameObject chapterMenu;
    public GameObject stageMenu;
    public GameObject[] inGameUIList;

    public enum eGameMenu
    {
        inGame = 0,
        chapterMenu,
        stageMenu,
    }
    /// <summary>
    /// Decides which menu the start key toggles in Pause, and, through setGameMenu, whether the
    /// in-game UI is shown.
    /// </summary>
    public eGameMenu gameMenu = eGameMenu.inGame;

    private bool bFlip = false;
    private Color[] Colors;
    public Vector3 velocity = Vector3.zero;
    /// <summary>
    /// Per-axis speed limits. NormalState clamps velocity into [-terminalVelocity,
    /// terminalVelocity] after a jump sets velocity.y, so the take-off speed is the smaller of
    /// jumpForce and terminalVelocity.y.
    /// </summary>
    public Vector3 terminalVelocity = new Vector3(1, 1, 1);
    public Vector3 acceleration = Vector3.zero;
    /// <summary>
    /// Displacement applied by the last NormalState step. The sign of its y component tells later
    /// checks whether the player was rising or falling.
    /// </summary>
    public Vector3 distance = Vector3.zero;
    private Vector3 currPosition = Vector3.zero;
    private Vector3 lastPosition = Vector3.zero;
    public CharacterController controller;
    public Animator animator;
    public GameObject landingEffectPrefab;
    public GameObject jumpEffectPrefab;
    public GameObject deadParticlePrefab;

    public enum groundAttr
    {
        normal = 0,
        grass,
        metal,
        glass,
        none,
    }
    /// <summary>
    /// Surface type under the player from the last ground probe. It is reset to none before each
    /// probe, so it stays none in the air, and then the landing and footstep sounds play nothing.
    /// </summary>
    private groundAttr gndAttr = groundAttr.none;

    /// <summary>
    /// The integer values are written to the animator's "AnimID" parameter. None means no animation
    /// change is requested this frame.
    /// </summary>
    private enum eAnim
    {
        Stand = 0,
        Run,
        Jump,
        DoubleJump,
	    Dead,
        Falling,
        WallRiding,

        None,
    }

    public Renderer rendererCp;
    public Collider colliderCp;
    public AudioSource audioSrc;
    public AudioClip jumpSfx;
    public AudioClip colorSfx;
    public AudioClip comboSfx;
    public AudioClip pauseSfx;
    public AudioClip cancelSfx;

    public AudioClip normalFootstepsSfx;
    public AudioClip grassFootstepsSfx;
    public AudioClip metalFootstepsSfx;
    public AudioClip glassFootstepsSfx;
    
    public AudioClip normalImpactSfx;
    public AudioClip grassImpactSfx;
    public AudioClip metalImpactSfx;
    public AudioClip glassImpactSfx;

    public AudioClip clearMenuSfx;

    public AudioClip[] deadSfx;

    public GameObject aim;
    public GameObject aimSprite;
    /// <summary>
    /// Unrotated aim angle about the z axis, which SetDashAttackState uses to point the dash. The
    /// displayed aim is mirrored separately when the player faces left.
    /// </summary>
    private float orgAimAngle = 0;
    private float aimMoveCurrSec = 0;
    public float aimMoveSec = 0.25f;
    private float aimMoveSpeed = 2;
    /// <summary>
    /// Seconds since the last dash afterimage. Starting at 1 makes the first dash frame spawn one
    /// at once.
    /// </summary>
    private float aimCloneTick = 0;
    public float aimLength = 4;
    private Vector3 startAimPos = Vector3.zero;
    private Vector3 endAimPos = Vector3.zero;
    public GameObject cannonBallPrefab;
    public GameObject barrageCollObj;
    /// <summary>
    /// Seconds the stay phase lasts before the dash ends and normal control resumes.
    /// </summary>
    public float extendOfStay = 0.8f;
    /// <summary>
    /// Dash phases. stayMode follows a first press and holds the player in place, because
    /// NormalState and its gravity do not run. dashMode covers moving along the aim. ended means no
    /// dash.
    /// </summary>
    public enum dashAttackState
    {
        dashMode = 0,
        stayMode,
        ended,
    };

    /// <summary>
    /// 0 is normal, 1 is dead and 2 is dash attack, matching the switch in Update.
    /// </summary>
    private int playerState;

    /// <summary>
    /// Shows the in-game UI objects only when the menu is eGameMenu.inGame and hides them
    /// otherwise.
    /// </summary>
    public void setGameMenu(eGameMenu menu)
    {
        gameMenu = menu;
        if (inGameUIList != null)
        {
            for (int i = 0; i < inGameUIList.Length; ++i)
            {
                inGameUIList[i].SetActive(menu == eGameMenu.inGame);
            }
        }
    }
    private dashAttackState daState = dashAttackState.ended;
    public Vector3 GetVelocity()
    {
        return velocity;
    }
    public Vector3 GetDistance()
    {
        return distance;
    }
    public Vector3 CurrentPosition()
    {
        return currPosition;
    }
    public Vector3 LastPosition()
    {
        return lastPosition;
    }
    /// <summary>
    /// Clears the player registered with SceneMgr when this object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        SceneMgr.SetPlayerObj(null);
    }

    /// <summary>
    /// Registers a color switch once; adding the same switch again does nothing.
    /// </summary>
    public void AddColorSwitch(ColorSwitch cs)
    {
        if (colorSwitchList.Contains(cs) == false)
        {
            colorSwitchList.Add(cs);
        }
    }

    /// <summary>
    /// Removes the first matching entry and stops. Because AddColorSwitch rejects duplicates, at
    /// most one entry matches.
    /// </summary>
    public void DeleteColorSwitch(ColorSwitch cs)
    {
        for (int i = 0; i < colorSwitchList.Count; ++i)
        {
            ColorSwitch item = colorSwitchList[i];
            if (item == cs)
            {
                colorSwitchList.Remove(item);
                return;
            }
        }
    }

    /// <summary>
    /// Passes the combo flag to each registered switch, skipping entries whose objects were
    /// destroyed (Unity reports them as null).
    /// </summary>
    private void SetComboModeForColorSwitch(bool comboMode)
    {
        for (int i = 0; i < colorSwitchList.Count; ++i)
        {
            ColorSwitch cs = colorSwitchList[i];
            if (cs == null)
            {
                continue;
            }
            cs.SetComboMode(comboMode);
        }
    }

    /// <summary>
    /// With true, it starts a controller rumble and takes comboQuantity from the combo gauge,
    /// clamped to 0..comboGaugeMax (for example 100 - 40 = 60). In both cases the combo bar is
    /// redrawn.
    /// </summary>
    private void SetStartCombo(bool enable)
    {
        if (enable)
        {
            StartCoroutine(ControllerMgr.SetVibration(0, 0.25f, 0.25f, 0.25f, 0, 0));
            currentComboGauge = Mathf.Clamp(currentComboGauge - comboQuantity, 0, comboGaugeMax);
        }
        UpdateComboBar();
    }

    /// <summary>
    /// Restores the player for a new attempt: combo gauge full, dash gauge empty, no motion, no
    /// wall riding, facing right and no pending keys.
    /// </summary>
    public void ResetPlayerState()
    {
        // Reactivating comes first because IsDead also treats an inactive object as dead.
        gameObject.SetActive(true);
        SetControlMode(true);
        SetStartCombo(false);

        jump = doubleJump = false;
        jumpHitSnd = false;
        velocity = Vector3.zero;
        acceleration = Vector3.zero;
        distance = Vector3.zero;
        rendererCp.enabled = true;
        controller.enabled = true;
        gameObject.transform.parent = null;
        preIsGrounded = true;
        SetDashAttackStateFlag(dashAttackState.ended);
        hitObjList.Clear();
        
        ResetDashBar();
        currentComboGauge = comboGaugeMax;
        
        wallRiding = false;
        leftWallRiding = false;
        colliderOfWallRiding = null;
        disableWallRidingMode = false;
        wallAccel = 0;
        ControllerMgr.StopVibration();
        // SetNormalState must run before ChangeAnim, because ChangeAnim ignores requests while
        // playerState still marks the player dead.
        SetNormalState();
        if (animator)
        {
            ChangeAnim(eAnim.Stand, false, true);
        }
        Flip(true);
        ResetKey();
        UpdateComboBar();
    }
    private List<ColorSwitch> colorSwitchList = new List<ColorSwitch>();
    /// <summary>
    /// State of each key, indexed by the constants below: 0 is released, 1 is pressed this frame, 2
    /// is held or already consumed.
    /// </summary>
    private int[] keys;
    /// <summary>
    /// Seconds each direction key has been held, accumulated by KeyOn. It is used to pick the newer
    /// of two opposing keys and to time wall detaching.
    /// </summary>
    private float[] keyDelays;
    private int currentAnimID;
    /// <summary>
    /// Set when a menu closes. The next Update clears keys instead of polling them, then resets
    /// this flag.
    /// </summary>
    private bool frameSkip = false;
    /// <summary>
    /// Length of the downward ground rays: half the controller height plus 0.1, set in Awake.
    /// </summary>
    private float groundHgt;
    /// <summary>
    /// Longer ground ray used while parented to a platform. Awake overwrites the inspector value
    /// with groundHgt + 0.2, so a height of 2 gives rays of 1.1 and 1.3.
    /// </summary>
    public float groundHgtForDynamicObj = 0.4f;
    private SpriteRenderer spRend;
    private CameraCtrl camCtrl;

    /// <summary>
    /// Indices into keys and keyDelays. Awake sizes both arrays to backDown + 1 = 9 entries, so
    /// index 0 is not one of the named keys.
    /// </summary>
    private int xDown = 1;
    private int cDown = 2;
    private int leftOn = 3;
    private int rightOn = 4;
    private int jumpDown = 5;
    private int comboDown = 6;
    private int startDown = 7;
    private int backDown = 8;
    /// <summary>
    /// Caches components and derives the ray lengths. It also copies the animator's current AnimID
    /// so the first ChangeAnim compares against the real state, and registers this transform with
    /// the main camera's controller.
    /// </summary>
    private void Awake()
    {
        spRend = gameObject.GetComponent<SpriteRenderer>();
        groundHgt = (controller.height * 0.5f) + 0.1f;
        groundHgtForDynamicObj = groundHgt + 0.2f;
        currentAnimID = animator.GetInteger("AnimID");
        // The renderer stays hidden until ResetPlayerState enables it.
        rendererCp.enabled = false;
        camCtrl = Camera.main.GetComponent<CameraCtrl>();
        camCtrl.SetPlayerTM(transform);

        CoreValues coreValues = SceneMgr.GetCoreValues();
        if (coreValues != null)
        {
            whatIsDynamicObjs = coreValues.whatIsDynamicObjs;
        }
        
        keys = new int[backDown + 1];
        keyDelays = new float[backDown + 1];

    }
    private void Start()
    {
        UpdateColorSet();
        // Seeding both positions with the same value makes IsMoving report false on the first
        // frame.
        lastPosition = currPosition = transform.position;
    }


    /// <summary>
    /// Falls back to an array of three default-valued colors when SceneMgr provides no core values.
    /// </summary>
    public void UpdateColorSet()
    {
        CoreValues coreValues = SceneMgr.GetCoreValues();

        if (coreValues != null)
        {
            Colors = coreValues.GetColorSet();
        }
        else
        {
            Colors = new Color[3];
        }

    }
    /// <summary>
    /// Combo gauge: each dash step consumes comboQuantity, and the gauge refills at comboGaugeSpeed
    /// points per second once recovery is allowed.
    /// </summary>
    public int currentComboGauge = 100;
    public int comboGaugeMax = 100;
    public bool comboMode = false;
    public bool startCombo = false;
    public int comboQuantity = 40;
    public float comboGaugeSpeed = 40;
    /// <summary>
    /// Set once the player touches ground or a wall after a dash starts; only then does
    /// UpdateComboGauge refill the gauge.
    /// </summary>
    bool comboGaugeRecoveryMode = false;
    /// <summary>
    /// Fractional refill carried between frames; whole points are moved into currentComboGauge.
    /// </summary>
    public float comboGaugeTick = 0;
    /// <summary>
    /// When false, KeyDown and KeyOn report no input.
    /// </summary>
    public bool controlMode = true;

    /// <summary>
    /// Compares the two transform positions sampled at the start of Update, so being carried by a
    /// parent platform also counts as moving.
    /// </summary>
    public bool IsMoving()
    {
        return ((currPosition - lastPosition).sqrMagnitude > 0);
    }
    public Vector3 GetMove()
    {
        return (currPosition - lastPosition);
    }

    /// <summary>
    /// Does nothing when the menu is already in the requested state. Opening freezes time, stops
    /// rumble and fills the results from the object named "StartPoint"; without that object, no
    /// texts or buttons are set. Closing restores the time scale and clears keys.
    /// </summary>
    public void SetClearMenu(bool active, string nextLevelName, bool newHighScore)
    {
        if (clearMenu.activeSelf == active)
        {
            return;
        }

        // A time scale of 0 halts all deltaTime-driven motion while the menu is open; closing
        // resumes at 1.
        Time.timeScale = active ? 0 : 1;
        if (active)
        {
            ControllerMgr.StopVibration();
        }

        bool preState = clearMenu.activeSelf;
        clearMenu.SetActive(active);
        // Only the change from closed to open fills the children, which are found by their names.
        if (preState == false && clearMenu.activeSelf == true)
        {
            GameObject startPoint = GameObject.Find("StartPoint");
            StartPoint sp = null;

            if (startPoint != null)
            {
                sp = startPoint.GetComponent<StartPoint>();
            }

            SceneMgr.SfxPlay(clearMenuSfx);
            if (sp != null)
            {
                newHighScoreUI.SetActive(newHighScore);
                for (int i = 0; i < clearMenu.transform.childCount; ++i)
                {
                    GameObject child = clearMenu.transform.GetChild(i).gameObject;
                    if (child.name == "User Clear Time")
                    {
                        for (int ii = 0; ii < child.transform.childCount; ++ii)
                        {
                            Transform grandChild = child.transform.GetChild(ii);
                            if (grandChild.name == "Text")
                            {
                                Text userTime = grandChild.gameObject.GetComponent<Text>();
                                if (userTime != null)
                                {
                                    // Shows elapsed seconds over standard seconds. The "#,#0.000"
                                    // format adds group separators and three decimals, so 1234.5
                                    // becomes "1,234.500" in a culture that uses commas.
                                    userTime.text = sp.currentSec.ToString("#,#0.000") + "/" + sp.stageInfo.standardSec.ToString("#,#0.000");
                                }
                                break;
                            }
                        }
                    }
                    else if (child.name == "User Grade")
                    {
                        for (int ii = 0; ii < child.transform.childCount; ++ii)
                        {
                            Transform grandChild = child.transform.GetChild(ii);
                            if (grandChild.gameObject.name == "Text")
                            {
                                Text userGrade = grandChild.gameObject.GetComponent<Text>();
                                if (userGrade != null)
                                {
                                    userGrade.text = StartPoint.GetScoreString(sp.currentSec, sp.stageInfo.standardSec);
                                }
                                break;
                            }
                        }
                    }
                    else if (child.name == "Next")
                    {
                        UnityEngine.UI.Button nextButton = child.GetComponent<Button>();
                        if (nextButton != null)
                        {
                            // Clearing the selection first makes the EventSystem treat the Next
                            // button as newly selected.
                            EventSystem.current.SetSelectedGameObject(null);
                            EventSystem.current.SetSelectedGameObject(nextButton.gameObject);

                            // Removing the old listeners stops repeated openings from stacking
                            // calls. The level name is copied into a local that the lambda
                            // captures.
                            nextButton.onClick.RemoveAllListeners();
                            string tmpStr = nextLevelName;
                            nextButton.onClick.AddListener(() => GoToNextLevel(tmpStr));
                        }
                    }
                    else if (child.name == "Retry")
                    {
                        UnityEngine.UI.Button retryButton = child.GetComponent<Button>();
                        if (retryButton != null)
                        {
                            retryButton.onClick.RemoveAllListeners();
                            retryButton.onClick.AddListener(() => RestartLevel());
                        }
                    }
                    else if (child.name == "Item")
                    {
                        // The item row is shown only when StartPoint reports at least one coin.
                        child.SetActive((sp.GetCoinCnt() > 0));
                    }
                }
            }
        }
        // Reached only when the menu closes, because the early return covers no-change calls. The
        // frame skip and key clear keep the confirming press from acting on gameplay.
        if (clearMenu.activeSelf == false)
        {
            frameSkip = true;
            ResetKey();
        }
    }
    /// <summary>
    /// Keeps time frozen, then returns to the chapter menu if the next level name is empty or its
    /// hash is not unlocked; otherwise it loads that level.
    /// </summary>
    public void GoToNextLevel(string nextLevelName)
    {
        Time.timeScale = 0;
        if (
            (SceneMgr.CheckUnlockedStage(Utility.generateHash(nextLevelName)) == false) ||
            (nextLevelName == string.Empty)
        )
        {
            ClickToTheScene.BackToChapterMenuEx();

            return;
        }

        SceneMgr.LoadLevel(nextLevelName);
    }
    /// <summary>
    /// Follows the same pattern as SetPauseMenu but selects the child named "Cancel" as the default
    /// button.
    /// </summary>
    public void SetChapterMenu(bool active)
    {
        if (chapterMenu.activeSelf == active)
        {
            return;
        }

        Time.timeScale = active ? 0 : 1;
        if (active)
        {
            ControllerMgr.StopVibration();
        }

        bool preState = chapterMenu.activeSelf;
        chapterMenu.SetActive(active);
        if (preState == false && chapterMenu.activeSelf == true)
        {
            audioSrc.PlayOneShot(pauseSfx, SceneMgr.GetSfxVolume());

            for (int i = 0; i < chapterMenu.transform.childCount; ++i)
            {
                GameObject child = chapterMenu.transform.GetChild(i).gameObject;
                if (child.name == "Cancel")
                {
                    UnityEngine.UI.Button resumeButton = child.GetComponent<Button>();
                    if (resumeButton != null)
                    {
                        EventSystem.current.SetSelectedGameObject(null);
                        EventSystem.current.SetSelectedGameObject(resumeButton.gameObject);
                        break;
                    }
                }
            }
        }
        if (chapterMenu.activeSelf == false)
        {
            frameSkip = true;
            ResetKey();
        }
    }

    /// <summary>
    /// Follows the same pattern as SetPauseMenu but selects the child named "Cancel" as the default
    /// button.
    /// </summary>
    public void SetStageMenu(bool active)
    {
        if (stageMenu.activeSelf == active)
        {
            return;
        }

        Time.timeScale = active ? 0 : 1;
        if (active)
        {
            ControllerMgr.StopVibration();
        }

        bool preState = stageMenu.activeSelf;
        stageMenu.SetActive(active);
        if (preState == false && stageMenu.activeSelf == true)
        {
            audioSrc.PlayOneShot(pauseSfx, SceneMgr.GetSfxVolume());

            for (int i = 0; i < stageMenu.transform.childCount; ++i)
            {
                GameObject child = stageMenu.transform.GetChild(i).gameObject;
                if (child.name == "Cancel")
                {
                    UnityEngine.UI.Button resumeButton = child.GetComponent<Button>();
                    if (resumeButton != null)
                    {
                        EventSystem.current.SetSelectedGameObject(null);
                        EventSystem.current.SetSelectedGameObject(resumeButton.gameObject);
                        break;
                    }
                }
            }
        }
        if (stageMenu.activeSelf == false)
        {
            frameSkip = true;
            ResetKey();
        }
    }

    /// <summary>
    /// Opening freezes time, stops rumble, plays the pause sound and selects the first child named
    /// "Resume Game". Closing sets frameSkip and clears keys.
    /// </summary>
    public void SetPauseMenu(bool active)
    {
        if (pauseMenu.activeSelf == active)
        {
            return;
        }

        Time.timeScale = active ? 0 : 1;
        if (active)
        {
            ControllerMgr.StopVibration();
        }

        bool preState = pauseMenu.activeSelf;
        pauseMenu.SetActive(active);
        if (preState == false && pauseMenu.activeSelf == true)
        {
            audioSrc.PlayOneShot(pauseSfx, SceneMgr.GetSfxVolume());

            for (int i = 0; i < pauseMenu.transform.childCount; ++i)
            {
                GameObject child = pauseMenu.transform.GetChild(i).gameObject;
                if (child.name == "Resume Game")
                {
                    UnityEngine.UI.Button resumeButton = child.GetComponent<Button>();
                    if (resumeButton != null)
                    {
                        EventSystem.current.SetSelectedGameObject(null);
                        EventSystem.current.SetSelectedGameObject(resumeButton.gameObject);
                        break;
                    }
                }
            }
        }
        if (pauseMenu.activeSelf == false)
        {
            frameSkip = true;
            ResetKey();
        }
    }

    /// <summary>
    /// Ignored while SceneMgr reports a fade. Otherwise it freezes time and detaches the player
    /// from any platform before asking SceneMgr to restart.
    /// </summary>
    public void RestartLevel()
    {
        if (SceneMgr.IsFading())
        {
            return;
        }
        Time.timeScale = 0;
        gameObject.transform.parent = null;
        SceneMgr.RestartLevel();
        ControllerMgr.StopVibration();
    }
    /// <summary>
    /// Each setter returns at once when its menu is already closed, so only open menus change.
    /// </summary>
    public void ClosePopupAll()
    {
        SetPauseMenu(false);
        SetChapterMenu(false);
        SetStageMenu(false);
        SetClearMenu(false, string.Empty, false);
    }
    public bool isInGameMode()
    {
        return (gameMenu == eGameMenu.inGame);
    }
    /// <summary>
    /// Handles the restart key and the dash key after the state update of the frame.
    /// </summary>
    private void ChangeTheColor()
    {
        if (KeyDown(backDown))
        {
            RestartLevel();
        }

        // The dash key starts or chains a dash only when comboMode is on, no combo is running, the
        // gauge holds at least comboQuantity and a dash charge is free. Any failure plays the
        // cancel sound, while a valid press during wall riding is ignored silently.
        if (KeyDown(comboDown) && isInGameMode())
        {
            bool enableTransportGauge = true;
            // A fresh dash (daState ended) needs currentDashGauge below dashMaxCount; this check
            // always allows a press during the stay or dash phase.
            if (daState == dashAttackState.ended &&
                currentDashGauge >= dashMaxCount)
            {
                enableTransportGauge = false;
            }

            if (comboMode && startCombo == false &&
                comboQuantity <= currentComboGauge &&
                enableTransportGauge == true
            )
            {
                if (wallRiding == false)
                {
                    SetDashAttackState();
                }
            }
            else
            {
                audioSrc.PlayOneShot(cancelSfx, SceneMgr.GetSfxVolume());
            }
        }
    }

    /// <summary>
    /// Returns false during startCombo without checking. Otherwise it enables the colliders of the
    /// inactive color objects, except those drawn in ignoreColor or flagged as having no collider,
    /// and tests the capsule against whatIsInactive. It then disables the colliders of every listed
    /// object again.
    /// </summary>
    public bool CheckOverlapObjs(Color ignoreColor)
    {
        if (startCombo == true)
        {
            return false;
        }

        bool status = false;
        System.Collections.ArrayList inactiveList = new System.Collections.ArrayList();
        SceneMgr.CopyInactiveListForArrayList(inactiveList);


        for (int i = 0; i < inactiveList.Count; ++i)
        {
            ColorSelector cs = (ColorSelector)inactiveList[i];
            SpriteRenderer csSpRend = cs.GetSprRend();
            if (csSpRend != null && csSpRend.color == ignoreColor)
            {
                continue;
            }
            if (cs.IsNonColliderObj())
            {
                continue;
            }

            cs.SetActiveForColliders(true);
        }

        status = CheckObjByCapsule(whatIsInactive);
        
        for (int i = 0; i < inactiveList.Count; ++i)
        {
            ColorSelector cs = (ColorSelector)inactiveList[i];
            cs.SetActiveForColliders(false);
        }

        return status;
    }
    /// <summary>
    /// Builds a capsule matching the controller: the sphere centers lie (height - 2 * radius)
    /// apart. With height 2 and radius 0.5 they sit 0.5 above and below the center, so the capsule
    /// spans the full 2 units.
    /// </summary>
    public bool CheckObjByCapsule(LayerMask layer)
    {
        float height = (controller.height - controller.radius * 2.0f);
        Vector3 pointUp  = controller.transform.position + controller.center + (Vector3.up * height * 0.5f);
        Vector3 pointDown = pointUp + (Vector3.down * height);
        if (Physics.CheckCapsule(
            pointUp,
            pointDown,
            controller.radius,
            layer
        ))
        {
            return true;
        }

        return false;
    }
    public bool CheckDynamicObjColl()
    {
        return CheckObjByCapsule(whatIsDynamicObjs);
    }

    /// <summary>
    /// bFlip true means the sprite is mirrored to face left. The x scale is negated only when the
    /// requested facing differs, so repeated calls change nothing.
    /// </summary>
    public void Flip(bool bRight)
    {
        if (bFlip && bRight)
        {
            Vector3 scl = transform.localScale;
            scl.x *= -1;
            transform.localScale = scl;
            bFlip = false;
        }
        else if (!bFlip && !bRight)
        {
            Vector3 scl = transform.localScale;
            scl.x *= -1;
            transform.localScale = scl;
            bFlip = true;
        }
    }
    public bool isJumping()
    {
        return (jump || doubleJump);
    }


    /// <summary>
    /// Checks the object's layer bit in the dynamic mask (layer 9 is bit 512), then runs the full
    /// ground probe, which can reparent the player.
    /// </summary>
    public bool CheckDynamicObj(GameObject obj)
    {
        if (((whatIsDynamicObjs.value & (1 << obj.layer)) > 0))
        {
            return isGroundedBySelf();
        }
        
        return false;
    }
    
    /// <summary>
    /// Maps the ground tag to a surface type for sounds. CorrodedObj sounds like glass, and any
    /// other tag counts as normal.
    /// </summary>
    public void UpdateObjAttr(GameObject obj)
    {
        if (obj.CompareTag("NormalGnd"))
        {
            gndAttr = groundAttr.normal;
        }
        else if (obj.CompareTag("MetalGnd"))
        {
            gndAttr = groundAttr.metal;
        }
        else if (obj.CompareTag("GrassGnd"))
        {
            gndAttr = groundAttr.grass;
        }
        else if (obj.CompareTag("GlassGnd") || obj.CompareTag("CorrodedObj"))
        {
            gndAttr = groundAttr.glass;
        }
        else
        {
            gndAttr = groundAttr.normal;
        }
    }

    /// <summary>
    /// Casts five downward rays, in this order: from the center, +radius, -radius, +radius/2 and
    /// -radius/2. The first non-trigger hit wins. It sets gndAttr, parents the player to a dynamic
    /// platform, may start a corroded object collapsing, and outputs the vector from that ray's
    /// origin to the hit point.
    /// </summary>
    public bool isGroundedBySelf(out Vector3 move)
    {
        RaycastHit hitX;
        Vector3 center = (controller.transform.position + controller.center);
        float hgt = (transform.parent == null) ? groundHgt : groundHgtForDynamicObj;
        move = Vector3.zero;
        // Reset before probing, so a probe that finds nothing leaves none.
        gndAttr = groundAttr.none;

        if (Physics.Raycast(
            center,
            Vector3.down,
            out hitX,
            hgt,
            whatIsGround
        ))
        {
            // When a ray's nearest hit is a trigger, that ray gives no ground and the next ray is
            // tried.
            if (hitX.collider.isTrigger == false)
            {
                move = hitX.point - center;
                UpdateObjAttr(hitX.collider.gameObject);
                UpdateDynamicObj(hitX.collider.gameObject);
                UpdateFallingObj(hitX.collider.gameObject, false);

                return true;
            }
        }

        Vector3 offset = new Vector3(controller.radius, 0, 0);

        if (Physics.Raycast(
            center + offset,
            Vector3.down,
            out hitX,
            hgt,
            whatIsGround
        ))
        {
            if (hitX.collider.isTrigger == false)
            {
                move = hitX.point - (center + offset);
                UpdateObjAttr(hitX.collider.gameObject);
                UpdateDynamicObj(hitX.collider.gameObject);
                UpdateFallingObj(hitX.collider.gameObject, false);

                return true;
            }
        }
        
        if (Physics.Raycast(
            center - offset,
            Vector3.down,
            out hitX,
            hgt,
            whatIsGround
        ))
        {
            if (hitX.collider.isTrigger == false)
            {
                move = hitX.point - (center - offset);
                UpdateObjAttr(hitX.collider.gameObject);
                UpdateDynamicObj(hitX.collider.gameObject);
                UpdateFallingObj(hitX.collider.gameObject, false);

                return true;
            }
        }
        if (Physics.Raycast(
            center + (offset * 0.5f),
            Vector3.down,
            out hitX,
            hgt,
            whatIsGround
        ))
        {
            if (hitX.collider.isTrigger == false)
            {
                move = hitX.point - (center + (offset * 0.5f));
                UpdateObjAttr(hitX.collider.gameObject);
                UpdateDynamicObj(hitX.collider.gameObject);
                UpdateFallingObj(hitX.collider.gameObject, false);

                return true;
            }
        }

        if (Physics.Raycast(
            center - (offset * 0.5f),
            Vector3.down,
            out hitX,
            hgt,
            whatIsGround
        ))
        {
            if (hitX.collider.isTrigger == false)
            {
                move = hitX.point - (center - (offset * 0.5f));
                UpdateObjAttr(hitX.collider.gameObject);
                UpdateDynamicObj(hitX.collider.gameObject);
                UpdateFallingObj(hitX.collider.gameObject, false);

                return true;
            }
        }
        // Finding no ground also detaches the player from any platform.
        gameObject.transform.parent = null;

        return false;
    }
    /// <summary>
    /// Casts upward rays, each the full controller height, from the capsule bottom against dynamic
    /// objects: at the center, -radius and +radius. move runs from the top point at the same x to
    /// the hit. With the top at y 3 and a hit at 2.8, move is (0, -0.2, 0), pushing the player down
    /// by the intrusion.
    /// </summary>
    public bool isCeiling(out Vector3 move)
    {
        RaycastHit hitX;
        Vector3 origin  = controller.transform.position + controller.center + new Vector3(0, -controller.height * 0.5f, 0);
        Vector3 ceilAt = controller.transform.position + controller.center + new Vector3(0, controller.height * 0.5f, 0);
        move = Vector3.zero;

        if (Physics.Raycast(
            origin,
            Vector3.up,
            out hitX,
            (controller.height),
            whatIsDynamicObjs
        ))
        {
            move = hitX.point - ceilAt;

            return true;
        }

        Vector3 offset = new Vector3(controller.radius, 0, 0);

        if (Physics.Raycast(
            origin - (offset),
            Vector3.up,
            out hitX,
            (controller.height),
            whatIsDynamicObjs
        ))
        {
            move = hitX.point - (ceilAt - (offset));

            return true;
        }

        if (Physics.Raycast(
            origin + (offset),
            Vector3.up,
            out hitX,
            (controller.height),
            whatIsDynamicObjs
        ))
        {
            move = hitX.point - (ceilAt + (offset));

            return true;
        }

        return false;
    }

    /// <summary>
    /// Discards move but keeps every side effect of the full probe.
    /// </summary>
    public bool isGroundedBySelf()
    {
        Vector3 move = Vector3.zero;
        return isGroundedBySelf(out move);
    }

    /// <summary>
    /// Each horizontal ray starts on the opposite edge and crosses the body, with length 2r +
    /// 0.11r. With r 0.5 it is 1.055 long and reaches 0.055 past the far side, so overlapping
    /// objects count. The player is crushed if both sides hit different objects.
    /// </summary>
    public bool IsSandwichedInBetween()
    {
        Vector3 center = (controller.transform.position + controller.center);
        float height = controller.height * 0.5f;
        float offsetY = controller.radius * 0.11f;
        float rangeHgt = controller.radius * 2 + offsetY;

        bool leftChk = false;
        bool rightChk = false;
        RaycastHit hitLeft;
        RaycastHit hitRight;

        if (Physics.Raycast(center + new Vector3(controller.radius, 0.0f, 0), Vector3.left, out hitLeft, rangeHgt, whatIsSandObjs))
        {
            leftChk = true;
        }
        else if (Physics.Raycast(center + new Vector3(controller.radius, height, 0), Vector3.left, out hitLeft, rangeHgt, whatIsSandObjs))
        {
            leftChk = true;
        }
        else if (Physics.Raycast(center + new Vector3(controller.radius, height * 0.5f, 0), Vector3.left, out hitLeft, rangeHgt, whatIsSandObjs))
        {
            leftChk = true;
        }
        else if (Physics.Raycast(center + new Vector3(controller.radius, -height * 0.3f, 0), Vector3.left, out hitLeft, rangeHgt, whatIsSandObjs))
        {
            leftChk = true;
        }
        else if (Physics.Raycast(center + new Vector3(controller.radius, -(height - controller.radius), 0), Vector3.left, out hitLeft, rangeHgt, whatIsSandObjs))
        {
            leftChk = true;
        }

        if (Physics.Raycast(center - new Vector3(controller.radius, 0.0f, 0), Vector3.right, out hitRight, rangeHgt, whatIsSandObjs))
        {
            rightChk = true;
        }
        else if (Physics.Raycast(center - new Vector3(controller.radius, -height, 0), Vector3.right, out hitRight, rangeHgt, whatIsSandObjs))
        {
            rightChk = true;
        }
        else if (Physics.Raycast(center - new Vector3(controller.radius, -height * 0.5f, 0), Vector3.right, out hitRight, rangeHgt, whatIsSandObjs))
        {
            rightChk = true;
        }
        else if (Physics.Raycast(center - new Vector3(controller.radius, height * 0.3f, 0), Vector3.right, out hitRight, rangeHgt, whatIsSandObjs))
        {
            rightChk = true;
        }
        else if (Physics.Raycast(center - new Vector3(controller.radius, height - controller.radius, 0), Vector3.right, out hitRight, rangeHgt, whatIsSandObjs))
        {
            rightChk = true;
        }
        if (leftChk == true && rightChk == true && hitLeft.collider.gameObject != hitRight.collider.gameObject)
        {
            return true;
        }


        // The vertical test is decisive only when neither side hit. Up rays from the bottom and
        // down rays from the top run height + 0.11r, and hits on two different objects mean
        // crushed. A hit on one side only returns false.
        bool upChk = false;
        bool downChk = false;
        RaycastHit hitUp;
        RaycastHit hitDown;
        float rangeHgt2 = controller.height + offsetY;
        if (Physics.Raycast(center + new Vector3(0.0f, -height, 0), Vector3.up, out hitUp, rangeHgt2, whatIsSandObjs))
        {
            upChk = true;
        }
        else if (Physics.Raycast(center + new Vector3(-controller.radius, -height, 0), Vector3.up, out hitUp, rangeHgt2, whatIsSandObjs))
        {
            upChk = true;
        }
        else if (Physics.Raycast(center + new Vector3(controller.radius, -height, 0), Vector3.up, out hitUp, rangeHgt2, whatIsSandObjs))
        {
            upChk = true;
        }

        if (Physics.Raycast(center + new Vector3(0.0f, height, 0), Vector3.down, out hitDown, rangeHgt2, whatIsSandObjs))
        {
            downChk = true;
        }
        else if (Physics.Raycast(center + new Vector3(-controller.radius, height, 0), Vector3.down, out hitDown, rangeHgt2, whatIsSandObjs))
        {
            downChk = true;
        }
        else if (Physics.Raycast(center + new Vector3(controller.radius, height, 0), Vector3.down, out hitDown, rangeHgt2, whatIsSandObjs))
        {
            downChk = true;
        }

        if (leftChk == false && rightChk == false &&
            upChk == true && downChk == true && hitUp.collider.gameObject != hitDown.collider.gameObject)
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Editor-only drawing. Red and cyan one-unit lines sit at the wall-ray heights and yellow
    /// lines show the ground rays at their current length. Green lines cross the body at five
    /// heights, a white sphere matches CheckDynamicObjBySphere, and a yellow box shows the map
    /// bounds.
    /// </summary>
    public void OnDrawGizmos()
    {
        Vector3 center = (controller.transform.position + controller.center);
        float height = controller.height * 0.5f;

        // wall ray.
        Gizmos.color = Color.red;
        Gizmos.DrawLine(center + new Vector3(controller.radius, height * 0.5f, 0), center + new Vector3(controller.radius, height * 0.5f, 0) + Vector3.left * 1);
        Gizmos.color = Color.cyan;
        Gizmos.DrawLine(center + new Vector3(controller.radius, -height * 0.6f, 0), center + new Vector3(controller.radius, -height * 0.6f, 0) + Vector3.left * 1);
        Gizmos.DrawLine(center + new Vector3(controller.radius, -height * 0.05f, 0), center + new Vector3(controller.radius, -height * 0.05f, 0) + Vector3.left * 1);

        Gizmos.color = Color.red;
        Gizmos.DrawLine(center - new Vector3(controller.radius, -height * 0.5f, 0), center - new Vector3(controller.radius, -height * 0.5f, 0) + Vector3.right * 1);
        Gizmos.color = Color.cyan;
        Gizmos.DrawLine(center - new Vector3(controller.radius, height * 0.6f, 0), center - new Vector3(controller.radius, height * 0.6f, 0) + Vector3.right * 1);
        Gizmos.DrawLine(center - new Vector3(controller.radius, height * 0.05f, 0), center - new Vector3(controller.radius, height * 0.05f, 0) + Vector3.right * 1);

        //-----------------------
        float hgt = (transform.parent == null) ? groundHgt : groundHgtForDynamicObj;
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(center - new Vector3(controller.radius, 0.0f, 0), center - new Vector3(controller.radius, hgt, 0));
        Gizmos.DrawLine(center - new Vector3(controller.radius * 0.5f, 0.0f, 0), center - new Vector3(controller.radius * 0.5f, hgt, 0));
        Gizmos.DrawLine(center, center + new Vector3(0.0f, -hgt, 0));
        Gizmos.DrawLine(center + new Vector3(controller.radius, 0.0f, 0), center + new Vector3(controller.radius, -hgt, 0));
        Gizmos.DrawLine(center + new Vector3(controller.radius * 0.5f, 0.0f, 0), center + new Vector3(controller.radius * 0.5f, -hgt, 0));

        Gizmos.color = Color.green;
        Gizmos.DrawLine(center - new Vector3(controller.radius, -height, 0), center + new Vector3(controller.radius, height, 0));
        Gizmos.DrawLine(center - new Vector3(controller.radius, -height * 0.5f, 0), center + new Vector3(controller.radius, height * 0.5f, 0));
        Gizmos.DrawLine(center - new Vector3(controller.radius, 0.0f, 0), center + new Vector3(controller.radius, 0, 0));
        Gizmos.DrawLine(center - new Vector3(controller.radius, height * 0.5f, 0), center + new Vector3(controller.radius, -height * 0.5f, 0));
        Gizmos.DrawLine(center - new Vector3(controller.radius, height, 0), center + new Vector3(controller.radius, -height, 0));

        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(transform.position + controller.center, controller.height * 0.55f);

        Bounds ba = SceneMgr.GetBoundOfMap();
        Color col = Gizmos.color;

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(ba.center, ba.size);
        Gizmos.color = col;
    }

    /// <summary>
    /// The sphere radius of 0.55 × height reaches 0.05 × height past the capsule's top and bottom,
    /// so dynamic objects just beyond the body register.
    /// </summary>
    public bool CheckDynamicObjBySphere()
    {
        if (Physics.CheckSphere(
            transform.position + controller.center,
            controller.height * 0.55f,
            whatIsDynamicObjs
        ))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Skips moves that Utility.IsZero reports as zero and drops z. It moves only while the
    /// controller is enabled, then LockingZ forces the position back onto z = 0.
    /// </summary>
    public void ControllerMove(Vector3 move)
    {
        if (Utility.IsZero(move))
        {
            return;
        }

        move.z = 0;
        
        if (controller.enabled)
        {
            controller.Move(move);
        }

        LockingZ();
    }

    /// <summary>
    /// When a dynamic object overlaps from above, it cancels upward motion, ends any dash and moves
    /// the player down by the overlap, then returns true.
    /// </summary>
    public bool CheckCeiling()
    {
        Vector3 move = Vector3.zero;
            
        if (isCeiling(out move))
        {
            ResetPhysicsValues();
            EndDashAttackState();
            move.z = 0;
            ControllerMove(move);
            return true;
        }

        return false;
    }

    /// <summary>
    /// True only for state 1, the frame of the press. It is blocked while a menu is open (except
    /// the start key, so pause can close its menu) or while control is off.
    /// </summary>
    bool KeyDown(int keyIdx)
    {
        int state = keys[keyIdx];
        if ((isActiveMenu() && keyIdx != startDown) || isControlMode() == false)
        {
            return false;
        }

        return  (state == 1) ? true : false;
    }

    /// <summary>
    /// Returns 0 for a released key, otherwise the time that key has been held.
    /// </summary>
    float GetKeyDelay(int keyIdx)
    {
        if (keys[keyIdx] == 0)
        {
            return 0;
        }

        return keyDelays[keyIdx];
    }

    /// <summary>
    /// Moves a pressed key from 1 to 2 and adds hold time only from the second frame, so after n
    /// frames the delay is (n-1)·deltaTime. A released key resets its delay. The state and time
    /// update even when the result is suppressed.
    /// </summary>
    bool KeyOn(int keyIdx)
    {
        if (keys[keyIdx] == 0)
        {
            keyDelays[keyIdx] = 0;
            return false;
        }
        else if (keys[keyIdx] == 2)
        {
            keyDelays[keyIdx] += Time.deltaTime;
        }
        keys[keyIdx] = 2;
        if ((isActiveMenu() && keyIdx != startDown) || isControlMode() == false)
        {
            return false;
        }

        return true;
    }

    public void SetControlMode(bool mode)
    {
        controlMode = mode;
    }

    public bool isControlMode()
    {
        return controlMode;
    }

    public bool isActiveClearMenu()
    {
        return clearMenu.activeSelf;
    }

    /// <summary>
    /// Reports no menu when any of the four menu references is unassigned.
    /// </summary>
    public bool isActiveMenu()
    {
        if (
            (pauseMenu == null) || 
            (clearMenu == null) || 
            (chapterMenu == null) || 
            (stageMenu == null)
        )
        {
            return false;
        }

        return (pauseMenu.activeSelf || clearMenu.activeSelf || chapterMenu.activeSelf || stageMenu.activeSelf);
    }

    /// <summary>
    /// Zeroes the states only. KeyOn zeroes a key's delay the next time it reads that released key.
    /// </summary>
    void ResetKey()
    {
        System.Array.Clear(keys, 0, keys.Length);
    }
    /// <summary>
    /// Updates a key's state. From 0, a press this frame gives 1. From 1 or 2, another fresh press
    /// gives 2, otherwise the key returns to 0. A tap is therefore 1 for exactly one frame, so
    /// KeyDown fires once.
    /// </summary>
    void UpdateKeyDown(int key, InControl.InputControl ic1, InControl.InputControl ic2, string btnName)
    {
        bool pressed = false;
        if ((ic1 != null && ic1.WasPressed) ||
            (ic2 != null && ic2.WasPressed) ||
            (btnName != null && btnName != string.Empty && Input.GetButtonDown(btnName))
        )
        {
            pressed = true;
        }

        if (keys[key] == 0)
        {
            keys[key] = (pressed) ? 1 : 0;
        }
        else if (keys[key] > 0)
        {
            keys[key] = (pressed) ? 2 : 0;
        }
        

    }
    /// <summary>
    /// A chord counts when the named button is pressed, or when one of the two controls is newly
    /// pressed while the other is newly pressed or held.
    /// </summary>
    void UpdateKeyMultiDown(int key, InControl.InputControl ic1, InControl.InputControl ic2, string btnName)
    {
        bool pressed = false;
        if (btnName != null && btnName != string.Empty && Input.GetButtonDown(btnName))
        {
            pressed = true;
        }
        else if ((ic1 != null && ic1.WasPressed && ic2 != null && ic2.WasPressed) ||
                 (ic1 != null && ic1.WasPressed && ic2 != null && ic2.IsPressed) ||
                 (ic1 != null && ic1.IsPressed && ic2 != null && ic2.WasPressed)
        )
        {
            pressed = true;
        }

        if (keys[key] == 0)
        {
            keys[key] = (pressed) ? 1 : 0;
        }
        else if (keys[key] > 0)
        {
            keys[key] = (pressed) ? 2 : 0;
        }
    }
    void UpdateInputDown(int key, InControl.PlayerAction ic1)
    {
        bool pressed = false;
        if (ic1 != null && ic1.WasPressed)
        {
            pressed = true;
        }

        if (keys[key] == 0)
        {
            keys[key] = (pressed) ? 1 : 0;
        }
        else if (keys[key] > 0)
        {
            keys[key] = (pressed) ? 2 : 0;
        }
    }
    /// <summary>
    /// The action or either mouse button triggers the key.
    /// </summary>
    void UpdateInputAndMouseDown(int key, int mouseButton, int mouseButton2, InControl.PlayerAction ic1)
    {
        bool pressed = false;
        if (ic1 != null && ic1.WasPressed ||
            Input.GetMouseButtonDown(mouseButton) ||
            Input.GetMouseButtonDown(mouseButton2)
        )
        {
            pressed = true;
        }

        if (keys[key] == 0)
        {
            keys[key] = (pressed) ? 1 : 0;
        }
        else if (keys[key] > 0)
        {
            keys[key] = (pressed) ? 2 : 0;
        }
    }
    /// <summary>
    /// pa is read without a null check, so it must be assigned. The chord rule matches
    /// UpdateKeyMultiDown.
    /// </summary>
    void UpdateInputMultiDown(int key, InControl.InputControl ic1, InControl.InputControl ic2, InControl.PlayerAction pa)
    {
        bool pressed = false;
        if (pa.WasPressed)
        {
            pressed = true;
        }
        else if ((ic1 != null && ic1.WasPressed && ic2 != null && ic2.WasPressed) ||
            (ic1 != null && ic1.WasPressed && ic2 != null && ic2.IsPressed) ||
            (ic1 != null && ic1.IsPressed && ic2 != null && ic2.WasPressed)
        )
        {
            pressed = true;
        }

        if (keys[key] == 0)
        {
            keys[key] = (pressed) ? 1 : 0;
        }
        else if (keys[key] > 0)
        {
            keys[key] = (pressed) ? 2 : 0;
        }
    }
    /// <summary>
    /// The back chord is updated first. Start, jump and combo update only when back did not fire
    /// this frame; otherwise they keep last frame's state.
    /// </summary>
    void UpdateKey()
    {
        UpdateInputMultiDown(backDown, InputManager.ActiveDevice.LeftBumper, InputManager.ActiveDevice.RightBumper, SceneMgr.Input().Back);
        if (KeyDown(backDown) == false)
        {
            UpdateInputDown(startDown, SceneMgr.Input().Start);
            UpdateInputDown(jumpDown, SceneMgr.Input().Jump);
            UpdateInputAndMouseDown(comboDown, 0, 1, SceneMgr.Input().Combo);
        }
        float moveValue = SceneMgr.Input().Move.Value.x;
        bool isLeftOn = false;
        bool isRightOn = false;
        // The stick x must pass the dead zone (with deadZone 0.2, a value of -0.5 means left).
        // Only when it does not are the Left and Right actions read.
        if (moveValue < -ControllerMgr.deadZone)
        {
            isLeftOn = true;
        }
        else if (moveValue > ControllerMgr.deadZone)
        {
            isRightOn = true;
        }
        if (isLeftOn == false && isRightOn == false)
        {
            isLeftOn = Mathf.Abs(SceneMgr.Input().Left.Value) > ControllerMgr.deadZone;
            isRightOn = Mathf.Abs(SceneMgr.Input().Right.Value) > ControllerMgr.deadZone;
        }
        // A direction goes from 0 to 1 when held and from 2 to 0 when released. A 1 released
        // before KeyOn reads it stays 1, so a one-frame tap still moves the player once.
        if (keys[leftOn] == 0 && isLeftOn)
        {
            keys[leftOn] = 1;
        }
        if (keys[rightOn] == 0 && isRightOn)
        {
            keys[rightOn] = 1;
        }

        if (keys[leftOn] == 2 && isLeftOn == false)
        {
            keys[leftOn] = 0;
        }
        if (keys[rightOn] == 2 && isRightOn == false)
        {
            keys[rightOn] = 0;
        }
    }
    /// <summary>
    /// Samples positions first so IsMoving and GetMove describe the previous frame's motion. Input
    /// and pause are handled only while alive; the state runs only when no fade is active.
    /// </summary>
    private void Update()
    {
        lastPosition = currPosition;
        currPosition = transform.position;

        if (IsDead() == false)
        {
            if (frameSkip)
            {
                ResetKey();
            }
            else
            {
                UpdateKey();
            }
            UpdatePause();
            UpdateComboMode();
        }

        if (SceneMgr.IsFading() == false)
        {
            switch (playerState)
            {
                case 0: // normal
                    NormalState();
                    break;
                case 1: // dead
					DeadState();
                    break;
                case 2: // dash attack
                    DashAttackState();
                    break;
            }
            ChangeTheColor();
        }
        else
        {
            // During a fade no state runs and keys are cleared, so presses made in the fade are
            // dropped.
            ResetKey();
        }
        frameSkip = false;
    }

    public void UpdatePause()
    {

        if (KeyDown(startDown))
        {
            Pause();
        }
    }

    /// <summary>
    /// Ignored while the clear menu is open or a fade runs. Otherwise it toggles the menu matching
    /// gameMenu.
    /// </summary>
    public void Pause()
    {
        if (clearMenu.activeSelf == true)
        {
            return;
        }

        if (SceneMgr.IsFading() == true)
        {
            return;
        }

        if (gameMenu == eGameMenu.inGame)
        {
            SetPauseMenu(!pauseMenu.activeSelf);
        }
        else if (gameMenu == eGameMenu.chapterMenu)
        {
            SetChapterMenu(!chapterMenu.activeSelf);
        }
        else if (gameMenu == eGameMenu.stageMenu)
        {
            SetStageMenu(!stageMenu.activeSelf);
        }
    }

    public bool GetStartCombo()
    {
        return startCombo;
    }

    void UpdateComboMode()
    {
    }

    public ProgressBar GetComboBarScr()
    {
        return comboBar;
    }
    /// <summary>
    /// Shows the gauge as a 0..1 fraction, so 60 of 100 is 0.6.
    /// </summary>
    void UpdateComboBar()
    {
        comboBar.AdjustScale(Mathf.Clamp((float)currentComboGauge / (float)comboGaugeMax, 0, 1));
    }

    void SetNormalState()
    {
        playerState = 0;
    }

    private void SetDashAttackStateFlag(dashAttackState state)
    {
        daState = state;
    }

    /// <summary>
    /// Places the effect at the body center, one unit opposite the dash direction (axis * -up),
    /// rotated with the dash.
    /// </summary>
    void SetDashEffect(Quaternion axis)
    {
        EffectCash effectCash = SceneMgr.GetEffectCash();
        if (effectCash != null)
        {
            effectCash.EnableDashEffect(transform.position + controller.center + (axis * -Vector3.up), axis);
        }

    }
    /// <summary>
    /// Computes the dash target by rotating (0, aimLength) by orgAimAngle about z. An angle of 90
    /// and a length of 4 give an offset of (-4, 0, 0) from the aim. From the stay phase it starts
    /// the move; otherwise it begins the stay phase. Both paths end in playerState 2.
    /// </summary>
    private void SetDashAttackState()
    {
        startAimPos = aim.transform.position;
        Quaternion q = Quaternion.identity;
        q = Quaternion.AngleAxis(orgAimAngle, Vector3.forward);
        Vector3 v = Vector3.up * aimLength;
        Vector3 newVec = q * v;
        // Wall riding stops at once, without a delay and keeping wallAccel.
        DisableWallRiding(true, false);

        endAimPos = startAimPos + newVec;

        aimMoveCurrSec = 0;
        comboGaugeTick = 0;
        jumpSnd();
        aimCloneTick = 1;
        dashOldRatio = 0;
        comboGaugeRecoveryMode = false;

        if (daState == dashAttackState.stayMode)
        {
            ResetDashBar();
            hitObjList.Clear();
            SetDashAttackStateFlag(dashAttackState.dashMode);
            // The first call consumes gauge and rumbles; the second only redraws the bar. Neither
            // changes startCombo.
            SetStartCombo(true);
            SetStartCombo(false);
            SetDashEffect(q);
        }
        else
        {
            // A fresh dash takes one dash charge, spawns an afterimage and plays the combo sound.
            AddDashGauge(1);
            StartCoroutine(PlayerCloneForDash());
            audioSrc.PlayOneShot(comboSfx, SceneMgr.GetSfxVolume());
            SetDashAttackStateFlag(dashAttackState.stayMode);
        }
        
        ChangeAnim(eAnim.Jump, true, false);
        playerState = 2;

        UpdateAimAngle();
    }

    public bool IsDashMode()
    {
        return (daState != dashAttackState.ended);
    }

    /// <summary>
    /// Keeps only upward vertical speed above 6. Otherwise it zeroes velocity, acceleration and
    /// distance, pinning the player for that frame.
    /// </summary>
    private void ResetSpeedValuesOfWallRiding()
    {
        if (velocity.y > 6)
        {
            velocity = new Vector3(0, velocity.y, 0);
        }
        else
        {
            velocity = Vector3.zero;
        }
        acceleration = Vector3.zero;
        distance = Vector3.zero;
    }

    /// <summary>
    /// With delayMode false, wall riding ends now. With delayMode true, it starts a countdown that
    /// UpdateDisableWallRiding finishes.
    /// </summary>
    private void DisableWallRiding(bool resetWallAccel, bool delayMode)
    {
        if (delayMode == false)
        {
            // Turns the player to face away from the wall it was riding (a left wall gives
            // Flip(true)); skipped while rising.
            if (wallRiding && velocity.y < epsilon)
            {
                Flip(leftWallRiding == true);
            }

            if (resetWallAccel)
            {
                wallAccel = 0;
            }
        }
        if (delayMode)
        {
            // The countdown starts once; repeated calls while it is pending do not restart the
            // timer.
            if (disableWallRidingMode == false)
            {
                disableWallRidingTime = 0;
                disableWallRidingMode = true;
                ResetSpeedValuesOfWallRiding();
            }
        }
        else
        {
            wallRiding = false;
            leftWallRiding = false;
            colliderOfWallRiding = null;
            disableWallRidingMode = false;
        }
    }

    /// <summary>
    /// Pins the player each frame until the timer reaches the delay. With 0.098 s at 60 fps, six
    /// calls pin the player and the seventh clears the wall state.
    /// </summary>
    private void UpdateDisableWallRiding()
    {
        if (disableWallRidingMode == true)
        {
            if (disableWallRidingTime >= disableDelayOfWallRiding)
            {
                if (wallRiding && velocity.y < epsilon)
                {
                    Flip(leftWallRiding == true);
                }
                wallRiding = false;
                leftWallRiding = false;
                colliderOfWallRiding = null;
                disableWallRidingMode = false;
                wallAccel = 0;
            }
            else
            {
                ResetSpeedValuesOfWallRiding();
                disableWallRidingTime += Time.deltaTime;                
            }
        }
    }

    /// <summary>
    /// Decides each frame whether to detach, keep or start wall riding. attached reports a wall
    /// contact this frame, which NormalState uses to detect release from the wall.
    /// </summary>
    private void UpdateWallRiding(bool isGrounded, bool leftKeyOn, bool rightKeyOn, bool jumpKeyDown, out bool attached)
    {
        // Airborne and still being pushed away from a wall.
        bool chkWallAccel = (!isGrounded && wallAccel > 0);
        attached = false;
        bool resetAccelForceForRightLeftKey = false;
        // Opposite-key hold beyond detachDelayOfWallRiding. At 60 fps holding right reads 0,
        // 0.017, 0.033 and 0.05, so the detach happens on the fourth frame with 0.048.
        bool wallDetachingKeyOn = (leftWallRiding && rightKeyOn && GetKeyDelay(rightOn) > detachDelayOfWallRiding) ||
                                    (!leftWallRiding && leftKeyOn && GetKeyDelay(leftOn) > detachDelayOfWallRiding);
        // One frame's worth of gravity displacement: -8 · (1/60)² ≈ -0.0022.
        float hgtMagnitude = gravity * Time.deltaTime * Time.deltaTime;
        if (wallRiding && isGrounded == false && jumpKeyDown == false && wallDetachingKeyOn)
        {
            leftJumpOnWallRiding = !leftWallRiding;
            wallAccel = wallForce;
            wallSubForce = wallSubForceInFalling;
            // Limits vertical speed to between that tiny fall and zero, removing both rise and
            // fast fall at the moment of detach.
            if (gravity <= 0)
            {
                velocity.y = Mathf.Clamp(velocity.y, hgtMagnitude, 0);
            }
            else
            {
                velocity.y = Mathf.Clamp(velocity.y, 0, hgtMagnitude);
            }
            DisableWallRiding(false, false);
            return;
        }

        // While a stop is pending, grounding ends riding at once. Otherwise the countdown advances
        // and probing below still runs, which can attach the player again.
        if (disableWallRidingMode == true)
        {
            if (isGrounded == true)
            {
                DisableWallRiding(true, false);
                return;
            }
            UpdateDisableWallRiding();
        }
        else 
        {
            // While pushed away in the air, probing is skipped unless the push has begun to decay,
            // no direction key is held and wallAddForce is negative. That case ends riding below.
            if (chkWallAccel)
            {
                if (!isGrounded && wallAccel < wallForce && !leftKeyOn && !rightKeyOn && wallAddForce < 0)
                {
                    resetAccelForceForRightLeftKey = true;
                }
                else
                {
                    return;
                }
            }
        }


        if (
            (isGrounded == true) ||
            (resetAccelForceForRightLeftKey == true) ||
            (autoWallRidingMode == false && leftKeyOn == false && rightKeyOn == false)
        )
        {
            DisableWallRiding(true, false);
            return;
        }

        Vector3 center = (controller.transform.position + controller.center);
        float height = controller.height * 0.5f;
        float offsetY = controller.radius * 0.11f;
        float rangeHgt = controller.radius * 2 + offsetY;

        bool haveLeftWall = false;
        bool haveRightWall = false;
        RaycastHit hit;
        hit = new RaycastHit();

        // A left wall is probed only when facing left, with rays from the right edge pointing left
        // at +h/2, -0.6h and -0.05h (h is half the height).
        if (leftKeyOn || autoWallRidingMode)
        {
            if (bFlip)
            {
                if (Physics.Raycast(center + new Vector3(controller.radius, height * 0.5f, 0), Vector3.left, out hit, rangeHgt, whatIsWall))
                {
                    haveLeftWall = true;
                }
                else if (Physics.Raycast(center + new Vector3(controller.radius, -height * 0.6f, 0), Vector3.left, out hit, rangeHgt, whatIsWall))
                {
                    haveLeftWall = true;
                }
                else if (Physics.Raycast(center + new Vector3(controller.radius, -height * 0.05f, 0), Vector3.left, out hit, rangeHgt, whatIsWall))
                {
                    haveLeftWall = true;
                }
            }
        }
        // A right wall is probed only when no left wall was found and the player faces right.
        if (haveLeftWall == false)
        {
            if (rightKeyOn || autoWallRidingMode)
            {
                if (bFlip == false)
                {
                    if (Physics.Raycast(center - new Vector3(controller.radius, -height * 0.5f, 0), Vector3.right, out hit, rangeHgt, whatIsWall))
                    {
                        haveRightWall = true;
                    }
                    else if (Physics.Raycast(center - new Vector3(controller.radius, height * 0.6f, 0), Vector3.right, out hit, rangeHgt, whatIsWall))
                    {
                        haveRightWall = true;
                    }
                    else if (Physics.Raycast(center - new Vector3(controller.radius, height * 0.05f, 0), Vector3.right, out hit, rangeHgt, whatIsWall))
                    {
                        haveRightWall = true;
                    }
                }
            }
        }

        // Still pushed away with no wall in reach: keep the push and change nothing.
        if ((haveLeftWall == false && haveRightWall == false) && chkWallAccel == true)
        {
            return;
        }

        if (haveLeftWall || haveRightWall)
        {
            if (hit.collider.isTrigger == false)
            {
                // Unity's Vector3 equality is approximate, but only faces whose normal points
                // along ±x start riding; slanted surfaces are ignored.
                if (hit.normal == Vector3.left || hit.normal == Vector3.right)
                {
                    // Impact sound, rumble and a fresh slide ramp play only on the first contact,
                    // not on every frame of riding.
                    if (wallRiding == false)
                    {
                        ImpactSnd(hit.collider.gameObject);
                        StartCoroutine(ControllerMgr.SetVibration(0, 0.2f, 0.2f, 0.2f, 0, 0));
                        gravityScaleTime = 0;
                    }
                    colliderOfWallRiding = hit.collider;
                    disableWallRidingMode = false;
                    attached = true;
                    wallRiding = true;
                    wallAddForce = speed;
                    wallSubForce = wallSubForceInJumping;
                    leftWallRiding = haveLeftWall;
                    ResetSpeedValuesOfWallRiding();
                    // Passing true starts a corroded wall collapsing even while the player rises.
                    UpdateFallingObj(hit.collider.gameObject, true);
                    return;
                }
            }

        }
        // The wall is lost. Riding stops at once if no stop is pending and the collider is gone,
        // or is enabled while the player rises faster than |hgtMagnitude|; in any other case the
        // stop is delayed.
        if (wallRiding && (haveLeftWall == false && haveRightWall == false) == true)
        {
            bool delayMode = true;
            if (disableWallRidingMode == false)
            {
                if (colliderOfWallRiding == null || (colliderOfWallRiding.enabled && velocity.y > -hgtMagnitude))
                {
                    delayMode = false;
                }
            }
            DisableWallRiding(true, delayMode);
        }

    }

    /// <summary>
    /// Picks the impact clip by the hit object's tag; a null object plays nothing.
    /// </summary>
    private void ImpactSnd(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        if (obj.CompareTag("MetalGnd"))
        {
            audioSrc.PlayOneShot(metalImpactSfx, SceneMgr.GetSfxVolume());
        }
        else if (obj.CompareTag("GrassGnd"))
        {
            audioSrc.PlayOneShot(grassImpactSfx, SceneMgr.GetSfxVolume());
        }
        else if (obj.CompareTag("GlassGnd") || obj.CompareTag("CorrodedObj"))
        {
            audioSrc.PlayOneShot(glassImpactSfx, SceneMgr.GetSfxVolume());
        }
        else
        {
            audioSrc.PlayOneShot(normalImpactSfx, SceneMgr.GetSfxVolume());
        }
    }


    /// <summary>
    /// Refills only in recovery mode and below the maximum. At 40 points/s and 60 fps the tick
    /// grows 0.667 per frame, and each whole point is moved into the gauge on the next call, about
    /// 40 points per second.
    /// </summary>
    void UpdateComboGauge()
    {
        if (comboGaugeRecoveryMode == false)
        {
            return; 
        }
        if (currentComboGauge >= comboGaugeMax)
        {
            return;
        }
        
        int tmp = (int)comboGaugeTick;
        if (tmp > 0 )
        {
            AddComboGauge(tmp);
            comboGaugeTick -= tmp;
        }
        comboGaugeTick += (Time.deltaTime * comboGaugeSpeed);

    }
    /// <summary>
    /// Caps the combo gauge at comboGaugeMax.
    /// </summary>
    void AddComboGauge(int gauge)
    {
        currentComboGauge = Mathf.Min(comboGaugeMax, currentComboGauge + gauge);
        UpdateComboBar();
    }

    /// <summary>
    /// Caps the dash charge at dashMaxCount.
    /// </summary>
    void AddDashGauge(int gauge)
    {
        currentDashGauge = Mathf.Min(dashMaxCount, currentDashGauge + gauge);
        UpdateDashBar();
    }
    /// <summary>
    /// The bar shows the charges left, so 1 of 2 used gives 0.5.
    /// </summary>
    void UpdateDashBar()
    {
        dashBar.AdjustScale(1.0f - (Mathf.Clamp((float)currentDashGauge / (float)dashMaxCount, 0, 1)));
    }

    void ResetDashBar()
    {
        currentDashGauge = 0;
        UpdateDashBar();
    }

    /// <summary>
    /// Runs one normal frame: ground probe, landing feedback, horizontal input and wall push, wall
    /// riding, gravity, jumps, integration and the move, animation choice, the boundary check and
    /// combo recovery.
    /// </summary>
    void NormalState()
    {
        eAnim animNum = eAnim.None;
        bool isMoving = false;
        bool isGrounded = isGroundedBySelf();
        
        // Touching ground restores all dash charges.
        if (isGrounded)
        {
            ResetDashBar();
        }

        if (preIsGrounded == false && isGrounded == true && velocity.y < epsilon)
        {
            landingSnd();
            StartCoroutine(ControllerMgr.SetVibration(0, 0.2f, 0.2f, 0.2f, 0, 0));

            EffectCash effCash = SceneMgr.GetEffectCash();
            if (effCash != null)
            {
                effCash.EnableLandingEffect(transform.position, Quaternion.identity);
            }
            else
            {
                Instantiate(landingEffectPrefab, transform.position, Quaternion.identity);
            }
        }

        bool pulledExternalForce = false;
        // Horizontal speed is rebuilt every frame, so nothing carries over from the last one.
        velocity.x = 0;

        // The push decays by |wallAddForce| per second. With 150 and 3 at 60 fps it reads 149.95
        // after one frame, already below wallForce, so input is read the same frame.
        if (wallAccel > 0)
        {
            float force = (leftJumpOnWallRiding) ? -wallAddForce : wallAddForce;
            wallAccel = Mathf.Max(0, wallAccel - (Mathf.Abs(wallAddForce) * Time.deltaTime));
            if (wallAccel > epsilon)
            {
                velocity.x = force;
            }
            pulledExternalForce = true;
        }
        // Safe footing means grounded and not rising, or having just walked off an edge while the
        // animation is still Stand or Run, with no jump and only a tiny drop.
        bool safeFalling = (isGrounded && distance.y < epsilon) ||
            ((currentAnimID == (int)eAnim.Stand || currentAnimID == (int)eAnim.Run) &&
            (!isGrounded && !jump && !doubleJump) && distance.y > safeJumpingDist * Time.deltaTime);

        float inputX = 0;
        bool leftKeyOn = KeyOn(leftOn);
        bool rightKeyOn = KeyOn(rightOn);
        if (pulledExternalForce == false || wallAccel < wallForce)
        {
            // Direction input is ignored while a delayed wall stop is pending.
            if (disableWallRidingMode == false) 
            {
                // With both keys held, the newer one wins. Left held 0.5 s and right held 0.1 s
                // gives right; equal hold times cancel both.
                if (leftKeyOn && rightKeyOn)
                {
                    if (keyDelays[leftOn] < keyDelays[rightOn])
                    {
                        leftKeyOn = true;
                        rightKeyOn = false;
                    }
                    else if (keyDelays[leftOn] > keyDelays[rightOn])
                    {
                        leftKeyOn = false;
                        rightKeyOn = true;
                    }
                    else
                    {
                        leftKeyOn = false;
                        rightKeyOn = false;
                    }
                }


                if (leftKeyOn)
                {
                    inputX = -1;
                    isMoving = true;
                }
                else if (rightKeyOn)
                {
                    inputX = 1;
                    isMoving = true;
                }
                if (isMoving && jump == false && isGrounded)
                {
                    animNum = eAnim.Run;
                }

                if (isMoving)
                {
                    // Steering against the push bleeds wallAddForce at wallSubForce per second
                    // while its size stays within speed. Steering with the push sets velocity.x
                    // directly.
                    if (pulledExternalForce &&
                        ((leftKeyOn && !leftJumpOnWallRiding) || (rightKeyOn && leftJumpOnWallRiding)))
                    {
                        if (Mathf.Abs(wallAddForce - (wallSubForce * Time.deltaTime)) <= Mathf.Abs(speed))
                        {
                            wallAddForce -= wallSubForce * Time.deltaTime;
                        }
                    }
                    else
                    {
                        velocity.x = inputX * speed;
                    }
                }
                else
                {
                    if (pulledExternalForce == false)
                    {
                        velocity.x = 0;
                    }
                }
            }
        }

        bool jumpKeyDown = KeyDown(jumpDown);
        bool attached = false;
        if (enableWallRiding)
        {
            UpdateWallRiding(isGrounded, leftKeyOn, rightKeyOn, jumpKeyDown, out attached);
        }
        // Faces the direction of motion; during a pending wall stop, horizontal speed is zeroed
        // first.
        if (isMoving || pulledExternalForce)
        {
            if (Mathf.Abs(velocity.x) > epsilon)
            {
                if (disableWallRidingMode)
                {
                    velocity.x = 0;
                }
                Flip((velocity.x >= 0) ? true : false);
            }
        }

        // Gravity is off when grounded and not rising, but applies again whenever the position
        // changed since the last frame.
        acceleration.y = (isGrounded && velocity.y < epsilon) ?
            0 : gravity;

        if (isGrounded)
        {
            if (IsMoving())
            {
                acceleration.y = gravity;
            }
        }

        // Wall-slide gravity is divided by deltaTime. UpdateWallRiding zeroes velocity each
        // attached frame, so the step becomes gravity · scale · ramp · dt / 2. With -8, 3 and a
        // full ramp, that is a slide of 12 units/s.
        if (wallRiding)
        {
            if (velocity.y <= 0 || doubleJump)
            {
                acceleration.y = gravity * (gravityScaleForWallRiding * gravityScaleTime) * (1 / Time.deltaTime);
            }
            animNum = eAnim.WallRiding;

            if (gravityScaleTime < 1)
            {
                gravityScaleTime += (Time.deltaTime * gravityScaleAnimSpeed);
                gravityScaleTime = Mathf.Min(gravityScaleTime, 1);
            }

        }

        // The animation is still WallRiding, but no wall touched this frame and no stop is
        // pending.
        bool releasedFromWall = (currentAnimID == (int)eAnim.WallRiding && !attached && !disableWallRidingMode);

        // After falling off a wall, the jump flags clear. Because safe footing is false, the next
        // press gives the double jump.
        if (releasedFromWall && velocity.y < 0)
        {
            animNum = eAnim.Falling;
            jump = false;
            doubleJump = false;
            jumpHitSnd = false;
        }

        bool initWallAccel = false;
        // A press counts only when no jump is active, a double jump remains, or the player is on a
        // wall.
        jumpKeyDown = jumpKeyDown &&
            (jump == false || (enableDoubleJump && doubleJump == false) || wallRiding);
        if (jumpKeyDown)
        {
            // Without double jump, a press in the air or without safe footing is dropped unless
            // the player is wall riding.
            if (jump || safeFalling == false)
            {
                if (wallRiding == false && enableDoubleJump == false)
                {
                    jumpKeyDown = false;
                }
            }
        }
        if (jumpKeyDown)
        {
            acceleration.y = gravity;
            jumpHitSnd = false;
            // A ground or wall jump sets jump; otherwise the press becomes the double jump.
            if ((jump == false && safeFalling) || wallRiding)
            {
                jumpSnd();
                jump = true;
                doubleJump = false;
                animNum = eAnim.Jump;
            }
            else if (doubleJump == false)
            {
                jumpSnd();
                jump = doubleJump = true;
                animNum = eAnim.DoubleJump;
            }
            wallAccel = 0;
            // A wall jump pushes away from the wall with a full wallAccel and cancels input speed
            // for this frame.
            if (wallRiding)
            {
                leftJumpOnWallRiding = !leftWallRiding;
                wallAccel = wallForce;
                velocity.x = 0;
                initWallAccel = true;
            }


            Quaternion q = Quaternion.identity;
            Vector3 offset = Vector3.zero;
            if (wallRiding)
            {
                // Turns the jump effect sideways by 270 or 90 degrees and offsets it 0.32 toward
                // the wall.
                q = Quaternion.AngleAxis((leftWallRiding) ? 270 : 90, new Vector3(0, 0, 1));
                offset += (leftWallRiding) ? new Vector3(-0.32f, 0, 0) : new Vector3(0.32f, 0, 0);
            }

            EffectCash effCash = SceneMgr.GetEffectCash();
            if (effCash != null)
            {
                Vector3 scl = new Vector3(1, 1, 1);
                if (transform.localScale.x < 0)
                {
                    scl = new Vector3(-scl.x, scl.y, scl.z);
                }

                if (wallRiding == false && doubleJump)
                {
                    // The double-jump effect is flipped vertically; a negative x scale on the
                    // player mirrors it horizontally.
                    scl = new Vector3(scl.x, -scl.y, scl.z);
                }
                effCash.EnableJumpEffect(transform.position + offset + new Vector3(0, 0, 10), q, scl);
            }
            else
            {
                GameObject effClone = Instantiate(jumpEffectPrefab, (transform.position + offset), q);
                if (transform.localScale.x < 0)
                {
                    effClone.transform.localScale = new Vector3(-effClone.transform.localScale.x, effClone.transform.localScale.y, effClone.transform.localScale.z);
                }

                if (wallRiding == false && doubleJump)
                {
                    effClone.transform.localScale = new Vector3(effClone.transform.localScale.x, -effClone.transform.localScale.y, effClone.transform.localScale.z);
                }
            }

            // Wall riding ends at once, and velocity.y is clamped to terminalVelocity a few steps
            // later.
            DisableWallRiding(false, false);
            velocity.y = jumpForce;
        }
        else if (jump && safeFalling)
        {
            // A landing without a jump press clears every jump flag and requests Stand.
            jump = false;
            doubleJump = false;
            jumpHitSnd = false;
            animNum = eAnim.Stand;
        }

        if (releasedFromWall)
        {
            if (jump || doubleJump)
            {
                animNum = (doubleJump) ? eAnim.DoubleJump : eAnim.Jump;
            }
        }

        // True if airborne, or grounded while the last step moved upward; in either case the
        // boundary check runs.
        bool checkFalling = (isGrounded == false || (isGrounded && distance.y > 0));

        velocity = Vector3.Max(velocity, -terminalVelocity);
        velocity = Vector3.Min(velocity, terminalVelocity);

        // Constant-acceleration step: with v.y 5, a -8 and t 0.02, distance.y is 0.1 - 0.0016 =
        // 0.0984 and v.y becomes 4.84.
        float t = Time.deltaTime;
        Vector3 vel = acceleration * t;
        distance = (velocity * t + vel * t * 0.5f);

        ControllerMove(distance);

        velocity += vel;
        bool isGroundedNow = isGroundedBySelf();

        bool isHovering = (isGrounded == false || (isGrounded == true && isGroundedNow == false));

        // Equivalent to "not grounded before or not grounded now". The falling animation needs a
        // descent faster than fallingDist per second and no wall riding.
        if (isGroundedNow == false || (isGroundedNow && isHovering == true))
        {
            if (distance.y < fallingDist * Time.deltaTime && !disableWallRidingMode && !wallRiding)
            {
                animNum = eAnim.Falling;
            }
        }
        else if (jump == false && isMoving == false)
        {
            animNum = eAnim.Stand;
        }

        if (animNum != eAnim.None)
        {
            // A wall jump also sets IsMoving in the animator.
            ChangeAnim(animNum, isMoving || initWallAccel, true);
        }
        else 
        {
            // With no new animation, a Jump or DoubleJump is re-sent while moving so that IsMoving
            // updates.
            if (currentAnimID == (int)eAnim.Jump || currentAnimID == (int)eAnim.DoubleJump)
            {
                if (isMoving)
                {
                    ChangeAnim((eAnim)currentAnimID, isMoving, false);
                }
            }
        }
        if (isMoving || checkFalling || pulledExternalForce)
        {
            SetPositionForBoundary();
        }
        // Recovery switches on at the first ground or wall contact and stays on until
        // SetDashAttackState resets it.
        if (comboGaugeRecoveryMode == false)
        {
            comboGaugeRecoveryMode = (isGrounded || wallRiding);
        }
        UpdateComboGauge();

        preIsGrounded = isGrounded;
        UpdateAim();
    }

    /// <summary>
    /// Ignored while dead. With lightUpdate true, requesting the current animation is skipped;
    /// false forces the parameters to be written again.
    /// </summary>
    void ChangeAnim(eAnim animNum, bool isMoving, bool lightUpdate)
    {
        if (IsDead())
        {
            return;
        }
        int animVal = (int)animNum;
        if (IsDead() || (currentAnimID == animVal && lightUpdate))
        {
            return;
        }

        animator.SetInteger("AnimID", animVal);
        animator.SetBool("IsMoving", isMoving);

        currentAnimID = animVal;
    }

    /// <summary>
    /// Dead if the state is dead or the object is inactive.
    /// </summary>
    public bool IsDead()
    {
        return (playerState == 1 || gameObject.activeSelf == false);
    }
	/// <summary>
	/// Runs once per life. It plays every death clip, hands the camera the last frame's motion,
	/// spawns particles, counts the death and switches to the dead state.
	/// </summary>
	public void Dead()
	{
        if (IsDead() == false && gameObject.activeSelf == true)
        {

            if (null != deadSfx)
            {
                for (int i = 0; i < deadSfx.Length; ++i)
                {
                    audioSrc.PlayOneShot(deadSfx[i], SceneMgr.GetSfxVolume());
                }
            }

            if (camCtrl != null )
            {
                camCtrl.SetDeadAnim(GetMove());
            }
            StartCoroutine(ControllerMgr.SetVibration(0, 0.35f, 0.35f, 0.3f, 0, 0));
            Instantiate(
                deadParticlePrefab,
                controller.transform.position + controller.center,
                Quaternion.identity
            );
            // ChangeAnim must come before playerState = 1, or IsDead would block the dead
            // animation.
            ChangeAnim(eAnim.Dead, false, true);
            playerState = 1;
            controller.enabled = false; // 물속에 빠진 것처럼 바닥이 투명한 맵도 있기 때문에 사망 시 바닥 충돌체를 비활성화.
            gameObject.transform.parent = null;

            SceneMgr.AddDeadCount();
        }
	}
    /// <summary>
    /// Only acts during a dash: it zeroes vertical motion and returns to the normal state.
    /// </summary>
    private void EndDashAttackState()
    {
        if (playerState == 2)
        {
            velocity.y = 0;
            acceleration.y = 0;
            distance.y = 0;
            SetDashAttackStateFlag(dashAttackState.ended);
            SetNormalState();
        }
    }
    /// <summary>
    /// Each stick axis below the dead zone reads as 0, so small drift does not move the aim.
    /// </summary>
    Vector3 GetInputMove()
    {
        Vector3 move = Vector3.zero;
        move.x = (Mathf.Abs(SceneMgr.Input().Move.X) <= ControllerMgr.deadZone) ? 0.0f : SceneMgr.Input().Move.X;
        move.y = (Mathf.Abs(SceneMgr.Input().Move.Y) <= ControllerMgr.deadZone) ? 0.0f : SceneMgr.Input().Move.Y;
        return move;
    }

    /// <summary>
    /// Aims from the stick when a controller is connected, otherwise from the mouse's world point
    /// relative to the aim. It skips while a menu is open.
    /// </summary>
    void UpdateAimAngle()
    {
        if (isActiveMenu())
        {
            return;
        }

        aim.transform.rotation = Quaternion.identity;
        Vector3 vecForValue = (ControllerMgr.IsConnected()) ? GetInputMove() :
            Camera.main.ScreenToWorldPoint(
                new Vector3(
                    Input.mousePosition.x,
                    Input.mousePosition.y,
                    0
                )
            ) - aim.transform.position;

        orgAimAngle = Utility.GetAngle360(Vector3.up, vecForValue);

        // When facing left, the x component is mirrored for the displayed rotation only;
        // orgAimAngle above keeps the unmirrored value.
        if (bFlip)
        {
            vecForValue.x = -vecForValue.x;
        }
        float angle = Utility.GetAngle360(Vector3.up, vecForValue);
        aim.transform.Rotate(Vector3.forward, angle);

        // Counter-rotates the sprite by the aim's world z angle so the sprite keeps its
        // orientation.
        float angle2 = aim.transform.rotation.eulerAngles.z;
        aimSprite.transform.localRotation = Quaternion.identity;
        aimSprite.transform.Rotate(Vector3.forward, -angle2);
    }

    /// <summary>
    /// With a controller, the aim updates only while the aim or move stick is in use, so releasing
    /// the stick keeps the last direction. Without a controller it follows the mouse every frame.
    /// </summary>
    void UpdateAim()
    {

        if (aim != null)
        {
            if (ControllerMgr.IsConnected() == false ||
                SceneMgr.Input().Axis.IsPressed ||
                SceneMgr.Input().Axis.WasPressed ||
                SceneMgr.Input().Move.IsPressed ||
                SceneMgr.Input().Move.WasPressed 
            )
            {
                UpdateAimAngle();
            }
        }
    }


    /// <summary>
    /// Dash progress (0..1) reached on the previous frame, so each frame moves only the new
    /// fraction.
    /// </summary>
    float dashOldRatio = 0;

    public Sprite dashSprite;
    /// <summary>
    /// Fresh dashes allowed before the charges are restored on the ground.
    /// </summary>
    public int dashMaxCount = 2;
    public int currentDashGauge = 0;

    /// <summary>
    /// Takes a pooled sprite half a height above the player. Each frame it lowers alpha by
    /// cloneSpeedOfAlphaBlending per second and grows the scale by 0.7 of that. At 2.8 it fades in
    /// about 0.36 s; without an effect cache it does nothing.
    /// </summary>
    public IEnumerator PlayerCloneForDash()
    {
        EffectCash cash = SceneMgr.GetEffectCash();
        SpriteRenderer curr = null;
        
        if (cash != null)
        {
            curr = cash.EnableSpriteCash(transform.position + new Vector3(0, controller.height * 0.5f, 0), transform.rotation, transform.localScale, (dashSprite != null) ? dashSprite : spRend.sprite);
        }
        while (curr != null)
        {
            yield return new WaitForEndOfFrame();
            float val = Time.deltaTime * cloneSpeedOfAlphaBlending;
            Color color = curr.color;
            color.a -= val;
            curr.color = color;

            // The x growth follows the sign of x, so a mirrored clone stays mirrored.
            val *= 0.7f;
            Vector3 scl = curr.transform.localScale;
            if (scl.x > 0)
            {
                scl.x += val;
            }
            else
            {
                scl.x -= val;
            }
            scl.y += val;
            scl.z += val;
            curr.transform.localScale = scl;
            if (color.a < epsilon)
            {
                break;
            }
        }

        // Alpha is restored to 1 and the sprite is deactivated, ready for reuse from the pool.
        if (curr != null)
        {
            Color color = curr.color;
            color.a = 1;
            curr.color = color;
            curr.gameObject.SetActive(false);

        }

    }

    /// <summary>
    /// Same fade as PlayerCloneForDash but at the player's position with no growth.
    /// </summary>
    public IEnumerator PlayerClone()
    {
        EffectCash cash = SceneMgr.GetEffectCash();
        SpriteRenderer curr = null;
        if (cash != null)
        {
            curr = cash.EnableSpriteCash(transform.position, transform.rotation, transform.localScale, spRend.sprite);
        }
        while (curr != null)
        {
            yield return new WaitForEndOfFrame();
            float val = Time.deltaTime * cloneSpeedOfAlphaBlending;
            Color color = curr.color;
            color.a -= val;
            curr.color = color;
            if (color.a < epsilon)
            {
                break;
            }
        }
        
        if (curr != null)
        {
            Color color = curr.color;
            color.a = 1;
            curr.color = color;
            curr.gameObject.SetActive(false);

        }
        
    }

    /// <summary>
    /// Seconds between dash afterimages, and their fade speed in alpha per second.
    /// </summary>
    public float cloneDelay = 0.02f;
    public float cloneSpeedOfAlphaBlending = 2.8f;
    /// <summary>
    /// Enemies already struck in the current dash; cleared when a dash move starts so each enemy is
    /// hit once per dash.
    /// </summary>
    List<GameObject> hitObjList = new List<GameObject>();
    /// <summary>
    /// In dashMode it moves a share of the aim path each frame, spawning afterimages and hitting
    /// enemies. In stayMode it waits extendOfStay seconds, then ends the dash.
    /// </summary>
    void DashAttackState()
    {
	    if (daState == dashAttackState.dashMode)
	    {
		    bool lerpEnd = false;
		    // Once time passes aimMoveSec it is clamped so the final frame moves only the
		    // remaining share.
		    if (aimMoveCurrSec > aimMoveSec)
		    {
			    aimMoveCurrSec = aimMoveSec;
			    lerpEnd = true;
		    }

		    // With aimMoveSec 0.25 and frames at 0, 0.1, 0.2 and 0.3 (clamped to 0.25), the ratios
		    // 0, 0.4, 0.8 and 1 give shares 0, 0.4, 0.4 and 0.2, which add up to the whole path.
		    float lerpProgress = (aimMoveCurrSec  / aimMoveSec);
		    float rDeltaRatio = lerpProgress - dashOldRatio;
		    dashOldRatio = lerpProgress;

		    // The aim's height above the controller, added to both ends of the sweep so the hit
		    // test follows the aim height.
		    float offset = aim.transform.position.y - controller.transform.position.y;
		    Vector3 distanceLerp = endAimPos - startAimPos;
		    distanceLerp *= rDeltaRatio;
		    if (Mathf.Abs(distanceLerp.x) > epsilon)
		    {
			    Flip((distanceLerp.x >= 0) ? true : false);
		    }
		    if (aimCloneTick > cloneDelay)
		    {
                // An afterimage spawns unless this is the final frame with a near-zero step.
                if (lerpEnd == false || distanceLerp.sqrMagnitude > 0.005f)
                {
                    StartCoroutine(PlayerClone());
                    aimCloneTick = 0;
                }
            }
            Vector3 lastPos = controller.transform.position;
		    lastPos.y += offset;
		    ControllerMove(distanceLerp );

		    SetPositionForBoundary();

		    Vector3 currPos = controller.transform.position;
		    currPos.y += offset;
		    Vector3 vecDir = currPos - lastPos;
		    // Both capsule ends are the same point, so this sweeps a sphere of half the height
		    // along the path the controller actually moved.
		    RaycastHit[] hits = Physics.CapsuleCastAll(lastPos, lastPos, controller.height * 0.5f, vecDir.normalized, vecDir.magnitude, whatIsEnemy);
            if (hits != null)
            {
                for (int i = 0; i < hits.Length; ++i)
                {
                    bool exist = false;
                    for (int ii = 0; ii < hitObjList.Count; ++ii)
                    {
                        if (hitObjList[ii] == hits[i].transform.gameObject)
                        {
                            exist = true;
                            break;
                        }
                    }
                    if (exist)
                    {
                        continue;
                    }
                    // A Boss whose DieInOneHit does not check dash mode kills the player, and then
                    // no enemy is recorded.
                    if (hits[i].transform.CompareTag("Boss"))
                    {
                        DieInOneHit dioh = hits[i].transform.GetComponent<DieInOneHit>();
                        if (dioh != null && dioh.checkDashMode == false)
                        {
                            Dead();
                        }
                    }
                    if (IsDead() == false)
                    {
                        EnemyObj em = hits[i].transform.GetComponent<EnemyObj>();
                        if (em != null)
                        {
                            // Each new enemy hit refills the combo gauge by its regenerationGauge.
                            AddComboGauge(em.regenerationGauge);
                            em.Reaction(100);
                            EffectCash cash = SceneMgr.GetEffectCash();
                            if (cash != null)
                            {
                                cash.EnableAttackEffect(em.transform.position, Quaternion.identity);
                            }
                        }
                        hitObjList.Add(hits[i].transform.gameObject);
                    }
                }
            }

            // The finished move returns to the stay phase with its timer reset to 0.
            if (lerpEnd)
		    {
			    aimMoveCurrSec = 0;
			    SetDashAttackStateFlag(dashAttackState.stayMode);
		    }
		    else
		    {
			    aimMoveCurrSec += Time.deltaTime;
		    }
		    aimCloneTick += Time.deltaTime;
		}
		else if (daState == dashAttackState.stayMode)
		{
            if (aimMoveCurrSec >= extendOfStay)
            {
                EndDashAttackState();
            }
            else
            {
                aimMoveCurrSec += Time.deltaTime;
            }
            UpdateAim();
        }
    }


    /// <summary>
    /// Waits until the "Dead" animator state passes 99.8% of its length, then deactivates the
    /// player and reloads the current level.
    /// </summary>
    void DeadState()
    {
        ResetKey();
        
        if (gameObject.activeSelf == true)
        {
            if (IsDead() && currentAnimID == (int)eAnim.Dead)
            {
                AnimatorStateInfo animStateInfo = animator.GetCurrentAnimatorStateInfo(0);
                if (animStateInfo.IsName("Dead") && animStateInfo.normalizedTime >= 0.998f)
                {
                    gameObject.SetActive(false);
                    SceneMgr.LoadLevel(SceneMgr.GetLevelName());
                    rendererCp.enabled = false;
                }
            }
        }
    }
    
	void DeadAnimEnded()
	{
    }

    /// <summary>
    /// Pins the controller to z = 0 whatever the move did.
    /// </summary>
    void LockingZ()
    {
        Vector3 pos = controller.transform.position;
        pos.z = 0.0f;
        controller.transform.position = pos;
    }


    /// <summary>
    /// Dies once the position plus five heights is below the map's bottom. With height 2 and bound
    /// min y -10, that happens below y -20.
    /// </summary>
    void SetPositionForBoundary()
    {
        Bounds bound = SceneMgr.GetBoundOfMap();
        if (controller.transform.position.y + controller.height * 5 < bound.min.y)
        {
            Dead();
        }
    }
    /// <summary>
    /// Cancels only upward motion; downward motion is kept.
    /// </summary>
    public void ResetPhysicsValues()
    {
        if (velocity.y > 0)
        {
            velocity.y = 0;
            distance.y = 0;
            acceleration.y = 0;
        }
    }
    /// <summary>
    /// Unity calls this during controller.Move. Trigger colliders are ignored, and the ground probe
    /// here has the same side effects as in NormalState.
    /// </summary>
    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        if (hit.collider.isTrigger == true)
        {
            return;
        }

        bool chkGrounded = isGroundedBySelf();
        bool chkWallAccel = (!chkGrounded && wallAccel > 0);
        // A push away from a wall ends when the player hits something while moving down or
        // sideways.
        if (chkWallAccel)
        {
            if (hit.moveDirection.y <= 0)
            {
                wallAccel = 0;
            }
        }

        // A grounded hit while descending stops vertical motion.
        if (chkGrounded && distance.y < 0)
        {
            velocity.y = 0;
            distance.y = 0;
            acceleration.y = 0;
        }
        else if (jump)
        {
			// A head bump during a jump cancels the rise; the sound and rumble play once per jump.
			if (hit.moveDirection.y > 0 && jump)
			{
                if (jumpHitSnd == false)
                {
                    StartCoroutine(ControllerMgr.SetVibration(0, 0.2f, 0.2f, 0.2f, 0, 0));
                    ImpactSnd(hit.gameObject);
                    jumpHitSnd = true;
                }
				ResetPhysicsValues();
			}
		}

        // During a dash, an upward hit ends the dash.
        if (playerState == 2)
        {
            if (hit.moveDirection.y > 0)
            {
                StartCoroutine(ControllerMgr.SetVibration(0, 0.2f, 0.2f, 0.2f, 0, 0));
                ImpactSnd(hit.gameObject);
                EndDashAttackState();
            }
        }
    }

    /// <summary>
    /// Parents the player to a platform in the dynamic layers so it is carried along. A CorrodedObj
    /// is used only while it is not being destroyed. Any other object unparents the player.
    /// </summary>
    void UpdateDynamicObj(GameObject obj)
    {
        // A layer is in the mask when its bit is set: layer 8 tests bit 256.
        if ((whatIsDynamicObjs.value & (1 << obj.layer)) > 0 && IsDead() == false)
        {
            if (gameObject.transform.parent == null || 
                gameObject.transform.parent != obj.transform)
            {
                if (obj.CompareTag("CorrodedObj"))
                {
                    FallingObject fo = obj.GetComponent<FallingObject>();
                    if (fo != null && fo.checkDestroy() == false)
                    {
                        gameObject.transform.parent = obj.transform;
                    }
                }
                else
                {
                    gameObject.transform.parent = obj.transform;
                }
            }
        }
        else
        {
            gameObject.transform.parent = null;
        }
    }
    /// <summary>
    /// A corroded object starts collapsing once touched, either by standing on it while not rising
    /// or by riding it as a wall.
    /// </summary>
    void UpdateFallingObj(GameObject obj, bool wallRiding)
    {
        if (obj.CompareTag("CorrodedObj"))
        {
            if (wallRiding == false)
            {
                if (velocity.y >= epsilon)
                {
                    return;
                }
            }

            FallingObject fo = obj.GetComponent<FallingObject>();
            if (fo != null && fo.IsCollapsibility() == false)
            {
                fo.StartCollapsibility();
            }
        }
    }
    public void jumpSnd()
    {
        audioSrc.PlayOneShot(jumpSfx, SceneMgr.GetSfxVolume());
    }
    /// <summary>
    /// Plays the impact clip for the last surface type; none plays nothing.
    /// </summary>
    public void landingSnd()
    {
        if (gndAttr == groundAttr.normal)
        {
            audioSrc.PlayOneShot(normalImpactSfx, SceneMgr.GetSfxVolume());
        }
        else if (gndAttr == groundAttr.grass)
        {
            audioSrc.PlayOneShot(grassImpactSfx, SceneMgr.GetSfxVolume());
        }
        else if (gndAttr == groundAttr.metal)
        {
            audioSrc.PlayOneShot(metalImpactSfx, SceneMgr.GetSfxVolume());
        }
        else if (gndAttr == groundAttr.glass)
        {
            audioSrc.PlayOneShot(glassImpactSfx, SceneMgr.GetSfxVolume());
        }
    }
    /// <summary>
    /// Plays the footstep clip for the last surface type; none plays nothing.
    /// </summary>
    public void footstepsSnd()
    {
        if (gndAttr == groundAttr.normal)
        {
            audioSrc.PlayOneShot(normalFootstepsSfx, SceneMgr.GetSfxVolume());
        }
        else if (gndAttr == groundAttr.grass)
        {
            audioSrc.PlayOneShot(grassFootstepsSfx, SceneMgr.GetSfxVolume());
        }
        else if (gndAttr == groundAttr.metal)
        {
            audioSrc.PlayOneShot(metalFootstepsSfx, SceneMgr.GetSfxVolume());
        }
        else if (gndAttr == groundAttr.glass)
        {
            audioSrc.PlayOneShot(glassFootstepsSfx, SceneMgr.GetSfxVolume());
        }
    }
}
