/*
 * Stores a PlayAgain code, drops any Photon connection and reloads the current scene.
 */
using UnityEngine;

public class RestartButton : MonoBehaviour
{
    void OnClick() {
        ConnectionController connection = GameController.instance.photonConnectionController;
        // Offline play with no ranked bot name stores 3; otherwise a Ranked match stores 1 and any
        // other type stores 2.
        PlayerPrefs.SetInt("PlayAgain", PhotonNetwork.offlineMode && connection.rankedBotName == string.Empty ? 3 : connection.matchSettings.type == MatchType.Ranked ? 1 : 2);
        if (PhotonNetwork.connected) {
            PhotonNetwork.Disconnect();
        }
        Application.LoadLevel(Application.loadedLevel);
    }
}
