using System;
using System.Linq;
using Model;
using Newtonsoft.Json.Linq;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The farm jobs as a player does them, from the start (CommandRunner) against the in-process
    /// server stand-in: the HUD's and panels' handlers a button would call, touches on the map.
    /// </summary>
    public class FarmJobTests : GameTest
    {
        /// <summary>
        /// A guest on the farm: a new one, or one that has played the first level's tutorial
        /// through (its account kept on the server, found by the device).
        /// </summary>
        GameServer.User BootToTheFarm(bool tutorialDone = false, Action<GameServer.User> account = null)
        {
            if (tutorialDone || account != null)
            {
                GameServer.User returning = GuestAccount();
                returning.Prefs["TutorialCompletedForLevel_1"] = "1";
                if (account != null)
                {
                    account(returning);
                }
            }
            GameServer.User user = BootAndLogInAsGuest();
            // the camera glides down onto the farm
            Player.Run(120);
            return user;
        }

        /// <summary>A returning player is asked the day's quiz first: its close button, and the HUD coming back.</summary>
        void CloseTheDaysQuiz()
        {
            m_runner.Call("UiQuizPanel", "OnCloseClick");
            Player.Run(30);
        }

        /// <summary>Lets game time pass in half-second frames (a long wait, run fast), then goes back to the usual frames.</summary>
        static void Pass(float seconds)
        {
            float frame = Player.DeltaTime;
            Player.DeltaTime = 0.5f;
            try
            {
                Player.Run(Mathf.CeilToInt(seconds / Player.DeltaTime));
            }
            finally
            {
                Player.DeltaTime = frame;
            }
        }

        /// <summary>
        /// The shop's HUD button, the tab, then a finger held on the item (its pointer-down
        /// handler) until the shop lets go of it, dragged onto the cell and lifted there: the
        /// placement popup comes up.
        /// </summary>
        UiUnitPlacementConfirmationPopup BuyAndDrag(ePlacableUnitClassificationInStore tab, ePlacableUnitType type, int col, int row)
        {
            Assert.True(m_runner.Call("UiUserHUDOptions", "OnShopButtonClicked"));
            Active<UiShopTabButton>().First(t => t.buttonType == tab).OnTabClick();
            Player.Step();
            UiShopItem item = Active<UiShopItem>().First(i => i.IsInited && i.itemType == type);

            HoldAndDragOver(item.OnItemImageClick, new IntVector2(col, row));
            return Find<UiUnitPlacementConfirmationPopup>();
        }

        static FVPlacedUnitData UnitAt(int col, int row)
        {
            return Session.userSession.PlayerData.m_playerData.m_allPlacedUnits.First(u => u.gridPosition == new IntVector2(col, row));
        }

        /// <summary>The seed's item in the farm menu that a tap on an empty field opens.</summary>
        void PlantWheat(params IntVector2[] fields)
        {
            TapCell(fields[0].x, fields[0].y);
            UiOptions_SoilDragAndDropItem seed = Active<UiOptions_SoilDragAndDropItem>().First(s => s.name.text == "Wheat");
            HoldAndDragOver(seed.OnClickDown, fields);
        }

        /// <summary>A built unit on the account's map (inside the parent unit when one is given); its id.</summary>
        static int Owns(GameServer.User user, ePlacableUnitType type, int col, int row, int parentId = 0)
        {
            int id = 5000 + user.Map.Count;
            user.Map[id] = new JObject { ["user_placeable_unit_id"] = id, ["parent_placeable_unit_id"] = parentId, ["type"] = (int)type, ["state"] = (int)ePlacableUnitState.IDLE, ["x_position"] = col, ["y_position"] = row, ["current_level"] = 1 };
            return id;
        }

        /// <summary>
        /// A tap on the building opens its menu with its first product picked; the ingredients
        /// button is dragged onto the building.
        /// </summary>
        void QueueFirstProduct(int col, int row)
        {
            TapCell(col, row);
            Options.UiBuildingsOptionsMenu menu = Active<Options.UiBuildingsOptionsMenu>().Single();
            HoldAndDragOver(menu.OnIngredientsClickDown, new IntVector2(col, row));
        }

        static JObject SavedUnitAt(GameServer.User user, ePlacableUnitType type, int col, int row)
        {
            return user.Map.Values.FirstOrDefault(u => (int)u["type"] == (int)type && (int)u["x_position"] == col && (int)u["y_position"] == row);
        }

        [Fact]
        public void CropsGrowThroughTheirStagesAndTheScytheHarvestsThemIntoTheBarnWithTheirXp()
        {
            GameServer.User user = BootToTheFarm();
            int wheat = user.Inventory[(int)eProductType.WHEAT];

            PlantWheat(new IntVector2(2, -2), new IntVector2(3, -2));
            // a seed dropped on a field: its icon falls
            Assert.NotEmpty(Active<UiDropIcon>());
            Assert.Equal(ePlacableUnitState.BUSY, UnitAt(2, -2).state);
            Assert.Equal(ePlacableUnitState.BUSY, UnitAt(3, -2).state);
            Assert.True(Player.RunUntil(() => user.Inventory[(int)eProductType.WHEAT] == wheat - 2, 300), "the seeds taken were not saved");

            // wheat grows 20 s a stage, three stages
            Pass(25);
            Assert.Equal(2, Player.SceneObjects().Count(g => g.activeInHierarchy && g.name == "Stage2"));
            Pass(40);
            Assert.Equal(ePlacableUnitState.READY_TO_COLLECT, UnitAt(2, -2).state);

            TapCell(2, -2);
            Assert.True(Active<Options.UiFarmOptionsMenu>().Single().m_scytheBtn.activeInHierarchy);
            Scythe(new IntVector2(2, -2), new IntVector2(3, -2));
            // (the menu plays the collect effects, and so does the field it collects)
            Assert.NotEmpty(Active<UiProductVFX>());
            Assert.All(Active<UiProductVFX>(), product => Assert.Equal("Wheat +2", product.nameTxt.text + " " + product.valueTxt.text));
            Assert.Contains(Active<UiVisualFeedback>(), v => v.xpIcon.activeSelf && v.valueTxt.text == "+2");
            Player.Run(60);

            Assert.Equal(ePlacableUnitState.IDLE, UnitAt(2, -2).state);
            Assert.Equal(ePlacableUnitState.IDLE, UnitAt(3, -2).state);
            Assert.Equal(wheat - 2 + 2 * 2, Session.m_myPlayerDataAdapter.GetProductCountInInventory(eProductType.WHEAT));
            Assert.True(Player.RunUntil(() => user.Inventory[(int)eProductType.WHEAT] == wheat - 2 + 2 * 2, 600), "the harvest was not saved");
            // the products flew to the barn and went back to the pool
            Assert.Empty(Active<UiProductVFX>());
        }

        [Fact]
        public void AGrowingCropCompletesInstantlyForItsSapphireCost()
        {
            // (the tutorial lets no sapphires be spent)
            GameServer.User user = BootToTheFarm(true);
            int sapphires = user.Sapphires;
            PlantWheat(new IntVector2(2, -2));
            Player.Run(30 * 30);

            // the field's panel is still open from the planting
            Assert.Single(Active<Options.UiOptionMenuController>());
            FVUnitOnMap field = Session.userSession.PlacedUnitManager.FindUnits(ePlacableUnitClassificationInStore.FARM, ePlacableUnitType.SOIL).First(u => u.GetGridPosition() == new IntVector2(2, -2));
            int cost = field.GetInstantProductCompletionCost();
            // half of wheat's 60 s is left: half its sapphire cost, rounded up
            Assert.Equal(Mathf.CeilToInt((int)m_server.State.ProductById[(int)eProductType.WHEAT]["cost_of_completion_in_sapphires"] * 0.5f), cost);
            // the progress bar's sapphire button, tapped twice to confirm
            Assert.True(m_runner.Call("UiOptionMenuController", "OnSapphiresButtonClicked"));
            Assert.True(m_runner.Call("UiOptionMenuController", "OnSapphiresButtonClicked"));
            Player.RunUntil(() => UnitAt(2, -2).state == ePlacableUnitState.READY_TO_COLLECT, 300);

            Assert.Equal("", string.Join("\n", Player.Errors.Where(e => !e.StartsWith("ASSERT"))));
            Assert.Equal(ePlacableUnitState.READY_TO_COLLECT, UnitAt(2, -2).state);
            Assert.Equal(sapphires - cost, user.Sapphires);
        }

        [Fact]
        public void ABuildingProducesFromTheBarnsIngredientsAndTheProductIsCollected()
        {
            GameServer.User user = BootToTheFarm(account: u =>
            {
                Owns(u, ePlacableUnitType.BAKERY, -4, -5);
                u.Inventory[(int)eProductType.WHEAT_FLOUR] = 2;
            });

            QueueFirstProduct(-4, -5);
            FVPlacedUnitData bakery = UnitAt(-4, -5);
            Assert.Equal(new[] { eProductType.BREAD }, bakery.queueItems.ToArray());
            Assert.Equal(0, Session.m_myPlayerDataAdapter.GetProductCountInInventory(eProductType.WHEAT_FLOUR));

            // bread bakes 60 s
            Pass(65);
            Assert.Empty(bakery.queueItems);
            Assert.Equal(new[] { eProductType.BREAD }, bakery.completedItems.ToArray());
            // the menu's close button, then a tap on the bakery collects
            Assert.True(m_runner.Call("UiBuildingsOptionsMenu", "OnCloseBtnClick"));
            TapCell(-4, -5);
            Player.Run(90);

            Assert.Equal(1, Session.m_myPlayerDataAdapter.GetProductCountInInventory(eProductType.BREAD));
            Assert.True(Player.RunUntil(() => user.Inventory.ContainsKey((int)eProductType.BREAD) && user.Inventory[(int)eProductType.BREAD] == 1, 600), "the bread was not saved");
            // the bread's icon over the bakery went with it
            Assert.Empty(Active<UiProductCompletedHoverFeedback>());
        }

        [Fact]
        public void ABuildingRefusesAProductWhoseIngredientsAreNotInTheBarn()
        {
            GameServer.User user = BootToTheFarm(account: u =>
            {
                Owns(u, ePlacableUnitType.BAKERY, -4, -5);
                u.Inventory[(int)eProductType.WHEAT_FLOUR] = 1;
            });

            QueueFirstProduct(-4, -5);

            Assert.Empty(UnitAt(-4, -5).queueItems);
            Assert.Equal(1, Session.m_myPlayerDataAdapter.GetProductCountInInventory(eProductType.WHEAT_FLOUR));
            Assert.Equal("Insufficient ingredients", Find<UiHeadsUpMessage>().messageTxt.text);
        }

        [Fact]
        public void TheBarnShowsItsStockAndUpgradesToMoreRoomForCoins()
        {
            GameServer.User user = BootToTheFarm(true);
            int coins = user.Coins;
            int stored = user.Inventory.Values.Sum();

            TapCell(-5, 2);
            Player.Run(15);
            UiBarnUI barn = Active<UiBarnUI>().Single();
            Assert.Equal(stored.ToString(), barn.m_currentCount.text);
            Assert.Equal("50", barn.m_maxCount.text);
            Assert.Equal(user.Inventory.Count(i => i.Value > 0), Active<UiBarnSlotButton>().Count);
            int shown = int.Parse(barn.transform.Find("UpgradeForCoins/Cost").GetComponent<UnityEngine.UI.Text>().text);

            Assert.True(m_runner.Call("UiBarnUI", "OnUpgradeWithGoldButtonClicked"));
            Player.Run(15);
            Assert.True(m_runner.Call("UiNormalPopup", "OnYesClicked"));
            Player.Run(60);

            // the barn's level-2 room, for the coin price the panel showed
            Assert.Equal(75, Session.userSession.GetBarnCapacity());
            Assert.Equal(coins - shown, user.Coins);
            Assert.Equal(2, (int)user.Map.Values.First(u => (int)u["type"] == (int)ePlacableUnitType.BARN)["current_level"]);
        }

        [Fact]
        public void AFullBarnKeepsTheCropOnTheFieldAndSaysSo()
        {
            GameServer.User user = BootToTheFarm(account: u => u.Inventory[(int)eProductType.WHEAT] = 49);
            PlantWheat(new IntVector2(2, -2));
            Pass(65);

            TapCell(2, -2);
            Scythe(new IntVector2(2, -2));

            Assert.Equal(new[] { eProductType.WHEAT }, UnitAt(2, -2).completedItems.ToArray());
            Assert.Contains("Barn is full", CommandRunner.Screen());
        }

        /// <summary>The scythe's pointer-down (an EventTrigger entry in the prefab) starts its drag over the fields.</summary>
        static void Scythe(params IntVector2[] fields)
        {
            HoldAndDragOver(Trigger(Active<Options.UiFarmOptionsMenu>().Single(), "OnSytheClickDown"), fields);
        }

        /// <summary>The field at the cell with a ripe crop on it.</summary>
        static void RipeOn(GameServer.User user, eProductType crop, int col, int row)
        {
            JObject field = user.Map.Values.First(u => (int)u["x_position"] == col && (int)u["y_position"] == row);
            field["state"] = (int)ePlacableUnitState.READY_TO_COLLECT;
            field["completed_item_type"] = new JArray((int)crop);
        }

        [Fact]
        public void XpFromAHarvestReachesTheNextLevelAndThePopupShowsWhatItUnlocks()
        {
            GameServer.User user = BootToTheFarm(account: u =>
            {
                u.Xp = 29;
                RipeOn(u, eProductType.WHEAT, 2, -2);
            });
            PlayerPrefs.SetInt("intad", 0);
            CloseTheDaysQuiz();

            TapCell(2, -2);
            Scythe(new IntVector2(2, -2));
            // the HUD shows a new level ten seconds after it came
            Pass(12);

            Assert.Equal(2, user.Level);
            Assert.Equal("2", Find<UiUserHUDOptions>().m_levelNumberTxt.text);
            UiLevelUpPopup popup = Find<UiLevelUpPopup>();
            Assert.NotNull(popup);
            Assert.Equal("2", popup.levelTxt.text);
            // level 2's unlocks and rewards, by name
            Assert.Contains(Session.GetPlacableUnit(ePlacableUnitType.DAIRY).Name, popup.unlockedItemParent.GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text));
            Assert.Equal(2, popup.rewardItemParent.childCount);
            // the level-up ad rotation moved on to its next network
            Assert.Equal(1, PlayerPrefs.GetInt("intad"));
        }

        [Fact]
        public void ALockedRegionIsBoughtAndTheShopsFieldIsPlacedOnIt()
        {
            GameServer.User user = BootToTheFarm(account: u =>
            {
                u.Level = 2;
                u.Xp = 30;
                u.Coins = 1000;
            });
            CloseTheDaysQuiz();

            // region 2 (the north strip) is for sale from level 2: a tap shows it, a second buys
            TapCell(0, 7);
            TapCell(0, 7);
            Player.Run(15);
            Assert.Contains("You can purchase this region for 500 coins", CommandRunner.Screen());
            Assert.True(m_runner.Call("UiNormalPopup", "OnYesClicked"));
            Player.Run(60);
            Assert.Contains(2, user.Regions);
            Assert.Equal(500, user.Coins);

            Assert.True(Session.GridSettings.GetGridUnit(new IntVector2(0, 7)).IsAccessible);
            UiUnitPlacementConfirmationPopup popup = BuyAndDrag(ePlacableUnitClassificationInStore.FARM, ePlacableUnitType.SOIL, 0, 7);
            Assert.NotNull(popup);
            popup.OnClickOk();
            Player.Run(60);
            Assert.NotNull(SavedUnitAt(user, ePlacableUnitType.SOIL, 0, 7));
            Assert.True(user.Coins < 500);
            // the HUD counts the coins down a few seconds after they changed
            Player.Run(420);
            Assert.Equal(user.Coins.ToString(), Find<UiUserHUDOptions>().m_coinCountTxt.text);
        }

        [Fact]
        public void NothingIsPlacedOnAnOccupiedCellOrOnLandNotBought()
        {
            GameServer.User user = BootToTheFarm();
            int units = user.Map.Count;
            int coins = user.Coins;

            // (4,3) is under the orders board; (0,7) is in region 2, not bought
            foreach (IntVector2 cell in new[] { new IntVector2(4, 3), new IntVector2(0, 7) })
            {
                UiUnitPlacementConfirmationPopup popup = BuyAndDrag(ePlacableUnitClassificationInStore.FARM, ePlacableUnitType.SOIL, cell.x, cell.y);
                Assert.True(popup != null, "no placement popup for " + cell);
                popup.OnClickOk();
                Player.Run(60);
                // the shop came back after the placement: a tap beside its panel closes it, and the HUD comes back
                Assert.True(m_runner.Call("UiShopController", "OnScreenClicked"));
                Player.Run(30);
            }

            Assert.Equal(units, user.Map.Count);
            Assert.Equal(coins, user.Coins);
            Assert.Null(SavedUnitAt(user, ePlacableUnitType.SOIL, 0, 7));
        }

        [Fact]
        public void AnAnimalIsFedProducesAndItsProductIsCollected()
        {
            GameServer.User user = BootToTheFarm(account: u =>
            {
                // cow's milk comes with level 2
                u.Level = 2;
                u.Xp = 30;
                int shed = Owns(u, ePlacableUnitType.COWSHED, -4, -5);
                // in the shed's bottom-right stall
                Owns(u, ePlacableUnitType.JERSEY_COW, -2, -5, shed);
                u.Inventory[(int)eProductType.FEED_1] = 1;
            });
            CloseTheDaysQuiz();
            FVPlacedUnitData cow = Session.userSession.PlayerData.m_playerData.m_allPlacedUnits.Single(u => u.type == ePlacableUnitType.JERSEY_COW);

            TapCell(-2, -5);
            Options.UiAnimalOptionsMenu menu = Active<Options.UiAnimalOptionsMenu>().Single();
            HoldAndDragOver(Trigger(menu, "OnIngredientsClickDown"), new IntVector2(-2, -5));
            Assert.Equal(new[] { eProductType.COW_MILK }, cow.queueItems.ToArray());
            Assert.Equal(0, Session.m_myPlayerDataAdapter.GetProductCountInInventory(eProductType.FEED_1));

            // milk takes 60 s
            Pass(65);
            Assert.Equal(new[] { eProductType.COW_MILK }, cow.completedItems.ToArray());
            HoldAndDragOver(Trigger(Active<Options.UiAnimalOptionsMenu>().Single(), "OnSytheClickDown"), new IntVector2(-2, -5));
            Player.Run(30);

            Assert.Empty(cow.completedItems);
            Assert.True(Session.m_myPlayerDataAdapter.GetProductCountInInventory(eProductType.COW_MILK) > 0);
        }

        [Fact]
        public void AHorseWalksAPathOverFreeCellsOfTheFarm()
        {
            BootToTheFarm(account: u =>
            {
                int id = Owns(u, ePlacableUnitType.HORSE, 0, -4);
                u.Map[id]["x_secondary_position"] = 0;
                u.Map[id]["y_secondary_position"] = -4;
            });
            FVUnitOnMap horse = Session.userSession.PlacedUnitManager.FindUnits(ePlacableUnitClassificationInStore.ANIMAL, ePlacableUnitType.HORSE).Single();
            // it stands 15 s, then walks to a random free cell: (4,-3) for the stand-in's seed
            Player.Run(30 * 40);

            IntVector2 now = horse.GetSecondaryGridPosition();
            Assert.Equal(new IntVector2(4, -3), now);
            Assert.Equal(new Vector3(4, 0, -3), horse.GetGlobalPosition());
            Assert.True(Session.GridSettings.GetGridUnit(now).IsAccessible);
            Assert.Equal("SFX_HORSE_WALKING", horse.GetGameObject().GetComponentInChildren<AudioSource>().clip.name);
        }

        [Fact]
        public void ARipeTreeIsHarvestedIntoTheBarn()
        {
            GameServer.User user = BootToTheFarm(account: u =>
            {
                Owns(u, ePlacableUnitType.ORANGE_TREE, 0, -4);
                RipeOn(u, eProductType.ORANGE, 0, -4);
            });
            CloseTheDaysQuiz();
            Assert.Equal(0, Session.m_myPlayerDataAdapter.GetProductCountInInventory(eProductType.ORANGE));

            TapCell(0, -4);
            Player.Run(30);

            Assert.Empty(UnitAt(0, -4).completedItems);
            Assert.True(Session.m_myPlayerDataAdapter.GetProductCountInInventory(eProductType.ORANGE) > 0);
            Assert.True(Player.RunUntil(() => user.Inventory.ContainsKey((int)eProductType.ORANGE), 600), "the oranges were not saved");
        }

        [Fact]
        public void ATreeThatRipensWithItsMenuOpenIsHarvestedWithTheMenusScythe()
        {
            BootToTheFarm(account: u => Owns(u, ePlacableUnitType.ORANGE_TREE, 0, -4));
            CloseTheDaysQuiz();

            TapCell(0, -4);
            Options.UiTreesOptionsMenu menu = Active<Options.UiTreesOptionsMenu>().Single();
            // oranges grow 120 s
            Pass(125);
            Assert.True(menu.m_scytheBtn.activeInHierarchy);
            HoldAndDragOver(Trigger(menu, "OnSytheClickDown"), new IntVector2(0, -4));
            Player.Run(30);

            Assert.True(Session.m_myPlayerDataAdapter.GetProductCountInInventory(eProductType.ORANGE) > 0);
        }

        [Fact]
        public void TheFarmHouseUpgradesACropForItsCoinPrice()
        {
            GameServer.User user = BootToTheFarm(account: u =>
            {
                // upgrades open at level 5
                u.Level = 5;
                u.Xp = 380;
            });
            CloseTheDaysQuiz();
            int coins = user.Coins;

            TapCell(-1, 2);
            Player.Run(15);
            UiCropUpgradeLevels next = Active<UiCropUpgradeLevels>().Single(l => l.Parent.Data.Type == eProductType.WHEAT && l.upgrade.activeSelf);
            Assert.Equal(1, next.Level);
            Assert.Equal("20", next.price.text);
            next.OnUpgradeClick();
            Player.Run(15);
            Assert.True(m_runner.Call("UiNormalPopup", "OnYesClicked"));
            Player.Run(60);

            Assert.Equal(2, user.ProductLevels[(int)eProductType.WHEAT]);
            Assert.Equal(coins - 20, user.Coins);
            // the next tile is now the one on offer
            Assert.Equal(2, Active<UiCropUpgradeLevels>().Single(l => l.Parent.Data.Type == eProductType.WHEAT && l.upgrade.activeSelf).Level);
        }

        [Fact]
        public void ASeedThatIsNotInTheBarnIsBoughtForSapphires()
        {
            GameServer.User user = BootToTheFarm(account: u => u.Inventory.Remove((int)eProductType.TOMATO));
            CloseTheDaysQuiz();
            int sapphires = user.Sapphires;

            TapCell(2, -2);
            UiOptions_SoilDragAndDropItem tomato = Active<UiOptions_SoilDragAndDropItem>().First(s => s.name.text == "Tomato");
            HoldAndDragOver(tomato.OnClickDown, new IntVector2(2, -2));
            Player.Run(15);
            Assert.Contains("Would you like to purchase it from the store with 2 Sapphire?", CommandRunner.Screen());
            Assert.True(m_runner.Call("UiNormalPopup", "OnYesClicked"));
            Player.Run(90);

            Assert.Equal(sapphires - 2, user.Sapphires);
            Assert.Equal(1, Session.m_myPlayerDataAdapter.GetProductCountInInventory(eProductType.TOMATO));
        }

        [Fact]
        public void ABoughtBuildingIsBuiltOverItsConstructionTimeAndUnwrappedByATap()
        {
            GameServer.User user = BootToTheFarm(true);
            CloseTheDaysQuiz();

            BuyAndDrag(ePlacableUnitClassificationInStore.BUILDING, ePlacableUnitType.BAKERY, -4, -5).OnClickOk();
            Player.Run(60);
            FVPlacedUnitData bakery = UnitAt(-4, -5);
            Assert.Equal(ePlacableUnitState.CONSTRUCTING, bakery.state);
            Assert.NotNull(SavedUnitAt(user, ePlacableUnitType.BAKERY, -4, -5));

            // a bakery takes 300 s to build
            Pass(305);
            Assert.Equal(ePlacableUnitState.CONSTRUCTION_COMPLETE, bakery.state);
            // the shop came back after the placement: a tap beside its panel closes it
            Assert.True(m_runner.Call("UiShopController", "OnScreenClicked"));
            TapCell(-4, -5);
            Player.Run(60);

            Assert.False(Session.userSession.PlacedUnitManager.FindUnits(ePlacableUnitClassificationInStore.BUILDING, ePlacableUnitType.BAKERY).Single().IsInConstructionMode());
        }

        [Fact]
        public void APlacedUnitIsMovedByHoldingAndDraggingIt()
        {
            GameServer.User user = BootToTheFarm(true);
            CloseTheDaysQuiz();
            int fieldId = UnitAt(3, -3).objectId;

            // held still on the field for over half a second, then dragged to (3,-5) and let go
            Vector2 at = ScreenOf(3, -3);
            Input.QueueTouch(at, TouchPhase.Began);
            for (int i = 0; i < 25; i++)
            {
                Input.QueueTouch(at, TouchPhase.Stationary);
            }
            Player.Run(26);
            for (int i = 1; i <= 8; i++)
            {
                Input.QueueTouch(Vector2.Lerp(at, ScreenOf(3, -5), i / 8f), TouchPhase.Moved);
                Player.Step();
            }
            Input.QueueTouch(ScreenOf(3, -5), TouchPhase.Ended);
            Player.Run(5);
            Find<UiUnitPlacementConfirmationPopup>().OnClickOk();
            Player.Run(60);

            Assert.Equal(new IntVector2(3, -5), Session.userSession.PlayerData.m_playerData.m_allPlacedUnits.Single(u => u.objectId == fieldId).gridPosition);
            Assert.True(Player.RunUntil(() => (int)user.Map[fieldId]["y_position"] == -5, 600), "the move was not saved");
        }

        [Fact]
        public void TheShopRefusesAUnitThePlayerCannotPay()
        {
            GameServer.User user = BootToTheFarm(account: u => u.Coins = 5);
            CloseTheDaysQuiz();

            // a field costs 10 coins
            Assert.Null(BuyAndDrag(ePlacableUnitClassificationInStore.FARM, ePlacableUnitType.SOIL, -2, -4));
            Assert.Null(Session.userSession.PlacedUnitManager.UnitToBePlaced);
            Assert.Equal(5, user.Coins);
        }

        [Fact]
        public void AFailedUserDataLoadStillAnswersAndTheNextRefreshLoads()
        {
            BootAndLogInAsGuest();
            int port = m_server.Port;
            m_server.Stop();
            bool failed = false, loaded = false;
            Session.m_myPlayerDataAdapter.RefreshUserData(() => failed = true);
            Assert.True(Player.RunUntil(() => failed, 300), "a failed load never answered");

            m_server.Start(port);
            Session.m_myPlayerDataAdapter.RefreshUserData(() => loaded = true);
            Assert.True(Player.RunUntil(() => loaded, 300), "the next refresh was ignored");
        }

        [Fact]
        public void AFieldSownWhileTheServerIsOutOfReachIsSavedOnceItIsBack()
        {
            GameServer.User user = BootToTheFarm();
            int port = m_server.Port;
            m_server.Stop();
            PlantWheat(new IntVector2(2, -2));
            // the map saves every 5 s: one save fails
            Player.Run(200);

            m_server.Start(port);
            Assert.True(Player.RunUntil(() => (int)SavedUnitAt(user, ePlacableUnitType.SOIL, 2, -2)["state"] == (int)ePlacableUnitState.BUSY, 300), "the sown field was never saved");
        }

        /// <summary>The ground point under a screen point.</summary>
        static Vector3 GroundUnder(Vector2 at)
        {
            Vector3 near = Camera.main.ScreenToWorldPoint(new Vector3(at.x, at.y, 1)), far = Camera.main.ScreenToWorldPoint(new Vector3(at.x, at.y, 2));
            return near + (far - near) * (near.y / (near.y - far.y));
        }

        [Fact]
        public void TheCameraPansCentresAndPinchZoomsWithinTheMapsBounds()
        {
            BootToTheFarm(true);
            CloseTheDaysQuiz();
            Transform rig = GameObject.Find("PfCamera/Position").transform;
            // the farm opens with the camera inside the map's bounds (CameraBounds: x -5..5, z below -11.78)
            Assert.InRange(rig.localPosition.x, -5f, 5f);
            Assert.InRange(rig.localPosition.z, -21.78f, -11.78f);

            // a drag keeps the touched ground point (where the finger is as it starts moving) under the finger, sideways and vertically
            Vector3 touched = GroundUnder(new Vector2(915, 315));
            Input.QueueDrag(new Vector2(900, 300), new Vector2(1200, 600), 20);
            Player.Run(25 + 90);
            Vector3 under = GroundUnder(new Vector2(1200, 600));
            Assert.Equal(touched.x, under.x, 1);
            Assert.Equal(touched.z, under.z, 1);

            // a tap on a building centres it on the screen
            FVUnitOnMap house = Session.userSession.PlacedUnitManager.FindUnits(ePlacableUnitClassificationInStore.NONE, ePlacableUnitType.FARM_HOUSE).Single();
            IntVector2 first, last;
            house.GetStartingAndEndingGridPositions(out first, out last);
            TapCell(first.x, first.y, 120);
            Vector3 centre = Camera.main.WorldToScreenPoint((Session.GridSettings.GetGridUnit(first).globalPosition + Session.GridSettings.GetGridUnit(last).globalPosition) * 0.5f);
            Assert.Equal(960f, centre.x, 0);
            Assert.Equal(540f, centre.y, 0);
            Assert.True(m_runner.Call("UiNormalPopup", "OnOkClicked")); // upgrades unlock at level 5

            // fingers pinched 6 px closer zoom out within the limits: the cells come closer together on the screen
            float spacing = (ScreenOf(1, 0) - ScreenOf(0, 0)).magnitude;
            for (int i = 0; i <= 3; i++)
            {
                TouchPhase phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved;
                Input.QueueFrame(new Touch { fingerId = 0, position = new Vector2(900 + i, 540), phase = phase },
                                 new Touch { fingerId = 1, position = new Vector2(1020 - i, 540), phase = phase });
            }
            Input.QueueFrame(new Touch { fingerId = 0, position = new Vector2(903, 540), phase = TouchPhase.Ended },
                             new Touch { fingerId = 1, position = new Vector2(1017, 540), phase = TouchPhase.Ended });
            Player.Run(5 + 90);
            Assert.InRange(rig.localPosition.y, 21f, 24f);
            Assert.InRange((ScreenOf(1, 0) - ScreenOf(0, 0)).magnitude, 0.8f * spacing, 0.95f * spacing);

            // more drags stop at the map's west edge
            for (int i = 0; i < 5; i++)
            {
                Input.QueueDrag(new Vector2(460, 540), new Vector2(1460, 540), 10);
                Player.Run(15);
            }
            Player.Run(90);
            Assert.Equal(-5f, rig.localPosition.x, 2);
        }
    }
}
