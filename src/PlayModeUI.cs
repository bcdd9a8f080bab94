/*
 * Handles the play mode screen in the garage scene. Enabling it turns on camera orbit, shows its
 * back button and resets the mode art to opaque white. Two buttons send a SmartFox extension
 * request with the selected car and support skill: a custom room for team deathmatch, or quick
 * play. The others switch to other garage panels: the custom room list, battle preparation, or the
 * main garage.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

public class PlayModeUI : MonoBehaviour
{

	public GameObject btnBackPlayMode;
    public Image imgTeamDeathmatch;
    public Image imgIconTeamDeathmatch;
    public Text lbTeamDeatchmatch;
    public Image imgPractice;
    public Image imgIconPractice;
    public Text lbPractice;

	private SmartFox sfs;

	void Awake()
	{
		// Cached once in Awake. The team deathmatch request uses this copy, while quick play reads
		// the connection again.
		sfs = OverloadSFS.Instance.SFS;
	}

	void OnEnable()
	{
		ManualSingletonMono<GarageSceneController>.Instance.cameraOrbit.enabled = true;
		btnBackPlayMode.SetActive(true);
        // White with full alpha shows each image and label in its own colors.
        imgTeamDeathmatch.color = new Color(1, 1, 1, 1);
        imgIconTeamDeathmatch.color =  new Color(1, 1, 1, 1);
        lbTeamDeatchmatch.color = new Color(1, 1, 1, 1);
        imgPractice.color = new Color(1, 1, 1, 1);
        imgIconPractice.color = new Color(1, 1, 1, 1);
        lbPractice.color = new Color(1, 1, 1, 1);
	}
	void OnDisable()
	{
		btnBackPlayMode.SetActive(false);
	}

	public void OnClickedModes()
	{

	}
    public void OnClickedHideModes()
    {
        imgTeamDeathmatch.color = new Color(1, 1, 1, 1);
        imgIconTeamDeathmatch.color = new Color(1, 1, 1, 1);
        lbTeamDeatchmatch.color = new Color(1, 1, 1, 1);
        imgPractice.color = new Color(1, 1, 1, 1);
        imgIconPractice.color = new Color(1, 1, 1, 1);
        lbPractice.color = new Color(1, 1, 1, 1);
    }

	public void OnClickedBtnCustom()
	{
		ManualSingletonMono<GarageSceneController>.Instance.listCustomRoomUI.gameObject.SetActive(true);
		ManualSingletonMono<GarageSceneController>.Instance.cameraOrbit.enabled = false;
		this.gameObject.SetActive(false);
	}

	public void OnClickedTeamDeathmatch()
	{
		ISFSObject CreateRoomObject = new SFSObject();
		// The payload carries the room type, chosen car index and chosen support skill id under
		// fixed keys.
		CreateRoomObject.PutInt("TypeRoom", 1);
		CreateRoomObject.PutInt("car_chosen", CarListComp.selectedIdxCar);
		CreateRoomObject.PutInt("support_skill", SkillListComp.idSkillChosen);
		var create_room_request = new ExtensionRequest("createCustomRoom", CreateRoomObject);
		// Without a connection nothing is sent and a network error is shown instead.
		if (sfs != null)
		{
			sfs.Send(create_room_request);
		}
		else
		{
			OverloadSFS.Instance.ShowNetworkError(string.Empty);
		}
	}

	public void OnClickedQuickPlay()
	{
		// The flag blocks repeat presses while a quick play request is pending; it is set before
		// sending.
		if (ManualSingletonMono<GarageSceneController>.Instance.quickPlayUI.isRequestQuickPlay)
			return;
		ManualSingletonMono<GarageSceneController>.Instance.quickPlayUI.isRequestQuickPlay = true;
		ISFSObject QuickPlayObject = new SFSObject();
		QuickPlayObject.PutInt("car_chosen", CarListComp.selectedIdxCar);
		QuickPlayObject.PutInt("support_skill", SkillListComp.idSkillChosen);
		var register_room_request = new ExtensionRequest("quickPlay", QuickPlayObject);
		if (OverloadSFS.Instance.SFS != null)
		{
			OverloadSFS.Instance.SFS.Send(register_room_request);
		}
		else
		{
			OverloadSFS.Instance.ShowNetworkError(string.Empty);
		}
	}

	public void OnClickedPracticeMode()
	{
		// The mode is stored on the scene controller before the prepare panel opens.
		ManualSingletonMono<GarageSceneController>.Instance.currentGameMode = GameMode.Practice;
		ManualSingletonMono<GarageSceneController>.Instance.prepareBattleUI.gameObject.SetActive(true);
		this.gameObject.SetActive(false);
	}

	public void OnCloseGameMode()
	{
		ManualSingletonMono<GarageSceneController>.Instance.btnMenu.SetActive(true);
		ManualSingletonMono<GarageSceneController>.Instance.mainGarageUI.SetActive(true);
		ManualSingletonMono<GarageSceneController>.Instance.characterList.SetActive(true);
		this.gameObject.SetActive(false);
	}
}
