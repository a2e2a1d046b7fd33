// Issue 18's part of the Main scene, as the scene file holds it: a platform 10 m high east of the start (its top from x 27
// to 33) and seven steps up to it from x 6, each 1.25 m above the last (a jump rises 1.5 m) and starting 3 m further
// east; on the way, a kerb 0.2 m high from x 2 to 4, lower than the step offset (0.3 m): walking east (axis Horizontal 1)
// the player steps onto it and down off it. The class model prefabs' animator controller (PlayerScene) plays the land
// locomotion through LandClips: on foot, the MoveVertical and MoveHorizontal the game sets become root motion forward
// (and sideways) at 4 m/s. The stick and the jump's clip event are the host's part:
//   axis Vertical 1 | axis Horizontal 1 | axis Vertical 0 ...   the player turns to the stick, walks, stops
//   button JumpDodgeKick, then send Player/Warrior(Clone) OnJump   a jump: the clip's event lifts the player off
//   where Player                                                 where the player is
// Up the steps: axis Horizontal 1, then a jump every 25 frames; walking on off the platform's far end the fall costs
// health by the fall damage curve (a drop under 3 m costs nothing).
using UnityEngine;

public static class LandScene
{
    public static void Build()
    {
        for (int i = 1; i <= 8; i++)
        {
            var box = new GameObject(i < 8 ? "Step" + i : "Platform").AddComponent<BoxCollider>();
            box.size = new Vector3(30f - 3f * i, 1.25f * i, 16f);
            box.center = new Vector3(18f + 1.5f * i, 0.625f * i, 4f);
        }
        var kerb = new GameObject("Kerb").AddComponent<BoxCollider>();
        kerb.size = new Vector3(2f, 0.2f, 2f);
        kerb.center = new Vector3(3f, 0.1f, 0f);
        Debug.Log("Platform ready: 10 m high from x 27 to 33, seven steps up to it from x 6, a 0.2 m kerb from x 2 to 4");
    }

    /// <summary>The host's part: the land locomotion states of a class model's animator controller, which move the
    /// model at 4 m/s as far as MoveVertical (forward) and MoveHorizontal (right) ask.</summary>
    internal class LandClips : MonoBehaviour
    {
        void Update()
        {
            Animator animator = GetComponent<Animator>();
            PlayerState state = GetComponent<PlayerMotionController>().State;
            if (state == PlayerState.Exploration || state == PlayerState.Combat)
                animator.deltaPosition = (transform.forward * animator.GetFloat("MoveVertical") + transform.right * animator.GetFloat("MoveHorizontal")) * 4f * Time.deltaTime;
        }
    }
}
