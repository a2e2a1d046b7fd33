using UnityEngine;

#if UNITY_5_3
using UnityEngine.SceneManagement;
#endif

using DarkTonic.MasterAudio;

public class DynamicSoundGroupManager : MonoBehaviour
{
    [SerializeField]
    private GameObject[] m_dynamicSoundGroups;

    private void Awake()
    {
        for (int i = 0; i < m_dynamicSoundGroups.Length; i++)
        {
            Instantiate(m_dynamicSoundGroups[i]);
        }
    }
}
