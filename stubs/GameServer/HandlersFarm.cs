// Stand-in for the game's server: the farm calls (map, inventory, products, prefs, market, orders, caterpillar, mini games, notifications, cheats) and the .php endpoints.
using System;
using System.Collections.Generic;
using System.Linq;
using Model;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Handlers
    {
        void AddFarm()
        {
            Add("map.get", true, c => { User t = Other(c, "other_user_id"); return new { map = new JArray(t.Map.Values), map_region = t.Regions }; });
            Add(Wparam.map_save, true, SaveMap);
            Add(Wparam.map_addPlaceableUnit, true, AddPlaceableUnit);
            Add(Wparam.map_upgradePlaceableUnit, true, UpgradePlaceableUnit);
            Add(Wparam.mapRegion_purchase, true, PurchaseRegion);
            Add("placedUnit.instantQueueComplete", true, c => { c.U.Sapphires -= c.Int("gem_count"); c.U.Coins -= c.Int("coin_count"); return true; });

            Add("inventory.itemList", true, c => c.U.Inventory.Select(i => new { product_id = i.Key, count = i.Value }).ToList());
            Add(Wparam.inventory_update, true, UpdateInventory);

            Add("product.getList", true, c => c.U.ProductLevels.Select(p => new { product_id = p.Key, level = p.Value }).ToList());
            Add("product.upgrade", true, UpgradeProduct);
            // priced in sapphires, as the client offers it ("... with N Sapphire") and checks the sapphires
            Add("product.purchase", true, c => { JObject p = Product(c); c.U.Sapphires -= (int)p["purchase_cost"]; S.AddItem(c.U, (int)p["product_id"], 1); return true; });
            Add("product.created", true, ProductCreated);

            Add("playerData.get", true, c => c.U.Prefs.Select(p => new { key = p.Key, value = p.Value }).ToList());
            Add("playerData.save", true, c => { foreach (JToken d in c.Array(Wparam.DATA)) c.U.Prefs[(string)d["key"]] = (string)d["value"]; return true; });

            Add("market.itemList", true, c => { User t = Other(c, "other_user_id"); return t.Boxes.Where(b => b.MarketId > 0).Select(b => BoxJson(t, b)).ToList(); });
            Add("market.getAdvertisedItem", true, c => S.Users.Values.Where(x => x != c.U)
                .SelectMany(x => x.Boxes.Where(b => b.MarketId > 0 && b.Status == State.CONTENT_ACTIVE && b.Advertise != 0 && b.EndTime > S.Now).Select(b => BoxJson(x, b)))
                .Take(20).ToList());
            Add(Wparam.market_itemSale, true, SellItem);
            Add(Wparam.market_itemPurchase, true, PurchaseItem);
            Add(Wparam.market_itemDelete, true, DeleteItem);
            Add(Wparam.market_claimPurchase, true, ClaimPurchase);

            Add("order.list", true, c => { FillOrders(c.U); return c.U.Orders.Select(OrderJson).ToList(); });
            Add(Wparam.order_complete, true, CompleteOrders);
            Add(Wparam.order_collectReward, true, CollectOrderRewards);

            Add("caterpillar.getAttack", true, c =>
            {
                // an attack the server's command line has set for this user comes now, unless one is still open
                if (c.U.Attack == null && S.AttackAtNextLoad.Remove(c.U.Id))
                    S.StartCaterpillarAttack(c.U.Id, 2, 1, 0);
                return AttackJson(c.U);
            });
            Add("caterpillar.updateAttack", true, UpdateAttack);
            Add("caterpillar.closeAttack", true, c => { FindAttack(c); c.U.Attack = null; return true; });

            Add("miniGame.get", true, c => new { minigame = S.MiniGameList.Select(g => MiniGameJson(c.U, g)).ToList() });
            Add("miniGame.save", true, SaveMiniGame);

            Add("notification.get", true, GetNotifications);
            Add("notification.delete", true, DeleteNotification);

            Add("debug.awardCoins", true, c => { c.U.Coins += c.Int("coins"); return true; });
            Add("debug.awardSapphires", true, c => { c.U.Sapphires += c.Int("sapphires"); return true; });
            Add("debug.levelUpdate", true, SetLevel);
        }

        // ---------- map ----------

        object SaveMap(Call c)
        {
            foreach (JObject unit in c.Array(Wparam.MAP).OfType<JObject>())
            {
                int id = (int?)unit["user_placeable_unit_id"] ?? 0;
                // what the client sends replaces the stored fields; the ones it never sends (current_level) stay
                if (c.U.Map.ContainsKey(id))
                    c.U.Map[id].Merge(unit, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
            }
            return true;
        }

        void Pay(User u, int currencyType, int coins, int sapphires)
        {
            if (currencyType == (int)Wparam.currency_TYPE.COIN)
                u.Coins -= coins;
            else if (currencyType == (int)Wparam.currency_TYPE.SAPPHIRE)
                u.Sapphires -= sapphires;
            else
                throw new Fail(Server.MISSING_FIELD, "Unknown currency_type");
        }

        object AddPlaceableUnit(Call c)
        {
            int type = c.Int(Wparam.PLACEABLE_UNIT_ID);
            JObject unit;
            if (!S.UnitById.TryGetValue(type, out unit))
                throw new Fail(Server.NOT_FOUND, "No such placeable unit: " + type);
            Pay(c.U, c.Int(Wparam.CURRENCY_TYPE), (int)unit["cost_in_coins"], (int)unit["cost_in_sapphires"]);
            int id = S.NextId();
            long expiry = (long)unit["expiry_time"];
            c.U.Map[id] = new JObject { ["user_placeable_unit_id"] = id, ["type"] = type, ["current_level"] = 1, ["expiry_time"] = expiry };
            return new { userPlaceableUnitId = id, expiry_time = expiry };
        }

        object UpgradePlaceableUnit(Call c)
        {
            int id = c.Int(Wparam.USER_PLACEABLE_UNIT_ID);
            JObject placed;
            if (!c.U.Map.TryGetValue(id, out placed))
                throw new Fail(Server.NOT_FOUND, "No such placed unit: " + id);
            JObject unit = S.UnitById[(int)placed["type"]];
            int level = (int?)placed["current_level"] ?? 1;
            int[] coins = JArray.Parse((string)unit["cost_per_level_in_coins"]).ToObject<int[]>();
            int[] sapphires = JArray.Parse((string)unit["cost_per_level_in_sapphires"]).ToObject<int[]>();
            // the next level's price, as the client's GetCostOfUpgrade(level + 1) reads it
            Pay(c.U, c.Int(Wparam.CURRENCY_TYPE), coins[Math.Min(level, coins.Length - 1)], sapphires[Math.Min(level, sapphires.Length - 1)]);
            placed["current_level"] = level + 1;
            return true;
        }

        object PurchaseRegion(Call c)
        {
            int id = c.Int(Wparam.MAP_REGION_ID);
            JObject region;
            if (!S.RegionById.TryGetValue(id, out region))
                throw new Fail(Server.NOT_FOUND, "No such map region: " + id);
            if (c.U.Regions.Contains(id))
                throw new Fail(NOT_ALLOWED, "Map region already purchased");
            c.U.Coins -= (int)region["currency_sc"];
            c.U.Sapphires -= (int)region["currency_hc"];
            c.U.Regions.Add(id);
            return true;
        }

        // ---------- inventory and products ----------

        object UpdateInventory(Call c)
        {
            int type = c.Int(Wparam.TYPE);
            if (type != Wparam.TYPE_SAVE && type != Wparam.TYPE_DELETE_INSERT)
                throw new Fail(Server.MISSING_FIELD, "Unknown type");
            JArray items = c.Array(Wparam.DATA);
            if (type == Wparam.TYPE_DELETE_INSERT)
            {
                foreach (int key in c.U.Inventory.Keys.ToList())
                    c.U.Inventory[key] = 0;
            }
            foreach (JToken item in items)
                c.U.Inventory[(int)item["product_id"]] = Math.Max(0, (int)item["count"]);
            return true;
        }

        JObject Product(Call c)
        {
            int id = c.Int(Wparam.PRODUCT_ID);
            JObject p;
            if (!S.ProductById.TryGetValue(id, out p))
                throw new Fail(Server.NOT_FOUND, "No such product: " + id);
            return p;
        }

        object UpgradeProduct(Call c)
        {
            JObject p = Product(c);
            int id = (int)p["product_id"];
            int level;
            if (!c.U.ProductLevels.TryGetValue(id, out level))
                level = 1;
            JArray costs = (JArray)p["upgrade_cost_per_level"];
            if (level >= costs.Count)
                throw new Fail(NOT_ALLOWED, "Product is at its highest level");
            // the client prices the step to level + 1 at index level (its "Upgrade level+1" tile)
            c.U.Coins -= (int)costs[level];
            c.U.ProductLevels[id] = level + 1;
            return true;
        }

        object ProductCreated(Call c)
        {
            JObject p = Product(c);
            int count = c.Int("total_count");
            int xp = (int)p["xp_reward_when_produced"] * count;
            int coins = (int)p["coins_rewarded_when_produced"] * count;
            c.U.Coins += coins;
            S.AddXp(c.U, xp);
            return new { total_xp_rewarded = xp, total_coins_rewarded = coins };
        }

        // ---------- market ----------

        /// <summary>Model.FVMyMarketBox (FVMarketBox's keys and box_id, market_end_time).</summary>
        object BoxJson(User owner, MarketBox b)
        {
            return new
            {
                box_id = b.BoxId,
                market_end_time = b.EndTime,
                cost = b.Cost,
                product_id = b.ProductId,
                count = b.Count,
                user_market_id = b.MarketId,
                status = b.Status,
                user_id = owner.Id.ToString(),
                user_name = owner.Name,
                purchased_by_user_name = b.BuyerName ?? string.Empty,
            };
        }

        void ClearBox(MarketBox b)
        {
            S.MarketSeller.Remove(b.MarketId);
            b.ProductId = b.Count = b.Cost = b.Advertise = 0;
            b.MarketId = -1;
            b.Status = State.CONTENT_ACTIVE;
            b.BuyerName = null;
            b.EndTime = DateTime.MinValue;
        }

        object SellItem(Call c)
        {
            int product = c.Int(Wparam.PRODUCT_ID);
            int boxId = c.Int(Wparam.BOX_ID);
            if (boxId < 0 || boxId >= c.U.Boxes.Length)
                throw new Fail(Server.NOT_FOUND, "No such market box: " + boxId);
            MarketBox b = c.U.Boxes[boxId];
            if (product == 0)
            {
                ClearBox(b);
                return true;
            }
            if (b.MarketId > 0)
                throw new Fail(NOT_ALLOWED, "Market box is not empty");
            int cost = c.Int(Wparam.COST), count = c.Int(Wparam.ITEM_COUNT), advertise = c.Int(Wparam.ADVERTISE, 0);
            S.AddItem(c.U, product, -count);
            b.ProductId = product;
            b.Count = count;
            b.Cost = cost;
            b.MarketId = S.NextId();
            b.Status = State.CONTENT_ACTIVE;
            b.Advertise = advertise;
            b.EndTime = DateTime.MinValue;
            if (advertise == (int)Wparam.itemSale_advertise.FREE)
            {
                c.U.FreeAdTime = S.Now.AddSeconds(S.Constant("ADVERTISEMENT_WAITTIME_FREE"));
                b.EndTime = S.Now.AddSeconds(S.Constant("ADVERTISEMENT_DURATION_FREE"));
            }
            else if (advertise == (int)Wparam.itemSale_advertise.PAID)
            {
                c.U.Sapphires -= S.Constant("ADVERTISEMENT_COST_PAID");
                b.EndTime = S.Now.AddSeconds(S.Constant("ADVERTISEMENT_DURATION_PAID"));
            }
            S.MarketSeller[b.MarketId] = c.U;
            return true;
        }

        MarketBox FindSale(Call c, out User seller)
        {
            int id = c.Int(Wparam.USER_MARKET_ID);
            if (!S.MarketSeller.TryGetValue(id, out seller))
                throw new Fail(Server.NOT_FOUND, "No such market item: " + id);
            return seller.Boxes.First(b => b.MarketId == id);
        }

        MarketBox FindOwnSale(Call c)
        {
            User seller;
            MarketBox b = FindSale(c, out seller);
            if (seller != c.U)
                throw new Fail(NOT_ALLOWED, "Not your market item");
            return b;
        }

        object PurchaseItem(Call c)
        {
            User seller;
            MarketBox b = FindSale(c, out seller);
            if (seller == c.U)
                throw new Fail(NOT_ALLOWED, "Cannot buy your own market item");
            if (b.Status != State.CONTENT_ACTIVE)
                throw new Fail(NOT_ALLOWED, "Market item is already sold");
            c.U.Coins -= b.Cost;
            S.AddItem(c.U, b.ProductId, b.Count);
            b.Status = State.CONTENT_SOLD;
            b.BuyerName = c.U.Name;
            S.Notify(seller, "NOTIFICATION_TYPE_MARKET_ITEM_SOLD", c.U.Name + " bought your market item.", new JObject
            {
                ["user_id"] = c.U.Id, ["user_name"] = c.U.Name, ["product_id"] = b.ProductId, ["count"] = b.Count,
                ["cost"] = b.Cost, ["purchased_by_user_id"] = c.U.Id,
            });
            return true;
        }

        object DeleteItem(Call c)
        {
            MarketBox b = FindOwnSale(c);
            if (b.Status == State.CONTENT_SOLD)
                throw new Fail(NOT_ALLOWED, "Market item is sold; claim it");
            S.AddItem(c.U, b.ProductId, b.Count);
            ClearBox(b);
            return true;
        }

        object ClaimPurchase(Call c)
        {
            MarketBox b = FindOwnSale(c);
            if (b.Status != State.CONTENT_SOLD)
                throw new Fail(NOT_ALLOWED, "Market item is not sold yet");
            c.U.Coins += b.Cost;
            ClearBox(b);
            return true;
        }

        // ---------- orders ----------

        const int ORDERS_PER_TYPE = 3;

        /// <summary>Every order box (1..3 of each type) holds an order, made from the products the user's level unlocks.</summary>
        void FillOrders(User u)
        {
            List<int> unlocked = S.Levels.Where(l => (int)l["level_id"] <= u.Level)
                .SelectMany(l => l["unlocked_product_list"].Select(p => (int)p)).Distinct().OrderBy(p => p).ToList();
            List<int> raw = unlocked.Where(p => p < 100 || (p >= 251 && p < 1001)).ToList();
            List<int> goods = unlocked.Where(p => p >= 100 && p < 251).ToList();
            for (int type = 1; type <= 2; type++)
            {
                List<int> pool = type == 2 && goods.Count > 0 ? goods : raw;
                for (int box = 1; box <= ORDERS_PER_TYPE; box++)
                {
                    if (pool.Count == 0 || u.Orders.Any(o => o.Type == type && o.Box == box))
                        continue;
                    Order o = new Order { Id = S.NextId(), Type = type, Box = box, Level = u.Level };
                    for (int j = 0; j < 1 + o.Id % 2; j++)
                    {
                        int product = pool[(o.Id + j * 7) % pool.Count];
                        if (o.Products.Any(p => p[0] == product))
                            continue;
                        int count = 1 + (o.Id + j) % 3;
                        o.Products.Add(new[] { product, count });
                        o.Currency += count * (int)S.ProductById[product]["max_cost"];
                        o.Points += count * (int)S.ProductById[product]["xp_reward_when_produced"];
                    }
                    o.Points = Math.Max(1, o.Points);
                    u.Orders.Add(o);
                }
            }
        }

        /// <summary>Model.FVOrderBoardBox.</summary>
        object OrderJson(Order o)
        {
            return new
            {
                product_list = o.Products.Select(p => new { product_id = p[0], count = p[1] }).ToList(),
                order_id = o.Id,
                type = o.Type,
                currency = o.Currency,
                points = o.Points,
                level_id = o.Level,
                order_box_number = o.Box,
            };
        }

        object CompleteOrders(Call c)
        {
            List<Order> done = new List<Order>();
            foreach (JToken id in c.Array(Wparam.ORDER_ID))
            {
                Order o = c.U.Orders.FirstOrDefault(x => x.Id == (int)id);
                if (o == null)
                    throw new Fail(Server.NOT_FOUND, "No such order: " + id);
                done.Add(o);
            }
            foreach (Order o in done)
            {
                foreach (int[] p in o.Products)
                    S.AddItem(c.U, p[0], -p[1]);
                c.U.RewardPoints += o.Points;
                c.U.RewardCurrency += o.Currency;
                c.U.OrderRewards = true;
                c.U.Orders.Remove(o);
            }
            FillOrders(c.U);
            return true;
        }

        object CollectOrderRewards(Call c)
        {
            object rewards = new { points = c.U.RewardPoints, currency = c.U.RewardCurrency };
            c.U.Coins += c.U.RewardCurrency;
            S.AddXp(c.U, c.U.RewardPoints);
            c.U.RewardPoints = c.U.RewardCurrency = 0;
            c.U.OrderRewards = false;
            return rewards;
        }

        // ---------- caterpillar ----------

        /// <summary>CaterpillarGetStatusServiceCall.Response: status 1 attack in progress, 2 damage reported, 0 no attack.</summary>
        object AttackJson(User u)
        {
            Attack a = u.Attack;
            return new
            {
                casualty = a == null ? new List<object>() : a.Casualties.Select(x => (object)new { count = x[1], product_id = x[0] }).ToList(),
                caterpillar_attack_id = a == null ? 0 : a.Id,
                user_id = u.Id,
                status = a == null ? 0 : a.Status,
                message = a == null ? "No caterpillar attack" : a.Status == 1 ? "Caterpillars are attacking" : "The caterpillar attack is over",
                cater_pillar_master_info = new
                {
                    caterpillar_spawn = new { small_count = a == null ? 0 : a.Small, medium_count = a == null ? 0 : a.Medium, big_count = a == null ? 0 : a.Big },
                },
            };
        }

        Attack FindAttack(Call c)
        {
            int id = c.Int("caterpillar_attack_id");
            if (c.U.Attack == null || c.U.Attack.Id != id)
                throw new Fail(Server.NOT_FOUND, "No such caterpillar attack: " + id);
            return c.U.Attack;
        }

        /// <summary>The reported damage (percent) costs that share of the barn's given percentage, one item per kind in turn, never a kind's last item.</summary>
        object UpdateAttack(Call c)
        {
            Attack a = FindAttack(c);
            int damage = c.Int("damage");
            if (a.Status == 1)
            {
                int total = c.U.Inventory.Values.Sum();
                int lose = total * S.Setting("caterpillar_max_percentage_of_barn_items_consumed") / 100 * damage / 100;
                if (lose == 0 && damage > 0)
                    lose = 1;
                Dictionary<int, int> lost = new Dictionary<int, int>();
                bool took = true;
                while (lose > 0 && took)
                {
                    took = false;
                    foreach (int product in c.U.Inventory.Keys.ToList())
                    {
                        if (lose == 0 || c.U.Inventory[product] <= 1)
                            continue;
                        c.U.Inventory[product]--;
                        lost[product] = (lost.ContainsKey(product) ? lost[product] : 0) + 1;
                        lose--;
                        took = true;
                    }
                }
                a.Casualties = lost.Select(l => new[] { l.Key, l.Value }).ToList();
                a.Status = 2;
            }
            return AttackJson(c.U);
        }

        // ---------- mini games ----------

        MiniGame MiniState(User u, JToken game)
        {
            int id = (int)game["mini_game_id"];
            int max = (int)game["max_lives_count"];
            MiniGame m;
            if (!u.MiniGames.TryGetValue(id, out m))
                u.MiniGames[id] = m = new MiniGame { Lives = max };
            if (m.Lives < max && S.Now >= m.ResetAt)
                m.Lives = max;
            return m;
        }

        object MiniGameJson(User u, JToken game)
        {
            MiniGame m = MiniState(u, game);
            int max = (int)game["max_lives_count"];
            return new
            {
                lives = m.Lives,
                max_lives_count = max,
                mini_game_id = (int)game["mini_game_id"],
                lives_reset_time = m.Lives < max ? (int)Math.Ceiling((m.ResetAt - S.Now).TotalSeconds) : 0,
            };
        }

        object SaveMiniGame(Call c)
        {
            int id = c.Int("mini_game_id");
            int score = c.Int("score");
            JToken game = S.MiniGameList.FirstOrDefault(g => (int)g["mini_game_id"] == id);
            if (game == null)
                throw new Fail(Server.NOT_FOUND, "No such mini game: " + id);
            MiniGame m = MiniState(c.U, game);
            if (m.Lives == (int)game["max_lives_count"])
                m.ResetAt = S.Now.AddSeconds((int)game["lives_reset_time"]);
            m.Lives = Math.Max(0, m.Lives - 1);
            m.LastScore = score;
            m.BestScore = Math.Max(m.BestScore, score);
            // a round that ends below zero earns nothing (it takes nothing either)
            int coins = Math.Max(0, score) * (int)game["coins_per_point"];
            int xp = Math.Max(0, score) * (int)game["xp_per_point"];
            c.U.Coins += coins;
            S.AddXp(c.U, xp);
            return new { xp_rewarded = xp, coin_rewarded = coins };
        }

        // ---------- notifications ----------

        object GetNotifications(Call c)
        {
            int last = c.Int("last_notification_id", 0);
            int limit = c.Int("limit", 15);
            List<Notification> list = c.U.Notifications.Where(n => n.Id > last).Take(limit).ToList();
            return new
            {
                content = list.Select(n => new
                {
                    notification_id = n.Id,
                    developer_notification = false,
                    message = n.Message,
                    notification_type = n.Type,
                    data = n.Data,
                }).ToList(),
                last_notification_id = list.Count > 0 ? list[list.Count - 1].Id : last,
            };
        }

        object DeleteNotification(Call c)
        {
            int id = c.Int("notification_id");
            if (c.U.Notifications.RemoveAll(n => n.Id == id) == 0)
                throw new Fail(Server.NOT_FOUND, "No such notification: " + id);
            return true;
        }

        object SetLevel(Call c)
        {
            int level = c.Int("level");
            JObject data = S.Level(level);
            if (data == null)
                throw new Fail(Server.NOT_FOUND, "No such level: " + level);
            c.U.Level = level;
            c.U.Xp = (int)data["points_start_count"];
            return true;
        }

        // ---------- the plain .php endpoints (text, no envelope) ----------

        static string Plain(string s)
        {
            return (s ?? string.Empty).Replace(',', ' ').Replace('%', ' ');
        }

        public string Php(string file, IDictionary<string, string> fields)
        {
            string userid;
            fields.TryGetValue("userid", out userid);
            int id;
            User u = int.TryParse(userid, out id) ? S.FindUser(id) : null;
            switch (file)
            {
                case "GetLeaderboard.php":
                    return string.Join("%", S.Users.Values.OrderByDescending(x => x.Score).ThenBy(x => x.Id).Take(100)
                        .Select(x => x.Id + "," + x.Coins + "," + Plain(x.Name) + "," + x.Score));
                case "GetUserDataForUpdatingScore.php":
                    return u == null ? string.Empty : u.Level + "," + Plain(u.Name) + "," + u.Coins + "," + u.Sapphires;
                case "UpdateScoreInDataBase.php":
                    int score;
                    string text;
                    if (u == null || !fields.TryGetValue("score", out text) || !int.TryParse(text, out score))
                        return "0";
                    u.Score = score;
                    return "1";
                case "GetAcheivementData.php":
                    if (u == null)
                        return string.Empty;
                    Group g = S.GroupsOf(u).FirstOrDefault();
                    JObject barn = u.Map.Values.FirstOrDefault(m => (int?)m["type"] == 10);
                    return string.Join(",", Plain(u.Name), u.Level, u.Coins, u.Sapphires, g == null ? 0 : g.Members.Count,
                        barn == null ? 0 : (int?)barn["current_level"] ?? 1, u.ProductLevels.Values.Count(l => l >= 6));
                default:
                    return null;
            }
        }
    }
}
