/*
 * A timed shield whose collider, renderer and isActivated flag switch together: it turns off after
 * lifetime seconds or once hp drops to zero.
 */
using UnityEngine;
using System.Collections;

public class Shield : MonoBehaviour {

    public bool isActivated;
    public float lifetime = 5;
    public int hp = 100;

    private Collider _collider;
    private Renderer _renderer;

	void Awake () {
        _collider = GetComponent<Collider>();
        _renderer = GetComponent<Renderer>();
	}

    public void GetHit(int damage)
    {
        hp -= damage;
        if (hp <= 0)
        {
            // Stopping the timeout first leaves no coroutine running once the shield is down.
            StopAllCoroutines();
            Activate(false);
        }
    }

    public void Activate(bool activate)
    {
        if (activate)
        {
            // Restarting cancels any earlier timeout, so each activation gets a full lifetime; hp
            // is not reset here.
            StopAllCoroutines();
            StartCoroutine(ActivateCR());
        }

        _collider.enabled = activate;
        _renderer.enabled = activate;
        isActivated = activate;
    }

    IEnumerator ActivateCR() {
        yield return new WaitForSeconds(lifetime);
        Activate(false);
    }
}
