/*
 * Shows one text message at a time as a popup that scales up from zero, stays for m_showTime, then
 * scales back down and hides its root. Update drives a four-state cycle, Closed to Opening to Open
 * to Closing and back to Closed, with each step timed by TimeManager. SetVisible controls whether
 * new messages may open it at all. Close starts the shrink, and ForceClose hides it at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationPopup : MonoBehaviour
{
    private enum State
    {
        Opening,
        Open,
        Closing,
        Closed
    }

    [Header("Parameters")]
    [SerializeField]
    private RectTransform   m_root;
    [SerializeField]
    private RectTransform   m_popup;
    [SerializeField]
    private Text            m_text;
    [SerializeField]
    private float           m_showTime;
    /// <summary>
    /// Seconds for the x and y scale to grow from 0 to 1, each axis timed on its own.
    /// </summary>
    [SerializeField]
    private Vector2         m_scaleUpTime;
    [SerializeField]
    private Vector2         m_scaleDownTime;
    
    /// <summary>
    /// While false, PushNotification ignores new messages, but a popup already showing finishes its
    /// cycle.
    /// </summary>
    private bool  m_canOpen;
    private float m_openTime;
    private State m_state;

    public void PushNotification(string message)
    {
        if (m_canOpen)
        {
            m_root.gameObject.SetActive(true);
            m_popup.localScale = Vector3.zero;
            m_text.text = message;
            // The show time counts from this push, so time spent opening is part of m_showTime. A
            // push while already showing replaces the text and restarts from scale zero.
            m_openTime  = TimeManager.time;
            m_state     = State.Opening;
        }
    }

    public void Close()
    {
        // Closing from Opening shrinks from whatever scale was reached.
        if (m_state != State.Closed)
        {
            m_state = State.Closing;
        }
    }

    public void ForceClose()
    {
        if (m_state != State.Closed)
        {
            m_root.gameObject.SetActive(false);
            m_state = State.Closed;
        }
    }

    public void SetVisible(bool visible)
    {
        m_canOpen = visible;
    }
    
    void Awake()
    {
        m_canOpen = true;
        m_state = State.Closed;
    }
    
    void Update()
    {
        switch (m_state)
        {
            case State.Opening:
                {
                    Update_Opening();
                }
                break;

            case State.Open:
                {
                    Update_Open();
                }
                break;

            case State.Closing:
                {
                    Update_Closing();
                }
                break;
        }
    }

    private void Update_Opening()
    {
        Vector3 localScale = m_popup.localScale;
        // MoveTowards steps by 1 / time per second: with m_scaleUpTime.x at 0.5 and delta time
        // 0.1, the x scale grows by 0.2 per frame.
        localScale.x = Mathf.MoveTowards(localScale.x, 1.0f, (1.0f / m_scaleUpTime.x) * TimeManager.deltaTime);
        localScale.y = Mathf.MoveTowards(localScale.y, 1.0f, (1.0f / m_scaleUpTime.y) * TimeManager.deltaTime);
        // Within 0.05 of full, the axis snaps to 1 so the check below can switch to Open.
        if (localScale.x >= 0.95f) localScale.x = 1.0f;
        if (localScale.y >= 0.95f) localScale.y = 1.0f;
        m_popup.localScale = localScale;

        if (Mathf.Approximately(localScale.x, 1.0f) && Mathf.Approximately(localScale.y, 1.0f))
        {
            m_state = State.Open;
        }
    }

    private void Update_Open()
    {
        if (TimeManager.time >= (m_openTime + m_showTime))
        {
            Close();
        }
    }

    private void Update_Closing()
    {
        Vector3 localScale = m_popup.localScale;
        localScale.x = Mathf.MoveTowards(localScale.x, 0.0f, (1.0f / m_scaleDownTime.x) * TimeManager.deltaTime);
        localScale.y = Mathf.MoveTowards(localScale.y, 0.0f, (1.0f / m_scaleDownTime.y) * TimeManager.deltaTime);
        // Same snap near zero; once both axes reach zero, the root is hidden.
        if (localScale.x <= 0.05f) localScale.x = 0.0f;
        if (localScale.y <= 0.05f) localScale.y = 0.0f;
        m_popup.localScale = localScale;

        if (Mathf.Approximately(localScale.x, 0.0f) && Mathf.Approximately(localScale.y, 0.0f))
        {
            m_state = State.Closed;
            m_root.gameObject.SetActive(false);
        }
    }
}
