/*
 * Spawns pooled damage popups through static calls that all go to one stored instance. Each popup
 * is placed at a given point, raised by a height and jittered sideways. New popups are created as
 * children of this object, with a handler on their Done event that hands them back to the pool;
 * the pool is also given FreePopup, which hides a popup. The static methods need an instance whose
 * Awake has run and which has not been destroyed.
 */
using System;
using UnityEngine;

public class DamagePopupManager : MonoBehaviour
{
	[SerializeField]
	private GameObject m_damagePopupPrefab;

	[SerializeField]
	private float m_positionVariation;

	[SerializeField]
	private bool m_dontDestroyOnLoad;

	[SerializeField]
	private float m_popupHeight;

	private GenericPool<DamagePopup> m_popupPool;

	private static DamagePopupManager m_instance;

	void Awake()
	{
		// The last instance to wake becomes the target of every static Show call.
		m_instance = this;

		m_popupPool = new GenericPool<DamagePopup>(CreateNewPopup, FreePopup, null);

		if(m_dontDestroyOnLoad)
		{
			DontDestroyOnLoad(gameObject);
		}
	}

	void OnDestroy()
	{
		// Clears the static only if it still points here, so destroying an older instance does not
		// drop a newer one.
		if(m_instance == this)
		{
			m_instance = null;
		}
	}

	void ShowInternal(Vector3 position, int damage, int style)
	{
		DamagePopup damagePopup = m_popupPool.GetObject();
		// Reactivates the pooled object, since FreePopup hides popups.
		damagePopup.gameObject.SetActive(true);
		// E.g. with height 2 and variation 0.5, the popup sits 2 units above the point and shifts
		// up to 0.5 either way along its own right axis.
		damagePopup.transform.position = position + new Vector3(0f, m_popupHeight, 0f) + damagePopup.transform.right * UnityEngine.Random.Range(-m_positionVariation, m_positionVariation);
		damagePopup.Show(damage, style);
	}

	DamagePopup CreateNewPopup()
	{
		GameObject popupObj = Instantiate(m_damagePopupPrefab);
		// Passing false keeps the prefab's local transform values under this parent instead of
		// preserving its world placement.
		popupObj.transform.SetParent(transform, false);

		DamagePopup popup = popupObj.GetComponent<DamagePopup>();
		// The handler is subscribed once, at creation, and stays attached while the popup is
		// reused from the pool.
		popup.Done += HandlePopupDone;

		return popup;
	}

	void FreePopup(DamagePopup popup)
	{
		popup.gameObject.SetActive(false);
	}

	void HandlePopupDone(DamagePopup popup)
	{
		m_popupPool.FreeObject(popup);
	}

	public static void Show(Vector3 position, int damage, int style)
	{
		m_instance.ShowInternal(position, damage, style);
	}

	public static void Show(Transform position, int damage, int style)
	{
		// Find with a plain name searches direct children only; without a marker, the transform's
		// own position is used.
		Transform popupMarker = position.Find("popup_marker");

		if(popupMarker != null)
		{
			m_instance.ShowInternal(popupMarker.position, damage, style);
		}
		else
		{
			m_instance.ShowInternal(position.position, damage, style);
		}
	}

	public static void ShowStandard(Transform position, int damage, bool isCritical)
	{
		Transform popupMarker = position.Find("popup_marker");
		Vector3 pos = (popupMarker != null) ? popupMarker.position : position.position;

		if(isCritical)
		{
			m_instance.ShowInternal(pos, damage, DamagePopup.STYLE_DAMAGE | DamagePopup.STYLE_CRITICAL);
		}
		else
		{
			m_instance.ShowInternal(pos, damage, DamagePopup.STYLE_DAMAGE);
		}
	}

	/// <summary>
	/// Unlike the three-argument overload, this one can add the player bit; e.g. critical and
	/// player gives 2 | 32 | 4 = 38.
	/// </summary>
	public static void ShowStandard(Transform position, int damage, bool isCritical, bool isPlayer)
	{
		Transform popupMarker = position.Find("popup_marker");
		Vector3 pos = (popupMarker != null) ? popupMarker.position : position.position;

		int style = DamagePopup.STYLE_DAMAGE;

		if (isCritical)
			style |= DamagePopup.STYLE_CRITICAL;
		if (isPlayer)
			style |= DamagePopup.STYLE_PLAYER;

		m_instance.ShowInternal(pos, damage, style);
	}
}
