/*
 * Serializable record of one card from a crate, with amounts and level.
 */
using UnityEngine;
using System;

[Serializable]

public class CardInCrate
{
	
	public int card_id;
	public int amount;
	public int amount_used;
	public int level;
	
	public int amount_given;
}
