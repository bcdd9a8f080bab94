/*
 * Shows the reward dialog from static fields that callers set through SetCurrentData and SetReward
 * before it opens. On each enable it hides all tabs, runs the exp bar from the stored exp and
 * level by the exp reward, and shows only the rewards above zero. Continue runs
 * OpenCubeUI.CheckLevelUp if it is set, then hides the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpUI : UIDialog
{
	public static int rewardEXP;

	public static int rewardCoin;

	public static int rewardSkill;

	public static int userLootLevelUp;

	public static int userCurrentExp;

	public static int userCurrentCoin;

	public static int userCurrentLevel;

	[Header("UI")]
	public RewardUI rewardUI;

	public ExpBarUI expBarUI;

	public Button ButtonContinue;

	private void OnEnable()
	{
		rewardUI.HideTabs();
		expBarUI.RunExp(userCurrentExp, rewardEXP, userCurrentLevel);
		// A reward of 0 keeps the tab that HideTabs just hid.
		if (rewardEXP > 0)
		{
			rewardUI.SetTabValue(RewardTab.TabExp, rewardEXP);
		}
		if (rewardCoin > 0)
		{
			rewardUI.SetTabValue(RewardTab.TabCoin, rewardCoin);
		}
		if (rewardSkill > 0)
		{
			rewardUI.SetTabValue(RewardTab.TabSkill, rewardSkill);
		}
		Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Exp = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Exp;
		Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Level = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Level;
		Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Coin = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Coin;
	}

	public static void SetCurrentData(int exp, int coin, int level)
	{
		userCurrentExp = exp;
		userCurrentCoin = coin;
		userCurrentLevel = level;
	}

	public static void SetReward(int exp, int coin, int skill)
	{
		ResetReward();
		rewardEXP = exp;
		rewardCoin = coin;
		rewardSkill = skill;
	}

	public static void ResetReward()
	{
		rewardEXP = 0;
		rewardCoin = 0;
		rewardSkill = 0;
	}

	public void ButtonContinueClicked()
	{
		if (OpenCubeUI.CheckLevelUp != null)
		{
			OpenCubeUI.CheckLevelUp();
		}
		UIManager.HideDialog(UIDialogName.ExpUI);
	}
}
