/*
 * Logs a deprecation error at Start. GiveReward still passes the quest title to the quest log
 * window under the player's UI and then refreshes the quest tracker.
 */
using UnityEngine;
using Beldavik;
using DarkTonic.MasterAudio;
using Beldavik.UI;

public class GiveQuestRewardToPlayer : MonoBehaviour
{
	void Start()
	{
		Debug.LogError("GiveQuestRewardToPlayer script is deprecated. Please use the GiveQuestRewardToPlayer command in the dialogue entry.", gameObject);
	}

	public void GiveReward(string questTitle)
	{
		var player = PlayerController.GetInstance();
		var questWindow = player.UI.GetComponentInChildren<QuestLogWindow>();
		questWindow.GiveReward(questTitle);
		UIInterface.Instance.QuestTracker.UpdateTracker(questTitle);

	}
}
