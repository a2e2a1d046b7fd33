// Stands for UMADynamicAvatar of the UMA avatar builder: the avatar component. Initialize gives it its UMAData (on
// the same object); Show asks for a full build. In the game's UMA version it sits in the global namespace
// (RuntimeAvatarGenerator names it without `using UMA`, while it writes UMA.SlotData, UMA.UMADnaHumanoid, ...).
using UMA;
using UnityEngine;

public class UMADynamicAvatar : MonoBehaviour
{
    public UMAData umaData;

    public UMAGeneratorBase umaGenerator;

    public RuntimeAnimatorController animationController;

    public void Initialize()
    {
        if (umaData == null)
        {
            umaData = GetComponent<UMAData>();
            if (umaData == null) umaData = gameObject.AddComponent<UMAData>();
        }
    }

    public void Show()
    {
        Initialize();
        umaData.Dirty(true, true, true);
    }
}
