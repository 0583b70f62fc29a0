/*
 * Flickers the light from two sine waves offset by the object's position.
 */
using UnityEngine;

public class LightFlicker : MonoBehaviour
{
	void Update ()
	{
		float offset = Mathf.Sin(transform.position.x + 15.58213f * Time.time)
					 + Mathf.Sin(transform.position.y + 6.4624f * Time.time);

		// Two sines span -2 to 2, so this maps offset to 0 to 1 and intensity to 1.5 to 1.85.
		offset *= 0.25f;
		offset += 0.5f;

		GetComponent<Light>().intensity = 1.5f + 0.35f * offset;
	}
}
