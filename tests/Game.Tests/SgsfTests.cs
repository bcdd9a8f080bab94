// The typed $SG channel as the client joins it: OverloadSFS sends each request under "$SG", the
// stand-in server answers with $H = [true, errorCode, id, type], and the manager matches the reply
// to its request by id and reads it into the request's response type.
using System.Linq;
using RALNEREX.SFS2X.Network;
using Sfs2X;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class SgsfTests
    {
        [Fact]
        public void RepliesAreMatchedToTheirRequestsByIdAndReadIntoTheirTypes()
        {
            TestHost.StartInGarage("sgsf-match");
            StandInServer.Profile profile = TestHost.Profile("sgsf-match");
            int chip = profile.Chips.Keys.First();
            UpgradeChipRequest upgrade = new UpgradeChipRequest(chip);
            BuySkillPageRequest page = new BuySkillPageRequest(2);
            UpgradeChipResponse upgraded = null;
            BuySkillPageResponse bought = null;

            // Both go out in one frame, so both replies come back in one batch of events.
            OverloadSFS.Instance.Request<UpgradeChipResponse>(upgrade, (res, state, unit) => upgraded = res);
            OverloadSFS.Instance.Request<BuySkillPageResponse>(page, (res, state, unit) => bought = res);
            Assert.True(Host.RunUntil(() => upgraded != null && bought != null, 1f));

            Assert.Equal((upgrade.RequestId, SGSFResponseType.UPGRADE_CHIP, SGSFErrorCode.SUCCESS), (upgraded.Id, upgraded.Type, upgraded.ErrorCode));
            Assert.Equal((2, profile.Scrap, profile.Coin), (upgraded.chipLevel, upgraded.userScrap, upgraded.userCoin));
            Assert.Equal((page.RequestId, SGSFResponseType.BUY_SKILL_PAGE), (bought.Id, bought.Type));
            Assert.Equal((profile.Gem, 2), (bought.newGem, bought.tableID));
            Assert.Empty(OverloadSFS.Instance.RequestManager);
        }

        [Fact]
        public void RequestsMadeInARowEachGetTheirOwnId()
        {
            // Ids are drawn from consecutive clock ticks; a run of them passes every value of the low byte.
            string[] ids = Enumerable.Range(0, 1000).Select(i => new BuySkillPageRequest(2).RequestId).ToArray();

            Assert.Equal(ids.Length, ids.Distinct().Count());
        }

        [Fact]
        public void ARequestLeftUnansweredTimesOutOnTheFrameLoopAfterItsTimeout()
        {
            TestHost.StartInGarage("sgsf-timeout");
            // Logged out, the guest keeps the connection, but the server answers none of its requests.
            OverloadSFS.Instance.Logout();
            Host.Run(0.1f);
            LoginViaGuessResponse reply = null;
            SGSFRequestUnit.State? state = null;

            OverloadSFS.Instance.Request<LoginViaGuessResponse>(new LoginViaGuessRequest(), (res, s, unit) => { reply = res; state = s; });
            Host.Run(14.9f);
            Assert.Null(state);
            Assert.True(Host.RunUntil(() => state != null, 0.2f));

            Assert.Equal(SGSFRequestUnit.State.Timeout, state);
            Assert.Null(reply);
            Assert.Empty(OverloadSFS.Instance.RequestManager);
        }

        [Fact]
        public void ARefusedLoginKeepsTheClientOnTheLoginScene()
        {
            TestHost.StartInGarage("sgsf-twice");
            // The client goes back to its login scene (as after a network error) while the same guest
            // logs in from another device: the server refuses the second login of that name.
            OverloadSFS.Instance.ForceBackToLogin();
            SmartFox elsewhere = new SmartFox();
            elsewhere.Connect("127.0.0.1", 9933);
            elsewhere.ProcessEvents();
            elsewhere.Send(new LoginRequest("sgsf-twice", string.Empty, "BaseExample"));

            Assert.True(Host.RunUntil(() => Host.Logs.Exists(l => l.Contains("Login failed: User already logged in")), 5f),
                string.Join("\n", Host.Logs));
            Host.Run(2f);
            Assert.Equal(SceneName.Login, SceneManager.GetActiveScene().name);
            Assert.Null(SGPlayersManager.Instance.PlayerMe);
            Assert.Null(OverloadSFS.MySelf);
        }
    }
}
