// Issue 13's part of the Main scene, as the scene file holds it: a dialogue trigger (the Dialogue System's
// SequenceTrigger) that locks the player and hides the HUD when the player walks in and unlocks them 2 seconds later;
// the quest "Hunt Wolves" (120 experience) with its counter, Variable["Wolves_Killed"] from 0 to 3, whose Lua code
// completes the quest at 3; the HUD's quest tracker and quest log window; the scene's dynamic sound groups and its
// fog switch. The Dialogue System logs at Info level, so each sequencer command shows. Needs the player and the HUD:
// call Build after HudScene.Build, before the first frame. The host's part:
//   send DialogueTrigger OnTriggerEnter Player   the player walks into the trigger
//   send WolfCounter Increment                   a wolf is killed (the counter's UnityEvent)
//   send Fog ToggleFog | EnableFog | DisableFog  the fog switch
using Beldavik.Tests;
using Beldavik.UI;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.UI;

public static class DialogueScene
{
    public static void Build()
    {
        DialogueDebug.level = DialogueDebug.DebugLevel.Info;
        QuestLog.AddQuest("Hunt Wolves", "Hunt 3 wolves", QuestState.Active);
        DialogueLua.SetQuestField("Hunt Wolves", "Experience", 120);
        DialogueLua.SetVariable("Wolves Killed", 0);

        // HudScene's HUD is a scene object rather than the instance of the player's UI prefab that the player's Start
        // makes, so the player is given it as that instance.
        UIInterface hud = UIInterface.Instance;
        Inspector.Set(PlayerController.GetInstance(), "m_uiInstance", hud.gameObject);
        var tracker = Inactive<UIQuestTracker>("QuestTracker", hud.transform);
        var list = Inactive<RectTransform>("List", tracker.transform);
        list.gameObject.SetActive(true);
        var entry = Inactive<RectTransform>("Entry", list);
        Inactive<Text>("Text", entry).gameObject.SetActive(true);
        Inspector.Set(tracker, "m_entryTemplate", entry.gameObject);
        Inspector.Set(hud, "m_questTracker", tracker);
        tracker.gameObject.SetActive(true);
        Inactive<QuestLogWindow>("QuestLog", hud.transform).gameObject.SetActive(true);

        var trigger = Inactive<SequenceTrigger>("DialogueTrigger", null);
        trigger.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        trigger.transform.position = new Vector3(5f, 0f, 0f);
        trigger.trigger = DialogueTriggerEvent.OnTriggerEnter;
        trigger.sequence = "LockPlayer(); UnlockPlayer()@2";
        trigger.gameObject.SetActive(true);

        var counter = Inactive<IncrementQuestVariable>("WolfCounter", null);
        counter.variableName = "Wolves Killed";
        counter.increment = 1;
        counter.maxValue = 3;
        counter.alert = counter.runLua = true;
        counter.alertMessageOnMax = "All wolves hunted";
        counter.debugLua = true;
        counter.luaCodeOnMax = "Quest['Hunt_Wolves'].State = 'success'";
        counter.gameObject.SetActive(true);

        // The sound group prefab (a Master Audio dynamic sound group) is an asset: it lies under an inactive root.
        var assets = Inactive<Transform>("DialogueAssets", null);
        var sounds = Inactive<Transform>("DungeonSounds", assets);
        Inactive<Transform>("Drip", sounds).gameObject.SetActive(true);
        sounds.gameObject.SetActive(true);
        var manager = Inactive<DynamicSoundGroupManager>("SoundGroups", null);
        Inspector.Set(manager, "m_dynamicSoundGroups", new[] { sounds.gameObject });
        manager.gameObject.SetActive(true);

        Inactive<ChangeFogVisibility>("Fog", null).gameObject.SetActive(true);
        Debug.Log("Dialogue ready: trigger \"" + trigger.sequence + "\", quest Hunt Wolves tracked, sound group "
            + (GameObject.Find("DungeonSounds(Clone)") != null ? "loaded" : "missing") + ", fog " + (RenderSettings.fog ? "on" : "off"));
    }

    /// <summary>A new inactive object with one component, so that its fields are set before Awake runs.</summary>
    static T Inactive<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        return typeof(T) == typeof(Transform) || typeof(T) == typeof(RectTransform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }
}
