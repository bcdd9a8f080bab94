/*
 * Shows an elapsed MM:SS timer while a quick-play search is pending and lets the player cancel it
 * by leaving the room. The timer restarts at 00:00 each time the panel is enabled and stops on
 * disable or on cancel.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Entities;

public class QuickPlayUI : MonoBehaviour {

	public Text lbTimeCountUp;

	private int curTimeCountUp;

	public Room curGameRoom {
		get;
		set;
	}

	public bool isRequestQuickPlay {
		get;
		set;
	}

	void OnEnable() {
		lbTimeCountUp.text = "00:00";
		curTimeCountUp = 0;
		InvokeRepeating("InvokeTimeCountUp", 1, 1);
	}

	void OnDisable() {
		GarageSceneController.Instance.lbGameMode.text = string.Empty;
		CancelInvoke("InvokeTimeCountUp");
	}

	private void InvokeTimeCountUp() {
		curTimeCountUp++;
		int minute = curTimeCountUp / 60;
		string textMinute = minute >= 10 ? minute + string.Empty : "0" + minute;

		int second = curTimeCountUp % 60;
		string textSecond = second >= 10 ? second + string.Empty : "0" + second;

		lbTimeCountUp.text = textMinute + ":" + textSecond;
	}

	public void OnClickedBtnCancelSearchPlayer() {
		gameObject.SetActive(false);
		CancelInvoke("InvokeTimeCountUp");
		// Without a connection, a network error is shown in place of the leave request.
		if (OverloadSFS.Instance.SFS != null) {
			OverloadSFS.Instance.SFS.Send (new LeaveRoomRequest(curGameRoom));
		} else {
			OverloadSFS.Instance.ShowNetworkError(string.Empty);
		}
	}

	/// <summary>
	/// Any extension response clears the pending-request flag; the individual codes take no further
	/// action here.
	/// </summary>
	public void OnExtensionResponse(int code, ISFSObject data) {
		this.isRequestQuickPlay = false;
		switch (code) {
		case (int)ExtensionCode.JOIN_EXIST_ROOM:
			break;
		case (int)ExtensionCode.JOIN_WAITING_ROOM:
			break;
		case (int)ExtensionCode.CREATE_WAITING_ROOM:
			break;
		}
	}

}
