/*
 * Humanoid player controller that reads global input, tracks water depth, combat state, bow IK and
 * the projectile held in hand, and forwards most events to the current class's controller. Update
 * runs quickload and the water check on every frame. Class switching, interaction, horse summoning
 * and quicksave run only while the player is controllable and the game is not paused. The water
 * enter and exit callbacks set the volume that CheckWaterLevel tests against. Projectiles follow a
 * sequence: OnInstantiateProjectile spawns one into the secondary hand socket, Hide and Show
 * toggle it, and OnFireProjectile fires it at the end of the frame toward the aim controller's
 * target, or spawns a fresh one when none is held.
 */
using UnityEngine;
using System.Collections;
using Beldavik.Saving;
using TeamUtility.IO;

public class PlayerHumanoidController : PlayerController
{
    PlayerAimController m_aimController;
    PooledProjectile m_projectileInstance;
    PlayerBreathController m_breathController;

    WaterVolume m_waterVolume;
    BowIK m_bowIK;

    /// <summary>
    /// Set true only by OnPlayerEnterCombat; cleared in Awake and OnPlayerExitCombat.
    /// </summary>
    bool m_isInCombat;
    /// <summary>
    /// Remembers which side of the swim thresholds the player is on, so CheckWaterLevel raises
    /// enter and exit once per crossing.
    /// </summary>
    bool m_isInDeepWater;
    bool m_isInCombatStance;

    public override bool CanRideHorse
    {
        get { return !IsSwimming; /* For now, can't ride horses in water */ }
    }

    public override bool IsControllable
    {
        get;
        protected set;
    }

    public override bool IsInCombat
    {
        get { return m_isInCombat; }
    }

    public override WaterVolume WaterVolume
    {
        get { return m_waterVolume; }
    }

    public override bool IsInCombatStance
    {
        get { return m_isInCombatStance; }
        set { m_isInCombatStance = value; }
    }

    public override bool IsAutoAiming
    {
        get { return CurrentClass.controller.IsAutoAiming; }
    }

    public override bool CanGameBeSaved
    {
        get { return base.CanGameBeSaved && CurrentClass.controller.CanGameBeSaved; }
    }

    public override bool IsRiding
    {
        // Reports false when there is no class or class controller, instead of dereferencing null.
        get { return CurrentClass != null && CurrentClass.controller != null ? CurrentClass.controller.State == PlayerState.HorseRiding : false;}
    }

    public override bool IsSwimming
    {
        get { return CurrentClass != null && CurrentClass.controller != null ? CurrentClass.controller.State == PlayerState.Swimming : false; }
    }

    public override bool HasArrowInHand
    {
        get { return m_projectileInstance != null; }
    }

    public override bool IsProjectileVisible
    {
        // A held projectile can be hidden by OnHideProjectile, in which case HasArrowInHand is
        // still true but this is false.
        get { return m_projectileInstance != null ? m_projectileInstance.gameObject.activeSelf : false; }
    }

    protected override void Awake()
    {
        base.Awake();
        m_isInCombat = false;
        m_aimController = GetComponent<PlayerAimController>();
        m_breathController = GetComponent<PlayerBreathController>();
    }

