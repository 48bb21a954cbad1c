using System;
using System.Collections.Generic;
using System.Linq;
using Model;
using Start;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The economy jobs as a player does them, from the start (CommandRunner) against the in-process
    /// server stand-in: taps on the map's buildings, the handlers the panels' buttons would call. A
    /// second player, where a job needs one, acts through the server stand-in's own calls.
    /// </summary>
    public class EconomyJobTests : GameTest
    {
        /// <summary>Frames until the condition holds (the server's answers come back over HTTP), at most 600.</summary>
        static void Until(Func<bool> condition)
        {
            Assert.True(Player.RunUntil(condition, 600), "the game did not get there");
        }

        // the new farm's buildings (stubs/GameServer/data/new_user.json), a cell inside each
        void TapMarketStall() { TapCell(-4, -1, 20); }
        void TapDealsBoard() { TapCell(-1, -2, 20); }
        void TapOrdersBoard() { TapCell(4, 3, 20); }

        /// <summary>The market: its first box opened, the raw items tab, the first barn item chosen (the sell panel's values then).</summary>
        UiMarketSellItemInfo OpenSellScreenOnFirstBox()
        {
            TapMarketStall();
            UiMyMarket market = ActiveOne<UiMyMarket>();
            Assert.NotNull(market);
            market.OnMarketBoxClicked(0);
            market.OnRawItemBtnClick();
            Player.Step();
            ActiveOne<UiMarketInventoryButton>().OnBtnClick();
            return ActiveOne<UiMarketSellItemInfo>();
        }

        static UiMarketBoxButton Box(int boxId)
        {
            return Active<UiMarketBoxButton>().Single(b => b.transform.parent.name == "Box" + boxId);
        }

        // ---------------------------------------------------------------- the jobs

        [Fact]
        public void MyMarketSellsABarnItemAndClaimsTheCoinsWhenAnotherPlayerBoughtIt()
        {
            GameServer.User user = BootAndLogInAsGuest();
            int wheat = user.Inventory[(int)eProductType.WHEAT];

            UiMarketSellItemInfo sell = OpenSellScreenOnFirstBox();
            Assert.Equal(eProductType.WHEAT, sell.item.type);
            // a price raised and lowered again for one unit is the unit price that a second unit takes
            sell.OnClickPlusDown((int)UiMarketSellItemInfo.IncrementType.cost);
            sell.OnClickPlusUp();
            sell.OnClickMinusDown((int)UiMarketSellItemInfo.IncrementType.cost);
            sell.OnClickMinusUp();
            sell.OnClickPlusDown((int)UiMarketSellItemInfo.IncrementType.quantity);
            sell.OnClickPlusUp();
            Assert.Equal(2, sell.currPrice);
            sell.OnClickPlusDown((int)UiMarketSellItemInfo.IncrementType.cost);
            sell.OnClickPlusUp();
            Assert.True(sell.IsFreeAdvertizementEnabled);
            sell.OnSellButtonClicked();
            Until(() => user.Boxes[0].MarketId > 0 && !Session.m_myPlayerDataAdapter.IsBusy);

            // listed on the server with the free advertisement, out of the barn, shown in its box
            GameServer.MarketBox box = user.Boxes[0];
            Assert.Equal((int)eProductType.WHEAT, box.ProductId);
            Assert.Equal(2, box.Count);
            Assert.Equal(3, box.Cost);
            Assert.Equal(1, box.Advertise);
            Assert.Equal(wheat - 2, user.Inventory[(int)eProductType.WHEAT]);
            Assert.Equal("2x", Box(0).CountTxt.text);
            Assert.True(Box(0).IsDeleteEnabled);

            // another player buys it; the market, opened again, shows it sold and claims the coins
            As(OtherPlayer("Buyer"), "market.itemPurchase", "user_market_id", box.MarketId.ToString());
            ActiveOne<UiMyMarket>().OnBackButtonClicked();
            Until(() => !Session.m_myPlayerDataAdapter.IsBusy);
            TapMarketStall();
            Assert.True(Box(0).IsEnableClaimRewards);
            int coins = user.Coins;
            ActiveOne<UiMyMarket>().OnMarketBoxClicked(0);
            Until(() => box.MarketId == -1 && !Session.m_myPlayerDataAdapter.IsBusy);
            Player.Run(30);

            Assert.Equal(coins + 3, user.Coins);
            Assert.Equal(-1, box.MarketId);
            Until(() => ActiveOne<UiUserHUDOptions>().m_coinCountTxt.text == (coins + 3).ToString());
            Assert.False(Box(0).IsEnableClaimRewards);
            Assert.Equal(eProductType.NONE, Session.m_myPlayerDataAdapter.GetMarketBox(0).productType);
        }

        [Fact]
        public void MyMarketListsABarnItemWithThePaidAdvertisementForItsSapphires()
        {
            GameServer.User user = BootAndLogInAsGuest();
            int sapphires = user.Sapphires;
            UiMarketSellItemInfo sell = OpenSellScreenOnFirstBox();
            Assert.True(sell.IsFreeAdvertizementEnabled);

            // the paid toggle switched on; its handler switches the free one off
            Assert.True(m_runner.Call("m_paidAdvertizeToggleButton", "set_isOn", "true"));
            Assert.True(m_runner.Call("UiMarketSellItemInfo", "OnPaidAdvertizementClicked"));
            Assert.False(sell.IsFreeAdvertizementEnabled);
            Assert.True(m_runner.Call("UiMarketSellItemInfo", "OnSellButtonClicked"));
            Until(() => user.Boxes[0].MarketId > 0 && !Session.m_myPlayerDataAdapter.IsBusy);

            // listed with the paid advertisement (2), for its 2 sapphires
            Assert.Equal(2, user.Boxes[0].Advertise);
            Assert.Equal(sapphires - 2, user.Sapphires);
        }

        [Fact]
        public void DealsBoardListsAnAdvertisedItemAndBuysItOnTheSellersFarm()
        {
            GameServer.User sellerUser = OtherPlayer("Seller");
            As(sellerUser, "market.itemSale", "product_id", ((int)eProductType.TOMATO).ToString(), "box_id", "0", "cost", "4", "count", "2", "advertise", "1");
            GameServer.User user = BootAndLogInAsGuest();
            int coins = user.Coins;
            int tomatoes = user.Inventory[(int)eProductType.TOMATO];

            TapDealsBoard();
            UiDealBoard board = ActiveOne<UiDealBoard>();
            Assert.NotNull(board);
            UiDealPostButton post = Active<UiDealPostButton>().Single();
            Assert.Equal(sellerUser.Name, post.userName.text);
            Assert.Equal("x2", post.quantity.text);
            Assert.Equal("1 / 1", board.pagesText.text);

            // the post visits the seller's farm, with the seller's market open; its box is bought there
            // the sessions of this farm and the seller's are left behind on the way
            TestEnv.NotFinalized(Session.userSession);
            post.OnBtnClick();
            Assert.True(Player.RunUntil(() => IsFarmLoaded() && !Session.IsThisMe() && ActiveOne<UiMyMarket>() != null, 3000));
            TestEnv.NotFinalized(Session.userSession);
            Assert.NotNull(ActiveOne<UiGuestHUDOptions>());
            Assert.True(Box(0).IsEnablePurchase);
            ActiveOne<UiMyMarket>().OnMarketBoxClicked(0);
            // the box shows sold once the purchase's answers are all in
            Until(() => Box(0).soldGrp.activeSelf);

            Assert.Equal(GameServer.State.CONTENT_SOLD, sellerUser.Boxes[0].Status);
            Assert.Equal(coins - 4, user.Coins);
            Assert.Equal(tomatoes + 2, user.Inventory[(int)eProductType.TOMATO]);

            // back home, the barn holds them
            ActiveOne<UiGuestHUDOptions>().OnBackBtnClicked();
            Assert.True(Player.RunUntil(() => IsFarmLoaded() && Session.IsThisMe(), 3000));
            Until(() => Session.m_myPlayerDataAdapter.GetInventoryItemQuantity(eProductType.TOMATO) == tomatoes + 2);
            Assert.Equal(tomatoes + 2, user.Inventory[(int)eProductType.TOMATO]);
        }

        [Fact]
        public void OrderBoardShipsAnOrderAndTheTruckBringsBackTheRewards()
        {
            m_server.State.Constants["TRUCK_DELIVERY_TIME"] = 5;
            // a barn that can fill any raw-items order of the first level
            GameServer.User account = GuestAccount();
            foreach (int product in new[] { 1, 2, 3, 50, 51, 251, 252 })
            {
                account.Inventory[product] = 3;
            }
            GameServer.User user = BootAndLogInAsGuest();
            FVTruck truck = Session.userSession.truck;

            TapOrdersBoard();
            UiOrderBoard board = ActiveOne<UiOrderBoard>();
            Assert.NotNull(board);
            // the first raw-items order the barn can fill
            GameServer.Order order = user.Orders.Where(o => o.Type == 1).OrderBy(o => o.Box)
                .First(o => o.Products.All(p => user.Inventory.ContainsKey(p[0]) && user.Inventory[p[0]] >= p[1]));
            int index = user.Orders.Where(o => o.Type == 1).OrderBy(o => o.Box).ToList().IndexOf(order);
            Dictionary<int, int> before = order.Products.ToDictionary(p => p[0], p => user.Inventory[p[0]]);
            Active<UiOrderProduct>()[index].OnLoadClick();
            Player.Run(30);
            UiNormalPopup lastSeed = Active<UiNormalPopup>().FirstOrDefault(p => p.messageTxt.text.Contains("last seed"));
            if (lastSeed != null)
            {
                lastSeed.OnYesClicked();
            }
            Assert.Equal("UnLoad", Active<UiOrderProduct>()[index].LoadTxt.text);
            board.OnShipButtonClicked();
            Until(() => PlayerPrefs.GetInt("TruckState") == (int)FVTruck.eState.GONE);

            // the order is done on the server, the goods left the barn, the truck drives off
            Assert.DoesNotContain(order, user.Orders);
            Assert.All(order.Products, p => Assert.Equal(before[p[0]] - p[1], user.Inventory[p[0]]));
            Assert.True(user.OrderRewards);
            Assert.False(truck.IsTruckReadyToDeliver());
            Assert.Equal((int)FVTruck.eState.GONE, PlayerPrefs.GetInt("TruckState"));

            // it comes back after the delivery time with the rewards; a tap on it collects them
            Assert.True(Player.RunUntil(() => PlayerPrefs.GetInt("TruckState") == (int)FVTruck.eState.WAITING_FOR_REWARDS_TO_BE_COLLECTED, 3000));
            int coins = user.Coins;
            Vector3 onScreen = Camera.main.WorldToScreenPoint(GameObject.Find("Truck/Collider").transform.position);
            // a refused collection keeps the truck waiting with its rewards, for the next tap
            string token = user.Token;
            user.Token = "refused";
            m_runner.Tap(onScreen.x, onScreen.y);
            Until(() => !Session.m_myPlayerDataAdapter.IsBusy);
            Assert.Equal((int)FVTruck.eState.WAITING_FOR_REWARDS_TO_BE_COLLECTED, PlayerPrefs.GetInt("TruckState"));
            user.Token = token;
            m_runner.Tap(onScreen.x, onScreen.y);
            Until(() => PlayerPrefs.GetInt("TruckState") == (int)FVTruck.eState.WAITING_FOR_SHIPMENT);

            Assert.Equal(coins + order.Currency, user.Coins);
            Assert.False(user.OrderRewards);
            Assert.Contains("Rewards Collected", CommandRunner.Screen());
        }

        [Fact]
        public void GreedyAdsTruckDrivesByStopsToHonkAndWaitsAgain()
        {
            BootAndLogInAsGuest();
            Assert.Equal((int)FVGreedyAdsTruck.eState.WAITING, PlayerPrefs.GetInt("AdTruckState"));

            // it sets off after its random wait of 60 to 120 seconds
            Assert.True(Player.RunUntil(() => PlayerPrefs.GetInt("AdTruckState") == (int)FVGreedyAdsTruck.eState.MOVING, 121 * 30));
            float setOff = Time.time;

            // the drive (FVOrdersSettings: 20 seconds) with its one 5 second stop to honk, then it waits again
            Assert.True(Player.RunUntil(() => PlayerPrefs.GetInt("AdTruckState") == (int)FVGreedyAdsTruck.eState.WAITING, 30 * 30));
            Assert.InRange(Time.time - setOff, 24.9f, 25.5f);
        }

        [Fact]
        public void InAppPurchaseListsThePacksAndGrantsOnlyAPaidOne()
        {
            GameServer.User user = BootAndLogInAsGuest();
            int sapphires = user.Sapphires;

            Assert.True(m_runner.Call("UiUserHUDOptions", "OnInAppButtonClicked", "true"));
            List<UiInAppGemButton> packs = Active<UiInAppGemButton>();
            Assert.Equal(new[] { "10", "55", "120", "260" }, packs.Select(p => p.count.text));
            Assert.Equal("Pouch of sapphires", packs[1].title.text);
            Player.Run(3);

            // a purchase the test has not approved answers unpaid
            bool failed = false;
            packs[0].iapButton.onPurchaseFailed.AddListener((product, reason) => failed = true);
            packs[0].iapButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Player.Run(60);
            Assert.True(failed);
            // what runs once a purchase is paid is no press of its own
            Assert.False(m_runner.Call(packs[0].name, "OnClickBuy"));
            Assert.False(m_runner.Call("UiInAppController", "OnPurchaseSapphiresClicked", "null"));
            Player.Run(60);
            Assert.Equal(sapphires, user.Sapphires);
            Assert.Equal(sapphires.ToString(), ActiveOne<UiUserHUDOptions>().m_saphiresCountTxt.text);

            IAPButton.IAPButtonStoreManager.ApproveNextPurchaseForTest(packs[1].iapButton.productId);
            Player.Run(3);
            packs[1].iapButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Until(() => user.Sapphires != sapphires && !Session.m_myPlayerDataAdapter.IsBusy);

            Assert.Equal(sapphires + 55, user.Sapphires);
            Until(() => ActiveOne<UiUserHUDOptions>().m_saphiresCountTxt.text == (sapphires + 55).ToString());
        }

        [Fact]
        public void RewardedVideoIsWatchedAndPaysThenWaitsOutItsCooldown()
        {
            GameServer.User user = BootAndLogInAsGuest();
            int sapphires = user.Sapphires;

            Assert.True(m_runner.Call("UiUserHUDOptions", "OnrewardedButtonClicked"));
            rewardedPanelController panel = ActiveOne<rewardedPanelController>();
            Assert.NotNull(panel);
            Player.Run(2);
            Assert.True(panel.watch_ad_button.interactable);
            Assert.Equal("Unity", ActiveOne<adcompanyscr>().txt.text);
            // the ad is watched two seconds before midnight: its cooldown ends on the next day
            FVApplication.instance.m_serviceCallManager.serverTime.SetServerTime(QServerTime.GetUTC.Date.AddDays(1).AddSeconds(-2));
            panel.showad();
            Until(() => user.Sapphires != sapphires && !Session.m_myPlayerDataAdapter.IsBusy);
            Player.Step();

            // the first view pays sapphires; the button waits out the 10 seconds and the next network is up
            Assert.Equal(sapphires + 2, user.Sapphires);
            Assert.False(panel.watch_ad_button.interactable);
            Assert.Equal("applovin", ActiveOne<adcompanyscr>().txt.text);
            Assert.StartsWith("00:00:0", ActiveOne<watchadtimer>().t_text.text);
            panel.showad();
            Assert.Equal(1, PlayerPrefs.GetInt("advcnt"));
            Player.Run(10 * 30);
            Assert.True(panel.watch_ad_button.interactable);
        }

        [Fact]
        public void TheRewardedPanelsAdColonyTurnPays()
        {
            GameServer.User user = BootAndLogInAsGuest();
            int sapphires = user.Sapphires;
            // the rotation's fifth turn
            PlayerPrefs.SetInt("advcnt", 4);

            Assert.True(m_runner.Call("UiUserHUDOptions", "OnrewardedButtonClicked"));
            Player.Run(2);
            Assert.True(m_runner.Call("rewardedPanelController", "showad"));
            Until(() => user.Sapphires == sapphires + 2 && !Session.m_myPlayerDataAdapter.IsBusy);
            Assert.Equal(0, PlayerPrefs.GetInt("advcnt"));
        }

        [Fact]
        public void ARewardedViewAfterACoinPackKeepsItsSapphires()
        {
            GameServer.User user = BootAndLogInAsGuest();
            int sapphires = user.Sapphires;
            // the first listed pack: 100 coins for 2 sapphires
            Assert.True(m_runner.Call("UiUserHUDOptions", "OnInAppButtonClicked", "false"));
            Assert.True(m_runner.Call("UiInAppCoinButton", "OnClickBuy"));
            Player.Run(15); // the popup takes taps after a quarter second
            Assert.True(m_runner.Call("UiNormalPopup", "OnYesClicked"));
            Until(() => user.Sapphires == sapphires - 2 && !Session.m_myPlayerDataAdapter.IsBusy);

            Assert.True(m_runner.Call("UiInAppController", "OnBackButtonClicked"));
            Player.Run(30);
            Assert.True(m_runner.Call("UiUserHUDOptions", "OnrewardedButtonClicked"));
            Player.Run(2);
            Assert.True(m_runner.Call("rewardedPanelController", "showad"));
            Until(() => user.Sapphires == sapphires && !Session.m_myPlayerDataAdapter.IsBusy);
            Player.Run(60);
            Assert.Equal(sapphires, user.Sapphires);
            Assert.Equal(sapphires.ToString(), ActiveOne<UiUserHUDOptions>().m_saphiresCountTxt.text);
        }

        // ---------------------------------------------------------------- the rules they rest on

        [Fact]
        public void MarketBoxesFollowTheMarketLevelAndTheSellCountStopsAtTheBarns()
        {
            GameServer.User user = BootAndLogInAsGuest();
            int wheat = user.Inventory[(int)eProductType.WHEAT];

            UiMarketSellItemInfo sell = OpenSellScreenOnFirstBox();
            // market level 1: box 0 open, box 1 the next to buy (for sapphires), the rest locked
            Assert.False(Box(0).isLocked);
            Assert.True(Box(1).CanBeUpgraded);
            Assert.Equal("10", Box(1).upgradeCostText.text);
            Assert.True(Box(2).isLocked);

            for (int i = 0; i < wheat + 3; i++)
            {
                sell.OnClickPlusDown((int)UiMarketSellItemInfo.IncrementType.quantity);
                sell.OnClickPlusUp();
            }
            Assert.Equal(wheat, sell.currQty);

            // nothing chosen: the sell button sends nothing
            sell.Reset();
            sell.OnSellButtonClicked();
            Player.Run(30);
            Assert.Equal(-1, user.Boxes[0].MarketId);
        }

        [Fact]
        public void AnUnsoldMarketItemIsDeletedBackIntoTheBarn()
        {
            GameServer.User user = BootAndLogInAsGuest();
            int wheat = user.Inventory[(int)eProductType.WHEAT];
            OpenSellScreenOnFirstBox().OnSellButtonClicked();
            Until(() => user.Boxes[0].MarketId > 0 && !Session.m_myPlayerDataAdapter.IsBusy);
            Assert.Equal(wheat - 1, user.Inventory[(int)eProductType.WHEAT]);
            // closed (which loads the market again) and opened
            ActiveOne<UiMyMarket>().OnBackButtonClicked();
            Until(() => !Session.m_myPlayerDataAdapter.IsBusy);
            TapMarketStall();

            ActiveOne<UiMyMarket>().OnMarketBoxClicked(0);
            Player.Run(30);
            Active<UiNormalPopup>().Single(p => p.messageTxt.text == "Do you want to Restore?").OnYesClicked();
            Until(() => user.Boxes[0].MarketId == -1 && !Session.m_myPlayerDataAdapter.IsBusy);

            Assert.Equal(-1, user.Boxes[0].MarketId);
            Assert.Equal(wheat, user.Inventory[(int)eProductType.WHEAT]);
            Assert.Equal(wheat, Session.m_myPlayerDataAdapter.GetInventoryItemQuantity(eProductType.WHEAT));
            Assert.False(Box(0).IsDeleteEnabled);
        }

        [Fact]
        public void AnOrderTheBarnLacksIsNotLoadedAndAnEmptyTruckIsNotSent()
        {
            GameServer.User user = BootAndLogInAsGuest();
            TapOrdersBoard();
            List<GameServer.Order> orders = user.Orders.Where(o => o.Type == 1).OrderBy(o => o.Box).ToList();
            int lacking = orders.FindIndex(o => o.Products.Any(p => !user.Inventory.ContainsKey(p[0]) || user.Inventory[p[0]] < p[1]));
            Assert.True(lacking >= 0);

            Active<UiOrderProduct>()[lacking].OnLoadClick();
            Player.Step();
            Assert.Contains("Not enough products in Barn", CommandRunner.Screen());
            Assert.Equal("Load", Active<UiOrderProduct>()[lacking].LoadTxt.text);

            ActiveOne<UiOrderBoard>().OnShipButtonClicked();
            Player.Step();
            Assert.Contains("Truck is empty", CommandRunner.Screen());
            Assert.Equal(orders.Count, user.Orders.Count(o => o.Type == 1));
            Assert.Equal((int)FVTruck.eState.WAITING_FOR_SHIPMENT, PlayerPrefs.GetInt("TruckState"));
        }

        [Fact]
        public void DealsBoardKeepsItsListUntilTheRefreshTimeRunsOut()
        {
            BootAndLogInAsGuest();
            TapDealsBoard();
            UiDealBoard board = ActiveOne<UiDealBoard>();
            Assert.Empty(Active<UiDealPostButton>());
            Assert.Equal("0 / 0", board.pagesText.text);

            As(OtherPlayer("Seller"), "market.itemSale", "product_id", ((int)eProductType.WHEAT).ToString(), "box_id", "0", "cost", "2", "count", "1", "advertise", "1");
            // opened again within the refresh time: the saved list, no new one
            board.OnBackButtonClicked();
            Player.Step();
            TapDealsBoard();
            Assert.Empty(Active<UiDealPostButton>());

            // the board's countdown (the refresh time and 2 seconds) runs out: it loads the list again by itself
            Player.Run((FVConstants.DEALS_REFRESH_TIME + 3) * 30);
            Assert.Single(Active<UiDealPostButton>());
            Assert.Equal("1 / 1", board.pagesText.text);
        }
    }
}
