/*
 * On Awake, makes this object's UI2DSprite fully opaque.
 */
using UnityEngine;

public class StartDark : MonoBehaviour {

    private UI2DSprite sprite;

    void Awake()
    {
        sprite = GetComponent<UI2DSprite>();
        sprite.alpha = 1;
    }
}
