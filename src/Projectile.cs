/*
 * Moves networked shots from the firing ship along a straight line and applies their hits.
 * ProjectileData holds a shot's tuning values and has a copy constructor. Awake swaps in the
 * database entry matching projectileData.id and hides the renderers. On the owning client, Shoot
 * spends energy and sends ShootRPC to all clients. Each client then shows the shot and runs
 * MoveOverSeconds, ending in DestroyMe. Only the owner handles hits and deflections, and it sends
 * the visible results back out by RPC.
 */
using UnityEngine;
using System.Collections;
using System;
using Random = UnityEngine.Random;

[System.Serializable]
public class ProjectileData
{
    public float aoe;
    public float damage;
    public float max_distance;
    public float speed;
    public float energy_cost;
    public float life_time;
    public float cooldown;
    public int id;
    public string prefabName;
    public string launchSound;
    public string hitSound;
    public string explosionName;
    public bool use_press;

    public ProjectileData()
    {
    }

    public ProjectileData(ProjectileData other)
    {
        aoe = other.aoe;
        damage = other.damage;
        max_distance = other.max_distance;
        speed = other.speed;
        energy_cost = other.energy_cost;
        life_time = other.life_time;
        cooldown = other.cooldown;
        id = other.id;
        prefabName = other.prefabName;
        launchSound = other.launchSound;
        hitSound = other.hitSound;
        explosionName = other.explosionName;
        use_press = other.use_press;
    }
}
public class Projectile : MonoBehaviour {

    public ProjectileData projectileData;

    public GameShipController _owner;
    protected Vector3 startingPos;
    protected Rigidbody2D _rigidbody;
    protected float aiTimer;
    protected float aiWaitTime = 2f;
    protected Collider2D _collider;
    public PhotonView photonView;
    public Vector2 AiPressRandomRange;

    public Renderer[] renderers;

    public virtual void Awake()
    {        
        aiWaitTime = Random.Range(AiPressRandomRange.x, AiPressRandomRange.y);
        _rigidbody = GetComponent<Rigidbody2D>();
        _collider = GetComponent<Collider2D>();

        if (_collider) {
            _collider.isTrigger = true;
        }
        
        if (!photonView)
            photonView = PhotonView.Get(this);

        // Only id needs setting in the prefab; every other field is replaced from the database
        // entry with that id.
        projectileData = MonoSingleton<LocalShipDataBase>.instance.availableProjectiles[projectileData.id];

        Show(false);
    }

    void Start ()
    {
	}  
	
    public virtual void Shoot(GameShipController owner)
    {
        if (photonView && !photonView.isMine)
            return;

        if (owner)
            _owner = owner;

        Vector3 from = transform.position;
        Vector3 to = from + transform.up * projectileData.max_distance;

        // Travel distance is always max_distance because transform.up is unit length. The owner's
        // speed is added to the shot speed: with max_distance 10, speed 8 and the ship moving at
        // 2, the duration is 1 second.
        float duration = Vector3.Distance(from, to) / (projectileData.speed + _owner.GetComponent<Rigidbody2D>().velocity.magnitude);

        // If energy falls short, the shot returns here without cost or RPC and stays hidden.
        if (_owner.shipData.energy < projectileData.energy_cost)
            return;

        _owner.AdjustEnergy(-projectileData.energy_cost);

        photonView.RPC("ShootRPC", PhotonTargets.All, from, to, duration, PhotonNetwork.time);
        PhotonNetwork.SendOutgoingCommands();
    }

    [PunRPC]
    public virtual void ShootRPC(Vector3 from, Vector3 to, float duration, double timeStamp)
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransformAndForget(projectileData.launchSound, transform);
        
        startingPos = new Vector3(transform.position.x, transform.position.y, transform.position.z);
        if (!_owner)
            _owner = MonoSingleton<GamePlayerController>.instance.enemyShipController;
       
        // On other clients, the start point is moved to one unit ahead of the owner as seen
        // locally, so the shot leaves the ship where that client draws it.
        if (!_owner.photonView.isMine)
            from = new Vector3(_owner.transform.position.x, _owner.transform.position.y) + _owner.transform.up;

