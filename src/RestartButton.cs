using UnityEngine;

public class RestartButton : MonoBehaviour
{
    /// <summary>
    /// Leaves the Photon room before reloading so the reloaded scene starts from a fresh
    /// connection.
    /// </summary>
    void OnClick() {
        if (PhotonNetwork.connected) {
            PhotonNetwork.Disconnect();
        }
        Application.LoadLevel(Application.loadedLevel);
    }
}
