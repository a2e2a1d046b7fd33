using UnityEngine;

/// <summary>
/// The status of the dragon's fireball projectile: it burns the first enemy hitbox it reaches for a fixed damage and
/// goes out (expires back into its pool).
/// </summary>
public class DragonFireballStatus : MonoBehaviour, IAttackStatus
{
    private Character m_attacker;
    private int m_damage;

    public void SetAttacker(Character attacker)
    {
        m_attacker = attacker;
    }

    /// <summary>
    /// Sets the damage the fireball deals.
    /// </summary>
    public void SetDamage(int damage)
    {
        m_damage = damage;
    }

    public void OnTriggerEnter(Collider other)
    {
        if (m_attacker == null)
            return;

        CharacterHitbox hitbox = other.GetComponent<CharacterHitbox>();
        Character defender = hitbox != null ? hitbox.Root.GetComponent<Character>() : null;
        if (defender == null || defender.Health <= 0 || defender == m_attacker || !RPGUtils.IsAllowedToDoDamage(m_attacker, defender))
            return;

        AttackHitInfo hitInfo = new AttackHitInfo();
        hitInfo.attacker = m_attacker;
        hitInfo.position = transform.position;
        hitInfo.rotation = Quaternion.identity;
        hitInfo.direction = Utility.FindAttackDirection(m_attacker.transform, defender.transform);

        defender.TakeDamage(m_attacker, m_damage);
        hitbox.OnHit(hitInfo);
        defender.SendMessage("OnHitByAttack", hitInfo, SendMessageOptions.DontRequireReceiver);

        // One fireball burns one character; the attacker is cleared until it is fired again.
        m_attacker = null;
        PooledProjectile projectile = GetComponent<PooledProjectile>();
        if (projectile != null)
            projectile.Expire();
    }
}