        transform.position = from;
        Show(true);
        StartCoroutine(MoveOverSeconds(from, to, duration, timeStamp));
    }

    public virtual IEnumerator MoveOverSeconds(Vector3 from, Vector3 to, float duration, double timeStamp)
    {
        if (!_rigidbody)
            _rigidbody = GetComponent<Rigidbody2D>();

        // The message delay lengthens the flight, not the start time. A 1 second shot received 0.1
        // seconds late takes 1.1 seconds to reach the same end point.
        float timeDif = Mathf.Abs((float)(PhotonNetwork.time - timeStamp));
        duration += timeDif;

        float elapsedTime = 0f;

        startingPos = from;
        
        while (elapsedTime < duration)
        {
            // The target direction
            Vector3 dir = (to - this.transform.position);

            // Get rotation
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

            // Subtract 90 degree
            angle -= 90;

            // The sprite's up faces the target, which is why 90 degrees is taken off the atan2
            // angle.
            transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            Vector3 pos = Vector3.Lerp(from, to, (elapsedTime / duration));

            if (_rigidbody)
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
        // The loop stops before t reaches 1, so the shot is snapped to the exact end point here.
        if (_rigidbody)
        {
            _rigidbody.MovePosition(to);
        }
        else
        {
            transform.position = to;
        }

        OnMoveOverSecondsEnded();
    }

    public virtual void OnMoveOverSecondsEnded()
    {
        DestroyMe();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (photonView && !photonView.isMine)
            return;

        ProjectileHit(other.gameObject);
    }

    public virtual void Show(bool show)
    {
        foreach(Renderer r in renderers)
        {
            if(r != null)
                r.enabled = show;
        }
    }

    protected virtual void ProjectileHit(GameObject hitGO) {
        if (photonView && !photonView.isMine)
            return;

        if (PhotonNetwork.offlineMode && hitGO.tag == "Enemy")
        {
        }

        // Anything outside the Ships and Asteroids layers is ignored, and the shot carries on.
        if (hitGO.layer != LayerMask.NameToLayer("Ships") && hitGO.layer != LayerMask.NameToLayer("Asteroids")) {
            return;
        }

        // DontRequireReceiver lets objects without a GetHit handler take the hit without an error.
        hitGO.SendMessage("GetHit", projectileData.damage, SendMessageOptions.DontRequireReceiver);

        Collider2D col = hitGO.GetComponent<Collider2D>();
        // The hit point is the nearest point on the target's bounds, sent as two floats so every
        // client spawns the explosion in the same place.
        Vector3 hitPos = col.bounds.ClosestPoint(transform.position);

        photonView.RPC("ProjectileHitRPC", PhotonTargets.All, hitGO.CompareTag("Shield"), hitPos.x, hitPos.y);
    }

    [PunRPC]
    protected virtual void ProjectileHitRPC(bool isShield, float hitPosX, float hitPosY)
    {
        string sound = projectileData.hitSound;
        // The explosion prefab is loaded by name from Resources and removed after 5 seconds.
        GameObject explosionGO = Instantiate(Resources.Load(projectileData.explosionName), new Vector2(hitPosX, hitPosY), transform.rotation) as GameObject;
        Destroy(explosionGO, 5f);

        DestroyMe();
        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget(sound, null);
    }

    public virtual bool Deflect()
    {
        int mask = LayerMask.GetMask("Asteroids");
        // The ray starts one unit behind the shot and checks 5 units ahead, on the asteroid layer
        // only.
        RaycastHit2D hit = Physics2D.Raycast(transform.position - transform.up, transform.up, 5f, mask);
        if (hit)
        {
            photonView.RPC("DeflectionMoveRPC", PhotonTargets.All, hit.normal.x, hit.normal.y, PhotonNetwork.time);
            return true;
        }
        return false;
    }

    [PunRPC]
    public void DeflectionMoveRPC(float normalX, float normalY, double timeStamp)
    {
        Vector2 normal = new Vector2(normalX, normalY);
        // The heading is mirrored about the surface normal, so a shot heading (0,1) that meets
        // normal (0,-1) turns to (0,-1). It then travels 6 units over 0.5 seconds plus the message
        // delay.
        Vector2 reflected = Vector2.Reflect(transform.up, normal);

        StopAllCoroutines();

        float durationFix = 0.5f;
        Vector3 from = transform.position;
        Vector3 to = transform.position + new Vector3(reflected.x, reflected.y) * 6f;

        StartCoroutine(MoveOverSeconds(from, to, durationFix, timeStamp));
    }

    public virtual void DestroyMe()
    {
        //Stop sounds
        if (photonView && !photonView.isMine)
            return;

        DarkTonic.MasterAudio.MasterAudio.StopAllSoundsOfTransform(transform);
        MonoSingleton<ProjectileController>.instance.Remove(this);

        // Press-type shots are tracked as the owner's activeShot, so that reference is cleared
        // when the shot ends.
        if (projectileData.use_press)
            _owner.activeShot = null;

        if (photonView)
            PhotonNetwork.Destroy(gameObject);
        else
            Destroy(gameObject);
    }

    public virtual void FixedUpdate()
    {
    }

    public virtual void Update()
    {
    }
}