    void Update()
    {
        // Sits before the controllable and pause check, so quickload works even while control is
        // disabled or time is paused.
        if (InputManager.GetButtonDown("Quickload"))
        {
            SaveSystem.QuickLoad();
        }

        CheckWaterLevel();

        if (IsControllable && !TimeManager.IsPaused)
        {
            // Each class key switches class, then deactivates that class's casting skill instance
            // if one exists.
            if (InputManager.GetButtonDown("Class_Warrior"))
            {
                ClassManager.ChangeClass(PlayerClassType.Warrior);
                PlayerClassManager classManager = GetComponent<PlayerClassManager>();
                if (classManager.GetPlayerClass(PlayerClassType.Warrior).castingSkillInstance != null)
                {
                    classManager.GetPlayerClass(PlayerClassType.Warrior).castingSkillInstance.IsActive = false;
                }
            }
            if (InputManager.GetButtonDown("Class_Ranger"))
            {
                ClassManager.ChangeClass(PlayerClassType.Ranger);
                PlayerClassManager classManager = GetComponent<PlayerClassManager>();
                if (classManager.GetPlayerClass(PlayerClassType.Ranger).castingSkillInstance != null)
                {
                    classManager.GetPlayerClass(PlayerClassType.Ranger).castingSkillInstance.IsActive = false;
                }
            }
            if (InputManager.GetButtonDown("Class_Mage"))
            {
                ClassManager.ChangeClass(PlayerClassType.Mage);
                PlayerClassManager classManager = GetComponent<PlayerClassManager>();
                if (classManager.GetPlayerClass(PlayerClassType.Mage).castingSkillInstance != null)
                {
                    classManager.GetPlayerClass(PlayerClassType.Mage).castingSkillInstance.IsActive = false;
                }
            }
            if (InputManager.GetButtonDown("CycleClass"))
            {
                // Same as the class keys, but the skill is cleared on whichever class becomes
                // current after cycling.
                ClassManager.CycleClass();
                PlayerClassManager classManager = GetComponent<PlayerClassManager>();
                if (classManager.CurrentClass.castingSkillInstance != null)
                {
                    classManager.CurrentClass.castingSkillInstance.IsActive = false;
                }
            }
            if (InputManager.GetButtonDown("Interact") && InteractionTarget != null)
            {
                InteractionTarget.Interact();
            }
            if (InputManager.GetButtonDown("SummonHorse") && CurrentClass.mount != null)
            {
                SummonHorse();
            }
            if (InputManager.GetButtonDown("Quicksave"))
            {
                // CanGameBeSaved needs both the base controller and the class controller to allow
                // saving; otherwise the request is only logged.
                if (CanGameBeSaved)
                {
                    SaveSystem.QuickSave();
                }
                else
                {
                    Debug.LogError("Can't save the game right now!");
                }
            }
        }
    }

    /// <summary>
    /// Two thresholds give hysteresis. Example: water level 10, start depth 1.5, stop depth 1.0.
    /// Swimming begins when the player's y is at or below 8.5 and ends when it is at or above 9.0,
    /// so between 8.5 and 9.0 the state does not flip each frame.
    /// </summary>
    void CheckWaterLevel()
    {
        // If we're not near water then don't bother doing these checks.
        if (m_waterVolume == null)
        {
            return;
        }

        if (m_isInDeepWater)
        {
            if (transform.position.y >= m_waterVolume.WaterLevel - CurrentClass.controller.StopSwimDepth)
            {
                m_isInDeepWater = false;
                CurrentClass.controller.OnDeepWaterExit(m_waterVolume);
            }
        }
        else if (transform.position.y <= m_waterVolume.WaterLevel - CurrentClass.controller.StartSwimDepth)
        {
            m_isInDeepWater = true;
            CurrentClass.controller.OnDeepWaterEnter(m_waterVolume);
        }
    }

    void SummonHorse()
    {
        // Does nothing while riding; otherwise requests the mount prefab and broadcasts
        // OnHorseSummoned to this GameObject's components, with no error if none handles it.
        if (!IsRiding)
        {
            HorseManager.SummonHorse(CurrentClass.mount.mountPrefabPath);
            SendMessage("OnHorseSummoned", SendMessageOptions.DontRequireReceiver);
        }
    }

    public override void SetGravityEnabled(bool enabled)
    {
        // Irregardless of class, allow custom motion controllers for gravity
        ClassManager.ForEachClass((cl) =>
        {
            PlayerMotionController motionController = cl.model.GetComponent<PlayerMotionController>();
            motionController.SetGravityEnabled(enabled);
        });
    }

    public override void OnBeginTouchPlatformMountAnchor(PlatformMountAnchor anchor)
    {
        CurrentClass.controller.OnBeginTouchPlatformMountAnchor(anchor);
    }

