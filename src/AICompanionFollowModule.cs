/*
 * Each tick, publishes to working memory where the companion should stand relative to the player
 * and its flat distance from the player, for the AI's movement logic to read.
 */
using RAIN.Core;
using RAIN.Serialization;
using UnityEngine;

[RAINSerializableClass]
[RAINElement("AICompanionFollowModule")]
public class AICompanionFollowModule : CustomAIElement
{
	private PlayerController    m_playerController;
    private ICompanionNPC       m_companion;

    public override void AIInit() 
    {
        base.AIInit();

        m_playerController  = PlayerController.GetInstance();
        m_companion         = this.AI.Body.GetComponent<ICompanionNPC>();
    }

    public override void Pre() 
    {
        base.Pre();

        // TransformPoint turns the companion's FollowOffset from the player's local space into
        // world space, so the follow point turns with the player.
        Vector3 followTarget    = m_playerController.transform.TransformPoint( m_companion.FollowOffset );
        float distanceToPlayer  = CalculateDistanceToPlayer( this.AI.Body.transform.position, m_playerController.transform.position );
        
        this.AI.WorkingMemory.SetItem<Vector3>( "playerFollowTarget", followTarget );
        this.AI.WorkingMemory.SetItem<float>("distanceToPlayer", distanceToPlayer);

        
    }

    private float CalculateDistanceToPlayer( Vector3 self, Vector3 player )
    {
        player.y = self.y;
        return Vector3.Distance(self, player);
    }
}
