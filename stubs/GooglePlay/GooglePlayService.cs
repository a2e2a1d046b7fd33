// Stand-in for Google Play services as the game reaches them: the Google account sign-in, saved games in the
// cloud and Play Store billing. Signing in is the host's part (IsConnected); cloud saves are kept in a folder
// under Application.persistentDataPath; billing answers unpaid (see GoogleBilling). Compiled into the game's
// assembly because its cloud saves are the game's own types.
using System;

public static class GooglePlayService
{
    private static bool s_isConnected;
    private static GoogleCloudSave s_cloudSave = new GoogleCloudSave();
    private static GoogleBilling s_billing = new GoogleBilling();

    /// <summary>
    /// Raised when the player stops being signed in to a Google account.
    /// </summary>
    public static event Action Disconnected;

    /// <summary>
    /// Whether the player is signed in to a Google account; the host's part sets it.
    /// </summary>
    public static bool IsConnected
    {
        get { return s_isConnected; }
        set
        {
            bool wasConnected = s_isConnected;
            s_isConnected = value;
            if (wasConnected && !value && Disconnected != null)
            {
                Disconnected();
            }
        }
    }

    public static GoogleCloudSave CloudSave
    {
        get { return s_cloudSave; }
    }

    public static GoogleBilling Billing
    {
        get { return s_billing; }
    }

    /// <summary>
    /// Stand-in only (tests): signed out without raising Disconnected, no listeners, no products, no purchases.
    /// </summary>
    public static void Reset()
    {
        s_isConnected = false;
        Disconnected = null;
        s_cloudSave = new GoogleCloudSave();
        s_billing = new GoogleBilling();
    }
}
