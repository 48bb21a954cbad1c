/*
 * Plays the app-level jobs through the command runner against the in-process game server and
 * checks the outcome in three places: the server's user record (`Me`, `m_server`), PlayerPrefs and
 * the live session. A test boots, or boots and logs in as a guest, sends text commands such as
 * "call <object> <method> [args]" or "frames N", and waits with `Player.RunUntil` for a condition
 * within a frame budget. The constructor and `Dispose` both clear `FB_TEST_TOKEN` and
 * `GOOGLE_TEST_ID`, so a linking test that sets one leaves nothing behind for the next. Tests that
 * restart the game first hand the old user session to `TestEnv.NotFinalized`.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Q.Game;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The app jobs as a player runs them: the start (CommandRunner) against the
    /// in-process server stand-in, then the handler a button would call.
    /// </summary>
    public class AppJobTests : GameTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with both sign-in
        /// variables unset and no Facebook session.
        /// </summary>
        public AppJobTests()
        {
            // Setting a variable to null removes it from the process. The linking tests set these
            // to pick the token or id that sign-in returns.
            Environment.SetEnvironmentVariable("FB_TEST_TOKEN", null);
            Environment.SetEnvironmentVariable("GOOGLE_TEST_ID", null);
            // a fresh device: no Facebook session left from an earlier test
            Facebook.Unity.FB.LogOut();
        }

        /// <summary>
        /// Clears the variables again before the base teardown, so a test that fails after setting
        /// one still leaves them unset.
        /// </summary>
        public override void Dispose()
        {
            Environment.SetEnvironmentVariable("FB_TEST_TOKEN", null);
            Environment.SetEnvironmentVariable("GOOGLE_TEST_ID", null);
            base.Dispose();
        }

        /// <summary>
        /// Discards the result of Execute. Only the quit test reads what Execute returns.
        /// </summary>
        void Run(string line)
        {
            m_runner.Execute(line);
        }

        // ---------- login screen: register and log in by email ----------

        [Fact]
        public void RegisterThenLoginByEmailOnTheLoginScreenLoadsThatAccountsFarm()
        {
            // Boot only, with no guest login, so the commands that follow act on the login screen.
            Assert.True(m_runner.Boot());
            Run("call loginID set_text farmer@mail.example");
            Run("call UiLoginUI OnRegisterPressed");
            // The success message is looked for in the screen dump. It gets 100 frames, while the
            // farm load below gets 3000.
            Assert.True(Player.RunUntil(() => CommandRunner.Screen().Contains("Registration Success"), 100));

            Run("call UiLoginUI OnLoginPressed");
            Assert.True(Player.RunUntil(IsFarmLoaded, 3000), "the farm did not finish loading");

            Assert.Equal("farmer@mail.example", Me.Email);
            // The token stored under "TOT" must be the server's token for the account that just
            // logged in.
            Assert.Equal(Me.Token, PlayerPrefs.GetString("TOT"));
        }

        // ---------- settings ----------

        [Fact]
        public void SettingsTogglesReachTheAudioManagerAndTheNameEditIsSent()
        {
            BootAndLogInAsGuest();
            // Kept so the test can show that an empty name leaves the guest's name unchanged.
            string guestName = Me.Name;
            // the first tutorial step asks for a name: an empty one is not sent
            Assert.True(Player.RunUntil(() => Find<UiNamePanel>() != null, 200), "the tutorial did not ask for a name");
            // The quoted "" passes an empty string to set_text.
            Run("call namefield set_text \"\"");
            Run("call UiNamePanel OnOkClick");
            Run("frames 30");
            Assert.Null(Find<UiNamePanel>());
            Assert.Equal(guestName, Me.Name);

            Run("call FVUiManager OnClickSetting");
            Run("call UiSettingsPanel OnSoundBtnClick");
            // Read straight after the call, without waiting any frames.
            Assert.True(FVApplication.instance.m_audioManager.IsSoundOff);

            Run("call UiSettingsPanel OnEditNameBtnClick");
            Run("call namefield set_text \"Sunny Joe\"");
            Run("call UiNamePanel OnOkClick");
            Assert.True(Player.RunUntil(() => Find<UiNamePanel>() == null, 100), "the name panel did not close");
            Assert.Equal("Sunny Joe", Me.Name);
            // The new name must reach both the server record and the client's user data.
            Assert.Equal("Sunny Joe", Session.m_myPlayerDataAdapter.m_userData.Name);

            Run("call UiSettingsPanel OnRateGameBtnClick");
            // Five frames give the rate popup time to appear before its handler is called.
            Run("frames 5");
            Run("call UiRateUsPopup RateUsClicked");
            Assert.Equal((int)UiRateUsPopup.RateUsState.RATED, PlayerPrefs.GetInt("RateUsStatus"));
        }

        [Fact]
        public void APrefTheGameSetsWithoutSavingIsWrittenForTheNextStartWhenTheStartQuits()
        {
            BootAndLogInAsGuest();
            Run("call FVUiManager OnClickSetting");
            Run("call UiSettingsPanel OnRateGameBtnClick");
            Run("frames 5");
            Run("call UiRateUsPopup RateUsClicked");
            // Execute("quit") must return false. After the quit, the prefs file in `m_dataDir`
            // holds the value the game set but never saved.
            Assert.False(m_runner.Execute("quit"));
            // what the next start reads
            Assert.Equal((int)UiRateUsPopup.RateUsState.RATED, (int)Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(m_dataDir, "PlayerPrefs.json")))["RateUsStatus"]);
        }

        [Fact]
        public void TheRealFarmingLinkFromTheServerOpensThroughOpenURLForASignedInPlayerOfLevel20()
        {
            // Level 20 (with Xp 16650) and a Google id set up the signed-in, level-20 player the
            // link needs.
            GameServer.User player = GuestAccount();
            player.Level = 20;
            player.Xp = 16650;
            player.GoogleId = "1234567";
            player.GoogleNumber = 1234567;
            BootAndLogInAsGuest();

            Run("call FVUiManager OnClickRealFarming");
            Run("frames 30");
            // OpenURL's output goes to the console. It is captured here, and the `finally`
            // restores the console even if the call throws.
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                Run("call UiRealFarmingPanel OnVisitSiteClick");
            }
            finally
            {
                Console.SetOut(console);
            }
            // The expected link is read from the server's settings rather than written out.
            Assert.Contains("OpenURL: " + (string)m_server.State.Settings["real_farming_link"], printed.ToString());

            // with the server out of reach, the panel's loading screen still goes once the call fails
            Run("call UiRealFarmingPanel OnCloseClick");
            // With the server stopped, the panel's call fails. The loading screen must still be
            // gone 30 frames later.
            m_server.Stop();
            Run("call FVUiManager OnClickRealFarming");
            Run("frames 30");
            Assert.False(FVApplication.instance.m_uiMiniLoading.gameObject.activeSelf);
        }

        // ---------- account linking ----------

        [Fact]
        public void GuestLinksFacebookPicksTheOtherAccountAndPlaysOnWithItAfterTheRestart()
        {
            // This account holds the Facebook token that `FB_TEST_TOKEN` makes the sign-in return,
            // so linking finds it as the second account.
            GameServer.User other = m_server.State.CreateUser();
            other.Name = "Barn Owl";
            other.Level = 3;
            other.FacebookToken = "fb-test-token";
            Environment.SetEnvironmentVariable("FB_TEST_TOKEN", "fb-test-token");
            GameServer.User guest = BootAndLogInAsGuest();

            Run("call FVUiManager OnClickSetting");
            Run("call UiSettingsPanel OnFacebookBtnClick");
            Assert.True(Player.RunUntil(() => CommandRunner.Screen().Contains("user2Name: \"Barn Owl\""), 100), "the account choice was not shown");
            // the signed-in player's Facebook picture is uploaded
            Assert.True(Player.RunUntil(() => guest.Avatar != null, 100), "the picture was not uploaded");

            // User2 is the other account, "Barn Owl".
            Run("call UiLoginIntoAccountPopup ClickOKUser2");
            Assert.True(Player.RunUntil(() => PlayerPrefs.GetString("USER_ID") == other.Id.ToString(), 100), "the chosen account was not stored");
            Assert.Equal(other.Token, PlayerPrefs.GetString("TOT"));

            // Kept to tell the session created by the restart apart from this one.
            FVGPSession before = Session;
            // the restart drops the session's user session without its DeInit
            TestEnv.NotFinalized(before.userSession);
            Run("call UiLoginIntoAccountPopup OnRestartButtonClicked");
            // Both conditions must hold: a new session, and its farm loaded.
            Assert.True(Player.RunUntil(() => Session != before && IsFarmLoaded(), 3000), "the game did not come back");
            Assert.Equal(other.Id.ToString(), Session.m_myPlayerDataAdapter.UserID);
            Assert.Equal("Barn Owl", Session.m_myPlayerDataAdapter.m_userData.Name);
        }

        [Fact]
        public void ChoosingTheOwnAccountMovesTheGoogleLoginToTheGuest()
        {
            GameServer.User other = m_server.State.CreateUser();
            other.GoogleId = "7654321";
            other.GoogleNumber = 7654321;
            // The sign-in returns this id, which already belongs to `other`.
            Environment.SetEnvironmentVariable("GOOGLE_TEST_ID", "7654321");
            BootAndLogInAsGuest();
            // Read after login, so `guest` is the account now playing.
            GameServer.User guest = Me;

            Run("call FVUiManager OnClickSetting");
            Run("call UiSettingsPanel OnGoogleButtonClick");
            Assert.True(Player.RunUntil(() => CommandRunner.Screen().Contains("user2Name: \"" + other.Name + "\""), 100), "the account choice was not shown");
            Assert.Contains("user2AccountType: \"Google Account\"", CommandRunner.Screen());
            // User1 is the player's own guest account. Choosing it moves the Google id from
            // `other` to the guest.
            Run("call UiLoginIntoAccountPopup ClickOKUser1");
            Assert.True(Player.RunUntil(() => guest.GoogleId == "7654321", 100), "the login was not moved to the guest");

            // The id has left the other account.
            Assert.Null(other.GoogleId);
            Assert.Equal(guest.Id.ToString(), PlayerPrefs.GetString("USER_ID"));
            Assert.Equal(guest.Token, PlayerPrefs.GetString("TOT"));
        }

        // ---------- the staged restart ----------

        [Fact]
        public void TheRestartRunsItsStagesOneAFrameAndBringsTheFarmBack()
        {
            BootAndLogInAsGuest();
            FVApplication app = FVApplication.instance;
            // Held to check, after step 2, that the canvas was destroyed.
            GameObject canvas = app.m_references.m_uiCanvas.gameObject;
            FVGPSession before = app.m_session;
            // the restart drops the session's user session without its DeInit
            TestEnv.NotFinalized(before.userSession);

            // Calls `RestartGame` by object and method name, with no frames run yet.
            Assert.True(m_runner.Call("FVApplication", "RestartGame"));
            Player.Step(); // 1: the loading screen, the empty scene
            Player.Step(); // 2: the old UI canvas goes
            // Compared with == rather than Assert.Null: the local reference is still held, and ==
            // on a destroyed UnityEngine object gives true.
            Assert.True(canvas == null);
            Player.Step(); // 3: every state popped
            Assert.Null(QStateManager.instance.GetCurrentState());
            Player.Step(); // 4: the startup scene and a new loading state
            Assert.IsType<GSGameLoading>(QStateManager.instance.GetCurrentState());
            Player.Step(); // 5: the run's managers dropped
            // After stage 5 the session, references and service call manager are all null until
            // the game boots again.
            Assert.Null(app.m_session);
            Assert.Null(app.m_references);
            Assert.Null(app.m_serviceCallManager);

            Assert.True(Player.RunUntil(IsFarmLoaded, 3000), "the farm did not come back");
            Assert.NotSame(before, app.m_session);
            Assert.Equal(Me.Id.ToString(), app.m_session.m_myPlayerDataAdapter.UserID);
        }

        // ---------- content packs ----------

        List<string> PackDownloads()
        {
            // Each call installs a new `Log` callback, so the returned list holds only requests
            // made from this point on.
            List<string> requests = new List<string>();
            // Locked because the server may still be adding lines while the test reads the list.
            m_server.Log = line => { lock (requests) requests.Add(line); };
            return requests;
        }

        static string[] Packs(List<string> requests)
        {
            // Keeps the lines containing "/Bundles/", takes the first space-separated field and
            // its last path segment, then sorts. For example, "/Bundles/crops 200" gives "crops".
            lock (requests)
                return requests.Where(r => r.Contains("/Bundles/")).Select(r => r.Split(' ')[0].Split('/').Last()).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void TheFirstLaunchFetchesEveryContentPackAndALaterOneOnlyThoseWhoseVersionChanged()
        {
            List<string> requests = PackDownloads();
            BootAndLogInAsGuest();
            // A first launch fetches all three published packs, and the manifest records version
            // 1.
            Assert.Equal(new[] { "animals", "crops", "ui" }, Packs(requests));
            Assert.Contains("<version>1</version>", File.ReadAllText(Path.Combine(m_dataDir, "BundleVersionManifest.xml")));

            // "crops" moves to version 2 and "trees" is new. Only these two must be fetched after
            // the restart.
            m_server.ContentPacks.Publish("crops", 2);
            m_server.ContentPacks.Publish("trees", 1);
            requests = PackDownloads();
            Restart();
            Assert.Equal(new[] { "crops", "trees" }, Packs(requests));

            requests = PackDownloads();
            Restart();
            // Nothing changed since the last start, so no pack is fetched.
            Assert.Empty(Packs(requests));
        }

        // ---------- cheats ----------

        [Fact]
        public void CoinsBoughtWithSapphiresAreAwardedThroughTheCoinCheat()
        {
            BootAndLogInAsGuest();
            // Both balances are read before the purchase so the changes can be checked.
            int coins = Me.Coins, sapphires = Me.Sapphires;

            Run("call FVUiManager OnClickInApp false");
            Run("call UiInAppCoinButton#2 OnClickBuy"); // the listed barrel: 500 coins for 9 sapphires
            Run("frames 15"); // the popup takes taps after a quarter second
            Run("call UiNormalPopup OnYesClicked");
            // Waits on the server's sapphires, then checks its coins at once. The client's
            // `Currency_SC` gets its own wait, since it may lag.
            Assert.True(Player.RunUntil(() => Me.Sapphires == sapphires - 9, 100), "the sapphires were not paid");

            Assert.Equal(coins + 500, Me.Coins);
            Assert.True(Player.RunUntil(() => Session.m_myPlayerDataAdapter.m_userData.Currency_SC == coins + 500, 100));
        }

        // ---------- localisation ----------

        [Fact]
        public void LoadingRegistersTheLocalisationWithTheEnglishTexts()
        {
            Assert.True(m_runner.Boot());

            LocalisationFramework.LocalisationManager texts = FVApplication.instance.LocalizationManager;
            Assert.Equal("Login", texts.GetLocalizedText("LOGIN"));
            // A key with no text gives an empty string, not null.
            Assert.Equal(string.Empty, texts.GetLocalizedText("NO_SUCH_KEY"));
        }

        // ---------- sync calls ----------

        [Fact]
        public void TheNoInternetPanelShowsOnlyWhileTheNetworkIsAway()
        {
            Assert.True(m_runner.Boot());
            Assert.DoesNotContain("m_noInternetPanel", CommandRunner.Screen());
            try
            {
                // Restored in `finally`, so a failed assertion does not leave later tests offline.
                Application.SimulateReachability(NetworkReachability.NotReachable);
                // Two frames are enough for the panel to follow the change in reachability.
                Run("frames 2");
                Assert.Contains("m_noInternetPanel", CommandRunner.Screen());
            }
            finally
            {
                Application.SimulateReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
            }
            Run("frames 2");
            Assert.DoesNotContain("m_noInternetPanel", CommandRunner.Screen());
        }

        [Fact]
        public void TheClockFollowsTheServerAndPlayerPrefsSavedToTheServerComeBackOnTheNextLaunch()
        {
            DateTime serverNow = new DateTime(2030, 5, 1, 12, 0, 0, DateTimeKind.Utc);
            // The server's clock is fixed at `serverNow`.
            m_server.State.Clock = () => serverNow;
            BootAndLogInAsGuest();
            // The game's time must lie between the server's time and ten minutes after it, leaving
            // room for time to pass while the test runs.
            Assert.InRange(QServerTime.GetUTC, serverNow, serverNow.AddMinutes(10));

            FVPlayerDataAdapter adapter = Session.m_myPlayerDataAdapter;
            adapter.GetPlayerPrefs().SetInt("APP_TEST_KEY", 7);
            adapter.SavePlayerPrefs();
            // Waits for the save to finish before checking the server's copy.
            Assert.True(Player.RunUntil(() => !adapter.IsBusyWithPrefs, 100));
            Assert.True(Me.Prefs.ContainsKey("APP_TEST_KEY"));

            Restart();
            // The default is 0, so reading 7 after the restart shows the value came back from the
            // server.
            Assert.Equal(7, Session.m_myPlayerDataAdapter.GetPlayerPrefs().GetInt("APP_TEST_KEY", 0));
        }

        // ---------- audio ----------

        [Fact]
        public void TheFarmsMusicPlaysAndTheMusicToggleMutesItUntilTheNextLaunchWhileSoundsOfAnotherSessionAreDropped()
        {
            BootAndLogInAsGuest();
            FVAudioManager audio = FVApplication.instance.m_audioManager;
            AudioSource music = audio.FindAudioChannelWhichIsPlaying(AudioConstants.SoundName.MUSIC_MAIN_BACKGROUND);
            Assert.NotNull(music);
            Assert.True(music.isPlaying);
            Assert.False(music.mute);

            Run("call FVUiManager OnClickSetting");
            Run("call UiSettingsPanel OnMusicBtnClick");
            // Muting takes effect on the channel that is already playing.
            Assert.True(music.mute);

            List<AudioSource> musicChannels = audio.m_audioSourcesSorted[Model.eAudioType.MUSIC];
            // Played for the MiniGames session, which is not the current one, so it is dropped and
            // only the farm music plays.
            audio.Play(AudioConstants.SoundName.MUSIC_CATERPILLAR_BG, null, FVApplication.eSessionTypes.MiniGames);
            Assert.Equal(1, musicChannels.Count(s => s.isPlaying));
            audio.Play(AudioConstants.SoundName.MUSIC_CATERPILLAR_BG);
            // Played without a session argument, it starts, making two channels playing. Both are
            // muted because the music is off.
            Assert.Equal(2, musicChannels.Count(s => s.isPlaying));
            Assert.All(musicChannels, s => Assert.True(s.mute));

            // the music stays off on the next launch
            Restart();
            Assert.True(IsFarmLoaded());
            // The music toggle persists across the restart, and the sound setting stays on.
            Assert.True(FVApplication.instance.m_audioManager.IsMusicOff);
            Assert.False(FVApplication.instance.m_audioManager.IsSoundOff);
        }

        [Fact]
        public void ATapsSoundAfterTheSoundIsTurnedBackOnIsNotMuted()
        {
            // The first open turns the sound off, and a tap's sound plays while it is off.
            BootAndLogInAsGuest();
            Run("call UiUserHUDOptions OnSettingsButtonClicked");
            Run("call UiSettingsPanel OnSoundBtnClick");
            Run("call UiSettingsPanel OnCloseBtnClick");
            Run("frames 30");
            // a tap's effect while the sound is off, then the sound on again
            Run("call UiUserHUDOptions OnSettingsButtonClicked");
            // The sound is turned back on.
            Run("call UiSettingsPanel OnSoundBtnClick");
            Run("call UiSettingsPanel OnCloseBtnClick");
            Run("frames 30");

            Run("call UiUserHUDOptions OnSettingsButtonClicked");
            // The tap sound from this third open must play unmuted.
            AudioSource tap = FVApplication.instance.m_audioManager.FindAudioChannelWhichIsPlaying(AudioConstants.SoundName.SFX_UI_BUTTON_TAP);
            Assert.False(tap.mute);
        }
    }
}
