/*
 * Base for the shoot buttons; it keeps the last pressed state passed to OnPress, which IsPressed
 * returns.
 */
using UnityEngine;

public class ShootButton : MonoBehaviour {

    public GameShipController shipController;
    bool isPressed = false;

    public virtual void OnPress(bool isPressed)
    {
        this.isPressed = isPressed;
    }

    public bool IsPressed()
    {
        return isPressed;
    }
}
