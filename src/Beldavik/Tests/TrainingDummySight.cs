/*
 * Raises m_onSightEnter or m_onSightExit when a collider tagged "Player" enters or leaves this
 * object's trigger; other colliders are ignored.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Beldavik.Tests
{
	public class TrainingDummySight : MonoBehaviour
	{
		public UnityEvent m_onSightEnter;
		public UnityEvent m_onSightExit;

		private void OnTriggerEnter(Collider other)
		{
			if (other.tag == "Player")
			{
				m_onSightEnter.Invoke();
			}
		}

		private void OnTriggerExit(Collider other)
		{
			if (other.tag == "Player")
			{
				m_onSightExit.Invoke();
			}
		}
	}
}
