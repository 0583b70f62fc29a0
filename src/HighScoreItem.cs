/*
 * One leaderboard row: Awake blanks all labels and Init fills them, e.g. position 3 shows "#3".
 */
using UnityEngine;

public class HighScoreItem : MonoBehaviour {

    public UILabel labelUsername;
    public UILabel labelRank;

    public UILabel labelPosition;

	// Use this for initialization
	void Awake () {
        labelUsername.text = string.Empty;
        labelRank.text = string.Empty;
        labelPosition.text = string.Empty;
    }

    public void Init(int position, string username, string rank) {
        labelUsername.text = username;
        labelRank.text = rank;
        labelPosition.text = "#" + position;
    }
}
