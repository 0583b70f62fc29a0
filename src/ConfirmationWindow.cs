/*
 * Shows a message and reports the user's choice by sending a named method, with true on confirm or
 * false on cancel, to a stored object, then hides itself. Init must run first to set the target.
 */
using UnityEngine;

public class ConfirmationWindow : MonoBehaviour {

    public UILabel InfoLabel;

    private GameObject callbackObject;
    private string callbackMethod;

    public void Init(GameObject callbackObject, string callbackMethod, string displayMsg) {
        this.callbackObject = callbackObject;
        this.callbackMethod = callbackMethod;

        InfoLabel.text = displayMsg;

        NGUITools.BringForward(gameObject);
    }

    public void OnConfirm() {
        callbackObject.SendMessage(callbackMethod, true);

        gameObject.SetActive(false);
    }

    public void OnCancel() {
        callbackObject.SendMessage(callbackMethod, false);

        gameObject.SetActive(false);
    }
}
