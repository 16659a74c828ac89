/*
 * Holds the game's tuning numbers as static fields that other code reads directly; most are
 * writable and keep any value written to them until it is overwritten. Speeds and distances are
 * multiples of BASE_SIZE and METER, computed once when the class is initialized. Setup rewrites
 * the shop-driven fields: it sets magnet, shield, boost-distance and escape values from owned
 * counts in ShopData, then calls SetupFreemium or SetupPremium depending on FREEMIUM. Setup reads
 * ShopData.instance and Stats.instance, and Boosts.instance in the freemium branch, so those must
 * exist before it runs.
 */
using UnityEngine;

public class Defines {
    public const float GAME_ID = 12;
    /// <summary>
    /// Read by Setup to choose between SetupFreemium and SetupPremium; it is static and writable,
    /// so it must hold its final value before Setup is called.
    /// </summary>
    public static bool FREEMIUM = true;
    public static bool MYTHICAL_MODE = false;
    public static int DAILY_CHALLENGE_START_LEVEL = 3;

    #region VARIABLES FROM ADVERTISEMENT
    public static int MAX_DAILY_VIDEO_ADS = 10;
    public static int MAX_FREE_COINS_PER_GAME = 2;
    public static uint FREE_COINS_PER_AD = 200;
    #endregion

    public const int VERSION = 16;
    public const int DELETE_BEFORE_VERSION = 16;

    public const float SOUND_VOLUME = 0.8f;
    public const float MUSIC_VOLUME = 1f;

    #region DEVELOPMENT VARIABLES

    /// <summary>
    /// Scale unit multiplied into many values below; those are evaluated once in declaration order
    /// during static initialization, so changing BASE_SIZE later leaves them unchanged.
    /// </summary>
    public static float BASE_SIZE = 5;
    /// <summary>
    /// Distance unit used the same way as BASE_SIZE; for example OBSTACLE_SPACING becomes 2 * 50 =
    /// 100 and SECTION_SIZE 250 * 50 = 12500.
    /// </summary>
    public static float METER = 50;
    public static float FIELD_MAX_SCALE = 1.7f;
    public static float FIELD_MIN_SCALE = .7f;

    public static float SKY_SPEED = .3f;
    public static float SPACE_SPEED = 0.1f;
    public static float BACKGROUND_SPEED = .75f;
    public static float HYPER_SPACE_SPEED = 1f;

    public static float FISH_SCROLL_X = .0f;
    public static float FISH_SCROLL_X_EATEN = .3f;
    public static float FISH_SCROLL_Y_TOP_MARGIN_WATER = .7f;
    public static float FISH_SCROLL_Y_BOTTOM_MARGIN_WATER = .3f;
    public static float FISH_SCROLL_Y_TOP_MARGIN_AIR = .9f;
    public static float FISH_SCROLL_Y_BOTTOM_MARGIN_AIR = .55f;
    public static float FISH_SCROLL_Y_TOP_MARGIN_SPACE = .7f;
    public static float FISH_SCROLL_Y_BOTTOM_MARGIN_SPACE = .3f;

    // see skin spritesheet_main: 25x25 = width/height from spritesheet of fish1
    public static float FISH_WIDTH = 25;
    public static float FISH_HEIGHT = 25;
    public static float FISH_ROTATION_ACC_SPEED = 1350;
    public static float FISH_ROTATION_SPEED = 132;
    public static float FISH_ROTATION_MAX_ANGLE = 47.5f;
    /// <summary>
    /// With BASE_SIZE 5 this gives 50, the minimum speed 300, the maximum 600 and the boost speed
    /// 2500.
    /// </summary>
    public static float FISH_ACCELERATION = 10 * BASE_SIZE;
    public static float FISH_MIN_SPEED = 60 * BASE_SIZE;
    public static float FISH_MAX_SPEED = 120 * BASE_SIZE;
    public static float FISH_TURBO_SPEED = 10 * BASE_SIZE;
    public static float FISH_NITRO_SPEED = 10 * BASE_SIZE;
    public static float FISH_BOOST_SPEED = 500 * BASE_SIZE;
    public static float FISH_GRAVITY_NORMAL = 120 * BASE_SIZE;
    public static float FISH_GRAVITY_TOUCHED = 350 * BASE_SIZE;
    public static float FISH_GRAVITY_SPACE = -200 * BASE_SIZE;          // water goes down, so space is up, gravity negative
    public static float FISH_SPACE_TAP_FORCE = 450 * BASE_SIZE;
    public static float FISH_SPACE_FORCE_REDUCTION = 900 * BASE_SIZE;

