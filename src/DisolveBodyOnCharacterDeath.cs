/*
 * When the character's health runs out, waits a delay and converts each renderer's materials in
 * place to the dissolve shader, keeping their main and bump textures. It then ramps _Amount from 0
 * to 1 and finally disables or destroys the object. Renderers are re-collected when a runtime
 * avatar is created or equipment loads, so the latest set is the one dissolved. The original
 * materials are not kept.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DisolveBodyOnCharacterDeath : MonoBehaviour
{
	[SerializeField]
	private Material m_disolveMaterial;

	[SerializeField]
	private Renderer[] m_renderers;

	[SerializeField]
	[MinValue(0.0f)]
	private float m_disolveSpeed = 1.0f;

	[SerializeField]
	[MinValue(0.0f)]
	private float m_destroyDelay = 5;

	[SerializeField]
	private DestroyMode m_destroyMode = DestroyMode.Disable;

	public enum DestroyMode
	{
		Destroy,
		Disable
	}

	public DestroyMode destroyMode
	{
		get { return m_destroyMode; }
		set { m_destroyMode = value; }
	}

	void Awake()
	{
		Character character = GetComponent<Character>();
		if (character != null)
		{
			// Each HealthDepleted raise starts its own OnDead coroutine.
			character.HealthDepleted += (Character obj) => StartCoroutine(OnDead());
		}

		RuntimeAvatarGenerator runtimeAvatarGenerator = GetComponent<RuntimeAvatarGenerator>();

		if(runtimeAvatarGenerator != null)
		{
			runtimeAvatarGenerator.CharacterCreated += HandleRuntimeCharacterCreated;
		}
	}

	void HandleRuntimeCharacterCreated()
	{
		m_renderers = GetComponentsInChildren<Renderer>();
	}

	void OnAIEquipmentLoaded()
	{
		m_renderers = GetComponentsInChildren<Renderer>();
	}

	IEnumerator OnDead()
	{
		yield return new WaitForSeconds(m_destroyDelay);

		List<Material> disolveMaterials = new List<Material>();

		float disolveAmount = 0f;

		foreach(Renderer renderer in m_renderers)
		{
			// materials returns per-renderer instances, so the edits below do not touch other
			// objects that share the material.
			Material[] materials = renderer.materials;

			foreach(Material mat in materials)
			{
				Texture mainTex = mat.GetTexture("_MainTex");
				Texture bumpTex = mat.HasProperty("_BumpTex") ? mat.GetTexture("_BumpTex") : null;

				// Takes on the dissolve shader and its property values, then puts back the
				// textures read above.
				mat.shader = m_disolveMaterial.shader;
				mat.CopyPropertiesFromMaterial(m_disolveMaterial);
				mat.SetTexture("_MainTex", mainTex);
				mat.SetTexture("_BumpTex", bumpTex);
				mat.SetFloat("_Amount", disolveAmount);

				disolveMaterials.Add(mat);
			}

			renderer.materials = materials;
		}

		// At speed 1, the ramp lasts about one second of TimeManager time before the object is
		// removed.
		while(disolveAmount < 1)
		{
			disolveAmount += m_disolveSpeed * TimeManager.deltaTime;
			if(disolveAmount > 1)
			{
				disolveAmount = 1;
			}

			for(int i = 0; i < disolveMaterials.Count; ++i)
			{
				disolveMaterials[i].SetFloat("_Amount", disolveAmount);
			}

			yield return null;
		}

		// Disable is the default, which leaves the object in the scene but inactive.
		if(m_destroyMode == DestroyMode.Disable)
		{
			gameObject.SetActive(false);
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
