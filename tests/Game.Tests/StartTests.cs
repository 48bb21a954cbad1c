using System;
using System.IO;
using System.Linq;
using Q.Game;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The start as the program runs it (CommandRunner), against the in-process server stand-in:
    /// a new user logs in as a guest and reaches the farm; a later start finds the stored session.
    /// </summary>
    public class StartTests : IDisposable
    {
        readonly GameServer.Server m_server = new GameServer.Server();
        readonly string m_dataDir;

        public StartTests()
        {
            m_dataDir = TestEnv.Fresh();
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + m_server.Start(0));
        }

        public void Dispose()
        {
            m_server.Stop();
        }

        static bool IsFarmLoaded()
        {
            return QStateManager.instance.GetCurrentState() is GSGamePlay && !FVApplication.instance.m_session.IsLoading;
        }

        /// <summary>Boots to the login screen and logs in through the guest button's handler, until the farm has loaded.</summary>
        static void BootAndLogInAsGuest(CommandRunner runner)
        {
            Assert.True(runner.Boot());
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<UiLoginUI>());
            Assert.True(runner.Call("UiLoginUI", "OnGuestLoginPressed"));
            Assert.True(Player.RunUntil(IsFarmLoaded, 3000), "the farm did not finish loading");
        }

        [Fact]
        public void GuestLoginReachesTheFarmWithTheServersCoinsAndLevelOnTheHUD()
        {
            CommandRunner runner = new CommandRunner(TextWriter.Null);

            BootAndLogInAsGuest(runner);

            GameServer.User user = m_server.State.Users[int.Parse(PlayerPrefs.GetString("USER_ID"))];
            UiUserHUDOptions hud = UnityEngine.Object.FindObjectOfType<UiUserHUDOptions>();
            Assert.Equal(user.Coins.ToString(), hud.m_coinCountTxt.text);
            Assert.Equal(user.Sapphires.ToString(), hud.m_saphiresCountTxt.text);
            Assert.Equal(user.Level.ToString(), hud.m_levelNumberTxt.text);
            Assert.Contains("m_coinCountTxt: \"" + user.Coins + "\"", CommandRunner.Screen());
            // no exception on the way (a QDebug assert only logs, as in the game's builds)
            Assert.DoesNotContain(Player.Errors, e => !e.StartsWith("ASSERT FAILED"));
        }

        [Fact]
        public void ASecondStartWithTheStoredSessionSkipsTheLogin()
        {
            BootAndLogInAsGuest(new CommandRunner(TextWriter.Null));
            Assert.Contains("\"USER_ID\"", File.ReadAllText(Path.Combine(m_dataDir, "PlayerPrefs.json")));

            // the program again, on the same saved data
            Player.Reset();
            CommandRunner runner = new CommandRunner(TextWriter.Null);
            Assert.True(runner.Boot());

            Assert.Null(UnityEngine.Object.FindObjectOfType<UiLoginUI>());
            Assert.True(IsFarmLoaded());
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<UiUserHUDOptions>());
        }
    }
}
