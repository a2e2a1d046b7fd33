using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The dragon's fire breath: a trigger volume at the dragon's mouth, switched on and off by the unarmed attack
/// controller like any unarmed attack. While it is on, its fire plays and it burns every enemy hitbox it touches
/// for a fixed damage, each character once a breath.
/// </summary>
public class DragonFireBreath : UnarmedAttackStatus
{
    [SerializeField]
    private string m_id;

    private Collider m_collider;
    private ParticleSystem m_fire;
    private Character m_attacker;
    private int m_damage;

    /// <summary>
    /// The characters burnt by the current breath.
    /// </summary>
    private readonly List<Character> m_burnt = new List<Character>();

    public override string ID
    {
        get { return m_id; }
    }

    /// <summary>
    /// The breath cannot burn anything before an attack begins.
    /// </summary>
    private void Awake()
    {
        m_collider = GetComponent<Collider>();
        m_collider.enabled = false;
        m_fire = GetComponentInChildren<ParticleSystem>();
    }

    public override void SetAttacker(Character attacker)
    {
        m_attacker = attacker;
    }

    /// <summary>
    /// Sets the damage one breath deals to each character.
    /// </summary>
    public void SetDamage(int damage)
    {
        m_damage = damage;
    }

    public override void OnEnableCollision()
    {
        m_burnt.Clear();
        m_collider.enabled = true;
        if (m_fire != null)
            m_fire.Play();
    }

    public override void OnDisableCollision()
    {
        m_collider.enabled = false;
        if (m_fire != null)
            m_fire.Stop();
    }

    /// <summary>
    /// Burns a living enemy that the breath touches for the first time in this breath.
    /// </summary>
    public void OnTriggerEnter(Collider other)
    {
        if (!m_collider.enabled || m_attacker == null)
            return;

        CharacterHitbox hitbox = other.GetComponent<CharacterHitbox>();
        Character defender = hitbox != null ? hitbox.Root.GetComponent<Character>() : null;
        if (defender == null || defender.Health <= 0 || defender == m_attacker || m_burnt.Contains(defender) || !RPGUtils.IsAllowedToDoDamage(m_attacker, defender))
            return;

        m_burnt.Add(defender);

        AttackHitInfo hitInfo = new AttackHitInfo();
        hitInfo.attacker = m_attacker;
        hitInfo.position = other.transform.position;
        hitInfo.rotation = Quaternion.identity;
        hitInfo.direction = Utility.FindAttackDirection(m_attacker.transform, defender.transform);

        defender.TakeDamage(m_attacker, m_damage);
        hitbox.OnHit(hitInfo);
        defender.SendMessage("OnHitByAttack", hitInfo, SendMessageOptions.DontRequireReceiver);
    }
}
