/*
 * Tests GenericCharacter's health and energy rules on characters built by Npc, which other test
 * classes reuse. The rules are clamping to 0 and the maximum, a single HealthDepleted on reaching
 * zero, and life on hit together with the DamageTaken report.
 */
using UnityEngine;
using Xunit;

public class CharacterTests
{
    public CharacterTests() { Engine.Reset(); }

    /// <summary>Builds a non-player character as a scene load does: fields set before Awake.</summary>
    internal static GenericCharacter Npc(int maxHealth, int maxEnergy, int lifeOnHit = 0)
    {
        var go = new GameObject("npc");
        go.SetActive(false);
        var npc = go.AddComponent<GenericCharacter>();
        Inspector.Set(npc, "m_stats", new CharacterStats { MaxHealth = maxHealth, MaxEnergy = maxEnergy, LifeOnHit = lifeOnHit });
        // Switched on only after m_stats is set, then one 0.1 s step runs.
        go.SetActive(true);
        Engine.Step(0.1f);
        return npc;
    }

    [Fact]
    public void StartsFullAndKeepsHealthAndEnergyWithinZeroAndMaximum()
    {
        var npc = Npc(100, 50);
        Assert.Equal(100, npc.Health);
        Assert.Equal(50, npc.Energy);

        // Every change clamps: 130 damage gives 0, healing 500 gives 100, taking 80 of 50 energy
        // gives 0, and 70 back gives 50. Direct sets clamp too.
        npc.TakeDamage(null, 130);
        Assert.Equal(0, npc.Health);
        npc.Heal(500);
        Assert.Equal(100, npc.Health);
        npc.ConsumeEnergy(80);
        Assert.Equal(0, npc.Energy);
        npc.RestoreEnergy(70);
        Assert.Equal(50, npc.Energy);

        npc.Health = -5;
        npc.Energy = 999;
        Assert.Equal(0, npc.Health);
        Assert.Equal(50, npc.Energy);
    }

    [Fact]
    public void OnDeadFiresOnceWhenHealthReachesZero()
    {
        var npc = Npc(100, 10);
        int deaths = 0;
        npc.HealthDepleted += c => deaths++;

        npc.TakeDamage(null, 60);
        Assert.Equal(0, deaths);
        // Setting 0 twice raises one event, and Kill on a second character adds one more to the
        // shared counter.
        npc.Health = 0;
        npc.Health = 0;
        Assert.Equal(1, deaths);

        var other = Npc(100, 10);
        other.HealthDepleted += c => deaths++;
        other.Kill();
        Assert.Equal(2, deaths);
    }

    [Fact]
    public void AttackerHealsByLifeOnHitAndDamageTakenReportsTheRealChange()
    {
        var attacker = Npc(100, 10, lifeOnHit: 5);
        var defender = Npc(100, 10);
        // The attacker is damaged to 60 first so that its +5 life on hit can show: 60 + 5 = 65.
        attacker.TakeDamage(null, 40);
        int reported = 0;
        Character reportedAttacker = null;
        defender.DamageTaken += (a, amount) => { reportedAttacker = a; reported = amount; };

        defender.TakeDamage(attacker, 30);
        Assert.Equal(70, defender.Health);
        Assert.Equal(-30, reported);
        Assert.Same(attacker, reportedAttacker);
        Assert.Equal(65, attacker.Health);

        // From 70 health, 500 damage reports −70, the real change.
        defender.TakeDamage(attacker, 500);
        Assert.Equal(-70, reported);
    }
}
