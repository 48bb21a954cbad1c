/*
 * Drives the game client through its social features end to end. Each test seeds the in-process
 * server with other players, clubs and notifications, either by editing m_server.State or through
 * As calls made on another player's behalf, then boots this player onto the farm with
 * BootToTheFarm. From there it presses UI handlers, steps frames with Player.Run or
 * Player.RunUntil, and asserts on both the active screen components and the server's State. The
 * club helpers run in order: OpenClubs first, then CreateAndSelectClub, which needs the panel that
 * a player with no club sees. Direct edits to groups, notifications and weekends are made under a
 * lock on m_server.State, and most tests end with NoExceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model;
using NSGameWeekend;
using Start;
using UnityEngine;
using Xunit;
using eType = NotificationGetService.NotificationDetail.eType;

namespace Game.Tests
{
    /// <summary>
    /// The social jobs as a player does them, from the start (CommandRunner) against the in-process
    /// server stand-in: friends' farms, clubs, club chat, the game weekend, notifications, the
    /// leaderboard and achievements. The other players act on the server directly.
    /// </summary>
    public class SocialJobTests : GameTest
    {
        /// <summary>A returning guest of level 6 with 25 wheat in the barn who has answered today's quiz, on the farm.</summary>
        GameServer.User BootToTheFarm(Action<GameServer.User> before = null)
        {
            // All edits, including the optional before hook, are made ahead of
            // BootAndLogInAsGuest, so they are in place before the client logs in.
            GameServer.User me = GuestAccount();
            me.Name = "Me";
            me.Level = 6;
            me.Inventory[(int)eProductType.WHEAT] = 25;
            // Whole days from 1 Jan 2000 to the server clock's date. Date drops the time of day,
            // so a server date of 3 Jan 2000 gives exactly 2.
            me.AnsweredDay = (int)(m_server.State.Now.Date - new DateTime(2000, 1, 1)).TotalDays;
            if (before != null)
            {
                before(me);
            }
            BootAndLogInAsGuest();
            // A few frames after login let the farm settle before the caller starts pressing
            // buttons.
            Player.Run(30);
            return me;
        }

        static void NoExceptions()
        {
            // Any logged error that mentions "Exception" fails the test, except entries starting
            // with "ASSERT FAILED", which are let through.
            Assert.DoesNotContain(Player.Errors, e => e.Contains("Exception") && !e.StartsWith("ASSERT FAILED"));
        }

        static List<T> Rows<T>(Transform parent) where T : Component
        {
            // Takes the T component of each direct child of parent in sibling order. A child
            // without T gives a null entry rather than being skipped.
            return Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).GetComponent<T>()).ToList();
        }

        /// <summary>The message of the popup on screen, answered with its OK (or yes) button.</summary>
        static string AnswerPopup()
        {
            // When no popup is up, the result is null and nothing is clicked.
            UiNormalPopup popup = ActiveOne<UiNormalPopup>();
            if (popup == null)
            {
                return null;
            }
            string message = popup.messageTxt.text;
            // A popup with a visible yes button is a question and gets yes; any other popup gets
            // its single OK.
            if (popup.yesBtn.activeSelf)
            {
                popup.OnYesClicked();
            }
            else
            {
                popup.OnOkClicked();
            }
            Player.Run(10);
            return message;
        }

        void Do(Action handler, int frames = 60)
        {
            // Runs a UI handler, then steps 60 frames by default so server replies can arrive;
            // slower steps such as starting a weekend pass 120.
            handler();
            Player.Run(frames);
        }

        /// <summary>The HUD's carnival button (FVUiManager.OnClickGameWeekend) and the panel it opens.</summary>
        UiWeekendPanel OpenClubs()
        {
            // Call must return true for the handler to have been reached. The argument is a group
            // id when a specific club is wanted, as the club test shows.
            Assert.True(m_runner.Call("FVUiManager", "OnClickGameWeekend", "-1"));
            Player.Run(60);
            // Single fails if no weekend panel, or more than one, is active.
            return Active<UiWeekendPanel>().Single();
        }

        /// <summary>Creates a club "Sunny" open to all and opens its dashboard from the club list.</summary>
        int CreateAndSelectClub(UiWeekendPanel weekend)
        {
            // Precondition: the panel opens on Create_Club only for a player who is not yet in a
            // club. After a club exists it opens on My_Clubs instead, as the failing-load test
            // shows.
            Assert.Equal(UiWeekendPanel.Panels.Create_Club, weekend.CurrentPanel);
            weekend.createClubPanel.clubName.text = "Sunny";
            Assert.True(m_runner.Call("CreateClubPanel", "OnCreateClick"));
            Player.Run(60);
            // The confirmation appears only once the create call has come back.
            Assert.True(weekend.createClubPanel.clubCreated.activeSelf);
            Assert.True(m_runner.Call("CreateClubPanel", "OnOkClick"));
            Player.Run(60);
            // Exactly one club must be listed under My Clubs; tapping it opens that club's
            // dashboard.
            Do(() => Rows<UiMyClubEntry>(weekend.myClubsPanel.clubListParent).Single().OnClick());
            Assert.Equal(UiWeekendPanel.Panels.Dashboard, weekend.CurrentPanel);
            // The id comes from the server by title, so a second group titled "Sunny" would make
            // Single throw.
            return m_server.State.Groups.Values.Single(g => g.Title == "Sunny").Id;
        }

        void AddMember(int groupId, GameServer.User u)
        {
            lock (m_server.State)
            {
                // The membership gets a fresh id from NextId and the plain member role, skipping
                // the join request and acceptance steps entirely.
                m_server.State.Groups[groupId].Members.Add(new GameServer.Membership { UserGroupId = m_server.State.NextId(), UserId = u.Id, Role = GameServer.State.ROLE_MEMBER });
            }
        }

        static List<UiNotificationMessage> OpenNotifications()
        {
            // Opens the notification list and returns the rows that are active after a few frames.
            Session.Uimanager.ShowNotificationsUI();
            Player.Run(10);
            return Active<UiNotificationMessage>();
        }

        // ---------- friends' farms ----------

        [Fact]
        public void AFriendsFarmIsVisitedWithTheGuestHUDAndLeftForHome()
        {
            GameServer.User bob = OtherPlayer("Bob", 7);
            GameServer.User me = BootToTheFarm();
            UiUserHUDOptions hud = Active<UiUserHUDOptions>().Single();

            // OnLoadMapButtonClicked reads the user id from this text field.
            hud.m_userID.text = bob.Id.ToString();
            // the sessions of this farm and the friend's are left behind on the way
            TestEnv.NotFinalized(Session.userSession);
            Assert.True(m_runner.Call("UiUserHUDOptions", "OnLoadMapButtonClicked"));
            // Waits up to 3000 frames for a loaded farm whose session is no longer this player's.
            Assert.True(Player.RunUntil(() => IsFarmLoaded() && !Session.userSession.IsThisMe, 3000), "the friend's farm did not load");
            TestEnv.NotFinalized(Session.userSession);
            Player.Run(30);

            Assert.Equal(bob.Id.ToString(), Session.userSession.UserID);
            // Single also checks that exactly one guest HUD replaced the player's own HUD.
            UiGuestHUDOptions guest = Active<UiGuestHUDOptions>().Single();
            Assert.Contains("userName: \"Bob\"", CommandRunner.Screen());
            Assert.Contains("userLevel: \"7\"", CommandRunner.Screen());
            Assert.False(hud.gameObject.activeInHierarchy);

            Assert.True(m_runner.Call("UiGuestHUDOptions", "OnBackBtnClicked"));
            // The back button leads home: the loaded session must again be this player's.
            Assert.True(Player.RunUntil(() => IsFarmLoaded() && Session.userSession.IsThisMe, 3000), "the way home did not load");
            Player.Run(30);
            Assert.Equal(me.Id.ToString(), Session.userSession.UserID);
            Assert.True(hud.gameObject.activeInHierarchy);
            Assert.False(guest.gameObject.activeInHierarchy);
            NoExceptions();
        }

        [Fact]
        public void LeavingAFriendsFarmWhileItIsStillLoadingLoadsTheWayHome()
        {
            GameServer.User bob = OtherPlayer("Bob", 7);
            BootToTheFarm();
            Active<UiUserHUDOptions>().Single().m_userID.text = bob.Id.ToString();
            TestEnv.NotFinalized(Session.userSession);
            Assert.True(m_runner.Call("UiUserHUDOptions", "OnLoadMapButtonClicked"));
            // The wait stops while the friend's session is still loading rather than loaded, so
            // the next step interrupts the load.
            Assert.True(Player.RunUntil(() => Session.userSession != null && Session.userSession.UserID == bob.Id.ToString() && Session.userSession.IsLoading, 600));
            TestEnv.NotFinalized(Session.userSession);

            // home again before the friend's farm has come in
            Session.LoadMyMap(false);
            Assert.True(Player.RunUntil(() => IsFarmLoaded() && Session.userSession.IsThisMe, 3000), "the way home did not load");
            NoExceptions();
        }

        [Fact]
        public void VisitingIsRefusedDuringACaterpillarAttack()
        {
            GameServer.User bob = OtherPlayer("Bob", 7);
            // The attack is set on the server before boot, so the client meets it on arrival and
            // reports it with a popup.
            BootToTheFarm(me => m_server.StartCaterpillarAttack(me.Id, 2, 1, 0));
            Assert.True(Player.RunUntil(() => Active<UiNormalPopup>().Any(), 600), "the attack was not reported");
            Assert.StartsWith("The farm is under attack from the caterpillars !", AnswerPopup());
            // The visit is tried only once the client itself treats the attack as running.
            Assert.True(Player.RunUntil(() => Session.IsCaterpillarAttackGoingOn(true), 600), "the attack did not start");

            // the club friend search's visit button (UiUserEntryInSearch -> FriendInvitePanel)
            Session.Uimanager.m_GameWeekendUI.loadOtherUserFarmPageCallback(bob.Id.ToString());
            Player.Run(120);

            Assert.Equal("Cannot visit friends' farms when a caterpillar attack is going on !!", AnswerPopup());
            // The refused visit leaves this player's own session in place.
            Assert.True(Session.userSession.IsThisMe);
            NoExceptions();
        }

        // ---------- clubs ----------

        [Fact]
        public void ATapOnTheCarnivalOpensTheClubs()
        {
            BootToTheFarm();
            // the new farm's carnival (stubs/GameServer/data/new_user.json), a cell inside it
            TapCell(4, 0, 60);
            // Tapping the carnival building reaches the same panel as the HUD button.
            Assert.Equal(UiWeekendPanel.Panels.Create_Club, Active<UiWeekendPanel>().Single().CurrentPanel);
        }

        [Fact]
        public void AClubIsCreatedJoinedShownRenamedInvitedToTrimmedAndLeft()
        {
            GameServer.User bob = OtherPlayer("Bob", 7);
            GameServer.User carl = OtherPlayer("Carl", 8);
            BootToTheFarm();
            UiWeekendPanel weekend = OpenClubs();
            weekend.createClubPanel.minLevel.value = 1;
            int groupId = CreateAndSelectClub(weekend);
            // The server stores 6, the creator's level, even though the slider was set to 1.
            Assert.Equal(6, m_server.State.Groups[groupId].MinLevel);
            Assert.True(weekend.dashboardPanel.taskNeverStartedGrp_Admin.activeSelf);

            // Bob asks to join; the owner accepts from the notifications
            As(bob, "group.join", "group_id", groupId.ToString());
            Player.Run(30);
            // The weekend panel is closed first so the notification list can be opened.
            Do(() => weekend.OnCloseClicked());
            // Accepting Bob's request from the owner's notification adds him to the club on the
            // server.
            Do(() => OpenNotifications().Single(r => r.Notification.Type == eType.NOTIFICATION_TYPE_GROUP_JOIN_REQUEST).OnYesButtonPressed());
            Assert.Equal(2, m_server.State.Groups[groupId].Members.Count);

            // Reopening with the club's id lands straight on that club's dashboard.
            Assert.True(m_runner.Call("FVUiManager", "OnClickGameWeekend", groupId.ToString()));
            Player.Run(60);
            Assert.Equal(UiWeekendPanel.Panels.Dashboard, weekend.CurrentPanel);
            Do(() => weekend.dashboardPanel.OnInfoClick());
            ClubInfoPanel info = weekend.clubInfoPanel;
            Assert.Equal("Participants (2)", info.memberCount.text);
            Assert.Equal("Level 6", info.minLevel.text);
            // Names are sorted, so row order is not part of the check; this player's row carries
            // "(You)".
            Assert.Equal(new[] { "Bob", "Me (You)" }, Rows<ClubMember>(info.memberView).Select(m => m.memberName.text).OrderBy(n => n));

            // Edit, typing and confirm happen in one step, followed by a single wait.
            Do(() => { info.OnEditClubNameClick(); info.clubName.text = "Rainy"; info.UpdateClubNameClick(); });
            Assert.Equal("Rainy", m_server.State.Groups[groupId].Title);
            // The client's cached group is renamed as well as the server's record.
            Assert.Equal("Rainy", weekend.manager.CurrentGroup.GroupTitle);

            Do(() => info.OnInviteFriendsClick());
            weekend.friendInvitePanel.nameSearchTxt.text = "Carl";
            Do(() => weekend.friendInvitePanel.OnSearchClick());
            UiUserEntryInSearch found = Rows<UiUserEntryInSearch>(weekend.friendInvitePanel.friendViewParent).Single();
            Assert.Equal("Carl", found.userName.text);
            Do(() => found.OnInviteClicked());
            // The invite reaches Carl as exactly one group-invite notification on the server.
            Assert.Single(carl.Notifications, n => n.Type == "NOTIFICATION_TYPE_GROUP_INVITE");

            Do(() => weekend.friendInvitePanel.OnBackClick());
            // Bob's row is picked by user id and removed, leaving only this player's row.
            Do(() => Rows<ClubMember>(info.memberView).Single(m => m.UserId == bob.Id).RemoveClicked());
            Assert.Equal("Me (You)", Rows<ClubMember>(info.memberView).Single().memberName.text);

            // This player is the last member, so leaving removes the club itself and the panel
            // falls back to My_Clubs.
            Do(() => info.OnLeaveClubClick());
            Assert.Empty(m_server.State.Groups);
            Assert.Equal(UiWeekendPanel.Panels.My_Clubs, weekend.CurrentPanel);
            Assert.False(weekend.manager.IsUserJoinedClub());
            NoExceptions();
        }

        [Fact]
        public void JoinRequestsAreAnsweredForLevelMissingClubSentAndPending()
        {
            GameServer.User olga = OtherPlayer("Olga", 9);
            // Three clubs with minimum levels 5, 20 and 1, against this player's level 6.
            As(olga, "group.create", "group_title", "Oaks", "minimum_level", "5");
            As(OtherPlayer("Pat", 9), "group.create", "group_title", "High", "minimum_level", "20");
            GameServer.User quin = OtherPlayer("Quin", 9);
            As(quin, "group.create", "group_title", "Gone", "minimum_level", "1");
            BootToTheFarm();
            UiWeekendPanel weekend = OpenClubs();
            Do(() => weekend.createClubPanel.OnJoinClubClick());
            Func<string, UiClubEntryInSearch> club = title => Rows<UiClubEntryInSearch>(weekend.joinClubPanel.clubListParent).Single(e => e.clubName.text == title);
            Assert.Equal("Level 20", club("High").minLevel.text);

            Do(() => club("High").OnJoinClicked());
            Assert.Equal("You need to be level 20 or higher to join this clan.", AnswerPopup());

            UiClubEntryInSearch gone = club("Gone");
            // Quin, the sole member, leaves after the list was loaded, so the row still shows a
            // club the server no longer has.
            As(quin, "group.leave", "group_id", gone.groupData.GroupId.ToString());
            Do(() => gone.OnJoinClicked());
            Assert.Equal("This clan was been removed", AnswerPopup());

            Do(() => club("Oaks").OnJoinClicked());
            Assert.Equal("Request has been sent to admin", AnswerPopup());
            // The row marks the request as sent, and Olga, the owner, receives one join-request
            // notification.
            Assert.True(club("Oaks").requestSentGO.activeSelf);
            Assert.Single(olga.Notifications, n => n.Type == "NOTIFICATION_TYPE_GROUP_JOIN_REQUEST");

            Do(() => club("High").OnJoinClicked());
            // A second request to High is dismissed without its text being checked.
            AnswerPopup();
            // Searching "Oa" reloads the list, and Oaks now comes back with its join button
            // disabled while the request is pending.
            weekend.joinClubPanel.clubName.text = "Oa";
            Do(() => weekend.joinClubPanel.OnSearchClick());
            Assert.False(club("Oaks").joinButton.interactable);
            // OnJoinClicked is called directly, past the disabled button, to reach the
            // pending-request message.
            Do(() => club("Oaks").OnJoinClicked());
            Assert.StartsWith("Your previous club join request is still pending.", AnswerPopup());

            // the owner accepts: the notification leads to the club
            As(olga, "group.adminRespond", "user_group_id", (string)olga.Notifications.Single().Data["user_group_id"], "type", "1");
            Player.Run(30);
            Do(() => weekend.OnCloseClicked());
            // The acceptance notification's take-me-there button leads to the Oaks dashboard.
            Do(() => OpenNotifications().Single(r => r.Notification.Type == eType.NOTIFICATION_TYPE_GROUP_JOIN_ACCEPT).OnTakeMeThereButtonPress());
            Assert.Equal(UiWeekendPanel.Panels.Dashboard, weekend.CurrentPanel);
            Assert.Equal("Oaks", weekend.dashboardPanel.clubName.text);
            NoExceptions();
        }

        // ---------- club chat ----------

        [Fact]
        public void TheClubChatSendsAndShowsTheNewestMessages()
        {
            GameServer.User bob = OtherPlayer("Bob", 7);
            BootToTheFarm();
            UiWeekendPanel weekend = OpenClubs();
            int groupId = CreateAndSelectClub(weekend);
            AddMember(groupId, bob);
            // Bob posts before this player reopens the club, so his message is in the first chat
            // load.
            As(bob, "group.chatAdd", "group_id", groupId.ToString(), "message", "Hi all");
            Do(() => weekend.dashboardPanel.OnBackButtonClicked());
            // Going back and reopening the club brings the chat panel up.
            Do(() => Rows<UiMyClubEntry>(weekend.myClubsPanel.clubListParent).Single().OnClick());
            Assert.True(weekend.chatPanel.gameObject.activeInHierarchy);

            weekend.chatPanel.msgField.text = "Hello club";
            Do(() => weekend.chatPanel.OnSendClick());
            // Asking the admin to start the weekend also posts the fixed chat line seen below.
            Do(() => weekend.dashboardPanel.SendRequestToAdminToStartWeekend());
            As(bob, "group.chatAdd", "group_id", groupId.ToString(), "message", "Later one");
            // 200 frames give the chat time to pick up Bob's later message.
            Player.Run(200);

            // Messages are listed oldest first, interleaving both senders.
            Assert.Equal(new[] { "Bob: Hi all", "Me: Hello club", "Me: Lets start Carnival club event. I am interested!", "Bob: Later one" },
                Rows<ChatMessage>(weekend.chatPanel.messageParent).Select(m => m.senderName.text + ": " + m.messageTxt.text));
            NoExceptions();
        }

        // ---------- game weekend ----------

        [Fact]
        public void TheWeekendRunsFromItsStartThroughContributionsAndClaimToItsResults()
        {
            GameServer.User bob = OtherPlayer("Bob", 7);
            GameServer.User me = BootToTheFarm();
            UiWeekendPanel weekend = OpenClubs();
            int groupId = CreateAndSelectClub(weekend);
            AddMember(groupId, bob);
            ClubDashboardPanel dashboard = weekend.dashboardPanel;

            Do(() => dashboard.StartNewWeekendButtonPress(), 120);
            Assert.True(dashboard.activeGrp.activeSelf);
            Assert.Equal("Collect 20 Wheat", dashboard.taskTitle.text);
            // The timer starts at 48 hours; the regex also allows one second to have ticked, e.g.
            // 47:59:59.
            Assert.Matches("^(47:59:[0-9][0-9]|48:00:00)$", dashboard.taskTime.text);
            Assert.Equal("5", dashboard.taskTags[0].rewardAmountTxt.text);

            // Bob contributes on the server; 200 frames let the dashboard pick up the new count.
            As(bob, "groupTask.contributeProduct", "group_id", groupId.ToString(), "count", "5");
            Player.Run(200);
            Assert.Equal("5/20", dashboard.receivedCountTxt.text);
            Do(() => dashboard.TrackStatusClick());
            // The first of the weekend's three tasks is running.
            Assert.Equal("Task (1/3)", weekend.clubTaskPanel.taskLevelTxt.text);
            Assert.Equal("Bob 5", Rows<TaskReceivedItems>(weekend.clubTaskPanel.ongoingMemberViewParent).Select(r => r.memberName.text + " " + r.itemCount.text).Single());
            Do(() => weekend.clubTaskPanel.OnBackClick());

            // Sixteen presses stop at 15, since 20 needed minus Bob's 5 leaves 15, so the count is
            // capped.
            for (int i = 0; i < 16; i++)
            {
                dashboard.OnPlusClick();
            }
            Assert.Equal("15", dashboard.itemCount.text);
            Do(() => dashboard.ShipClick(), 120);
            // 25 wheat minus the 15 shipped leaves 10.
            Assert.Equal(10, Session.m_myPlayerDataAdapter.GetInventoryItemQuantity(eProductType.WHEAT));
            Assert.True(dashboard.claimRewardGrp.activeSelf);
            Assert.True(dashboard.taskTags[0].taskCompletionToggle.isOn);

            int sapphires = me.Sapphires;
            Do(() => dashboard.ClaimReward(), 120);
            // The claim adds the 5 sapphires shown on the task's reward tag.
            Assert.Equal(sapphires + 5, me.Sapphires);
            Assert.Equal("Collect 30 Tomato", dashboard.taskTitle.text);

            // the weekend ends; its results stay on the club's task screen
            lock (m_server.State)
            {
                // Ends the weekend straight on the server, under the State lock.
                m_server.State.EndWeekend(m_server.State.Groups[groupId]);
            }
            Do(() => dashboard.OnBackButtonClicked());
            // Leaving and reopening the club makes the dashboard reload and show the ended state.
            Do(() => Rows<UiMyClubEntry>(weekend.myClubsPanel.clubListParent).Single().OnClick());
            Assert.True(dashboard.completedGrp_Admin.activeSelf);
            Do(() => dashboard.TrackStatusClick());
            Assert.Equal("Carnival Event ended", weekend.clubTaskPanel.TitleTxt.text);
            // Both contributors, Bob and this player, are listed in the results.
            Assert.Equal(new[] { "Bob", "Me" }, Rows<TaskReceivedItems>(weekend.clubTaskPanel.endeMemberViewParent).Select(r => r.memberName.text).OrderBy(n => n));
            NoExceptions();
        }

        [Fact]
        public void AClubAndWeekendLoadThatFailsKeepsWhatWasLoadedAndTheClubsOpenAgain()
        {
            BootToTheFarm();
            UiWeekendPanel weekend = OpenClubs();
            CreateAndSelectClub(weekend);
            // The port is kept so the server can later come back at the same address.
            int port = m_server.Port;
            m_server.Stop();

            // the weekend's start fails, and so does the reload after it: the dashboard keeps its weekend
            Do(() => weekend.dashboardPanel.StartNewWeekendButtonPress(), 120);
            // The weekend loaded with the dashboard earlier is still held after the failed calls.
            Assert.NotNull(weekend.manager.CurrentGroup.WeekendInfo);
            // the club list's reload fails: the clubs loaded before stay listed
            Do(() => weekend.OnCloseClicked());
            OpenClubs();
            // Even with the server down, the panel opens on My_Clubs, not Create_Club.
            Assert.Equal(UiWeekendPanel.Panels.My_Clubs, weekend.CurrentPanel);
            Assert.Single(Rows<UiMyClubEntry>(weekend.myClubsPanel.clubListParent));
            NoExceptions();

            // The client, still pointed at this port, reaches the server again, and the start now
            // succeeds.
            m_server.Start(port);
            Do(() => Rows<UiMyClubEntry>(weekend.myClubsPanel.clubListParent).Single().OnClick());
            Do(() => weekend.dashboardPanel.StartNewWeekendButtonPress(), 120);
            Assert.True(weekend.dashboardPanel.activeGrp.activeSelf);
        }

        [Fact]
        public void AShipmentIsCutToWhatTheTaskStillNeeds()
        {
            GameServer.User bob = OtherPlayer("Bob", 7);
            BootToTheFarm();
            UiWeekendPanel weekend = OpenClubs();
            int groupId = CreateAndSelectClub(weekend);
            AddMember(groupId, bob);
            Do(() => weekend.dashboardPanel.StartNewWeekendButtonPress(), 120);
            // With none of the 20 delivered yet and 25 wheat in the barn, 15 presses set a count
            // of 15.
            for (int i = 0; i < 15; i++)
            {
                weekend.dashboardPanel.OnPlusClick();
            }

            // Bob ships 15 of the 20 before this player's 15 go out: only 5 are still needed
            As(bob, "groupTask.contributeProduct", "group_id", groupId.ToString(), "count", "15");
            Do(() => weekend.dashboardPanel.ShipClick(), 120);

            GameServer.GroupTask task = m_server.State.Groups[groupId].Tasks[0];
            Assert.Equal(20, task.Total);
            // This player's share is looked up by the id kept in PlayerPrefs under USER_ID: 20
            // minus Bob's 15 leaves 5.
            Assert.Equal(5, task.ByUser[int.Parse(PlayerPrefs.GetString("USER_ID"))]);
            // Only the 5 accepted leave the barn: 25 minus 5 is 20.
            Assert.Equal(20, Session.m_myPlayerDataAdapter.GetInventoryItemQuantity(eProductType.WHEAT));
            NoExceptions();
        }

        // ---------- notifications ----------

        [Fact]
        public void NotificationsArePolledShownActedOnAndDeleted()
        {
            GameServer.User olga = OtherPlayer("Olga", 9);
            GameServer.User me = BootToTheFarm();
            As(olga, "group.create", "group_title", "Oaks", "minimum_level", "5");
            int groupId = m_server.State.Groups.Keys.Single();
            As(olga, "group.invite", "group_id", groupId.ToString(), "friend_user_id", me.Id.ToString());
            // This player lists an item that Olga buys from the first box, which gives a sold
            // notification.
            As(me, "market.itemSale", "product_id", "1", "box_id", "0", "cost", "12", "count", "3");
            As(olga, "market.itemPurchase", "user_market_id", me.Boxes[0].MarketId.ToString());
            Player.Run(60);
            // Two notifications are counted: the club invite and the sale.
            Assert.Equal(2, Session.NotificationRoutine.GetNotificationCount());

            List<UiNotificationMessage> rows = OpenNotifications();
            Assert.Equal("Olga has invited you to join their club Oaks.", rows.Single(r => r.Notification.Type == eType.NOTIFICATION_TYPE_GROUP_INVITE).messageTxt.text);
            Assert.Equal("Olga has purchased Wheat from your market. Check it out!", rows.Single(r => r.Notification.Type == eType.NOTIFICATION_TYPE_MARKET_ITEM_SOLD).messageTxt.text);

            // Accepting the invite makes this player Olga's club's second member, and the client's
            // manager sees the membership.
            Do(() => rows.Single(r => r.Notification.Type == eType.NOTIFICATION_TYPE_GROUP_INVITE).OnYesButtonPressed(), 120);
            Assert.Equal(2, m_server.State.Groups[groupId].Members.Count);
            Assert.True(Session.GameWeekendManager.IsUserJoinedClub());

            // The sale's take-me-there opens this player's market and closes the notification
            // panel.
            Do(() => rows.Single(r => r.Notification.Type == eType.NOTIFICATION_TYPE_MARKET_ITEM_SOLD).OnTakeMeThereButtonPress());
            Assert.Single(Active<UiMyMarket>());
            Assert.Empty(Active<UiNotificationPanel>());
            // Both acted-on notifications are deleted on the server, and the client's count drops
            // to 0.
            Assert.Empty(me.Notifications);
            Assert.Equal(0, Session.NotificationRoutine.GetNotificationCount());

            // the owner removes this player: a popup tells so
            As(olga, "group.removeUser", "group_id", groupId.ToString(), "friend_user_id", me.Id.ToString());
            Player.Run(60);
            Assert.Equal("You have been kicked from the club", AnswerPopup());
            NoExceptions();
        }

        [Fact]
        public void ANotificationOfATypeThisGameDoesNotKnowIsLeftOutAndTheRestShown()
        {
            GameServer.User olga = OtherPlayer("Olga", 9);
            GameServer.User me = BootToTheFarm();
            lock (m_server.State)
            {
                // A notification of a type the client has no eType for is written straight into
                // the server state.
                m_server.State.Notify(me, "NOTIFICATION_TYPE_SOMETHING_NEW", "x", new Newtonsoft.Json.Linq.JObject());
            }
            As(olga, "group.create", "group_title", "Oaks", "minimum_level", "5");
            As(olga, "group.invite", "group_id", m_server.State.Groups.Keys.Single().ToString(), "friend_user_id", me.Id.ToString());
            Player.Run(60);

            // Only the invite is counted and shown; the unknown one is dropped.
            Assert.Equal(1, Session.NotificationRoutine.GetNotificationCount());
            Assert.Equal(eType.NOTIFICATION_TYPE_GROUP_INVITE, OpenNotifications().Single().Notification.Type);
            NoExceptions();
        }

        [Fact]
        public void EachNotificationTypeGetsItsTextAndButtons()
        {
            GameServer.User olga = OtherPlayer("Olga", 9);
            GameServer.User bob = OtherPlayer("Bob", 7);
            GameServer.User me = BootToTheFarm();
            As(olga, "group.create", "group_title", "Oaks", "minimum_level", "5");
            int oaks = m_server.State.Groups.Keys.Single();
            As(olga, "group.invite", "group_id", oaks.ToString(), "friend_user_id", me.Id.ToString());
            UiWeekendPanel weekend = OpenClubs();
            int sunny = CreateAndSelectClub(weekend);
            // Bob asks to join this player's club Sunny, which raises a join request for the
            // owner.
            As(bob, "group.join", "group_id", sunny.ToString());
            Do(() => weekend.OnCloseClicked());

            List<UiNotificationMessage> rows = OpenNotifications();
            UiNotificationMessage invite = rows.Single(r => r.Notification.Type == eType.NOTIFICATION_TYPE_GROUP_INVITE);
            UiNotificationMessage request = rows.Single(r => r.Notification.Type == eType.NOTIFICATION_TYPE_GROUP_JOIN_REQUEST);
            Assert.Equal("Join/Not now", invite.yesBtnTxt.text + "/" + invite.noBtnTxt.text);
            Assert.Equal("Bob would like to join your Carnival Club: \"Sunny\"", request.messageTxt.text);
            Assert.Equal("Accept/Reject", request.yesBtnTxt.text + "/" + request.noBtnTxt.text);
            // A join request offers no take-me-there button.
            Assert.False(request.TakeMeThereBtn.gameObject.activeSelf);

            // declined: the club hears of it, the asker is told and nobody joins
            Do(() => invite.OnNoButtonPressed());
            Do(() => request.OnNoButtonPressed());
            Assert.Single(olga.Notifications, n => n.Type == "NOTIFICATION_TYPE_ADMIN_INVITE_REQUEST_REJECT");
            Assert.Single(bob.Notifications, n => n.Type == "NOTIFICATION_TYPE_GROUP_JOIN_REJECT");
            // After both refusals, each club still has only its owner.
            Assert.Single(m_server.State.Groups[oaks].Members);
            Assert.Single(m_server.State.Groups[sunny].Members);
            Assert.Empty(Active<UiNotificationMessage>());
            Assert.Empty(me.Notifications);
            NoExceptions();
        }

        // ---------- leaderboard and achievements ----------

        [Fact]
        public void TheLeaderboardAndTheAchievementsShowWhatTheServerKeeps()
        {
            GameServer.User alice = OtherPlayer("Alice", 30);
            // Alice's coins and score are set directly, so her leaderboard row can be checked
            // exactly.
            alice.Coins = 900;
            alice.Score = 1000;
            GameServer.User me = BootToTheFarm();

            // the HUD's own buttons
            Do(() => Assert.True(m_runner.Call("UiUserHUDOptions", "OnLeaderBoardButtonClicked")));
            // The leaderboard shows no achievement bio.
            Assert.Empty(Active<AcheivementUserBioScript>());
            List<UserInfoBarScript> bars = Active<UserInfoBarScript>();
            Assert.Equal("1 Alice 900 1000", bars[0].RankText.text + " " + bars[0].NameText.text + " " + bars[0].CoinsText.text + " " + bars[0].ScoreText.text);
            Assert.Equal("2 Me", bars[1].RankText.text + " " + bars[1].NameText.text);
            // this player's score was worked out and pushed to the server
            Assert.Equal((30 * me.Level + 30 * me.Coins + 30 * me.Sapphires) / 100, me.Score);
            Do(() => Session.Uimanager.CloseLeaderBoard());

            Do(() => Assert.True(m_runner.Call("UiUserHUDOptions", "OnAchievementsButtonClicked")));
            AcheivementUserBioScript bio = Active<AcheivementUserBioScript>().Single();
            Assert.Equal("Me 6 " + me.Coins, bio.NameText.text + " " + bio.LevelText.text + " " + bio.CoinsText.text);
            // Each achievement row is its goal text followed by current/target progress, in this
            // order.
            Assert.Equal(new[] { "Upgrade to Level 10 6/30", "Upgrade to Level 50 6/100", "Have 5 Members in your Club 0/20", "Upgrade Barn to level 3 1/10", "Upgrade any 5 Crops to level 6 0/20" },
                Active<AcheivementButtonsScript>().Select(a => a.AcheivementContentText.text + " " + a.CurrentStatus.text));
            NoExceptions();
        }

        [Fact]
        public void FiveCropsAtLevelSixEarnTheFirstCropStar()
        {
            BootToTheFarm(me =>
            {
                foreach (eProductType crop in new[] { eProductType.WHEAT, eProductType.TOMATO, eProductType.STRAWBERRY, eProductType.SUGARCANE, eProductType.ONION })
                {
                    // Five crops are raised to level 6 before boot.
                    me.ProductLevels[(int)crop] = 6;
                }
            });
            Do(() => Assert.True(m_runner.Call("UiUserHUDOptions", "OnAchievementsButtonClicked")));
            // The crop achievement is the last row.
            AcheivementButtonsScript crops = Active<AcheivementButtonsScript>().Last();
            // With the first star earned, the goal moves on to 10 crops while progress stays 5/20.
            Assert.Equal("Upgrade any 10 Crops to level 6 5/20", crops.AcheivementContentText.text + " " + crops.CurrentStatus.text);
            // The star panel's image now shows the sprite at index 1, the first earned star.
            Assert.Same(crops.stars[1], crops.starPanel.GetComponent<UnityEngine.UI.Image>().sprite);
        }
    }
}
