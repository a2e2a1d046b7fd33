// Issue 6's part of the Main scene, as the scene file holds it: an orc with a sword, the damage numbers, and (once the
// player is in the scene) a training dummy with its sight trigger. A fired projectile's contact with a character's
// hitbox is reported as the physics engine would. Swings and other contacts are the host's part:
//   send Orc/Sword OnEnableCollision                the swing's animation event
//   send Orc/Sword OnTriggerEnter Player/Hitbox     the contact the physics engine reports (the argument names a collider)
//   send TrainingDummy/Sight OnTriggerEnter Player  the dummy sees the player and becomes its target
using System.Collections.Generic;
using Beldavik.Tests;
using UnityEngine;

public static class CombatScene
{
    public static void Build()
    {
        BuildDamagePopups();
        new GameObject("ProjectileContacts").AddComponent<ProjectileContacts>();
        BuildOrc();
        if (PlayerController.GetInstance() != null)
            BuildTrainingDummy();
    }

    static void BuildDamagePopups()
    {
        var popup = Inactive<DamagePopup>("DamagePopup", null);
        Inspector.Set(popup, "m_textMesh", popup.gameObject.AddComponent<TextMesh>());
        Inspector.Set(popup, "m_animator", popup.gameObject.AddComponent<Animator>());
        var manager = Inactive<DamagePopupManager>("DamagePopups", null);
        Inspector.Set(manager, "m_damagePopupPrefab", popup.gameObject);
        Inspector.Set(manager, "m_popupHeight", 2f);
        Inspector.Set(manager, "m_positionVariation", 0.3f);
        manager.gameObject.SetActive(true);
    }

    static GenericCharacter Fighter(string name, Faction faction, string tag, CharacterStats stats, Vector3 position)
    {
        var fighter = Inactive<GenericCharacter>(name, null);
        fighter.tag = tag;
        fighter.transform.position = position;
        Inspector.Set(fighter, "m_stats", stats);
        Inspector.Set(fighter, "m_faction", faction);
        fighter.gameObject.AddComponent<CombatController>();
        var hitbox = Inactive<CharacterHitbox>("Hitbox", fighter.transform);
        hitbox.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
        hitbox.gameObject.SetActive(true);
        fighter.DamageTaken += (attacker, amount) => Debug.Log(name + " took " + (-amount) + " damage, health " + fighter.Health + "/" + fighter.Stats.MaxHealth);
        fighter.HealthDepleted += c => Debug.Log(c.name + " died");
        return fighter;
    }

    static void BuildOrc()
    {
        var stats = new CharacterStats { MaxHealth = 150, MaxEnergy = 20, Armor = 10, StaggerChance = 30, PhysicalDamage = new DamageRange { min = 10, max = 10 } };
        var orc = Fighter("Orc", Faction.Enemy, "Enemy", stats, new Vector3(4f, 0f, 6f));
        var sword = Inactive<SwordStatus>("Sword", orc.transform);
        var blade = sword.gameObject.AddComponent<BoxCollider>();
        blade.isTrigger = true;
        blade.size = new Vector3(0.1f, 1f, 0.1f);
        sword.gameObject.SetActive(true);
        orc.gameObject.SetActive(true);
        // What the AI's equipment loader does when it gives the orc its sword.
        sword.SetAttacker(orc);
        Debug.Log("Orc ready with a sword: health " + orc.Health + "/" + orc.Stats.MaxHealth);
    }

    static void BuildTrainingDummy()
    {
        var dummy = Fighter("TrainingDummy", Faction.Enemy, "Enemy", new CharacterStats { MaxHealth = 60, MaxEnergy = 0 }, new Vector3(-4f, 0f, 6f));
        var rig = dummy.gameObject.AddComponent<TrainingDummy>();
        Inspector.Set(rig, "m_animator", dummy.gameObject.AddComponent<Animator>());
        Inspector.Set(rig, "m_character", dummy);
        Inspector.Set(rig, "m_renderer", dummy.gameObject.AddComponent<MeshRenderer>());
        Inspector.Set(rig, "m_normalMaterial", new Material(Shader.Find("Standard")) { name = "DummyNormal" });
        Inspector.Set(rig, "m_combatMaterial", new Material(Shader.Find("Standard")) { name = "DummyCombat" });
        Inspector.Set(rig, "m_resurectDelay", 5f);
        var sight = Inactive<TrainingDummySight>("Sight", dummy.transform);
        var range = sight.gameObject.AddComponent<SphereCollider>();
        range.isTrigger = true;
        range.radius = 6f;
        sight.m_onSightEnter.AddListener(rig.OnPlayerInSight);
        sight.m_onSightExit.AddListener(rig.OnPlayerOutOfSight);
        sight.gameObject.SetActive(true);
        dummy.gameObject.SetActive(true);
        Debug.Log("Training dummy ready: health " + dummy.Health + "/" + dummy.Stats.MaxHealth);
    }

    /// <summary>
    /// The physics engine's part for flying projectiles: when a fired projectile's collider comes to overlap a
    /// character's hitbox, the projectile gets OnTriggerEnter with that hitbox, once for as long as they overlap.
    /// </summary>
    class ProjectileContacts : MonoBehaviour
    {
        HashSet<KeyValuePair<Collider, Collider>> m_touching = new HashSet<KeyValuePair<Collider, Collider>>();

        void FixedUpdate()
        {
            var touching = new HashSet<KeyValuePair<Collider, Collider>>();
            foreach (PooledProjectile projectile in FindObjectsOfType<PooledProjectile>())
            {
                Collider shot = projectile.GetComponent<Collider>();
                if (!shot.enabled) continue;
                foreach (CharacterHitbox hitbox in FindObjectsOfType<CharacterHitbox>())
                {
                    Collider body = hitbox.GetComponent<Collider>();
                    Bounds a = shot.bounds, b = body.bounds;
                    if (a.min.x > b.max.x || b.min.x > a.max.x || a.min.y > b.max.y || b.min.y > a.max.y || a.min.z > b.max.z || b.min.z > a.max.z) continue;
                    var pair = new KeyValuePair<Collider, Collider>(shot, body);
                    touching.Add(pair);
                    if (!m_touching.Contains(pair)) projectile.SendMessage("OnTriggerEnter", body);
                }
            }
            m_touching = touching;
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