    public static float FISH_BUBBLE_GROW = .25f;

    public static float GRAVITY = 100 * BASE_SIZE;
    public static float OBSTACLE_SPACING = 2 * METER;
    public static float BUBBLE_SPEED_MIN = 6 * BASE_SIZE;
    public static float BUBBLE_SPEED_MAX = 12 * BASE_SIZE;

    public static float SECTION_SIZE = 250 * METER;

    public static float SHARK_WAIT_TIME = 10f; 
    /// <summary>
    /// Starts at 25 * 50 = 1250, but both setup branches overwrite it together with
    /// SHARK_WAIT_TIME.
    /// </summary>
    public static float SHARK_START_DISTANCE = 25 * METER;
    public static float SHARK_PURSUIT_DISTANCE = 5 * METER;
    public static float SHARK_CHASE_DISTANCE = 3.2f * METER;
    public static float SHARK_LAST_CHANCE_DISTANCE = 1.9f * METER;
    public static float SHARK_SPEED_UP = 50;
    public static float SHARK_SPEED_DOWN = 25;
    public static float SHARK_UP_DOWN_SPEED = 360 * BASE_SIZE;

    public static float DIFFICULTY_FACTOR_HIT = .6f;
    public static float DIFFICULTY_FACTOR_ESCAPE = 0.1f;

    public static float DIFFICULTY_FACTOR_NOVICE_MAX = 0.8f;
    public static float DIFFICULTY_FACTOR_NOVICE_ENDS_AT_DISTANCE = 1500;
    public static float DIFFICULTY_FACTOR_NOVICE_MEASURE_DISTANCE_START = 1000;
    public static float DIFFICULTY_FACTOR_NOVICE_MEASURE_DISTANCE_END = 2000;

    public static float SHAKE_TIME_ON_HIT = .25f;
    public static float OCTOPUS_AMPLITUDE = 2.5f * METER;

    // water beginning at y == 0 ( game height = 1536 )
    public static float WATER_DEPTH = -576f;
    public static float SKY_HEIGHT = 672f;
    public static float SPACE_HEIGHT = 576f;
    /// <summary>
    /// Derived from the two heights above: 672 + 576 * 2 = 1824.
    /// </summary>
    public static float HYPER_SPACE_POS = SKY_HEIGHT + SPACE_HEIGHT * 2f;

    /// <summary>
    /// These three spawn values are replaced by whichever setup branch runs; freemium computes them
    /// from an owned count and premium sets them to 10, 5 and 5.
    /// </summary>
    public static float POWER_UP_SPAWN_TIME = 10;
    public static float POWER_UP_SPAWN_TIME_VARIANCE = 5f;
    public static float POWER_UP_SPACE_SPAWN_TIME = 5;

    /// <summary>
    /// MAGNET_SIZE is not touched by Setup, while MAGNET_TIME and SHIELD_TIME are set from shop
    /// counts.
    /// </summary>
    public static float MAGNET_SIZE = 150;
    public static float MAGNET_TIME = 10;
    public static float SHIELD_TIME = 10;

    public static float FISH_BOOST_DISTANCE = 100;

    /// <summary>
    /// Only SetupPremium writes the price; the freemium branch changes just HEAD_START_DISTANCE and
    /// leaves the price as it is.
    /// </summary>
    public static int HEAD_START_PRICE = 1250;
    public static float HEAD_START_DISTANCE = 200;
    public static float HEAD_START_TIME = 3.5f;
    public static float ESCAPE_TIME = 7;
    public static float TURBO_SILOUETTE_TIME = .75f;

