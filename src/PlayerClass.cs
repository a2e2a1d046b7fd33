using System.Collections.Generic;
using System.Reflection;
using Beldavik.Customization;
using Beldavik.Saving;
using UMA;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// One of the player's three classes: its own stats, health and energy (kept within 0 and the
/// maximum), buffs, attribute points and attributes, worn items with their models, skills, avatar
/// model with its motion controller, and mount. The PlayerClassManager owns the three and makes
/// one of them current; PlayerCharacter then reads and changes the current one.
/// </summary>
[System.Serializable]
public class PlayerClass
{
    // Stats every attribute point adds (see CalculateStats).
    private const int ATTACK_POWER_PER_STRENGTH     = 1;
    private const int CRITICAL_CHANCE_PER_DEXTERITY = 1;
    private const int SPELL_POWER_PER_INTELLIGENCE  = 1;
    private const int MAX_HEALTH_PER_VITALITY       = 10;
    private const int MAX_ENERGY_PER_WISDOM         = 5;

    #region Events

    public event UnityAction<PlayerClass> HealthChanged;
    public event UnityAction<PlayerClass> EnergyChanged;
    public event UnityAction<PlayerClass> BuffsChanged;

    #endregion

    #region Fields

    [SerializeField] private Sprite m_icon;
    /// <summary>
    /// Stats at level 1 with no attributes and nothing worn.
    /// </summary>
    [SerializeField] private CharacterStats m_baseStats;
    [SerializeField] private int m_maxHealthPerLevel;
    [SerializeField] private int m_maxEnergyPerLevel;
    [SerializeField] private CharacterAttributes m_attributes;
    [SerializeField] private int m_attributePoints;
    [SerializeField, Range(0, 100)] private int m_maxDamageReduction = 80;
    [SerializeField, Range(0, 100)] private int m_chanceForRandomBlock;

    /// <summary>
    /// Items worn at the start, as ItemDatabase IDs (-1 for none; a missing weapon is the empty
    /// hand).
    /// </summary>
    [SerializeField] private int m_weaponItemID = ItemDatabase.FistsItemID;
    [SerializeField] private int m_quickSwapWeaponItemID = -1;
    [SerializeField] private int m_shieldItemID = -1;

    /// <summary>
    /// The class's avatar prefab: CreateModel puts an instance under the player. Its root carries
    /// the class's PlayerMotionController, its AvatarPrefabSettings name the sockets, and the
    /// transform named m_defaultAimTransformName is what the aim IK aims with when the weapon has
    /// no aim transform of its own.
    /// </summary>
    [SerializeField] private GameObject m_modelPrefab;
    [SerializeField] private string m_defaultAimTransformName;

    public Vector3 defaultAimAxis;
    public PlayerMount mount;
    public Skill[] skills;
    public CombatProjectile quiverProjectile;
    public CombatProjectile weaponProjectile;
    public CombatProjectile overrideProjectile;

    [System.NonSerialized] public GameObject model;
    [System.NonSerialized] public PlayerMotionController controller;
    [System.NonSerialized] public AvatarPrefabSettings avatarProperties;
    [System.NonSerialized] public UMADynamicAvatar umaDynamicAvatar;
    [System.NonSerialized] public Transform defaultAimTransform;
    [System.NonSerialized] public EquipableItem weapon;
    [System.NonSerialized] public EquipableItem quickSwapWeapon;
    [System.NonSerialized] public EquipableItem shield;
    [System.NonSerialized] public List<Transform> weaponModels = new List<Transform>();
    [System.NonSerialized] public Transform shieldModel;
    [System.NonSerialized] public Skill castingSkill;
    [System.NonSerialized] public SkillInstance castingSkillInstance;

    private PlayerClassType m_type;
    private CharacterStats m_stats;
    private PlayerCharacter m_character;
    private int m_health;
    private int m_energy;
    private List<Buff> m_buffs = new List<Buff>();

    #endregion

    #region Properties

    public PlayerClassType Type
    {
        get { return m_type; }
        set { m_type = value; }
    }

    public Sprite Icon { get { return m_icon; } }

    /// <summary>
    /// The class's current stats: base, level, attributes, worn items and buffs.
    /// </summary>
    public ICharacterStats Stats
    {
        get
        {
            if (m_stats == null)
                CalculateStats(null);
            return m_stats;
        }
    }

    public int Health
    {
        get { return m_health; }
        set
        {
            value = Mathf.Clamp(value, 0, Stats.MaxHealth);
            if (value != m_health)
            {
                m_health = value;
                if (HealthChanged != null)
                    HealthChanged(this);
            }
        }
    }

