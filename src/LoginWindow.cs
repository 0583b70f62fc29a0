/*
 * Login and registration dialog. The accept handlers send the three input values to
 * ServerController along with this GameObject, and the matching OnLoginEnded and
 * OnEditUserDetailsEnded methods handle the result. On success they store state in PlayerPrefs and
 * reload the current scene. On failure they write a message into the comment label, which OnEnable
 * clears.
 */
using UnityEngine;

public class LoginWindow : MonoBehaviour {
    #region Fields
    public UIInput usernameInput;
    public UIInput passwordInput;
    public UIInput emailInput;

    public UILabel commentLabel;
    #endregion

    #region Initialization and destruction
    protected void OnEnable() {
        this.commentLabel.text = string.Empty;
    }
    #endregion

    #region Initialization
    protected void Update() {
    }
    #endregion

    #region Logic
    public void OnAcceptLogin() {
        print(this.usernameInput.value);

        this.commentLabel.text = "Logging in...";
        MonoSingleton<ServerController>.instance.Login(
            this.usernameInput.value,
            this.passwordInput.value,
            this.emailInput.value,
            this.gameObject,
            string.Empty
        );
    }

    public void OnLoginEnded(bool succesful) {
        if(succesful) {
            // Saves the flag and all three inputs before reloading, because reloading the current
            // level rebuilds the scene and this window with it.
            PlayerPrefs.SetInt("IsRegistered", 1);
            PlayerPrefs.SetString("Username", this.usernameInput.value);
            PlayerPrefs.SetString("Password", this.passwordInput.value);
            PlayerPrefs.SetString("Email", this.emailInput.value);
            Application.LoadLevel(Application.loadedLevel);
        } else {
            // Also clears the GUIController comment text, besides setting this window's own
            // failure message.
            MonoSingleton<GUIController>.instance.commentText.text = string.Empty;
            this.commentLabel.text = "Login failed.";

            print("new login wasnt succesful");
        }
    }

    public void OnAccepRegister() {
        this.commentLabel.text = "Registering...";
        MonoSingleton<ServerController>.instance.EditUserDetails(
            this.usernameInput.value,
            this.passwordInput.value,
            this.emailInput.value,
            string.Empty,
            this.gameObject
        );
    }

    public void OnEditUserDetailsEnded(bool succesful) {
        if(succesful) {
            // Registration success stores only the flag, not the inputs, before reloading.
            PlayerPrefs.SetInt("IsRegistered", 1);
            Application.LoadLevel(Application.loadedLevel);
        } else {
            this.commentLabel.text = "Registration failed. ";
        }
    }

    public void OnCancel() {
        this.gameObject.SetActive(false);
    }
    #endregion
}
