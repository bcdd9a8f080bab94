/*
 * Applies a chip to whichever player it was built for, offline or network. It finds the chip's
 * record in the epic, rare or common table by the id range it falls in, then passes the record and
 * its level to a new ChipHandler.
 */
using UnityEngine;

public class PlayerChipManager
{
	private PlayerController pOffline;
	private PlayerControllerNetwork pOnline;

	public PlayerChipManager (PlayerController player)
	{
		pOffline = player;	
	}

	public PlayerChipManager (PlayerControllerNetwork player)
	{
		pOnline = player;
	}

	public void ApplyChip (int chipID, int chipLevel)
	{ 
		ConfigChipRecord chipRecord = null;
		// Bounds are checked from the highest down, so an id above the epic bound never reaches
		// the other tables; ids at or below the common bound find no record and log an error.
		if (chipID > ConfigChip.RANGE_ID_EPIC_CHIP) {
			chipRecord = SGConfigManager.configChipEpic.GetChipByID (chipID);
		} else if (chipID > ConfigChip.RANGE_ID_RARE_CHIP) {
			chipRecord = SGConfigManager.configChipRare.GetChipByID (chipID);
		} else if (chipID > ConfigChip.RANGE_ID_COMMON_CHIP) {
			chipRecord = SGConfigManager.configChipCommon.GetChipByID (chipID);
		}
		if (chipRecord != null) {
			if (pOffline != null) {
				ChipHandler chipHandler = new ChipHandler (pOffline);
				chipHandler.Apply (chipRecord, chipLevel);
			} else if (pOnline != null) {
				ChipHandler chipHandler = new ChipHandler (pOnline);
				chipHandler.Apply (chipRecord, chipLevel);
			}
		} else {
			UnityEngine.Debug.LogErrorFormat ("Cannot find chipd id = {0}", chipID);
		}
	}
}