    public int Energy
    {
        get { return m_energy; }
        set
        {
            value = Mathf.Clamp(value, 0, Stats.MaxEnergy);
            if (value != m_energy)
            {
                m_energy = value;
                if (EnergyChanged != null)
                    EnergyChanged(this);
            }
        }
    }

    public int MaxDamageReduction { get { return m_maxDamageReduction; } }

    /// <summary>
    /// Percent chance that a hit is blocked without the player blocking.
    /// </summary>
    public int ChanceForRandomBlock { get { return m_chanceForRandomBlock; } }

    public int AttributePoints
    {
        get { return m_attributePoints; }
        set { m_attributePoints = Mathf.Max(value, 0); }
    }

    public CharacterAttributes Attributes
    {
        get
        {
            if (m_attributes == null)
                m_attributes = new CharacterAttributes();
            return m_attributes;
        }
        set { m_attributes = value; CalculateStats(m_character); }
    }

    public int BuffCount { get { return m_buffs.Count; } }

    public int WeaponItemID { get { return weapon != null ? weapon.id : m_weaponItemID; } }
    public int QuickSwapWeaponItemID { get { return quickSwapWeapon != null ? quickSwapWeapon.id : m_quickSwapWeaponItemID; } }
    public int ShieldItemID { get { return shield != null ? shield.id : m_shieldItemID; } }

    #endregion

    #region Stats

    /// <summary>
    /// Rebuilds the stats from the base stats, the character's level, the attributes and the worn
    /// items, then applies the running buffs again; health and energy are kept within the new
    /// maximums.
    /// </summary>
    public void CalculateStats(PlayerCharacter character)
    {
        m_character = character;
        int levelsGained = character != null ? Mathf.Max(character.Level - 1, 0) : 0;
        var stats = new CharacterStats();

        if (m_baseStats != null)
            AddStats(stats, m_baseStats);
        if (weapon != null && weapon.stats != null)
            AddStats(stats, weapon.stats);
        if (shield != null && shield.stats != null)
            AddStats(stats, shield.stats);

        CharacterAttributes attributes = Attributes;
        stats.AttackPower    += attributes.GetAttribute(CharacterAttributeID.Strength) * ATTACK_POWER_PER_STRENGTH;
        stats.CriticalChance += attributes.GetAttribute(CharacterAttributeID.Dexterity) * CRITICAL_CHANCE_PER_DEXTERITY;
        stats.SpellPower     += attributes.GetAttribute(CharacterAttributeID.Intelligence) * SPELL_POWER_PER_INTELLIGENCE;
        stats.MaxHealth      += attributes.GetAttribute(CharacterAttributeID.Vitality) * MAX_HEALTH_PER_VITALITY
                                + levelsGained * m_maxHealthPerLevel;
        stats.MaxEnergy      += attributes.GetAttribute(CharacterAttributeID.Wisdom) * MAX_ENERGY_PER_WISDOM
                                + levelsGained * m_maxEnergyPerLevel;

        m_stats = stats;

        foreach (Buff buff in m_buffs)
            buff.Apply(m_stats);

        Health = m_health;
        Energy = m_energy;
    }

    /// <summary>
    /// Adds every stat of the source to the target (damage ranges bound by bound).
    /// </summary>
    private static void AddStats(CharacterStats target, CharacterStats source)
    {
        foreach (PropertyInfo property in typeof(CharacterStats).GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (!property.CanRead || !property.CanWrite)
                continue;

            object a = property.GetValue(target);
            object b = property.GetValue(source);

            if (property.PropertyType == typeof(int))
                property.SetValue(target, (int)a + (int)b);
            else if (property.PropertyType == typeof(float))
                property.SetValue(target, (float)a + (float)b);
            else if (property.PropertyType == typeof(DamageRange))
            {
                DamageRange x = (DamageRange)a, y = (DamageRange)b;
                property.SetValue(target, new DamageRange { min = x.min + y.min, max = x.max + y.max });
            }
        }
    }

    #endregion

    #region Buffs

    public void AddBuff(Buff buff)
    {
        // The stats are built before the buff joins the list, so it is applied once.
        var stats = (CharacterStats)Stats;
        m_buffs.Add(buff);
        buff.Apply(stats);
        RaiseBuffsChangedEvent();
    }

    public void RemoveBuff(Buff buff)
    {
        if (m_buffs.Remove(buff))
        {
            buff.Remove((CharacterStats)Stats);
            RaiseBuffsChangedEvent();
        }
    }

    public void RemoveBuff(int index)
    {
        RemoveBuff(m_buffs[index]);
    }

    public Buff GetBuff(int index)
    {
        return m_buffs[index];
    }

    /// <summary>
    /// Counts one frame on every buff and removes those that ran out.
    /// </summary>
    public void UpdateBuffs()
    {
        for (int i = m_buffs.Count - 1; i >= 0; i--)
        {
            if (m_buffs[i].Update())
                RemoveBuff(i);
        }
    }

