/*
 * Clicking shows the button's label on the player's ship and reverses the parent tween.
 */
using UnityEngine;

public class EmoteButton : MonoBehaviour 
{

	void OnClick()
	{
		GamePlayerController.instance.playerShipController.ShowPlayerText(GetComponentInChildren<UILabel>().text);
		GetComponentInParent<UITweener>().PlayReverse();
	}
}
