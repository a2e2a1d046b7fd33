using RAIN.Core;
using UnityEngine;

/// <summary>
/// A member of a squad of NPCs, on the AI body. When it starts fighting it asks its squadmates to help against its
/// opponent, and a leader that decides to flee makes its squadmates flee too. The squadmates' RAIN combat modules
/// take the calls.
/// </summary>
public class SquadMember : MonoBehaviour
{
    /// <summary>
    /// The other members of the squad.
    /// </summary>
    [SerializeField]
    private SquadMember[] m_squadmates;

    /// <summary>
    /// Asks every squadmate to help against the opponent.
    /// </summary>
    public void RequestAssistance(GameObject opponent)
    {
        if (opponent == null)
            return;

        foreach (SquadMember squadmate in m_squadmates)
        {
            AI ai = GetAI(squadmate);
            if (ai == null)
                continue;

            AICombatModule combatModule = ai.GetCustomElement<AICombatModule>();
            if (combatModule != null)
                combatModule.OnAssistanceRequested(opponent);

            CreatureAggressiveCombatModule creatureModule = ai.GetCustomElement<CreatureAggressiveCombatModule>();
            if (creatureModule != null)
                creatureModule.OnAssistanceRequested(opponent);
        }
    }

    /// <summary>
    /// Makes every squadmate flee.
    /// </summary>
    public void Flee()
    {
        foreach (SquadMember squadmate in m_squadmates)
        {
            AI ai = GetAI(squadmate);
            CreatureAggressiveCombatModule creatureModule = ai != null ? ai.GetCustomElement<CreatureAggressiveCombatModule>() : null;
            if (creatureModule != null)
                creatureModule.OnFlee();
        }
    }

    /// <summary>
    /// The AI of a squadmate still in the scene (not this member), or null.
    /// </summary>
    private AI GetAI(SquadMember squadmate)
    {
        if (squadmate == null || squadmate == this)
            return null;

        AIRig rig = squadmate.GetComponentInChildren<AIRig>();
        return rig != null ? rig.AI : null;
    }
}
