// The scenes that Unity would load from the game's scene files, built in code from the game's own components with
// what the inspector would hold in their fields. The villager stands 5 m south of the player's start.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
    public const string First = CustomizationScene.Name;

    public static void Register()
    {
        SceneManager.Register(CustomizationScene.Name, CustomizationScene.Build);
        SceneManager.Register("Main", BuildMain);
    }

    static void BuildMain()
    {
        var npc = Build<GenericCharacter>("Villager");
        Inspector.Set(npc, "m_stats", new CharacterStats { MaxHealth = 120, MaxEnergy = 40, Armor = 5 });
        Inspector.Set(npc, "m_level", 3);
        npc.transform.position = new Vector3(0f, 0f, -5f);
        npc.HealthDepleted += c => Debug.Log(c.name + " died");
        var hitbox = Build<CharacterHitbox>("Hitbox", npc.transform);
        hitbox.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
        hitbox.gameObject.SetActive(true);
        npc.gameObject.SetActive(true);
        Debug.Log("Villager ready: level " + npc.Level + ", health " + npc.Health + "/" + npc.Stats.MaxHealth + ", energy " + npc.Energy + "/" + npc.Stats.MaxEnergy);

        PlayerScene.Build();
        LandScene.Build();
        HudScene.Build();
        CloudScene.Build();
        CombatScene.Build();
        WaterScene.Build();
        AIScene.Build();
        DialogueScene.Build();
        ItemScene.Build();
        MapScene.Build();

        var checkpoint = Build<Beldavik.Saving.Checkpoint>("Checkpoint");
        checkpoint.GetComponent<Collider>().isTrigger = true;
        checkpoint.transform.position = new Vector3(0f, 0f, 10f);
        checkpoint.gameObject.SetActive(true);
    }

    /// <summary>A new inactive object with one component, so that its fields are set before Awake runs.</summary>
    static T Build<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }
}
