/*
 * One teammate's slot: car and skill icons, nickname and level, keyed by user name.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeamSlotPrepareUI : MonoBehaviour {
	public string uid {
		set;
		get;
	}

	public Image imgCharacter;
	public Image imgSupportSkill;
	public Text lbNickname;
	public Text lbLevel;
}
