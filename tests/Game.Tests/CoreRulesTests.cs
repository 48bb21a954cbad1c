/*
 * Xunit facts that pin core game rules: product stage timing, level unlocks summed up by level,
 * grid pathfinding round a wall, the state stack, queued events, prioritised touch dispatch,
 * server response handling and the server clock. Most tests begin with TestEnv.Fresh(), while the
 * state-stack test instead empties the static QStateManager instance itself. Nothing runs by
 * itself between frames: the tests call Player.Step and each object's Update or UpdateEvents by
 * hand, so every assertion sees a known count of updates.
 */
using System.Collections.Generic;
using Model;
using Newtonsoft.Json;
using Q.Game;
using sAstar;
using UnityEngine;
using UniWWWKit;
using Xunit;

namespace Game.Tests
{
    public class CoreRulesTests
    {
        [Fact]
        public void ProductStagesRunBackToBack()
        {
            TestEnv.Fresh();
            // WHEAT grows through three stages of 20 s each
            FVProductData wheat = Resources.Load<FVProductData>("Data/ProductData/Products/WHEAT");

            int left;
            // At 15 s into three 20 s stages the product is in stage 1 with 20 - 15 = 5 s left.
            Assert.Equal(eProductStage.STAGE_1, wheat.GetStageWithTime(15, out left).state);
            Assert.Equal(5, left);
            // At exactly 20 s stage 1 is over, so the boundary belongs to stage 2, which still has
            // its full 20 s left.
            Assert.Equal(eProductStage.STAGE_2, wheat.GetStageWithTime(20, out left).state);
            Assert.Equal(20, left);
            // 60 s is the end of all three stages (3 × 20), so no stage is found and the time left
            // is -1.
            Assert.Null(wheat.GetStageWithTime(60, out left));
            Assert.Equal(-1, left);
        }

        [Fact]
        public void LevelPropertiesAccumulateInLevelOrder()
        {
            TestEnv.Fresh();
            // Level 2 comes first in the array, so the sums asserted below hold only if levels are
            // combined in level_id order rather than array order.
            FVLevelPropertyData[] levels = JsonConvert.DeserializeObject<FVLevelPropertyData[]>(
                "[{\"level_id\":2,\"unlocked_product_list\":[\"TOMATO\"],\"unlocked_placeable_unit_list\":[\"SOIL\"],\"unlocked_map_region\":[2]}," +
                " {\"level_id\":1,\"unlocked_product_list\":[\"WHEAT\"],\"unlocked_placeable_unit_list\":[\"SOIL\",\"SOIL\"],\"unlocked_map_region\":[1]}]");
            FVServerData serverData = new FVServerData();

            serverData.OnLevelPropertiesLoaded(levels);

            FVLevelPropertyData level2 = serverData.LevelPropertyData[2];
            Assert.Same(level2, serverData.maxLevelPropertyData);
            Assert.True(level2.AllAvailableProducts.ContainsKey(eProductType.WHEAT));
            Assert.True(level2.AllAvailableProducts.ContainsKey(eProductType.TOMATO));
            // Unit counts add up rather than merely unite: two SOIL from level 1 plus one from
            // level 2 gives 3.
            Assert.Equal(3, level2.AllAvailablePlacableUnits[ePlacableUnitType.SOIL]);
            Assert.Equal(new[] { 1, 2 }, level2.AllAvailableRegionsUnits.Keys);
            // Accumulation runs only upward: level 1 gains nothing that level 2 unlocks.
            Assert.False(serverData.LevelPropertyData[1].AllAvailableProducts.ContainsKey(eProductType.TOMATO));
        }

