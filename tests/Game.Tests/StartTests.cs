/*
 * Starts the client against the server on port 9933 and checks what login and the garage show: the
 * profile's fields, logging in again after going back, a message box answered by another message,
 * and the server's admin message and kick. NextGarage waits out a scene change. It requires the
 * old controller to be destroyed and a new one whose player count shows the lobby.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void ClientLogsInAndTheGarageShowsTheServersProfile()
        {
            GarageSceneController garage = TestHost.StartInGarage("start-guest");

            StandInServer.Profile profile = TestHost.Profile("start-guest");
            Assert.Equal(profile.Coin.ToString(), garage.playerPropComp.lbCoin.text);
            Assert.Equal(profile.Gem.ToString(), garage.playerPropComp.lbGem.text);
            Assert.Equal(profile.Level.ToString(), garage.playerPropComp.lbLevel.text);
            Assert.Equal(profile.Nickname, garage.lbPlayerName.text);
            Assert.Equal((uint)profile.UnetId, SGPlayersManager.Instance.PlayerMe.UnetId);
        }

        /// <summary>Runs until a new garage (not the given one) is back in the lobby.</summary>
        public static GarageSceneController NextGarage(GarageSceneController old)
        {
            // old == null uses Unity's equality for destroyed objects, so it holds once the old
            // garage is gone. The "Online" text marks lobby data arriving.
            Assert.True(Host.RunUntil(() => old == null && GarageSceneController.Instance != null
                && GarageSceneController.Instance.lbCountPlayers.text.StartsWith("Online"), 10f), string.Join("\n", Host.Logs));
            return GarageSceneController.Instance;
        }

        [Fact]
        public void BackToTheLoginSceneLogsInAgain()
        {
            GarageSceneController garage = TestHost.StartInGarage("start-back");
            garage.OnClickedExitOffline();

            Assert.Equal(TestHost.Profile("start-back").Nickname, NextGarage(garage).lbPlayerName.text);
            // Exactly one user of that name on the server means the first session did not stay
            // behind, and one UIManager means none was duplicated.
            Assert.Single(StandInServer.SfsServer.Find(9933).Users, u => u.Name == "start-back");
            Assert.Single(Object.FindObjectsOfType<UIManager>());
        }

        [Fact]
        public void AnAnswerThatShowsAnotherMessageClosesTheAnsweredOne()
        {
            TestHost.StartInGarage("start-message");
            UIManager.ShowMessage("Sure?", "Confirm", MessageBox.Buttons.YesNo, call =>
            {
                UIManager.ShowMessage("Done");
                return true;
            });
            // Answering Yes runs the callback, which shows "Done". The box shows that new message
            // instead of closing.
            UIManager.messageBox.OnBtnClick(0);
            Assert.Equal("Done", UIManager.messageBox.contentMessage.text);

            UIManager.messageBox.OnBtnClick(0);
            Assert.False(UIManager.messageBox.guiControlLocation.activeSelf);
        }

        [Fact]
        public void TheServerTellsEveryoneAndDropsAnIdlePlayerWhoLogsInAgain()
        {
            GarageSceneController garage = TestHost.StartInGarage("start-idle");
            StandInServer.SfsServer.Find(9933).AdminMessage("Server restarts soon");
            Host.Run(0.1f);
            Assert.Equal("Server restarts soon", UIManager.Instance.uiNotificationManager.lblMessageHorizontal.text);

            // The kick reason "idle" is shown as the idle message, and its OK button leads back
            // through login to a new garage.
            StandInServer.SfsServer.Find(9933).Kick("start-idle", "idle");
            Host.Run(0.1f);
            Assert.Equal("You're idle for too long!\nPlease login again", UIManager.messageBox.contentMessage.text);
            UIManager.messageBox.OnBtnClick(0);
            Assert.Equal("start-idle", NextGarage(garage).lbPlayerName.text);
        }
    }
}