    /// <summary>
    /// These three are set together by Setup from the owned count of the escape shop item.
    /// </summary>
    public static int ESCAPE_DISCOUNT = 0;
    public static bool ESCAPE_WITH_TURBO = false;
    public static bool ESCAPE_WITH_NITRO = false;

    #endregion DEVELOPMENT VARIABLES

    #region COMBO VARIABLES
    /// <summary>
    /// Initial values only; both setup branches assign both section numbers, using 10000 as their
    /// base value.
    /// </summary>
    public static int DOUBLE_COIN_START_SECTION = 4;
    public static int TRIPLE_COIN_START_SECTION = 8;
    #endregion

    #region DISPLAY
    public static float GUI_SPACING = 5;
    public static float BUTTON_SPACING = 15;
    public static int DIALOG_DEFAULT_WIDTH = 160;
    public static Color DIALOG_DARKEN_COLOR = NMMath.GetColorFromHex(330019);
    #endregion DISPLAY

    #region COLOR TABLE
    public static Color WATER_COLOR = Color.blue;
    public static Color WATER_COLOR_BOTTOM = Color.blue;

    public static Color PLANT_BASE_COLOR = NMMath.GetColorFromHex(0x000000);

    public static Color TEXT_COLOR = Color.white;
    public static Color BUTTON_TEXT_COLOR = NMMath.GetColorFromHex(0xFCFBAF);
    public static Color HEADER_TEXT_COLOR = NMMath.GetColorFromHex(0xFCFBAF);
    #endregion COLOR TABLE

    #region DAILY
    public static int CHALLENGE_SKIP_PRICE = 2;
    #endregion DAILY

    /// <summary>
    /// Each block first writes a base value and then overrides it when the matching boost is
    /// active, so an inactive boost replaces any value left by an earlier call. Power 1 and 2
    /// select specific values and any other power uses the default case; for example an active
    /// head_start boost with power 1 gives a distance of 375, and an inactive one gives 0.
    /// </summary>
    public static void SetupFreemium() {
        HEAD_START_DISTANCE = 0;
        Boost boost = Boosts.instance.GetBoost("head_start");
        if (boost.active) {
            switch (boost.power) {
                case 1: HEAD_START_DISTANCE = 375; break;
                case 2: HEAD_START_DISTANCE = 500; break;
                default: HEAD_START_DISTANCE = 250; break;
            }
        }
            
        // Base is section 10000 for both multipliers; extra_coins power 2 lowers them to 1 and 3,
        // while the default power sets only the double to 3 and keeps the triple at 10000.
        DOUBLE_COIN_START_SECTION = 10000;
        TRIPLE_COIN_START_SECTION = 10000;
        boost = Boosts.instance.GetBoost("extra_coins");
        if (boost.active) {
            switch (boost.power) {
                case 1:
                    DOUBLE_COIN_START_SECTION = 3;
                    TRIPLE_COIN_START_SECTION = 5;
                    break;
                case 2:
                    DOUBLE_COIN_START_SECTION = 1;
                    TRIPLE_COIN_START_SECTION = 3;
                    break;
                default:
                    DOUBLE_COIN_START_SECTION = 3;
                    TRIPLE_COIN_START_SECTION = 10000;
                    break;
            }
        }

        // Base wait is 15 seconds, and an active shark_time boost raises it to 30, 45 or 60.
        SHARK_WAIT_TIME = 15f;
        boost = Boosts.instance.GetBoost("shark_time");
        if (boost.active) {
            switch (boost.power) {
                case 1: SHARK_WAIT_TIME = 45; break;
                case 2: SHARK_WAIT_TIME = 60; break;
                default: SHARK_WAIT_TIME = 30; break;
            }
        }
        // Applied after the boost switch so the bonus stacks: shark_time power 2 during an early
        // tutorial step gives 60 + 7.5 = 67.5.
        if( Stats.instance.currentTutorialStep < 4 ) SHARK_WAIT_TIME += 7.5f;

        // Reset to 1250 each call; the boost raises it to 1750, 2250 or 2500.
        SHARK_START_DISTANCE = 25 * METER;
        boost = Boosts.instance.GetBoost("shark_distance");
        if (boost.active) {
            switch (boost.power) {
                case 1: SHARK_START_DISTANCE = 45 * METER; break;
                case 2: SHARK_START_DISTANCE = 50 * METER; break;
                default: SHARK_START_DISTANCE = 35 * METER; break;
            }
        }

        // Spawn times fall linearly with the owned count of spawn_rate: a count of 0 gives 15, 7.5
        // and 7.5, and a count of 6 gives 15 - 5 = 10, 7.5 - 2.5 = 5 and 5.
        int ownCount = ShopData.instance.GetShopItem("spawn_rate").ownCount;
        POWER_UP_SPAWN_TIME = 15 - ownCount * (5f / 6f);
        POWER_UP_SPAWN_TIME_VARIANCE = 7.5f - ownCount * (5f / 12f);
        POWER_UP_SPACE_SPAWN_TIME = 7.5f - ownCount * (5f / 12f);
    }

