using System;
using UnityEngine;

//---------------------------------------------------------------
/// <summary>
/// Handles sword attacks.
/// </summary>
//---------------------------------------------------------------
public class SwordStatus : MonoBehaviour, IAttackStatus
{
    //--------------------------------------------------------------
    // Constants
    //--------------------------------------------------------------
    public const int SWORD_RIGHT = 1;
    /// <summary>
    /// These constants are not used in this class.
    /// </summary>
    public const int SWORD_LEFT = 2;
    public const int SWORD_BOTH = 3;

    //---------------------------------------------------------------
    // Events
    //---------------------------------------------------------------
    public event Action<GameObject> CollidedWithCharacter;

    /// <summary>
    /// Delegate that specifies a custom damage solver to use
    /// instead of the built-in solver.
    /// </summary>
    public delegate void CustomDamageSolverDelegate(Character defender, Character attacker, AttackHitInfo hitInfo, out int damageDone, out bool isCritical);
    public event CustomDamageSolverDelegate CustomDamageSolver;

    //---------------------------------------------------------------
    // Attributes
    //---------------------------------------------------------------

    /// <summary>
    /// Hit effect prefab used when a sword hits a character (e.g., blood).
    /// </summary>
    [SerializeField] GameObject m_characterHitEffectPrefab;

    /// <summary>
    /// Hit effect prefab used when a sword collides with a generic object/collider (e.g., wall)
    /// that isn't a character.
    /// </summary>
    [SerializeField] GameObject m_genericHitEffectPrefab;

    /// <summary>
    /// Trail behind the sword.
    /// </summary>
    [SerializeField] PigeonCoopToolkit.Effects.Trails.TrailRenderer_Base m_trailRenderer;

    /// <summary>
    /// Attacking character that spawned the sword.
    /// </summary>
    private Character m_attacker;

    /// <summary>
    /// The collider (used for collision detection).
    /// </summary>
    private Collider m_collider;

    /// <summary>
    /// Impact offset.
    /// </summary>
    private Transform m_impactOffset;

    /// <summary>
    /// Hit effect applied on the character that's hit.
    /// </summary>
    private CombatVisualEffect m_characterHitEffect;

    /// <summary>
    /// Hit effect applied at the sword's position when it
    /// hits an obstacle (e.g., walls, etc., that aren't characters).
    /// </summary>
    private CombatVisualEffect m_genericHitEffect;

    [Header("Events")]

    /// <summary>
    /// Raised when the object starts its swing.
    /// </summary>
    [SerializeField] private UnityEngine.Events.UnityEvent m_onSwingStart;

    /// <summary>
    /// Raised when the object ends its swing.
    /// </summary>
    [SerializeField] private UnityEngine.Events.UnityEvent m_onSwingEnd;

    //---------------------------------------------------------------
    // Methods
    //---------------------------------------------------------------

    private void Start()
    {
        // Setup is in Start, so the collider and effects exist only after the first frame. The
        // collider stays off until an animation event enables it.
        m_collider = GetComponent<Collider>();
        m_collider.enabled = false;
        // The optional child "impact_offset" sets where hit effects appear. Without it, the
        // sword's own transform is used.
        m_impactOffset = transform.Find("impact_offset");

        m_characterHitEffect = CombatUtils.InstantiateVisualEffect(m_characterHitEffectPrefab);
        m_genericHitEffect = CombatUtils.InstantiateVisualEffect(m_genericHitEffectPrefab);

        OverrideCharacterHitEffect = null;
        OverrideGenericHitEffect = null;

        ShowTrails = false;
        if (m_trailRenderer != null)
            m_trailRenderer.Emit = false;
    }

    /// <summary>
    /// OnEnable runs before Start on the first enable and does not touch m_collider. Override
    /// effects are cleared on every enable, so callers must set them after enabling.
    /// </summary>
    private void OnEnable()
    {
        ShowTrails = false;
        if (m_trailRenderer != null)
            m_trailRenderer.Emit = false;

        OverrideCharacterHitEffect = null;
        OverrideGenericHitEffect = null;
    }

    private void OnDestroy()
    {
        if (m_trailRenderer != null)
            m_trailRenderer.Emit = false;

        OverrideCharacterHitEffect = null;
        OverrideGenericHitEffect = null;

        CombatUtils.DestroyVisualEffect(m_characterHitEffect);
        CombatUtils.DestroyVisualEffect(m_genericHitEffect);
    }

    /// <summary>
    /// Sets the attacking character.
    /// </summary>
    /// <param name="attacker">Attacker.</param>
    public void SetAttacker(Character attacker)
    {
        m_attacker = attacker;
    }

    public void OnTriggerEnter(Collider other)
    {
        // The enabled check drops trigger calls that arrive while the collider is switched off.
        if(m_collider.enabled && m_attacker != null)
        {
            var hitBox = other.GetComponent<CharacterHitbox>();

            if (hitBox != null)
                HandleCollision(hitBox);
            else
                HandleCollision(other);
        }
    }

