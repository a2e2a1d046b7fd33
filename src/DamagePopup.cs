/*
 * Shows a damage number on a TextMesh, picks its color from style bit flags, and fires an animator
 * trigger. OnDamagePopupDone raises Done with this popup, so a listener can reclaim it.
 */
using System;
using UnityEngine;

public class DamagePopup : MonoBehaviour
{
	/// <summary>
	/// Each style is a single bit, so styles can be OR'd together, e.g. player 4 | critical 32 =
	/// 36.
	/// </summary>
	public const int STYLE_DAMAGE = 2;
	public const int STYLE_PLAYER = 4;
	public const int STYLE_POISON = 8;
	public const int STYLE_LIFE_STEAL = 16;
	public const int STYLE_CRITICAL = 32;

	public event Action<DamagePopup> Done;

	[SerializeField]
	private TextMesh m_textMesh;

	[SerializeField]
	private Animator m_animator;

	[SerializeField]
	private Color m_damageColor = Color.white;

	[SerializeField]
	private Color m_playerDamageColor = Color.red;

	[SerializeField]
	private Color m_poisonColor = Color.yellow;

	[SerializeField]
	private Color m_playerPoisonColor = Color.magenta;

	[SerializeField]
	private Color m_lifeStealColor = Color.green;

	[SerializeField]
	private Color m_criticalColor = Color.red;

	public void Show(int damage, int style)
	{
		m_textMesh.text = damage.ToString();
		// Colors are chosen in this order: life steal, then poison (the player variant when the
		// player bit is also set), then player damage, then plain damage.
		if((style & STYLE_LIFE_STEAL) != 0)
		{
			m_textMesh.color = m_lifeStealColor;
		}
		else if((style & STYLE_POISON) != 0)
		{
			if((style & STYLE_PLAYER) != 0)
			{
				m_textMesh.color = m_playerPoisonColor;
			}
			else
			{
				m_textMesh.color = m_poisonColor;
			}
		}
		else if ((style & STYLE_PLAYER) != 0)
		{
			m_textMesh.color = m_playerDamageColor;
		}
		else
		{
			m_textMesh.color = m_damageColor;
		}

		// The critical bit overrides whatever color was picked above and selects a separate
		// trigger. E.g. style 36 (player and critical) shows the critical color, not the player
		// color.
		if((style & STYLE_CRITICAL) != 0)
		{
			m_textMesh.color = m_criticalColor;
			m_animator.SetTrigger("ShowCritical");
		}
		else
		{
			m_animator.SetTrigger("Show");
		}
	}

	void OnDamagePopupDone()
	{
		if(Done != null)
		{
			Done(this);
		}
	}
}
