/*
 * Starts a custom match from a typed room name. An empty name is rejected; otherwise the name is
 * saved, the match type is set to Custom and Photon connects.
 */
using UnityEngine;

public class CustomRoomController : MonoBehaviour 
{
	public UIInput roomNameInput;
	public UILabel commentLabel;
	
	void OnEnable()
	{
		commentLabel.text = string.Empty;
	}
	
	public void JoinRoom()
	{
		print("trying to join room: "+roomNameInput.value);
		if(roomNameInput.value == string.Empty)
		{
			commentLabel.text = "Room name is empty.";
			return;
		}

		// OnConnectedToMaster reads this key back to join or create the room.
		PlayerPrefs.SetString("CustomRoomName", roomNameInput.value);
		PlayerPrefs.Save();
		commentLabel.text = "Creating Custom game.";
		GameController.instance.photonConnectionController.matchSettings.type = MatchType.Custom;
		GameController.instance.photonConnectionController.Connect();
	}
}
