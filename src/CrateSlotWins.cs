/*
 * Wins-count crate slot with an extra label; otherwise behaves like CrateSlot.
 */
using UnityEngine;

public class CrateSlotWins : CrateSlot
{	
	public UILabel winsAmountLabel;

	public override void LateUpdate()
	{
		base.LateUpdate();
	}

}
