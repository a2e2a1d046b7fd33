using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Beldavik.UI
{
	public class StreamingLoadingScreen : MonoBehaviour, IUILoadingStreamer
	{
		[SerializeField]
		private Image m_loadingBarImage = default(Image);

		[SerializeField]
		private Streamer[] m_streamers = default(Streamer[]);

		private bool m_isTurningOff;

		//onDone events
		[SerializeField]
		[Header("Events")]
		private UnityEvent m_onDone;

		//Sets the delay in seconds after the screen if completely loaded before the loading screen stops
		[SerializeField]
		private float m_turnOffDelay = 2;

		#region IUILoadingStreamer Events
		public event UnityAction Done
		{
			add
			{
				m_onDone.AddListener(value);
			}
			remove
			{
				m_onDone.RemoveListener(value);
			}
		}

		#endregion

		void Awake()
		{
			foreach (Streamer currentStreamer in m_streamers)
			{
				// Each streamer reports to this screen; all are told to show it.
				currentStreamer.loadingStreamer = this;
				currentStreamer.showLoadingScreen = true;
			}

			m_loadingBarImage.fillAmount = 0f;
			m_isTurningOff = false;
		}
	
		void Update()
		{
			if (m_streamers.Length > 0)
			{
				//set loading bar fillAmount to all streamer
				m_loadingBarImage.fillAmount = 0f;
			
				//fill it based on the number of streamer there are and percentage
				foreach (Streamer currentStreamer in m_streamers)
				{
					// Each streamer adds an equal share; with two streamers at 1.0 and 0.5 the bar
					// reads 0.5 + 0.25 = 0.75.
					m_loadingBarImage.fillAmount += currentStreamer.LoadingProgress / m_streamers.Length;
				}

				// The flag stops a second TurnOff coroutine while the delay runs, since the bar
				// stays full meanwhile.
				if (m_loadingBarImage.fillAmount >= 1f && !m_isTurningOff)
				{
					StartCoroutine(TurnOff());
				}
			}
			else
			{
				Debug.Log("No streamer Attached");
			}
		}

		private IEnumerator TurnOff()
		{
			m_isTurningOff = true;
			// Done fires at once; the screen only hides after m_turnOffDelay seconds.
			m_onDone.Invoke();

			yield return new WaitForSeconds(m_turnOffDelay);

			gameObject.SetActive(false);
			m_isTurningOff = false;
		}

		public void Show()
		{
			//reset loading bar
			m_loadingBarImage.fillAmount = 0f;

			gameObject.SetActive(true);
		}
	}
}
