/*
 * Holds a bomb that stays loaded while its shoot button is held and, on release, bursts into its
 * child clusters on every client. Shoot picks the GUI button that matches the ship's small or big
 * projectile slot. On the owning client, Update waits for that button to be let go, or for the AI
 * wait to pass, then sends one RPC carrying the network time. Each client then reveals the
 * clusters, gives them this bomb's data and owner, and pushes them outward once that shared time
 * is reached. Cluster hits come back to the bomb by index through ProjectileClusterHitRPC.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class ProjectileClusterBomb : Projectile {

    public SpriteRenderer bombRenderer;
    public ProjectileClusterSingle[] clusters;

    ShootButton button;

    /// <summary>
    /// True from Shoot until release. Update does nothing while it is false.
    /// </summary>
    bool isShooting;
    float timer;

    public override void Shoot(GameShipController owner)
    {
        base.Shoot(owner);

        isShooting = true;

        GUIController guiContoller = MonoSingleton<GUIController>.instance;
        // The button is chosen by comparing this projectile's id with the ship's small slot, and
        // any other id is taken as the big slot.
        if (_owner.shipData.projectile_small_index == projectileData.id) {
            button = guiContoller.shootButtonSmall;
        } else {
            button = guiContoller.shootButtonBig;
        }
    }

    protected override void ProjectileHit(GameObject hitGO) {}

    void Update () {
	    // Only the owning client, or a copy with no photonView, decides when to release.
	    if(photonView && !photonView.isMine || !isShooting) return;

        timer += Time.deltaTime;

        if(timer > 0.5f) {
        }

        if(_owner.isAI) {
            aiTimer += Time.deltaTime;
        }

        // Release happens once, because isShooting is cleared before the clusters are
        // launched. The AI lets go after its wait time.
        if(_owner.isAI ? aiTimer > aiWaitTime : !button.IsPressed()) {
            isShooting = false;
            LaunchClusters();
            Invoke("DestroyMe", 6f);
            _owner.activeShot = null;
        }
	}

    void LaunchClusters() {
        // The current network time is sent so every client starts the burst at the same network
        // moment.
        photonView.RPC("LaunchClustersRPC", PhotonTargets.All, PhotonNetwork.time);
    }

    [PunRPC]
    void LaunchClustersRPC(double timeStamp) {
        print("launch clusters");
        // Stops any running launch coroutines before new ones are started for this burst.
        StopAllCoroutines();

        foreach(ProjectileClusterSingle cluster in clusters) {
            if(!cluster) continue;

            cluster.Show(true);

            // Keeps the clusters from colliding with the ship that fired them.
            Physics2D.IgnoreCollision(_owner.GetComponent<Collider2D>(), cluster.GetComponent<Collider2D>());

            MasterAudio.PlaySound3DAtTransformAndForget("SHOCK_RIFLE_Thump_Metallic_Tail_01_mono");

            cluster.projectileData = projectileData;
            cluster._owner = _owner;
            cluster.parentProjectile = this;

            StartCoroutine(LaunchClusterCR (cluster.GetComponent<Rigidbody2D>(), timeStamp));
        }

        Show(false);
    }

    IEnumerator LaunchClusterCR(Rigidbody2D clusterRb, double timeStamp) {
        // Waits frame by frame until the shared network time reaches the sender's stamp. If that
        // time has already passed, the push happens at once.
        while(PhotonNetwork.time < timeStamp)
            yield return null;

        // The force is 25 times the projectile speed, applied at the bomb's position with radius
        // 2. For example, speed 4 gives a force of 100.
        clusterRb.AddExplosionForce(25 * projectileData.speed, transform.position, 2);

        Destroy(clusterRb.gameObject, projectileData.life_time);
    }

    public override void Show(bool show) {
        GetComponent<Renderer>().enabled = show;
    }

    [PunRPC]
    public void ProjectileClusterHitRPC(bool isShield, float hitPosX, float hitPosY, int clusterIndex) {
        // The index comes from the cluster's GameObject name, so clusters must be named by their
        // position in this array.
        ProjectileClusterSingle cluster = clusters[clusterIndex];
        string destroySound = projectileData.hitSound;

        if(!isShield) {
            GameObject explosion = Instantiate(Resources.Load(projectileData.explosionName), new Vector2(hitPosX, hitPosY), transform.rotation) as GameObject;
            Destroy(explosion, 5.0f);

            if(cluster) Destroy(cluster.gameObject);
        } else {
            // A shield hit deflects the cluster if it can; either way it is gone after 0.2
            // seconds. A cluster already destroyed is skipped, as above.
            if(cluster) {
                if(!cluster.Deflect())
                    cluster.DestroyMe();

                cluster.Invoke("DestroyMe", 0.2f);
            }

            destroySound = "Lasers_29";
        }

        MasterAudio.PlaySound3DAtTransformAndForget(destroySound);
    }

}
