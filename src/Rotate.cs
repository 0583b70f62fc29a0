/*
 * Spins by axis times rate degrees per second, around local axes.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
	public Vector3 axis;
	public float rate;

	void Update ()
	{
		transform.Rotate(axis * Time.deltaTime * rate);
	}
}
