/*
 * Shows the high score table each time the window is enabled. OnEnable asks the server for scores,
 * and the server's JSON reply arrives in OnGetHighScoresEnded, which fills the fixed rows and the
 * player's own row.
 */
using SimpleJSON;
using UnityEngine;

public class ScoreBoardWindow : MonoBehaviour 
{
	public HighScoreItem[] scoreItems;
	public HighScoreItem playerScoreItem;

	// Use this for initialization
	void OnEnable () 
	{
		ServerController.instance.GetHighScores(gameObject);
	}
	
	public void OnGetHighScoresEnded(string response) 
	{
		JSONNode node = JSON.Parse(response);

		int location = node["msgs"]["user_location"].AsInt;
		string userRank = node["msgs"]["rank"].Value;
		
		// Rows are numbered from 1 in array order, and one reply entry is read per row, so the
		// reply should hold at least scoreItems.Length entries.
		for (int i = 0; i < scoreItems.Length; i++) { 
			string userName = node["msgs"]["msgs"][i]["username"].Value;
			string userRankInGame = node["msgs"]["msgs"][i]["rank"].Value;
			scoreItems[i].Init(i + 1, userName, userRankInGame);
		}
		
		// The player's row shows the server's user_location as its position, next to the local
		// user name.
		playerScoreItem.Init(location, GamePlayerController.instance.playerData.userName, userRank);
	}
	
	public void Back()
	{
		GUIController.instance.OnMainMenu();
		gameObject.SetActive(false);
	}
}
