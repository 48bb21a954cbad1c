using UnityEngine;

/// <summary>
/// Sits on the PfUiInternetConnectivityManager prefab under the application object. Each frame it
/// checks whether the device can reach the internet and shows its "no internet" panel while it
/// cannot.
/// </summary>
public class UiInternetConnectivityManager : MonoBehaviour
{
    [SerializeField]
    private GameObject m_noInternetPanel;

    private bool m_isConnected = true;

    void Update()
    {
        bool isConnected = Application.internetReachability != NetworkReachability.NotReachable;
        if (isConnected != m_isConnected)
        {
            m_isConnected = isConnected;
            m_noInternetPanel.SetActive(!isConnected);
        }
    }

    /// <summary>
    /// Back to the connected state with the panel hidden; called when the game restarts.
    /// </summary>
    public void Clear()
    {
        m_isConnected = true;
        m_noInternetPanel.SetActive(false);
    }
}
