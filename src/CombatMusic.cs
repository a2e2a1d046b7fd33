/*
 * Changes the MasterAudio playlist when the Player-tagged object's combat controller reports that
 * combat has started or ended. Combat start picks a random playlist from the combat list, and
 * combat end returns to the exploration playlist. Handlers are attached in Start and detached in
 * OnDestroy through the same cached controller.
 */
using System;
using UnityEngine;
using DarkTonic.MasterAudio;

public class CombatMusic : MonoBehaviour
{
	[SerializeField]
	private string[] m_combatPlaylistNames;

	[SerializeField]
	private string m_explorationPlaylistName;

	private PlayerCombatController combatController;

	void Start()
	{
		Debug.Log("Combat Music Init");
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		combatController = player.GetComponent<PlayerCombatController>();

		// Without the controller, no handlers are attached, so the music never changes.
		if(combatController != null)
		{
			combatController.CombatStarted += HandleCombatStarted;
			combatController.CombatEnded += HandleCombatEnded;
		}
	}

	void OnDestroy()
	{
		if(combatController != null)
		{
			combatController.CombatStarted -= HandleCombatStarted;
			combatController.CombatEnded -= HandleCombatEnded;
		}
	}

	void HandleCombatStarted()
	{
		// An empty combat list leaves the current playlist playing. The int Range excludes its
		// max, so with 3 names the index is 0, 1 or 2.
		if(m_combatPlaylistNames.Length > 0)
		{
			int playlistIndex = UnityEngine.Random.Range(0, m_combatPlaylistNames.Length);
			MasterAudio.ChangePlaylistByName(m_combatPlaylistNames[playlistIndex], true);
		}
	}

	void HandleCombatEnded()
	{
		MasterAudio.ChangePlaylistByName(m_explorationPlaylistName, true);
	}
}
