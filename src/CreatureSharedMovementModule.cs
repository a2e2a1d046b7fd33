/*
 * Records the creature's spawn position and Euler rotation in working memory at initialization and
 * marks it as being at its start position.
 */
using RAIN.Core;
using RAIN.Entities;
using RAIN.Serialization;

[RAINSerializableClass]
[RAINElement("CreatureSharedMovementModule")]
public class CreatureSharedMovementModule : CustomAIElement
{
	public override void AIInit()
	{	
		base.AIInit();
        AI.WorkingMemory.SetItem("startPosition", AI.Body.transform.position);
        AI.WorkingMemory.SetItem("startRotation", AI.Body.transform.eulerAngles);
        AI.WorkingMemory.SetItem<bool>("isAtStartPosition", true);
	}
}
