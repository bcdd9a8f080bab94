/*
 * Holds references to one ranking row's background, highlight, rank, character and skill images
 * and its stat labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankSlotUI : MonoBehaviour {
	public Image bgSlot;
	public Image bgMeSlot;
	public Image rankIcon;
    public Image iconPlayer;
    public Image iconSkill;
    public Text lbPlayername;
    public Text lbKill;
    public Text lbDead;
    public Text lbAssist;
}
