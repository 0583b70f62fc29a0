/*
 * When enabled, detaches the object from its parent if unParent is set, then destroys it after
 * destroyDelay seconds.
 */
using UnityEngine;

public class OnEnableDestroyAndUnparent : MonoBehaviour {

    public float destroyDelay = 5;
    public bool unParent = true;

    void OnEnable() {
        if (unParent)
            transform.parent = null;

        Destroy(gameObject, destroyDelay);
    }
}
