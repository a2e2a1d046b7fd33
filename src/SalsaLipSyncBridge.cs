/*
 * Hands a MasterAudio variation's clip, volume and pitch to the SALSA 3D component, which plays it
 * for lip sync. The variation is then muted, so only the SALSA source is heard.
 */
using UnityEngine;
using CrazyMinnow.SALSA.UMA;
using DarkTonic.MasterAudio;

public class SalsaLipSyncBridge : MonoBehaviour
{
	[SerializeField]
	private CM_UmaSync m_umaSync;

	void Awake()
	{
		if(m_umaSync == null)
		{
			m_umaSync = GetComponent<CM_UmaSync>();
		}
	}

	public void Play(SoundGroupVariation soundGroup)
	{
		// When salsa3D is unset, the variation is left playing unmuted and no lip sync happens.
		if(m_umaSync.salsa3D != null)
		{
			m_umaSync.salsa3D.audioSrc.volume = soundGroup.VarAudio.volume;
			m_umaSync.salsa3D.audioSrc.pitch = soundGroup.VarAudio.pitch;

			m_umaSync.salsa3D.SetAudioClip(soundGroup.VarAudio.clip);
			m_umaSync.salsa3D.Play();
			soundGroup.VarAudio.volume = 0;
		}
	}
}
