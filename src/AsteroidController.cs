/*
 * Spawns a fixed set of asteroids and moves them across the play area in step on every client over
 * Photon. The master client triggers InitAsteroisRPC on all clients. Each client instantiates the
 * prefabs locally and fills the shared asteroids array by id. Only the master picks each flight
 * path and broadcasts it through the InitAsteroid RPC, which starts MoveOverSeconds. Hits arrive
 * through GetHitRPC, which advances an asteroid's crack sprites and destroys it after the last
 * one. The array index doubles as the network id, so a client must fill a slot before InitAsteroid
 * or GetHitRPC can use that id.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using System.Linq;
using Thor;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AsteroidController : MonoSingleton<AsteroidController>
{
    public Asteroid[] asteroids;
    public PhotonView photonView;
    /// <summary>
    /// Sets the array length on a first spawn, so ids run from 0 to numOfAsteroids - 1.
    /// </summary>
    public int numOfAsteroids = 20;
    /// <summary>
    /// Half-width of the square where first spawns appear, and radius of the circle where every
    /// path ends and where refill spawns start.
    /// </summary>
    public float spawnRange = 30;

    public override void Init()
    {
        // Fetches the view only when none was assigned in the Inspector.
        if (!photonView)
        {
            photonView = PhotonView.Get(this);
        }
    }
    Vector3 GetRandPos()
    {
        // With spawnRange 30, x and y each fall between -30 and 30, so points fill a square rather
        // than a circle.
        float randX = Random.Range(-spawnRange, spawnRange);
        float randY = Random.Range(-spawnRange, spawnRange);

        return new Vector3(randX, randY, 0);
    }

    public void OnStartRoom()
    {

    }
    

    public void InitAsteroids()
    {

        // Only the master starts the spawn; the RPC then runs it on every client, the master
        // included.
        if (!PhotonNetwork.player.isMasterClient)
        {
            return;
        }
        // The true argument selects the first-time branch, which allocates a new array.
        photonView.RPC("InitAsteroisRPC", PhotonTargets.All, true);

    }

    [PunRPC]
    void InitAsteroisRPC(bool isFirstTime)
    {
        if (isFirstTime)
        {
            asteroids = new Asteroid[numOfAsteroids];
            for (int i = 0; i < asteroids.Length; i++)
            {
                SpawnAsteroid(i);
            }
        }
        else
        {
            for (int i = 0; i < asteroids.Length; i++)
            {
                // Slots that were never filled or whose asteroid was destroyed compare equal to
                // null, and only those get a new asteroid on the circle's edge.
                if (asteroids[i] == null)
                {
                    SpawnAsteroid(i, GetPointOnUnitCircleCircumference() * spawnRange);
                }
            }

        }

        
    }
    public Vector2 GetPointOnUnitCircleCircumference()
    {
        // The angle is uniform over a full turn, with sin as x and cos as y; t = 0 gives (0, 1),
        // which spawnRange 30 turns into (0, 30).
        float t = Random.Range(0.0f, 2 * Mathf.PI);
        return new Vector2(Mathf.Sin(t), Mathf.Cos(t)).normalized;
    }

    public void SpawnAsteroid(int id, Vector3? pos = null)
    {
        Vector3 randPoit;
        if (pos == null)
        {
            randPoit = GetRandPos();
            // Retries with a fresh random point until it is at least 2 units from every existing
            // asteroid, so a crowded field means deeper recursion.
            if (IsAsteroidCloseTo(randPoit))
            {
                SpawnAsteroid(id);
                return;
            }
        }
        else
        {
            randPoit = pos.Value;
        }


        int resourceID = id;
        // Ids 0 to 14 load prefabs asteroid_1 to asteroid_15; id 15 and above fall back to
        // asteroid_1.
        if (resourceID > 14)
        {
            resourceID = 0;
        }
        GameObject resource = Resources.Load("asteroid_" + (resourceID + 1)) as GameObject;
        // The asteroid starts at the origin and takes its real position only once InitAsteroid
        // starts moving it.
        GameObject asteroidGo = Instantiate(resource, Vector2.zero, Quaternion.identity) as GameObject;

        Asteroid asteroid = asteroidGo.GetComponent<Asteroid>();

        asteroid.InitAsteroid(id);
        // Registering happens before the master check, so every client has the id-to-object
        // mapping that the InitAsteroid RPC looks up.
        asteroids[id] = asteroid;
        // Other clients stop here and wait for the master's path.
        if (!PhotonNetwork.player.isMasterClient)
        {
            return;
        }
        Vector3 from = randPoit;
        Vector2 to = GetPointOnUnitCircleCircumference() * spawnRange;

        float distance = Vector3.Distance(from, to);

        // Duration grows with path length. From (10, 0) to (0, 30) the distance is about 31.6, and
        // a factor of 0.5 gives about 15.8 seconds; smaller factors mean faster asteroids.
        float duration = distance * Random.Range(.2f,1f);

        float rotationSpeed = Random.Range(10f, 20f);
        // The master's PhotonNetwork.time goes with the path, so receivers can count their lag as
        // time already spent in MoveOverSeconds.
        photonView.RPC("InitAsteroid", PhotonTargets.All, id, from, to, duration, PhotonNetwork.time, rotationSpeed);
        
    }

    [PunRPC]
    public void InitAsteroid(int id, Vector3 from, Vector2 to, float duration, double timeStamp, float rotationSpeed)
    {
        Transform t = asteroids[id].transform;

        // A destroyed transform tests false here, and the path is then dropped with a log line.
        if (!t)
        {
            print("" + "didnt find asteroid" + id);
            return;
        }

        StartCoroutine(MoveOverSeconds(t, from, to, duration, timeStamp, rotationSpeed));
    }
    public IEnumerator MoveOverSeconds(Transform target, Vector2 from, Vector3 to, float duration, double timeStamp, float rotationSpeed)
    {


        // The lag between send and receive counts as time already moved, so a client that
        // received it late skips ahead to where the asteroid is on the others.
        float timeDif = Mathf.Abs((float)PhotonNetwork.time - (float)timeStamp);
        Quaternion fromAngle = Quaternion.identity;

        float elapsedTimeForMovement = timeDif;

        // If the lag already exceeds the duration, the loop never runs and the asteroid is snapped
        // to its end point and destroyed at once.
        while (elapsedTimeForMovement < duration)
        {
            // GetHitRPC can destroy the asteroid mid-flight, which ends the coroutine.
            if (target == null)
            {
                yield break;
            }

            float positionTime = elapsedTimeForMovement / duration;

            Vector3 pos = Vector3.Lerp(from, to, positionTime);

            // Spin is scaled by frame time, so rotationSpeed is degrees per second whatever the
            // frame rate.
            target.eulerAngles = new Vector3(0, 0,target.eulerAngles.z + Time.deltaTime* rotationSpeed);
            target.position = pos;
            elapsedTimeForMovement += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        if (target == null)
        {
            yield break;
        }
        target.position = to;
        // Reaching the end destroys the asteroid, which leaves its slot null for the refill branch
        // of InitAsteroisRPC.
        Destroy(target.gameObject);
    }

    [PunRPC]
    public void GetHitRPC(int asteroidId, float damage)
    {
        Asteroid targetScript = asteroids[asteroidId];

        // With three crack sprites, hits one and two show cracks[1] and cracks[2], and hit three
        // reaches the array length and destroys the asteroid. Any hit counted after that returns
        // at once.
        targetScript.crackLevel++;

        if (targetScript.crackLevel > targetScript.cracks.Length)
        {
            return;
        }
        else if (targetScript.crackLevel == targetScript.cracks.Length)
        {
            Sprite spr = targetScript.cracks[targetScript.cracks.Length - 1].sprite;
            SpriteBlaster.instance.Blast(spr, targetScript.transform.localToWorldMatrix);
            MasterAudio.PlaySound3DAtTransformAndForget("explosion_asteroid", null);
            Object newExplosion = Resources.Load("explosion_big_0");
            GameObject explosionGo = Instantiate(newExplosion, targetScript.transform.position, targetScript.transform.rotation) as GameObject;
            // The explosion object removes itself after 5 seconds.
            Destroy(explosionGo, 5);

            Destroy(targetScript.gameObject);
        }
        else
        {
            // enable corresponding crack
            for (int i = 0; i < targetScript.cracks.Length; i++)
            {
                targetScript.cracks[i].enabled = (i == targetScript.crackLevel) ? true : false;
            }
        }
    }

    public bool IsAsteroidCloseTo(Vector3 pos)
    {
        foreach (Asteroid asteroid in asteroids)
        {
            if(asteroid == null)
            {
                continue;
            }
            float distance = Vector3.Distance(pos, asteroid.transform.position);
            // The 2-unit gap is in world units. All positions have z = 0, so this is a plane
            // distance.
            if (distance < 2)
            {
                return true;
            }
        }

        return false;
    }
}
