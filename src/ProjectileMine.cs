/*
 * A mine that stays where it is placed, waits for another ship to come within sensorRadius, then
 * flies to that ship and explodes. The owning client polls for ships and announces the target with
 * EnemyDetectedRPC. Every client then moves the mine over about one second, and the owner sends
 * the explosion RPC afterwards. If no ship comes near within its life time, the scheduled
 * DestroyMe removes it.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class ProjectileMine : Projectile
{
    public float sensorRadius = 4f;

	public override void Awake()
	{
        projectileData.id = 12;
		base.Awake ();

        Invoke("DestroyMe", projectileData.life_time);
        if (photonView.isMine)
        {
            StartCoroutine("SensorCR");
        }
    }

    /// <summary>
    /// Every 0.1 s, checks the Ships layer within sensorRadius. The first ship that is not the
    /// owner is announced to all clients and the scan ends, so a mine triggers only once.
    /// </summary>
    IEnumerator SensorCR()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, sensorRadius, LayerMask.GetMask("Ships"));
            foreach (Collider2D col in colliders)
            {
                if (col.gameObject != _owner.gameObject)
                {
                    photonView.RPC("EnemyDetectedRPC", PhotonTargets.All, col.transform.position.x, col.transform.position.y, PhotonNetwork.time);
                    yield break;
                }
            }
        }
    }

    [PunRPC]
    public void EnemyDetectedRPC(float posX, float posY, double timeStamp)
    {
        MasterAudio.PlaySound3DAtTransformAndForget("Utilities-Mine or System activation-13_edit", transform);
        StartCoroutine(MoveToEnemyOverSeconds(transform.position, new Vector3(posX, posY), 1f, timeStamp));
    }

    IEnumerator MoveToEnemyOverSeconds(Vector3 from, Vector3 to, float duration, double timeStamp)
    {
        // The pending self-destruct is cancelled so the mine cannot vanish during the dive or the
        // pause before it explodes.
        if (IsInvoking("DestroyMe"))
        {
            CancelInvoke("DestroyMe");
        }

        if (!_rigidbody)
        {
            _rigidbody = GetComponent<Rigidbody2D>();
        }

        // The dive lasts 1 s plus the delay since the owner's timestamp.
        float timeDif = Mathf.Abs((float)(PhotonNetwork.time - timeStamp));
        duration += timeDif;
        float elapsedTime = 0f;

        this.startingPos = from;

        while (elapsedTime < duration)
        {
            Vector3 dir = to - transform.position;
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            angle -= 90f;

            Vector3 pos = Vector3.Lerp(from, to, elapsedTime / duration);
            
            if(_rigidbody)
            {
                _rigidbody.MovePosition(pos);
            }
            else
            {
                transform.position = pos;
            }

            elapsedTime += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }

        if (_rigidbody)
        {
            _rigidbody.MovePosition(to);
        }
        else
        {
            transform.position = to;
        }

        // Short pause at the target before the owner announces the explosion to all clients.
        yield return new WaitForSeconds(0.5f);

        if (photonView.isMine)
            photonView.RPC("ProjectileHitRPC", PhotonTargets.All, false, transform.position.x, transform.position.y);
    }

    /// <summary>
    /// Overridden to show the mine without moving it, so it stays at its spawn point until a target
    /// is detected.
    /// </summary>
    public override IEnumerator MoveOverSeconds(Vector3 from, Vector3 to, float duration, double timeStamp)
    {
        Show(true);
        yield break;
    }
}
