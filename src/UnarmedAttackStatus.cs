/*
 * Abstract base for unarmed hit volumes that are looked up by ID, given an attacker, and switched
 * on and off.
 */
using UnityEngine;

public abstract class UnarmedAttackStatus : MonoBehaviour, IAttackStatus
{
    public abstract string ID
    {
        get;
    }

    public abstract void SetAttacker(Character attacker);

    public abstract void OnEnableCollision();

    public abstract void OnDisableCollision();
}
