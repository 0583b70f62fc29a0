/*
 * Spawns shooting-star prefabs as children at random intervals. Update accumulates time; once the
 * timer reaches the current interval, it draws the next interval from shootIntervalRange (x as
 * minimum, y as maximum) and calls Shoot. Shoot picks a random point inside a spawnRange box
 * centred on this object and passes it to the new star's Init.
 */
using UnityEngine;

public class ShootingStarEffectController : MonoBehaviour 
{
    public GameObject shootingStarPrefab;

    public Vector2 shootIntervalRange = new Vector2(5f, 10f);
    public Vector2 spawnRange;

    private float timer;

    private float shootInterval;

	// Use this for initialization
	void Awake () 
    {
        shootInterval = Random.Range(shootIntervalRange.x, shootIntervalRange.y);
	}

	
	// Update is called once per frame
	void Update () 
    {
        timer += Time.deltaTime;

        if (timer >= shootInterval)
        {
            shootInterval = Random.Range(shootIntervalRange.x, shootIntervalRange.y);

            Shoot();

            // Resetting to zero, rather than subtracting the interval, drops any time that ran
            // past it.
            timer = 0;
        }
	}


    void OnDrawGizmos()
    {
        // Draws the same box Shoot samples from, so spawnRange can be sized in the editor.
        Gizmos.DrawWireCube(transform.position, spawnRange);
    }

    void Shoot()
    {
        // spawnRange holds full widths: a width of 20 gives x between -10 and 10 around the
        // centre.
        float randX = Random.Range(spawnRange.x / -2f, spawnRange.x / 2f);
        float randY = Random.Range(spawnRange.y / -2f, spawnRange.y / 2f);

        Vector3 randomPos = new Vector3(randX, randY, 0);

        GameObject shootingStar = Instantiate(shootingStarPrefab, transform);
        shootingStar.GetComponent<ShootingStarEffect>().Init(randomPos + transform.position);

        
    }
}
