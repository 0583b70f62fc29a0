/*
 * Reacts to ships hitting the arena border according to the BorderController's current mode. Only
 * the client that owns the controller's PhotonView handles collisions. It pushes or weighs down
 * the ship's Rigidbody2D locally and sends effect RPCs through the ship's own view so all clients
 * show them. In offline mode, AI ships also pick a new target after touching the border.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BorderLine : MonoBehaviour
{

    public bool testshake;
    public float bounceForce;
    private float shakeTimer = 0;
    /// <summary>
    /// Shake effects are sent at most once per 0.05 seconds; Update advances shakeTimer.
    /// </summary>
    private float shakeCd = .05f;

    private float stayTimer = 0;
    private float stayCd = 1;
    private Collision2D stayingCol;

    // Update is called once per frame
    void Update()
    {

        shakeTimer += Time.deltaTime;


        // An Inspector toggle that runs the collision handler once and then clears itself.
        if (testshake)
        {
            testshake = false;
            OnCollisionEnter2D(null);
        }
    }

    public void OnCollisionEnter2D(Collision2D coll)
    {
        // Only the owner of the controller's view applies effects, so each hit is handled once
        // rather than on every client.
        if (!PhotonView.Get(MonoSingleton<BorderController>.instance).isMine)
        {
            return;
        }

        switch (MonoSingleton<BorderController>.instance.borderMode)
        {

            case BorderController.BorderMode.Bounce:
                Bounce(coll);
                break;
            case BorderController.BorderMode.Freeze:
                Freeze(coll);
                break;
            case BorderController.BorderMode.Burn:
                Burn(coll);
                break;
            default:
                break;
        }


        if (PhotonNetwork.offlineMode)
        {
            AIMovement aiMovement = coll.gameObject.GetComponentInParent<AIMovement>();
            if (aiMovement != null)
            {
                aiMovement.SetNewTargetPos();
            }
        }
    }

    void Burn(Collision2D coll)
    {
        StartCoroutine(BurnCR(coll));
    }

    IEnumerator BurnCR(Collision2D coll)
    {
        Rigidbody2D rb = coll.gameObject.GetComponentInParent<Rigidbody2D>();

        // The burning effect is sent only when the ship controller still has a ship transform.
        Transform ship = rb.GetComponent<GameShipController>().ship;

        if (!ship)
        {
            yield break;
        }
        PhotonView.Get(rb).RPC("PlayEffetRPC", PhotonTargets.All, (int)Thor.PlayerEffectType.burning);
    }

    void Freeze(Collision2D coll)
    {
        StartCoroutine(FreezeCR(coll));
    }

    IEnumerator FreezeCR(Collision2D coll)
    {
        // Raising the mass to 200 makes the same forces move the ship far less for the 3 seconds.
        float targetFreezeMass = 200;

        Rigidbody2D rb = coll.gameObject.GetComponentInParent<Rigidbody2D>();

        // Skips ships already at the freeze mass, so an overlapping freeze doesn't save 200 as the
        // original and leave the ship heavy.
        if (rb.mass == targetFreezeMass)
        {
            yield break;
        }


        Transform ship = rb.GetComponent<GameShipController>().ship;

        if (!ship)
        {
            yield break;
        }

        PhotonView.Get(rb).RPC("PlayEffetRPC", PhotonTargets.All, (int)Thor.PlayerEffectType.freezing);

        float originalMass = rb.mass;
        rb.mass = targetFreezeMass;

        yield return new WaitForSeconds(3);

        rb.mass = originalMass;
    }
    void Bounce(Collision2D coll)
    {

        Rigidbody2D rb = coll.gameObject.GetComponentInParent<Rigidbody2D>();

        Vector2 hitPosition = coll.contacts[0].point;


        // The vector from the other object's position to the contact point is mirrored about the
        // contact normal to get the push direction.
        Vector2 incomingVector = hitPosition - (Vector2)coll.transform.position;


        Vector2 reflectVector = Vector2.Reflect(incomingVector, coll.contacts[0].normal);

        Vector2 vel = rb.velocity;

        if (shakeTimer > shakeCd)
        {
            shakeTimer = 0;
            PhotonView.Get(rb).RPC("PlayEffetRPC", PhotonTargets.All, (int)Thor.PlayerEffectType.shaking);
        }
        // Impulse strength adds the ship's speed to the base force. With bounceForce 500 and speed
        // 10, the reflected vector is scaled by 510. Applying it at the contact point can also add
        // spin.
        rb.AddForceAtPosition(reflectVector * (bounceForce + vel.magnitude), coll.contacts[0].point, ForceMode2D.Impulse);


    }

    void OnCollisionExit2D(Collision2D coll)
    {
        if (coll == stayingCol)
        {
            stayingCol = null;
            stayTimer = 0;
        }

    }
}
