// Stands for UMA.UMAGeneratorBase of the UMA avatar builder: the scene's avatar generator, which avatars and their data
// are pointed at. The builds themselves happen in UMAData.
using UnityEngine;

namespace UMA
{
    public class UMAGeneratorBase : MonoBehaviour
    {
    }
}
