/*
 * Holds thirty-eight achievement identifier strings as compile-time constants, one per
 * achievement, so callers can refer to each identifier by a readable name.
 */
using UnityEngine;

/// <summary>
/// Has only const members. Const strings are copied into each referencing call site at compile
/// time, so a changed value here takes effect only after the code that uses it is rebuilt.
/// </summary>
public class AndroidAchievementIDs
{
    /// <summary>
    /// The suffix numbers run from 01 to 38 in declaration order, with no gaps or repeats, so each
    /// constant holds a distinct string.
    /// </summary>
    public const string achievement_leafy_greens = "YOUR_ACHIEVEMENT_ID_01";
    public const string achievement_gold_sparkle = "YOUR_ACHIEVEMENT_ID_02";
    public const string achievement_super_flush = "YOUR_ACHIEVEMENT_ID_03";
    public const string achievement_combo_mambo = "YOUR_ACHIEVEMENT_ID_04";
    public const string achievement_hex_lex = "YOUR_ACHIEVEMENT_ID_05";
    public const string achievement_heptad = "YOUR_ACHIEVEMENT_ID_06";
    public const string achievement_octuplet = "YOUR_ACHIEVEMENT_ID_07";
    public const string achievement_nine_in_line = "YOUR_ACHIEVEMENT_ID_08";
    public const string achievement_ten_tackle = "YOUR_ACHIEVEMENT_ID_09";
    public const string achievement_social_wordy = "YOUR_ACHIEVEMENT_ID_10";
    public const string achievement_destroyer = "YOUR_ACHIEVEMENT_ID_11";
    public const string achievement_green_paradise = "YOUR_ACHIEVEMENT_ID_12";
    public const string achievement_gold_miner = "YOUR_ACHIEVEMENT_ID_13";
    public const string achievement_super_striker = "YOUR_ACHIEVEMENT_ID_14";
    public const string achievement_voweless = "YOUR_ACHIEVEMENT_ID_15";
    public const string achievement_palindromist = "YOUR_ACHIEVEMENT_ID_16";
    public const string achievement_sixer = "YOUR_ACHIEVEMENT_ID_17";
    public const string achievement_last_hope = "YOUR_ACHIEVEMENT_ID_18";
    public const string achievement_fantastic_four = "YOUR_ACHIEVEMENT_ID_19";
    public const string achievement_top_notch = "YOUR_ACHIEVEMENT_ID_20";
    public const string achievement_winning_streak = "YOUR_ACHIEVEMENT_ID_21";
    /// <summary>
    /// The twelve constants from achievement_the_ram to achievement_the_fishes form one contiguous
    /// run, IDs 22 to 33.
    /// </summary>
    public const string achievement_the_ram = "YOUR_ACHIEVEMENT_ID_22";
    public const string achievement_the_bull = "YOUR_ACHIEVEMENT_ID_23";
    public const string achievement_the_twins = "YOUR_ACHIEVEMENT_ID_24";
    public const string achievement_the_crab = "YOUR_ACHIEVEMENT_ID_25";
    public const string achievement_the_lion = "YOUR_ACHIEVEMENT_ID_26";
    public const string achievement_the_virgin = "YOUR_ACHIEVEMENT_ID_27";
    public const string achievement_the_claws = "YOUR_ACHIEVEMENT_ID_28";
    public const string achievement_the_scorpion = "YOUR_ACHIEVEMENT_ID_29";
    public const string achievement_the_archer = "YOUR_ACHIEVEMENT_ID_30";
    public const string achievement_the_goat_horn = "YOUR_ACHIEVEMENT_ID_31";
    public const string achievement_the_water_bearer = "YOUR_ACHIEVEMENT_ID_32";
    public const string achievement_the_fishes = "YOUR_ACHIEVEMENT_ID_33";
    /// <summary>
    /// The last five constants, pawn through king, take IDs 34 to 38.
    /// </summary>
    public const string achievement_pawn = "YOUR_ACHIEVEMENT_ID_34";
    public const string achievement_knight = "YOUR_ACHIEVEMENT_ID_35";
    public const string achievement_bishop = "YOUR_ACHIEVEMENT_ID_36";
    public const string achievement_rook = "YOUR_ACHIEVEMENT_ID_37";
    public const string achievement_king = "YOUR_ACHIEVEMENT_ID_38";
}
