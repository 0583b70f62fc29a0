/*
 * Casts the flame as several line casts from the muzzle to fixed end points, against ships and
 * asteroids only. It reports the first cast, in array order, whose hit lies within max_distance.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ProjectileFlamer : ProjectileRay {

	public Transform[] lineCastEnds;
	LayerMask mask;

    public override void Awake() {
        projectileData.id = 14;
        mask = LayerMask.GetMask("Ships", "Asteroids");
        base.Awake();

        // Stretches the visual ray along its y axis to the maximum range.
        theRay.localScale = new Vector3 (1, projectileData.max_distance, 1);
    }

    protected override void DoBoxCast() {
        foreach(Transform lineCastEnd in lineCastEnds) { 
            RaycastHit2D hit = Physics2D.Linecast(transform.position, lineCastEnd.position, mask);
            if(hit) {
                float dist = Vector2.Distance(transform.position, hit.point);
                if (dist > projectileData.max_distance) {
                   continue;
                }

                OnBoxCastHit(hit);
                return;
            }
        }
    }

    protected override void OnBoxCastHit(RaycastHit2D hit) {
        base.OnBoxCastHit(hit);
    }
	
}