    /// <summary>
    /// Maps owned shop counts to values through switches; any count outside 1 to 5, including a
    /// count above 5, falls to the default case and gets the base values, not the top tier.
    /// </summary>
    public static void SetupPremium() {
        // Wait time and start distance rise in alternating steps: count 3 gives 45 seconds and 35
        // * 50 = 1750.
        int ownCount = ShopData.instance.GetShopItem("shark").ownCount;
        switch (ownCount) {
            case 1:
                SHARK_WAIT_TIME = 30f;
                SHARK_START_DISTANCE = 25 * METER;
                break;
            case 2:
                SHARK_WAIT_TIME = 30f;
                SHARK_START_DISTANCE = 35 * METER;
                break;
            case 3:
                SHARK_WAIT_TIME = 45f;
                SHARK_START_DISTANCE = 35 * METER;
                break;
            case 4:
                SHARK_WAIT_TIME = 45f;
                SHARK_START_DISTANCE = 50 * METER;
                break;
            case 5:
                SHARK_WAIT_TIME = 60f;
                SHARK_START_DISTANCE = 50 * METER;
                break;
            default:
                SHARK_WAIT_TIME = 15f;
                SHARK_START_DISTANCE = 25 * METER;
                break;
        }
        // Runs after the switch so the tutorial bonus adds to any tier, for example 30 + 7.5 =
        // 37.5 at count 1.
        if( Stats.instance.currentTutorialStep < 4 ) SHARK_WAIT_TIME += 7.5f;

        // Higher counts lower the price and raise the distance; count 3 gives price 750 and
        // distance 350.
        ownCount = ShopData.instance.GetShopItem("head_start").ownCount;
        switch (ownCount) {
            case 1:
                HEAD_START_PRICE = 1000;
                HEAD_START_DISTANCE = 200;
                break;
            case 2:
                HEAD_START_PRICE = 1000;
                HEAD_START_DISTANCE = 350;
                break;
            case 3:
                HEAD_START_PRICE = 750;
                HEAD_START_DISTANCE = 350;
                break;
            case 4:
                HEAD_START_PRICE = 750;
                HEAD_START_DISTANCE = 500;
                break;
            case 5:
                HEAD_START_PRICE = 500;
                HEAD_START_DISTANCE = 500;
                break;
            default:
                HEAD_START_PRICE = 1250;
                HEAD_START_DISTANCE = 200;
                break;
        }

        // The default case is written first, but a C# switch matches by value, so it still applies
        // only to counts not listed; count 3 gives the double at section 4 and the triple at 12.
        ownCount = ShopData.instance.GetShopItem("coins").ownCount;
        switch (ownCount) {
            default:
                DOUBLE_COIN_START_SECTION = 10000;
                TRIPLE_COIN_START_SECTION = 10000;
                break;
            case 1:
                DOUBLE_COIN_START_SECTION = 6;
                TRIPLE_COIN_START_SECTION = 10000;
                break;
            case 2:
                DOUBLE_COIN_START_SECTION = 4;
                TRIPLE_COIN_START_SECTION = 10000;
                break;
            case 3:
                DOUBLE_COIN_START_SECTION = 4;
                TRIPLE_COIN_START_SECTION = 12;
                break;
            case 4:
                DOUBLE_COIN_START_SECTION = 4;
                TRIPLE_COIN_START_SECTION = 8;
                break;
            case 5:
                DOUBLE_COIN_START_SECTION = 2;
                TRIPLE_COIN_START_SECTION = 8;
                break;
        }

        // Fixed values overwrite any spawn times left by an earlier freemium run.
        POWER_UP_SPAWN_TIME = 10;
        POWER_UP_SPAWN_TIME_VARIANCE = 5f;
        POWER_UP_SPACE_SPAWN_TIME = 5;
    }

