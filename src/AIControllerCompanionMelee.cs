using UnityEngine;

/// <summary>
/// AI Controller ally melee.
/// </summary>
public class AIControllerCompanionMelee : AIControllerMelee, ICompanionNPC, ISpeakingNPC {

	#region ICompanionNPC implementation

	public Vector3 FollowOffset {
		get;
		set;
	}

	#endregion

	#region ISpeakingNPC implementation

	public bool CanStartConversation {
		// With no combat element the companion can always talk; otherwise only outside combat.
		get{ return CombatElement != null ? !CombatElement.IsInCombat : true; }
	}

	public bool IsDead {
		// Only exactly zero health counts as dead.
		get { return Character.Health == 0; }
	}

	#endregion

	public void Resurect() {
		// Clearing a pending "Die" trigger stops it firing after the revive animation starts.
		if (IsDead) {
			Animator.ResetTrigger("Die");
			Animator.SetTrigger("Resurect");
		}
	}

	public void OnResurected() {
		if(CombatElement != null){
			AICompanionMeleeCombatModule compAICombat = CombatElement as AICompanionMeleeCombatModule;
			if(compAICombat != null){
				compAICombat.OnResurected();
			}
		}
	}

	/// <summary>
	/// On begin following player.
	/// </summary>
	public void OnStartFollowPlayer(){
		PlayerController player = PlayerController.GetInstance();
		// The player reference is stored only when registration succeeds, so a refused companion
		// keeps its current memory.
		if(player.RegisterCompanion(this)){
			AI.WorkingMemory.SetItem<GameObject>("player", player.gameObject);
		}
	}

	/// <summary>
	/// On stop following player.
	/// </summary>
	public void OnStopFollowPlayer(){
		PlayerController player = PlayerController.GetInstance();
		player.UnregisterCompanion(this);

		// Clearing "player" in working memory is what the AI reads to stop following.
		AI.WorkingMemory.SetItem<GameObject>("player", null);
	}

	/// <summary>
	/// Raises the conversation start event.
	/// </summary>
	public void OnConversationStart(){
		AI.WorkingMemory.SetItem<bool>("isInConversation", true);
	}

	/// <summary>
	/// Raises the conversation end event.
	/// </summary>
	public void OnConversationEnd(){
		AI.WorkingMemory.SetItem<bool>("isInConversation", false);
	}
}