    private void RaiseBuffsChangedEvent()
    {
        if (BuffsChanged != null)
            BuffsChanged(this);
    }

    #endregion

    #region Models and sockets

    /// <summary>
    /// Puts an instance of the model prefab under the player (its components wake at once),
    /// finds the controller, sockets, avatar and default aim transform on it, and builds the avatar
    /// from the class's saved look when the scene has an AvatarGeneratorContext.
    /// </summary>
    public void CreateModel(Transform player)
    {
        if (m_modelPrefab == null)
        {
            Debug.LogError("The " + m_type + " class has no model prefab");
            return;
        }

        model = Object.Instantiate(m_modelPrefab, player, false);
        controller = model.GetComponent<PlayerMotionController>();
        avatarProperties = model.GetComponentInChildren<AvatarPrefabSettings>();
        umaDynamicAvatar = model.GetComponentInChildren<UMADynamicAvatar>();
        defaultAimTransform = string.IsNullOrEmpty(m_defaultAimTransformName) ? null : FindInHierarchy(model.transform, m_defaultAimTransformName);

        AvatarGeneratorContext context = AvatarGeneratorContext.GetInstance();
        if (context != null)
            model.AddComponent<RuntimeAvatarGenerator>().GenerateAvatar(umaDynamicAvatar, CreateAvatarRecipe(context));
    }

    /// <summary>
    /// The recipe of the look saved for this class at character creation: its gender's template with
    /// the saved proportions, body, face, eyebrows, markings, hair and beard. With no saved look, the
    /// male template's default look.
    /// </summary>
    private AvatarRecipe CreateAvatarRecipe(AvatarGeneratorContext context)
    {
        CustomizationSaveData saved = null;
        if (SaveSystem.Session.playerStorage != null)
            SaveSystem.Session.playerStorage.customizations.TryGetValue(m_type, out saved);
        PlayerCustomization look = saved != null ? new PlayerCustomization(saved) : new PlayerCustomization();

        var recipe = ScriptableObject.CreateInstance<AvatarRecipe>();
        recipe.avatarTemplate = context.GetAvatarTemplate(saved != null ? saved.gender : PlayerGender.Male);
        UMADnaHumanoid dna = recipe.humanoidDNA;
        for (int i = 0; i < dna.Count; i++)
            dna.SetValue(i, recipe.avatarTemplate.dna.humanoidDNA.GetValue(i));
        if (saved != null)
        {
            dna.breastSize = look.breastSize;
            dna.upperWeight = look.upperWeight;
            dna.lowerWeight = look.lowerWeight;
            dna.waist = look.waist;
            dna.noseSize = look.noseSize;
            dna.noseInclination = look.noseInclination;
            dna.jawsSize = look.jawSize;
            dna.mouthSize = look.mouthSize;
            dna.height = look.height;
        }

        // The generator reads the body type unchecked, so with none the recipe's empty one stays (the
        // template's skin shows); no face, eyebrow or marking overlay keeps the template's own.
        if (look.bodyType != null)
            recipe.bodyType = look.bodyType[0];
        recipe.faceType = FirstOverlay(look.faceType);
        recipe.eyebrows = FirstOverlay(look.eyebrows);
        recipe.faceMarkings = FirstOverlay(look.faceMarkings);
        recipe.hair = new AvatarHair { hairSlot = look.hairSlot, hairOverlay = FirstOverlay(look.hairOverlay), stubbleSlot = look.hairStubbleSlot, stubbleOverlay = FirstOverlay(look.hairStubbleOverlay) };
        recipe.beard = new AvatarHair { hairSlot = look.beardSlot, hairOverlay = FirstOverlay(look.beardOverlay), stubbleSlot = look.beardStubbleSlot, stubbleOverlay = FirstOverlay(look.beardStubbleOverlay) };
        return recipe;
    }

    private static AvatarOverlay FirstOverlay(AvatarOverlay[] overlays)
    {
        return overlays != null ? overlays[0] : null;
    }

    /// <summary>
    /// The avatar's weapon socket of that name, or null when it has none.
    /// </summary>
    public Transform FindWeaponSocket(string socketName)
    {
        if (avatarProperties == null || avatarProperties.weaponSockets == null)
            return null;

        foreach (Transform socket in avatarProperties.weaponSockets)
        {
            if (socket != null && socket.name == socketName)
                return socket;
        }
        return null;
    }

    /// <summary>
    /// The transform of that name on the weapon models (what the aim IK aims with), or null.
    /// </summary>
    public Transform FindAimTransform(string transformName)
    {
        if (string.IsNullOrEmpty(transformName))
            return null;

        foreach (Transform weaponModel in weaponModels)
        {
            Transform found = FindInHierarchy(weaponModel, transformName);
            if (found != null)
                return found;
        }
        return null;
    }

