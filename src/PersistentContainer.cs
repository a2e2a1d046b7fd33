/*
 * Only logs an error naming this component, with its game object as context.
 */
using UnityEngine;

public class PersistentContainer : MonoBehaviour
{
    private void Awake()
    {
        Debug.LogError("The component PersistentContainer is no longer supported.", gameObject);
    }
}
