using UnityEngine;

/// <summary>
/// Attach to any object that wants to be able to listen and display chat messages.
/// </summary>

[AddComponentMenu("NGUI/Examples/Chat Participant")]
public class ChatParticipant : MonoBehaviour
{
	public GameObject prefab;
	public Transform lookAt;

	HUDText mText;

	/// <summary>
	/// Text used to display the messages.
	/// </summary>

	public HUDText hudText { get { return mText; } }

	/// <summary>
	/// Instantiate the prefab responsible for showing the chat message.
	/// </summary>

	void Start ()
	{
		// Without a HUD root only this component is removed, so the object shows no chat.
		if (HUDRoot.go == null)
		{
			Destroy(this);
			return;
		}

		GameObject child = NGUITools.AddChild(HUDRoot.go, prefab);
		mText = child.GetComponentInChildren<HUDText>();

		// Keeps the text positioned over this object.
		UIFollowTarget follow = child.AddComponent<UIFollowTarget>();
		follow.target = transform;

		// Registration is optional; without a ChatManager the text is still created.
		if (ChatManager.instance != null) ChatManager.instance.AddParticipant(this);
	}
}
