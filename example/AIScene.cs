// Issue 7's part of the Main scene, as the scene file holds it: a bandit run by RAIN (its AI rig with the enemy melee,
// status and movement modules, and its controller), with RAIN's part played here: a sight trigger that, as RAIN's
// visual sensor would, puts the characters within its range into the bandit's "detectedCharacters", while the
// bandit's behaviour tree (not written) has it validate its opponents every frame. What the bandit's AI then holds is
// logged. Contacts are the host's part:
//   send Bandit/Sight OnTriggerEnter Player    the player comes within the bandit's sight range (10 m)
//   send Bandit/Sight OnTriggerExit Player     the player leaves it
using System.Collections.Generic;
using RAIN.Core;
using RAIN.Entities;
using RAIN.Entities.Aspects;
using UnityEngine;

public static class AIScene
{
    public static void Build()
    {
        var bandit = Inactive<GenericCharacter>("Bandit", null);
        bandit.tag = "Enemy";
        bandit.transform.position = new Vector3(-6f, 0f, 12f);
        Inspector.Set(bandit, "m_stats", new CharacterStats { MaxHealth = 80, MaxEnergy = 30, Armor = 5, PhysicalDamage = new DamageRange { min = 6, max = 9 } });
        Inspector.Set(bandit, "m_faction", Faction.Enemy);
        bandit.gameObject.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
        bandit.gameObject.AddComponent<AICombatController>();
        bandit.gameObject.AddComponent<Animator>();
        bandit.gameObject.AddComponent<AIControllerMelee>();
        var hitbox = Inactive<CharacterHitbox>("Hitbox", bandit.transform);
        hitbox.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
        hitbox.gameObject.SetActive(true);
        Inactive<EntityRig>("Entity", bandit.transform).gameObject.SetActive(true);

        var rig = Inactive<AIRig>("AI", bandit.transform);
        rig.AI.AddCustomElement(new AIEnemyMeleeCombatModule());
        rig.AI.AddCustomElement(new AISharedStatusModule());
        rig.AI.AddCustomElement(new AISharedMovementModule());
        rig.gameObject.SetActive(true);

        var sight = Inactive<Sight>("Sight", bandit.transform);
        var range = sight.gameObject.AddComponent<SphereCollider>();
        range.isTrigger = true;
        range.radius = 10f;
        sight.gameObject.SetActive(true);

        bandit.HealthDepleted += c => Debug.Log(c.name + " died");
        bandit.gameObject.SetActive(true);
        Debug.Log("Bandit ready: health " + bandit.Health + "/" + bandit.Stats.MaxHealth + ", sight range " + range.radius + " m");
    }

    /// <summary>
    /// RAIN's part: the visual sensor (the perceivable entities within the trigger, as "detectedCharacters") and the
    /// behaviour tree's "OnValidateOpponents" each frame; it logs what the AI's working memory then says.
    /// </summary>
    class Sight : MonoBehaviour
    {
        readonly List<Entity> m_inRange = new List<Entity>();
        readonly List<RAINAspect> m_detected = new List<RAINAspect>();
        AI m_ai;
        string m_lastReport;

        void Start()
        {
            m_ai = transform.parent.GetComponentInChildren<AIRig>().AI;
            m_ai.WorkingMemory.SetItem<IList<RAINAspect>>("detectedCharacters", m_detected);
        }

        void OnTriggerEnter(Collider other)
        {
            EntityRig entityRig = other.GetComponentInChildren<EntityRig>();
            if (entityRig == null || entityRig.Entity.Form == m_ai.Body || m_inRange.Contains(entityRig.Entity)) return;
            m_inRange.Add(entityRig.Entity);
            Debug.Log(entityRig.Entity.Form.name + " comes within " + m_ai.Body.name + "'s sight");
        }

        void OnTriggerExit(Collider other)
        {
            if (m_inRange.RemoveAll(e => e.Form == other.gameObject) > 0)
                Debug.Log(other.name + " leaves " + m_ai.Body.name + "'s sight");
        }

        void Update()
        {
            // What the last validation and this frame's update of the modules left in working memory.
            Report();

            // Only active entities are perceived (not a dead or hidden character).
            m_detected.Clear();
            foreach (Entity entity in m_inRange)
                if (entity.IsActive) m_detected.Add(new RAINAspect { Entity = entity });
            m_ai.Body.SendMessage("OnValidateOpponents");
        }

        void Report()
        {
            RAIN.Memory.RAINMemory memory = m_ai.WorkingMemory;
            GameObject opponent = memory.GetItem<GameObject>("opponent");
            string report;
            if (memory.GetItem<bool>("isDead"))
                report = "is dead";
            else if (opponent != null)
                report = "fights " + opponent.name + ", " + memory.GetItem<float>("distanceToOpponent").ToString("0.0") + " m away, its health " + memory.GetItem<int>("opponentHealth");
            else if (memory.GetItem<bool>("goToLastKnowPosition"))
                report = "searches the last known position " + memory.GetItem<Vector3>("lastKnownOpponentPosition");
            else
                report = "is on guard";
            if (report != m_lastReport)
                Debug.Log(m_ai.Body.name + " " + report);
            m_lastReport = report;
        }
    }

    /// <summary>A new inactive object with one component, so that its fields are set before Awake runs.</summary>
    static T Inactive<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }
}
