/*
 * Plays a named MasterAudio sound that follows this transform and keeps its result so Stop can end
 * it: looping sounds stop at once, and others fade out over m_fadeOutTime. A SoundFinished
 * subscription clears the stored result when the sound ends on its own.
 */
using UnityEngine;
using DarkTonic.MasterAudio;


public class PlayCombatSoundAction : MonoBehaviour
{
	[SerializeField]
	private string m_soundName;

	private PlaySoundResult m_soundResult;

	[SerializeField]
	private float m_fadeOutTime = 0.25f;

	public void Play()
	{
		// Only one result is tracked; calling Play again unsubscribes from the old handle, so its
		// end does not clear the new one.
		if(m_soundResult != null)
		{
			m_soundResult.ActingVariation.SoundFinished -= HandleSoundFinished;
		}
		m_soundResult = MasterAudio.PlaySound3DFollowTransform(m_soundName, transform);

		if(m_soundResult != null)
		{
			if(m_soundResult.SoundPlayed)
			{
				m_soundResult.ActingVariation.SoundFinished += HandleSoundFinished;
			}
			else
			{
				// A result whose sound did not play is dropped, so Stop and the next Play ignore
				// it.
				m_soundResult = null;
			}
		}
	}

	void HandleSoundFinished()
	{
		if(m_soundResult != null && m_soundResult.ActingVariation != null)
		{
			m_soundResult.ActingVariation.SoundFinished -= HandleSoundFinished;
			m_soundResult = null;
		}
	}

	public void Stop()
	{
		if(m_soundResult != null && m_soundResult.SoundPlayed)
		{
			// Unsubscribing first keeps the finish handler from running for a sound that is being
			// stopped here.
			m_soundResult.ActingVariation.SoundFinished -= HandleSoundFinished;

			if(m_soundResult.ActingVariation.AudioLoops)
			{
				m_soundResult.ActingVariation.Stop();
			}
			else
			{
				m_soundResult.ActingVariation.FadeOutNow(m_fadeOutTime);
			}
		}

		// Cleared even when nothing was playing, so a repeated Stop does nothing.
		m_soundResult = null;
	}
}
