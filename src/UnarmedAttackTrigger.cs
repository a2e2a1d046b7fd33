/*
 * A single hit volume whose collider is enabled only between OnEnableCollision and
 * OnDisableCollision. While enabled and given an attacker, touching a collider with a
 * CharacterHitbox damages that hitbox's root Character and plays a character hit effect. Any other
 * collider only plays a generic impact effect. The effects are created on Start and destroyed on
 * OnDestroy, and the Override properties take their place when set. Hit position and rotation come
 * from a child named "impact_offset" if present, and otherwise from this transform.
 */
using UnityEngine;
using UnityEngine.Events;

public class UnarmedAttackTrigger : UnarmedAttackStatus
{
    [SerializeField]
    private string m_id;

    [SerializeField]
    private GameObject m_characterHitEffectPrefab;

    [SerializeField]
    private GameObject m_genericHitEffectPrefab;

    [Header("Events")]
    [SerializeField]
    private UnityEvent m_onAttackStart;

    [SerializeField]
    private UnityEvent m_onAttackEnd;

    private Collider m_collider;
    private Character m_attacker;
    private Transform m_impactOffset;
    private CombatVisualEffect m_characterHitEffect;
    private CombatVisualEffect m_genericHitEffect;

    public override string ID
    {
        get { return m_id; }
    }

    public CombatVisualEffect OverrideCharacterHitEffect
    {
        get;
        set;
    }

    public CombatVisualEffect OverrideGenericHitEffect
    {
        get;
        set;
    }

    void Start()
    {
        m_collider = GetComponent<Collider>();
        // Starts disabled so that nothing is hit until an attack enables it.
        m_collider.enabled = false;
        m_impactOffset = transform.Find("impact_offset");
        m_characterHitEffect = CombatUtils.InstantiateVisualEffect(m_characterHitEffectPrefab);
        m_genericHitEffect = CombatUtils.InstantiateVisualEffect(m_genericHitEffectPrefab);
        OverrideCharacterHitEffect = null;
        OverrideGenericHitEffect = null;
    }

    void OnDestroy()
    {
        OverrideCharacterHitEffect = null;
        OverrideGenericHitEffect = null;
        CombatUtils.DestroyVisualEffect(m_characterHitEffect);
        CombatUtils.DestroyVisualEffect(m_genericHitEffect);
    }

    public override void SetAttacker(Character attacker)
    {
        m_attacker = attacker;
    }

    public void OnTriggerEnter(Collider other)
    {
        // m_collider is null until Start, so trigger events arriving before then are ignored.
        if (m_collider != null && m_collider.enabled && m_attacker != null)
        {
            CharacterHitbox hitbox = other.GetComponent<CharacterHitbox>();
            if (hitbox != null)
            {
                HandleCollision(hitbox);
            }
            else
            {
                HandleCollision(other);
            }
        }
    }

    private void HandleCollision(CharacterHitbox hitbox)
    {
        Character defender = hitbox.Root.GetComponent<Character>();
        // Skips defenders already at zero health, hitboxes whose root is the attacker itself, and
        // pairs that RPGUtils disallows.
        if (defender != null && defender.Health > 0 && defender != m_attacker && RPGUtils.IsAllowedToDoDamage(m_attacker, defender))
        {
            AttackHitInfo hitInfo = GetAttackHitInfo(defender);
            ApplyDamage(m_attacker, defender, hitInfo);
            // Disabling right after the first valid hit limits each enable to one damaged
            // character; hitting another needs a new OnEnableCollision.
            m_collider.enabled = false;
            hitbox.OnHit(hitInfo);
            // DontRequireReceiver lets defenders with no OnHitByAttack handler be hit without an
            // error.
            defender.SendMessage("OnHitByAttack", hitInfo, SendMessageOptions.DontRequireReceiver);
            if (OverrideCharacterHitEffect != null)
            {
                OverrideCharacterHitEffect.Play(hitInfo.position, hitInfo.rotation);
            }
            else if (m_characterHitEffect != null)
            {
                m_characterHitEffect.Play(hitInfo.position, hitInfo.rotation);
            }
        }
    }

    private void HandleCollision(Collider collider)
    {
        Vector3 impactPosition = m_impactOffset != null ? m_impactOffset.position : transform.position;
        Quaternion impactRotation = m_impactOffset != null ? m_impactOffset.rotation : transform.rotation;
        if (OverrideGenericHitEffect != null)
        {
            OverrideGenericHitEffect.Play(impactPosition, impactRotation);
        }
        else if (m_genericHitEffect != null)
        {
            m_genericHitEffect.Play(impactPosition, impactRotation);
        }
    }

    private void ApplyDamage(Character attacker, Character defender, AttackHitInfo hitInfo)
    {
        if (defender.Health <= 0)
        {
            return;
        }
        int damage = 0;
        bool isCritical = false;
        RPGUtils.CalculateStandardDamage(defender, attacker, hitInfo, out damage, out isCritical);
        if (attacker.tag == "Player" || defender.tag == "Player")
        {
            DamagePopupManager.ShowStandard(defender.transform, damage, isCritical, defender.tag == "Player");
        }
        if (attacker.tag == "Player")
        {
            PlayerController player = PlayerController.GetInstance();
            CombatController combatController = player.GetComponent<CombatController>();
            // The combat target changes only when auto-aim is off and the defender is still above
            // zero health.
            if (!player.IsAutoAiming && defender.Health > 0)
            {
                combatController.CurrentTarget = defender;
            }
            if (isCritical)
            {
                // RequireReceiver logs an error if nothing on the main camera handles
                // OnCameraShake.
                Camera.main.SendMessage("OnCameraShake", "SwordShake", SendMessageOptions.RequireReceiver);
            }
        }
    }

    private AttackHitInfo GetAttackHitInfo(Character defender)
    {
        AttackHitInfo hitInfo = new AttackHitInfo();
        // Two independent rolls in 0..99: stagger needs the first below the attacker's
        // StaggerChance and the second above the defender's StaggerResistance. With chance 30 and
        // resistance 50, rolls 12 and 71 stagger, but rolls 12 and 40 don't.
        int staggerChanceFactor = Random.Range(0, 100);
        int staggerResistanceFactor = Random.Range(0, 100);
        hitInfo.attacker = m_attacker;
        hitInfo.position = m_impactOffset != null ? m_impactOffset.position : transform.position;
        hitInfo.rotation = m_impactOffset != null ? m_impactOffset.rotation : transform.rotation;
        hitInfo.canStagger = staggerChanceFactor < m_attacker.Stats.StaggerChance;
        hitInfo.canStagger = hitInfo.canStagger && staggerResistanceFactor > defender.Stats.StaggerResistance;
        hitInfo.canBeBlocked = true;
        hitInfo.direction = Utility.FindAttackDirection(m_attacker.transform, defender.transform);
        return hitInfo;
    }

    /// <summary>
    /// Requires Start to have run, since m_collider is assigned there.
    /// </summary>
    public override void OnEnableCollision()
    {
        m_collider.enabled = true;
        m_onAttackStart.Invoke();
    }

    public override void OnDisableCollision()
    {
        m_collider.enabled = false;
        m_onAttackEnd.Invoke();
    }
}
