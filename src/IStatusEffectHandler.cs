using UnityEngine;

/// <summary>
/// Receives the status effects (stun, slow down, knock down) that attacks put on a character. A
/// Begin method returns false when the character does not take the effect.
/// </summary>
public interface IStatusEffectHandler
{
    bool OnStunBegin(Character attacker);

    void OnStunEnd();

    bool OnSlowDownBegin(Character attacker, int percentage);

    void OnSlowDownEnd();

    bool OnKnockDownBegin(Character attacker, Vector3 awayFrom);

    void OnKnockDownEnd();
}
