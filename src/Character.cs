/*
 * Abstract base for combat characters on a Unity GameObject. Subclasses own health, energy, stats
 * and buffs. This class routes an attacker's hit through the protected TakeDamage, heals the
 * attacker by its LifeOnHit stat, then reports the health change through DamageTaken. The Raise
 * helpers fire an event only when it has listeners, and subclasses decide when to call them.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class Character : MonoBehaviour
{
    public delegate void DamageTakenDelegate(Character attacker, int amount);

    public virtual event UnityAction<Character> BuffsChanged;
    public virtual event UnityAction<Character> HealthChanged;
    public virtual event UnityAction<Character> EnergyChanged;
    public virtual event UnityAction<Character> HealthDepleted;
    public virtual event DamageTakenDelegate DamageTaken;

    public bool AllowHealthRegen { get; set; }

    public bool AllowEnergyRegen { get; set; }

    public virtual bool IsBlocking { get; set; }

    public abstract ICharacterStats Stats { get; }

    public abstract Faction Faction { get; }

    public abstract int Health { get; set; }

    public abstract int Energy { get; set; }

    public abstract int MaxDamageReduction { get; }

    public abstract int BuffCount { get; }

    protected abstract void TakeDamage(int amount);

    public abstract void Heal(int amount);

    public abstract void ConsumeEnergy(int amount);

    public abstract void RestoreEnergy(int amount);

    public abstract void AddBuff(Buff buff);

    public abstract void RemoveBuff(Buff buff);

    public abstract void RemoveBuff(int index);

    public abstract Buff GetBuff(int index);

    /// <summary>
    /// Subclasses that override Awake should call the base, so both regen flags start enabled and
    /// blocking starts off.
    /// </summary>
    protected virtual void Awake()
    {
        AllowHealthRegen = true;
        AllowEnergyRegen = true;
        IsBlocking       = false;
    }

    /// <summary>
    /// Reports health after minus health before, so a hit that drops Health from 100 to 70 reaches
    /// DamageTaken as -30, and a fully absorbed hit reports 0.
    /// </summary>
    public void TakeDamage(Character attacker, int amount)
    {
        var healthBefore = Health;
        TakeDamage(amount);

        // A null attacker skips the life-on-hit heal but still raises DamageTaken.
        if(attacker != null)
            attacker.RestoreLifeOnHit();

        RaiseDamageTakenDelegate(attacker, Health - healthBefore);
    }

    public void Kill()
    {
        // Calls the protected overload directly, so no attacker is healed and DamageTaken is not
        // raised; whether health reaches zero depends on how the subclass applies damage.
        TakeDamage(Stats.MaxHealth);
    }

    protected virtual void RaiseBuffsChangedEvent()
    {
        if(BuffsChanged != null)
            BuffsChanged(this);
    }

    protected virtual void RaiseHealthChangedEvent()
    {
        if(HealthChanged != null)
            HealthChanged(this);
    }

    protected virtual void RaiseEnergyChangedEvent()
    {
        if(EnergyChanged != null)
            EnergyChanged(this);
    }

    protected virtual void RaiseHealthDepletedEvent()
    {
        if(HealthDepleted != null)
            HealthDepleted(this);
    }

    private void RestoreLifeOnHit()
    {
        Heal(Stats.LifeOnHit);
    }

    protected void RaiseDamageTakenDelegate(Character attacker, int amount)
    {
        if(DamageTaken != null)
            DamageTaken(attacker, amount);
    }
}
