// Stand-in for the billing plugin's purchase request: a coroutine yields it until the Play Store answers.
using UnityEngine;

public class GooglePurchaseTask : CustomYieldInstruction
{
    public GooglePurchaseTask(bool success, string error)
    {
        Success = success;
        Error = error;
    }

    public bool Success { get; private set; }

    /// <summary>
    /// Why the purchase failed, or null when it succeeded.
    /// </summary>
    public string Error { get; private set; }

    /// <summary>
    /// The stand-in answers at once.
    /// </summary>
    public override bool keepWaiting
    {
        get { return false; }
    }
}
