/*
 * A composite trigger that forwards the attacker and the collision enable and disable calls, under
 * its own ID, to each listed trigger, so one attack event can switch several hit volumes together.
 * Listed entries may themselves be groups.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class UnarmedAttackGroup : UnarmedAttackStatus
{
    [SerializeField]
    private string m_id;

    [SerializeField]
    [FormerlySerializedAs("m_meleeTriggers")]
    private List<UnarmedAttackStatus> m_unarmedAttackTriggers;

    public override string ID
    {
        get { return m_id; }
    }

    public List<UnarmedAttackStatus> UnarmedAttackTriggers
    {
        get { return m_unarmedAttackTriggers; }
    }

    /// <summary>
    /// An empty list makes all three forwards do nothing.
    /// </summary>
    public override void SetAttacker(Character attacker)
    {
        foreach (UnarmedAttackStatus trigger in m_unarmedAttackTriggers)
        {
            trigger.SetAttacker(attacker);
        }
    }

    public override void OnEnableCollision()
    {
        foreach (UnarmedAttackStatus trigger in m_unarmedAttackTriggers)
        {
            trigger.OnEnableCollision();
        }
    }

    public override void OnDisableCollision()
    {
        foreach (UnarmedAttackStatus trigger in m_unarmedAttackTriggers)
        {
            trigger.OnDisableCollision();
        }
    }
}
