using TeamUtility.IO;
using UnityEngine;

/// <summary>
/// The motion controller that each class model (Warrior, Ranger, Mage) carries. On top of what
/// PlayerMotionController does, it feeds the stick to the animator and reads the class's action
/// buttons: jump on foot; attack, dodge and kick in combat stance; the skills Skill_0 to Skill_3
/// and the quick weapon swap in both. It also tells the player when a fall starts and ends, for
/// the fall damage.
/// </summary>
public class PlayerClassMotionController : PlayerMotionController
{
    private const int SKILL_SLOTS = 4;

    [SerializeField]
    private PlayerClassType m_playerClassType;

    /// <summary>
    /// An airborne player that is not rising from a jump starts to fall once the ground is at
    /// least this far below.
    /// </summary>
    [SerializeField]
    private float m_minFallDistance = 1.0f;

    private bool m_isFalling;

    protected override bool IsWeaponEquipped
    {
        get { return PlayerClass.weapon != null && PlayerClass.weapon.IsWeapon; }
    }

    protected override PlayerClassType PlayerClassType
    {
        get { return m_playerClassType; }
    }

    /// <summary>
    /// The class refuses a save in the middle of an action: while jumping, falling, diving,
    /// swapping weapons or casting a skill, and between states.
    /// </summary>
    public override bool CanGameBeSaved
    {
        get
        {
            return Animator != null
                && State != PlayerState.None
                && State != PlayerState.Diving
                && !IsDiving
                && !IsJumping
                && !m_isFalling
                && !IsSwappingWeapons
                && !Animator.GetBool("IsCastingSkill");
        }
    }

    protected override void Update()
    {
        base.Update();

        if (Animator == null || TimeManager.IsPaused)
        {
            return;
        }

        UpdateFall();

        // The jump ends in the animator once the motor has landed.
        if (Animator.GetBool("IsJumping") && IsGrounded && !IsJumping)
        {
            Animator.SetBool("IsJumping", false);
        }
        Animator.SetBool("IsGrounded", IsGrounded);

        if (PlayerController.IsControllable && (State == PlayerState.Exploration || State == PlayerState.Combat))
        {
            for (int i = 0; i < SKILL_SLOTS; ++i)
            {
                if (InputManager.GetButtonDown("Skill_" + i))
                {
                    CastSkill(i);
                }
            }

            if (InputManager.GetButtonDown("QuickSwapWeapons"))
            {
                OnQuickSwapWeapons();
            }
        }
    }

    /// <summary>
    /// On foot the character turns toward the stick (see UpdateRotationExploration), so the stick
    /// only drives the forward speed. JumpDodgeKick jumps from the ground.
    /// </summary>
    protected override void UpdateAnimatorExploration()
    {
        Vector2 stick = ReadStick();
        float magnitude = Mathf.Clamp01(stick.magnitude);

        Animator.SetFloat("InputMagnitude", magnitude);
        Animator.SetFloat("MoveHorizontal", 0.0f);
        Animator.SetFloat("MoveVertical", magnitude);

        if (PlayerController.IsControllable && InputManager.GetButtonDown("JumpDodgeKick") && IsGrounded && !IsJumping)
        {
            Jump();
        }
    }

    /// <summary>
    /// In combat stance the character faces the camera or its target and strafes with the stick.
    /// Attack (or AttackHold) attacks, Dodge dodges, and JumpDodgeKick dodges while moving and
    /// kicks while standing.
    /// </summary>
    protected override void UpdateAnimatorCombat()
    {
        base.UpdateAnimatorCombat();

        Vector2 stick = ReadStick();
        Animator.SetFloat("InputMagnitude", Mathf.Clamp01(stick.magnitude));
        Animator.SetFloat("MoveHorizontal", stick.x);
        Animator.SetFloat("MoveVertical", stick.y);

        if (!PlayerController.IsControllable)
        {
            return;
        }

        if (InputManager.GetButtonDown("Attack") || InputManager.GetButton("AttackHold"))
        {
            AnimSetTrigger("Attack");
        }

        if (InputManager.GetButtonDown("Dodge"))
        {
            AnimSetTrigger("Dodge");
        }
        else if (InputManager.GetButtonDown("JumpDodgeKick"))
        {
            AnimSetTrigger(stick.magnitude > 0.2f ? "Dodge" : "Kick");
        }
    }

    /// <summary>
    /// The stick as the animator gets it: zero while the player is locked.
    /// </summary>
    private Vector2 ReadStick()
    {
        if (!PlayerController.IsControllable)
        {
            return Vector2.zero;
        }
        return new Vector2(InputManager.GetAxis("Horizontal"), InputManager.GetAxis("Vertical"));
    }

    /// <summary>
    /// A fall starts when the player is airborne on land, not rising from a jump, with the ground
    /// at least m_minFallDistance below; it ends on landing, or when the player leaves the land
    /// states (into water, for example). The player gets OnPlayerFallStart and OnPlayerFallEnd.
    /// </summary>
    private void UpdateFall()
    {
        bool onLand = State == PlayerState.Exploration || State == PlayerState.Combat;

        if (!m_isFalling)
        {
            if (onLand && !IsGrounded && !IsJumping && CheckFallDistance() >= m_minFallDistance)
            {
                m_isFalling = true;
                RootTransform.gameObject.SendMessage("OnPlayerFallStart", SendMessageOptions.DontRequireReceiver);
            }
        }
        else if (IsGrounded || !onLand)
        {
            m_isFalling = false;
            RootTransform.gameObject.SendMessage("OnPlayerFallEnd", SendMessageOptions.DontRequireReceiver);
        }
    }
}
