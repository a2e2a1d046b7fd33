/*
 * Equips a bow or rifle and a quiver from the item database onto a character, then drives its
 * animator and bow-string IK from animation events. With an avatar generator present, equipping
 * waits until the avatar is created so that the weapon sockets exist; otherwise it equips at once
 * with no sockets. The event methods form a cycle: an arrow is spawned into the string-hand
 * socket, optionally hidden or shown, and then either fired after the frame ends or expired on
 * cancel. m_projectileInstance holds the arrow between these steps.
 */
using UnityEngine;
using Beldavik.Customization;

namespace Beldavik.Tests
{
	public class BowIKDummy : MonoBehaviour
	{
		[SerializeField]
		private int m_weaponItemID;

		[SerializeField]
		private int m_quiverItemID;
		
		/// <summary>
		/// Inspector toggle copied each frame into the animator's IsAttacking flag.
		/// </summary>
		[SerializeField]
		private bool m_attack;

		private Animator m_animator;
		private Transform[] m_weaponSockets;
		/// <summary>
		/// Source that OnInstantiateProjectile spawns arrows from; it stays null when no quiver is
		/// equipped.
		/// </summary>
		private CombatProjectile m_arrowProjectile;
		/// <summary>
		/// The arrow currently in hand; null means none, and spawning a second arrow is blocked
		/// while it is set.
		/// </summary>
		private PooledProjectile m_projectileInstance;
		private EquipableItem m_weapon;
		private EquipableItem m_quiver;
		private Character m_character;
		private BowIK m_bowIK;
		
		void Awake()
		{
			RuntimeAvatarGenerator avatarGen = GetComponent<RuntimeAvatarGenerator>();
			if (avatarGen != null)
			{
				avatarGen.CharacterCreated += OnUMAAvatarCreated;
				avatarGen.CharacterUpdated += ()=>{
					m_animator = GetComponentInChildren<Animator>();
				};
			}
			else
			{
				// Without a generator m_weaponSockets stays null, so FindWeaponSocket finds
				// nothing and the weapon and quiver clones stay unparented where they were
				// instantiated.
				OnLoadEquipment();
			}
			// Used only when an arrow is fired, to mark this character as the attacker.
			m_character = GetComponent<Character>();
		}

		private void OnUMAAvatarCreated()
		{
			AvatarPrefabSettings avatarSettings = GetComponentInChildren<AvatarPrefabSettings>();
			m_animator = GetComponentInChildren<Animator>();
			// The sockets must be stored before equipping, because every socket lookup reads them.
			m_weaponSockets = avatarSettings.weaponSockets;
			OnLoadEquipment();
		}

		private void OnLoadEquipment()
		{
			EquipWeapon();
			EquipQuiver();
		}

		void Update()
		{
			if (m_animator != null)
			{
				// HasArrowInHand follows whether an arrow is currently held.
				m_animator.SetBool("HasArrowInHand", m_projectileInstance != null);
				m_animator.SetBool("IsAttacking", m_attack);
			}
		}

		public void OnInstantiateProjectile()
		{
			// Spawns only for a bow, with an arrow source loaded and no arrow already in hand, so
			// repeated events don't stack arrows.
			if (m_weapon.type == EquipableType.Bow
				&& m_arrowProjectile != null
				&& m_projectileInstance == null)
			{
				Transform projectileSocket = FindWeaponSocket(m_weapon.secondaryHandSocket.name);
				m_projectileInstance = m_arrowProjectile.Spawn();
				// Parented without keeping its world pose, so the offsets below are relative to
				// the string-hand socket.
				m_projectileInstance.transform.SetParent(projectileSocket, false);
				m_projectileInstance.transform.localPosition = m_weapon.secondaryHandSocket.positionOffset;
				m_projectileInstance.transform.localRotation = Quaternion.Euler(m_weapon.secondaryHandSocket.rotationOffset);
			}
		}

		public void OnFireProjectile()
		{
			StartCoroutine(OnFireProjectileInternal());
		}

		/// <summary>
		/// Clearing the reference after Expire lets the next OnInstantiateProjectile spawn a new
		/// arrow.
		/// </summary>
		public void OnCancelProjectile()
		{
			if (m_projectileInstance != null)
			{
				m_projectileInstance.Expire();
				m_projectileInstance = null;
			}
		}

		/// <summary>
		/// Hiding and showing keep the reference, so the arrow still counts as in hand.
		/// </summary>
		public void OnHideProjectile()
		{
			if (m_projectileInstance != null)
			{
				m_projectileInstance.gameObject.SetActive(false);
			}
		}

		public void OnShowProjectile()
		{
			if (m_projectileInstance != null)
			{
				m_projectileInstance.gameObject.SetActive(true);
			}
		}

		public void OnDrawBowStringBegin()
		{
			if (m_bowIK)
			{
				m_bowIK.Draw();
			}
		}

		public void OnDrawBowStringEnd()
		{
			if (m_bowIK)
			{
				m_bowIK.Release();
			}
		}

