/*
 * Relays each trigger-stay contact to target as OnTriggerEnter2D.
 */
using UnityEngine;

public class ForwardCollisions : MonoBehaviour 
{
	public Transform target;
	
	void OnTriggerStay2D(Collider2D other)
	{
		target.SendMessage("OnTriggerEnter2D", other);
	}
}
