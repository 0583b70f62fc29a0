/*
 * Every frame, enables this widget and its own collider exactly while the parent button's collider
 * is disabled, so this overlay takes clicks the parent can't.
 */
using UnityEngine;

public class DisabledSoundButton : MonoBehaviour 
{
	BoxCollider thisCollider;
	BoxCollider targetButtonCollider;
	UIWidget widget;
	
	void Awake()
	{
		thisCollider = GetComponent<BoxCollider> ();
		widget = GetComponent<UIWidget> ();
		targetButtonCollider = transform.parent.GetComponent<BoxCollider> ();
	}
	
	void Update()
	{
		thisCollider.enabled = !targetButtonCollider.enabled;
		widget.enabled = !targetButtonCollider.enabled;
	}
}
