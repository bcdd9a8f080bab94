/*
 * Shows one player slot either as occupied or as empty by swapping between two child objects.
 * Filling the labels is left to the caller. The other handlers hide the social info panel or log a
 * warning.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SlotActivePlayer : MonoBehaviour {

    public Text lbName;
    public Text lbLevel;
	public Image rankIcon;

    public GameObject socialInfo;
    public GameObject hostKey;
    public GameObject emptyObj;
    public GameObject activeObj;

    public void SetActiveObj()
    {
        activeObj.SetActive(true);
        emptyObj.SetActive(false);
    }

    /// <summary>
    /// An empty slot also hides the host key and clears the name, so an old occupant's name or host
    /// marker is not left on screen.
    /// </summary>
    public void SetEmptyObj()
    {
        activeObj.SetActive(false);
        emptyObj.SetActive(true);
        hostKey.SetActive(false);
        lbName.text = string.Empty;
    }


    public void OnClickedSocialInfo()
    {

    }

    public void OnClickedHideSocialInfo()
    {
        socialInfo.SetActive(false);
    }

    public void OnClickedAddFriend()
    {
        Debug.LogWarning("Unimplement add friend function!");
    }

    public void OnClickedKick()
    {
        Debug.LogWarning("Unimplement kick function!");
    }

    public void OnClickedShowInfo()
    {
        Debug.LogWarning("Unimplement show info function!");
    }
}