        [Fact]
        public void PathFinderGoesAroundAWall()
        {
            TestEnv.Fresh();
            PathFinder finder = new GameObject("finder").AddComponent<PathFinder>();
            // a wall at x == 5 for y in -3..3, the grid is -10..10
            finder.Init((int x, int y, object userData, ref bool rejected) =>
            {
                // Rejected cells are the seven wall cells and anything outside the 21 × 21 grid,
                // so the only way from (0,0) to (9,0) goes past y = -4 or y = 4.
                rejected = (x == 5 && y >= -3 && y <= 3) || x < -10 || x > 10 || y < -10 || y > 10;
                return 1;
            });

            List<Node> path = finder.FindingPath(0, 0, 9, 0, PathFinder.eAlgorithmType.STRONG_FIND, true, null);

            Assert.NotEmpty(path);
            Assert.DoesNotContain(path, n => n.x == 5 && n.y >= -3 && n.y <= 3);
            Node first = path[0], last = path[path.Count - 1];
            // The path may come back in either direction, from start to goal or from goal to
            // start.
            Assert.True((first.x == 0 && first.y == 0 && last.x == 9 && last.y == 0) || (first.x == 9 && last.x == 0));
            // Consecutive nodes differ by at most one in x plus y, which rules out both diagonal
            // steps and jumps.
            for (int i = 1; i < path.Count; ++i)
                Assert.True(Mathf.Abs(path[i].x - path[i - 1].x) + Mathf.Abs(path[i].y - path[i - 1].y) <= 1);
        }

        class RecordingState : QGPState
        {
            public readonly List<string> log;
            public RecordingState(int id, List<string> log) : base(id) { this.log = log; }
            public override void Start() { log.Add("start " + id); }
            public override void End() { log.Add("end " + id); }
            public override void Update() { log.Add("update " + id); }
        }

        [Fact]
        public void StateStackUpdatesOnlyTheTopStateAndPopsInOrder()
        {
            QStateManager.CreateInstance();
            // The instance is static, so the loop below pops whatever earlier tests left on the
            // stack before the log is started.
            QStateManager states = QStateManager.instance;
            while (states.GetCurrentState() != null) states.PopImmediate();
            List<string> log = new List<string>();

            states.PushIndependantState(new RecordingState(1, log));
            states.PushIndependantState(new RecordingState(2, log));
            states.Update();
            states.PopImmediate();
            states.Update();
            states.PopImmediate();

            // Each push starts its state at once. Update runs only the top state, and PopImmediate
            // ends the top state right away. State 1 then gets updates again without a second
            // Start.
            Assert.Equal(new[] { "start 1", "start 2", "update 2", "end 2", "update 1", "end 1" }, log);
            Assert.Null(states.GetCurrentState());
        }

        [Fact]
        public void EventsReachAttachedReceiversOnTheNextUpdateAndStopAfterDetach()
        {
            QEventManager events = new QEventManager();
            List<int> got = new List<int>();
            QEventManager.OnEventDelegate receiver = e => got.Add(e.subType);

            events.attach(7, receiver);
            events.raiseSync(new QIEvent(7, 1));
            events.raiseSync(new QIEvent(8, 2));
            // raiseSync only queues the events: nothing reaches a receiver until UpdateEvents
            // runs.
            Assert.Empty(got);
            events.UpdateEvents();
            // Only the type-7 event reaches the receiver, which records the subType 1; no receiver
            // is attached for type 8.
            Assert.Equal(new[] { 1 }, got);

            events.detach(7, receiver);
            events.raiseSync(new QIEvent(7, 3));
            events.UpdateEvents();
            // After detach, the queued type-7 event with subType 3 reaches no one, so got still
            // holds only the 1.
            Assert.Equal(new[] { 1 }, got);
        }

        class TouchLog : ITouchReciever
        {
            readonly string name; readonly List<string> log; readonly bool take;
            public TouchLog(string name, List<string> log, bool take) { this.name = name; this.log = log; this.take = take; }
            public void OnMousePressed(Vector3 p, TouchProps t) { log.Add(name + " press" + (t.isInValid ? " invalid" : "")); if (take && !t.isInValid) t.SetAsUsed(); }
            public void OnMouseMoved(Vector3 p, TouchProps t) { log.Add(name + " move" + (t.isInValid ? " invalid" : "")); if (take && !t.isInValid) t.SetAsUsed(); }
            public void OnMouseReleased(Vector3 p, TouchProps t) { log.Add(name + " release" + (t.isInValid ? " invalid" : "")); }
        }

