// Stand-in for the game's server: the method and field names the client builds its calls from, as in the client's Model.Wparam (src/Model/Wparam.cs).
namespace GameServer
{
    /// <summary>
    /// The names of Model.Wparam that the server reads, with the same member names and values. Kept as an
    /// internal copy so that a test referencing both the game and this server sees only one Model.Wparam.
    /// </summary>
    internal static class Wparam
    {
        // method names
        public const string user_register = "user.register";
        public const string user_update = "user.update";
        public const string user_uploadProfilePicture = "user.uploadProfilePicture";
        public const string user_getExternalLink = "user.getExternalLink";
        public const string map_save = "map.save";
        public const string map_addPlaceableUnit = "map.addPlaceableUnit";
        public const string map_upgradePlaceableUnit = "map.upgradePlaceableUnit";
        public const string mapRegion_purchase = "mapRegion.purchase";
        public const string inventory_update = "inventory.update";
        public const string market_itemSale = "market.itemSale";
        public const string market_itemPurchase = "market.itemPurchase";
        public const string market_itemDelete = "market.itemDelete";
        public const string market_claimPurchase = "market.claimPurchase";
        public const string order_complete = "order.complete";
        public const string order_collectReward = "order.collectReward";
        public const string grouptask_start = "groupTask.start";
        public const string grouptask_claimReward = "groupTask.claimReward";
        public const string cheat_stopWeekend = "debug.stopWeekend";
        public const string cheat_groupTaskComplete = "debug.groupTaskComplete";

        // field names
        public const string ACCESS_TOKEN = "accessToken";
        public const string USER_ID = "userId";
        public const string TYPE = "type";
        public const string EMAIL_ID = "emailId";
        public const string DEVICE_ID = "device_id";
        public const string NAME = "name";
        public const string AVATAR = "avatar";
        public const string ANDROID_PUSH_TOKEN = "android_push_token";
        public const string MAP = "map";
        public const string MAP_REGION_ID = "map_region_id";
        public const string PLACEABLE_UNIT_ID = "placeable_unit_id";
        public const string USER_PLACEABLE_UNIT_ID = "user_placeable_unit_id";
        public const string CURRENCY_TYPE = "currency_type";
        public const string DATA = "data";
        public const string PRODUCT_ID = "product_id";
        public const string BOX_ID = "box_id";
        public const string COST = "cost";
        public const string ITEM_COUNT = "count";
        public const string ADVERTISE = "advertise";
        public const string USER_MARKET_ID = "user_market_id";
        public const string ORDER_ID = "order_id";
        public const string GROUP_ID = "group_id";
        public const string GROUP_TASK_ID = "group_task_id";

        // field values
        public const int TYPE_SAVE = 1;
        public const int TYPE_DELETE_INSERT = 2;

        public enum currency_TYPE
        {
            COIN = 1,
            SAPPHIRE = 2,
        }

        public enum itemSale_advertise
        {
            DONT = 0,
            FREE = 1,
            PAID = 2,
        }
    }
}
