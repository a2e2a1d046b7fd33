using UnityEngine;

/// <summary>
/// A way of moving the player (on land, in water). The class model's PlayerMotionController keeps
/// one motor active at a time and feeds it root motion.
/// </summary>
public interface IPlayerMotor
{
    bool IsJumping { get; }

    bool IsGrounded { get; }

    /// <summary>
    /// Called once a frame while the motor is active.
    /// </summary>
    void OnUpdate();

    void Move(Vector3 deltaPosition);

    /// <summary>
    /// Moves by the delta as it is, without gravity or depth correction.
    /// </summary>
    void MoveSimple(Vector3 deltaPosition);

    void Rotate(Quaternion deltaRotation);

    /// <summary>
    /// Called when the motor becomes the active one.
    /// </summary>
    void OnEnter();

    /// <summary>
    /// Called when another motor takes over.
    /// </summary>
    void OnExit();
}