    public override void OnEndTouchPlatformMountAnchor(PlatformMountAnchor anchor)
    {
        CurrentClass.controller.OnEndTouchPlatformMountAnchor(anchor);
    }

    public override void OnWaterVolumeEnter(WaterVolume volume) 
    {
        // Only the first volume entered is recorded; a second volume entered meanwhile is ignored.
        if (m_waterVolume == null)
        {
            m_waterVolume = volume;
            SendMessage("OnCharacterEnterWater", SendMessageOptions.DontRequireReceiver);

            // A splash is signalled when the player enters the water airborne or diving.
            if (!CurrentClass.controller.IsGrounded || CurrentClass.controller.IsDiving)
            {
                SendMessage("OnPlayerDiveSplash", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public override void OnWaterVolumeExit(WaterVolume volume)
    {
        // Only the stored volume clears the state, so leaving an ignored overlapping volume has no
        // effect.
        if (m_waterVolume == volume)
        {
            SendMessage("OnCharacterExitWater", SendMessageOptions.DontRequireReceiver);
            m_waterVolume = null;
        }
    }

    public override void MountHorse(HorseController horseController)
    {
        CurrentClass.controller.OnMountHorse(horseController);
    }

    public override void OnForceMountHorse(HorseController horseController)
    {
        CurrentClass.controller.OnForceMountHorse(horseController);
    }

    public override void SetControllable(bool controllable)
    {
        IsControllable = controllable;

        // When control is removed, the mobile input adapter's motion and mouse state are reset.
        if (!controllable)
        {
            MobileInputAdapter.ResetMotionInput();
            MobileInputAdapter.ResetMouseMotion();
        }
    }

    public override void OnAttackStart(string clipID)
    {
        if (CombatController.CurrentTarget != null)
        {
            // The target receives the clip ID; on a humanoid player,
            // OnSynchroniseWithOpponentAttack below passes it on to the class controller.
            CombatController.CurrentTarget.SendMessage("OnSynchroniseWithOpponentAttack", clipID, SendMessageOptions.DontRequireReceiver);
        }
    }

    public override void OnSynchroniseWithOpponentAttack(string clipID)
    {
        CurrentClass.controller.OnSynchroniseWithOpponentAttack(clipID);
    }

    protected override void OnPlayerDeath()
    {
        base.OnPlayerDeath();
        // Releases a drawn bow string before the class controller handles the death.
        if (m_bowIK != null)
        {
            m_bowIK.Release();
        }

        CurrentClass.controller.OnDeath();
    }

    public void OnHitByAttack(AttackHitInfo hitInfo)
    {
        CurrentClass.controller.OnHitByAttack(hitInfo);
    }

    public override void OnPlayerClassChanged()
    {
        base.OnPlayerClassChanged();

        // The previous bow snaps back and its reference is dropped before the new class's bow is
        // looked up.
        if (m_bowIK != null)
        {
            m_bowIK.SnapBack();
            m_bowIK = null;
        }

        // BowIK is only read from the first weapon model, and only when the weapon is a bow.
        if(CurrentClass.weapon != null && CurrentClass.weapon.type == EquipableType.Bow && CurrentClass.weaponModels.Count > 0)
        {
            m_bowIK = CurrentClass.weaponModels[0].GetComponent<BowIK>();
        }

        CurrentClass.controller.OnPlayerClassChanged();
    }

    public override void OnClassWeaponChanged(PlayerClass playerClass)
    {
        // Check if any shields need swapping over
        if (IsInCombatStance)
        {
            // If this is the current class and it's in the middle of swapping its weapons then don't move its shield around as this will get handled after the weapon swap regardless
            if (playerClass != CurrentClass || !playerClass.controller.IsSwappingWeapons)
            {
                // If the new weapon is single hand, then we want the shield to go into the hand with the offhand, else put it away
                if (playerClass.shield != null)
                {
                    if (playerClass.weapon == null
                        || !playerClass.weapon.IsMeleeWeapon
                        || playerClass.weapon.dualWield
                        || playerClass.weapon.twoHanded)
                    {
                        MoveShieldModelInMountSlot(playerClass);
                    }
                    else
                    {
                        MoveShieldModelInHandSlot(playerClass);
                    }
                }

                // Cancel a shot bow in progress
                if (playerClass == CurrentClass)
                {
                    // A projectile held by the current class is expired when its weapon changes in
                    // combat stance.
                    OnCancelProjectile();
                }
            }
        }
        else
        {
            MoveShieldModelInMountSlot(playerClass);
        }

        // Refreshes the bow IK reference by class type; unlike OnPlayerClassChanged, this does not
        // snap the old bow back.
        if (playerClass.Type == CurrentClass.Type)
        {
            m_bowIK = null;
            if (CurrentClass.weapon != null && CurrentClass.weapon.type == EquipableType.Bow && CurrentClass.weaponModels.Count > 0)
            {
                m_bowIK = CurrentClass.weaponModels[0].GetComponent<BowIK>();
            }
        }
       
        playerClass.controller.OnClassWeaponChanged(playerClass.weapon);
    }

    public void OnPlayerEnterCombat()
    {
        m_isInCombat = true;

        CurrentClass.controller.OnEnterCombat();
    }

    public override void OnPlayerExitCombat()
    {
        base.OnPlayerExitCombat();
        m_isInCombat = false;
        CurrentClass.controller.OnExitCombat();
    }

    public override void OnInstantiateProjectile()
    {
        // Holds at most one projectile; repeat calls do nothing until it is fired or cancelled.
        if (m_projectileInstance != null)
        {
            return;
        }

        // If we have a bow, a staff or a spellbook, put the projectile in the projectile slot instead of the weapon socket
        PooledProjectile projectile = null;
        bool isBow = CurrentClass.weapon.type == EquipableType.Bow;
        bool isPassiveMageWeapon = (CurrentClass.weapon.type == EquipableType.Staff || CurrentClass.weapon.type == EquipableType.SpellBook) && CurrentClass.weapon.isPassive;
        // Only bows, which use the quiver projectile, and passive staffs or spellbooks, which use
        // the weapon projectile, put a projectile in the hand; other weapons leave the hand empty.
        if (isBow || isPassiveMageWeapon)
        {
            CombatProjectile projectileModifier = isBow ? CurrentClass.quiverProjectile : CurrentClass.weaponProjectile;
            projectile = projectileModifier != null ? projectileModifier.Spawn() : null;
        }

        if (projectile != null)
        {
            Transform projectileSocket = CurrentClass.FindWeaponSocket(CurrentClass.weapon.secondaryHandSocket.name);
            m_projectileInstance = projectile;
            // Parents with the world pose kept, then overwrites the local pose with the socket's
            // offsets, so the final placement is relative to the socket; the rotation offset is in
            // Euler degrees.
            m_projectileInstance.transform.SetParent(projectileSocket, true);
            m_projectileInstance.transform.localPosition = CurrentClass.weapon.secondaryHandSocket.positionOffset;
            m_projectileInstance.transform.localRotation = Quaternion.Euler(CurrentClass.weapon.secondaryHandSocket.rotationOffset);
        }
    }

    public override void OnFireProjectile()
    {
        // The coroutine delays firing to the end of the frame, so the aim target and sockets are
        // read as they stand after this frame's updates.
        StartCoroutine(OnFireProjectileInternal());
    }

    public override void OnCancelProjectile()
    {
        if (m_projectileInstance != null)
        {
            // Clearing the reference makes HasArrowInHand false and lets a new projectile be
            // instantiated.
            m_projectileInstance.Expire();
            m_projectileInstance = null;
        }
    }

    public override void OnHideProjectile()
    {
        if (m_projectileInstance != null)
        {
            m_projectileInstance.gameObject.SetActive(false);
        }
    }

    public override void OnShowProjectile()
    {
        if (m_projectileInstance != null)
        {
            m_projectileInstance.gameObject.SetActive(true);
        }
    }

    public void OnDrawBowStringBegin()
    {
        // Unity's object truth test also treats a destroyed BowIK as absent.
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

    public override void OnAcknowledgeJumpDive()
    {
        CurrentClass.controller.OnAcknowledgeJumpDive();
    }

    public override PlayerSwimmingSaveData GetSwimmingSaveData()
    {
        // When the class controller returns null, null is returned and no air supply is added.
        PlayerSwimmingSaveData saveData = CurrentClass.controller.GetSwimmingSaveData();
        if (saveData != null)
        {
            saveData.airSupply = m_breathController.GetAirSupply();
        }

        return saveData;
    }

    public override void OnRestoreSwimState(PlayerSwimmingSaveData saveData)
    {
        CurrentClass.controller.OnRestoreSwimState(saveData);
        m_breathController.SetAirSupply(saveData.airSupply);
    }

    /// <summary>
    /// The first branch covers bows and passive mage weapons: the held projectile is fired, or else
    /// the override projectile is spawned and fired. With neither, nothing fires. Other ranged
    /// weapons prefer the override projectile over the weapon projectile. Spawned shots start at
    /// the secondary socket offset, or at the player's position if that socket is not found.
    /// </summary>
    IEnumerator OnFireProjectileInternal()
    {
        yield return new WaitForEndOfFrame();

        // If we have a bow, a staff or a spellbook, use the projectile in the projectile slot instead
        bool isBow = CurrentClass.weapon.type == EquipableType.Bow;
        bool isPassiveMageWeapon = (CurrentClass.weapon.type == EquipableType.Staff || CurrentClass.weapon.type == EquipableType.SpellBook) && CurrentClass.weapon.isPassive;
        if (isBow || isPassiveMageWeapon)
        {
            if (m_projectileInstance != null)
            {
                CombatProjectile projectileModifier = isBow ? CurrentClass.quiverProjectile : CurrentClass.weaponProjectile;
                projectileModifier.Fire(m_projectileInstance, Character, null, null, m_aimController.AimTarget.position);
                RaiseProjectileFiredEvent(m_projectileInstance.gameObject);
                // Clearing the reference lets OnInstantiateProjectile spawn the next projectile.
                m_projectileInstance = null;
            }
            else if(CurrentClass.overrideProjectile != null)
            {
                // No projectile in hand, so fire the override projectile instead
                Transform projectileOrigin = CurrentClass.FindWeaponSocket(CurrentClass.weapon.secondaryHandSocket.name);
                Vector3 projectilePosition = transform.position;
                if (projectileOrigin != null)
                {
                    projectilePosition = projectileOrigin.TransformPoint(CurrentClass.weapon.secondaryHandSocket.positionOffset);
                }

                PooledProjectile projectileInstance = CurrentClass.overrideProjectile.SpawnAndFire(Character, projectilePosition, null, m_aimController.AimTarget.position);
                RaiseProjectileFiredEvent(projectileInstance.gameObject);
            }
        }
        else if (CurrentClass.weapon.IsRangedWeapon)
        {
            // If we have an override projectile, use that. Otherwise, use the weapon projectile
            CombatProjectile projectile = CurrentClass.overrideProjectile != null ? CurrentClass.overrideProjectile : CurrentClass.weaponProjectile;
            if (projectile != null)
            {
                Transform projectileOrigin = CurrentClass.FindWeaponSocket(CurrentClass.weapon.secondaryHandSocket.name);
                Vector3 projectilePosition = transform.position;
                if (projectileOrigin != null)
                {
                    projectilePosition = projectileOrigin.TransformPoint(CurrentClass.weapon.secondaryHandSocket.positionOffset);
                }

                PooledProjectile projectileInstance = projectile.SpawnAndFire(Character, projectilePosition, null, m_aimController.AimTarget.position);
                RaiseProjectileFiredEvent(projectileInstance.gameObject);
            }
        }
    }
}
