using UnityEngine;

/// <summary>
/// UI script for the sidebar menu open button.
/// </summary>
public class MenuSidebarButton : MonoBehaviour
{
    [SerializeField]
    private GameObject m_sideBar = default;
    [SerializeField]
    private GameObject m_questTracker = default;

    /// <summary>
    /// Open side panel callback.
    /// </summary>
    public void OpenSideBar()
    {
        // The sidebar object must have a MenuSidebar component.
        var sidebar = m_sideBar.GetComponent<MenuSidebar>();

        // Activated before Open so the listeners run on an active object.
        m_sideBar.SetActive(true);
        sidebar.Open();
        // The open button and the quest tracker are hidden while the sidebar is shown.
        gameObject.SetActive(false);
        m_questTracker.SetActive(false);
    }
}
