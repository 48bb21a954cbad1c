using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Q.Game;
using Start;
using UnityEngine;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Every test starts on an empty engine scene with its own saved-data folder.
    /// </summary>
    public static class TestEnv
    {
        public static string Fresh()
        {
            string dataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataDir);
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
            EndTheProgram();
            return dataDir;
        }

        /// <summary>
        /// The running program ends: its scene goes, and so do the handlers its sessions left on the
        /// game's static events.
        /// </summary>
        public static void EndTheProgram()
        {
            FVApplication app = FVApplication.instance;
            if (!ReferenceEquals(app, null) && app.m_session != null)
            {
                NotFinalized(app.m_session.userSession);
            }
            Player.Reset();
            Delegates.FVDelegatesAndEvents.Clear();
        }

        /// <summary>A game session the test leaves behind: it is never finalized.</summary>
        public static void NotFinalized(FVUserSession session)
        {
            if (session != null)
            {
                // ~FVUserSession DeInits, which throws on a half-loaded or torn-down session; Unity only logs that, .NET ends the test host
                GC.SuppressFinalize(session);
            }
        }
    }

    /// <summary>
    /// A test of the game as the program runs it (CommandRunner), against its own in-process server
    /// stand-in (GAME_SERVER_URL), on a fresh scene and saved-data folder.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly GameServer.Server m_server = new GameServer.Server();
        protected readonly string m_dataDir;
        protected CommandRunner m_runner = new CommandRunner(TextWriter.Null);

        protected GameTest()
        {
            m_dataDir = TestEnv.Fresh();
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + m_server.Start(0));
        }

        public virtual void Dispose()
        {
            m_server.Stop();
        }

        protected static FVGPSession Session { get { return FVApplication.instance.m_session; } }

        /// <summary>The account the game is logged in with.</summary>
        protected GameServer.User Me { get { return m_server.State.Users[int.Parse(PlayerPrefs.GetString("USER_ID"))]; } }

        protected static bool IsFarmLoaded()
        {
            return QStateManager.instance.GetCurrentState() is GSGamePlay && Session != null && !Session.IsLoading;
        }

        /// <summary>Boots to the login screen and logs in through the guest button's handler, until the farm has loaded; the account.</summary>
        protected GameServer.User BootAndLogInAsGuest()
        {
            Assert.True(m_runner.Boot());
            Assert.NotNull(Find<UiLoginUI>());
            Assert.True(m_runner.Call("UiLoginUI", "OnGuestLoginPressed"));
            Assert.True(Player.RunUntil(IsFarmLoaded, 3000), "the farm did not finish loading");
            return Me;
        }

        /// <summary>The program again, on the same saved data.</summary>
        protected void Restart()
        {
            TestEnv.EndTheProgram();
            m_runner = new CommandRunner(TextWriter.Null);
            Assert.True(m_runner.Boot());
        }

        /// <summary>Another player on the server, made as a new account is.</summary>
        protected GameServer.User OtherPlayer(string name, int level = 1)
        {
            lock (m_server.State)
            {
                GameServer.User u = m_server.State.CreateUser();
                u.Name = name;
                u.Level = level;
                return u;
            }
        }

        /// <summary>The account that this device's guest login finds on the server (a returning guest's).</summary>
        protected GameServer.User GuestAccount()
        {
            GameServer.User u = m_server.State.CreateUser();
            u.DeviceId = SystemInfo.deviceUniqueIdentifier + "_Guest";
            return u;
        }

        /// <summary>A call of another player's client, which succeeds.</summary>
        protected void As(GameServer.User u, string method, params string[] fields)
        {
            Dictionary<string, string> form = new Dictionary<string, string> { { "userId", u.Id.ToString() }, { "accessToken", u.Token } };
            for (int i = 0; i < fields.Length; i += 2)
            {
                form[fields[i]] = fields[i + 1];
            }
            Assert.Contains("\"responseCode\":1,", m_server.Call(method, form));
        }

        protected static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        protected static List<T> Active<T>() where T : Component
        {
            return Player.SceneObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<T>()).ToList();
        }

        protected static T ActiveOne<T>() where T : Component
        {
            return Active<T>().FirstOrDefault();
        }

        /// <summary>Where the grid cell is on the screen now.</summary>
        protected static Vector2 ScreenOf(int col, int row)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(Session.GridSettings.GetGridUnit(new IntVector2(col, row)).globalPosition);
            return new Vector2(p.x, p.y);
        }

        /// <summary>A tap on the grid cell (finger down and up), then the frames the UI takes.</summary>
        protected void TapCell(int col, int row, int frames = 2)
        {
            Vector2 p = ScreenOf(col, row);
            m_runner.Tap(p.x, p.y);
            Player.Run(frames);
        }

        /// <summary>
        /// A finger held on a panel's item (its pointer-down handler runs as the finger goes
        /// down) until the item lets go, then dragged over the cells in turn and lifted.
        /// </summary>
        protected static void HoldAndDragOver(Action pointerDown, params IntVector2[] cells)
        {
            Vector2 from = new Vector2(200, 200);
            Input.QueueTouch(from, TouchPhase.Began);
            Player.Step();
            pointerDown();
            for (int i = 0; i < 30; i++)
            {
                Input.QueueTouch(from, TouchPhase.Stationary);
            }
            Player.Run(30);
            // the camera may glide meanwhile (a tapped unit is centred): each step aims at where the cell is now
            foreach (IntVector2 cell in cells)
            {
                for (int i = 1; i <= 8; i++)
                {
                    Input.QueueTouch(Vector2.Lerp(from, ScreenOf(cell.x, cell.y), i / 8f), TouchPhase.Moved);
                    Player.Step();
                }
                from = ScreenOf(cell.x, cell.y);
            }
            Input.QueueTouch(from, TouchPhase.Ended);
            Player.Run(10);
        }

        /// <summary>A protected handler of the menu that an EventTrigger entry of its prefab calls.</summary>
        protected static Action Trigger(object menu, string handler)
        {
            return () => menu.GetType().GetMethod(handler, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(menu, null);
        }
    }
}
