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
		if (chipID > 300000) {
			chipRecord = SGConfigManager.configChipEpic.GetChipByID (chipID);
		} else if (chipID > 200000) {
			chipRecord = SGConfigManager.configChipRare.GetChipByID (chipID);
		} else if (chipID > 100000) {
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
