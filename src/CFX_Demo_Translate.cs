/*
 * Starts at a random orientation masked by rotation, then moves along its local axis at speed
 * units per second.
 */
using UnityEngine;

public class CFX_Demo_Translate : MonoBehaviour
{
    public bool gravity;
	public float speed = 30;
	public Vector3 rotation = Vector3.forward;
	public Vector3 axis = Vector3.forward;

    private Vector3 dir;

    void Start()
    {
        dir = new Vector3(UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(0f, 360f));
        // Scaling zeroes angles whose rotation component is zero; the default forward leaves only
        // a random roll.
        dir.Scale(rotation);
        transform.localEulerAngles = dir;
    }
	
	void Update()
	{
		transform.Translate(axis * speed * Time.deltaTime, Space.Self);
	}
}
