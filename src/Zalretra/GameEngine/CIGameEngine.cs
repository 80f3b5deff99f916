/*
 * Holds the game's configuration as parsed JSON collections in one lazily created shared object,
 * and answers neighbor questions about cells on a square grid whose diagonal neighbors depend on
 * column parity. Instance() builds the object and fills every collection from JSON files under
 * Unity's persistent data path. updateConfig swaps in collections taken from an already parsed
 * dictionary, writeToFile serializes them back out, and unloadConfig empties them. The
 * level-details collection drives the booster lookups and the level count. The grid helpers number
 * cells row by row, so cell = row * gridSize + column, and use the evenness of the column index to
 * decide which diagonals exist.
 */
using System.Collections.Generic;
using System;
using Zalretra.Utilities;
using Zalretra.GamePlayer;


namespace Zalretra.GameEngine
{
    /// <summary>
    /// Built only through Instance(), because the constructor is private, so every caller shares
    /// one object and the same collection references.
    /// </summary>
    public class CIGameEngine : IDisposable
    {
        /// <summary>
        /// Each collection below holds one parsed JSON document: a Dictionary where the JSON top
        /// level is an object, a List where it is an array. A field's updateConfig key and its file
        /// base name are the same string, e.g. mWeatherWords uses "weather_poetry" and
        /// weather_poetry.json.
        /// </summary>
        public Dictionary<string, object> mPresetWords;
        public Dictionary<string, object> mWeatherWords;
        public Dictionary<string, object> mInAppDetails;
        public Dictionary<string, object> mPowerUpDetails;
        public Dictionary<string, object> mAchievementInfos;
        public Dictionary<string,object> mLetter_distribution;
        public Dictionary<string, object> mLocalizationDetails;
        public Dictionary<string,object> mInitialProfile;
        public List<object> mTutorials;
        public List<object> mNewAgeWords;
        public List<object> m2LetterWords;
        /// <summary>
        /// Keyed "level_N" with N starting at 1. Each value is a dictionary whose booster lists
        /// getPowerupConfig reads, and its entry count is what getMaxLevel reports.
        /// </summary>
        public Dictionary<string, object> mLevelDetails;
        public Dictionary<string, object> mGameSettings;
        public Dictionary<string,object> mVersionUpgrade;
        public Dictionary<string, object> mLetterClassification;
        public Dictionary<string, object> mScoreConfig;
        public Dictionary<string, object> mFailureTips;
        public Dictionary<string, object> mLevelCompleteDialogues;
        public List<object> mOfferPacks;
        public Dictionary<string, object> mBoltSegments;
        public Dictionary<string, object> mPowerupUsageHints;
        public List<object> mZodiacConfig;
        public List<object> mComebackNotifs;
        /// <summary>
        /// Stays null until the first Instance() call, and nothing shown resets it, so Dispose
        /// leaves the same object in place.
        /// </summary>
        private static CIGameEngine instance = null;
        /// <summary>
        /// Starts every field as an empty collection so none is null between construction and
        /// loading. Instance() then overwrites them all through loadLocalGameConfig.
        /// </summary>
        private CIGameEngine()
        {
            mPresetWords = new Dictionary<string, object>();
            mWeatherWords = new Dictionary<string, object>();
            mInAppDetails = new Dictionary<string, object>();
            mPowerUpDetails = new Dictionary<string, object>();
            mAchievementInfos = new Dictionary<string, object>();
            mLetter_distribution = new Dictionary<string, object>();
            mLocalizationDetails = new Dictionary<string, object>();
            mInitialProfile = new Dictionary<string, object>();
            mTutorials = new List<object>();
            mNewAgeWords = new List<object>();
            m2LetterWords = new List<object>();
            mLevelDetails = new Dictionary<string, object>();
            mGameSettings = new Dictionary<string, object>();
            mVersionUpgrade = new Dictionary<string, object>();
            mLetterClassification = new Dictionary<string, object>();
            mScoreConfig = new Dictionary<string, object>();
            mFailureTips = new Dictionary<string, object>();
            mLevelCompleteDialogues = new Dictionary<string, object>();
            mOfferPacks = new List<object>();
            mBoltSegments = new Dictionary<string, object>();
            mPowerupUsageHints = new Dictionary<string, object>();
            mComebackNotifs = new List<object>();
            mZodiacConfig = new List<object>();
        }

