using Beldavik.UI;
using TeamUtility.IO;
using UnityEngine;

/// <summary>
/// The in-game gem shop that the player creates at start. The GemShop button (a key, or the
/// mobile button) opens its cash shop screen while the player can be controlled.
/// </summary>
public class GemShop : MonoBehaviour
{
    [SerializeField]
    private MenuStateMachine m_menuStateMachine;

    [SerializeField]
    private string m_shopStateID = "UICashShopScreen";

    private void Update()
    {
        if (InputManager.GetButtonDown("GemShop"))
        {
            PlayerController player = PlayerController.GetInstance();
            if (player != null && player.IsControllable)
            {
                Open();
            }
        }
    }

    /// <summary>
    /// Opens the cash shop screen over the current menu.
    /// </summary>
    public void Open()
    {
        if (m_menuStateMachine != null)
        {
            m_menuStateMachine.PushState(m_shopStateID);
        }
    }
}
