/*
 * Handles the settings menu. Each content panel is shown exactly when its tab toggle is on, and
 * the back button hides the menu and restores the garage menu button. External links open either
 * in the browser or in the Facebook app.
 */
using UnityEngine;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

public class MenuUIController : MonoBehaviour
{

	public GameObject newsUI;
	public GameObject mailUI;
	public GameObject helpUI;
	public GameObject settingsUI;
	public GameObject supportUI;
	public GameObject creditUI;
	public GameObject btnBackMenu;
	public Toggle tabNews;
	public Toggle tabMail;
	public Toggle tabHelp;
	public Toggle tabSetting;
	public Toggle tabSupport;
	public Toggle tabCredit;

	bool leftApp;

	#region Unity Method
	void OnApplicationPause()
	{
		// Marks that the app lost focus; OpenFacebookPage uses this to tell whether the app link
		// opened.
		leftApp = true;
	}
	#endregion


	#region Handle button onClick
	public void OnClickedBackMainUI()
	{
		this.gameObject.SetActive(false);
		ManualSingletonMono<GarageSceneController>.Instance.btnMenu.SetActive(true);
	}

	public void ActiveTab()
	{
		newsUI.SetActive(tabNews.isOn);
		mailUI.SetActive(tabMail.isOn);
		helpUI.SetActive(tabHelp.isOn);
		settingsUI.SetActive(tabSetting.isOn);
		supportUI.SetActive(tabSupport.isOn);
		creditUI.SetActive(tabCredit.isOn);
	}

	public void OnClickedBtnFanpage()
	{
		StartCoroutine(OpenFacebookPage());
	}

	IEnumerator OpenFacebookPage()
	{
		leftApp = false;
		Application.OpenURL("fb://profile/000000000000000");
		// If the app paused during this second, the Facebook app took over; otherwise the web page
		// opens as a fallback.
		yield return new WaitForSeconds(1.0f);
		if (leftApp)
		{
			leftApp = false;
		}
		else
		{
			Application.OpenURL("https://www.facebook.com/000000000000000");
		}
	}

	public void OnClickedBtnWebsite()
	{
		Application.OpenURL("http://game-website.example");
	}
	#endregion
}
