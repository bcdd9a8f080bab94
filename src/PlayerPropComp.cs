/*
 * Holds Inspector references to coin, gem, experience and level labels and an experience fill
 * image.
 */
using UnityEngine;
using UnityEngine.UI;
public class PlayerPropComp : MonoBehaviour
{
    public Text lbCoin;
    public Text lbGem;
    public Text lbExp;
    public Text lbLevel;
    public Image fillEXP;

}
