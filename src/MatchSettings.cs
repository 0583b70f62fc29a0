/*
 * Serializable per-match state: match type, room and opponent names, the round start time and the
 * elapsed timer.
 */
using System;

[Serializable]

public class MatchSettings
{		
		public float timer=0;
		public string opponnentName;
		public string roomName;
		public double roundStartTimeStamp = 0; // time of beginning of round
		public int player1ships;
		public int player2ships;

		public bool inProgress;
		
		public MatchType type;
	
}
