using UnityEngine;

/// <summary>
/// Attach this script to the root object to reference it in a static variable via the main HUD text.
/// </summary>

[AddComponentMenu("NGUI/Examples/HUD Root")]
public class HUDRoot : MonoBehaviour
{
	static public GameObject go;

	/// <summary>
	/// Static, so the last HUDRoot to wake owns it. Participants read it in Start, after scene
	/// Awake calls.
	/// </summary>
	void Awake () { go = gameObject; }
}
