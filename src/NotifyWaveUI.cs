/*
 * Holds the wave title, respawn countdown label and fill bar that PracticeUI drives.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotifyWaveUI : MonoBehaviour {

    public TMPro.TextMeshProUGUI lbTitleWave;
    public Text lbTimeRespawn;
    public Image fillRespawn;

}
