using UnityEngine;
using Beldavik.UI;
using UnityEngine.Events;

/// <summary>
/// Open/Close side bar menu buttons.
/// </summary>
public class MenuSidebar : MonoBehaviour
{
    /// <summary>
    /// Wired in the inspector. Open and Close only raise these events.
    /// </summary>
    [SerializeField]
    UnityEvent m_onOpen = default;
    [SerializeField]
    UnityEvent m_onClose = default;
    [SerializeField]
    UnityEvent m_onForceClose = default;

    /// <summary>
    /// Open callback.
    /// </summary>
    public void Open()
    {
        m_onOpen.Invoke();
    }

    /// <summary>
    /// Close callback.
    /// </summary>
    public void Close()
    {
        m_onClose.Invoke();
    }

    public void ForceClose()
    {
        m_onForceClose.Invoke();
    }   
}
