/*
 * Owns a character's unarmed attack triggers. On Start it gives each trigger this object's
 * Character as attacker. Attack-begin and attack-end events then enable and disable collision on
 * the trigger chosen by ID.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class UnarmedAttackController : MonoBehaviour
{
    [SerializeField]
    [FormerlySerializedAs("m_meleeTriggers")]
    private List<UnarmedAttackStatus> m_unarmedAttackTriggers;

    private UnarmedAttackStatus m_activeTrigger;

    public List<UnarmedAttackStatus> UnarmedAttackTriggers
    {
        get { return m_unarmedAttackTriggers; }
    }

    void Start()
    {
        Character attacker = GetComponent<Character>();
        foreach (UnarmedAttackStatus meleeTrigger in m_unarmedAttackTriggers)
        {
            meleeTrigger.SetAttacker(attacker);
        }
    }

    public void OnMeleeAttackBegin(string meleeTrigger)
    {
        // The first trigger with a matching ID becomes active; an unknown ID sets it to null, so
        // the following end event does nothing.
        m_activeTrigger = m_unarmedAttackTriggers.Find(mt => mt.ID == meleeTrigger);
        if (m_activeTrigger != null)
        {
            m_activeTrigger.OnEnableCollision();
        }
    }

    public void OnMeleeAttackEnd()
    {
        if (m_activeTrigger != null)
        {
            m_activeTrigger.OnDisableCollision();
        }
    }

    void Reset()
    {
        m_unarmedAttackTriggers = new List<UnarmedAttackStatus>();
    }
}
