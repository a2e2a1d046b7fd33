/*
 * Tests the dialogue sequencer commands, the quest variable counter, the quest reward, dynamic
 * sound groups and fog through the simulated engine. Each test starts from a reset engine, no
 * saved player and a fresh temporary data folder. A log hook records every message as its type and
 * text, so tests can assert on warnings, alerts and Lua traces in order. Player builds a HUD with
 * a quest tracker and returns a function reading its visible entries; Counter builds an
 * IncrementQuestVariable with maximum 3 and alerts and Lua at both bounds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Beldavik.Saving;
using Beldavik.Tests;
using Beldavik.UI;
using PixelCrushers.DialogueSystem;
using PixelCrushers.DialogueSystem.SequencerCommands;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static HudTests;
using static ControllerTests;

/// <summary>
/// Issue 13: the dialogue sequencer commands that lock and unlock the player, the quest counter and the quest reward
/// with the HUD's quest tracker, the scene's dynamic sound groups and its fog.
/// </summary>
public class DialogueTests
{
    /// <summary>
    /// Every logged message as "type: message" in arrival order.
    /// </summary>
    readonly List<string> m_log = new List<string>();

    public DialogueTests()
    {
        Engine.Reset();
        SaveSystem.Session.playerStorage = null;
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "dialogue-tests-" + Guid.NewGuid().ToString("N")));
        Application.logMessageReceived += (message, stack, type) => m_log.Add(type + ": " + message);
    }

    /// <summary>
    /// The player whose HUD holds the quest tracker (one line per active quest) and the quest log window, and the
    /// active quest "Hunt Wolves" paying 120 experience.
    /// </summary>
    static PlayerHumanoidController Player(out Func<string[]> trackerLines)
    {
        var player = PlayerTests.Player(withHud: true);
        // The tracker and its entry template start inactive; the template is handed to the tracker
        // as m_entryTemplate.
        var tracker = Ui<UIQuestTracker>("QuestTracker", player.UI.transform, false);
        var template = Ui<RectTransform>("Entry", Ui<RectTransform>("List", tracker), false);
        Ui<Text>("Text", template);
        Inspector.Set(tracker, "m_entryTemplate", template.gameObject);
        Inspector.Set(UIInterface.Instance, "m_questTracker", tracker);
        Ui<QuestLogWindow>("QuestLog", player.UI.transform);
        QuestLog.AddQuest("Hunt Wolves", "Hunt 3 wolves", QuestState.Active);
        DialogueLua.SetQuestField("Hunt Wolves", "Experience", 120);
        // Activating the tracker after the quest exists, then stepping a frame, lets it list the
        // quest.
        tracker.gameObject.SetActive(true);
        Steps(1);
        // GetComponentsInChildren skips inactive objects, so the hidden template's own Text is
        // never read, only active entries.
        trackerLines = () => template.parent.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
        return player;
    }

    static IncrementQuestVariable Counter(int increment)
    {
        var counter = new GameObject("WolfCounter").AddComponent<IncrementQuestVariable>();
        counter.variableName = "Wolves Killed";
        counter.increment = increment;
        counter.maxValue = 3;
        // At the minimum, Lua counts resets in a Resets variable; at the maximum it marks the
        // quest a success, which also drops it from the tracker. Lua tables index names with
        // spaces turned to underscores, as the read of Variable['Wolves_Killed'] shows.
        counter.alert = counter.runLua = true;
        counter.alertMessageOnMin = "No wolves left";
        counter.luaCodeOnMin = "Variable['Resets'] = (Variable['Resets'] or 0) + 1";
        counter.alertMessageOnMax = "All wolves hunted";
        counter.luaCodeOnMax = "Quest['Hunt_Wolves'].State = 'success'";
        return counter;
    }

    [Fact]
    public void LockPlayerAndUnlockPlayerInASequenceToggleControlAndHudAndEndAtOnce()
    {
        var player = PlayerTests.Player(withHud: true);
        // Lock runs at once and Unlock after one second, 30 frames; both finish within their
        // frame, leaving no SequencerCommand behind.
        Sequencer sequencer = DialogueManager.PlaySequence("LockPlayer(); UnlockPlayer()@1");
        Steps(1);
        Assert.False(player.IsControllable);
        Assert.False(player.UI.activeSelf);
        Assert.Empty(sequencer.GetComponents<SequencerCommand>());

        Steps(30);
        Assert.True(player.IsControllable);
        Assert.True(player.UI.activeSelf);
        // One more frame lets the finished sequencer destroy itself.
        Steps(1);
        Assert.True(sequencer == null);
        Assert.DoesNotContain(m_log, l => l.StartsWith("Warning") || l.StartsWith("Error") || l.StartsWith("Exception"));
    }

    [Fact]
    public void WithoutAPlayerTheCommandsWarnOnlyWhenWarningsAreOnAndStillEnd()
    {
        // With no player, the default debug level logs one warning; after lowering the level to
        // Error the second command stays silent, yet the sequence still ends.
        DialogueManager.PlaySequence("LockPlayer()");
        Steps(2);
        Assert.Equal(new[] { "Warning: Dialogue System: Sequencer: Player wasn't found." }, m_log);

        DialogueDebug.level = DialogueDebug.DebugLevel.Error;
        Sequencer sequencer = DialogueManager.PlaySequence("UnlockPlayer()");
        Steps(2);
        Assert.Single(m_log);
        Assert.True(sequencer == null);
    }

    [Fact]
    public void QuestCounterStepsTheVariableAndAtTheMaximumAlertsRunsLuaAndRefreshesTheTracker()
    {
        Func<string[]> lines;
        var player = Player(out lines);
        Assert.Equal(new[] { "Hunt Wolves\nHunt 3 wolves" }, lines());
        var counter = Counter(2);

        // The counter is stepped during a dialogue, while the HUD is hidden.
        player.UI.SetActive(false);
        // The description changes while the HUD is hidden, and reactivating the HUD must show the
        // new text.
        DialogueLua.SetQuestField("Hunt Wolves", "Description", "Hunt 1 more wolf");
        // 0 + 2 = 2 of 3: no bound is reached, so no alert.
        counter.Increment();
        player.UI.SetActive(true);
        Steps(1);
        Assert.Equal(2, DialogueLua.GetVariable("Wolves Killed").AsInt);
        Assert.Equal(new[] { "Hunt Wolves\nHunt 1 more wolf" }, lines());
        Assert.DoesNotContain(m_log, l => l.Contains("Alert"));

        // 2 + 2 clamps to the maximum 3, firing the alert and the success Lua; the finished quest
        // leaves the tracker empty.
        counter.Increment();
        Steps(1);
        Assert.Equal(3, Lua.Run("return Variable['Wolves_Killed']", false).AsInt);
        Assert.Contains("Log: Alert: All wolves hunted", m_log);
        Assert.Equal(QuestState.Success, QuestLog.GetQuestState("Hunt Wolves"));
        Assert.Empty(lines());
    }

    [Fact]
    public void QuestCounterActsOnlyOnAChangeThatLandsOnABoundAndMinWinsAndNeedsAName()
    {
        var counter = Counter(-5);
        DialogueLua.SetVariable("Wolves Killed", 3);
        counter.debugLua = true;
        // From 3, a step of -5 clamps to 0 and fires the minimum alert, and with debugLua on the
        // Lua it runs is logged too.
        counter.Increment();
        Assert.Equal(0, DialogueLua.GetVariable("Wolves Killed").AsInt);
        Assert.Equal(new[] { "Log: Alert: No wolves left", "Log: Dialogue System: Lua(" + counter.luaCodeOnMin + ")" }, m_log);
        Assert.Equal(1, DialogueLua.GetVariable("Resets").AsInt);

        // Already at 0, the step lands nowhere new, so nothing runs or logs.
        counter.Increment();
        Assert.Equal(2, m_log.Count);

        // With maximum 0, 2 - 5 lands on a value that is both bounds; only the minimum alert and
        // Lua run.
        counter.maxValue = 0;
        DialogueLua.SetVariable("Wolves Killed", 2);
        counter.Increment();
        Assert.Equal("Log: Alert: No wolves left", m_log[2]);
        Assert.Equal(2, DialogueLua.GetVariable("Resets").AsInt);

        // With an empty name Increment does nothing: the variable stays 0 and no message is added.
        counter.variableName = "";
        counter.increment = 1;
        counter.Increment();
        Assert.Equal(0, DialogueLua.GetVariable("Wolves Killed").AsInt);
        Assert.Equal(4, m_log.Count);
    }

    [Fact]
    public void DeprecatedQuestRewardLogsAtStartAndStillPaysTheRewardAndRefreshesTheTracker()
    {
        Func<string[]> lines;
        var player = Player(out lines);
        // The error appears once the reward wakes and a frame passes; paying the 120 experience
        // lifts the player to level 2.
        var reward = new GameObject("Reward").AddComponent<GiveQuestRewardToPlayer>();
        Steps(1);
        Assert.Contains(m_log, l => l.StartsWith("Error: GiveQuestRewardToPlayer script is deprecated."));

        QuestLog.SetQuestState("Hunt Wolves", QuestState.Success);
        reward.GiveReward("Hunt Wolves");
        Steps(1);
        Assert.Equal(2, player.Character.Level);
        Assert.Empty(lines());
    }

    [Fact]
    public void SoundGroupsAreInstantiatedAtTheSceneRootOnAwakeAndFogSwitches()
    {
        var assets = new GameObject("Assets");
        // The source group sits under an inactive parent; the manager, activated after its list is
        // set, makes a clone at the scene root.
        assets.SetActive(false);
        var group = new GameObject("DungeonSounds");
        group.transform.SetParent(assets.transform, false);
        var manager = new GameObject("SoundGroups");
        manager.SetActive(false);
        Inspector.Set(manager.AddComponent<DynamicSoundGroupManager>(), "m_dynamicSoundGroups", new[] { group });
        manager.SetActive(true);
        GameObject copy = GameObject.Find("DungeonSounds(Clone)");
        Assert.Null(copy.transform.parent);

        var fog = new GameObject("Fog").AddComponent<ChangeFogVisibility>();
        // ToggleFog flips RenderSettings.fog, while EnableFog and DisableFog set it directly.
        fog.ToggleFog();
        Assert.True(RenderSettings.fog);
        fog.ToggleFog();
        Assert.False(RenderSettings.fog);
        fog.EnableFog();
        Assert.True(RenderSettings.fog);
        fog.DisableFog();
        Assert.False(RenderSettings.fog);
    }
}