		private System.Collections.IEnumerator OnFireProjectileInternal()
		{
			// The arrow is released at the end of the frame, and one more frame passes after
			// unparenting before the attacker is set and OnFired is called.
			yield return new WaitForEndOfFrame();
			if (m_weapon.type == EquipableType.Bow && m_projectileInstance != null)
			{
				m_projectileInstance.transform.parent = null;
				yield return null;
				IAttackStatus attackStatus = m_projectileInstance.GetComponent<IAttackStatus>();
				if (attackStatus != null)
				{
					attackStatus.SetAttacker(m_character);
				}
				IProjectileController arrowController = m_projectileInstance.GetComponent<IProjectileController>();
				if (arrowController != null)
				{
					arrowController.SetAttacker(m_character);
				}
				m_projectileInstance.OnFired();
				// Clearing the reference turns HasArrowInHand off and allows the next spawn.
				m_projectileInstance = null;
			}
		}

		private void EquipWeapon()
		{
			m_weapon = ItemDatabase.GetEquipable(m_weaponItemID);
			// Only bows and rifles are equipped; any other type, or an unknown ID, leaves the
			// character unarmed and m_bowIK null.
			if (m_weapon == null || (m_weapon.type != EquipableType.Bow && m_weapon.type != EquipableType.Rifle))
			{
				return;
			}
			GameObject weaponModel = LoadItemModel(m_weapon);
			if (weaponModel != null)
			{
				Transform weaponClone = Instantiate(weaponModel).transform;
				if (m_weapon != null && weaponClone != null)
				{
					Transform weaponSocket = FindWeaponSocket(m_weapon.primaryHandSocket.name);
					if (weaponSocket != null)
					{
						weaponClone.SetParent(weaponSocket);
						weaponClone.localPosition = m_weapon.primaryHandSocket.positionOffset;
						weaponClone.localEulerAngles = m_weapon.primaryHandSocket.rotationOffset;
					}
					// BowIK is taken from the clone even when no socket was found; its goal is the
					// string-hand socket, which is null without sockets.
					m_bowIK = weaponClone.GetComponent<BowIK>();
					if (m_bowIK != null)
					{
						Transform stringSocket = FindWeaponSocket(m_weapon.secondaryHandSocket.name);
						m_bowIK.SetIKGoal(stringSocket, m_weapon.secondaryHandSocket.positionOffset, Quaternion.Euler(m_weapon.secondaryHandSocket.rotationOffset));
					}
				}
			}
		}

		private void EquipQuiver()
		{
			m_quiver = ItemDatabase.GetEquipable(m_quiverItemID);
			if (m_quiver == null || m_quiver.type != EquipableType.Quiver)
			{
				return;
			}
			GameObject quiverModel = LoadItemModel(m_quiver);
			Transform quiverClone = null;
			if (quiverModel != null)
			{
				quiverClone = Instantiate(quiverModel).transform;
			}
			if (quiverClone != null)
			{
				Transform weaponSocket = FindWeaponSocket(m_quiver.primaryHolsterSocket.name);
				if (weaponSocket != null)
				{
					quiverClone.SetParent(weaponSocket);
					quiverClone.localPosition = m_quiver.primaryHolsterSocket.positionOffset;
					quiverClone.localEulerAngles = m_quiver.primaryHolsterSocket.rotationOffset;
				}
			}
			// The arrow source is created even if the quiver model failed to load, because it
			// depends only on the projectile prefab path.
			m_arrowProjectile = CombatUtils.InstantiateProjectile(LoadItemProjectilePrefab(m_quiver));
		}

		/// <summary>
		/// Returns the prefab at the item's model path, or null after logging when the path is
		/// empty or nothing loads there.
		/// </summary>
		private GameObject LoadItemModel(EquipableItem item)
		{
			if (!string.IsNullOrEmpty(item.weaponModelPath))
			{
				GameObject prefab = Resources.Load<GameObject>(item.weaponModelPath);
				if (prefab == null)
				{
					Debug.LogError("Failed to load model for item " + item.name);
				}
				return prefab;
			}
			else
			{
				Debug.LogWarning("You did not assign a model path for the item " + item.name);
			}
			return null;
		}

		private GameObject LoadItemProjectilePrefab(EquipableItem item)
		{
			if (!string.IsNullOrEmpty(item.projectilePrefabPath))
			{
				GameObject prefab = Resources.Load<GameObject>(item.projectilePrefabPath);
				if (prefab == null)
				{
					Debug.LogError("Failed to load attack prefab for item " + item.name);
				}
				return prefab;
			}
			else if (item.type != EquipableType.Sword && item.type != EquipableType.Bow)
			{
				// Swords and bows skip this warning; in this class a bow's arrows come from its
				// quiver item.
				Debug.LogWarning("You did not assign an attack prefab path for item " + item.name);
			}
			return null;
		}

		/// <summary>
		/// Returns the first socket whose name matches exactly, or null if none does (as without an
		/// avatar generator, which leaves no sockets).
		/// </summary>
		private Transform FindWeaponSocket(string name)
		{
			if (m_weaponSockets == null)
			{
				return null;
			}
			foreach (Transform socket in m_weaponSockets)
			{
				if (socket.name == name)
				{
					return socket;
				}
			}
			return null;
		}
	}
}
