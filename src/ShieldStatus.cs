using UnityEngine;

//---------------------------------------------------------------
/// <summary>
/// Handles shield attacks.
/// </summary>
//---------------------------------------------------------------
public class ShieldStatus : MonoBehaviour, IAttackStatus
{
    //---------------------------------------------------------------
    // Events
    //---------------------------------------------------------------

    /// <summary>
    /// Delegate that specifies a custom damage solver to use
    /// instead of the built-in solver.
    /// </summary>
    public delegate void CustomDamageSolverDelegate(Character defender, Character attacker, out int damageDone, out bool isCritical);
    public event CustomDamageSolverDelegate CustomDamageSolver;

    //--------------------------------------------------------------
    // Properties
    //--------------------------------------------------------------

    /// <summary>
    /// Gets or sets the character hit prefab effect to override the default.
    /// </summary>
    public CombatVisualEffect OverrideCharacterHitEffect { get; set; }

    /// <summary>
    /// Gets or sets the generic (i.e., non-character) hit effect prefab to override the default.
    /// </summary>
    public CombatVisualEffect OverrideGenericHitEffect { get; set; }

    //--------------------------------------------------------------
    // Attributes
    //--------------------------------------------------------------

    /// <summary>
    /// Hit effect prefab used when a shield hits a character (e.g., blood).
    /// </summary>
    [SerializeField] GameObject m_characterHitEffectPrefab;

    /// <summary>
    /// Hit effect prefab used when a shield collides with a generic object/collider (e.g., wall)
    /// that isn't a character.
    /// </summary>
    [SerializeField] GameObject m_genericHitEffectPrefab;

    /// <summary>
    /// Attacking character that spawned the shield.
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
    /// Hit effect applied at the shield position when it
    /// hits an obstacle.
    /// </summary>
    private CombatVisualEffect m_genericHitEffect;

    //--------------------------------------------------------------
    // Methods
    //--------------------------------------------------------------

    private void Start()
    {
        // Setup is in Start, not Awake, so hits and effects work only after the first frame this
        // component is enabled. The collider stays off until an animation event turns it on.
        m_collider = GetComponent<Collider>();
        m_collider.enabled = false;
        // The optional child "impact_offset" places hit effects. Without it, the shield's own
        // transform is used.
        m_impactOffset = transform.Find("impact_offset");

        m_characterHitEffect = CombatUtils.InstantiateVisualEffect(m_characterHitEffectPrefab);
        m_genericHitEffect = CombatUtils.InstantiateVisualEffect(m_genericHitEffectPrefab);

        OverrideCharacterHitEffect = null;
        OverrideGenericHitEffect = null;
    }

    private void OnDestroy()
    {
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

            // Damage happens only when a CustomDamageSolver is subscribed. Hit reactions, messages
            // and effects happen either way.
            ApplyDamage(m_attacker, target);
            // Disabling the collider after the first character hit limits a swing to one target
            // until OnEnableCollision runs again.
            m_collider.enabled = false;
            hitbox.OnHit(hitInfo);
            target.SendMessage("OnHitByAttack", hitInfo, SendMessageOptions.DontRequireReceiver);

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

    private void ApplyDamage(Character attacker, Character defender)
    {
        // There is no built-in damage fallback. Without a custom solver the shield deals no
        // damage.
        if (defender.Health <= 0 || CustomDamageSolver == null)
            return;

        int damageDone = 0;
        bool isCritical = false;

        CustomDamageSolver(defender, attacker, out damageDone, out isCritical);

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
        int staggerChanceFactor = Random.Range(0, 100);
        int staggerResistanceFactor = Random.Range(0, 100);

        hitInfo.attacker = m_attacker;
        hitInfo.position = (m_impactOffset != null ? m_impactOffset.position : transform.position);
        hitInfo.rotation = (m_impactOffset != null ? m_impactOffset.rotation : transform.rotation);
        hitInfo.canStagger = staggerChanceFactor < m_attacker.Stats.StaggerChance;
        hitInfo.canStagger = hitInfo.canStagger && staggerResistanceFactor > defender.Stats.StaggerResistance;
        // Shield hits are marked as unblockable, unlike sword and projectile hits.
        hitInfo.canBeBlocked = false;
        hitInfo.direction = Utility.FindAttackDirection(m_attacker.transform, defender.transform);

        return hitInfo;
    }

    /// <summary>
    /// Called by animation events in shield.
    /// </summary>
    public void OnEnableCollision()
    {
        m_collider.enabled = true;
    }

    /// <summary>
    /// Called by animation events in shield.
    /// </summary>
    public void OnDisableCollision()
    {
        m_collider.enabled = false;
    }


}
