/*
 * Only logs an error on Awake saying the component is no longer supported, pointing at its game
 * object.
 */
using UnityEngine;

namespace Beldavik.Tests
{
    public class PersistentEnemyDeath : MonoBehaviour
    {
        void Awake()
        {
            Debug.LogError("The component PersistentEnemyDeath is no longer supported", gameObject);
        }
    }
}
