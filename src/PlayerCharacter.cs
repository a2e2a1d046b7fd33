/*
 * Keeps only level, experience and blocking state itself; health, energy, stats, damage-reduction
 * cap and buffs are read from and written to the PlayerClass given to SetPlayerClass, which must
 * be called before those members are used. GainXP turns experience into levels and raises
 * LeveledUp and XPChanged, and buff changes on the class are re-raised as this character's buff
 * event.
 */
using UnityEngine;
using UnityEngine.Events;
using Beldavik.UI;

public class PlayerCharacter : Character, ILeveledCharacter, ILevelingCharacter {

	#region Fields

	PlayerClass m_playerClass		= null;

	int m_experience				= 0;

	[SerializeField] int m_maxLevel					= 30;
	[SerializeField] int m_attributePointsPerLevel	= 3;

	bool m_doubleXP					= false;
	bool m_isBlocking				= false;

	#endregion

	#region Events

	public event UnityAction<ILevelingCharacter> LeveledUp;
	public event UnityAction<ILevelingCharacter> XPChanged;

	#endregion

	#region Properties

	public int Level { get; set; }
	public int MaxLevel { get { return m_maxLevel; } }
	public int AttributePointsPerLevel { get { return m_attributePointsPerLevel; } }

	public int Experience {
		get { return m_experience; }
		set { m_experience = value; }
	}

	public int NextLevelExperience {
		get { return RPGUtils.FORMULA_LevelUpExperience(Level + 1); }
	}

	public int PreviousLevelExperience {
		get { return RPGUtils.FORMULA_LevelUpExperience(Level); }
	}

	public override int MaxDamageReduction {
		get { return m_playerClass.MaxDamageReduction; }
	}

	public override bool IsBlocking {
		// Rolled again on every read: Random.Range(0, 100) gives 0..99, so a ChanceForRandomBlock
		// of 25 makes about one read in four true when not explicitly blocking.
		get { return m_isBlocking || Random.Range(0, 100) < m_playerClass.ChanceForRandomBlock; }
		set { m_isBlocking = value; }
	}

	public override ICharacterStats Stats { get { return m_playerClass.Stats; } }

	public override Faction Faction { get { return Faction.Player; } }

	public override int BuffCount { get { return m_playerClass.BuffCount; } }

	public override int Health {
		get { return m_playerClass.Health; }
		set {
			value = Mathf.Clamp(value, 0, m_playerClass.Stats.MaxHealth);
			if ( value != m_playerClass.Health ) {
				m_playerClass.Health = value;
				RaiseHealthChangedEvent();
				if ( m_playerClass.Health == 0 ) {
					RaiseHealthDepletedEvent();
				}
			}
		}
	}

	public override int Energy {
		get { return m_playerClass.Energy; }
		set {
			value = Mathf.Clamp(value, 0, m_playerClass.Stats.MaxEnergy);
			if ( value != m_playerClass.Energy ) {
				m_playerClass.Energy = value;
				RaiseEnergyChangedEvent();
			}
		}
	}

	public bool DoubleXP {
		get { return m_doubleXP; }
		set { m_doubleXP = value; }
	}

	#endregion

	#region Event Handlers

	protected override void Awake() {
		base.Awake();

		Level = 1;
		m_experience = 0;
		m_doubleXP = false;
	}

	#endregion

	#region Public Interface

	public void SetPlayerClass(PlayerClass playerClass) {
		// Unsubscribing the previous class stops it raising this character's buff event after a
		// switch; the event is raised so listeners pick up the new class's buffs.
		if ( m_playerClass != null ) {
			m_playerClass.BuffsChanged -= HandlePlayerClassBuffsChanged;
		}
		m_playerClass = playerClass;
		m_playerClass.BuffsChanged += HandlePlayerClassBuffsChanged;
		RaiseBuffsChangedEvent();
	}

	public void GainXP(int amount) {
		
		amount = Mathf.Max(amount, 0);
		// Doubling comes before the cap check, so the notification shows the doubled amount.
		amount = m_doubleXP ? amount * 2 : amount;

		// A negative m_maxLevel disables the cap.
		if ( Level >= m_maxLevel && m_maxLevel >= 0 ) return;

		if ( amount > 0 ) {
			int expToNextLevel = RPGUtils.FORMULA_LevelUpExperience(Level + 1);
			int currentExp = m_experience;
			int amountRemaining = amount;
			// m_experience is a running total compared against the absolute threshold for the next
			// level, and one gain can cross several levels. Suppose level 1, experience 80,
			// thresholds 100 for level 2 and 250 for level 3: gaining 50 reaches level 2 with 30
			// left, 30 is short of 150, so experience ends at 130.
			while ( amountRemaining >= expToNextLevel - currentExp ) {
				Level = Level + 1;
				amountRemaining -= expToNextLevel - currentExp;
				currentExp = expToNextLevel;
				expToNextLevel = RPGUtils.FORMULA_LevelUpExperience(Level + 1);

				RaiseLeveledUpEvent();

				// At the cap, experience resets to 0 and the method returns without raising
				// XPChanged or pushing a notification.
				if ( Level == m_maxLevel ) {
					m_experience = 0;
					return;
				}
			}

			m_experience = currentExp + amountRemaining;
			RaiseXPChangedEvent();

			UIInterface.Instance.PushNotification("+{0} XP", amount);
		}
	}

	#endregion

	#region Character

	protected override void TakeDamage(int amount) {
		// Skipped once the class's health is 0; the subtracted value is not clamped here.
		if ( amount > 0 && m_playerClass.Health > 0 ) {
			m_playerClass.Health -= amount;
			RaiseHealthChangedEvent();
			if ( m_playerClass.Health == 0 ) {
				RaiseHealthDepletedEvent();
			}
		}
	}

	public override void Heal(int amount) {
		if ( amount > 0 ) {
			m_playerClass.Health += amount;
			RaiseHealthChangedEvent();
		}
	}

	public override void ConsumeEnergy(int amount) {
		if ( amount > 0 ) {
			m_playerClass.Energy -= amount;
			RaiseEnergyChangedEvent();
		}
	}

	public override void RestoreEnergy(int amount) {
		if ( amount > 0 ) {
			m_playerClass.Energy += amount;
			RaiseEnergyChangedEvent();
		}
	}

	public override void AddBuff(Buff buff) {
		m_playerClass.AddBuff(buff);
	}

	public override void RemoveBuff(Buff buff) {
		m_playerClass.RemoveBuff(buff);
	}

	public override void RemoveBuff(int index) {
		m_playerClass.RemoveBuff(index);
	}

	public override Buff GetBuff(int index) {
		return m_playerClass.GetBuff(index);
	}

	#endregion

	#region Event Handlers

	void HandlePlayerClassBuffsChanged(PlayerClass playerClass) {
		RaiseBuffsChangedEvent();
	}

	#endregion

	void RaiseLeveledUpEvent() {
		if ( LeveledUp != null ) LeveledUp(this);
	}

	void RaiseXPChangedEvent() {
		if ( XPChanged != null ) XPChanged(this);
	}
}