        /// <summary>
        /// The first call both constructs and loads from disk, so that call pays for all the file
        /// reads. Later calls return the cached object unchanged, even after Dispose has emptied
        /// it.
        /// </summary>
        public static CIGameEngine Instance()
        {
            if (instance == null)
            {
                // Construction must come before loading, and loadLocalGameConfig's first step
                // clears the empty collections the constructor just made.
                instance = new CIGameEngine();
                instance.loadLocalGameConfig();
            }
            return instance;
        }

        /// <summary>
        /// Clears the collections the fields currently reference rather than replacing them. After
        /// updateConfig, those are the very dictionaries and lists inside the config passed there,
        /// so that config is emptied too.
        /// </summary>
        void unloadConfig()
        {
            mPresetWords.Clear();
            mWeatherWords.Clear();
            mInAppDetails.Clear();
            mAchievementInfos.Clear();
            mPowerUpDetails.Clear();
            mLetter_distribution.Clear();
            mInitialProfile.Clear();
            mTutorials.Clear();
            mNewAgeWords.Clear();
            m2LetterWords.Clear();
            mLevelDetails.Clear();
            mGameSettings.Clear();
            mVersionUpgrade.Clear();
            mLetterClassification.Clear();
            mScoreConfig.Clear();
            mLocalizationDetails.Clear();
            mFailureTips.Clear();
            mLevelCompleteDialogues.Clear();
            mOfferPacks.Clear();
            mBoltSegments.Clear();
            mPowerupUsageHints.Clear();
            mComebackNotifs.Clear();
            mZodiacConfig.Clear();
        }

        /// <summary>
        /// Disposal only empties the configuration collections; nothing else is released.
        /// </summary>
        public void Dispose()
        {
            unloadConfig();
        }

        /// <summary>
        /// Replaces the collections only when the incoming "level_details" object has at least one
        /// entry, so a config with an empty level table is ignored as a whole and the current data
        /// stays. Every key must be present with the matching JSON type. A missing key throws
        /// KeyNotFoundException and a wrong type throws InvalidCastException. Because assignment
        /// runs in order, fields assigned before such a failure keep their new values.
        /// </summary>
        public void updateConfig(Dictionary<string, object> inConfig)
        {
            if (((Dictionary<string, object>)inConfig["level_details"]).Count > 0)
            {
                // The fields take the incoming objects by reference, so nothing is copied. Nothing
                // reaches disk until writeToFile runs.
                mPresetWords = (Dictionary<string, object>)inConfig["preset_words"];
                mWeatherWords = (Dictionary<string, object>)inConfig["weather_poetry"];
                mInAppDetails = (Dictionary<string, object>)inConfig["inapp_details"];
                mPowerUpDetails = (Dictionary<string, object>)inConfig["powerup_details"];
                mAchievementInfos = (Dictionary<string, object>)inConfig["achievement_infos"];
                mLetter_distribution = (Dictionary<string, object>)inConfig["letter_distributions"];
                mInitialProfile = (Dictionary<string, object>)inConfig["initial_profile"];
                mTutorials = (List<object>)inConfig["tutorials"];
                mNewAgeWords = (List<object>)inConfig["new_age_words"];
                m2LetterWords = (List<object>)inConfig["two_letter_dict"];
                mLevelDetails = (Dictionary<string, object>)inConfig["level_details"];
                mGameSettings = (Dictionary<string, object>)inConfig["game_settings"];
                mVersionUpgrade = (Dictionary<string, object>)inConfig["version_upgrade"];
                mLetterClassification = (Dictionary<string, object>)inConfig["letter_classification"];
                mScoreConfig = (Dictionary<string, object>)inConfig["score_config"];
                mLocalizationDetails = (Dictionary<string, object>)inConfig["localization_details"];
                mFailureTips = (Dictionary<string, object>)inConfig["failure_tips"];
                mLevelCompleteDialogues = (Dictionary<string, object>)inConfig["level_complete_dialogue"];
                mOfferPacks = (List<object>)inConfig["offer_packs"];
                mBoltSegments = (Dictionary<string, object>)inConfig["bolt_segments"];
                mPowerupUsageHints = (Dictionary<string, object>)inConfig["powerup_use_hints"];
                mComebackNotifs = (List<object>)inConfig["comeback_notifs"];
                mZodiacConfig = (List<object>)inConfig["zodiac_config"];
            }
        }

