/*
 * Plays the configured MasterAudio sound group each time the Button on the same object is clicked,
 * and registers the listener in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

namespace Beldavik.UI
{
	[RequireComponent(typeof(Button))]
	public class PlaySoundOnClick : MonoBehaviour
	{
		[SerializeField]
		string m_soundGroup;
		void Awake()
		{
			Button button = GetComponent<Button>();
			button.onClick.AddListener(HandleButtonClick);
		}

		void HandleButtonClick()
		{
			MasterAudio.PlaySound(m_soundGroup);
		}
	}
}
