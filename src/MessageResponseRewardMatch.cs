/*
 * Handles the server's REWARD_MATCH reply. Read pulls seven values from the body by index. Process
 * shows the reward against the player's old stats, overwrites the local profile with the server's
 * new values, and records analytics.
 */
using UnityEngine;
using RALNEREX.SFS2X.Network;
using Facebook.Unity;

public class MessageResponseRewardMatch : SGSFBaseMessageFromServer
{
    private int rewardEXP;
    private int userEXP;
    private int rewardCoin;
    private int userCoin;
    private int userLevel;
    private int userLootLevelUp;
    private bool isLevelUp;
    public MessageResponseRewardMatch(int type, int errorCode) : base(type, errorCode) { }

    public override void Read(Sfs2X.Entities.Data.ISFSArray body)
    {
        // Positions 0 to 6 are fixed: reward exp, total exp, reward coins, total coins, level, the
        // LootLevelUp value and the level-up flag.
        rewardEXP = body.GetInt(0);
        userEXP = body.GetInt(1);
        rewardCoin = body.GetInt(2);
        userCoin = body.GetInt(3);
        userLevel = body.GetInt(4);
        userLootLevelUp = body.GetInt(5);
        isLevelUp = body.GetBool(6);
    }

    public override void Process()
    {
        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
        {
            // The old exp, coin and level go to the UI before the profile is overwritten below, so
            // this call must stay ahead of those assignments.
            ExpUI.SetCurrentData(
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Exp,
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Coin,
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Level);
            // For example, an old level of 5 and a new level of 7 give 2, while any new level
            // above 21 reports 0.
            int levelUp = userLevel - Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Level;
			if (userLevel > 21)
				levelUp = 0;
			ExpUI.SetReward(rewardEXP, rewardCoin, levelUp);

            if (isLevelUp)
            {
                FB.LogAppEvent(AppEventName.AchievedLevel, userLevel);
            }

            Singleton<SGPlayersManager>.Instance.PlayerMe.Property.HasReward = true;
            Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Level = userLevel;
            Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Exp = userEXP;
            Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Coin = userCoin;
            Singleton<SGPlayersManager>.Instance.PlayerMe.Property.LootLevelUp = userLootLevelUp;
        }

		// This flag and the analytics below are set even when there is no local player.
		if (MainGameObserver.Instance != null) {
			MainGameObserver.Instance.gotCheckMatchResponse = true;
		}

        OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.END_GAME.ToString(), OverloadAnalytics.Param.EndGame.EXP.ToString(), rewardEXP);
        OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.END_GAME.ToString(), OverloadAnalytics.Param.EndGame.COIN.ToString(), rewardCoin);
    }
}
