// Stand-in for the game's server: the dispatch table methodName -> handler, and the account, config and master-data calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Model;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>The fields of one call, with the checks every handler shares.</summary>
    public class Call
    {
        public readonly string Method;
        public readonly IDictionary<string, string> F;
        public readonly IDictionary<string, byte[]> Files;
        public User U;

        public Call(string method, IDictionary<string, string> fields, IDictionary<string, byte[]> files)
        {
            Method = method;
            F = fields;
            Files = files;
        }

        /// <summary>The field's text, or null when absent.</summary>
        public string Opt(string key)
        {
            string v;
            return F.TryGetValue(key, out v) ? v : null;
        }

        /// <summary>A required field: absent or empty answers MISSING_FIELD.</summary>
        public string Str(string key)
        {
            string v = Opt(key);
            if (string.IsNullOrEmpty(v))
                throw new Fail(Server.MISSING_FIELD, "Missing field: " + key);
            return v;
        }

        public int Int(string key)
        {
            int v;
            if (!int.TryParse(Str(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
                throw new Fail(Server.MISSING_FIELD, "Field is not a number: " + key);
            return v;
        }

        public int Int(string key, int fallback)
        {
            return string.IsNullOrEmpty(Opt(key)) ? fallback : Int(key);
        }

        /// <summary>A required field holding a JSON array (a literal null reads as empty).</summary>
        public JArray Array(string key)
        {
            string text = Str(key);
            try
            {
                JToken t = JToken.Parse(text);
                return t.Type == JTokenType.Null ? new JArray() : (JArray)t;
            }
            catch (Exception)
            {
                throw new Fail(Server.MISSING_FIELD, "Field is not a JSON array: " + key);
            }
        }
    }

    public partial class Handlers
    {
        public const int NOT_ALLOWED = 6;
        // codes the client's handlers name (GroupJoinService, GroupInviteRespondService, WebServicesEnum, GWContributeProductService)
        public const int NOT_GROUP_MEMBER = 242, NO_ACTIVE_TASK = 244, LEVEL_NOT_SUFFICIENT = 245, NAME_EXISTS = 246,
            WAIT = 252, GROUP_MISSING = 266;

        /// <summary>The calls that read data whatever the code (SetMultipleResponseCodesExpected): an error still answers an object.</summary>
        static readonly HashSet<string> s_multiCode = new HashSet<string>
        {
            "user.checkAccountType", "user.guestToRegisteredUser", "group.create", "group.join", "group.respond", "groupTask.getList",
        };

        class Entry
        {
            public bool Auth;
            public Func<Call, object> Run;
        }

        readonly State S;
        readonly Dictionary<string, Entry> m_table = new Dictionary<string, Entry>();

        public Handlers(State state)
        {
            S = state;

            // accounts
            Add("user.login", false, Login);
            Add(Wparam.user_register, false, Register);
            Add("user.get", true, GetUser);
            Add(Wparam.user_update, true, UpdateUser);
            Add(Wparam.user_uploadProfilePicture, true, UploadPicture);
            Add(Wparam.user_getExternalLink, true, c => new { link = (string)S.Settings["real_farming_link"] });
            Add("user.checkAccountType", true, CheckAccountType);
            Add("user.guestToRegisteredUser", true, GuestToRegistered);
            Add("user.searchByName", true, SearchUsers);
            Add("user.getDailyQuestion", true, GetDailyQuestion);
            Add("user.answerDailyQuestion", true, AnswerDailyQuestion);

            // config and master data
            Add("config.getTime", false, c => new { current_date_time = S.Now });
            Add("game.getContant", false, c => S.Constants);
            Add("game.update", true, GameUpdate);
            Add("master.level", false, c => S.Levels);
            Add("master.product", false, c => S.Products);
            Add("master.placeableUnit", false, c => S.Units);
            Add("master.mapRegion", false, c => S.Regions);
            Add("groupTask.masterList", false, c => S.WeekendTasks);

            AddFarm();
            AddGroups();
        }

        void Add(string method, bool auth, Func<Call, object> run)
        {
            m_table.Add(method, new Entry { Auth = auth, Run = run });
        }

        /// <summary>The methodNames this server answers.</summary>
        public IEnumerable<string> Methods { get { return m_table.Keys; } }

        public Reply Dispatch(string method, IDictionary<string, string> fields, IDictionary<string, byte[]> files)
        {
            Entry entry;
            if (!m_table.TryGetValue(method, out entry))
                return new Reply(Server.UNKNOWN_METHOD, "Unknown methodName: " + method, null);
            Call c = new Call(method, fields, files);
            try
            {
                if (entry.Auth)
                    c.U = Authenticate(c);
                object result = entry.Run(c);
                return result as Reply ?? new Reply(Server.OK, "Success", result);
            }
            catch (Fail fail)
            {
                object data = fail.Payload ?? (s_multiCode.Contains(method) ? new JObject() : null);
                return new Reply(fail.Code, fail.Message, data);
            }
        }

        User Authenticate(Call c)
        {
            int id = c.Int(Wparam.USER_ID);
            string token = c.Str(Wparam.ACCESS_TOKEN);
            User u = S.FindUser(id);
            if (u == null || u.Token != token)
                throw new Fail(Server.INVALID_TOKEN, "Invalid access token");
            return u;
        }

        User Other(Call c, string key)
        {
            string other = c.Opt(key);
            if (string.IsNullOrEmpty(other))
                return c.U;
            int id;
            User u = int.TryParse(other, out id) ? S.FindUser(id) : null;
            if (u == null)
                throw new Fail(Server.NOT_FOUND, "No such user: " + other);
            return u;
        }

        string AvatarUrl(User u)
        {
            return string.Format((string)S.Settings["avatar_url"], u.Id);
        }

        /// <summary>Model.FVUserData.</summary>
        object UserJson(User u)
        {
            return new
            {
                user_id = u.Id.ToString(),
                avatar_url = AvatarUrl(u),
                name = u.Name,
                level = u.Level,
                points = u.Xp,
                currency_sc = u.Coins,
                currency_hc = u.Sapphires,
                facebook_id = u.FacebookId,
                google_id = u.GoogleNumber,
                is_email_id = u.EmailValid,
                storage_capacity = u.StorageCapacity,
                truck_delivery_time = u.TruckTime,
                free_advertisement_start_time = u.FreeAdTime,
                order_board_rewards_available = u.OrderRewards,
            };
        }

        void AttachFacebook(User u, string token)
        {
            foreach (User other in S.Users.Values.Where(x => x.FacebookToken == token && x != u))
            {
                other.FacebookToken = null;
                other.FacebookId = 0;
            }
            u.FacebookToken = token;
            u.FacebookId = 100000000L + u.Id;
        }

        void AttachGoogle(User u, string googleId)
        {
            foreach (User other in S.Users.Values.Where(x => x.GoogleId == googleId && x != u))
            {
                other.GoogleId = null;
                other.GoogleNumber = 0;
            }
            double number;
            u.GoogleId = googleId;
            u.GoogleNumber = double.TryParse(googleId, NumberStyles.Float, CultureInfo.InvariantCulture, out number) && number > 0 ? number : 200000000 + u.Id;
        }

        object Login(Call c)
        {
            User u;
            switch (c.Int(Wparam.TYPE))
            {
                case 3:
                    string email = c.Str(Wparam.EMAIL_ID);
                    u = S.Users.Values.FirstOrDefault(x => x.Email == email);
                    if (u == null)
                        throw new Fail(Server.NOT_FOUND, "No account with this email");
                    break;
                case 2:
                    string device = c.Str(Wparam.DEVICE_ID);
                    u = S.Users.Values.FirstOrDefault(x => x.DeviceId == device);
                    if (u == null)
                    {
                        u = S.CreateUser();
                        u.DeviceId = device;
                        u.Name = "Guest" + u.Id;
                    }
                    break;
                case 1:
                    string fbToken = c.Str("facebook_access_token");
                    u = S.Users.Values.FirstOrDefault(x => x.FacebookToken == fbToken);
                    if (u == null)
                    {
                        u = S.CreateUser();
                        AttachFacebook(u, fbToken);
                    }
                    break;
                case 5:
                    string googleId = c.Str("google_id");
                    u = S.Users.Values.FirstOrDefault(x => x.GoogleId == googleId);
                    if (u == null)
                    {
                        u = S.CreateUser();
                        AttachGoogle(u, googleId);
                    }
                    if (!string.IsNullOrEmpty(c.Opt(Wparam.EMAIL_ID)))
                    {
                        u.Email = c.Opt(Wparam.EMAIL_ID);
                        u.EmailValid = true;
                    }
                    break;
                default:
                    throw new Fail(Server.MISSING_FIELD, "Unknown login type");
            }
            return new { user_id = u.Id.ToString(), name = u.Name, access_token = u.Token };
        }

        object Register(Call c)
        {
            string email = c.Str(Wparam.EMAIL_ID);
            if (S.Users.Values.Any(x => x.Email == email))
                throw new Fail(NAME_EXISTS, "Email already registered");
            User u = S.CreateUser();
            u.Email = email;
            u.EmailValid = true;
            return new { success = true };
        }

        object GetUser(Call c)
        {
            string fb = c.Opt("facebook_id");
            if (string.IsNullOrEmpty(c.Opt("userDetailId")) && !string.IsNullOrEmpty(fb))
            {
                User byFb = S.Users.Values.FirstOrDefault(x => x.FacebookId > 0 && x.FacebookId.ToString() == fb);
                if (byFb == null)
                    throw new Fail(Server.NOT_FOUND, "No user with this facebook id");
                return UserJson(byFb);
            }
            return UserJson(Other(c, "userDetailId"));
        }

        object UpdateUser(Call c)
        {
            string name = c.Opt(Wparam.NAME), email = c.Opt(Wparam.EMAIL_ID), push = c.Opt(Wparam.ANDROID_PUSH_TOKEN);
            if (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(email) && string.IsNullOrEmpty(push))
                throw new Fail(Server.MISSING_FIELD, "Missing field: name, emailId or android_push_token");
            if (!string.IsNullOrEmpty(name))
                c.U.Name = name;
            if (!string.IsNullOrEmpty(email))
            {
                c.U.Email = email;
                c.U.EmailValid = true;
            }
            if (!string.IsNullOrEmpty(push))
                c.U.PushToken = push;
            return true;
        }

        object UploadPicture(Call c)
        {
            byte[] bytes;
            if (!c.Files.TryGetValue(Wparam.AVATAR, out bytes) || bytes.Length == 0)
                throw new Fail(Server.MISSING_FIELD, "Missing field: " + Wparam.AVATAR);
            c.U.Avatar = bytes;
            return true;
        }

        User HolderOf(string fbToken, string googleId)
        {
            if (!string.IsNullOrEmpty(fbToken))
                return S.Users.Values.FirstOrDefault(x => x.FacebookToken == fbToken);
            if (!string.IsNullOrEmpty(googleId))
                return S.Users.Values.FirstOrDefault(x => x.GoogleId == googleId);
            throw new Fail(Server.MISSING_FIELD, "Missing field: facebook_access_token or google_id");
        }

        object CheckAccountType(Call c)
        {
            User other = HolderOf(c.Opt("facebook_access_token"), c.Opt("google_id"));
            if (other == null || other == c.U)
                return new { user_id = 0, user_name = string.Empty, level = 0 };
            return new { user_id = other.Id, user_name = other.Name, level = other.Level };
        }

        object GuestToRegistered(Call c)
        {
            string fb = c.Opt("facebook_access_token"), google = c.Opt("google_id");
            User holder = HolderOf(fb, google);
            int chosen = c.Int("choose_user_id", 0);
            User target = c.U;
            if (chosen > 0 && chosen != c.U.Id)
            {
                if (holder == null || holder.Id != chosen)
                    throw new Fail(Server.NOT_FOUND, "The chosen account does not hold this login");
                target = holder;
            }
            else if (!string.IsNullOrEmpty(fb))
                AttachFacebook(c.U, fb);
            else
                AttachGoogle(c.U, google);
            return new { user_id = target.Id, user_name = target.Name, access_token = target.Token, level = target.Level };
        }

        object SearchUsers(Call c)
        {
            string name = c.Opt("user_name") ?? string.Empty;
            List<Group> mine = S.Groups.Values.Where(g => g.OwnerId == c.U.Id).ToList();
            return S.Users.Values
                .Where(x => x != c.U && x.Name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
                .Take(20)
                .Select(x => new
                {
                    user_id = x.Id,
                    name = x.Name,
                    group_name = S.GroupsOf(x).Select(g => g.Title).FirstOrDefault() ?? string.Empty,
                    level = x.Level,
                    join_request = !mine.Any(g => g.Members.Any(m => m.UserId == x.Id) || g.Invites.Any(m => m.UserId == x.Id)),
                }).ToList();
        }

        int Today { get { return (int)(S.Now.Date - new DateTime(2000, 1, 1)).TotalDays; } }

        object GetDailyQuestion(Call c)
        {
            User u = c.U;
            int today = Today;
            if (u.AnsweredDay == today || S.Questions.Count == 0)
                return new { question = (object)null, answer = new object[0], user_question_id = 0, coins = 0, xp = 0 };
            if (u.QuestionDay != today)
            {
                u.QuestionDay = today;
                u.QuestionIndex = today % S.Questions.Count;
                u.UserQuestionId = S.NextId();
            }
            JToken q = S.Questions[u.QuestionIndex];
            return new
            {
                question = new { questionId = (int)q["questionId"], title = (string)q["title"] },
                answer = q["answer"],
                user_question_id = u.UserQuestionId,
                coins = (int)q["coins"],
                xp = (int)q["xp"],
            };
        }

        object AnswerDailyQuestion(Call c)
        {
            User u = c.U;
            int asked = c.Int("user_question_id");
            int answer = c.Int("answer");
            if (u.QuestionDay != Today || u.AnsweredDay == Today || asked != u.UserQuestionId)
                throw new Fail(Server.NOT_FOUND, "No open question with this id");
            JToken q = S.Questions[u.QuestionIndex];
            int correct = (int)q["correct_answer_id"];
            if (answer == correct)
            {
                u.Coins += (int)q["coins"];
                S.AddXp(u, (int)q["xp"]);
            }
            u.AnsweredDay = Today;
            return new { answer_id = answer, is_correct = answer == correct, correct_answer_id = correct };
        }

        object GameUpdate(Call c)
        {
            if (c.Opt("key") == "truckDeliver")
                c.U.TruckTime = S.Now.AddSeconds(S.Constant("TRUCK_DELIVERY_TIME"));
            return true;
        }
    }
}
