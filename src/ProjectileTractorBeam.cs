using UnityEngine;
using DarkTonic.MasterAudio;


/// <summary>
/// Shooting and hit handling come from the short ray. Start and Update here are empty.
/// </summary>
public class ProjectileTractorBeam : ProjectileShortRandomRay 
{
	// Use this for initialization
	void Start () 
	{
	}
	
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
