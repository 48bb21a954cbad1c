/*
 * Identifies every product by a fixed integer grouped into bands: field crops 1 to 25, animal
 * produce 50 to 69, manufactured goods 100 to 195, tree fruits 251 to 270 and feeds 1001 to 1003.
 * NONE is zero. Values inside each band are explicit, so the gaps between bands stay free.
 */
namespace Model{
	public enum eProductType
	{		


		NONE = 0,
		//Raw items for processing
		WHEAT = 1,
		TOMATO = 2,
		STRAWBERRY = 3,
		SUGARCANE = 4,
		ONION = 5,
		CARROT = 6,
		BRINJAL = 7,
		WATERMELON = 8,
		RICE = 9,
		CAPSICUM = 10,
		ROSE = 11,
		IRIS = 12,
		PEANUT = 13,
		BROCCOLI = 14,
		AMARYLLIS = 15,
		COFFEE = 16,
		LILY = 17,
		SUNFLOWER = 18,
        CORN = 19,
        GRAPES = 20,
        PUMPKIN = 21,
        SOYBEAN = 22,
        CABBAGE = 23,
        CUCUMBER = 24,
        COTTON = 25,

        //animal  produce ( raw item  )
        BUFFALLO_MILK =50,
		DUCK_EGGS = 51,
		HEN_EGGS = 52,
		COW_MILK = 53,
		GOAT_MILK = 54,
		COW_MILK_PLUS = 55,
		HEN_EGGS_PLUS = 56,
		PREMIUM_COW_MILK= 57,
        DORPER_WOOL = 58,

        GOOSE_EGGS = 59, 
        BUFFALO_MILK_PLUS = 60,
        PREMIUM_HEN_EGGS = 61,
		PREMIUM_BUFFALO_MILK= 62,
		GOAT_MILK_PLUS = 63,
		DUCK_EGGS_PLUS = 64,
        LEICESTER_WOOL = 65,

        GOOSE_EGGS_PLUS = 66,
        PREMIUM_GOAT_MILK = 67,
        PREMIUM_GOOSE_EGGS = 68,
        MERINO_WOOL = 69,

        //manufacturables
        WHEAT_FLOUR = 100,
		BREAD = 101,
		STRABERRY_YOGAURT = 150,
		SUGAR = 151,
		CARROT_CAKE = 152,
		FEED = 153,
		STRAWBERRY_YOGURT_PLUS = 154,
		ORANGE_JAM = 155,
		CARROT_CAKE_PLUS = 156,
		APPLE_PIE = 157,
		APPLE_PIE_PLUS = 158,      
		MANGO_CUSTARD = 159,
        NUBIAN_CHEESE = 160,
        OLIVE_OIL = 161,
		QUICHE = 162,
        COLD_COFFEE = 163,
        PREMIUM_STRAWBERRY_YOGURT = 164,
        VEGETABLE_OIL= 165,
        PREMIUM_APPLE_PIE = 166,
		BANANA_CHERRY_SUNDAE = 167,
		SOLID_ROSE_PERFUME = 168,
        MANGO_CUSTARD_PLUS = 169,
        COLD_COFFEE_PLUS = 170,
        EGG_AVACADO_TREAT = 171,
        PREMIUM_CARROT_CAKE = 172,

        WOOLEN_SOCKS = 173,
        VEGETABLE_STEW = 174,
        PREMIUM_MANGO_CUSTARD = 175,
        PREMIUM_COLD_COFFEE = 176,
        SUMMER_DRESS = 177,
        GARDEN_PIZZA = 178,

        NUBIAN_CHEESE_PLUS = 179,
        GARDEN_PIZZA_PLUS = 180,
        BANANA_CHERRY_SUNDAE_PLUS = 181,
        SUBTLE_AMARYLLIS_PERFUME = 182,
        PREMIUM_QUICHE = 183,
        MIX_FRUIT_JAM = 184,

        WOOLEN_HAT =185,
        TROPICAL_JUICE = 186,
        EGG_AVACADO_TREAT_PLUS = 187,
        WILD_LILY_PERFUME= 188,
        PREMIUM_NUBIAN_CHEESE = 189,
        PREMIUM_GARDEN_PIZZA = 190,
        PREMIUM_BANANA_CHERRY_SUNDAE = 191,
        PREMIUM_EGG_AVACADO_TREAT = 192,


        
        PROTEIN_PLATTER = 193,
        SMOOTHIE_SPECIAL = 194,
        SHAWL = 195,

        /// <summary>
        /// Tree fruits take 251 to 270.
        /// </summary>
        LEMON = 251,
        ORANGE = 252,
        ALMONDS = 253,
        BANANA = 254,
        APPLE = 255,
        MANGO = 256,
        COCONUT = 257,
        OLIVE = 258,
        JACKFRUIT = 259,
        POMEGRANATE = 260,
        WALNUT = 261,
        CHERRY = 262,
        CASHEWNUT = 263,
        LYCHEE = 264,
        SAPODILLA = 265,
        RUBBER = 266,
        AVOCADO = 267,
        PEACH = 268,
        DATES = 269,
        PEAR = 270,

        /// <summary>
        /// Three numbered feed entries sit apart at 1001 to 1003, separate from the FEED value 153
        /// in the manufactured band.
        /// </summary>
        FEED_1 = 1001,
		FEED_2 = 1002,
		FEED_3 = 1003,

	}
}
