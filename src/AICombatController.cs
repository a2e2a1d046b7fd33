/// <summary>
/// The combat controller of an NPC run by RAIN: the enemies it fights and its target, and whether it is alerted
/// (out of combat but searching an opponent's last known position), which its combat module keeps in step with
/// working memory.
/// </summary>
public class AICombatController : CombatController
{
    /// <summary>
    /// Gets or sets whether the NPC is alerted.
    /// </summary>
    public bool IsAlerted { get; set; }
}
