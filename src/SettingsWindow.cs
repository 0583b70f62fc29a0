/*
 * Drives a settings screen with three jobs. Two sliders store the music and sound-effect volumes
 * in PlayerPrefs and pass them to MasterAudio's persistent settings. A Google sign-in flow links
 * or switches the account through ServerController, whose outcomes arrive in the On...Ended and
 * OnRegisterNewUser handlers. A clear-data button wipes PlayerPrefs after three confirmations.
 * Every question goes through the shared confirmation window, which is given this object and the
 * name of the bool handler that takes the answer. The UseGoogleServices flag is copied into a
 * field before sign-in so that failed server steps can put it back.
 */
using DarkTonic.MasterAudio;
using NPBinding = VoxelBusters.NativePlugins.NPBinding;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class SettingsWindow : MonoBehaviour {

    public UISlider sliderMusic;
    public UISlider sliderSoundFX;
    /// <summary>
    /// Holds the UseGoogleServices value read just before sign-in sets it to 1;
    /// OnEditUserDetailsEnded and OnLoginEnded write it back on failure.
    /// </summary>
    int useGoogle;

	void Start () 
    {
        // Missing keys read as 0, so both sliders start at zero on a first run.
        sliderMusic.value = PlayerPrefs.GetFloat("MusicVolume");
        sliderSoundFX.value = PlayerPrefs.GetFloat("SoundFXVolume");
	}

    public void OnMuslicSliderChanged(float value)
    {
        PlayerPrefs.SetFloat("MusicVolume", value);
        DarkTonic.MasterAudio.PersistentAudioSettings.MusicVolume = value;
    }

    public void OnSoundFXSliderChanged(float value)
    {
        PlayerPrefs.SetFloat("SoundFXVolume", value);
        DarkTonic.MasterAudio.PersistentAudioSettings.MixerVolume = value;
    }

    public void OnClickGoogleLogIn()
    {
        // A flag value other than 0 or 1 leaves the question text empty.
        int useGoogle = PlayerPrefs.GetInt("UseGoogleServices");
        string confirmationString = string.Empty;
        if (useGoogle == 0)
        {
            confirmationString = "Do you want to use google services to save your progress?";
        }
        if (useGoogle == 1)
        {
            confirmationString = "Do you want to switch google accounts?";
        }

        MonoSingleton<GUIController>.instance.confirmationWindow.gameObject.SetActive(true);
        // The handler is passed by name as a string, so renaming OnAgreeToUseGoogle means changing
        // this string too.
        MonoSingleton<GUIController>.instance.confirmationWindow.
        Init(gameObject, "OnAgreeToUseGoogle", confirmationString);
    }

    public void OnAgreeToUseGoogle(bool accepted)
    {
        if (!accepted)
            return;

        useGoogle = PlayerPrefs.GetInt("UseGoogleServices");

        // An already authenticated user is signed out first, so Authenticate always runs a fresh
        // sign-in.
        if (NPBinding.GameServices.LocalUser.IsAuthenticated)
        {
            MonoSingleton<NativePluginsController>.instance.SignOut();
        }

        NPBinding.GameServices.LocalUser.Authenticate(delegate(bool _success, string _error) {
            if (_success)
            {
                Debug.Log("Sign-In Successfully");
                print("Local User Details : " + NPBinding.GameServices.LocalUser.ToString());

                string id = NPBinding.GameServices.LocalUser.Identifier;
                string email = NPBinding.GameServices.LocalUser.Name + "@players.example";
                string username = NPBinding.GameServices.LocalUser.Name;

                // The flag becomes 1 as soon as sign-in succeeds, before the server answers; the
                // failure handlers restore the earlier value from the field.
                PlayerPrefs.SetInt("UseGoogleServices", 1);
                PlayerPrefs.Save();

                // Traced by the flag read before sign-in: 1 calls Register with the new account's
                // details, 0 calls EditUserDetails, and any other value makes no server call.
                if (useGoogle == 1)
                {
                    MonoSingleton<ServerController>.instance.Register(username, string.Empty, 
                        email, id, this.gameObject);
                }
                else if (useGoogle == 0)
                {
                    MonoSingleton<ServerController>.instance.EditUserDetails(username, string.Empty,
                        email, id, this.gameObject);
                }
            }
            else
            {
                Debug.Log("Sign-In Failed with error " + _error);
            }
        }
        );
    }

    public void OnEditUserDetailsEnded(bool succesful, string result)
    {
        // A failed edit whose result mentions goog_token and "already in use" means the account is
        // linked elsewhere, so the player is offered a login into it instead.
        if (!succesful && result.Contains("goog_token") && result.Contains("This value is already in use"))
        {
            MonoSingleton<GUIController>.instance.confirmationWindow.gameObject.SetActive(true);
            MonoSingleton<GUIController>.instance.confirmationWindow.
            Init(gameObject, "OnAgreeToLoginActiveAccount", 
            "This account is already in use, logging in with it will delete all progress made as guest.\n Are you sure you want to log in?");
        }
        else if(succesful)
        {
            SceneManager.LoadScene(0);
        }
        else
        {
            print("edit user details failed");
            // The account was not linked: the flag goes back to its value from before sign-in.
            PlayerPrefs.SetInt("UseGoogleServices", useGoogle);
            PlayerPrefs.Save();
        }
    }

    public void OnAgreeToLoginActiveAccount(bool agreed)
    {
        if (agreed)
        {
            // Logs in with empty credentials and the game-services identifier as the account key.
            MonoSingleton<ServerController>.instance.Login(string.Empty, string.Empty, string.Empty,
                    this.gameObject, NPBinding.GameServices.LocalUser.Identifier);
        }
        else
        {
            // Declining keeps the player a guest, so the flag drops back to 0.
            PlayerPrefs.SetInt("UseGoogleServices", 0);
            PlayerPrefs.Save();
        }
    }

    public void OnLoginEnded(bool succesful)
    {
        if (succesful)
        {
            SceneManager.LoadScene(0);
        }
        else
        {
            print("edit user details failed");
            PlayerPrefs.SetInt("UseGoogleServices", useGoogle);
            PlayerPrefs.Save();
        }
    }

    public void OnRegisterNewUser(bool succesful)
    {
        if (succesful)
        {
            SceneManager.LoadScene(0);
        }
        else
        {
            print("edit user details failed");
        }
    }

    public void Back()
    {
        MonoSingleton<GUIController>.instance.OnMainMenu();
    }

    public void ClearData()
    {
        MonoSingleton<GUIController>.instance.confirmationWindow.gameObject.SetActive(true);
        MonoSingleton<GUIController>.instance.confirmationWindow.
            Init(gameObject, "OnConfirmClear1", "Are you sure you want to clear all local data?");
    }

    /// <summary>
    /// First of three confirmations; each accepted answer opens the next question from a coroutine,
    /// and only the third clears data.
    /// </summary>
    void OnConfirmClear1(bool isConfirmed)
    {
        if (!isConfirmed)
            return;
        print("OnConfirmClear1");
            StartCoroutine(Confirm1());
    }

    private IEnumerator Confirm1()
    {
        // Showing the next question is deferred until the end of the current frame.
        yield return new WaitForEndOfFrame();
        
        MonoSingleton<GUIController>.instance.confirmationWindow.gameObject.SetActive(true);
        MonoSingleton<GUIController>.instance.confirmationWindow.
            Init(gameObject, "OnConfirmClear2", "Are you really sure you want to clear all local data?");
    }

    void OnConfirmClear2(bool isConfirmed)
    {
        if (!isConfirmed)
            return;
        print("OnConfirmClear2");
        StartCoroutine(Confirm2());
    }

    private IEnumerator Confirm2()
    {
        yield return new WaitForEndOfFrame();

        MonoSingleton<GUIController>.instance.confirmationWindow.gameObject.SetActive(true);
        MonoSingleton<GUIController>.instance.confirmationWindow.
            Init(gameObject, "OnConfirmClear3", "Are you really really sure you want to clear all local data?");
    }

    void OnConfirmClear3(bool isConfirmed)
    {
        print("OnConfirmClear3");
        if (!isConfirmed)
            return;
        // Deletes every PlayerPrefs key, including both volumes, UseGoogleServices and
        // ShowTutorial, then reloads the current scene.
        PlayerPrefs.DeleteAll();
        Application.LoadLevel(Application.loadedLevel);
    }
}
