/*
 * Only logs an error naming this component, with its game object as context.
 */
using UnityEngine;

public class LoadProfilePrefsOnStart : MonoBehaviour
{
    private void Awake()
    {
        Debug.LogError("The component LoadProfilePrefsOnStart is no longer supported.", gameObject);
    }
}
