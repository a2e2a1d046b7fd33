using UnityEngine;

//---------------------------------------------------------------
/// <summary>
/// Projectile status.
/// 
/// This behavior is attached to a template projectile prefab.
/// This can be used for projectiles that have status (e.g., IAttackStatus), but no
/// behavior (e.g., moving forward, or custom behavior).
/// 
/// If you want to, add child transform in the template, but don't set the PooledProjectile on child transform. You could have a more complex
/// hierarchy e.g. with mesh animations, trigger colliders, lights, etc.
/// </summary>
//---------------------------------------------------------------
public class ProjectileStatus : MonoBehaviour, IAttackStatus
{
    //---------------------------------------------------------------
    // Events
    //---------------------------------------------------------------

    /// <summary>
    /// Delegate used when a projectile collides with a character.
    /// </summary>
    public delegate void CollisionDelegate(ProjectileStatus projectileStatus, Character character);
    public event CollisionDelegate Collided;

    public event System.Action<ProjectileStatus> Destroyed;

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
    /// Hit effect prefab used when a projectile hits a character (e.g., blood).
    /// </summary>
    [SerializeField]
    [UnityEngine.Serialization.FormerlySerializedAs("characterHitEffectPrefab")]
    private GameObject m_characterHitEffectPrefab;

    /// <summary>
    /// Hit effect prefab used when a projectile collides with a generic object/collider (e.g., wall)
    /// that isn't a character.
    /// </summary>
    [UnityEngine.Serialization.FormerlySerializedAs("genericHitEffectPrefab")]
    [SerializeField]
    private GameObject m_genericHitEffectPrefab;

    /// <summary>
    /// Attacking character that spawned the projectile.
    /// </summary>
    private Character m_attacker;

    /// <summary>
    /// Hit effect applied on the character that's hit.
    /// </summary>
    private CombatVisualEffect m_characterHitEffect;

    /// <summary>
    /// Hit effect applied at the spawned projectile's position when it
    /// expired (e.g., walls, etc., that aren't characters).
    /// </summary>
    private CombatVisualEffect m_genericHitEffect;

    [Header("Events")]

    /// <summary>
    /// Raised when the object collides.
    /// </summary>
    [SerializeField] private UnityEngine.Events.UnityEvent m_onCollided;

    //--------------------------------------------------------------
    // Methods
    //--------------------------------------------------------------

    private void Awake()
    {
        // Each projectile instance owns its own hit-effect sources, and they are destroyed with it
        // in OnDestroy.
        m_characterHitEffect = CombatUtils.InstantiateVisualEffect(m_characterHitEffectPrefab);
        m_genericHitEffect = CombatUtils.InstantiateVisualEffect(m_genericHitEffectPrefab);

        m_attacker = null;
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

    /// <summary>
    /// Called when the projectile is restored from its pool.
    /// </summary>
    public void OnRestored()
    {
        // Nothing to do.
    }

    /// <summary>
    /// Called when the projectile is expired and added to its pool.
    /// </summary>
    public void OnExpired()
    {
        m_attacker = null;

        // Destroyed is raised on every expiry, not only when the object is destroyed.
        if (Destroyed != null)
            Destroyed(this);
    }

    public void OnTriggerEnter(Collider other)
    {
        // Triggers are ignored until an attacker is set, and again after expiry clears it.
        if(m_attacker != null)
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
        // Dead targets, the attacker itself, and pairs rejected by IsAllowedToDoDamage are
        // skipped. The collider is not disabled afterwards, so one projectile can hit several
        // characters.
        if (target != null && target.Health > 0 && target != m_attacker && RPGUtils.IsAllowedToDoDamage(m_attacker, target))
        {
            // Hit info is built before damage so the damage calculation sees this hit's stagger
            // and direction.
            AttackHitInfo hitInfo = GetAttackHitInfo(target);
            ApplyDamage(m_attacker, target, hitInfo);
            hitbox.OnHit(hitInfo);
            // DontRequireReceiver means targets without an OnHitByAttack handler are ignored
            // silently.
            target.SendMessage("OnHitByAttack", hitInfo, SendMessageOptions.DontRequireReceiver);

            // An override effect, when set, replaces the default effect entirely.
            if (OverrideCharacterHitEffect != null)
                OverrideCharacterHitEffect.Play(hitInfo.position, hitInfo.rotation);
            else if (m_characterHitEffect != null)
                m_characterHitEffect.Play(hitInfo.position, hitInfo.rotation);

            RaiseCollidedEvent(target);
        }
    }

    private void HandleCollision(Collider collider)
    {
        if (OverrideGenericHitEffect != null)
            OverrideGenericHitEffect.Play(transform.position, transform.rotation);
        else if (m_genericHitEffect != null)
            m_genericHitEffect.Play(transform.position, transform.rotation);

        // A non-character hit plays only the effect and this event. It does no damage and does not
        // raise Collided.
        m_onCollided.Invoke();
    }

    private void ApplyDamage(Character attacker, Character defender, AttackHitInfo hitInfo)
    {
        // Health is checked again here so this method never damages a defender that is already
        // dead.
        if (defender.Health <= 0)
            return;

        int damageDone = 0;
        bool isCritical = false;

        RPGUtils.CalculateStandardDamage(defender, attacker, hitInfo, out damageDone, out isCritical);

        // Popups appear only for hits involving the player. The last argument marks the player as
        // the one taking damage.
        if (attacker.tag == "Player" || defender.tag == "Player")
            DamagePopupManager.ShowStandard(defender.transform, damageDone, isCritical, defender.tag == "Player");

        if (attacker.tag == "Player")
        {
            var player = PlayerController.GetInstance();
            var combatController = player.GetComponent<CombatController>();

            // The target is switched only while the player is not auto-aiming, and only to a
            // defender that survived the hit.
            if (!player.IsAutoAiming && defender.Health > 0)
                combatController.CurrentTarget = defender;

            // RequireReceiver logs an error if the main camera has no OnCameraShake handler.
            // Camera.main must exist when a critical hit lands.
            if (isCritical)
                Camera.main.SendMessage("OnCameraShake", "SwordShake", SendMessageOptions.RequireReceiver);
        }
    }

    private AttackHitInfo GetAttackHitInfo(Character defender)
    {
        var hitInfo = new AttackHitInfo();
        // Random.Range with ints excludes the upper bound, so each roll is 0–99. With
        // StaggerChance 30 and StaggerResistance 20, the hit staggers when the first roll is 0–29
        // (30%) and the second is 21–99 (79%), about 24% overall.
        int staggerChanceFactor = Random.Range(0, 100);
        int staggerResistanceFactor = Random.Range(0, 100);

        hitInfo.attacker = m_attacker;
        hitInfo.position = transform.position;
        // Projectile hits use identity rotation for the effect rather than the projectile's
        // orientation.
        hitInfo.rotation = Quaternion.identity;
        hitInfo.canStagger = staggerChanceFactor < m_attacker.Stats.StaggerChance;
        hitInfo.canStagger = hitInfo.canStagger && staggerResistanceFactor > defender.Stats.StaggerResistance;
        hitInfo.canBeBlocked = true;
        hitInfo.direction = Utility.FindAttackDirection(m_attacker.transform, defender.transform);

        return hitInfo;
    }

    private void RaiseCollidedEvent(Character character)
    {
        if (Collided != null)
            Collided(this, character);

        // The UnityEvent fires after the C# Collided event.
        m_onCollided.Invoke();
    }
}
