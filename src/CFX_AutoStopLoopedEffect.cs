/*
 * Counts down effectDuration seconds from each enable, then stops this particle system with its
 * children and disables any CFX_Demo_Translate here.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoStopLoopedEffect : MonoBehaviour
{
    float propablyDuration;

    // Custom duration, for looping effects only
    public float effectDuration = 2.5f;

	void OnEnable()
    {
		propablyDuration = effectDuration;
    }
	
	// Update is called once per frame
	void Update ()
    {
        // The countdown ends non-positive, so the stop runs once per enable; a duration of zero or
        // less never stops.
        if (propablyDuration > 0)
        {
			propablyDuration -= Time.deltaTime;

            if (propablyDuration <= 0f)
            {
				GetComponent<ParticleSystem>().Stop(true);

				CFX_Demo_Translate cfx_demo = gameObject.GetComponent<CFX_Demo_Translate>();
				if (cfx_demo != null)
					cfx_demo.enabled = false;
            }
        }
	}
}
