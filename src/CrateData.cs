/*
 * Serializable crate record; eta counts down seconds until it can open.
 */
using UnityEngine;
using System;

[Serializable]
public class CrateData
{	
	public int crate_type;
	public string status;
	public float eta;
	public DateTime open_time;
	public int id;
	

	public int currentCostToUnlock;
}
