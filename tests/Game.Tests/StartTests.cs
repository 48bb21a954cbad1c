using System.IO;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The start as the program runs it (CommandRunner), against the in-process server stand-in:
    /// a new user logs in as a guest and reaches the farm; a later start finds the stored session.
    /// </summary>
    public class StartTests : GameTest
    {
        [Fact]
        public void GuestLoginReachesTheFarmWithTheServersCoinsAndLevelOnTheHUD()
        {
            GameServer.User user = BootAndLogInAsGuest();

            UiUserHUDOptions hud = Find<UiUserHUDOptions>();
            Assert.Equal(user.Coins.ToString(), hud.m_coinCountTxt.text);
            Assert.Equal(user.Sapphires.ToString(), hud.m_saphiresCountTxt.text);
            Assert.Equal(user.Level.ToString(), hud.m_levelNumberTxt.text);
            Assert.Contains("m_coinCountTxt: \"" + user.Coins + "\"", CommandRunner.Screen());
            // the loading screen on the way showed one of its tips
            Assert.Single(FVApplication.instance.loadingScreenScript.rtfMessages, m => m.activeSelf);
            // no exception on the way (a QDebug assert only logs, as in the game's builds)
            Assert.DoesNotContain(Player.Errors, e => !e.StartsWith("ASSERT FAILED"));
        }

        [Fact]
        public void ASecondStartWithTheStoredSessionSkipsTheLogin()
        {
            BootAndLogInAsGuest();
            Assert.Contains("\"USER_ID\"", File.ReadAllText(Path.Combine(m_dataDir, "PlayerPrefs.json")));

            Restart();

            Assert.Null(Find<UiLoginUI>());
            Assert.True(IsFarmLoaded());
            Assert.NotNull(Find<UiUserHUDOptions>());
        }
    }
}