        [Fact]
        public void TouchGoesToReceiversInPriorityOrderAndATakenTouchIsInvalidAfter()
        {
            TestEnv.Fresh();
            TouchEventSender sender = new TouchEventSender();
            List<string> log = new List<string>();
            sender.Register(new TouchLog("camera", log, false), 15);
            // The popup at priority 1 is served before the camera at 15, so a lower number gets
            // the touch first.
            sender.Register(new TouchLog("popup", log, true), 1);

            Input.QueueTap(new Vector2(100, 100));
            // A queued tap presses in one frame and releases in the next, so two Step-and-Update
            // rounds are needed to see both.
            Player.Step();
            sender.Update();
            Player.Step();
            sender.Update();

            // The popup took the press, so the camera still receives it but marked invalid. The
            // release, which TouchLog never takes, reaches both receivers as valid.
            Assert.Equal(new[] { "popup press", "camera press invalid", "popup release", "camera release" }, log);

            sender.PauseTouchEvents(true);
            Input.QueueTap(new Vector2(100, 100));
            Player.Step();
            sender.Update();
            // While events are paused, the tap's press frame adds nothing to the log.
            Assert.Equal(4, log.Count);
        }

        class ResponseOf
        {
            [JsonProperty("coins")]
            public int coins;
        }

        [Fact]
        public void ResponseHandlerPassesOnlySuccessUnlessMultipleCodesAreExpected()
        {
            ServiceCallBase.ResponseHandler handler = new ServiceCallBase.ResponseHandler();
            int completed = 0;
            handler.Init(typeof(ResponseOf), () => completed++);

            // Code 1 counts as success, so the JSON is read into a ResponseOf.
            handler.OnResponseReceived("{\"coins\":40}", new WWWResponseBase { responseCode = 1, responseInfo = "ok" });
            Assert.Equal(40, ((ResponseOf)handler.Response).coins);

            handler.OnResponseReceived("{\"coins\":41}", new WWWResponseBase { responseCode = 252, responseInfo = "wait" });
            // Without multiple codes expected, code 252 leaves Response null, yet the completion
            // callback still runs, so completed reaches 2.
            Assert.Null(handler.Response);
            Assert.Equal(2, completed);

            handler.SetMultipleResponseCodesExpected();
            handler.OnResponseReceived("{\"coins\":42}", new WWWResponseBase { responseCode = 252, responseInfo = "wait" });
            // Once multiple codes are expected, the body that came with 252 is read as well.
            Assert.Equal(42, ((ResponseOf)handler.Response).coins);

            bool failed = false;
            // The failure callback is given separately from the completion callback passed to
            // Init.
            handler.SendCallbackOnFailure(() => failed = true);
            handler.OnRequestFailed("timeout");
            Assert.True(failed);
            Assert.Equal(ServiceCallBase.ResponseHandler.eStatus.COMPLETED_FAILED, handler.Status);
        }

        [Fact]
        public void ServerTimeRunsOnFromTheServersClockWithTheFrames()
        {
            TestEnv.Fresh();
            QServerTime clock = new QServerTime();
            System.DateTime server = new System.DateTime(2020, 1, 1, 12, 0, 0, System.DateTimeKind.Utc);

            clock.SetServerTime(server);
            // Thirty updates should move the clock on by thirty frame times, for example 0.5 s if
            // deltaTime is 1/60.
            for (int i = 0; i < 30; ++i) clock.Update();

            // GetUTC is static and is read through the type, not through clock. The last argument
            // compares the seconds to 3 decimal places.
            Assert.Equal(30 * Time.deltaTime, (QServerTime.GetUTC - server).TotalSeconds, 3);
        }
    }
}
