// Stand-in for the game's server: the group (club) calls - members, invites, join requests, chat - and the weekend tasks.
using System;
using System.Collections.Generic;
using System.Linq;
using Model;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Handlers
    {
        void AddGroups()
        {
            Add("group.create", true, CreateGroup);
            Add("group.userGroupList", true, c => S.GroupsOf(c.U).Select(g => GroupListJson(g, c.U)).ToList());
            Add("group.join", true, JoinGroup);
            Add("group.respond", true, RespondToInvite);
            Add("group.adminRespond", true, AdminRespond);
            Add("group.invite", true, Invite);
            Add("group.search", true, SearchGroups);
            Add("group.getRequestTimeout", true, c => new { remaining_cool_down_time = 0, remaining_join_request_time = SecondsUntil(c.U.JoinRequestUntil) });
            Add("group.leave", true, LeaveGroup);
            Add("group.getDetail", true, GroupDetail);
            Add("group.update", true, RenameGroup);
            Add("group.removeUser", true, RemoveUser);
            Add("group.chatAdd", true, ChatAdd);
            Add("group.chatGet", true, ChatGet);

            Add("groupTask.getList", true, WeekendList);
            Add("groupTask.getDetail", true, c => TaskJson(FindTask(c).Item2));
            Add(Wparam.grouptask_start, true, StartWeekend);
            Add("groupTask.contributeProduct", true, Contribute);
            Add("groupTask.getContribution", true, GetContribution);
            Add("groupTask.getPreviousTaskList", true, PreviousTasks);
            Add(Wparam.grouptask_claimReward, true, ClaimTaskReward);
            Add(Wparam.cheat_stopWeekend, true, c => { Group g = FindGroup(c); if (g.WeekendStatus == State.WEEKEND_ACTIVE) S.EndWeekend(g); return true; });
            Add(Wparam.cheat_groupTaskComplete, true, QuickCompleteTask);
        }

        int SecondsUntil(DateTime t)
        {
            return t > S.Now ? (int)Math.Ceiling((t - S.Now).TotalSeconds) : 0;
        }

        static JObject GroupData(Group g, User u)
        {
            return new JObject { ["group_id"] = g.Id, ["group_name"] = g.Title, ["user_id"] = u.Id, ["user_name"] = u.Name };
        }

        /// <summary>Join requests whose time has run out are dropped (and the asker told).</summary>
        void ExpireRequests(Group g)
        {
            foreach (Membership r in g.Requests.Where(r => r.Until <= S.Now).ToList())
            {
                g.Requests.Remove(r);
                User asker = S.FindUser(r.UserId);
                S.Notify(asker, "NOTIFICATION_GROUP_JOIN_REQUEST_EXPIRED", "Your request to join " + g.Title + " has expired.", GroupData(g, asker));
            }
            S.CheckWeekend(g);
        }

        Group FindGroup(Call c)
        {
            Group g;
            if (!S.Groups.TryGetValue(c.Int(Wparam.GROUP_ID), out g))
                throw new Fail(GROUP_MISSING, "Group does not exist");
            ExpireRequests(g);
            return g;
        }

        Membership MemberOf(Group g, int userId)
        {
            return g.Members.FirstOrDefault(m => m.UserId == userId);
        }

        void RequireMember(Group g, User u)
        {
            if (MemberOf(g, u.Id) == null)
                throw new Fail(NOT_GROUP_MEMBER, "User is not a member of the group");
        }

        void RequireOwner(Group g, User u)
        {
            if (g.OwnerId != u.Id)
                throw new Fail(NOT_ALLOWED, "Only the group's admin may do this");
        }

        bool TitleTaken(string title, Group except)
        {
            return S.Groups.Values.Any(g => g != except && string.Equals(g.Title, title, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The sapphires the user's next club costs (game constants' group_cost); -1 past the last.</summary>
        int ClubCost(User u)
        {
            JArray costs = (JArray)S.Constants["group_cost"];
            int count = S.GroupsOf(u).Count;
            return count < costs.Count ? (int)costs[count] : -1;
        }

        /// <summary>GameWeekendGroup.</summary>
        object GroupListJson(Group g, User u)
        {
            S.CheckWeekend(g);
            return new
            {
                status = g.WeekendStatus,
                members_count = g.Members.Count,
                group_id = g.Id,
                group_title = g.Title,
                user_role = MemberOf(g, u.Id).Role == State.ROLE_ADMIN ? "ADMIN" : "MEMBER",
                task_completed_count = g.TaskCompletedCount,
            };
        }

        object CreateGroup(Call c)
        {
            string title = c.Str("group_title");
            int minLevel = c.Int("minimum_level", 1);
            if (TitleTaken(title, null))
                throw new Fail(NAME_EXISTS, "Group title is already used", new { group_id = 0, waitTime = 0 });
            if (c.U.JoinRequestUntil > S.Now)
                throw new Fail(WAIT, "A join request is still pending", new { group_id = 0, waitTime = SecondsUntil(c.U.JoinRequestUntil) });
            int cost = ClubCost(c.U);
            if (cost < 0)
                throw new Fail(NOT_ALLOWED, "No more clubs allowed", new { group_id = 0, waitTime = 0 });
            c.U.Sapphires -= cost;
            Group g = new Group { Id = S.NextId(), Title = title, OwnerId = c.U.Id, MinLevel = minLevel };
            g.Members.Add(new Membership { UserGroupId = S.NextId(), UserId = c.U.Id, Role = State.ROLE_ADMIN });
            S.Groups[g.Id] = g;
            return new { group_id = g.Id, waitTime = 0 };
        }

        object JoinGroup(Call c)
        {
            Group g;
            if (!S.Groups.TryGetValue(c.Int(Wparam.GROUP_ID), out g))
                throw new Fail(GROUP_MISSING, "Group does not exist", new { user_group_id = 0, waitTime = 0 });
            ExpireRequests(g);
            if (MemberOf(g, c.U.Id) != null)
                throw new Fail(NOT_ALLOWED, "Already a member of the group", new { user_group_id = 0, waitTime = 0 });
            if (c.U.JoinRequestUntil > S.Now)
                throw new Fail(WAIT, "A join request is still pending", new { user_group_id = 0, waitTime = SecondsUntil(c.U.JoinRequestUntil) });
            if (c.U.Level < g.MinLevel)
                throw new Fail(LEVEL_NOT_SUFFICIENT, "Level not sufficient", new { user_group_id = 0, waitTime = 0 });
            Membership request = new Membership
            {
                UserGroupId = S.NextId(), UserId = c.U.Id, Role = State.ROLE_MEMBER,
                Until = S.Now.AddSeconds(S.Setting("join_request_duration")),
            };
            g.Requests.Add(request);
            c.U.JoinRequestUntil = request.Until;
            JObject data = GroupData(g, c.U);
            data["user_group_id"] = request.UserGroupId;
            data["user_group_name"] = g.Title;
            S.Notify(S.FindUser(g.OwnerId), "NOTIFICATION_TYPE_GROUP_JOIN_REQUEST", c.U.Name + " asks to join " + g.Title + ".", data);
            return new { user_group_id = request.UserGroupId, waitTime = 0 };
        }

        /// <summary>The invited user's answer. GroupInviteRespondService reads code 0 as success.</summary>
        object RespondToInvite(Call c)
        {
            int id = c.Int("user_group_id");
            bool accept = c.Int(Wparam.TYPE) == 1;
            Group g = S.Groups.Values.FirstOrDefault(x => x.Invites.Any(i => i.UserGroupId == id && i.UserId == c.U.Id));
            if (g == null)
                throw new Fail(GROUP_MISSING, "Group or invite does not exist");
            Membership invite = g.Invites.First(i => i.UserGroupId == id);
            if (accept && c.U.Level < g.MinLevel)
                throw new Fail(LEVEL_NOT_SUFFICIENT, "Level not sufficient");
            g.Invites.Remove(invite);
            if (accept && MemberOf(g, c.U.Id) == null)
            {
                c.U.Sapphires -= Math.Max(0, ClubCost(c.U));
                g.Members.Add(new Membership { UserGroupId = invite.UserGroupId, UserId = c.U.Id, Role = State.ROLE_MEMBER });
            }
            S.Notify(S.FindUser(invite.InviterId), accept ? "NOTIFICATION_TYPE_ADMIN_INVITE_REQUEST_ACCEPT" : "NOTIFICATION_TYPE_ADMIN_INVITE_REQUEST_REJECT",
                c.U.Name + (accept ? " joined " : " declined to join ") + g.Title + ".", GroupData(g, c.U));
            return new Reply(0, "Success", new JObject());
        }

        object AdminRespond(Call c)
        {
            int id = c.Int("user_group_id");
            bool accept = c.Int(Wparam.TYPE) == 1;
            Group g = S.Groups.Values.FirstOrDefault(x => x.Requests.Any(r => r.UserGroupId == id));
            if (g == null)
                throw new Fail(Server.NOT_FOUND, "No such join request: " + id);
            RequireOwner(g, c.U);
            Membership request = g.Requests.First(r => r.UserGroupId == id);
            g.Requests.Remove(request);
            User asker = S.FindUser(request.UserId);
            asker.JoinRequestUntil = DateTime.MinValue;
            if (accept)
            {
                asker.Sapphires -= Math.Max(0, ClubCost(asker));
                g.Members.Add(new Membership { UserGroupId = request.UserGroupId, UserId = asker.Id, Role = State.ROLE_MEMBER });
            }
            JObject data = GroupData(g, asker);
            data["user_group_id"] = request.UserGroupId;
            S.Notify(asker, accept ? "NOTIFICATION_TYPE_GROUP_JOIN_ACCEPT" : "NOTIFICATION_TYPE_GROUP_JOIN_REJECT",
                "Your request to join " + g.Title + (accept ? " was accepted." : " was declined."), data);
            return true;
        }

        object Invite(Call c)
        {
            Group g = FindGroup(c);
            RequireMember(g, c.U);
            User friend = S.FindUser(c.Int("friend_user_id"));
            if (friend == null)
                throw new Fail(Server.NOT_FOUND, "No such user");
            if (MemberOf(g, friend.Id) != null || g.Invites.Any(i => i.UserId == friend.Id))
                return true;
            Membership invite = new Membership { UserGroupId = S.NextId(), UserId = friend.Id, Role = State.ROLE_MEMBER, InviterId = c.U.Id };
            g.Invites.Add(invite);
            JObject data = GroupData(g, c.U);
            data["user_group_id"] = invite.UserGroupId;
            data["user_group_name"] = g.Title;
            S.Notify(friend, "NOTIFICATION_TYPE_GROUP_INVITE", c.U.Name + " invites you to " + g.Title + ".", data);
            return true;
        }

        object SearchGroups(Call c)
        {
            string title = c.Opt("title") ?? string.Empty;
            List<Group> found = S.Groups.Values
                .Where(g => MemberOf(g, c.U.Id) == null && g.Title.IndexOf(title, StringComparison.OrdinalIgnoreCase) >= 0)
                .Take(20).ToList();
            found.ForEach(ExpireRequests);
            return found.Select(g => new
            {
                group_id = g.Id,
                group_title = g.Title,
                total_members = g.Members.Count,
                minimum_level = g.MinLevel,
                join_request = !g.Requests.Any(r => r.UserId == c.U.Id),
            }).ToList();
        }

        object LeaveGroup(Call c)
        {
            Group g = FindGroup(c);
            Membership me = MemberOf(g, c.U.Id);
            if (me == null)
                throw new Fail(NOT_GROUP_MEMBER, "User is not a member of the group");
            g.Members.Remove(me);
            if (g.Members.Count == 0)
            {
                S.Groups.Remove(g.Id);
                return true;
            }
            if (g.OwnerId == c.U.Id)
            {
                g.OwnerId = g.Members[0].UserId;
                g.Members[0].Role = State.ROLE_ADMIN;
            }
            S.Notify(S.FindUser(g.OwnerId), "NOTIFICATION_TYPE_GROUP_LEFT", c.U.Name + " left " + g.Title + ".", GroupData(g, c.U));
            return true;
        }

        object RemoveUser(Call c)
        {
            Group g = FindGroup(c);
            RequireOwner(g, c.U);
            int friendId = c.Int("friend_user_id");
            Membership m = MemberOf(g, friendId);
            if (m == null)
                throw new Fail(NOT_GROUP_MEMBER, "User is not a member of the group");
            if (friendId == c.U.Id)
                throw new Fail(NOT_ALLOWED, "The admin cannot remove himself");
            g.Members.Remove(m);
            User friend = S.FindUser(friendId);
            S.Notify(friend, "NOTIFICATION_TYPE_GROUP_REMOVE", "You were removed from " + g.Title + ".", GroupData(g, friend));
            return true;
        }

        object RenameGroup(Call c)
        {
            Group g = FindGroup(c);
            RequireOwner(g, c.U);
            string title = c.Str("group_title");
            if (TitleTaken(title, g))
                throw new Fail(NAME_EXISTS, "Group title is already used");
            g.Title = title;
            return true;
        }

        /// <summary>GroupDetailResponse.</summary>
        object GroupDetail(Call c)
        {
            Group g = FindGroup(c);
            List<int> unclaimed;
            g.Unclaimed.TryGetValue(c.U.Id, out unclaimed);
            return new
            {
                weekend_unclaimed_reward = unclaimed ?? new List<int>(),
                group_detail = new
                {
                    group_id = g.Id,
                    group_owner_user_id = g.OwnerId,
                    group_title = g.Title,
                    members_count = g.Members.Count,
                    minimum_level = g.MinLevel,
                },
                member_list = g.Members.Select(m =>
                {
                    User u = S.FindUser(m.UserId);
                    return new { user_group_id = m.UserGroupId, user_id = u.Id, name = u.Name, role = m.Role, level = u.Level, avatar_url = AvatarUrl(u) };
                }).ToList(),
            };
        }

        object ChatAdd(Call c)
        {
            Group g = FindGroup(c);
            RequireMember(g, c.U);
            Chat chat = new Chat { Id = S.NextId(), UserId = c.U.Id, Message = c.Str("message"), Time = S.Now };
            g.Chats.Add(chat);
            return new { last_chat_id = chat.Id };
        }

        string Elapsed(DateTime t)
        {
            double secs = (S.Now - t).TotalSeconds;
            if (secs < 60) return "just now";
            if (secs < 3600) return (int)(secs / 60) + " mins ago";
            if (secs < 86400) return (int)(secs / 3600) + " hours ago";
            return (int)(secs / 86400) + " days ago";
        }

        object ChatGet(Call c)
        {
            Group g = FindGroup(c);
            RequireMember(g, c.U);
            int last = c.Int("last_chat_id", 0);
            int limit = c.Int("limit", 20);
            List<Chat> newer = g.Chats.Where(x => x.Id > last).ToList();
            List<Chat> list = newer.Skip(Math.Max(0, newer.Count - limit)).ToList();
            return new
            {
                conversation = list.Select(x => new
                {
                    chat_group_id = x.Id,
                    user_id = x.UserId,
                    name = S.FindUser(x.UserId).Name,
                    message = x.Message,
                    elapsed_time = Elapsed(x.Time),
                }).ToList(),
                last_chat_id = list.Count > 0 ? list[list.Count - 1].Id : last,
                group_id = g.Id,
            };
        }

        // ---------- weekend tasks ----------

        /// <summary>GameWeekendTask.</summary>
        object TaskJson(GroupTask t)
        {
            return new
            {
                group_task_id = t.Id,
                group_id = t.GroupId,
                product_id = t.ProductId,
                count = t.Count,
                reward_per_task = t.RewardPerTask,
                reward_per_product = t.RewardPerProduct,
                total_contribution = t.Total,
                status = t.Status,
            };
        }

        static string WeekendDate(DateTime t)
        {
            return t == DateTime.MinValue ? string.Empty : t.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>GameWeekendDetails.</summary>
        object WeekendList(Call c)
        {
            Group g;
            if (!S.Groups.TryGetValue(c.Int(Wparam.GROUP_ID), out g))
                throw new Fail(GROUP_MISSING, "Group does not exist",
                    new { weekend = new { status = 0, start_date = string.Empty, end_date = string.Empty }, task_list = new object[0] });
            ExpireRequests(g);
            return new
            {
                weekend = new { status = g.WeekendStatus, start_date = WeekendDate(g.Start), end_date = WeekendDate(g.End) },
                task_list = g.Tasks.Select(TaskJson).ToList(),
            };
        }

        Tuple<Group, GroupTask> FindTask(Call c)
        {
            int id = c.Int(Wparam.GROUP_TASK_ID);
            foreach (Group g in S.Groups.Values)
            {
                GroupTask t = g.Tasks.FirstOrDefault(x => x.Id == id);
                if (t != null)
                    return Tuple.Create(g, t);
            }
            throw new Fail(Server.NOT_FOUND, "No such group task: " + id);
        }

        object StartWeekend(Call c)
        {
            Group g = FindGroup(c);
            RequireOwner(g, c.U);
            if (g.WeekendStatus == State.WEEKEND_ACTIVE)
                throw new Fail(NOT_ALLOWED, "The weekend is already running");
            g.Tasks.Clear();
            g.TaskCompletedCount = 0;
            foreach (JToken master in S.WeekendTasks)
            {
                g.Tasks.Add(new GroupTask
                {
                    Id = S.NextId(), GroupId = g.Id, ProductId = (int)master["product_id"], Count = (int)master["count"],
                    RewardPerTask = (int)master["reward_per_task"], RewardPerProduct = (int)master["reward_per_product"],
                    Status = g.Tasks.Count == 0 ? State.TASK_ACTIVE : State.TASK_PENDING,
                });
            }
            g.WeekendStatus = State.WEEKEND_ACTIVE;
            g.Start = S.Now;
            g.End = S.Now.AddSeconds(S.Setting("weekend_duration"));
            foreach (Membership m in g.Members)
                S.Notify(S.FindUser(m.UserId), "NOTIFICATION_TYPE_WEEKEND_START", "The weekend of " + g.Title + " has started.", GroupData(g, c.U));
            return true;
        }

        GroupTask ActiveTask(Group g)
        {
            S.CheckWeekend(g);
            return g.WeekendStatus == State.WEEKEND_ACTIVE ? g.Tasks.FirstOrDefault(t => t.Status == State.TASK_ACTIVE) : null;
        }

        /// <summary>A full task: done, its contributors may claim its reward, the next task starts (or the weekend ends).</summary>
        void CompleteTask(Group g, GroupTask t)
        {
            t.Status = State.TASK_COMPLETED;
            g.TaskCompletedCount++;
            foreach (KeyValuePair<int, int> by in t.ByUser.Where(b => b.Value > 0))
            {
                if (!g.Unclaimed.ContainsKey(by.Key))
                    g.Unclaimed[by.Key] = new List<int>();
                g.Unclaimed[by.Key].Add(t.Id);
            }
            foreach (Membership m in g.Members)
            {
                User u = S.FindUser(m.UserId);
                JObject data = GroupData(g, u);
                data["group_task_id"] = t.Id;
                data["product_id"] = t.ProductId;
                data["count"] = t.Count;
                data["task_completed"] = g.TaskCompletedCount;
                S.Notify(u, "NOTIFICATION_TYPE_TASK_COMPLETE", "A task of " + g.Title + " is complete.", data);
            }
            GroupTask next = g.Tasks.FirstOrDefault(x => x.Status == State.TASK_PENDING);
            if (next != null)
                next.Status = State.TASK_ACTIVE;
            else
                S.EndWeekend(g);
        }

        void AddContribution(Group g, GroupTask t, User u, int count)
        {
            t.Total += count;
            t.ByUser[u.Id] = (t.ByUser.ContainsKey(u.Id) ? t.ByUser[u.Id] : 0) + count;
            if (t.Total >= t.Count)
                CompleteTask(g, t);
        }

        object Contribute(Call c)
        {
            Group g = FindGroup(c);
            int count = c.Int(Wparam.ITEM_COUNT);
            if (MemberOf(g, c.U.Id) == null)
                throw new Fail(NOT_GROUP_MEMBER, "User is not a member of the group",
                    new { status = NOT_GROUP_MEMBER, totalContribution = 0, status_message = "User is not a member of the group" });
            GroupTask t = ActiveTask(g);
            if (t == null)
                throw new Fail(NO_ACTIVE_TASK, "No active task",
                    new { status = NO_ACTIVE_TASK, totalContribution = 0, status_message = "No active task" });
            if (count <= 0)
                throw new Fail(Server.MISSING_FIELD, "Field is not a positive count: count");
            AddContribution(g, t, c.U, Math.Min(count, t.Count - t.Total));
            return new { status = Server.OK, totalContribution = t.Total, status_message = "Contribution accepted" };
        }

        object GetContribution(Call c)
        {
            int type = c.Int(Wparam.TYPE);
            Group g = FindGroup(c);
            if (type == 1 || type == 2)
            {
                GroupTask t = FindTask(c).Item2;
                if (type == 1)
                    return new { group_task_id = t.Id, total_count = t.Total, status = t.Status };
                return t.ByUser.Select(b =>
                {
                    User u = S.FindUser(b.Key);
                    return new { user_id = u.Id, total_contributed_count = b.Value, level = u.Level, name = u.Name, avatar_url = AvatarUrl(u) };
                }).ToList();
            }
            if (type != 3)
                throw new Fail(Server.MISSING_FIELD, "Unknown type");
            return new
            {
                member_list = g.Members.Select(m =>
                {
                    User u = S.FindUser(m.UserId);
                    return new
                    {
                        user_id = u.Id,
                        level = u.Level,
                        name = u.Name,
                        avatar_url = AvatarUrl(u),
                        contribution = g.Tasks.Where(t => t.ByUser.ContainsKey(u.Id))
                            .Select(t => new { product_id = t.ProductId, count = t.ByUser[u.Id] }).ToList(),
                    };
                }).ToList(),
            };
        }

        object PreviousTasks(Call c)
        {
            Group g = FindGroup(c);
            return new
            {
                total_task_completed = g.TaskCompletedCount,
                member_list = g.Members.Select(m =>
                {
                    User u = S.FindUser(m.UserId);
                    return new
                    {
                        user_id = u.Id,
                        name = u.Name,
                        total_contributed_count = g.Tasks.Sum(t => t.ByUser.ContainsKey(u.Id) ? t.ByUser[u.Id] : 0),
                        level = u.Level,
                    };
                }).ToList(),
            };
        }

        object ClaimTaskReward(Call c)
        {
            Tuple<Group, GroupTask> found = FindTask(c);
            Group g = found.Item1;
            GroupTask t = found.Item2;
            List<int> unclaimed;
            if (!g.Unclaimed.TryGetValue(c.U.Id, out unclaimed) || !unclaimed.Remove(t.Id))
                throw new Fail(Server.NOT_FOUND, "No reward to claim for this task");
            c.U.Sapphires += t.RewardPerTask + t.RewardPerProduct * t.ByUser[c.U.Id];
            return true;
        }

        object QuickCompleteTask(Call c)
        {
            Group g = FindGroup(c);
            GroupTask t = ActiveTask(g);
            if (t == null)
                throw new Fail(NO_ACTIVE_TASK, "No active task");
            AddContribution(g, t, c.U, t.Count - t.Total);
            return true;
        }
    }
}