        /// <summary>
        /// The file names must match the names read in loadLocalGameConfig.
        /// </summary>
        public void writeToFile()
        {
            // Each collection is serialized with MiniJSON and encoded as UTF-8 bytes before
            // saving. loadLocalGameConfig reads the same names back from persistentDataPath.
            CIUtilities.Save("preset_words.json", System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(mPresetWords)));
            CIUtilities.Save("weather_poetry.json", System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(mWeatherWords)));
            CIUtilities.Save("inapp_details.json", System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(mInAppDetails)));
            CIUtilities.Save("powerup_details.json", System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(mPowerUpDetails)));
            CIUtilities.Save("achievement_infos.json", System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(mAchievementInfos)));
            CIUtilities.Save("letter_distributions.json", System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(mLetter_distribution)));
            CIUtilities.Save("initial_profile.json", System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(mInitialProfile)));
            CIUtilities.Save("tutorials.json", System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(mTutorials)));
            CIUtilities.Save("new_age_words.json", System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(mNewAgeWords)));
            CIUtilities.Save("two_letter_dict.json", System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(m2LetterWords)));
            CIUtilities.Save("level_details.json", System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(mLevelDetails)));
            CIUtilities.Save("game_settings.json", System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(mGameSettings)));
            CIUtilities.Save("version_upgrade.json", System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(mVersionUpgrade)));
            CIUtilities.Save("letter_classification.json", System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(mLetterClassification)));
            CIUtilities.Save("score_config.json", System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(mScoreConfig)));
            CIUtilities.Save("localization_details.json", System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(mLocalizationDetails)));
            CIUtilities.Save("failure_tips.json", System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(mFailureTips)));
            CIUtilities.Save("level_complete_dialogue.json", System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(mLevelCompleteDialogues)));
            CIUtilities.Save("offer_packs.json", System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(mOfferPacks)));
            CIUtilities.Save("bolt_segments.json", System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(mBoltSegments)));
            CIUtilities.Save("powerup_use_hints.json", System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(mPowerupUsageHints)));
            CIUtilities.Save("comeback_notifs.json", System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(mComebackNotifs)));
            CIUtilities.Save("zodiac_config.json", System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(mZodiacConfig)));
        }

        /// <summary>
        /// Empties the current collections first, then replaces each field with the parse of its
        /// file. If a file's top-level JSON type doesn't match the field's type, the cast throws
        /// InvalidCastException. Fields assigned before that point are loaded, and later ones stay
        /// cleared.
        /// </summary>
        public void loadLocalGameConfig()
        {
            unloadConfig();

            // Each path joins Unity's persistentDataPath and the file name with a forward slash.
            // MiniJSON turns the text from CIUtilities.getEncodedString into Dictionary<string,
            // object> for objects and List<object> for arrays.
            mPresetWords = (Dictionary<string, object>)MiniJSON.Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(UnityEngine.Application.persistentDataPath + "/preset_words.json")));
            mWeatherWords = (Dictionary<string, object>)MiniJSON.Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(UnityEngine.Application.persistentDataPath + "/weather_poetry.json")));
            mInAppDetails = (Dictionary<string, object>)MiniJSON.Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(UnityEngine.Application.persistentDataPath + "/inapp_details.json")));
            mPowerUpDetails = (Dictionary<string, object>)MiniJSON.Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(UnityEngine.Application.persistentDataPath + "/powerup_details.json")));
            mAchievementInfos = (Dictionary<string, object>)MiniJSON.Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(UnityEngine.Application.persistentDataPath + "/achievement_infos.json")));
            mLetter_distribution = (Dictionary<string, object>)MiniJSON.Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(UnityEngine.Application.persistentDataPath + "/letter_distributions.json")));
            mInitialProfile = (Dictionary<string, object>)MiniJSON.Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(UnityEngine.Application.persistentDataPath + "/initial_profile.json")));
            mTutorials = (List<object>)MiniJSON.Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(UnityEngine.Application.persistentDataPath + "/tutorials.json")));
            mNewAgeWords = (List<object>)MiniJSON.Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(UnityEngine.Application.persistentDataPath + "/new_age_words.json")));
            m2LetterWords = (List<object>)MiniJSON.Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(UnityEngine.Application.persistentDataPath + "/two_letter_dict.json")));
            mLevelDetails = (Dictionary<string, object>)MiniJSON.Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(UnityEngine.Application.persistentDataPath + "/level_details.json")));
            mGameSettings = (Dictionary<string, object>)MiniJSON.Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(UnityEngine.Application.persistentDataPath + "/game_settings.json")));
            mVersionUpgrade = (Dictionary<string, object>)MiniJSON.Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(UnityEngine.Application.persistentDataPath + "/version_upgrade.json")));
            mLetterClassification = (Dictionary<string, object>)MiniJSON.Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(UnityEngine.Application.persistentDataPath + "/letter_classification.json")));
            mScoreConfig = (Dictionary<string, object>)MiniJSON.Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(UnityEngine.Application.persistentDataPath + "/score_config.json")));
            mLocalizationDetails = (Dictionary<string, object>)MiniJSON.Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(UnityEngine.Application.persistentDataPath + "/localization_details.json")));
            mFailureTips = (Dictionary<string, object>)MiniJSON.Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(UnityEngine.Application.persistentDataPath + "/failure_tips.json")));
            mLevelCompleteDialogues = (Dictionary<string, object>)MiniJSON.Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(UnityEngine.Application.persistentDataPath + "/level_complete_dialogue.json")));
            mOfferPacks = (List<object>)MiniJSON.Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(UnityEngine.Application.persistentDataPath + "/offer_packs.json")));
            mBoltSegments = (Dictionary<string, object>)MiniJSON.Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(UnityEngine.Application.persistentDataPath + "/bolt_segments.json")));
            mPowerupUsageHints = (Dictionary<string, object>)MiniJSON.Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(UnityEngine.Application.persistentDataPath + "/powerup_use_hints.json")));
            mComebackNotifs = (List<object>)MiniJSON.Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(UnityEngine.Application.persistentDataPath + "/comeback_notifs.json")));
            mZodiacConfig = (List<object>)MiniJSON.Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(UnityEngine.Application.persistentDataPath + "/zodiac_config.json")));
        }


        /// <summary>
        /// Classifies inToCell relative to inFromCel on an inGridSize x inGridSize board numbered
        /// row by row. TOP is one row up at inFromCel + inGridSize and BOTTOM is at inFromCel -
        /// inGridSize. Same-row neighbors count as the lower diagonals when inFromCel's column
        /// index is even and as the upper diagonals when it is odd; the other diagonal pair lies
        /// one row away. Returns NOT_RELATED for a negative cell, a target past the last cell, or
        /// any cell that isn't a neighbor.
        /// </summary>
        private CIRelation getRelation(int inFromCel, int inToCell, int inGridSize)
        {
            //BASIC SANITY TEST
            if (inFromCel < 0 || inToCell < 0)
            {
                return CIRelation.NOT_RELATED;
            }
            if (inToCell >= (inGridSize * inGridSize))
            {
                return CIRelation.NOT_RELATED;
            }

            // True for column indexes 0, 2, 4 and so on; this parity decides which diagonal pair
            // lies in the same row. With size 5, cell 7 gives 7 % 5 = 2, so the value is true.
            bool isGridOddNumber = ((inFromCel % inGridSize) % 2) == 0;
            bool hasLeft = ((inFromCel % inGridSize) > 0) ? true : false; //Not in the left column
            // With size 5, cell 9 gives (9 + 1) % 5 = 0, so a right neighbor is ruled out and cell
            // 10, which starts the next row, can't match.
            bool hasRight = (((inFromCel + 1) % inGridSize) > 0) ? true : false; //Not in the right column

            //LEFT SIDE OF TOUCH CELL
            if (((inFromCel - 1) >= 0) && hasLeft && ((inFromCel - 1) == inToCell))
            {
                // With size 5, going from 7 (column 2) to 6 gives BOTTOM_LEFT, and going from 8
                // (column 3) to 7 gives TOP_LEFT.
                if (isGridOddNumber)
                {
                    return CIRelation.BOTTOM_LEFT;
                }

                {
                    return CIRelation.TOP_LEFT;
                }
            }
            //RIGHT side of touched cell
            else if (((inFromCel + 1) < (inGridSize * inGridSize)) && hasRight && (inFromCel + 1) == inToCell)
            {
                // With size 5, going from 7 to 8 gives BOTTOM_RIGHT, and going from 8 to 9 gives
                // TOP_RIGHT.
                if (isGridOddNumber)
                {
                    return CIRelation.BOTTOM_RIGHT;
                }

                {
                    return CIRelation.TOP_RIGHT;
                }
            }
            //TOP of touch cell
            else
            {
                // Reached only when the target isn't a valid same-row neighbor, so the remaining
                // candidates are the straight vertical neighbors and the diagonals one row up or
                // down.
                int cellNumAtTheTop = (inFromCel + inGridSize);
                if (cellNumAtTheTop < (inGridSize * inGridSize) && cellNumAtTheTop == inToCell)
                {
                    return CIRelation.TOP;
                }

                //BOTTOM of touch cell
                int cellNumAtTheBottom = (inFromCel - inGridSize);
                if (cellNumAtTheBottom >= 0 && cellNumAtTheBottom == inToCell)
                {
                    return CIRelation.BOTTOM;
                }

                //ALTERNATE CELLS ON TOP AND BOTTOM OF THE CHOSEN CELL
                if (isGridOddNumber)
                {

                    //If character that has been entered needs to be relationed to top right cell
                    if ((cellNumAtTheTop + 1) < (inGridSize * inGridSize) && ((cellNumAtTheTop + 1) == inToCell) && (inToCell %(inGridSize) != 0))
                    {
                        // Even column, row above at column + 1, e.g. size 5 from 7 to 13. The
                        // inToCell % inGridSize test rejects 10 when starting from 4, which would
                        // wrap into the first column of the next row.
                        return CIRelation.TOP_RIGHT;
                    }

                    //If character that has been entered needs to be relationed to top left cell
                    else if ((cellNumAtTheTop - 1) < (inGridSize * inGridSize) && hasLeft && ((cellNumAtTheTop - 1) == inToCell))
                    {
                        // Row above at column - 1, e.g. size 5 from 7 to 11. hasLeft blocks the
                        // wrap from a first-column cell such as 5, whose candidate 9 sits at the
                        // end of the row below.
                        return CIRelation.TOP_LEFT;
                    }
                }
                else
                {
                    //If character that has been entered needs to be connected to bottom right cell
                    if ((cellNumAtTheBottom + 1) >= 0 && hasRight && ((cellNumAtTheBottom + 1) == inToCell))
                    {
                        // Odd column, row below at column + 1, e.g. size 5 from 8 to 4. hasRight
                        // blocks the wrap from a last-column cell, such as size 4 cell 7 reaching
                        // 4.
                        return CIRelation.BOTTOM_RIGHT;
                    }

                    //if character that has been entered needs to be connected to bottom left cell
                    else if ((cellNumAtTheBottom - 1) >= 0 && ((cellNumAtTheBottom - 1) == inToCell))
                    {
                        // Row below at column - 1, e.g. size 5 from 8 to 2. An odd column index is
                        // at least 1, so column - 1 stays in the same row without a separate
                        // guard.
                        return CIRelation.BOTTOM_LEFT;
                    }
                }
            }

            // This is also the result for the cell itself and for anything farther than one step
            // away.
            return CIRelation.NOT_RELATED;
        }


        /// <summary>
        /// Returns the upper-left neighbor's index or -1. In this helper the row above is at inCell
        /// - inGridSize. For an even column the candidate is one row back and one column left; for
        /// an odd column it is the same-row cell to the left. With size 5, cell 7 gives 1 and cell
        /// 8 gives 7.
        /// </summary>
        public int getTopLeft(int inCell,int inGridSize)
        {
            int candidate = -1;

            bool isGridOddNumber = ((inCell % inGridSize) % 2) == 0;
            if(isGridOddNumber)
            {
                candidate = inCell - inGridSize - 1;
            }
            else
            {
                candidate = inCell - 1;
            }

            // Adjacency is tested from the candidate toward inCell, which rejects candidates that
            // wrapped to the other edge. With size 5, cell 10 (column 0) yields candidate 4, the
            // last cell of row 0. cellIsAdjacent(4, 10) fails on the column-parity test, so the
            // result is -1.
            if(cellIsAdjacent(candidate,inCell,inGridSize) == false)
            {
                candidate = -1;
            }
            else if(candidate >= (inGridSize * inGridSize) || candidate < 0)
            {
                candidate = -1;
            }

            return candidate;
        }

        /// <summary>
        /// Upper-right neighbor or -1. For an even column the candidate is one row back and one
        /// column right; for an odd column it is the same-row cell to the right. With size 5, cell
        /// 7 gives 3 and cell 8 gives 9.
        /// </summary>
        public int getTopRight(int inCell,int inGridSize)
        {
            int candidate = -1;

            bool isGridOddNumber = ((inCell % inGridSize) % 2) == 0;
            if(isGridOddNumber)
            {
                candidate = inCell - inGridSize + 1;
            }
            else
            {
                candidate = inCell + 1;
            }

            // With size 5, cell 4 (column 4) yields 4 - 5 + 1 = 0, which is in range but lies in
            // column 0. The adjacency test rejects it, so the result is -1.
            if(cellIsAdjacent(candidate,inCell,inGridSize) == false)
            {
                candidate = -1;
            }
            else if(candidate >= (inGridSize * inGridSize) || candidate < 0)
            {
                candidate = -1;
            }

            return candidate;
        }

        /// <summary>
        /// Lower-left neighbor or -1. For an even column the candidate is the same-row cell to the
        /// left; for an odd column it is one row forward and one column left. With size 5, cell 7
        /// gives 6 and cell 8 gives 12.
        /// </summary>
        public int getBottomLeft(int inCell,int inGridSize)
        {
            int candidate = -1;

            bool isGridOddNumber = ((inCell % inGridSize) % 2) == 0;
            if(isGridOddNumber)
            {
                candidate = inCell - 1;
            }
            else
            {
                candidate = inCell + inGridSize - 1;
            }

            if(cellIsAdjacent(candidate,inCell,inGridSize) == false)
            {
                candidate = -1;
            }
            else if(candidate >= (inGridSize * inGridSize) || candidate < 0)
            {
                candidate = -1;
            }

            return candidate;
        }

        /// <summary>
        /// Lower-right neighbor or -1. For an even column the candidate is the same-row cell to the
        /// right; for an odd column it is one row forward and one column right. With size 5, cell 7
        /// gives 8 and cell 8 gives 14.
        /// </summary>
        public int getBottomRight(int inCell,int inGridSize)
        {
            int candidate = -1;

            bool isGridOddNumber = ((inCell % inGridSize) % 2) == 0;
            if(isGridOddNumber)
            {
                candidate = inCell + 1;
            }
            else
            {
                candidate = inCell + inGridSize + 1;
            }

            if(cellIsAdjacent(candidate,inCell,inGridSize) == false)
            {
                candidate = -1;
            }
            else if(candidate >= (inGridSize * inGridSize) || candidate < 0)
            {
                // The range check still matters after adjacency passes. With size 5, cell 23
                // (column 3) yields 23 + 5 + 1 = 29, and cellIsAdjacent(29, 23) returns true
                // through 29's topCell - 1. Only this check turns the result into -1.
                candidate = -1;
            }

            return candidate;
        }

        /// <summary>
        /// True when inCell is a neighbor of firstCell under the same numbering as the four helpers
        /// above. Neighbors are the same-row cells on either side, the cells at ±inGridSize, and
        /// two diagonals chosen by firstCell's column parity. Returns false for firstCell -1, the
        /// helpers' no-cell marker, and for inCell off the board. firstCell itself is range-checked
        /// only against -1.
        /// </summary>
        public bool cellIsAdjacent(int firstCell,int inCell,int inGridSize)
        {
            if(firstCell == -1)
            {
                return false;
            }

            if(inCell < 0 || inCell >= (inGridSize * inGridSize))
            {
                return false;
            }

            bool firstColumn = ((firstCell % inGridSize) > 0) ? true : false; //Not in the left column
            bool lastColumn = (((firstCell + 1) % inGridSize) > 0) ? true : false; //Not in the right column

            //Cell at the left of the first cell
            if(((firstCell-1) >= 0) && firstColumn && ((firstCell-1) == inCell))
            {
                return true;
            }

            //Cell at the right of the first cell
            if(((firstCell+1) < (inGridSize * inGridSize)) && lastColumn && (firstCell + 1) == inCell)
            {
                return true;
            }

            // Only topCell's upper bound and bottomCell's lower bound are tested. The other bound
            // follows because inCell is already known to be on the board and the match requires
            // equality.
            int topCell = firstCell - inGridSize;
            if(topCell < (inGridSize * inGridSize) && topCell == inCell)
            {
                return true;
            }

            int bottomCell = firstCell + inGridSize;
            if(bottomCell >= 0 && bottomCell == inCell)
            {
                return true;
            }


            //Remaining cells are diagonal neighbors
            bool isGridOddNumber = ((firstCell % inGridSize) % 2) == 0;
            // For an even column, the diagonals are one row back (topCell ± 1) and must land in an
            // odd column. Requiring the opposite parity rejects a step that wrapped across a row
            // end, e.g. size 5 from 14 to 10.
            if(isGridOddNumber)
            {
               bool inCellIsOdd = ((inCell % inGridSize) % 2) == 0;
               if(inCellIsOdd)
               {
                   return false;
               }

               if((topCell+1) < (inGridSize * inGridSize) && (topCell+1) == inCell)
               {
                   return true;
               }

               if((topCell-1) < (inGridSize * inGridSize) && firstColumn && (topCell-1) == inCell)
               {
                   return true;
               }
            }

            else
            {
                // For an odd column, the diagonals are one row forward (bottomCell ± 1) and must
                // land in an even column. With size 5, starting from 8 the candidates are 12 and
                // 14.
                bool inCellIsOdd = ((inCell % inGridSize) % 2) == 0;
                if(inCellIsOdd == false)
                {
                    return false;
                }

                if((bottomCell+1) >= 0 && lastColumn && (bottomCell+1) == inCell)
                {
                    return true;
                }

                if((bottomCell-1) >= 0 && (bottomCell-1) == inCell)
                {
                    return true;
                }
            }


            return false;
        }

        /// <summary>
        /// Uses the player's current level, mapping 0 to level 1 so the lookup key is never
        /// "level_0".
        /// </summary>
        public List<object> getPowerupConfig(PowerupConfigType configType)
        {
            int current_level = CIGamePlayer.Instance().mCurrentLevel == 0 ? 1 : CIGamePlayer.Instance().mCurrentLevel;
            return getPowerupConfig(configType, current_level);
        }

        /// <summary>
        /// Looks up mLevelDetails["level_N"] and returns the booster list named by configType. A
        /// level missing from mLevelDetails throws KeyNotFoundException. If the level entry isn't a
        /// JSON object, the as-cast gives null and the next lookup throws. If the booster entry
        /// isn't an array, the caller receives null.
        /// </summary>
        public List<object> getPowerupConfig(PowerupConfigType configType, int level)
        {  
            // Level 12 gives the key "level_12"; the number is used as is, with no zero padding.
            string cur_level_key = string.Format("level_{0}", (level));
            string target_power_ups = string.Empty;

            switch (configType)
            {
                case PowerupConfigType.kPowerupConfigLevelBegin:
                    target_power_ups = "level_screen_boosters";
                    break;
                case PowerupConfigType.kPowerupConfigInGame:
                    target_power_ups = "in_game_boosters";
                    break;
                case PowerupConfigType.kPowerupConfigLevelLost:
                    target_power_ups = "out_game_boosters";
                    break;
                default:
                    DebugUtility.Log("Invalid Powerup Config Type!!");  
                break;
            }

            Dictionary<string, object> level_configs = mLevelDetails[cur_level_key] as Dictionary<string, object>; 
            List<object> power_ups = level_configs[target_power_ups] as List<object>;
            return power_ups;
        }

        /// <summary>
        /// Treats the number of entries in mLevelDetails as the highest level, which holds only
        /// while its keys are exactly level_1 through level_N. Returns 0 when the field is null.
        /// </summary>
        public int getMaxLevel()
        {
            int level_count = 0;
            if (mLevelDetails != null)
            {
                level_count = mLevelDetails.Count;
            }

            return level_count;
        }
    }
}
