/*
 * Reloads the scene at build index 0 when clicked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ButtonRetryLogin : MonoBehaviour {

	void OnClick () {
        SceneManager.LoadScene(0);
    }
}
