/*
 * Identifies each placeable unit kind by a fixed integer, grouped into numbered bands: stores from
 * 10, trees from 25, animal sheds from 75, animals from 100, manufacturers from 150, decorations
 * from 175 and fences from 200, with UNKNOWN at -1 and NONE at 0.
 */
namespace Model
{
    public enum ePlacableUnitType
    {

        UNKNOWN = -1,
        NONE = 0,

        //General Stores
        BARN = 10,
        ORDERS_BOARD = 11,
        DEALS_BOARD = 12,
        MARKET_STALL = 16,
        /// <summary>
        /// Takes its value implicitly from the entry above, so CARNIVAL is 17.
        /// </summary>
        CARNIVAL,

        //Raw Item Factories
        SOIL = 25,
        ORANGE_TREE = 26,
        LEMON_TREE = 27,
        ALMOND_TREE = 28,
        BANANA_TREE = 29,
        APPLE_TREE = 30,
        MANGO_TREE = 31,
        COCONUT_TREE = 32,
        OLIVE_TREE = 33,
        JACKFRUIT_TREE = 34,
        POMEGRANATE_TREE = 35,
        WALNUT_TREE = 36,
        CHERRY_TREE = 37,
        CASHEWNUT_TREE = 38,
        LYCHEE_TREE = 39,
        SAPODILLA_TREE = 40,
        RUBBER_TREE = 41,
        AVOCADO_TREE = 42,
        PEACH_TREE = 43,
        DATES_TREE = 44,
        PEAR_TREE = 45,

        //Animal Sheds
        BUFFALO_SHED = 75,
        DUCK_CAGE = 76,
        GOAT_PEN = 77,
        COWSHED = 78,
        HEN_COOP = 79,
        GOOSE_COOP = 80,
        SHEEP_PEN = 81,

        //Animals
        JERSEY_COW = 100,
        BARNEVELDER_HEN = 101,
        SHORTHORN_COW = 102,
        HAMBURG_HEN = 103,
        JAFFARABADI_BUFFALO = 104,
        NUBIAN_GOAT = 105,
        CAMPBELL_DUCK = 106,
        HOLSTEIN_COW = 107,
        DORPER_SHEEP = 108,
        PILGRIM_GOOSE = 109,
        ASIAN_WATER_BUFFALO = 110,
        LEGHORN_HEN = 111,
        MURRAH_BUFFALO = 112,
        ALPINE_GOAT = 113,
        RUNNER_DUCK = 114,
        LEICESTER_SHEEP = 115,
        AFRICAN_GOOSE = 116,
        SAANEN_GOAT = 117,
        CHINESE_GOOSE = 118,
        MERINO_SHEEP = 119,



        HORSE = 120,
        //Manufacturers
        FARM_HOUSE = 150,
        BAKERY = 151,
        DAIRY = 152,
        LOOM = 153,
        MILL = 154,
        /// <summary>
        /// PERFUMERY, KITCHEN and FEED_MILL count on from MILL = 154 and become 155, 156 and 157,
        /// so inserting an entry before them would shift their numbers.
        /// </summary>
        PERFUMERY,
        KITCHEN,


        FEED_MILL,

        //Decorations
        SCARE_CROW = 175,
        SCARE_CROW_ = 176,

        //Defence
        STEEP_FENCE = 200,
        UNIFORM_FENCE = 201,


        //Perfumes
        CUPID_VIBE = 202,
        MERMAID_LOVE = 203,
        SUNFLOWER_RISE = 204,
        ROSE_ROMANCE = 205,
        LILY_WONDER = 206,

    }

}
