/*
 * Holds a non-player character's health, energy and buffs in its own fields, with stats, level,
 * faction and damage-reduction cap set in the inspector. Awake fills health and energy to the stat
 * maxima and creates the buff list, so it must run before any buff call. Setters and Character
 * overrides raise the base class's change events, and Update expires buffs once per frame.
 */
using UnityEngine;
using UnityEngine.Events;

public class GenericCharacter : Character, ILeveledCharacter {

	#region Internal Definitions

	// This class is serialized so it can appear in the inspector
	[System.Serializable] class HealthDepletedEvent : UnityEvent<Character> {}

	#endregion

	#region Fields

	[SerializeField] CharacterStats m_stats	= null;
	[MinValue(1)] [SerializeField] int m_level			= 1;
	[Range(0,100)] [SerializeField]	int m_maxDamageReduction	= 80;
	[SerializeField] Faction m_faction	= Faction.Neutral;

	[Header("Events")]
	[SerializeField] HealthDepletedEvent m_onDead = null;

	System.Collections.Generic.List<Buff> m_buffs;

	int m_health = 0;
	int m_energy = 0;

	#endregion

	#region Properties

	/// <summary>
	/// Forwards subscriptions to the serialized m_onDead UnityEvent, so listeners added in code and
	/// in the inspector share the one event that RaiseHealthDepletedEvent invokes.
	/// </summary>
	public override event UnityAction<Character> HealthDepleted {
		add { m_onDead.AddListener(value); }
		remove { m_onDead.RemoveListener(value); }
	}

	public int Level { get { return m_level; } }
	public override int MaxDamageReduction { get { return m_maxDamageReduction; } }

	public override ICharacterStats Stats { get { return m_stats; } }
	public override Faction Faction { get { return m_faction; } }

	public override int BuffCount { get { return m_buffs.Count; } }

	public override int Health {
		get { return m_health; }
		set {
			// Clamps into 0..MaxHealth and raises events only on a real change: setting 150 with
			// MaxHealth 100 stores 100, and assigning 0 when already 0 fires nothing.
			value = Mathf.Clamp(value, 0, m_stats.MaxHealth);
			if ( value != m_health ) {
				m_health = value;
				RaiseHealthChangedEvent();
				if ( m_health == 0 ) {
					RaiseHealthDepletedEvent();
				}
			}
		}
	}

	public override int Energy {
		get { return m_energy; }
		set {
			value = Mathf.Clamp(value, 0, m_stats.MaxEnergy);
			if ( value != m_energy ) {
				m_energy = value;
				RaiseEnergyChangedEvent();
			}
		}
	}

	#endregion

	#region Event Handlers

	protected override void Awake() {
		base.Awake();

		m_buffs = new System.Collections.Generic.List<Buff>();

		m_health = m_stats.MaxHealth;
		m_energy = m_stats.MaxEnergy;
	}

	void Update() {
		UpdateBuffs();
	}

	#endregion

	#region Character

	/// <summary>
	/// Any positive amount raises the health event, and the depleted event fires whenever the
	/// result is 0, even if health was already 0; zero or negative amounts do nothing.
	/// </summary>
	protected override void TakeDamage(int amount) {
		if ( amount > 0 ) {
			m_health = Mathf.Max(m_health - amount, 0);
			RaiseHealthChangedEvent();
			if ( m_health == 0 ) {
				RaiseHealthDepletedEvent();
			}
		}
	}

	public override void Heal(int amount) {
		if ( amount > 0 ) {
			m_health = Mathf.Min(m_health + amount, m_stats.MaxHealth);
			RaiseHealthChangedEvent();
		}
	}

	public override void ConsumeEnergy(int amount) {
		if ( amount > 0 ) {
			m_energy = Mathf.Max(m_energy - amount, 0);
			RaiseEnergyChangedEvent();
		}
	}

	public override void RestoreEnergy(int amount) {
		if ( amount > 0 ) {
			m_energy = Mathf.Min(m_energy + amount, m_stats.MaxEnergy);
			RaiseEnergyChangedEvent();
		}
	}

	public override void AddBuff(Buff buff) {
		if ( !m_buffs.Contains(buff) ) {
			m_buffs.Add(buff);
			buff.Apply(m_stats);
			RaiseBuffsChangedEvent();
		}
	}

	public override void RemoveBuff(Buff buff) {
		if ( m_buffs.Remove(buff) ) {
			buff.Remove(m_stats);
			RaiseBuffsChangedEvent();
		}
	}

	public override void RemoveBuff(int index) {
		if ( index >= 0 && index < m_buffs.Count ) {
			m_buffs[index].Remove(m_stats);
			m_buffs.RemoveAt(index);
			RaiseBuffsChangedEvent();
		}
	}

	public override Buff GetBuff(int index) {
		return m_buffs[index];
	}

	#endregion

	#region Protected Methods

	void UpdateBuffs() {
		// Compared after the loop so one change event is raised per frame, however many buffs
		// expired.
		int count = m_buffs.Count;
		// A true result from Update ends the buff; stepping i back checks the element that shifts
		// into slot i, so with [A, B, C] and A expiring, B is updated next.
		for ( int i = 0; i < m_buffs.Count; i++ ) {
			if ( m_buffs[i].Update() ) {
				m_buffs[i].Remove(m_stats);
				m_buffs.RemoveAt(i--);
			}
		}

		if ( m_buffs.Count != count ) {
			RaiseBuffsChangedEvent();
		}
	}

	protected override void RaiseHealthDepletedEvent() {
		m_onDead.Invoke(this);
	}

	#endregion
}
