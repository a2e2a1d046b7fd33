using UnityEngine;

/// <summary>
/// An AI module that reads the character's animator and must be told when the body is rebuilt with a new one.
/// </summary>
public interface IRequireRuntimeAnimator
{
    /// <summary>
    /// Replaces the animator the module reads.
    /// </summary>
    void SetAnimator(Animator animator);
}
