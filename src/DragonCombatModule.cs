using RAIN.Serialization;

/// <summary>
/// The dragon's combat brain. It fights as an aggressive creature does: it keeps its opponent, distances, attack slot
/// and flee state in working memory and its enemy registration mutual; DragonController forwards its hits, sensor
/// validations and death here, and aims its fireballs at the "opponent" this module writes.
/// </summary>
[RAINSerializableClass]
[RAINElement("DragonCombatModule")]
public class DragonCombatModule : CreatureAggressiveCombatModule
{
}
