/*
 * Runs the stats menu. It builds attribute and stat rows from two XML assets at startup, pauses
 * time while open, and shows one unlocked player class at a time, switched by tabs or by
 * next/previous buttons. On entering, it snapshots every class's attribute points and attributes;
 * closing with spent points asks for confirmation, and RevertState writes the snapshot back.
 * Attribute edits recalculate the shown class's stats and refresh every stat row.
 */
using System.Collections.Generic;
using System.Xml;
using Beldavik.SceneManagement;
using TeamUtility.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Beldavik.UI
{
	public class UIStatsScreen : MenuState
	{
		[SerializeField, Header("Parameters")] private MenuStateMachine m_menuStateMachine;
		[SerializeField] private TextAsset m_attributeData;
		[SerializeField] private TextAsset m_statData;
		[SerializeField] private Image m_classIcon;
		[SerializeField] private Text m_level;
		[SerializeField] private Text m_experiencePreviousText;
		[SerializeField] private Text m_experienceNextText;
		[SerializeField] private Image m_experienceBar;
		[SerializeField] private Text m_attributePoints;
		[SerializeField] private GameObject m_attributeFieldTemplate;
		[SerializeField] private GameObject m_statFieldTemplate;
		[SerializeField] private ScrollRect m_statsScrollRect;
		[SerializeField] private PlayerClassTab[] m_tabs;
		private List<AttributeField> m_attributeFields;
		private List<StatField> m_statFields;
		private PlayerClassManager m_classManager;
		private PlayerCharacter m_playerCharacter;
		private PlayerClass m_playerClass;
		/// <summary>
		/// Snapshot taken by SaveState on each entry, read by ShowConfirmation and restored by
		/// RevertState.
		/// </summary>
		private int warriorSavedAttributePoints;
		private int rangerSavedAttributePoints;
		private int mageSavedAttributePoints;
		private CharacterAttributes warriorSavedCharacterAttributes;
		private CharacterAttributes rangerSavedCharacterAttributes;
		private CharacterAttributes mageSavedCharacterAttributes;
		public GameObject ConfirmationWindow;

		/// <summary>
		/// Looks up the player through PlayerController, so that instance must exist by the time
		/// this Start runs; the rows are built once here and reused on every opening.
		/// </summary>
		void Start()
		{
			PlayerController controller = PlayerController.GetInstance();
			m_classManager = controller.GetComponent<PlayerClassManager>();
			m_playerCharacter = controller.GetComponent<PlayerCharacter>();
			
			m_attributeFields = new List<AttributeField>();
			m_statFields = new List<StatField>();
			 
			CreateAttributeFields();
			CreateStatFields();

			foreach (PlayerClassTab pct in m_tabs)
			{
				pct.Clicked += HandleTabClicked;
			}
		}
		
		void Update()
		{
			// The input only opens the screen; this Update never closes it.
			if(!IsOpen && InputManager.GetButtonDown("StatsWindow"))
			{
				Open();				
			}
		}

		private void CreateAttributeFields()
		{
			XmlDocument attributes = new XmlDocument();
			// A null resolver keeps LoadXml from fetching any external DTD or entity that the text
			// refers to.
			attributes.XmlResolver = null;
			attributes.LoadXml(m_attributeData.text);
			XmlNodeList nodes = attributes.DocumentElement.SelectNodes("Attribute");
			
			foreach (XmlNode node in nodes)
			{
				// A null result from Utility.ToEnum skips the node, so no row is created for it.
				object attributeType = Utility.ToEnum(node.Attributes["type"].Value, typeof(CharacterAttributeID));

				if (attributeType == null)
				{
					continue;
				}

				// A node missing its name or tooltip makes the indexer return null and .Value
				// throw, which aborts the rest of Start.
				string attributeName = node.Attributes["name"].Value;
				string attributeTooltip = node.Attributes["tooltip"].Value;

				GameObject instance = Instantiate(m_attributeFieldTemplate);
				instance.SetActive(true);
				// SetParent with false keeps the clone's local transform values, so the rows lay
				// out like the template under the same parent.
				instance.transform.SetParent(m_attributeFieldTemplate.transform.parent, false);

				AttributeField af = instance.GetComponent<AttributeField>();				
				af.Initialize((CharacterAttributeID)attributeType, attributeName, attributeTooltip);
				af.ValueChanged += HandleAttributeValueChanged;
				af.ShowingTooltip += HandleShowAttributeTooltip;

				m_attributeFields.Add(af);
			}

			if (m_attributeFields.Count > 0)
			{
				HandleShowAttributeTooltip(m_attributeFields[0]);
			}
		}

		private void CreateStatFields()
		{
			XmlDocument statDocument = new XmlDocument();
			statDocument.XmlResolver = null;
			statDocument.LoadXml(m_statData.text);
			XmlNodeList nodes = statDocument.DocumentElement.SelectNodes("Stat");
			
			foreach (XmlNode node in nodes)
			{
				object statType = Utility.ToEnum(node.Attributes["type"].Value, typeof(CharacterStatID));
				
				if(statType == null)
				{
					continue;
				}

				string statName = node.Attributes["name"].Value;
				// The value attribute becomes the field's value format, so damage-range stats need
				// both {0} and {1} in it.
				string statValue = node.Attributes["value"].Value;
				string statTooltip = node.Attributes["tooltip"].Value;
				
				GameObject instance = Instantiate(m_statFieldTemplate);
				instance.SetActive(true);
				instance.transform.SetParent(m_statFieldTemplate.transform.parent, false);
				
				StatField sf = instance.GetComponent<StatField>();
				sf.Initialize((CharacterStatID)statType, statName, statValue, statTooltip);
				
				m_statFields.Add(sf);
			}
		}

		/// <summary>
		/// Tabs for locked classes are made non-interactable. SaveState runs on every entry, after
		/// the current class is shown, so the snapshot holds the state at the moment the screen
		/// opened.
		/// </summary>
		public override void OnEnter()
		{
			base.OnEnter();

			TimeManager.Pause();
			
			foreach (PlayerClassTab pct in m_tabs)
			{
				pct.Interactable = m_classManager.IsPlayerClassUnlocked(pct.Content);
			}

			ShowPlayerClassStats(m_classManager.CurrentClass);
			ShowGlobalPlayerStats();

			UIInterface.Instance.HideLevelUpPrompt();
			SaveState();
		}

		void SaveState()
		{
			warriorSavedAttributePoints = m_classManager.Warrior.AttributePoints;
			// Stores the result of Copy() rather than the live Attributes reference; RevertState
			// later assigns it back.
			warriorSavedCharacterAttributes = m_classManager.Warrior.Attributes.Copy();
			rangerSavedAttributePoints = m_classManager.Ranger.AttributePoints;
			rangerSavedCharacterAttributes = m_classManager.Ranger.Attributes.Copy();
			mageSavedAttributePoints = m_classManager.Mage.AttributePoints;
			mageSavedCharacterAttributes = m_classManager.Mage.Attributes.Copy();
		}

		/// <summary>
		/// Restores every class's points and attributes from the snapshot taken on entry, hides the
		/// confirmation window and closes.
		/// </summary>
		public void RevertState()
		{
			m_classManager.Warrior.AttributePoints = warriorSavedAttributePoints;
			m_classManager.Warrior.Attributes = warriorSavedCharacterAttributes;
			m_classManager.Ranger.AttributePoints = rangerSavedAttributePoints;
			m_classManager.Ranger.Attributes = rangerSavedCharacterAttributes;
			m_classManager.Mage.AttributePoints = mageSavedAttributePoints;
			m_classManager.Mage.Attributes = mageSavedCharacterAttributes;
			ConfirmationWindow.SetActive(false);
			Close();
		}

		public void ShowConfirmation()
		{
			// Only the point counts are compared. Spending 2 of a mage's 5 points leaves 3, which
			// differs from the saved 5, so the confirmation opens instead of the screen closing.
			if (mageSavedAttributePoints != m_classManager.Mage.AttributePoints 
				|| rangerSavedAttributePoints != m_classManager.Ranger.AttributePoints 
				|| warriorSavedAttributePoints != m_classManager.Warrior.AttributePoints)
			{
				ConfirmationWindow.SetActive(true);
			}
			else
			{
				Close();
			}
		}

		/// <summary>
		/// Keeps the current edits; the snapshot is simply overwritten on the next OnEnter.
		/// </summary>
		public void ConfirmState() 
		{
			ConfirmationWindow.SetActive(false);
			Close();
		}

		public override void OnExit()
		{
			base.OnExit();
			// Balances the TimeManager.Pause call in OnEnter.
			TimeManager.UnPause();
		}

		public void Open()
		{
			// The IsOpen check prevents pushing this state twice, and Close guards PopState the
			// same way.
			if(!IsOpen)
			{
				m_menuStateMachine.PushState(ID);
			}
		}

		public void Close()
		{
			if(IsOpen)
			{
				m_menuStateMachine.PopState();
			}
		}

		public void ShowNextPlayerClassStats()
		{
			// GetNextPlayerClass returns null when no other class is unlocked, and the display
			// then stays on the current class.
			PlayerClassType? nextPlayerClass = GetNextPlayerClass(m_playerClass.Type);
			if(nextPlayerClass.HasValue)
			{
				ShowPlayerClassStats(m_classManager.GetPlayerClass(nextPlayerClass.Value));
			}
		}

		public void ShowPreviousPlayerClassStats()
		{
			PlayerClassType? previousPlayerClass = GetPreviousPlayerClass(m_playerClass.Type);
			if(previousPlayerClass.HasValue)
			{
				ShowPlayerClassStats(m_classManager.GetPlayerClass(previousPlayerClass.Value));
			}			
		}

		private void ShowPlayerClassStats(PlayerClass playerClass)
		{
			m_playerClass = playerClass;
			m_attributePoints.text = m_playerClass.AttributePoints.ToString();
			// A normalized position of 1 scrolls the stat list back to its top whenever the class
			// changes.
			m_statsScrollRect.verticalNormalizedPosition = 1.0f;
			m_classIcon.sprite = playerClass.Icon;

			foreach (AttributeField af in m_attributeFields)
			{
				// Every attribute row, stat row and tab is told about the new class, so the stat
				// texts are refreshed from its Stats immediately.
				af.OnPlayerClassChanged(m_playerClass);
			}
			
			foreach (StatField sf in m_statFields)
			{
				sf.OnPlayerClassChanged(m_playerClass);
			}

			foreach (PlayerClassTab t in m_tabs)
			{
				t.OnContentChanged(m_playerClass.Type);
			}
		}

		private void ShowGlobalPlayerStats()
		{
			int previousLevelExperience = m_playerCharacter.PreviousLevelExperience;
			int nextLevelExperience = m_playerCharacter.NextLevelExperience;
			// Experience is measured within the current level and clamped at zero. With a previous
			// threshold of 100, a next threshold of 300 and 150 experience, the bar fills 50/200 =
			// 0.25.
			int currentLevelExperience = Mathf.Max(m_playerCharacter.Experience - previousLevelExperience, 0);
			int levelExperience = nextLevelExperience - previousLevelExperience;

			m_level.text = string.Format("Level {0}", m_playerCharacter.Level);
			m_experiencePreviousText.text = previousLevelExperience.ToString();
			m_experienceNextText.text = nextLevelExperience.ToString();
			m_experienceBar.fillAmount = (float)currentLevelExperience / levelExperience;
		}

		private void HandleAttributeValueChanged(AttributeField attributeSlot)
		{
			// Stats are recalculated before the rows read them, because each StatField reads the
			// class's Stats when UpdateContent runs.
			m_playerClass.CalculateStats(m_playerCharacter);

			foreach (StatField sf in m_statFields)
			{
				sf.UpdateContent();
			}

			m_attributePoints.text = m_playerClass.AttributePoints.ToString();
		}

		private void HandleShowAttributeTooltip(AttributeField attributeSlot)
		{
		}

		/// <summary>
		/// Cycles Warrior, Ranger, Mage, Warrior, skipping locked classes, and never returns the
		/// current class. For example, from Warrior with Ranger locked and Mage unlocked, it
		/// returns Mage.
		/// </summary>
		private PlayerClassType? GetNextPlayerClass(PlayerClassType currentClassType)
		{
			if(currentClassType == PlayerClassType.Warrior)
			{
				if(m_classManager.IsRangerUnlocked)
				{
					return PlayerClassType.Ranger;	
				}
				else if(m_classManager.IsMageUnlocked)
				{
					return PlayerClassType.Mage;	
				}
			}
			else if(currentClassType == PlayerClassType.Ranger)
			{
				if(m_classManager.IsMageUnlocked)
				{
					return PlayerClassType.Mage;	
				}
				else if(m_classManager.IsWarriorUnlocked)
				{
					return PlayerClassType.Warrior;	
				}
			}
			else if(currentClassType == PlayerClassType.Mage)
			{
				if(m_classManager.IsWarriorUnlocked)
				{
					return PlayerClassType.Warrior;	
				}
				else if(m_classManager.IsRangerUnlocked)
				{
					return PlayerClassType.Ranger;	
				}
			}
			
			return null;
		}

		/// <summary>
		/// Walks the same cycle in reverse (Warrior, Mage, Ranger, Warrior), with the same skipping
		/// and the same null result.
		/// </summary>
		private PlayerClassType? GetPreviousPlayerClass(PlayerClassType currentClassType)
		{
			if(currentClassType == PlayerClassType.Warrior)
			{
				if(m_classManager.IsMageUnlocked)
				{
					return PlayerClassType.Mage;	
				}
				else if(m_classManager.IsRangerUnlocked)
				{
					return PlayerClassType.Ranger;	
				}
				
			}
			else if(currentClassType == PlayerClassType.Ranger)
			{
				if(m_classManager.IsWarriorUnlocked)
				{
					return PlayerClassType.Warrior;	
				}
				else if(m_classManager.IsMageUnlocked)
				{
					return PlayerClassType.Mage;	
				}
	
			}
			else if(currentClassType == PlayerClassType.Mage)
			{
				if(m_classManager.IsRangerUnlocked)
				{
					return PlayerClassType.Ranger;	
				}
				else if(m_classManager.IsWarriorUnlocked)
				{
					return PlayerClassType.Warrior;	
				}
			}
			
			return null;
		}

		private void HandleTabClicked(PlayerClassTab tab)
		{
			ShowPlayerClassStats(m_classManager.GetPlayerClass(tab.Content));
		}
	}
}
