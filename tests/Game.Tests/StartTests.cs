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
    }
}
