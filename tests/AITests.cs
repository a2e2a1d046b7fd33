/*
 * Exercises the game's RAIN combat modules without real sensors or behaviour trees. Npc builds
 * each fighter switched off, adds its hitbox, entity and AI rig plus any extra components, set-up
 * actions or AI elements, then switches it on and runs a frame. The tests then either write into
 * the AI's working memory through See and Set or send the messages the game would, step frames
 * with Steps, and read back memory items, combat registrations, animator triggers and health.
 * xUnit makes a new instance for every test, so the constructor's Engine.Reset runs before each
 * one.
 */
using System;
using System.Linq;
using Beldavik.Tests;
using RAIN.Core;
using RAIN.Entities;
using RAIN.Entities.Aspects;
using UnityEngine;
using Xunit;
using static ControllerTests;

/// <summary>Issue 7: RAIN combat modules. The tests write what RAIN's sensors and behaviour trees would.</summary>
public class AITests
{
	public AITests() { Engine.Reset(); }

	/// <summary>
	/// A root object starts switched off so that callers can add components and set fields before
	/// it is switched on. A child is attached with SetParent(…, false), which keeps its local
	/// position, and it only becomes active in the hierarchy once its root does.
	/// </summary>
	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform, false);
		else go.SetActive(false);
		return go;
	}

	/// <summary>A fighter (100 health) with more components, set-ups and AI modules.</summary>
	static GenericCharacter Npc(string name, Faction faction, float z, params object[] parts)
	{
		var go = Child(null, name);
		go.transform.position = new Vector3(0, 0, z);
		var character = go.AddComponent<GenericCharacter>();
		// Every fighter gets 100 health and 50 energy, and the tests' numbers start from these:
		// opponentHealth 100, and stamina 50 − 20 = 30 in the villager test.
		Inspector.Set(character, "m_stats", new CharacterStats { MaxHealth = 100, MaxEnergy = 50 });
		Inspector.Set(character, "m_faction", faction);
		go.AddComponent<CharacterController>();
		go.AddComponent<AICombatController>();
		go.AddComponent<Animator>();
		// The Hitbox, Entity and AI children hold what the tests look up later: the wolf test
		// checks that the Hitbox is off after death, See reads the EntityRig's Entity, and Get and
		// Set go through the AIRig's working memory.
		Child(go, "Hitbox").AddComponent<BoxCollider>().gameObject.AddComponent<CharacterHitbox>();
		Child(go, "Entity").AddComponent<EntityRig>();
		var rig = Child(go, "AI").AddComponent<AIRig>();
		// Parts are applied in the given order while the object is still off. A Type becomes a
		// component and an Action<GameObject> runs as a set-up; anything else is cast to
		// CustomAIElement and added to the AI.
		foreach (var part in parts)
		{
			if (part is Type type) go.AddComponent(type);
			else if (part is Action<GameObject> setup) setup(go);
			else rig.AI.AddCustomElement((CustomAIElement)part);
		}
		// Switched on only after every part is in place, and one frame runs before the test reads
		// anything.
		go.SetActive(true);
		Steps(1);
		return character;
	}

	/// <summary>
	/// Get and Set both use the working memory of the first AIRig under the character, which Npc
	/// puts on its AI child.
	/// </summary>
	static T Get<T>(Component npc, string item) { return npc.GetComponentInChildren<AIRig>().AI.WorkingMemory.GetItem<T>(item); }

	static void Set<T>(Component npc, string item, T value) { npc.GetComponentInChildren<AIRig>().AI.WorkingMemory.SetItem(item, value); }

	static CombatController Combat(Component character) { return character.GetComponent<CombatController>(); }

	/// <summary>
	/// Replaces detectedCharacters with one RAINAspect per seen character, built from the Entity on
	/// that character's EntityRig child. Called with no characters, it writes an empty list, which
	/// the tests use for losing sight. DontRequireReceiver lets the message go unanswered without
	/// an error, and one frame then runs.
	/// </summary>
	static void See(Component npc, params Component[] seen)
	{
		Set(npc, "detectedCharacters", seen.Select(c => new RAINAspect { Entity = c.GetComponentInChildren<EntityRig>().Entity }).ToList());
		npc.SendMessage("OnValidateOpponents", SendMessageOptions.DontRequireReceiver);
		Steps(1);
	}

	/// <summary>
	/// Runs once for each enemy module type; each module is made with its parameterless constructor
	/// and sits beside an AIControllerMelee.
	/// </summary>
	[Theory] // Job 1
	[InlineData(typeof(AIEnemyMeleeCombatModule))]
	[InlineData(typeof(AIEnemyRangedCombatModule))]
	[InlineData(typeof(AIEnemyMagicCombatModule))]
	public void AnEnemyFightsWhatItSeesAndSearchesWhereItLostIt(Type module)
	{
		var hero = Npc("hero", Faction.Player, 5);
		// The hero stands 2 units up and 5 ahead, yet distanceToOpponent is expected to be exactly
		// 5, not √29 ≈ 5.39, so the height difference is expected to be left out.
		hero.transform.position = new Vector3(0, 2, 5);
		var orc = Npc("orc", Faction.Enemy, 0, typeof(AIControllerMelee), Activator.CreateInstance(module));
		orc.GetComponent<Animator>().SetBool("IsDodging", true);
		See(orc, hero);
		Assert.True(Combat(orc).CurrentTarget == hero && Combat(hero).IsRegistered(orc) && Get<GameObject>(orc, "opponent") == hero.gameObject);
		Assert.Equal((5f, 100), (Get<float>(orc, "distanceToOpponent"), Get<int>(orc, "opponentHealth")));
		Assert.True(Get<bool>(orc, "isFacingOpponent") && Get<bool>(orc, "isDodging") && Get<bool>(orc, "isInCombat"));

		// Moving the hero away and seeing nobody makes the orc lose its opponent.
		// lastKnownOpponentPosition must then be exactly (0, 0, 30), because Assert.Equal goes
		// through Vector3.Equals, which has no tolerance, unlike the == used elsewhere.
		hero.transform.position = new Vector3(0, 0, 30);
		See(orc);
		Assert.True(!Combat(hero).IsRegistered(orc) && orc.GetComponent<AICombatController>().IsAlerted && !Get<bool>(orc, "isActiveTarget"));
		Assert.Equal(new Vector3(0, 0, 30), Get<Vector3>(orc, "lastKnownOpponentPosition"));

		// A corpse in sight is no opponent.
		hero.Kill();
		See(orc, hero);
		Assert.False(Combat(orc).IsRegistered(hero));
	}

	[Fact] // Jobs 2 and 5
	public void AHitTurnsAnNpcOnItsAttackerItsSquadHelpsAndDeathEndsItsFights()
	{
		var hero = Npc("hero", Faction.Player, 4);
		var knight = Npc("knight", Faction.Player, -4);
		var mate = Npc("mate", Faction.Enemy, 2, typeof(AIControllerMelee), typeof(SquadMember), new AIEnemyMeleeCombatModule());
		// The squad set-up reads mate's SquadMember, so mate has to be built before the orc; the
		// set-up runs inside Npc while the orc is still off.
		Action<GameObject> squad = go => Inspector.Set(go.AddComponent<SquadMember>(), "m_squadmates", new[] { mate.GetComponent<SquadMember>() });
		var orc = Npc("orc", Faction.Enemy, 0, typeof(AIControllerMelee), squad, new AIEnemyMeleeCombatModule());

		// A hit from an attacker the orc has not seen is still expected to record where that
		// attacker stands.
		orc.SendMessage("OnHitByAttack", new AttackHitInfo { attacker = knight });
		Assert.True(Get<Vector3>(orc, "lastKnownOpponentPosition") == knight.transform.position);
		// Seeing the hero is expected to hand the hero's position to the squadmate and send it
		// there; goToLastKnowPosition is the item's name as it stands.
		See(orc, hero);
		Assert.True(Get<bool>(mate, "goToLastKnowPosition") && Get<Vector3>(mate, "lastKnownOpponentPosition") == hero.transform.position);

		// The hero registers and targets mate before the knight hits again. The orc is then
		// expected to have switched its target to the knight, and the knight to have registered
		// the orc.
		Combat(hero).OnRegisterEnemy(mate);
		Combat(hero).CurrentTarget = mate;
		Steps(1);
		orc.SendMessage("OnHitByAttack", new AttackHitInfo { attacker = knight });
		Assert.True(Combat(orc).CurrentTarget == knight && Combat(knight).IsRegistered(orc));

		// Death is expected to end the orc's fights on both sides, switch off its RAIN entity and
		// its CharacterController, and fire the Die trigger.
		orc.Kill();
		Assert.False(Combat(knight).IsInCombat || Combat(hero).IsRegistered(orc) || orc.GetComponentInChildren<EntityRig>().Entity.IsActive);
		Assert.True(orc.GetComponent<Animator>().IsTriggerSet("Die") && Get<bool>(orc, "isDead") && !orc.GetComponent<CharacterController>().enabled);
	}

	[Fact] // Jobs 3, 4 and 5
	public void NpcsMirrorTheirBodyPassiveOnesPanicAndACreatureTakesASlotAndFlees()
	{
		// AttackHarness on the hero serves the wolf part of this test, which takes an attack slot
		// around the hero and frees it again.
		var hero = Npc("hero", Faction.Player, 6, typeof(AttackHarness));
		var villager = new AIPassiveCombatModule();
		// Keeping the module in a variable lets the test call OnHit and OnBeginPanicking on it
		// directly.
		var body = Npc("villager", Faction.Neutral, 0, villager, new AISharedStatusModule(), new AISharedMovementModule());
		var animator = body.GetComponent<Animator>();
		animator.SetBool("IsStunned", true);
		animator.SetFloat("MoveVertical", 0.5f);
		animator.SetFloat("MoveHorizontal", -0.6f);
		// This body state is what the shared status and movement modules are expected to copy;
		// stamina becomes 50 − 20 = 30.
		body.ConsumeEnergy(20);
		// Moved after Npc placed it at the origin. The expected startPosition stays Vector3.zero,
		// and the pursuer distance is 6 − 2 = 4.
		body.transform.position = new Vector3(0, 0, 2);
		villager.OnHit(hero);
		// A one-second panic, which is expected to be over after the 30 further frames below.
		Set(body, "panickedDuration", 1f);
		villager.OnBeginPanicking();
		Steps(1);
		Assert.Equal((100, 30, true, Vector3.zero), (Get<int>(body, "health"), Get<int>(body, "stamina"), Get<bool>(body, "isStunned"), Get<Vector3>(body, "startPosition")));
		Assert.Equal(Mathf.Sqrt(2f), animator.GetFloat("InputMagnitude"));
		Assert.True(Get<GameObject>(body, "pursuer") == hero.gameObject && Get<float>(body, "distanceToPursuer") == 4f && Get<bool>(body, "isPanicked"));
		Steps(30);
		Assert.False(Get<bool>(body, "isPanicked"));

		var wolf = new CreatureAggressiveCombatModule();
		body = Npc("wolf", Faction.Enemy, 0, wolf);
		See(body, hero);
		wolf.OnValidateOpponents();
		Combat(hero).CurrentTarget = body;
		// canFlee is set and fleeChance is 100; the 60 damage then leaves 40 of 100 health, and
		// shouldFlee is expected to be true.
		Set(body, "canFlee", true);
		Set(body, "fleeChance", 100);
		body.TakeDamage(hero, 60);
		Steps(1);
		Assert.True(Get<bool>(body, "isInCombat") && Get<bool>(body, "shouldFlee"));
		// The wolf is expected to hold attack slot 0, with opponentFront 1.5 units past the hero's
		// z of 6. The == here allows the stub's small tolerance.
		Assert.True(Get<int>(body, "opponentAttackSlot") == 0 && Get<Vector3>(body, "opponentFront") == new Vector3(0, 0, 7.5f));

		wolf.OnDead();
		// After OnDead, the harness is expected to hand out slot 0 again, the slot the wolf held.
		hero.GetComponent<AttackHarness>().OccupyAttackSlot(out int slot);
		Assert.False(slot != 0 || body.transform.Find("Hitbox").gameObject.activeSelf || Combat(hero).IsRegistered(body));
	}

	[Fact] // Job 6
	public void ACompanionFollowsTalksOutOfCombatAndIsRevivedAfterIt()
	{
		var player = PlayerTests.Player();
		var ally = Npc("ally", Faction.Player, 5, typeof(AIControllerCompanionMelee), new AICompanionMeleeCombatModule(), new AICompanionFollowModule());
		var companion = ally.GetComponent<AIControllerCompanionMelee>();
		companion.OnStartFollowPlayer();
		Steps(1);
		Assert.Same(player.gameObject, Get<GameObject>(ally, "player"));
		// The follow target is FollowOffset carried from the player's local space into world
		// space.
		Assert.Equal(player.transform.TransformPoint(companion.FollowOffset), Get<Vector3>(ally, "playerFollowTarget"));
		Assert.True(companion.CanStartConversation && !Get<bool>(ally, "isActiveTarget"));

		// A plain enemy with no AI parts, there only to be seen and registered.
		var wolf = Npc("wolf", Faction.Enemy, 8);
		See(ally, wolf);
		Assert.False(companion.CanStartConversation);

		// The player registers the wolf before the companion dies and unregisters it afterwards.
		// The Resurect trigger, named as it stands, is expected once that fight is over.
		player.CombatController.OnRegisterEnemy(wolf);
		ally.Kill();
		player.CombatController.OnUnregisterEnemy(wolf);
		Assert.True(ally.GetComponent<Animator>().IsTriggerSet("Resurect"));
		ally.SendMessage("OnResurected");
		// After OnResurected, the companion is expected back at its full 100 health, tagged
		// Companion, and no longer dead in memory.
		Assert.Equal((100, "Companion", false), (ally.Health, ally.tag, Get<bool>(ally, "isDead")));
	}

	[Fact]
	public void ARevivedCompanionCanBeSeenAgain()
	{
		// Unlike the orc, whose entity goes inactive at death, a revived companion's entity must
		// be active again.
		var ally = Npc("ally", Faction.Player, 5, typeof(AIControllerCompanionMelee), new AICompanionMeleeCombatModule());
		ally.Kill();
		ally.SendMessage("OnResurected");
		Assert.True(ally.GetComponentInChildren<EntityRig>().Entity.IsActive);
	}

	[Fact] // Job 7
	public void TheDragonReactsBreathesFireThrowsFireballsAndRaisesDust()
	{
		var player = PlayerTests.Player();
		// A hitbox on the player; the breath and the fireball are fed this collider through
		// OnTriggerEnter.
		var hitbox = new GameObject("Hitbox", typeof(BoxCollider), typeof(CharacterHitbox)).GetComponent<Collider>();
		hitbox.transform.SetParent(player.transform, false);
		var breath = new GameObject("Breath", typeof(BoxCollider), typeof(DragonFireBreath));
		// The fireball template stays off, so the spawned copy is the only active
		// DragonFireballStatus, which Single relies on. The projectile source also starts off, as
		// a Child with no parent.
		var ball = new GameObject("Fireball", typeof(PooledProjectile), typeof(DragonFireballStatus));
		ball.SetActive(false);
		var source = Child(null, "FireballSource");
		Inspector.Set(source.AddComponent<CombatProjectile>(), "m_projectileTemplate", ball);
		var dust = new GameObject("Dust").AddComponent<ParticleSystem>();
		// Sets the dragon's fields while the dragon is still off. Chunk(2) cuts the flat list into
		// name and value pairs, for example ["m_fireBreathDamage", 7].
		Action<GameObject> build = go =>
		{
			var controller = go.AddComponent<DragonController>();
			foreach (var field in new object[] { "m_fireBreathDamage", 7, "m_fireballDamage", 9, "m_fireBreathPrefab", breath, "m_fireballPrefab", source,
				"m_fireBreathSocket", go.transform, "m_fireballSocket", go.transform,
				"m_unarmedAttackController", go.AddComponent<UnarmedAttackController>() }.Chunk(2))
				Inspector.Set(controller, (string)field[0], field[1]);
			var particles = go.AddComponent<DragonParticleController>();
			// Dust is set to show from a MoveInput of 0.5; one socket, the dragon itself, pairs
			// with one effect.
			Inspector.Set(particles, "m_minSpeedToShowEffects", 0.5f);
			Inspector.Set(particles, "m_particleEffectSockets", new[] { go.transform });
			Inspector.Set(particles, "m_particleEffects", new[] { dust });
		};
		var dragon = Npc("dragon", Faction.Enemy, 10, build, new DragonCombatModule(), new DragonAnimationModule());
		var animator = dragon.GetComponent<Animator>();

		// A staggering hit is expected to fire Hit and make the player the opponent.
		dragon.SendMessage("OnHitByAttack", new AttackHitInfo { attacker = player.Character, canStagger = true });
		Assert.True(animator.IsTriggerSet("Hit") && Get<GameObject>(dragon, "opponent") == player.gameObject);

		dragon.SendMessage("OnFireBreathAttackBegin");
		var fire = dragon.GetComponentInChildren<DragonFireBreath>();
		// The same hitbox enters twice during one breath, and the assert expects 93 health
		// afterwards; the breath damage was set to 7 above.
		fire.SendMessage("OnTriggerEnter", hitbox);
		fire.SendMessage("OnTriggerEnter", hitbox);
		dragon.SendMessage("OnFireBreathAttackEnd");
		Assert.Equal(93, player.Character.Health);

		// After one frame, the single active fireball hits the hitbox: 93 − 9 fireball damage =
		// 84, and the fireball is expected to be switched off.
		dragon.SendMessage("OnSpawnFireball");
		Steps(1);
		var fireball = GameObject.FindObjectsOfType<DragonFireballStatus>().Single(f => f.gameObject.activeSelf);
		fireball.SendMessage("OnTriggerEnter", hitbox);
		Assert.True(player.Character.Health == 84 && !fireball.gameObject.activeSelf);

		// MoveInput 1 is above the 0.5 threshold, so a footstep is expected to play the dust,
		// which stays without a parent.
		animator.SetFloat("MoveInput", 1f);
		dragon.SendMessage("OnDragonFootOnGround", 1);
		Assert.True(dust.isPlaying && dust.transform.parent == null);

		dragon.SendMessage("OnDead");
		Assert.True(animator.IsTriggerSet("Die") && Get<bool>(dragon, "isDead") && !player.CombatController.IsRegistered(dragon));
	}

	[Fact] // Job 8
	public void TestRigsMoveToAClickRespawnAWaveAndWakeAGroup()
	{
		// A box centred at z 10 is the only collider; the click is expected to give the
		// destination (0, 0, 9.5), half a unit short of that centre.
		new GameObject("Wall").AddComponent<BoxCollider>().center = new Vector3(0, 0, 10);
		var click = Child(null, "Mover").AddComponent<AIMoveToClick>();
		click.mainCamera = new GameObject("Camera").AddComponent<Camera>();
		click.aiRig = new GameObject("AI").AddComponent<AIRig>();
		click.clickMarker = new GameObject("Marker").transform;
		// Layer mask 1 selects layer 0 only.
		click.groundMask = 1;
		click.gameObject.SetActive(true);
		Input.mousePosition = new Vector3(640, 360, 0);
		Input.SetMouseButton(0, true);
		Steps(1);
		Assert.True(click.aiRig.AI.WorkingMemory.GetItem<Vector3>("destination") == new Vector3(0, 0, 9.5f));

		PlayerTests.Player();
		var bandit = Npc("Bandit", Faction.Enemy, 3);
		// The bandit is only a template: it is switched off and handed to the wave, which is
		// expected to spawn a copy.
		bandit.gameObject.SetActive(false);
		var respawn = Child(null, "Wave").AddComponent<AIRespawnTest>();
		Inspector.Set(respawn, "m_templates", new[] { bandit.gameObject });
		respawn.gameObject.SetActive(true);
		Steps(1);
		// Interact hides the wave. Killing its one spawned bandit brings it back; Single requires
		// exactly one Bandit-named character besides the template.
		respawn.Interact();
		Assert.False(respawn.gameObject.activeSelf);
		GameObject.FindObjectsOfType<GenericCharacter>().Single(c => c.name.StartsWith("Bandit") && c != bandit).Kill();
		Assert.True(respawn.gameObject.activeSelf);

		// The group starts off because it has no parent, and Interact on the selection is expected
		// to switch it on and hide the selection.
		var group = Child(null, "Group");
		var selection = new GameObject("Selection").AddComponent<AISelectionTest>();
		Inspector.Set(selection, "m_aiRoot", group);
		Steps(1);
		selection.Interact();
		Assert.True(group.activeSelf && !selection.gameObject.activeSelf);
	}
}
