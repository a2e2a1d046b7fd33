/*
 * Feeds on-screen touch controls into TeamUtility's InputManager by writing virtual button and
 * axis values into its "Mobile" configuration, which Start makes current. The static methods are
 * what the UI buttons call. A tap sets a button for one press, which this component's next Update
 * clears, while each Start/End pair holds a button down until the matching End call. Axis values
 * stay until they are overwritten or reset.
 */
using TeamUtility.IO;
using UnityEngine;

/// <summary>
/// Wrapper class to help sending mobile input to the game.
/// </summary>
public class MobileInputAdapter : MonoBehaviour
{
    /// <summary>
    /// These must match the configuration names set up in the InputManager, because both properties
    /// and every write compare by name.
    /// </summary>
    private const string MOBILE_INPUT_CONFIG = "Mobile";
    private const string KEYBOARD_INPUT_CONFIG = "KeyboardAndMouse";

    [SerializeField]
    private bool m_dontDestroyOnLoad = false;
    [SerializeField]
    private bool m_forceInTheEditor = false;

    public static bool IsMobileConfigurationActive
    {
        get { return InputManager.CurrentConfiguration.name == MOBILE_INPUT_CONFIG; }
    }

    public static bool IsKeyboardConfigurationActive
    {
        get { return InputManager.CurrentConfiguration.name == KEYBOARD_INPUT_CONFIG; }
    }

    private void Awake()
    {
        // Keeps this adapter alive across scene loads when the option is enabled in the inspector.
        if (m_dontDestroyOnLoad)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    private void Start()
    {
        // After this call, IsMobileConfigurationActive is true until another configuration is set.
        InputManager.SetConfiguration(MOBILE_INPUT_CONFIG);
    }

    private void Update()
    {
        // Clears every one-shot button each frame, so a press set by a UI callback lasts only
        // until this Update runs. The hold buttons JumpHold, SwimUp, Dive and AttackHold are not
        // listed here and keep their state until their End method is called.
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "CycleClass", false, false);
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "Attack", false, false);
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "Dodge", false, false);
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "SummonHorse", false, false);
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "DismountHorse", false, false);
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "HorseSpeedToggle", false, false);
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "JumpDodgeKick", false, false);
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "SheatheWeapon", false, false);
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "Interact", false, false);
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "QuickSwapWeapons", false, false);
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "Skill_0", false, false);
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "Skill_1", false, false);
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "Skill_2", false, false);
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "Skill_3", false, false);
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "Climb", false, false);
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "PauseMenu", false, false);
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "WorldMap", false, false);
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "Inventory", false, false);
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "SkillWindow", false, false);
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "QuestLog", false, false);
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "StatsWindow", false, false);
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "GemShop", false, false);
    }

    /// <summary>
    /// Takes both the smoothed value and the raw value, whereas ResetMotionInput uses the overload
    /// without a raw value.
    /// </summary>
    public static void SetHorizontal(float value, float rawValue)
    {
        InputManager.SetRemoteAxisValue(MOBILE_INPUT_CONFIG, "Horizontal", value, rawValue);
    }

    public static void SetVertical(float value, float rawValue)
    {
        InputManager.SetRemoteAxisValue(MOBILE_INPUT_CONFIG, "Vertical", value, rawValue);
    }

    public static void ResetMotionInput()
    {
        InputManager.SetRemoteAxisValue(MOBILE_INPUT_CONFIG, "Horizontal", 0f);
        InputManager.SetRemoteAxisValue(MOBILE_INPUT_CONFIG, "Vertical", 0f);
    }

    public static void SetMouseX(float value)
    {
        InputManager.SetRemoteAxisValue(MOBILE_INPUT_CONFIG, "Mouse X", value);
    }

    public static void SetMouseY(float value)
    {
        InputManager.SetRemoteAxisValue(MOBILE_INPUT_CONFIG, "Mouse Y", value);
    }

    /// <summary>
    /// Like the movement axes, the mouse axes are not cleared in Update, so a touch control has to
    /// call this when its drag ends or the last value stays.
    /// </summary>
    public static void ResetMouseMotion()
    {
        InputManager.SetRemoteAxisValue(MOBILE_INPUT_CONFIG, "Mouse X", 0);
        InputManager.SetRemoteAxisValue(MOBILE_INPUT_CONFIG, "Mouse Y", 0);
    }

    public static void CycleClass()
    {
        // One-shot press with both flags true, cleared again in Update.
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "CycleClass", true, true);
    }

    public static void Attack()
    {
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "Attack", true, true);
    }

    public static void Jump()
    {
        // Jump is sent as the JumpDodgeKick button.
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "JumpDodgeKick", true, true);
    }

    public static void Interact()
    {
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "Interact", true, true);
    }

    public static void DismountHorse()
    {
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "DismountHorse", true, true);
    }

    public static void HorseGalloping()
    {
        // Galloping is a toggle press on HorseSpeedToggle.
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "HorseSpeedToggle", true, true);
    }

    public static void Dodge()  
    {
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "Dodge", true, true);
    }

    public static void SheatheWeapon()  
    {
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "SheatheWeapon", true, true);
    }

    /// <summary>
    /// The id builds the button name: ids 0 to 3 give Skill_0 to Skill_3, which are the only skill
    /// buttons Update clears.
    /// </summary>
    public static void UseSkill(int id)
    {
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, ("Skill_" + id), true, true);
    }

    public static void SimulateInput(string buttonName)
    {
        // Presses any named button, but it is cleared only if the name is in Update's list;
        // "WorldMap" is in that list and "JumpHold" is not.
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, buttonName, true, true);
    }

    public static void StartJump()
    {
        // Held press: the second flag is false, and the button stays down until EndJump because
        // Update does not clear it.
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "JumpHold", true, false);
    }

    public static void EndJump()
    {
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "JumpHold", false, false);
    }
    public static void StartSwimUp()
    {
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "SwimUp", true, false);
    }

    public static void EndSwimUp()
    {
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "SwimUp", false, false);
    }
    public static void StartSwimDown()
    {
        // Swimming down uses the Dive button.
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "Dive", true, false);
    }

    public static void EndSwimDown()
    {
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "Dive", false, false);
    }

    public static void StartAttack()
    {
        // AttackHold is kept separate from the one-shot Attack, so AttackButton can send both a
        // tap and a hold.
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "AttackHold", true, false);
    }

    public static void EndAttack()
    {
        InputManager.SetRemoteButtonValue(MOBILE_INPUT_CONFIG, "AttackHold", false, false);
    }
}
