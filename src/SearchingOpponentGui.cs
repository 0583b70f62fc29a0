/*
 * Runs the waiting screen shown while looking for an opponent. The screen is kept awake while the
 * component is enabled. Start cycles one to three dots on the label each second, while Update
 * counts an estimated time down from 60 and starts over when it reaches zero.
 */
using UnityEngine;
using System.Collections;

public class SearchingOpponentGui : MonoBehaviour
{
	public UILabel searchingLabel;
	public UILabel estTimeLabel;

	public float estTime = 60;
	public bool getNewUpdate = true;

	void OnEnable()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
	
	void OnDisable()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}
	
	IEnumerator Start()
	{
		getNewUpdate = true;
		while (true) {
			searchingLabel.text = "Searching for opponent.";
			yield return new WaitForSeconds(1);
			searchingLabel.text = "Searching for opponent..";
			yield return new WaitForSeconds(1);
			searchingLabel.text = "Searching for opponent...";
			yield return new WaitForSeconds(1);
		}
	}
	
	void Update() 
	{
		estTime -= Time.deltaTime;
		
		// Wraps instead of going negative: 0.01 minus a 0.02 frame gives -0.01, which resets to
		// 60.
		if (estTime <= 0)
			estTime = 60;
			
		estTimeLabel.text = "Estimated Time: " + Mathf.RoundToInt(estTime) + "s";
		
		// Overwritten every frame, so it is true only during the last 20 seconds of each cycle;
		// the value set in Start lasts only until the first Update.
		getNewUpdate = estTime < 20;
	}
}
