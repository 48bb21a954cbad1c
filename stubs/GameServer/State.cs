// Stand-in for the game's server: the in-memory state of one run (accounts, farms, market, groups ...) and the master data files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class User
    {
        public int Id;
        public string Token, Name, DeviceId, Email, FacebookToken, GoogleId, PushToken;
        public long FacebookId;
        public double GoogleNumber;
        public bool EmailValid;
        public byte[] Avatar;
        public int Xp, Level = 1, Coins, Sapphires, StorageCapacity;
        public DateTime TruckTime, FreeAdTime;
        public bool OrderRewards;
        public int RewardPoints, RewardCurrency;
        public SortedDictionary<int, JObject> Map = new SortedDictionary<int, JObject>();
        public SortedSet<int> Regions = new SortedSet<int>();
        public SortedDictionary<int, int> Inventory = new SortedDictionary<int, int>();
        public SortedDictionary<int, int> ProductLevels = new SortedDictionary<int, int>();
        public Dictionary<string, string> Prefs = new Dictionary<string, string>();
        public MarketBox[] Boxes;
        public List<Order> Orders = new List<Order>();
        public Dictionary<int, MiniGame> MiniGames = new Dictionary<int, MiniGame>();
        public Attack Attack;
        public List<Notification> Notifications = new List<Notification>();
        public int QuestionDay = -1, QuestionIndex, UserQuestionId, AnsweredDay = -1;
        public DateTime JoinRequestUntil;
        public int Score;
    }

    public class MarketBox
    {
        public int BoxId, ProductId, Count, Cost, MarketId = -1, Status = State.CONTENT_ACTIVE, Advertise;
        public string BuyerName;
        public DateTime EndTime;
    }

    public class Order
    {
        public int Id, Type, Box, Level, Currency, Points;
        public List<int[]> Products = new List<int[]>();
    }

    public class MiniGame
    {
        public int Lives, BestScore, LastScore;
        public DateTime ResetAt;
    }

    public class Attack
    {
        public int Id, Status, Small, Medium, Big;
        public List<int[]> Casualties = new List<int[]>();
    }

    public class Notification
    {
        public int Id;
        public string Type, Message;
        public JObject Data;
    }

    public class Membership
    {
        public int UserGroupId, UserId, Role, InviterId;
        public DateTime Until;
    }

    public class Chat
    {
        public int Id, UserId;
        public string Message;
        public DateTime Time;
    }

    public class GroupTask
    {
        public int Id, GroupId, ProductId, Count, RewardPerTask, RewardPerProduct, Total, Status;
        public Dictionary<int, int> ByUser = new Dictionary<int, int>();
    }

    public class Group
    {
        public int Id, OwnerId, MinLevel, TaskCompletedCount;
        public string Title;
        public List<Membership> Members = new List<Membership>();
        public List<Membership> Requests = new List<Membership>();
        public List<Membership> Invites = new List<Membership>();
        public List<Chat> Chats = new List<Chat>();
        public int WeekendStatus = State.WEEKEND_NEVER_STARTED;
        public DateTime Start, End;
        public List<GroupTask> Tasks = new List<GroupTask>();
        public Dictionary<int, List<int>> Unclaimed = new Dictionary<int, List<int>>();
    }

    public class State
    {
        // status codes the client compares with (FVServerConstantsData, eGameWeekendStatus, eTaskStatus)
        public const int CONTENT_ACTIVE = 1, CONTENT_SOLD = 11;
        public const int WEEKEND_ACTIVE = 1, WEEKEND_NEVER_STARTED = 2, WEEKEND_COMPLETED = 12;
        public const int TASK_ACTIVE = 1, TASK_PENDING = 6, TASK_COMPLETED = 12;
        public const int ROLE_ADMIN = 1, ROLE_MEMBER = 2;
        public const int MARKET_SLOTS = 10;

        // master data, as read from data/*.json
        public readonly JArray Levels, Products, Units, Regions, WeekendTasks, Questions, MiniGameList;
        public readonly JObject Constants, Settings, NewUser;
        public readonly Dictionary<int, JObject> ProductById = new Dictionary<int, JObject>();
        public readonly Dictionary<int, JObject> UnitById = new Dictionary<int, JObject>();
        public readonly Dictionary<int, JObject> RegionById = new Dictionary<int, JObject>();

        public readonly Dictionary<int, User> Users = new Dictionary<int, User>();
        public readonly Dictionary<int, Group> Groups = new Dictionary<int, Group>();
        public readonly Dictionary<int, User> MarketSeller = new Dictionary<int, User>();
        /// <summary>The users whose next farm loads meet a caterpillar attack, once per time named (the command line's --caterpillar-attack).</summary>
        public readonly List<int> AttackAtNextLoad = new List<int>();

        /// <summary>The clock every handler reads (tests may replace it).</summary>
        public Func<DateTime> Clock = () => DateTime.UtcNow;

        int m_nextUserId = 1;
        int m_nextId = 1000;

        public State(string dataDir)
        {
            Levels = Load(dataDir, "levels.json");
            Products = Load(dataDir, "products.json");
            Units = Load(dataDir, "placeable_units.json");
            Regions = Load(dataDir, "map_regions.json");
            WeekendTasks = Load(dataDir, "weekend_tasks.json");
            Questions = Load(dataDir, "daily_questions.json");
            MiniGameList = Load(dataDir, "minigames.json");
            Constants = JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "constants.json")));
            Settings = JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "settings.json")));
            NewUser = JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "new_user.json")));
            foreach (JObject p in Products) ProductById[(int)p["product_id"]] = p;
            foreach (JObject u in Units) UnitById[(int)u["placeable_unit_id"]] = u;
            foreach (JObject r in Regions) RegionById[(int)r["map_region_id"]] = r;
        }

        static JArray Load(string dir, string file)
        {
            return JArray.Parse(File.ReadAllText(Path.Combine(dir, file)));
        }

        public DateTime Now { get { return Clock(); } }
        public int NextId() { return m_nextId++; }
        public int Setting(string key) { return (int)Settings[key]; }
        public int Constant(string key) { return (int)Constants[key]; }

        public User FindUser(int id)
        {
            User u;
            return Users.TryGetValue(id, out u) ? u : null;
        }

        /// <summary>A new account with the new-user defaults (data/new_user.json): currencies, region, inventory and map.</summary>
        public User CreateUser()
        {
            User u = new User();
            u.Id = m_nextUserId++;
            u.Token = Guid.NewGuid().ToString("N");
            u.Name = "Farmer" + u.Id;
            u.Coins = (int)NewUser["currency_sc"];
            u.Sapphires = (int)NewUser["currency_hc"];
            u.StorageCapacity = (int)NewUser["storage_capacity"];
            foreach (JToken r in NewUser["map_region"]) u.Regions.Add((int)r);
            foreach (JToken i in NewUser["inventory"]) u.Inventory[(int)i["product_id"]] = (int)i["count"];
            foreach (JObject unit in NewUser["map"])
            {
                JObject placed = (JObject)unit.DeepClone();
                int id = NextId();
                placed["user_placeable_unit_id"] = id;
                u.Map[id] = placed;
            }
            u.Boxes = new MarketBox[MARKET_SLOTS];
            for (int i = 0; i < MARKET_SLOTS; i++)
                u.Boxes[i] = new MarketBox { BoxId = i };
            Users[u.Id] = u;
            return u;
        }

        public JObject Level(int level)
        {
            return Levels.Cast<JObject>().FirstOrDefault(l => (int)l["level_id"] == level);
        }

        /// <summary>Adds XP; the level follows the XP bands of data/levels.json, each new level giving its reward products.</summary>
        public void AddXp(User u, int xp)
        {
            u.Xp += xp;
            JObject next;
            while ((next = Level(u.Level + 1)) != null && u.Xp >= (int)next["points_start_count"])
            {
                u.Level++;
                foreach (JToken p in next["reward_product"])
                    AddItem(u, (int)p, 1);
            }
        }

        public void AddItem(User u, int productId, int count)
        {
            int have;
            u.Inventory.TryGetValue(productId, out have);
            u.Inventory[productId] = Math.Max(0, have + count);
        }

        public void Notify(User u, string type, string message, JObject data)
        {
            if (u == null)
                return;
            u.Notifications.Add(new Notification { Id = NextId(), Type = type, Message = message, Data = data });
        }

        public int StartCaterpillarAttack(int userId, int small, int medium, int big)
        {
            User u = FindUser(userId);
            if (u == null)
                return 0;
            u.Attack = new Attack { Id = NextId(), Status = 1, Small = small, Medium = medium, Big = big };
            return u.Attack.Id;
        }

        public List<Group> GroupsOf(User u)
        {
            return Groups.Values.Where(g => g.Members.Any(m => m.UserId == u.Id)).ToList();
        }

        /// <summary>Closes a weekend whose end time has passed.</summary>
        public void CheckWeekend(Group g)
        {
            if (g.WeekendStatus == WEEKEND_ACTIVE && Now >= g.End)
                EndWeekend(g);
        }

        public void EndWeekend(Group g)
        {
            g.WeekendStatus = WEEKEND_COMPLETED;
            if (g.End > Now)
                g.End = Now;
            foreach (Membership m in g.Members)
                Notify(FindUser(m.UserId), "NOTIFICATION_TYPE_WEEKEND_END", "The weekend of " + g.Title + " has ended.",
                    new JObject { ["group_id"] = g.Id, ["group_name"] = g.Title });
        }
    }
}