    private void HandleCollision(CharacterHitbox hitbox)
    {
        var target = hitbox.Root.GetComponent<Character>();
        if (target != null && target.Health > 0 && target != m_attacker && RPGUtils.IsAllowedToDoDamage(m_attacker, target))
        {
            var hitInfo = GetAttackHitInfo(target);

            // Damage comes before the hitbox reaction and OnHitByAttack, so receivers see the
            // health after this hit.
            ApplyDamage(m_attacker, target, hitInfo);
            // Disabling after the first character hit limits a swing to one target until the next
            // OnEnableCollision.
            m_collider.enabled = false;
            hitbox.OnHit(hitInfo);
            target.SendMessage("OnHitByAttack", hitInfo, SendMessageOptions.DontRequireReceiver);

            // CollidedWithCharacter is raised after damage and reactions but before the hit effect
            // plays.
            if (CollidedWithCharacter != null)
                CollidedWithCharacter(target.gameObject);

            if (OverrideCharacterHitEffect != null)
                OverrideCharacterHitEffect.Play(hitInfo.position, hitInfo.rotation);
            else if (m_characterHitEffect != null)
                m_characterHitEffect.Play(hitInfo.position, hitInfo.rotation);
        }
    }

    private void HandleCollision(Collider collider)
    {
        Vector3 position = (m_impactOffset != null ? m_impactOffset.position : transform.position);
        Quaternion rotation = (m_impactOffset != null ? m_impactOffset.rotation : transform.rotation);

        if (OverrideGenericHitEffect != null)
            OverrideGenericHitEffect.Play(position, rotation);
        else if (m_genericHitEffect != null)
            m_genericHitEffect.Play(position, rotation);
    }

    private void ApplyDamage(Character attacker, Character defender, AttackHitInfo hitInfo)
    {
        int damageDone = 0;
        bool isCritical = false;

        // A subscribed custom solver replaces the standard damage calculation.
        if (CustomDamageSolver != null)
            CustomDamageSolver(defender, attacker, hitInfo, out damageDone, out isCritical);
        else
            RPGUtils.CalculateStandardDamage(defender, attacker, hitInfo, out damageDone, out isCritical);

        if (attacker.tag == "Player" || defender.tag == "Player")
            DamagePopupManager.ShowStandard(defender.transform, damageDone, isCritical, defender.tag == "Player");

        if (attacker.tag == "Player")
        {
            var player = PlayerController.GetInstance();
            var combatController = player.GetComponent<CombatController>();

            if (!player.IsAutoAiming && defender.Health > 0)
                combatController.CurrentTarget = defender;

            if(isCritical)
                Camera.main.SendMessage("OnCameraShake", "SwordShake", SendMessageOptions.RequireReceiver);
        }
    }

    private AttackHitInfo GetAttackHitInfo(Character defender)
    {
        var hitInfo = new AttackHitInfo();
        // Each roll is 0–99. For example, StaggerChance 50 and StaggerResistance 50 give a 50% and
        // a 49% chance, about 25% combined.
        int staggerChanceFactor = UnityEngine.Random.Range(0, 100);
        int staggerResistanceFactor = UnityEngine.Random.Range(0, 100);

        hitInfo.attacker = m_attacker;
        hitInfo.position = (m_impactOffset != null ? m_impactOffset.position : transform.position);
        hitInfo.rotation = (m_impactOffset != null ? m_impactOffset.rotation : transform.rotation);
        hitInfo.canStagger = staggerChanceFactor < m_attacker.Stats.StaggerChance;
        hitInfo.canStagger = hitInfo.canStagger && staggerResistanceFactor > defender.Stats.StaggerResistance;
        hitInfo.canBeBlocked = true;
        hitInfo.direction = Utility.FindAttackDirection(m_attacker.transform, defender.transform);

        return hitInfo;
    }

    /// <summary>
    /// Called by animation events in sword.
    /// </summary>
    public void OnEnableCollision()
    {
        // Trails follow ShowTrails only from swing start. Changing ShowTrails mid-swing has no
        // effect until the next swing.
        if (m_trailRenderer != null)
            m_trailRenderer.Emit = ShowTrails;

        m_collider.enabled = true;
        m_onSwingStart.Invoke();
    }

    /// <summary>
    /// Called by animation events in sword.
    /// </summary>
    public void OnDisableCollision()
    {
        // Trail emission stops on every swing end, whatever ShowTrails is set to.
        if (m_trailRenderer != null)
            m_trailRenderer.Emit = false;

        m_collider.enabled = false;
        m_onSwingEnd.Invoke();
    }

    /// <summary>
    /// Gets or sets whether to show trails behind the sword.
    /// </summary>
    public bool ShowTrails
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the character hit prefab effect to override the default.
    /// </summary>
    public CombatVisualEffect OverrideCharacterHitEffect
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the generic (i.e., non-character) hit effect prefab to override the default.
    /// </summary>
    public CombatVisualEffect OverrideGenericHitEffect
    {
        get;
        set;
    }
}