    private static Transform FindInHierarchy(Transform root, string name)
    {
        if (root.name == name)
            return root;
        for (int i = 0; i < root.childCount; i++)
        {
            Transform found = FindInHierarchy(root.GetChild(i), name);
            if (found != null)
                return found;
        }
        return null;
    }

    /// <summary>
    /// Wears the items (ItemDatabase IDs, -1 for none; no weapon is the empty hand) and builds
    /// their models from Resources: one weapon model, two for a dual-wield weapon, and the
    /// shield's. The old models are destroyed; the new ones still have to be put in their sockets.
    /// </summary>
    public void Equip(int weaponItemID, int quickSwapWeaponItemID, int shieldItemID)
    {
        foreach (Transform weaponModel in weaponModels)
            if (weaponModel != null) Object.Destroy(weaponModel.gameObject);
        weaponModels.Clear();
        if (shieldModel != null)
            Object.Destroy(shieldModel.gameObject);
        shieldModel = null;

        m_weaponItemID = weaponItemID;
        m_quickSwapWeaponItemID = quickSwapWeaponItemID;
        m_shieldItemID = shieldItemID;

        weapon = ItemDatabase.GetEquipable(weaponItemID >= 0 ? weaponItemID : ItemDatabase.FistsItemID);
        quickSwapWeapon = quickSwapWeaponItemID >= 0 ? ItemDatabase.GetEquipable(quickSwapWeaponItemID) : null;
        shield = shieldItemID >= 0 ? ItemDatabase.GetEquipable(shieldItemID) : null;

        if (weapon != null)
        {
            Transform weaponModel = InstantiateModel(weapon);
            if (weaponModel != null)
            {
                weaponModels.Add(weaponModel);
                if (weapon.dualWield)
                    weaponModels.Add(InstantiateModel(weapon));
            }
        }

        if (shield != null)
            shieldModel = InstantiateModel(shield);
    }

    private Transform InstantiateModel(EquipableItem item)
    {
        if (string.IsNullOrEmpty(item.weaponModelPath))
            return null;

        GameObject prefab = Resources.Load<GameObject>(item.weaponModelPath);
        if (prefab == null)
        {
            Debug.LogError("Failed to load model for item " + item.name);
            return null;
        }

        GameObject instance = Object.Instantiate(prefab);
        if (model != null)
        {
            instance.transform.SetParent(model.transform, false);
            // The weapon and shield hit for the player that wields them.
            foreach (IAttackStatus attackStatus in instance.GetComponents<IAttackStatus>())
                attackStatus.SetAttacker(model.GetComponentInParent<Character>());
        }
        return instance.transform;
    }

    #endregion

    #region Saving

    public PlayerClassManagerSaveData.ClassData GetSaveData()
    {
        var data = new PlayerClassManagerSaveData.ClassData();
        data.health = m_health;
        data.energy = m_energy;
        data.attributePoints = m_attributePoints;
        foreach (CharacterAttributeID id in System.Enum.GetValues(typeof(CharacterAttributeID)))
            data.attributes.Add(Attributes.GetAttribute(id));
        data.weaponItemID = WeaponItemID;
        data.quickSwapWeaponItemID = QuickSwapWeaponItemID;
        data.shieldItemID = ShieldItemID;
        data.buffs.AddRange(m_buffs);
        if (skills != null)
            foreach (Skill skill in skills)
                data.skillRanks.Add(skill != null ? skill.Rank : 0);
        return data;
    }

    /// <summary>
    /// Takes back saved state. Health and energy are checked against the maximums at the next
    /// CalculateStats, and the buffs are applied then; the items are worn by Equip.
    /// </summary>
    public void Load(PlayerClassManagerSaveData.ClassData data)
    {
        m_health = data.health;
        m_energy = data.energy;
        m_attributePoints = data.attributePoints;
        var attributes = new CharacterAttributes();
        System.Array ids = System.Enum.GetValues(typeof(CharacterAttributeID));
        for (int i = 0; i < ids.Length && i < data.attributes.Count; i++)
            attributes.SetAttribute((CharacterAttributeID)ids.GetValue(i), data.attributes[i]);
        m_attributes = attributes;
        m_weaponItemID = data.weaponItemID;
        m_quickSwapWeaponItemID = data.quickSwapWeaponItemID;
        m_shieldItemID = data.shieldItemID;
        m_buffs = new List<Buff>(data.buffs);
        m_stats = null;
        if (skills != null)
            for (int i = 0; i < skills.Length && i < data.skillRanks.Count; i++)
                if (skills[i] != null) skills[i].Rank = data.skillRanks[i];
    }

    #endregion
}
