/*
 * Holds a FacebookController reference and wraps game-services sign-out from the VoxelBusters
 * native plugin.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;

public class NativePluginsController : MonoSingleton<NativePluginsController> {
    #region Fields
    public FacebookController facebookController;
    #endregion

    #region Initialization
    public override void Init() {
        base.Init();

        // Keeps the inspector reference when set; otherwise searches the scene for a
        // FacebookController.
        if(!this.facebookController) { this.facebookController = FindObjectOfType<FacebookController>(); }
    }

    #endregion

    #region Services
    /// <summary>
    /// Returns whatever result holds when SignOut returns. The callback sets it to the reported
    /// success and logs the error on failure; until the callback runs, result stays false.
    /// </summary>
    public bool SignOut() {
        bool result = false;
        NPBinding.GameServices.LocalUser.SignOut(

            (success, error) => {
                result = success;
                if(success) {
                    Debug.Log("Local user is signed out successfully!");
                } else {
                    Debug.Log("Request to signout local user failed.");
                    Debug.Log(string.Format("Error= {0}.", error));
                }
            }
        );

        return result;
    }
    #endregion
}
