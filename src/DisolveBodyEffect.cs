/*
 * Plays a reversible dissolve on a body. After a delay, each renderer's materials are swapped for
 * prebuilt copies of a dissolve material that carry the originals' main and bump textures; _Amount
 * is then ramped from 0 to 1 and the originals are put back. The original arrays and the dissolve
 * arrays sit in two lists indexed by renderer. Both lists are rebuilt when a runtime avatar is
 * created or AI equipment loads, since the renderer set changes. Stop cancels a running play and
 * restores the originals at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DisolveBodyEffect : MonoBehaviour
{
	[SerializeField]
	private Material m_disolveMaterial;

	[SerializeField]
	[MinValue(0.0f)]
	private float m_disolveDelay;

	[SerializeField]
	private Renderer[] m_renderers;

	private List<Material[]> m_disolveMaterials;
	private List<Material[]> m_originalMaterials;

	[SerializeField]
	[MinValue(0.0f)]
	private float m_disolveSpeed = 1.0f;

	/// <summary>
	/// True from the start of PlayInternal, including the delay, until the ramp finishes or Stop
	/// runs.
	/// </summary>
	public bool IsDissolving { get; private set; }

	void Awake()
	{
		RuntimeAvatarGenerator runtimeAvatarGenerator = GetComponent<RuntimeAvatarGenerator>();

		if(runtimeAvatarGenerator != null)
		{
			runtimeAvatarGenerator.CharacterCreated += HandleRuntimeCharacterCreated;
		}

		m_disolveMaterials = new List<Material[]>();
		m_originalMaterials = new List<Material[]>();

		// Originals are cached here and again wherever the renderers are replaced, so index i
		// lines up.
		CacheOriginalMaterials();
		// Uses the renderers assigned in the inspector; each renderer gets one dissolve copy per
		// shared material.
		CreateDissolveMaterials();
	}

	void OnDestroy()
	{
		DestroyDissolveMaterials();
	}

	void HandleRuntimeCharacterCreated()
	{
		m_renderers = GetComponentsInChildren<Renderer>();
		CacheOriginalMaterials();

		// Old copies are destroyed and the list is cleared before new ones are built.
		// CreateDissolveMaterials only appends, so skipping this would misalign the indices with
		// the renderers.
		DestroyDissolveMaterials();
		CreateDissolveMaterials();
	}

	/// <summary>
	/// Performs the same rebuild as for a runtime-created avatar.
	/// </summary>
	void OnAIEquipmentLoaded()
	{
		m_renderers = GetComponentsInChildren<Renderer>();
		CacheOriginalMaterials();

		DestroyDissolveMaterials();
		CreateDissolveMaterials();
	}

	public void Play()
	{
		// Resetting any play in progress first keeps two coroutines from driving the same
		// materials.
		Stop();
		StartCoroutine(PlayInternal());
	}

	public void Stop()
	{
		if(IsDissolving)
		{
			StopAllCoroutines();

			for(int i = 0; i < m_renderers.Length; ++i)
			{
				// Puts back the cached shared arrays; the dissolve copies are kept for the next
				// play.
				m_renderers[i].materials = m_originalMaterials[i];
			}

			IsDissolving = false;
		}
	}

	IEnumerator PlayInternal()
	{
		float disolveAmount = 0f;

		IsDissolving = true;

		yield return new WaitForSeconds(m_disolveDelay);

		for(int i = 0; i < m_renderers.Length; ++i)
		{
			m_renderers[i].materials = m_disolveMaterials[i];
		}

		while(disolveAmount < 1f)
		{
			// E.g. at speed 1, the ramp takes about one second of TimeManager time. At speed 0,
			// the amount never rises and the loop keeps yielding.
			disolveAmount += m_disolveSpeed * TimeManager.deltaTime;
			if(disolveAmount > 1f)
			{
				disolveAmount = 1f;
			}

			for(int i = 0; i < m_disolveMaterials.Count; ++i)
			{
				for(int j = 0; j < m_disolveMaterials[i].Length; ++j)
				{
					// Every copy gets the same value, so all parts dissolve together.
					m_disolveMaterials[i][j].SetFloat("_Amount", disolveAmount);
				}
			}

			yield return null;
		}

		for(int i = 0; i < m_renderers.Length; ++i)
		{
			m_renderers[i].materials = m_originalMaterials[i];
		}

		IsDissolving = false;
	}

	void CreateDissolveMaterials()
	{
		for(int i = 0; i < m_renderers.Length; ++i)
		{
			// Reads sharedMaterials, so no per-renderer material instances are created just to
			// copy textures.
			Material[] mats = new Material[m_renderers[i].sharedMaterials.Length];

			for(int j = 0; j < mats.Length; ++j)
			{
				Texture mainTex = m_renderers[i].sharedMaterials[j].GetTexture("_MainTex");
				// The bump texture is copied only when the source has that property; otherwise the
				// copy's bump slot is set to null.
				Texture bumpTex = m_renderers[i].sharedMaterials[j].HasProperty("_BumpTex") ? m_renderers[i].sharedMaterials[j].GetTexture("_BumpTex") : null;

				mats[j] = Instantiate(m_disolveMaterial);
				mats[j].SetTexture("_MainTex", mainTex);
				mats[j].SetTexture("_BumpTex", bumpTex);
				mats[j].SetFloat("_Amount", 0.0f);
			}

			m_disolveMaterials.Add(mats);
		}
	}

	void DestroyDissolveMaterials()
	{
		for(int i = 0; i < m_disolveMaterials.Count; ++i)
		{
			for(int j = 0; j < m_disolveMaterials[i].Length; ++j)
			{
				Destroy(m_disolveMaterials[i][j]);
			}
		}

		m_disolveMaterials.Clear();
	}

	void CacheOriginalMaterials()
	{
		m_originalMaterials.Clear();
		for(int i = 0; i < m_renderers.Length; ++i)
		{
			// Stores one array per renderer, matching m_disolveMaterials by index.
			m_originalMaterials.Add(m_renderers[i].sharedMaterials);
		}
	}
}
