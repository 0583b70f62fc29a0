/*
 * Component pairing a crate's data with the sprite that shows it.
 */
using UnityEngine;

public class Crate : MonoBehaviour 
{
	
	public CrateData crateData;
	public UI2DSprite crateImage;
}
