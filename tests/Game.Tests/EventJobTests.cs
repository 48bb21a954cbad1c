/*
 * Plays caterpillar attacks, the daily quiz, the mini games and the first level's tutorial through
 * the running game, and checks both what the screens show and what the in-process server recorded
 * for the player. Most tests build their player with ReturningPlayer: it logs in a guest, lets the
 * test seed the server record or PlayerPrefs, then restarts the game, so the seeded data is what
 * the farm loads. Handlers are invoked by object and method name through m_runner.Call. Player.Run
 * or RunUntil then advance frames, with RunUntil stopping at a frame limit. RightAnswerButton,
 * LevelSeven, OpenMiniGames and FirstMathsQuestion are shared steps that the quiz and mini game
 * tests chain together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Model;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Caterpillar attacks, the daily quiz, the mini games and the first level's tutorial, played
    /// from the start (CommandRunner) against the in-process server stand-in.
    /// </summary>
    public class EventJobTests : GameTest
    {
        /// <summary>A player who has done the first level's tutorial comes back: the program starts again on the saved data.</summary>
        GameServer.User ReturningPlayer(Action<GameServer.User> before)
        {
            // The guest is logged in first so that the account exists on the server before its
            // saved data is changed.
            GameServer.User user = BootAndLogInAsGuest();
            // Marks the first level's tutorial as done in the server-side prefs. The tutorial test
            // below shows the game writes this key when the tutorial ends and skips the tutorial
            // after a restart, so a returning player goes straight to the farm.
            user.Prefs["TutorialCompletedForLevel_1"] = "1";
            // The caller's setup runs between login and restart, so any server state or
            // PlayerPrefs it changes is read by the fresh start rather than by the session already
            // running.
            before(user);
            Restart();
            // Restart is expected to return with the farm already loaded; the setup's effects show
            // up from here on.
            Assert.True(IsFarmLoaded());
            return user;
        }

        /// <summary>A tap on each caterpillar that has come into view.</summary>
        void TapEveryCaterpillar()
        {
            // Iterates over a copy of the scene's objects, so taps that remove caterpillars do not
            // change the sequence being walked.
            foreach (GameObject go in Player.SceneObjects().ToList())
            {
                // Only active objects named exactly "caterpillar" are tapped; inactive ones that
                // are still in the scene are passed over.
                if (go.name == "caterpillar" && go.activeInHierarchy)
                {
                    // The position is projected through the session's own camera, which is the one
                    // the swipes move, so the tap lands where the caterpillar is drawn.
                    Vector3 point = Session.camera.mainCamera.WorldToScreenPoint(go.transform.position);
                    // Points off the screen are skipped. A caterpillar projected to x = -10, or to
                    // y equal to Screen.height, gets no tap until the camera or the caterpillar
                    // moves.
                    if (point.x >= 0 && point.x < Screen.width && point.y >= 0 && point.y < Screen.height)
                    {
                        m_runner.Tap(point.x, point.y);
                    }
                }
            }
        }

        [Fact]
        public void ACaterpillarAttackIsFoughtOffReportedAndClosed()
        {
            GameServer.User user = ReturningPlayer(u =>
            {
                // The attack is started on the server before the restart, so the farm load finds
                // it. The HUD check below shows these arguments giving two small caterpillars and
                // one medium one.
                m_server.StartCaterpillarAttack(u.Id, 2, 1, 0);
                // this player has fought an attack before
                PlayerPrefs.SetInt("IsFirstCaterpillarAttack", 1);
                // Saved so the value is on disk when the restarted game reads PlayerPrefs.
                PlayerPrefs.Save();
            });

            // the attack's start UI: defend (or watch a video to skip it)
            Assert.True(Player.RunUntil(() => Find<UiCaterpillarAttackStartUi>() != null, 60));
            // Call returns true here only when the named handler was reached and run, so each
            // assert also checks the button exists.
            Assert.True(m_runner.Call("UiCaterpillarAttackStartUi", "OnDefendClicked"));
            Player.Run(30);
            Assert.Null(Find<UiCaterpillarAttackStartUi>());
            Assert.True(Session.IsCaterpillarAttackGoingOn());
            UiCaterpillarHUDOptions hud = Find<UiCaterpillarHUDOptions>();
            // Both counters start at zero, with totals taken from the attack the server started.
            Assert.Equal("0/2", hud.smallCaterpillarCountTxt.text);
            Assert.Equal("0/1", hud.mediumCaterpillarCountTxt.text);
            Assert.Contains(Player.SceneObjects(), go => go.name == "caterpillar");

            // the player swipes the barn into view and taps each caterpillar that comes near
            foreach (Vector2[] swipe in new[] { new[] { new Vector2(960, 1000), new Vector2(960, 100) }, new[] { new Vector2(960, 1000), new Vector2(960, 100) }, new[] { new Vector2(1500, 1000), new Vector2(1800, 100) } })
            {
                // Each drag goes from the first point to the second over 30 frames. The 40 frames
                // that follow give the drag time to finish and the camera time to settle. The
                // first two drags pull the view straight down, and the third pulls it up and to
                // the right.
                Input.QueueDrag(swipe[0], swipe[1], 30);
                Player.Run(40);
            }

            // RunUntil calls the condition on every frame, so the caterpillars in view are tapped
            // again each frame until the attack ends or 1200 frames pass.
            Assert.True(Player.RunUntil(() =>
            {
                TapEveryCaterpillar();
                return !Session.IsCaterpillarAttackGoingOn();
            }, 1200), "the attack did not end");
            // The server record's Attack.Status goes from 1 while the attack is under way (see the
            // command-line test) to 2 once the damage is reported. Attack becomes null once the
            // attack is closed.
            Assert.True(Player.RunUntil(() => user.Attack.Status == 2, 300), "the damage was not reported");

            // the daily quiz came first in the popup queue; closing it brings the attack's result
            Assert.True(m_runner.Call("UiQuizPanel", "OnCloseClick"));
            Assert.True(Player.RunUntil(() => Find<UiCaterpillarAttackResultUi>() != null, 300));
            UiCaterpillarAttackResultUi result = Find<UiCaterpillarAttackResultUi>();
            Assert.Equal("Your barn was saved from the caterpillars !", result.messageTxt.text);
            // Only the start of the text is compared, since the lost-items line can carry more
            // after the count.
            Assert.StartsWith("Items lost : 0", result.lostItemsTxt.text);

            Assert.True(m_runner.Call("UiCaterpillarAttackResultUi", "OnOkClicked"));
            Assert.True(Player.RunUntil(() => user.Attack == null, 300), "the attack was not closed");
            Assert.Null(Find<UiCaterpillarHUDOptions>());
            // Any error line the game logged during the fight that contains "Exception:" fails the
            // test, even though every visible step succeeded.
            Assert.DoesNotContain(Player.Errors, e => e.Contains("Exception:"));
        }

        [Fact]
        public void AWatchedVideoSkipsTheAttackWithNoDamage()
        {
            GameServer.User user = ReturningPlayer(u =>
            {
                m_server.StartCaterpillarAttack(u.Id, 2, 1, 0);
                PlayerPrefs.SetInt("IsFirstCaterpillarAttack", 1);
                PlayerPrefs.Save();
            });
            Assert.True(Player.RunUntil(() => Find<UiCaterpillarAttackStartUi>() != null, 60));
            Assert.True(m_runner.Call("UiCaterpillarAttackStartUi", "OnWatchVideoClicked"));

            // the ad stand-in finishes the video: 0 damage is reported, then the attack is closed
            Assert.True(Player.RunUntil(() => user.Attack == null, 300), "the attack was not closed");
            // Passing true makes the check include the mini attack too; the mini attack test shows
            // it true while the plain check is false.
            Assert.False(Session.IsCaterpillarAttackGoingOn(true));
            Assert.Null(Find<UiCaterpillarAttackStartUi>());
            Assert.DoesNotContain(Player.SceneObjects(), go => go.name == "caterpillar");
        }

        [Fact]
        public void AnAttackGivenOnTheServersCommandLineComesAtTheNextFarmLoad()
        {
            // The server is given the attack the way its command line would give it, as the option
            // followed by the player's id.
            GameServer.User user = ReturningPlayer(u => GameServer.Program.ReadOptions(m_server, new[] { "--caterpillar-attack", u.Id.ToString() }));
            // the first attack's explanation; once read, the caterpillars come
            Player.Run(30);
            Assert.True(m_runner.Call("UiNormalPopup", "OnOkClicked"));
            Assert.True(Player.RunUntil(() => Session.IsCaterpillarAttackGoingOn(), 60), "no attack came");
            // Status 1 is the server's value for an attack that has begun and has no damage
            // reported yet.
            Assert.Equal(1, user.Attack.Status);
        }

        [Fact]
        public void AnUndefendedAttackReportsFullDamageAndTheServerTakesBarnItems()
        {
            // Unlike the earlier attack tests, this setup does not set IsFirstCaterpillarAttack,
            // so the first attack's explanation popup appears and has to be closed below.
            GameServer.User user = ReturningPlayer(u =>
            {
                // The barn is reduced to 50 known items, so whatever the server takes comes from
                // wheat or corn.
                u.Inventory.Clear();
                u.Inventory[(int)eProductType.WHEAT] = 40;
                u.Inventory[(int)eProductType.CORN] = 10;
                m_server.StartCaterpillarAttack(u.Id, 2, 0, 1);
            });
            Player.Run(30);
            Assert.True(m_runner.Call("UiNormalPopup", "OnOkClicked"));

            // nobody taps: each caterpillar reaches the barn, attacks as often as its taps and leaves
            Assert.True(Player.RunUntil(() => !Session.IsCaterpillarAttackGoingOn(), 30 * 120), "the attack did not end");
            Assert.True(Player.RunUntil(() => user.Attack.Status == 2, 300));
            // Each casualty entry holds an item and a count, and the count is its second element.
            // Their sum is the number the result screen must show; for example, entries (wheat, 3)
            // and (corn, 1) give 4.
            int lost = user.Attack.Casualties.Sum(c => c[1]);

            // As in the defended attack, the daily quiz sits ahead of the attack's result in the
            // popup queue and must be closed first.
            Assert.True(m_runner.Call("UiQuizPanel", "OnCloseClick"));
            Assert.True(Player.RunUntil(() => Find<UiCaterpillarAttackResultUi>() != null, 300));
            Assert.Equal("The caterpillars damaged your barn !", Find<UiCaterpillarAttackResultUi>().messageTxt.text);
            Assert.StartsWith("Items lost : " + lost, Find<UiCaterpillarAttackResultUi>().lostItemsTxt.text);
            Assert.True(m_runner.Call("UiCaterpillarAttackResultUi", "OnOkClicked"));
            Assert.True(Player.RunUntil(() => user.Attack == null, 300), "the attack was not closed");
        }

        [Fact]
        public void AMiniAttackComesOnItsOwnAfterSomeMinutesAndCostsBarnItemsWhenUndefended()
        {
            GameServer.User user = ReturningPlayer(u =>
            {
                u.Level = 5;
                // Levels is indexed from zero, so Levels[4] is level 5. The player gets exactly
                // that level's starting points.
                u.Xp = (int)m_server.State.Levels[4]["points_start_count"];
            });
            Assert.True(Player.RunUntil(() => Find<UiQuizPanel>() != null, 300));
            Assert.True(m_runner.Call("UiQuizPanel", "OnCloseClick"));
            // This is the barn count before any mini attack, used as the base for the expected
            // loss.
            int items = Session.m_myPlayerDataAdapter.m_playerData.GetInventoryItemCount();

            // The frame limit is 30 × 60 × 11 = 19800 frames, and the wait ends only on a popup
            // with this exact title.
            Assert.True(Player.RunUntil(() => Find<UiNormalPopup>() != null && Find<UiNormalPopup>().titleTxt.text == "Caterpillar Attack!", 30 * 60 * 11), "no mini attack came");
            Player.Run(10);
            Assert.True(m_runner.Call("UiNormalPopup", "OnOkClicked"));
            Player.Run(30);
            Assert.True(Session.IsCaterpillarAttackGoingOn(true));
            Assert.False(Session.IsCaterpillarAttackGoingOn());
            // While a mini attack runs the game keeps this flag at 1, and it goes back to 0 when
            // the attack ends. The next test relies on that flag to finish an attack that a quit
            // cut off.
            Assert.Equal(1, PlayerPrefs.GetInt("CaterpillarMiniAttack", 0));

            Assert.True(Player.RunUntil(() => Find<UiCaterpillarAttackResultUi>() != null, 30 * 300), "the mini attack did not end");
            Assert.Equal(0, PlayerPrefs.GetInt("CaterpillarMiniAttack", 0));
            // The loss is the constant's percentage of the barn, truncated but never below one
            // item. A barn small enough that the share truncates to 0 still loses 1.
            int lost = Math.Max(1, (int)(items * (FVConstants.CATERPILLAR_MINI_MAX_PERCENTAGE_OF_BARN_ITEMS_CONSUMED_ON_LOST / 100f)));
            Assert.StartsWith("Items lost : " + lost, Find<UiCaterpillarAttackResultUi>().lostItemsTxt.text);
            // The loss is checked on the client's own count, since no server call's result is
            // compared here.
            Assert.Equal(items - lost, Session.m_myPlayerDataAdapter.m_playerData.GetInventoryItemCount());
        }

        [Fact]
        public void AScarecrowOnTheFarmDefendsTheBarnWithNoDamageAndClosesTheAttack()
        {
            int barn = 0;
            List<string> calls = new List<string>();
            // Every server call line is collected, and both writes and reads of the list take the
            // same lock.
            m_server.Log = line => { lock (calls) calls.Add(line); };
            GameServer.User user = ReturningPlayer(u =>
            {
                // This is the barn's total before the attack, to show at the end that nothing was
                // taken.
                barn = u.Inventory.Values.Sum();
                int id = m_server.State.NextId();
                // A scarecrow unit is written straight into the saved map under a fresh id, at
                // cell (0, -5) and level 1, so the restarted farm places it.
                u.Map[id] = new Newtonsoft.Json.Linq.JObject { ["user_placeable_unit_id"] = id, ["type"] = (int)ePlacableUnitType.SCARE_CROW, ["state"] = 2, ["x_position"] = 0, ["y_position"] = -5, ["current_level"] = 1 };
                m_server.StartCaterpillarAttack(u.Id, 2, 1, 0);
            });

            // no caterpillar comes: 0 damage is reported and the attack is closed at once, the two calls going out together in no fixed order; the barn is kept
            Assert.True(Player.RunUntil(() => user.Attack == null, 300), "the attack was not closed");
            // Call lines start with the method name, so a line beginning
            // "caterpillar.updateAttack" shows the damage report went out even though the attack
            // is already closed.
            Assert.True(Player.RunUntil(() => { lock (calls) return calls.Any(l => l.StartsWith("caterpillar.updateAttack")); }, 300), "no damage was reported");
            Assert.False(Session.IsCaterpillarAttackGoingOn(true));
            Assert.DoesNotContain(Player.SceneObjects(), go => go.name == "caterpillar");
            // The server's barn total is unchanged, so the report took no items.
            Assert.Equal(barn, user.Inventory.Values.Sum());
        }

        [Fact]
        public void AMiniAttackCutOffByQuittingCostsBarnItemsOnTheNextStart()
        {
            GameServer.User user = ReturningPlayer(u =>
            {
                // With 40 wheat and 10 corn the barn holds 50 items, and that is the base for the
                // expected loss below.
                u.Inventory.Clear();
                u.Inventory[(int)eProductType.WHEAT] = 40;
                u.Inventory[(int)eProductType.CORN] = 10;
                // the mini attack was under way when the game stopped
                PlayerPrefs.SetInt("CaterpillarMiniAttack", 1);
                // The flag is saved before the restart, so the new start finds a mini attack still
                // marked as under way.
                PlayerPrefs.Save();
            });

            // it ends with every caterpillar's full damage: 100 % of the constant's share of the barn
            int expectedLost = (int)(50 * (FVConstants.CATERPILLAR_MINI_MAX_PERCENTAGE_OF_BARN_ITEMS_CONSUMED_ON_LOST / 100f));
            Assert.True(Player.RunUntil(() => Find<UiCaterpillarAttackResultUi>() != null, 300));
            Assert.StartsWith("Items lost : " + Math.Max(expectedLost, 1), Find<UiCaterpillarAttackResultUi>().lostItemsTxt.text);
            // The client's barn count must drop by exactly that amount.
            Assert.Equal(50 - Math.Max(expectedLost, 1), Session.m_myPlayerDataAdapter.m_playerData.GetInventoryItemCount());
            Assert.Equal(0, PlayerPrefs.GetInt("CaterpillarMiniAttack", 0));
        }

        /// <summary>The index of the button with the server's right answer.</summary>
        int RightAnswerButton(GameServer.User user)
        {
            // This is the question the server will serve this player, picked by the record's
            // QuestionIndex.
            Newtonsoft.Json.Linq.JToken question = m_server.State.Questions[user.QuestionIndex];
            // Answer ids are listed in the server's order, and the position of the correct id is
            // returned as a button index. For example, ids [7, 9, 3, 5] with correct id 3 give
            // button 2.
            return question["answer"].Select(a => (int)a["answer_id"]).ToList().IndexOf((int)question["correct_answer_id"]);
        }

        [Fact]
        public void TheDailyQuizReadsTheQuestionAndRewardsTheRightAnswer()
        {
            GameServer.User user = ReturningPlayer(u => { });
            Assert.True(Player.RunUntil(() => Find<UiQuizPanel>() != null, 300));
            UiQuizPanel quiz = Find<UiQuizPanel>();
            string question = (string)m_server.State.Questions[user.QuestionIndex]["title"];
            Assert.Equal(question, quiz.questionTxt.text);

            // the speaker reads it aloud through the TTS stand-in
            StringWriter spoken = new StringWriter();
            TextWriter stdout = Console.Out;
            // Console output is captured, since the speech call writes the text it speaks there.
            Console.SetOut(spoken);
            try
            {
                Assert.True(m_runner.Call("TextToSpeechAcrossAllPlateform", "StartSpeech", question));
            }
            finally
            {
                // Restored in finally, so later tests still print to the real output even if the
                // call throws.
                Console.SetOut(stdout);
            }
            Assert.Contains(question, spoken.ToString());

            int coins = user.Coins;
            Assert.True(m_runner.Call("UiQuizPanel", "OnAnswerClick", RightAnswerButton(user).ToString()));
            Assert.True(Player.RunUntil(() => quiz.correctResultPanel.activeSelf, 300));
            Assert.False(quiz.wrongResultPanel.activeSelf);
            // The reward is whatever the panel shows, and the server's coins must have grown by
            // that amount.
            Assert.Equal(coins + int.Parse(quiz.rewardCoinTxt.text), user.Coins);

            Assert.True(m_runner.Call("UiQuizPanel", "OnCollectClick"));
            Assert.True(Player.RunUntil(() => Find<UiQuizPanel>() == null, 300));
            // The HUD catches up with the server value only after the panel closes, hence the
            // wait.
            Assert.True(Player.RunUntil(() => Find<UiUserHUDOptions>().m_coinCountTxt.text == user.Coins.ToString(), 300));
        }

        [Fact]
        public void AWrongQuizAnswerShowsTheWrongResultWithoutReward()
        {
            GameServer.User user = ReturningPlayer(u => { });
            Assert.True(Player.RunUntil(() => Find<UiQuizPanel>() != null, 300));
            UiQuizPanel quiz = Find<UiQuizPanel>();
            int coins = user.Coins;

            // The button after the right one is taken, wrapping at four. A right answer on button
            // 3 makes this tap button 0.
            Assert.True(m_runner.Call("UiQuizPanel", "OnAnswerClick", ((RightAnswerButton(user) + 1) % 4).ToString()));
            Assert.True(Player.RunUntil(() => quiz.wrongResultPanel.activeSelf, 300));
            Assert.False(quiz.correctResultPanel.activeSelf);
            Assert.Equal(coins, user.Coins);
        }

        /// <summary>A level 7 player (mini games open at level 7) opens the mini games list from the HUD.</summary>
        UiMiniGamePopup OpenMiniGames(GameServer.User user)
        {
            Assert.True(m_runner.Call("FVUiManager", "OnClickMiniGames"));
            // The list counts as open only once the first game's play button accepts taps.
            Assert.True(Player.RunUntil(() => Find<UiMiniGamePopup>() != null && Find<UiMiniGamePopup>().miniGames[0].playButton.interactable, 300));
            return Find<UiMiniGamePopup>();
        }

        void LevelSeven(GameServer.User user)
        {
            user.Level = 7;
            // Levels[6] is level 7's entry, so the player sits at the start of level 7.
            user.Xp = (int)m_server.State.Levels[6]["points_start_count"];
        }

        [Fact]
        public void TheMathsMiniGameIsPlayedToTheEndAndItsScoreEarnsTheServersReward()
        {
            GameServer.User user = ReturningPlayer(LevelSeven);
            UiMiniGamePopup list = OpenMiniGames(user);
            // The first game starts with five lives, and one round uses one: the server's
            // MiniGames[1] reads 4 afterwards. List index 0 is stored under key 1 on the server.
            Assert.Equal("5/5", list.miniGames[0].livesText.text);
            int coins = user.Coins;

            Assert.True(m_runner.Call("UiMiniGamePopup", "OnMiniGameClicked", "0"));
            Assert.True(Player.RunUntil(() => Find<MiniGameStartController>() != null, 60));
            Assert.Equal("Farming Maths", Find<MiniGameStartController>().titleText.text);
            Assert.True(m_runner.Call("MiniGameStartController", "OnClickPlay"));

            // two right answers (10 points each), then a wrong one ends the round
            Farming.Maths.GameController game = Find<Farming.Maths.GameController>();
            // Each pass waits for a question to be shown, then taps a right or wrong mole as the
            // sequence says.
            foreach (bool right in new[] { true, true, false })
            {
                Assert.True(Player.RunUntil(() => game.status == Farming.Maths.GameController.Status.QuestionDisplayed, 600));
                // Comparing the match with right picks a mole that shows the answer when right is
                // true, and one that does not when it is false.
                Farming.Maths.MoleController mole = game.molesList.First(m => (m.numberText.text == game.answerText.text) == right);
                Assert.True(m_runner.Call("GameController", "OnClickMole", mole.name));   // the mole button passes its mole
            }
            Assert.True(Player.RunUntil(() => Find<MiniGameOverController>() != null, 600));
            // Two right answers at 10 points each give 20 points. The game over screen turns that
            // into 20 coins and 20 xp, and the server adds the 20 coins.
            Assert.Equal("20", game.pointsText.text);
            Assert.Equal("Score: 20 Coins : 20", Find<MiniGameOverController>().scoreText.text);
            Assert.Equal("You have been awarded with 20 xp!", Find<MiniGameOverController>().xpText.text);
            Assert.Equal(coins + 20, user.Coins);
            Assert.Equal(4, user.MiniGames[1].Lives);

            // back to the farm
            Assert.True(m_runner.Call("MiniGameOverController", "OnClickExit"));
            Player.Run(5);
            // Leaving the game drops the additive session, and the main session is active again.
            Assert.Null(FVApplication.instance.m_additiveSession);
            Assert.Null(Find<Farming.Maths.GameController>());
            Assert.Equal(FVApplication.eSessionTypes.Main, FVApplication.instance.CurrentActiveSession);
        }

        /// <summary>A level 7 player starts the Maths mini game from the list; it is on its first question.</summary>
        Farming.Maths.GameController FirstMathsQuestion()
        {
            OpenMiniGames(ReturningPlayer(LevelSeven));
            Assert.True(m_runner.Call("UiMiniGamePopup", "OnMiniGameClicked", "0"));
            Assert.True(Player.RunUntil(() => Find<MiniGameStartController>() != null, 60));
            Assert.True(m_runner.Call("MiniGameStartController", "OnClickPlay"));
            Farming.Maths.GameController game = Find<Farming.Maths.GameController>();
            Assert.True(Player.RunUntil(() => game.status == Farming.Maths.GameController.Status.QuestionDisplayed, 600));
            return game;
        }

        [Fact]
        public void NoMathsQuestionIsBuiltWhenTheClockRunsOutAfterARightAnswer()
        {
            Farming.Maths.GameController game = FirstMathsQuestion();
            // A right answer starts the pause before the next question is built.
            Assert.True(m_runner.Call("GameController", "OnClickMole", game.molesList.First(m => m.numberText.text == game.answerText.text).name));
            game.DisplayGameOverPopup();   // the clock's GameEnd, in the pause before the next question
            // 90 frames is longer than that pause, so a new question would have replaced GameOver
            // if one had been built.
            Player.Run(90);
            Assert.Equal(Farming.Maths.GameController.Status.GameOver, game.status);
        }

        [Fact]
        public void ATapOnAMathsMoleThatHasSunkIsRefused()
        {
            Farming.Maths.GameController game = FirstMathsQuestion();
            // a mole that has gone down below its slot and waits there to rise again
            Farming.Maths.MoleController sunk = null;
            // A sunk mole sits 350 units below its slot, allowing 0.01 for float error. The
            // assignment inside the condition keeps the mole that was found.
            Assert.True(Player.RunUntil(() => (sunk = game.molesList.FirstOrDefault(m => Mathf.Abs(m.moleObj.transform.position.y - (m.posObj.position.y - 350)) < 0.01f)) != null, 300));
            Assert.True(m_runner.Call("GameController", "OnClickMole", sunk.name));
            // The status is unchanged, so the tap counted as neither a right nor a wrong answer.
            Assert.Equal(Farming.Maths.GameController.Status.QuestionDisplayed, game.status);
        }

        [Fact]
        public void GrabItRunsToTheClockAndReplaysAndHatchHatchLaunches()
        {
            GameServer.User user = ReturningPlayer(LevelSeven);
            OpenMiniGames(user);
            Assert.True(m_runner.Call("UiMiniGamePopup", "OnMiniGameClicked", "1"));
            Assert.True(Player.RunUntil(() => Find<MiniGameStartController>() != null, 60));
            Assert.True(m_runner.Call("MiniGameStartController", "OnClickPlay"));

            GrabIt.GameController game = Find<GrabIt.GameController>();
            Assert.Equal(GrabIt.GameController.GameState.Playing, game.gameState);
            // The round runs on its clock alone with no input, ending within 30 × 70 = 2100
            // frames.
            Assert.True(Player.RunUntil(() => Find<MiniGameOverController>() != null, 30 * 70), "the round did not end");
            Assert.Equal("00:00", game.clock.timeText.text);
            Assert.StartsWith("Score: " + game.scoreText.text + " Coins : ", Find<MiniGameOverController>().scoreText.text);
            // The second game in the list records its score under server key 2.
            Assert.Equal(int.Parse(game.scoreText.text), user.MiniGames[2].LastScore);

            Assert.True(m_runner.Call("MiniGameOverController", "OnClickReplay"));
            Player.Run(2);
            // Replay puts the same controller back into play with its score reset to 0.
            Assert.Equal(GrabIt.GameController.GameState.Playing, game.gameState);
            Assert.Equal("0", game.scoreText.text);
            Assert.True(m_runner.Call("GrabIt.GameController", "OnClickExit"));
            Player.Run(5);
            Assert.Null(Find<GrabIt.GameController>());

            OpenMiniGames(user);
            Assert.True(m_runner.Call("UiMiniGamePopup", "OnMiniGameClicked", "2"));
            Assert.True(Player.RunUntil(() => Find<MiniGameStartController>() != null, 60));
            // Only the launch is checked: the third game's canvas exists and its start screen
            // carries its title.
            Assert.NotNull(Find<HatchHatch.BE_CanvasController>());
            Assert.Equal("Hatch Hatch", Find<MiniGameStartController>().titleText.text);
        }

        [Fact]
        public void ANewPlayersTutorialRunsItsStepsInOrderAndIsNotShownAgainOnceDone()
        {
            // This guest has no tutorial key in the prefs, so the first level's tutorial starts.
            GameServer.User user = BootAndLogInAsGuest();
            Player.Run(120);
            TutorialProperties props = Session.tutorialProperties;
            Assert.True(props.IsTutorialEnabled());
            Assert.False(Session.tutorialManager.IsTutorialCompletedforCurrentLevel());

            // Intro: the HUD is switched off while the name panel asks for the farm's name
            Assert.True(Player.RunUntil(() => Find<UiNamePanel>() != null, 60));
            // While the name panel is up, the HUD's CanvasGroup lets no taps through.
            Assert.False(Find<UiUserHUDOptions>().GetComponent<CanvasGroup>().blocksRaycasts);
            Assert.True(m_runner.Call("UiNamePanel", "OnOkClick"));

            // PlantCrops: the HUD is back, the field is pointed at, seeds are given, harvesting is held back
            int wheat = Session.m_myPlayerDataAdapter.GetInventoryItemQuantity(eProductType.WHEAT);
            // The step gives two wheat seeds, and their arrival marks the PlantCrops step as
            // begun.
            Assert.True(Player.RunUntil(() => Session.m_myPlayerDataAdapter.GetInventoryItemQuantity(eProductType.WHEAT) == wheat + 2, 300));
            Assert.True(Find<UiUserHUDOptions>().GetComponent<CanvasGroup>().blocksRaycasts);
            Assert.True(Session.tutorialManager.transform.Find("Arrow").gameObject.activeSelf);
            Assert.True(props.IsFarmHarvestingDisabled());
            Assert.False(props.IsFreeSapphiresEnabled());

            IntVector2 field = new IntVector2(2, -2);
            TapCell(field.x, field.y);
            // The soil item's press handler starts a hold that is dragged over the field cell.
            HoldAndDragOver(ActiveOne<UiOptions_SoilDragAndDropItem>().OnClickDown, field);
            Assert.True(Player.RunUntil(props.IsFreeSapphiresEnabled, 60), "planting did not complete the step");

            // while it grows, finishing it now costs the player no sapphires
            int sapphires = user.Sapphires;
            TapCell(field.x, field.y);
            // The handler is run twice; the sapphire check below shows it cost nothing.
            Assert.True(m_runner.Call("UiOptionMenuController", "OnSapphiresButtonClicked"));
            Assert.True(m_runner.Call("UiOptionMenuController", "OnSapphiresButtonClicked"));
            Assert.True(Player.RunUntil(() => !props.IsFarmHarvestingDisabled(), 120), "the crop did not get ready");
            Assert.False(props.IsFreeSapphiresEnabled());
            // The server's sapphires are unchanged after the rush.
            Assert.Equal(sapphires, user.Sapphires);

            // HarvestCrops: the menu, still open from before harvesting was allowed, is closed
            // and opened again; now it offers the scythe, which is dragged over the field
            Assert.True(m_runner.Call("UiFarmOptionsMenu", "OnCloseBtnClick"));
            Player.Run(30);
            TapCell(field.x, field.y);
            Options.UiFarmOptionsMenu menu = ActiveOne<Options.UiFarmOptionsMenu>();
            Assert.True(menu.m_scytheBtn.activeInHierarchy);
            // The handler name is passed exactly as the menu spells it.
            HoldAndDragOver(Trigger(menu, "OnSytheClickDown"), field);

            // Shop: only the fields of the farm tab can be bought while it is shown
            Assert.True(Player.RunUntil(props.IsShopScreenFunctionalityLimited, 120), "harvesting did not complete the step");
            Assert.Equal(ePlacableUnitClassificationInStore.FARM, props.GetShopScreenClassificiationEnabled());
            Assert.Equal(ePlacableUnitType.SOIL, props.GetShopScreenPlacableUnitTypeEnabled());
            // Items in inactive children are included, but only ones already set up.
            List<UiShopItem> items = Session.Uimanager.m_shopController.GetComponentsInChildren<UiShopItem>(true).Where(i => i.IsInited).ToList();
            // At least one item that is not a field must exist, or the next assert would prove
            // nothing about limiting.
            Assert.Contains(items, i => i.itemType != ePlacableUnitType.SOIL);
            // Each item's button is interactable exactly when the item is a field.
            Assert.All(items, i => Assert.Equal(i.itemType == ePlacableUnitType.SOIL, i.button.interactable));
            Assert.True(m_runner.Call("UiFarmOptionsMenu", "OnCloseBtnClick"));
            Player.Run(30);
            Assert.True(m_runner.Call("UiUserHUDOptions", "OnShopButtonClicked"));

            // the last step done, the tutorial is over and saved in the player's prefs on the server
            Assert.True(Player.RunUntil(() => !props.IsTutorialEnabled(), 120), "the tutorial did not finish");
            Assert.False(props.IsShopScreenFunctionalityLimited());
            Assert.True(Session.tutorialManager.IsTutorialCompletedforCurrentLevel());
            // The completion reaches the server's prefs only after a call, hence the wait.
            Assert.True(Player.RunUntil(() => user.Prefs.ContainsKey("TutorialCompletedForLevel_1"), 300));

            // and is not shown again
            Restart();
            // After the restart the key in the server prefs keeps the tutorial off, and the name
            // panel never opens.
            Assert.False(Session.tutorialProperties.IsTutorialEnabled());
            Assert.Null(Find<UiNamePanel>());
        }
    }
}
