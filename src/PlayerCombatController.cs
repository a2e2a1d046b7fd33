using UnityEngine;

//---------------------------------------------------------------
/// <summary>
/// The player's combat controller. It tells the player's controller when combat starts and ends
/// ("OnPlayerEnterCombat" / "OnPlayerExitCombat"), and tells characters when they become or stop
/// being the player's target ("OnIsPlayerTarget" / "OnIsNotPlayerTarget").
/// </summary>
//---------------------------------------------------------------
public class PlayerCombatController : CombatController
{
    protected override void OnCombatStarted()
    {
        SendMessage("OnPlayerEnterCombat", SendMessageOptions.DontRequireReceiver);
    }

    protected override void OnCombatEnded()
    {
        SendMessage("OnPlayerExitCombat", SendMessageOptions.DontRequireReceiver);
    }

    protected override void OnTargetChanged(Character previousTarget, Character newTarget)
    {
        if (previousTarget != null)
            previousTarget.SendMessage("OnIsNotPlayerTarget", SendMessageOptions.DontRequireReceiver);

        if (newTarget != null)
            newTarget.SendMessage("OnIsPlayerTarget", SendMessageOptions.DontRequireReceiver);
    }
}