    /// <summary>
    /// Magnet and shield times rise by 2 per owned count from 10 up to 20, and the boost distance
    /// rises by 20 from 100 up to 200; any count outside 1 to 5 gets the base value. These fields
    /// do not overlap with the ones the mode-specific methods write.
    /// </summary>
    public static void Setup() {
        int ownCount = ShopData.instance.GetShopItem("magnet").ownCount;
        switch (ownCount) {
            case 1:
                MAGNET_TIME = 12;
                break;
            case 2:
                MAGNET_TIME = 14;
                break;
            case 3:
                MAGNET_TIME = 16;
                break;
            case 4:
                MAGNET_TIME = 18;
                break;
            case 5:
                MAGNET_TIME = 20;
                break;
            default:
                MAGNET_TIME = 10;
                break;
        }

        ownCount = ShopData.instance.GetShopItem("shield").ownCount;
        switch (ownCount) {
            case 1:
                SHIELD_TIME = 12;
                break;
            case 2:
                SHIELD_TIME = 14;
                break;
            case 3:
                SHIELD_TIME = 16;
                break;
            case 4:
                SHIELD_TIME = 18;
                break;
            case 5:
                SHIELD_TIME = 20;
                break;
            default:
                SHIELD_TIME = 10;
                break;
        }

        ownCount = ShopData.instance.GetShopItem("boost").ownCount;
        switch (ownCount) {
            case 1:
                FISH_BOOST_DISTANCE = 120;
                break;
            case 2:
                FISH_BOOST_DISTANCE = 140;
                break;
            case 3:
                FISH_BOOST_DISTANCE = 160;
                break;
            case 4:
                FISH_BOOST_DISTANCE = 180;
                break;
            case 5:
                FISH_BOOST_DISTANCE = 200;
                break;
            default:
                FISH_BOOST_DISTANCE = 100;
                break;
        }

        // Escape levels add the discount and then the turbo and nitro flags in steps; count 4
        // gives discount 2 with both flags true.
        ownCount = ShopData.instance.GetShopItem("escape").ownCount;
        switch (ownCount) {
            case 1:
                ESCAPE_DISCOUNT = 1;
                ESCAPE_WITH_TURBO = false;
                ESCAPE_WITH_NITRO = false;
                break;
            case 2:
                ESCAPE_DISCOUNT = 1;
                ESCAPE_WITH_TURBO = true;
                ESCAPE_WITH_NITRO = false;
                break;
            case 3:
                ESCAPE_DISCOUNT = 2;
                ESCAPE_WITH_TURBO = true;
                ESCAPE_WITH_NITRO = false;
                break;
            case 4:
                ESCAPE_DISCOUNT = 2;
                ESCAPE_WITH_TURBO = true;
                ESCAPE_WITH_NITRO = true;
                break;
            case 5:
                ESCAPE_DISCOUNT = 3;
                ESCAPE_WITH_TURBO = true;
                ESCAPE_WITH_NITRO = true;
                break;
            default:
                ESCAPE_DISCOUNT = 0;
                ESCAPE_WITH_TURBO = false;
                ESCAPE_WITH_NITRO = false;
                break;
        }

        // FREEMIUM is read on each call, so changing it and calling Setup again applies the other
        // set of values.
        if (FREEMIUM) SetupFreemium();
        else SetupPremium();
    }
}
