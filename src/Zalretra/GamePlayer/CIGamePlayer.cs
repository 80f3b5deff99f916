/*
 * Holds the player's state for the level in play and its persistence. A single, lazily created
 * instance tracks score, moves, time, target-tile counts and word history. It decides win and loss
 * against the level configuration that CIGameEngine.mLevelDetails holds under "level_" plus the
 * level number. Long-lived progress lives in mLevelProgress, loaded from levelProgress.json at
 * construction: per-level records sit under its "levelprogress" entry, keyed "level" plus the
 * number, and typed get/set helpers cover other top-level keys. saveProgress writes this back,
 * along with analytics data kept apart in flurryData.json. A level in progress can be snapshotted
 * by saveGame and restored by loadGame then resumeGame, while initLevel, updateTotalScore,
 * hasLevelWon and hasLevelLost carry a level from start to end and set mLevelPlayStatus, which
 * drives the failure reason and tip text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using MiniJSON;
using Zalretra.Utilities;
using Zalretra.GameEngine;
using Zalretra.GameManager;
using Zalretra.DictionaryAPI;
using Zalretra.LocalizationManager;

namespace Zalretra.GamePlayer
{
    /// <summary>
    /// Outcome of the level in play. fetchSpecificTip uses each value's integer position as a tip
    /// key, so eNotClearedGoal, the sixth value, is looked up as "5"; reordering the values changes
    /// which tips load.
    /// </summary>
    public enum LevelPlayStatus { eInProgress, eCompleted, eOutOfMove, eTimeOver, eBoardFillup, eNotClearedGoal, eNotClearedGlaze, eNotClearedMoveTile, eTimedTileBurst }
    /// <summary>
    /// Numeric tile ids as used in level configuration. The first member is fixed at 1 and the rest
    /// follow in order, so GLAZED_TILE is 13 and HIDDEN_TILE is 21. getTileName switches on these
    /// ids, and 0 or anything above 21 falls to its default.
    /// </summary>
    public enum ClTileTypes
    {
        NORMAL_TILE = 1, GREEN_TILE, GOLD_TILE, SUPER_TILE, WILD_TILE, TIMED_TILE, BPOP_TILE, BPAPER_TILE, PTILE, DTILE, TUMBLE_TILE,
        BST_TILE, GLAZED_TILE, DGLAZED_TILE, PINNED_TILE, BMU_TILE, ETILE, INGREDIENT1_TILE, INGREDIENT2_TILE, INGREDIENT3_TILE, HIDDEN_TILE
    }
    /// <summary>
    /// saveGame stores this as its integer value and resumeGame casts it back, so the numbering
    /// must stay stable for saved games to restore correctly.
    /// </summary>
    public enum CIQuestState { eQuestNone = 0, eQuestBegin, eQuestEnd }
    public enum LevelMapState { eNone, eJustShowNextLevelAnim, eShowNextLevelAnimAndProceed, eShowOutOfLives }

    /// <summary>
    /// Single shared player-state object. It implements IDisposable only to clear its two
    /// dictionaries; every other field keeps its value.
    /// </summary>
    public class CIGamePlayer : IDisposable
    {
        /// <summary>
        /// Created on the first Instance() call and never replaced, not even by Dispose.
        /// </summary>
        private static CIGamePlayer instance;

        /// <summary>
        /// Set and read only through setAnimating and isAnimating; nothing else in this class
        /// changes it.
        /// </summary>
        private bool mIsAnimating = false;

        /**
         * Total Score by max limit
         */
        public int mTotalScore = 0;
        /**
         * Total rotation number
         */
        public int mTotalRotation = 0;
        /**
         * Total move count
         */
        public int mMoveCount = 0;
        /**
         * Current level being played
         */
        public int mCurrentLevel = 1;
        /**
         * Total spent time
         */
        public float mDuration = 0;
        /**
         * Target tile count
         */
        public int mTargetTiles1 = 0;
        /// <summary>
        /// Collected count toward the second entry of the level's target_tiles list, compared
        /// against that entry's "count" the same way mTargetTiles1 is compared against the first.
        /// </summary>
        public int mTargetTiles2 = 0;
        /**
         * Word history
         */
        public CIWordHistory mWordHistory; // all words in this game
        /**
         * If YES, GoTo Level Map page
         */
        public bool mGoToLevelMap = false;
        /**
         * Indicating game is over
         */
        public bool mGameOver = false;
        /// <summary>
        /// Both init methods reset this to eInProgress. hasLevelWon sets it to eCompleted, and
        /// updateLevelFailReason sets a failure value when hasLevelLost ends the level.
        /// </summary>
        public LevelPlayStatus mLevelPlayStatus;
        /**
         * level wise stars collected
         */
        public Dictionary<string, object> mLevelProgress;
        /**
         * Current game status
         */
        public Dictionary<string, object> mCurrentGame;

        public float mLifeTime = 0.0f;

        /// <summary>
        /// Moves granted during the level; every move limit computed here is target_moves plus this
        /// value. Cleared by both init methods and raised by AddExtraMoves.
        /// </summary>
        public int mAddedMoves = 0;
        /// <summary>
        /// Seconds granted during a timed level, added to target_duration when checking for
        /// time-out; cleared by both init methods.
        /// </summary>
        public int mAddedTime = 0;

        /// <summary>
        /// When set, hasLevelLost ends the level ahead of every other check, and the fail reason
        /// becomes a timed-tile burst.
        /// </summary>
        public bool mTimedTileBlast = false;
        /// <summary>
        /// Same role as mTimedTileBlast but for move tiles, checked right after it in every loss
        /// and reason method.
        /// </summary>
        public bool mMoveTileBlast = false;
        /// <summary>
        /// Becomes true on the first updateTotalScore of a level and goes back to false in both
        /// init methods.
        /// </summary>
        public bool mStartedPlayingLevel = false;
        public LevelMapState mShowNextLevelAnim;

        public CITutorialController.TutorialState mCompletedTutorial;

        /// <summary>
        /// Starting bolt count. It is saved and restored with the current game, and
        /// GetBoltBasedFlurryRangeParameter buckets it when a level is first attempted.
        /// </summary>
        public int mCash = 15;
        public int mHintsTime = 0;
        /// <summary>
        /// Within this class, only hasGlazeInTiles and resumeGame set this true, and both init
        /// methods clear it. getTotalNumberOfGlazeInLevel returns 0 while it is false, and the win,
        /// tip and challenge checks branch on it.
        /// </summary>
        public bool mIsGlazeLevel = false;
        public CIQuestState mQuestState;
        /// <summary>
        /// Starts true and is put back to true by both init methods.
        /// </summary>
        public bool mGamePaused = true;
        public bool mIsLaunchImageLoaded = false;
        public bool mCreditFBBonus = false;
        /// <summary>
        /// hasLevelWon sets this when the winning score beats the saved one or the level had no
        /// record; both init methods clear it.
        /// </summary>
        public bool mBestScore = false;

        /// <summary>
        /// Level numbers stored as boxed ints; Contains and Remove compare by value, so a plain int
        /// argument matches. The list is rebuilt from saved progress at construction and written
        /// back by storeCrownLevelsToFile.
        /// </summary>
        private List<object> mCrownedLevels;

        /// <summary>
        /// hasLevelWon manages this flag. A winning call sets it only when it was false and the
        /// move count equals the move limit exactly, and any other winning call clears it. A
        /// non-winning call where score, target tiles and glaze all pass sets it. initLevel clears
        /// it, but initLevelWithOutEvents leaves it unchanged.
        /// </summary>
        public bool mClearedWithLastMove = false;
        public bool mLevelUpAnimationRunning = false;
        /// <summary>
        /// saveGame includes this only when it is not null, and resumeGame sets it back to null
        /// when the key is absent.
        /// </summary>
        public string mCurrentHintProviderId = null;
        /// <summary>
        /// resumeGame restores this from the saved hint value, which saveGame took from
        /// PowerupManager rather than from this field.
        /// </summary>
        public int mCurrentHintCount = 0;

        // contains flurry specific data. This data has to be saved seperately and loaded seperately from levelProgress
        // Its because its called during the flurry init
        private Dictionary<string, object> mFlurryData = null;

        /// <summary>
        /// Loads levelProgress.json if present, otherwise starts with an empty "levelprogress"
        /// record map, then builds the crown list from it. The crown scan is bounded by
        /// CIGameEngine's mLevelDetails count, so if level configuration is not loaded yet the list
        /// comes out empty until fetchCrownedLevelsFromFile runs again.
        /// </summary>
        private CIGamePlayer()
        {
			mWordHistory = new CIWordHistory();

			mLevelProgress = new Dictionary<string, object>();
			string filePath = Application.persistentDataPath + "/levelProgress.json";
			if(File.Exists(filePath)) {
				// CIUtilities.getEncodedString turns the loaded bytes into text before MiniJSON
				// parses them. The parsed top-level object becomes mLevelProgress itself, holding
				// both the level records and every other progress key.
				mLevelProgress = (Dictionary<string, object>)Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(filePath)));
			} else {
				mLevelProgress.Add("levelprogress", new Dictionary<string, object>());
			}

			mCurrentGame = new Dictionary<string, object>();
            fetchCrownedLevelsFromFile();

		}

        #region SINGLETON
        /// <summary>
        /// Creates the object on first use. Because the constructor reads files, the first call
        /// also pays for loading progress.
        /// </summary>
        public static CIGamePlayer Instance()
        {
            if(instance == null)
            {
                instance = new CIGamePlayer();
            }

            return instance;
        }
        #endregion
        /// <summary>
        /// Copies the in-memory crown list into the saved level records as a "hasCrown" flag, then
        /// persists everything with saveProgress. The records are the dictionaries held inside
        /// mLevelProgress, so editing li updates them in place without reassigning.
        /// </summary>
        public void storeCrownLevelsToFile()
        {
            Dictionary<string, object> levels = CIGameEngine.Instance().mLevelDetails;
            Dictionary<string, object> savedLevels = mLevelProgress["levelprogress"] as Dictionary<string, object>;
            // Runs over the configured levels, so crowns above that range are not written.
            for(int i = 1; i <= levels.Count; i++)
            {
                // Saved levels are keyed "level" + number, while configuration uses "level_" +
                // number. Levels that have no saved record are skipped.
                if(savedLevels.ContainsKey("level" + i))
                {
                    Dictionary<string, object> li = (Dictionary<string, object>)savedLevels["level" + i];
                    // Both branches write the current membership, so a level removed from the list
                    // gets false rather than keeping an old true.
                    if (li.ContainsKey("hasCrown"))
                    {
                        li["hasCrown"] = isLevelExistInCrownList(i);
                    }
                    else
                    {
                        li.Add("hasCrown", isLevelExistInCrownList(i));
                    }
                }
            }
            saveProgress();
        }
        public int getNumberofCrowns()
        {
            int val = 0;
            if(mCrownedLevels != null)
            {
                val = mCrownedLevels.Count;
            }
            return val;
        }
        /// <summary>
        /// Rebuilds the crown list from saved records whose "hasCrown" flag is true, checking
        /// levels 1 through the configured level count. Levels with no record or no flag are left
        /// out, and saved crowns above the configured count are ignored. Example: records level1
        /// true, level2 false and level3 with no flag give [1].
        /// </summary>
        public void fetchCrownedLevelsFromFile()
        {
            Dictionary<string, object> levels = CIGameEngine.Instance().mLevelDetails;
            if (mCrownedLevels == null)
            {
                mCrownedLevels = new List<object>();
            }
            else
            {
                mCrownedLevels.Clear();
            }
            Dictionary<string, object> savedLevels = mLevelProgress["levelprogress"] as Dictionary<string, object>;
            for (int i = 1; i <= levels.Count; i++)
            {
                if (savedLevels.ContainsKey("level" + i))
                {
                    Dictionary<string, object> li = (Dictionary<string, object>)savedLevels["level" + i];
                    if (li.ContainsKey("hasCrown"))
                    {
                        if(Convert.ToBoolean(li["hasCrown"]))
                        {
                            mCrownedLevels.Add(i);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Replaces the list wholesale with the given levels, keeping any duplicates as given.
        /// Nothing is written to disk until storeCrownLevelsToFile runs.
        /// </summary>
        public void setCrownedLevels(int[] crownedlevels)
        {
            if (mCrownedLevels == null)
            {
                mCrownedLevels = new List<object>();
            }
            else
            {
                mCrownedLevels.Clear();
            }
            foreach (int level in crownedlevels)
            {
                mCrownedLevels.Add(level);
            }
        }
        /// <summary>
        /// False while the list has not been created; otherwise a by-value search of the boxed
        /// level numbers.
        /// </summary>
        public bool isLevelExistInCrownList(int level)
        {
            bool val = false;
            if(mCrownedLevels != null)
            {
                val = mCrownedLevels.Contains(level);
            }
            return val;
        }
        /// <summary>
        /// Adds or removes one level and does nothing if it is already in the requested state, so
        /// repeat calls have no further effect. Only the in-memory list changes.
        /// </summary>
        public void setCrownToLevel(int level, bool val)
        {
            if(val == true)
            {
                if(!isLevelExistInCrownList(level))
                {
                    mCrownedLevels.Add(level);
                }
            }
            else
            {
                if(isLevelExistInCrownList(level))
                {
                    mCrownedLevels.Remove(level);
                }
            }           
        }
        /// <summary>
        /// Answers from saved records rather than from the in-memory list. A stored "hasCrown" flag
        /// decides when present. Without one, a record with zero stars is not crowned, and
        /// otherwise the stored score is passed to hasCrownForLevel. A level with no record is not
        /// crowned.
        /// </summary>
        public bool isCrownedLevel(int level)
        {
            bool val = false;
            Dictionary<string, object> savedLevels = Instance().mLevelProgress["levelprogress"] as Dictionary<string, object>;
            if (savedLevels.ContainsKey("level" + level))
            {
                Dictionary<string, object> li = (Dictionary<string, object>)savedLevels["level" + level];
                if (li.ContainsKey("hasCrown"))
                {
                    val = Convert.ToBoolean(li["hasCrown"]);
                }
                else 
                { 
                    if (Convert.ToInt16(li["Stars"]) <= 0)
                    {
                        val = false;
                    }
                    else
                    {
                        int currentScore = Convert.ToInt16(li["Score"]);
                        val = hasCrownForLevel(level, currentScore);
                    }
                }
                
            }
            return val;
        }

        /// <summary>
        /// Scans the gift list kept under "extramoves_gift" for an entry whose "level" equals
        /// inLevel. The value goes through ToDecimal first, so a number parsed as long or double
        /// compares the same. No list means false.
        /// </summary>
        public bool hasGiftMovesForLevel(int inLevel)
        {
            bool hasMoves = false;
            List<object> giftMovesConfig = GetExtraMovesGiftInProgress();
            if (giftMovesConfig != null)
            {
                for(int i = 0; i < giftMovesConfig.Count; i++)
                {
                    Dictionary<string, object> moveConfig = giftMovesConfig[i] as Dictionary<string, object>;
                    int gift_level = (int)Convert.ToDecimal(moveConfig["level"]);
                    if (gift_level == inLevel)
                    {
                        hasMoves = true;
                        break;
                    }
                }
            }
            return hasMoves;
        }

        /// <summary>
        /// Empties the progress and current-game dictionaries. The static instance keeps pointing
        /// at this object, so later Instance() calls return it with those dictionaries empty.
        /// </summary>
        public void Dispose()
        {
            mLevelProgress.Clear ();
            mCurrentGame.Clear ();
        }

        /// <summary>
        /// Snapshots the level in play into mCurrentGame and writes it to currentGame.json as UTF-8
        /// JSON. Enum fields are stored as ints, and each board cell from CIGameManager.mCellData
        /// becomes a small dictionary in list order, so resumeGame can write the cells back by
        /// index.
        /// </summary>
        public void saveGame()
        {
            // Cleared first because Add throws on a duplicate key, and a second save would
            // otherwise collide with the entries left by the first.
            mCurrentGame.Clear ();
            mCurrentGame.Add("mTotalScore", mTotalScore);
            mCurrentGame.Add("mTotalRotation", mTotalRotation);
            // The hint count saved here is read from the PowerupManager value for
            // kPowerupTypeStratergizer, not from mCurrentHintCount.
            mCurrentGame.Add("mCurrentHintCount", (int)System.Convert.ToDecimal(PowerupManager.SharedInstance().GetPowerupValue(PowerupType.kPowerupTypeStratergizer, 7, PowerupParam.kPowerupParamValue)));
            if(mCurrentHintProviderId != null)
            {
                mCurrentGame.Add("mCurrentHintProviderId",mCurrentHintProviderId);
            }
            mCurrentGame.Add("mCurrentLevel", mCurrentLevel);
            mCurrentGame.Add("mCash", mCash);
            mCurrentGame.Add("mMoveCount", mMoveCount);
            mCurrentGame.Add("mDuration", mDuration);
            mCurrentGame.Add("mTargetTiles1", mTargetTiles1);
            mCurrentGame.Add("mTargetTiles2", mTargetTiles2);
            mCurrentGame.Add("mAddedMoves", mAddedMoves);
            mCurrentGame.Add("mAddedTime", mAddedTime);
            mCurrentGame.Add("mCompletedTutorial", (int)mCompletedTutorial);
            mCurrentGame.Add("mIsGlazeLevel", mIsGlazeLevel);
            mCurrentGame.Add("mQuestState", (int)mQuestState);

            mCurrentGame.Add("mGreenTileWords", mWordHistory.mGreenTileWords);
            mCurrentGame.Add("mGoldTileWords", mWordHistory.mGoldTileWords);
            mCurrentGame.Add("mSuperTileWords", mWordHistory.mSuperTileWords);
            mCurrentGame.Add("mTimedTileWords", mWordHistory.mTimedTileWords);
            mCurrentGame.Add("mWildTileWords", mWordHistory.mWildTileWords);
            mCurrentGame.Add("mIngredientTileWords", mWordHistory.mIngredientTileWords);

            List<object> cellDataArray = new List<object>();
            for (int i = 0; i < CIGameManager.Instance().mCellData.Count; i++)
            {
                Dictionary<string, object> cData = new Dictionary<string, object>();
                cData.Add("mChar", CIGameManager.Instance().mCellData[i].mChar);
                cData.Add("mType", (int)CIGameManager.Instance().mCellData[i].mType);
                cData.Add("mGlazeType", (int)CIGameManager.Instance().mCellData[i].mGlazeType);
                cData.Add("mPos", CIGameManager.Instance().mCellData[i].mPos);
                cData.Add("mTime", CIGameManager.Instance().mCellData[i].mTime);
                cData.Add("mMove", CIGameManager.Instance().mCellData[i].mMove);

                cellDataArray.Add(cData);
            }
            mCurrentGame.Add("mCellData", cellDataArray);

            CIUtilities.Save("currentGame.json", System.Text.Encoding.UTF8.GetBytes(Json.Serialize(mCurrentGame)));
        }
        /// <summary>
        /// True whenever currentGame.json exists; its content is not checked.
        /// </summary>
        public bool hasHalfCompleteGame()
        {
            bool hasGame = false;
            string fPath = Application.persistentDataPath + "/currentGame.json";
            if (System.IO.File.Exists(fPath))
            {
                hasGame = true;
            }
            return hasGame;
        }
        /// <summary>
        /// Removing the snapshot makes hasHalfCompleteGame report false afterwards.
        /// </summary>
        public void deleteGame()
        {
            string fPath = Application.persistentDataPath + "/currentGame.json";
            if (System.IO.File.Exists(fPath))
            {
                CIUtilities.Delete(fPath);
            }
        }
        /// <summary>
        /// Replaces mCurrentGame with the parsed snapshot; with no file the dictionary stays as it
        /// was. Fields reach the player and the board only through a later resumeGame.
        /// </summary>
        public void loadGame()
        {
            string fPath = Application.persistentDataPath + "/currentGame.json";
            if (System.IO.File.Exists(fPath))
            {
                mCurrentGame.Clear();
                byte[] decodedBytes = CIUtilities.Load(fPath);
                mCurrentGame = (Dictionary<string, object>)Json.Deserialize(CIUtilities.getEncodedString(decodedBytes));
            }
        }
        /// <summary>
        /// Applies a snapshot loaded by loadGame. Fields go back onto this object, and cells go
        /// onto CIGameManager.mCellData by index, which must already hold at least as many cells as
        /// were saved. The "mCurrentLevel" key marks a usable snapshot; without it nothing changes.
        /// Every number is read with Convert.ToInt16, so a value outside -32768..32767 throws
        /// OverflowException, and mDuration comes back rounded to a whole number.
        /// </summary>
        public void resumeGame()
        {
            if (mCurrentGame.ContainsKey("mCurrentLevel"))
            {
                mTotalScore = Convert.ToInt16(mCurrentGame["mTotalScore"]);
                // A snapshot without this key resumes with no rotations.
                if (mCurrentGame.ContainsKey("mTotalRotation"))
                {
                    mTotalRotation = Convert.ToInt16(mCurrentGame["mTotalRotation"]);
                }
                else
                {
                    mTotalRotation = 0;
                }
                mCurrentLevel = Convert.ToInt16(mCurrentGame["mCurrentLevel"]);
                if (mCurrentGame.ContainsKey("mCurrentHintProviderId"))
                {
                    mCurrentHintProviderId = mCurrentGame["mCurrentHintProviderId"].ToString();
                }
                else
                {
                    mCurrentHintProviderId = null;
                }
                mCash = Convert.ToInt16(mCurrentGame["mCash"]);
                mCurrentHintCount = Convert.ToInt16(mCurrentGame["mCurrentHintCount"]);
                mMoveCount = Convert.ToInt16(mCurrentGame["mMoveCount"]);
                mDuration = Convert.ToInt16(mCurrentGame["mDuration"]);
                mTargetTiles1 = Convert.ToInt16(mCurrentGame["mTargetTiles1"]);
                mTargetTiles2 = Convert.ToInt16(mCurrentGame["mTargetTiles2"]);
                mAddedMoves = Convert.ToInt16(mCurrentGame["mAddedMoves"]);
                mAddedTime = Convert.ToInt16(mCurrentGame["mAddedTime"]);
                mCompletedTutorial = (CITutorialController.TutorialState)Convert.ToInt16(mCurrentGame["mCompletedTutorial"]);
                // The value was saved as a bool; Convert.ToInt16(true) is 1, so this gives the
                // saved flag back.
                mIsGlazeLevel = Convert.ToInt16(mCurrentGame["mIsGlazeLevel"]) == 1 ? true : false;
                mQuestState = (CIQuestState)Convert.ToInt16(mCurrentGame["mQuestState"]);

                mWordHistory.mGreenTileWords = Convert.ToInt16(mCurrentGame["mGreenTileWords"]);
                mWordHistory.mGoldTileWords = Convert.ToInt16(mCurrentGame["mGoldTileWords"]);
                mWordHistory.mSuperTileWords = Convert.ToInt16(mCurrentGame["mSuperTileWords"]);
                mWordHistory.mTimedTileWords = Convert.ToInt16(mCurrentGame["mTimedTileWords"]);
                mWordHistory.mIngredientTileWords = Convert.ToInt16(mCurrentGame["mIngredientTileWords"]);
                mWordHistory.mWildTileWords = Convert.ToInt16(mCurrentGame["mWildTileWords"]);
                //Save for Best Word Marker
                mWordHistory.mCachedGreenTileWords = mWordHistory.mGreenTileWords;
                mWordHistory.mCachedGoldTileWords = mWordHistory.mGoldTileWords;

                // Cells are matched by their position in the list, so the board must be in the
                // same order as when saveGame ran.
                List<object> arr = (List<object>)mCurrentGame["mCellData"];
                for (int i = 0; i < arr.Count; i++)
                {
                    Dictionary<string, object> dic = (Dictionary<string, object>)arr[i];
                    CIGameManager.Instance().mCellData[i].mChar = Convert.ToChar(dic["mChar"]);
                    CIGameManager.Instance().mCellData[i].mType = (CICellType)Convert.ToInt16(dic["mType"]);
                    CIGameManager.Instance().mCellData[i].mGlazeType = (CICellType)Convert.ToInt16(dic["mGlazeType"]);
                    CIGameManager.Instance().mCellData[i].mPos = Convert.ToInt16(dic["mPos"]);
                    CIGameManager.Instance().mCellData[i].mTime = Convert.ToInt16(dic["mTime"]);
                    // A cell saved without "mMove" gets -1.
                    if (dic.ContainsKey("mMove"))
                    {
                        CIGameManager.Instance().mCellData[i].mMove = Convert.ToInt16(dic["mMove"]);
                    }
                    else
                    {
                        CIGameManager.Instance().mCellData[i].mMove = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Called once per move. It adds CIGameManager's mCurrent_Score to the running total,
        /// counts the move and marks the level as started. Example: a total of 1200 and a move
        /// scoring 150 give 1350, with one more move counted.
        /// </summary>
        public int updateTotalScore()
        {
            mTotalScore += CIGameManager.Instance().mCurrent_Score;
            mMoveCount++;
            mStartedPlayingLevel = true;

            return mTotalScore;
        }

        public void setAnimating(bool inValue)
        {
            mIsAnimating = inValue;
        }

        public bool isAnimating()
        {
            return mIsAnimating;
        }

        /// <summary>
        /// Loads gen_dict.json only while the general word list is empty, so repeat calls do not
        /// reload it.
        /// </summary>
        private void loadDictionary()
        {
            if(CIDictionaryAPI.Instance().m_GeneralWordList.Count == 0)
            {
                string fName = "gen_dict.json";
                CIDictionaryAPI.Instance().loadWordList(fName);
            }
        }

        /// <summary>
        /// Loads the word list and, if no levels are configured yet, the local game configuration.
        /// Each step is skipped when its data is already present.
        /// </summary>
        public void loadGameConfigs()
        {
            loadDictionary();
            if(CIGameEngine.Instance().mLevelDetails.Count == 0)
            {
                CIGameEngine.Instance().loadLocalGameConfig();
            }
        }

        public bool isConfigLoaded()
        {
            return CIGameEngine.Instance().mLevelDetails.Count > 0;
        }

        /// <summary>
        /// Resets per-level counters and flags before a level starts, then increments the attempt
        /// count for mCurrentLevel and posts the analytics events. mCurrentLevel must therefore
        /// already hold the level about to be played. Attempt counts change only in memory until
        /// saveProgress runs.
        /// </summary>
        public void initLevel()
        {
            mMoveCount = 0;
            mDuration = 0.0f;
            mTargetTiles1 = 0;
            mTargetTiles2 = 0;
            mTotalScore = 0;
            mTotalRotation = 0;
            mAddedMoves = 0;
            mAddedTime = 0;
            mClearedWithLastMove = false;
            mGameOver = false;
            mTimedTileBlast = false;
            mMoveTileBlast = false;
            mStartedPlayingLevel = false;
            mGamePaused = true;
            mIsGlazeLevel = false;
            mWordHistory.resetWordHistory();
            mLevelPlayStatus = LevelPlayStatus.eInProgress;
            mBestScore = false;

            UpdateAttempts();
            UpdateFlurryAttempts();
            LogLocationEventToFlurry();
            LogPushNotificationEventToFlurry();
        }

        /// <summary>
        /// Performs the same resets as initLevel without counting an attempt or posting events.
        /// Unlike initLevel, it leaves mClearedWithLastMove as it was.
        /// </summary>
        public void initLevelWithOutEvents()
        {
            mMoveCount = 0;
            mDuration = 0.0f;
            mTargetTiles1 = 0;
            mTargetTiles2 = 0;
            mTotalRotation = 0;
            mTotalScore = 0;
            mAddedMoves = 0;
            mAddedTime = 0;
            mGameOver = false;
            mTimedTileBlast = false;
            mMoveTileBlast = false;
            mStartedPlayingLevel = false;
            mGamePaused = true;
            mIsGlazeLevel = false;
            mWordHistory.resetWordHistory();
            mLevelPlayStatus = LevelPlayStatus.eInProgress;
            mBestScore = false;
        }

        /// <summary>
        /// Increments the counter stored under "level_attempt_" plus the level number in
        /// mLevelProgress, starting from 0 when absent; levelFailureTip reads this count.
        /// </summary>
        private void UpdateAttempts()
        {
            string attemptKey = string.Format("level_attempt_{0}", mCurrentLevel.ToString());
            int attempts = GetIntInProgress(attemptKey);
            attempts += 1;
            SetIntInProgress(attemptKey, attempts);
        }


        /*
         *  YES, if have cleared level for points as well as glaze tiles
         *  and, target tile checking done
         */
        public bool canPassTargetTileCheck()
        {
            // Returns true when the level has no target tiles or the first two target counts have
            // both been reached. canPass1 and canPass2 are true when a target is still short,
            // despite their names. Example: targets with counts 5 and 3, and 5 and 2 collected,
            // give false because the second target is short.
            bool ret = true;

            Dictionary<string, object> level = (Dictionary<string, object>) CIGameEngine.Instance().mLevelDetails["level_" + mCurrentLevel];
            List<object> targetTileDetails = (List<object>)level["target_tiles"];
            if (targetTileDetails.Count > 0)
            {

                bool canPass1 = mTargetTiles1 < Convert.ToInt16(((Dictionary<string, object>) targetTileDetails[0])["count"]);
                bool canPass2 = false;

                if (targetTileDetails.Count > 1)
                {
                    canPass2 = mTargetTiles2 < Convert.ToInt16(((Dictionary<string, object>) targetTileDetails[1])["count"]);
                }

                if (canPass1 || canPass2)
                {
                    ret = false;
                }
            }

            return ret;
        }

        /// <summary>
        /// Picks the tile type a goal tip should name. It returns the first target's type while
        /// that target is still short, otherwise the second target's type when one exists, and
        /// otherwise 0. The second type is returned even if that target is also met.
        /// </summary>
        private int targetTileID()
        {
            int tileID = 0;
            Dictionary<string, object> level = (Dictionary<string, object>) CIGameEngine.Instance().mLevelDetails["level_" + mCurrentLevel];
            List<object> targetTileDetails = (List<object>)level["target_tiles"];
            if (targetTileDetails.Count > 0)
            {
                if (mTargetTiles1 < Convert.ToInt16(((Dictionary<string, object>) targetTileDetails[0])["count"]))
                {
                    tileID = Convert.ToInt16(((Dictionary<string, object>) targetTileDetails[0])["type"]);
                }

                if (targetTileDetails.Count > 1 && tileID == 0)
                {
                    tileID = Convert.ToInt16(((Dictionary<string, object>) targetTileDetails[1])["type"]);
                }
            }
            return tileID;
        }

        /// <summary>
        /// Score still needed for one star: target_score[0] minus the total. The result goes
        /// negative once the target is passed, e.g. a target of 3000 with 3400 scored gives -400.
        /// </summary>
        public int getScoreLeft()
        {
            int scoreleft = 0;

            Dictionary<string, object> leveldetail = (Dictionary<string, object>) CIGameEngine.Instance().mLevelDetails["level_" + mCurrentLevel];
            List<object> targetscore = (List<object>)leveldetail["target_score"];
            scoreleft = Convert.ToInt16(targetscore[0]) - mTotalScore;

            return scoreleft;
        }

        /// <summary>
        /// Remaining target tiles summed across up to two targets, each clamped at 0 so an
        /// over-collected target does not hide a short one. Example: counts 5 and 3 with 7 and 1
        /// collected give 0 + 2 = 2. Returns 0 when there are no targets or all are met.
        /// </summary>
        public int getTilesLeft()
        {
            int tilesleft = 0;

            Dictionary<string, object> leveldetail = (Dictionary<string, object>) CIGameEngine.Instance().mLevelDetails["level_" + mCurrentLevel];
            List<object> targetTileDetails = (List<object>)leveldetail["target_tiles"];
            if ((targetTileDetails.Count > 0) && (!canPassTargetTileCheck()))
            {
                int tiles1 = Convert.ToInt16(((Dictionary<string, object>)targetTileDetails[0])["count"]) - mTargetTiles1;
                int tiles2 = 0;
                if (targetTileDetails.Count > 1)
                {
                    tiles2 = Convert.ToInt16(((Dictionary<string, object>)targetTileDetails[1])["count"]) - mTargetTiles2;
                }

                tiles1 = tiles1 > 0 ? tiles1 : 0;
                tiles2 = tiles2 > 0 ? tiles2 : 0;
                tilesleft = tiles1 + tiles2;
            }
            return tilesleft;
        }

        /// <summary>
        /// Builds a near-miss hint for a single unmet goal. It returns an empty string when several
        /// goals are unmet or none is within its margin. Checks run in order: few glazes left, then
        /// target tiles, then score within the margin. Example: a score margin of 500, a target of
        /// 3000 and a total of 2700 give the score tip formatted with 300.
        /// </summary>
        public string preFailureTip()
        {
            Dictionary<string, object> level = (Dictionary<string, object>) CIGameEngine.Instance().mLevelDetails["level_" + mCurrentLevel];
            List<object> targetscore = (List<object>)level["target_score"];
            int scoreleft = Convert.ToInt16(targetscore[0]) - mTotalScore;

            List<object> targetTileDetails = (List<object>)level["target_tiles"];

            // Both margins come from the "pre_fail_margin" settings object; a missing key throws
            // here, before any check runs.
            int approxScore = Convert.ToInt16(((Dictionary<string, object>) CIGameEngine.Instance().mGameSettings["pre_fail_margin"])["score"]);
            int approxGlaze = Convert.ToInt16(((Dictionary<string, object>) CIGameEngine.Instance().mGameSettings["pre_fail_margin"])["glaze"]);
            string tipText = string.Empty;

            if (!isMultiReasonFail())
            {
                // The glaze tip needs a glaze level with between 1 and the glaze margin tiles
                // still glazed.
                if (CIGameManager.Instance().numberOfGlazes() <= approxGlaze && mIsGlazeLevel && CIGameManager.Instance().numberOfGlazes() > 0)
                {
                    tipText = CILocalizationManager.Instance().Get("preFailureTipOnGlazeTiles");
                    tipText = string.Format(tipText, CIGameManager.Instance ().numberOfGlazes().ToString());
                }
                else if (targetTileDetails.Count > 0 && (!canPassTargetTileCheck()))
                {
                    int tiles1 = Convert.ToInt16(((Dictionary<string, object>)targetTileDetails[0])["count"]) - mTargetTiles1;
                    int tiles2 = 0;

                    if (targetTileDetails.Count > 1)
                    {
                        tiles2 = Convert.ToInt16(((Dictionary<string, object>)targetTileDetails[1])["count"]) - mTargetTiles2;
                    }

                    tiles1 = tiles1 > 0 ? tiles1 : 0;
                    tiles2 = tiles2 > 0 ? tiles2 : 0;
                    int tilesleft1 = tiles1 + tiles2;

                    // More than one tile left selects the plural text key.
                    if (tilesleft1 > 1)
                    {
                        tipText = CILocalizationManager.Instance().Get("preFailureTipOnGoals");
                    }
                    else
                    {
                        tipText = CILocalizationManager.Instance().Get("preFailureTipOnGoal");
                    }
                    tipText = string.Format(tipText, tilesleft1.ToString());
                }
                else if (scoreleft < approxScore && scoreleft > 0)
                {
                    tipText = CILocalizationManager.Instance().Get("preFailureTipOnTarget");
                    tipText = string.Format(tipText, scoreleft);
                }
            }

            return tipText;
        }

        /// <summary>
        /// Counts unmet goals among three: glazed tiles remaining on a glaze level, target tiles
        /// short, and score below target_score[0]. Returns true when two or more are unmet, which
        /// makes preFailureTip stay silent.
        /// </summary>
        public bool isMultiReasonFail()
        {
            int reasonTotal = 0;

            Dictionary<string, object> level = (Dictionary<string, object>) CIGameEngine.Instance().mLevelDetails["level_" + mCurrentLevel];
            List<object> targetscore = (List<object>)level["target_score"];
            int scoreleft = Convert.ToInt16(targetscore[0]) - mTotalScore;

            List<object> targetTileDetails = (List<object>)level["target_tiles"];

            if (mIsGlazeLevel && CIGameManager.Instance().numberOfGlazes() > 0)
            {
                reasonTotal++;
            }

            if (targetTileDetails.Count > 0 && (!canPassTargetTileCheck()))
            {
                reasonTotal++;
            }

            if (scoreleft > 0)
            {
                reasonTotal++;
            }
            return reasonTotal > 1;
        }

        /// <summary>
        /// True only when score, target tiles and glaze all pass, ignoring moves and time;
        /// shouldRemindMoves uses it to skip the reminder once the goals are met.
        /// </summary>
        private bool canPassLevel()
        {
            bool ret = false;
            //Score
            bool canPass1 = true;
            //Target
            bool canPass2 = true;
            //Glaze
            bool canPass3 = true;

            canPass3 = CIGameManager.Instance().canPassGalzeTileCheck();

            //Score
            Dictionary<string, object> level = (Dictionary<string, object>) CIGameEngine.Instance().mLevelDetails["level_" + mCurrentLevel];
            List<object> targetscore = (List<object>)level["target_score"];
            if (mTotalScore < Convert.ToInt16(targetscore[0]))
            {
                canPass1 = false;
            }

            //For Target Tiles
            if (!canPassTargetTileCheck())
            {
                canPass2 = false;
            }

            if (canPass1 && canPass2 && canPass3)
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Decides whether the level state counts as passed for the challenges display. On glaze or
        /// target-tile levels only target tiles and glaze must pass and the score is ignored; other
        /// levels need only the score. The result is always false once mGameOver is set.
        /// </summary>
        public bool canShowGameInChallenges()
        {
            bool ret = false;
            //Score
            bool canPass1 = true;
            //Target
            bool canPass2 = true;
            //Glaze
            bool canPass3 = true;

            canPass3 = CIGameManager.Instance().canPassGalzeTileCheck();

            //Score
            Dictionary<string, object> level = (Dictionary<string, object>) CIGameEngine.Instance().mLevelDetails["level_" + mCurrentLevel];
            List<object> targetscore = (List<object>)level["target_score"];
            List<object> targetTileDetails = (List<object>)level["target_tiles"];
            if (mTotalScore < Convert.ToInt16(targetscore[0]))
            {
                canPass1 = false;
            }

            //For Target Tiles
            if (!canPassTargetTileCheck())
            {
                canPass2 = false;
            }

            if (mIsGlazeLevel || targetTileDetails.Count > 0)
            {
                if (canPass2 && canPass3)
                {
                    ret = true;
                }
            }
            else if (canPass1)
            {
                ret = true;
            }

            ret = ret && Instance().mGameOver == false;
            return ret;
        }

        /// <summary>
        /// Unlocks each level in the inclusive range; from greater than to does nothing. Changes
        /// stay in memory until saveProgress runs.
        /// </summary>
        public void unlockLevelsFromTo(int from, int to)
        {
            if (from <= to)
            {
                for (int i = from; i <= to; i++)
                {
                    unlockLevel(i);
                }
            }
        }

        /// <summary>
        /// Writes a passing record for one level: the score is set one above target_score[0], the
        /// time to target_duration or 0, and the stars are derived from that score. An existing
        /// record is overwritten, not merged. A level missing from configuration is skipped through
        /// the caught lookup failure. Afterwards any paywall configured after this level is
        /// enabled.
        /// </summary>
        private void unlockLevel(int level)
        {
            int score = 0;
            int duration = 0;
            Dictionary<string, object> leveldetail = null;
            try
            {
                leveldetail = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + level];
            }
            catch { }

            if (leveldetail != null)
            {
                List<object> targetscore = (List<object>)leveldetail["target_score"];
                try
                {
                    duration = Convert.ToInt16(leveldetail["target_duration"]);
                }
                catch
                {
                    duration = 0;
                }
                // Example: target_score [1000, 2000, 3000] gives a stored score of 1001 and one
                // star.
                score = Convert.ToInt16(targetscore[0]) + 1;

                Dictionary<string, object> savedLevels = mLevelProgress["levelprogress"] as Dictionary<string, object>;
                if (savedLevels.ContainsKey("level" + level))
                {
                    Dictionary<string, object> li = (Dictionary<string, object>)savedLevels["level" + level];
                    li["Time"] = duration;
                    li["Score"] = score;
                    int stars = getStarForScore(score, level);
                    li["Stars"] = stars;

                    savedLevels["level" + level] = li;
                }
                else
                {
                    Dictionary<string, object> stat = new Dictionary<string, object>();
                    stat.Add("Stars", getStarForScore(score, level));
                    stat.Add("Time", duration);
                    stat.Add("Score", score);
                    savedLevels.Add("level" + level, stat);
                }

                // A result of -1 leaves paywalls unchanged.
                int paywallType = PaywallManager.SharedInstance().GetPaywallTypeAfterLevel(level);
                if (paywallType != -1)
                {
                    PaywallManager.SharedInstance().EnablePaywall((PaywallType)paywallType);
                }
            }
        }

        /// <summary>
        /// Checks whether the level is won and, if so, ends it: adds CIGameManager's bonus score,
        /// updates or creates the saved record and calls saveProgress. Winning needs score, target
        /// tiles and glaze to pass, plus all moves used when there is a move limit. Tumble mode,
        /// target-tile levels and glaze levels without targets skip the move rule. The bonus is
        /// added on every call that returns true.
        /// </summary>
        public bool hasLevelWon()
        {
            bool ret = false;
            //Move
            bool canPass1 = true;
            //Score
            bool canPass2 = true;
            //Target
            bool canPass3 = true;
            //Glaze
            bool canPass4 = true;

            canPass4 = CIGameManager.Instance().canPassGalzeTileCheck();
            Dictionary<string, object> level = (Dictionary<string, object>) CIGameEngine.Instance().mLevelDetails["level_" + mCurrentLevel];
            // The move limit includes moves added during play; a limit of 0 or less turns the move
            // rule off.
            int moves = Convert.ToInt16(level["target_moves"]) + mAddedMoves;
            List<object> targetscore = (List<object>)level["target_score"];
            List<object> targetTileDetails = (List<object>)level["target_tiles"];

            if (mTotalScore < Convert.ToInt16(targetscore[0]))
            {
                canPass2 = false;
            }

            // Example: a limit of 20 with 18 moves used fails the move rule, so a plain score
            // level is not won yet even with the score reached.
            if (moves > 0 && mMoveCount < moves)
            {
                canPass1 = false;
            }

            //For Target Tiles
            if (!canPassTargetTileCheck())
            {
                canPass3 = false;
            }

            if (canPass1 && canPass2 && canPass3 && canPass4)
            {
                ret = true;
            }
            else if (CIGameManager.Instance().mGameMode == CIGameMode.eTumble && canPass2 && canPass3 && canPass4)
            {
                ret = true;
            }
            // for tile mode levels
            else if (targetTileDetails.Count > 0 && canPass2 && canPass3 && canPass4)
            {
                ret = true;
            }
            else if (targetTileDetails.Count <= 0 && canPass2 && mIsGlazeLevel && canPass4)
            {
                ret = true;
            }

            if (ret)
            {
                if (!mClearedWithLastMove && mMoveCount == moves)
                {
                    mClearedWithLastMove = true;
                }
                else
                {
                    mClearedWithLastMove = false;
                }

                mGameOver = ret;
                mLevelPlayStatus = LevelPlayStatus.eCompleted;

                int bonusScore = CIGameManager.Instance().getBonusScores();

                // The bonus goes into the total before the record is compared, so the saved best
                // score and stars include it.
                Instance().mTotalScore += bonusScore;

                Dictionary<string, object> savedLevels = mLevelProgress["levelprogress"] as Dictionary<string, object>;
                if (savedLevels.ContainsKey("level" + mCurrentLevel))
                {
                    Dictionary<string, object> li = (Dictionary<string, object>)savedLevels["level" + mCurrentLevel];
                    // The saved time keeps the lower of old and new, while the score and stars
                    // only ever rise.
                    if (mDuration < Convert.ToInt16(li["Time"]))
                    {
                        li["Time"] = mDuration;
                    }

                    if (mTotalScore > Convert.ToInt16(li["Score"]))
                    {
                        li["Score"] = mTotalScore;
                        mBestScore = true;
                    }
                    int currentStar = getStarForScore(mTotalScore);
                    if (currentStar > Convert.ToInt16(li["Stars"]))
                    {
                        li["Stars"] = currentStar;
                    }
                    savedLevels["level" + mCurrentLevel] = li;
                }
                else
                {
                    Dictionary<string, object> stat = new Dictionary<string, object>();
                    stat.Add("Stars", getStarForScore(mTotalScore));
                    stat.Add("Time", mDuration);
                    stat.Add("Score", mTotalScore);
                    savedLevels.Add("level" + mCurrentLevel, stat);
                    mBestScore = true;
                }

                saveProgress();
            }
            else if (canPass2 && canPass3 && canPass4)
            {
                mClearedWithLastMove = true;
            }

            return ret;
        }

        /// <summary>
        /// Writes mLevelProgress to levelProgress.json. Once the analytics dictionary has been
        /// loaded or created, that dictionary is written to flurryData.json too.
        /// </summary>
        public void saveProgress()
        {
            CIUtilities.Save("levelProgress.json", System.Text.Encoding.UTF8.GetBytes((Json.Serialize(mLevelProgress))));
            if (mFlurryData != null)
            {
                CIUtilities.Save("flurryData.json", System.Text.Encoding.UTF8.GetBytes((Json.Serialize(mFlurryData))));
            }
        }

        /// <summary>
        /// Stars for the current level from the three thresholds in target_score, tested from the
        /// highest down. Example: thresholds [1000, 2000, 3000] and 2500 give 2, while 999 gives 0.
        /// </summary>
        public int getStarForScore(int inTotalScore)
        {
            int star = 0;

            Dictionary<string, object> level = (Dictionary<string, object>) CIGameEngine.Instance().mLevelDetails["level_" + mCurrentLevel];
            List<object> targetscore = (List<object>)level["target_score"];
            if (inTotalScore >= Convert.ToInt16(targetscore[2]))
            {
                star = 3;
            }
            else if (inTotalScore >= Convert.ToInt16(targetscore[1]))
            {
                star = 2;
            }
            else if (inTotalScore >= Convert.ToInt16(targetscore[0]))
            {
                star = 1;
            }

            return star;
        }

        /// <summary>
        /// Uses the same thresholds for any level; a level missing from configuration yields 0
        /// stars instead of throwing at the lookup.
        /// </summary>
        public int getStarForScore(int inTotalScore, int level)
        {
            int star = 0;

            Dictionary<string, object> leveldetail = null;
            try
            {
                leveldetail = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + level];
            }
            catch { }

            if (leveldetail != null)
            {
                List<object> targetscore = (List<object>)leveldetail["target_score"];
                if (inTotalScore >= Convert.ToInt16(targetscore[2]))
                {
                    star = 3;
                }
                else if (inTotalScore >= Convert.ToInt16(targetscore[1]))
                {
                    star = 2;
                }
                else if (inTotalScore >= Convert.ToInt16(targetscore[0]))
                {
                    star = 1;
                }
            }

            return star;
        }

        /// <summary>
        /// Maps a score onto a 0 to 3 scale, each band between thresholds filling linearly. Example
        /// with thresholds [1000, 2000, 3000]: 500 gives 0.5, 1500 gives 1.5, 2500 gives 2.5, and
        /// anything from 3000 up gives 3. The equality branches return whole stars, so a threshold
        /// equal to the one before it never divides by zero.
        /// </summary>
        public float getStarProgressForScore(int inTotalScore)
        {
            float progress = 0;

            Dictionary<string, object> level = (Dictionary<string, object>) CIGameEngine.Instance().mLevelDetails["level_" + mCurrentLevel];
            List<object> targetscore = (List<object>)level["target_score"];

            int star1 = Convert.ToInt16(targetscore[0]);
            int star2 = Convert.ToInt16(targetscore[1]);
            int star3 = Convert.ToInt16(targetscore[2]);
            if (inTotalScore < star1)
            {
                progress = (float)inTotalScore / star1;
            }
            else if (inTotalScore == star1)
            {
                progress = 1;
            }
            else if (inTotalScore < star2)
            {
                int val1 = inTotalScore - star1;
                int max = star2 - star1;
                progress = (float)val1 / max;
                progress += 1;
            }
            else if (inTotalScore == star2)
            {
                progress = 2;
            }
            else if (inTotalScore < star3)
            {
                int val1 = inTotalScore - star2;
                int max = star3 - star2;
                progress = (float)val1 / max;
                progress += 2;
            }
            else if (inTotalScore >= star3)
            {
                progress = 3;
            }

            return progress;
        }

        /// <summary>
        /// Picks a random localized tip for the current failure status from the "general_tips"
        /// section of mFailureTips, keyed by the status's integer as text. For eNotClearedGoal the
        /// entry is a further map keyed by the tile type from targetTileID. A missing entry leaves
        /// the result empty.
        /// </summary>
        private string fetchSpecificTip()
        {
            string tipText = string.Empty;
            string key = System.Convert.ToInt32(mLevelPlayStatus).ToString();

            Dictionary<string, object> tipInfo = (Dictionary<string, object>) CIGameEngine.Instance().mFailureTips["general_tips"];
            List<object> tips = null;
            if (mLevelPlayStatus == LevelPlayStatus.eNotClearedGoal)
            {
                Dictionary<string, object> goalInfo = (Dictionary<string, object>)tipInfo[key];
                int tileID = targetTileID();
                try
                {
                    tips = (List<object>)goalInfo[tileID.ToString()];
                }
                catch { }
            }
            else
            {
                try
                {
                    tips = (List<object>)tipInfo[key];
                }
                catch { }
            }

            if (tips != null)
            {
                // Random.Range with int bounds excludes the upper bound, so every index in the
                // list can be drawn.
                int index = UnityEngine.Random.Range(0, tips.Count);
                tipText = CILocalizationManager.Instance().Get(tips[index].ToString());
            }

            return tipText;
        }

        public bool hasCrownForLevel(int inLevel, int inScore)
        {
            bool flag = false;

            return flag;
        }

        /// <summary>
        /// Returns a tip for the failure screen; outVisibility is true only when the tip asks the
        /// player to log in. With tips_only_for_fb_users set, a player without a valid
        /// FacebookInterface session always gets the login tip. Otherwise, a logged-out player gets
        /// it once the attempt count reaches login_tip_attempts.
        /// </summary>
        public string levelFailureTip(out bool outVisibility)
        {
            outVisibility = false;
            string tipText = string.Empty;
            bool isLoginCompleted = false;

            string attemptKey = string.Format("level_attempt_{0}", Instance().mCurrentLevel.ToString());
            FacebookInterface fbInstance = FacebookInterface.SharedInstance();
            isLoginCompleted = fbInstance.isSessionValid();
            bool tipsOnlyForFBUsers = false;
            try
            {
                tipsOnlyForFBUsers = System.Convert.ToBoolean(CIGameEngine.Instance().mGameSettings["tips_only_for_fb_users"]);
            }
            catch { tipsOnlyForFBUsers = false; }

            if (tipsOnlyForFBUsers && !isLoginCompleted)
            {
                tipText = CILocalizationManager.Instance().Get("login_to_facebook_tip");
                outVisibility = true;
                return tipText;
            }

            if (!isLoginCompleted && !tipsOnlyForFBUsers)
            {
                int loginTipAttempts = 0;
                try
                {
                    // A missing login_tip_attempts becomes 0, which every attempt count meets, so
                    // logged-out players then always see the login tip.
                    loginTipAttempts = Convert.ToInt32(CIGameEngine.Instance().mFailureTips["login_tip_attempts"]);
                }
                catch { loginTipAttempts = 0; }

                int attemptCount = Instance().GetIntInProgress(attemptKey, 0);
                if (loginTipAttempts <= attemptCount)
                {
                    tipText = CILocalizationManager.Instance().Get("login_to_facebook_tip");
                    outVisibility = true;
                    return tipText;
                }
            }

            // display_logic lists the attempt counts at which a tip appears. Matching its last
            // entry above level 10 gives a booster tip instead. Example: [3, 5, 8] on level 12
            // gives the booster tip at 8 attempts, a status tip at 3 or 5, and nothing at 4; on
            // level 10 or below, 8 gives a status tip.
            List<object> levels = (List<object>)CIGameEngine.Instance().mFailureTips["display_logic"];
            int attemptEntry = Instance().GetIntInProgress(attemptKey, 0);
            int lastElementValue = 0;
            lastElementValue = System.Convert.ToInt32(levels[levels.Count - 1]);
            if (attemptEntry == lastElementValue && mCurrentLevel > 10)
            {
                tipText = fetchIAPTip();
            }
            else if (isExistInList(attemptEntry, levels))
            {
                tipText = fetchSpecificTip();
            }

            return tipText;
        }

        /// <summary>
        /// Compares after converting each entry to int, so numbers parsed as long or double still
        /// match.
        /// </summary>
        private bool isExistInList(int i, List<object> list)
        {
            foreach (object o in list)
            {
                int val = System.Convert.ToInt32(o);
                if (val == i)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a booster tip. The first "iap_tip" entry is a localization key whose placeholder
        /// receives the localized name of one booster drawn at random from the level's booster
        /// lists. Ids are looked up by absolute value, and the draw repeats while the absolute id
        /// is 201.
        /// </summary>
        private string fetchIAPTip()
        {
            List<object> alwaysTips = new List<object>();
            string tipText = string.Empty;
            List<object> tipInfo = (List<object>)CIGameEngine.Instance().mFailureTips["iap_tip"];

            //Always Tips to be shown
            tipText = CILocalizationManager.Instance().Get(tipInfo[0].ToString());

            Dictionary<string, object> level = (Dictionary<string, object>) CIGameEngine.Instance().mLevelDetails["level_" + mCurrentLevel];
            List<object> inGamePowerups = (List<object>)level["in_game_boosters"];

            for (int i = 0; i < inGamePowerups.Count - 1; i++)
            {
                alwaysTips.Add(inGamePowerups[i]);
            }

            //Second list
            List<object> levelScreenPowerups = (List<object>)level["level_screen_boosters"];
            foreach (object o in levelScreenPowerups)
            {
                alwaysTips.Add(o);
            }

            //Third list
            List<object> outOfGamePowerups = (List<object>)level["out_game_boosters"];
            foreach (object o in outOfGamePowerups)
            {
                alwaysTips.Add(o);
            }

            int powerUp = 0;
            do
            {
                powerUp = System.Convert.ToInt32(alwaysTips[UnityEngine.Random.Range(0, alwaysTips.Count)]);
            } while (System.Math.Abs(powerUp) == 201);


            PowerupManager manager = PowerupManager.SharedInstance();
            string powerupName = CILocalizationManager.Instance().Get(manager.GetPowerupValue(System.Math.Abs(powerUp), PowerupParam.kPowerupParamName).ToString());
            tipText = string.Format(tipText, powerupName);

            return tipText;
        }

        /// <summary>
        /// Checks loss conditions in order: timed-tile burst, move-tile burst, move limit reached
        /// without a win, time over in timed mode, and board filled in tumble mode. On loss it sets
        /// mGameOver and the failure status, adds a zero-star record if the level has none, and
        /// saves. An existing record is left as it was.
        /// </summary>
        public bool hasLevelLost()
        {
            bool ret = false;

            Dictionary<string, object> level = (Dictionary<string, object>) CIGameEngine.Instance().mLevelDetails["level_" + mCurrentLevel];
            int maxMoves = Convert.ToInt16(level["target_moves"]) + mAddedMoves;

            if (mTimedTileBlast)
            {
                ret = true;
            }
            else if (mMoveTileBlast)
            {
                ret = true;
            }
            else if (maxMoves > 0 && mMoveCount >= maxMoves && !hasLevelWon())
            {
                // hasLevelWon runs here only when the move limit is reached; a win found there
                // ends the level as won, with its own record update and save.
                ret = true;
            }
            else if (CIGameManager.Instance().mGameMode == CIGameMode.eTimed && mDuration > Convert.ToInt16(level["target_duration"]) + mAddedTime)
            {
                // Reached when mDuration exceeds target_duration plus added time, e.g. a 60-second
                // level with 15 seconds added fails after 75 seconds.
                ret = true;
            }
            else if (CIGameManager.Instance().mGameMode == CIGameMode.eTumble && CIGameManager.Instance().mFinalCellIndex >= CIGameManager.Instance().mGridSize * CIGameManager.Instance().mGridSize)
            {
                // In tumble mode the board is full once mFinalCellIndex reaches mGridSize squared,
                // e.g. 49 on a 7 by 7 grid.
                ret = true;
            }


            if (ret)
            {
                mGameOver = ret;

                updateLevelFailReason();

                Dictionary<string, object> savedLevels = mLevelProgress["levelprogress"] as Dictionary<string, object>;
                if (savedLevels.ContainsKey("level" + mCurrentLevel))
                {
                    Dictionary<string, object> li = (Dictionary<string, object>)savedLevels["level" + mCurrentLevel];

                    savedLevels["level" + mCurrentLevel] = li;
                }
                else
                {
                    Dictionary<string, object> stat = new Dictionary<string, object>();
                    stat.Add("Stars", 0);
                    stat.Add("Time", mDuration);
                    stat.Add("Score", mTotalScore);
                    savedLevels.Add("level" + mCurrentLevel, stat);
                }

                saveProgress();
            }

            return ret;
        }

        /// <summary>
        /// Returns the localized reason text for a loss, testing causes in the same order as
        /// updateLevelFailReason; when none applies, the "target_failed" key is used. The order
        /// differs from hasLevelLost: target tiles and glaze are reported before running out of
        /// moves.
        /// </summary>
        public string levelFailReason()
        {
            string reason = "target_failed";
            Dictionary<string, object> level = (Dictionary<string, object>) CIGameEngine.Instance().mLevelDetails["level_" + mCurrentLevel];
            List<object> targetTileDetails = (List<object>)level["target_tiles"];
            int maxMoves = Convert.ToInt16(level["target_moves"]) + mAddedMoves;
            if (mTimedTileBlast)
            {
                reason = "timedtile_burst";
            }
            else if (mMoveTileBlast)
            {
                reason = "movetile_burst";
            }
            else if (CIGameManager.Instance().mGameMode == CIGameMode.eTimed && mDuration > Convert.ToInt16(level["target_duration"]) + mAddedTime)
            {
                reason = "outtime_text";
            }
            else if (CIGameManager.Instance().mGameMode == CIGameMode.eTumble && CIGameManager.Instance().mFinalCellIndex >= CIGameManager.Instance().mGridSize * CIGameManager.Instance().mGridSize)
            {
                reason = "board_filled_up";
            }
            else if (targetTileDetails.Count > 0 && !canPassTargetTileCheck())
            {
                reason = "goal_failed";
            }
            else if (!CIGameManager.Instance().canPassGalzeTileCheck())
            {
                reason = "glaze_failed";
            }
            else if (maxMoves > 0 && mMoveCount >= maxMoves)
            {
                reason = "out_moves";
            }

            reason = CILocalizationManager.Instance().Get(reason);
            return reason;
        }

        /// <summary>
        /// Sets mLevelPlayStatus to the first matching failure cause and leaves it unchanged when
        /// none matches. fetchSpecificTip later keys its tips on the value set here.
        /// </summary>
        private void updateLevelFailReason()
        {
            Dictionary<string, object> level = (Dictionary<string, object>) CIGameEngine.Instance().mLevelDetails["level_" + mCurrentLevel];
            List<object> targetTileDetails = (List<object>)level["target_tiles"];
            int maxMoves = Convert.ToInt16(level["target_moves"]) + mAddedMoves;
            if (mTimedTileBlast)
            {
                mLevelPlayStatus = LevelPlayStatus.eTimedTileBurst;

            }
            else if (mMoveTileBlast)
            {
                mLevelPlayStatus = LevelPlayStatus.eNotClearedMoveTile;
            }
            else if (CIGameManager.Instance().mGameMode == CIGameMode.eTimed && mDuration > Convert.ToInt16(level["target_duration"]) + mAddedTime)
            {

                mLevelPlayStatus = LevelPlayStatus.eTimeOver;
            }
            else if (CIGameManager.Instance().mGameMode == CIGameMode.eTumble && CIGameManager.Instance().mFinalCellIndex >= CIGameManager.Instance().mGridSize * CIGameManager.Instance().mGridSize)
            {
                mLevelPlayStatus = LevelPlayStatus.eBoardFillup;
            }
            else if (targetTileDetails.Count > 0 && !canPassTargetTileCheck())
            {
                mLevelPlayStatus = LevelPlayStatus.eNotClearedGoal;
            }
            else if (!CIGameManager.Instance().canPassGalzeTileCheck())
            {
                mLevelPlayStatus = LevelPlayStatus.eNotClearedGlaze;
            }
            else if (maxMoves > 0 && mMoveCount >= maxMoves)
            {
                mLevelPlayStatus = LevelPlayStatus.eOutOfMove;
            }
        }

        /// <summary>
        /// Returns an English label for a numeric tile id; unknown ids, including 0, give "Normal
        /// Tile".
        /// </summary>
        public string getTileName(int inTile)
        {
            string tile = "Normal Tile";

            switch (inTile)
            {
                case (int) ClTileTypes.NORMAL_TILE		: tile = "Normal Tile"; break;
                case (int) ClTileTypes.GREEN_TILE		: tile = "Green Tile"; break;
                case (int) ClTileTypes.GOLD_TILE		: tile = "Gold Tile"; break;
                case (int) ClTileTypes.SUPER_TILE		: tile = "Super Tile"; break;
                case (int) ClTileTypes.WILD_TILE		: tile = "Wild Tile"; break;
                case (int) ClTileTypes.TIMED_TILE		: tile = "Timed Tile"; break;
                case (int) ClTileTypes.BPOP_TILE		: tile = "Blocker1 Tile"; break;
                case (int) ClTileTypes.BPAPER_TILE		: tile = "Blocker2 Tile"; break;
                case (int) ClTileTypes.PTILE			: tile = "Mutant Tile"; break;
                case (int) ClTileTypes.DTILE			: tile = "No Tile"; break;
                case (int) ClTileTypes.TUMBLE_TILE		: tile = "Tumble Tile"; break;
                case (int) ClTileTypes.BST_TILE			: tile = "Blocker3 Tile"; break;
                case (int) ClTileTypes.GLAZED_TILE		: tile = "Glazed Tile"; break;
                case (int) ClTileTypes.DGLAZED_TILE		: tile = "Double Glazed Tile"; break;
                case (int) ClTileTypes.PINNED_TILE		: tile = "Pinned Tile"; break;
                case (int) ClTileTypes.BMU_TILE			: tile = "Blocker4 Tile"; break;
                case (int) ClTileTypes.ETILE			: tile = "Empty Tile"; break;
                case (int) ClTileTypes.INGREDIENT1_TILE	: tile = "Ingredient1 Tile"; break;
                case (int) ClTileTypes.INGREDIENT2_TILE	: tile = "Ingredient2 Tile"; break;
                case (int) ClTileTypes.INGREDIENT3_TILE	: tile = "Ingredient3 Tile"; break;
                case (int) ClTileTypes.HIDDEN_TILE:		tile = "Hidden Tile"; break;
                default:
                    break;
            }
            return tile;
        }

        /// <summary>
        /// True when five or fewer moves remain, the level is past the first, and score, target
        /// tiles or glaze are still unmet. Example: a limit of 20 with 16 used leaves 4, so it
        /// reminds. Gift moves are not counted in this limit.
        /// </summary>
        public bool shouldRemindMoves()
        {
            bool ret = false;

            Dictionary<string, object> level = (Dictionary<string, object>) CIGameEngine.Instance().mLevelDetails["level_" + Instance().mCurrentLevel];
            int maxMoves = Convert.ToInt16(level["target_moves"]) + mAddedMoves;

            if (maxMoves - Instance().mMoveCount <= 5 && Instance().mCurrentLevel > 1 && !canPassLevel())
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Counts glazed and double-glazed entries in the level's grid_glaze_layout, each counting
        /// once. It returns 0 while mIsGlazeLevel is false or when the layout is null, so the flag
        /// must have been set by hasGlazeInTiles or resumeGame first.
        /// </summary>
        public int getTotalNumberOfGlazeInLevel(int level)
        {
            int glazeCount = 0;

            if (mIsGlazeLevel)
            {
                Dictionary<string, object> leveldetail = (Dictionary<string, object>) CIGameEngine.Instance().mLevelDetails["level_" + level];
                List<object> inTiles = (List<object>)leveldetail["grid_glaze_layout"];
                if (inTiles is IList)
                {
                    for (int i = 0; i < inTiles.Count; i++)
                    {
                        CICellType cellType = (CICellType)Convert.ToInt16(inTiles[i]);
                        if (cellType == CICellType.eGlazedTile || cellType == CICellType.eDoubleGlazedTile)
                        {
                            glazeCount++;
                        }
                    }
                }
            }

            return glazeCount;
        }

        /// <summary>
        /// Returns whether any glazed or double-glazed entry is present, stopping at the first.
        /// Finding one also sets mIsGlazeLevel, which changes the win, tip and glaze-count logic
        /// afterwards. A null list gives false.
        /// </summary>
        public bool hasGlazeInTiles(List<object> inTiles)
        {
            bool returnValue = false;
            if (inTiles is IList)
            {
                for (int i = 0; i < inTiles.Count; i++)
                {
                    CICellType cellType = (CICellType)Convert.ToInt16(inTiles[i]);
                    if (cellType == CICellType.eGlazedTile || cellType == CICellType.eDoubleGlazedTile)
                    {
                        returnValue = true;
                        if (!mIsGlazeLevel)
                        {
                            mIsGlazeLevel = true;
                        }
                        break;
                    }
                }
            }
            return returnValue;
        }

        /**
         * In game target text
         */
        public string getSecondTragetText()
        {
            // Builds the secondary goal line, checked in order: a move count for target-tile
            // levels with a move limit, the tile count for target levels without one, seconds for
            // timed levels, and otherwise a moves sentence. Displayed moves include 3 gift moves
            // when a gift is stored for the level. Example: target_moves 20, 5 added and a gift
            // show 28.
            string text = string.Empty;

            Dictionary<string, object> level = (Dictionary<string, object>) CIGameEngine.Instance().mLevelDetails["level_" + mCurrentLevel];

            int move = Convert.ToInt16(level["target_moves"]) + mAddedMoves;
            if (Instance().hasGiftMovesForLevel(mCurrentLevel))
            {
                move += 3;
            }
            int time = Convert.ToInt16(level["target_duration"]) + mAddedTime;
            List<object> targetTileDetails = (List<object>)level["target_tiles"];
            if (targetTileDetails.Count > 0 && move > 0)
            {
                string inMoveKey = CILocalizationManager.Instance().Get("inmoves");
                text = string.Format(inMoveKey, move);
            }
            else if (targetTileDetails.Count > 0)
            {
                text = string.Format("{0}", Convert.ToInt16(((Dictionary<string, object>) targetTileDetails[0])["count"]));
            }
            else if (time > 0)
            {
                // The TimeSpan round trip returns the same number of seconds, e.g. 90 stays 90.
                System.TimeSpan ts = new System.TimeSpan(0, 0, time);
                string getKey = CILocalizationManager.Instance().Get("cleartarget_text");
                string secondsKey = CILocalizationManager.Instance().Get("seconds");
                text = string.Format(getKey, ts.TotalSeconds, secondsKey);
            }
            else if (move > 0)
            {
                if (mCurrentLevel == 1)
                {
                    // The level 1 text receives the move count twice.
                    string formSentence = CILocalizationManager.Instance().Get("find_wordsin_moves");
                    text = string.Format(formSentence, move, move);
                }
                else
                {
                    string formSentence = CILocalizationManager.Instance().Get("cleartarget_moves");
                    text = string.Format(formSentence, move);
                }
            }

            return text;
        }

        /// <summary>
        /// Builds the main goal line, checked in order: clear glaze, the ingredient text, make
        /// words with one or two target tile types, tile count, score within a time, score within
        /// moves. Calling it runs hasGlazeInTiles, which may set mIsGlazeLevel. The score uses
        /// "#,###0", so 12500 prints as 12,500 with the culture's group separator.
        /// </summary>
        public string getInGameTargetText()
        {
            string text = string.Empty;
            int scoreToReach = CIGameManager.Instance().getTargetScoreForLevel(Instance().mCurrentLevel);
            string formattedText = string.Format("{0:#,###0}", scoreToReach);
            Dictionary<string, object> level = (Dictionary<string, object>) CIGameEngine.Instance().mLevelDetails["level_" + mCurrentLevel];
            int move = Convert.ToInt16(level["target_moves"]) + mAddedMoves;
            if (Instance().hasGiftMovesForLevel(mCurrentLevel))
            {
                move += 3;
            }
            int time = Convert.ToInt16(level["target_duration"]) + mAddedTime;

            bool hasGlaze = false;
            if (level.ContainsKey("grid_glaze_layout"))
            {
                hasGlaze = hasGlazeInTiles((List<object>)level["grid_glaze_layout"]);
            }

            List<object> targetTileDetails = (List<object>)level["target_tiles"];
            // Glaze takes precedence over target tiles when both apply.
            if (hasGlaze && move > 0)
            {
                string key = CILocalizationManager.Instance().Get("clear_glaze");
                text = string.Format(key);
            }
            else if (targetTileDetails.Count > 0 && move > 0)
            {
                CICellType tileType1 = (CICellType)Convert.ToInt16(((Dictionary<string, object>) targetTileDetails[0])["type"]);
                if (CIGameManager.Instance().isIngredientTile(tileType1))
                {
                    string key = CILocalizationManager.Instance().Get("star_to_bottom");
                    text = string.Format(key);
                }
                else
                {
                    if (targetTileDetails.Count > 1)
                    {
                        string key = CILocalizationManager.Instance().Get("make_words_2_tiles");
                        string type1 = CILocalizationManager.Instance().Get(CIGameManager.Instance().getStringForCellType((CICellType)Convert.ToInt16(((Dictionary<string, object>) targetTileDetails[0])["type"])));
                        string type2 = CILocalizationManager.Instance().Get(CIGameManager.Instance().getStringForCellType((CICellType)Convert.ToInt16(((Dictionary<string, object>) targetTileDetails[1])["type"])));
                        text = string.Format(key, type1, type2);
                    }
                    else
                    {
                        string key = CILocalizationManager.Instance().Get("make_word_tile");
                        string type1 = CILocalizationManager.Instance().Get(CIGameManager.Instance().getStringForCellType((CICellType)Convert.ToInt16(((Dictionary<string, object>) targetTileDetails[0])["type"])));
                        text = string.Format(key, type1);
                    }
                }
            }
            else if (targetTileDetails.Count > 0)
            {
                text = string.Format("{0}", Convert.ToInt16(((Dictionary<string, object>) targetTileDetails[0])["count"]));
            }
            else if (time > 0)
            {
                System.TimeSpan ts = new System.TimeSpan(0, 0, time);
                string secondsKey = CILocalizationManager.Instance().Get("seconds");
                string getKey = CILocalizationManager.Instance().Get("getpoints_text");
                text = string.Format(getKey, formattedText, ts.TotalSeconds, secondsKey);
            }
            else if (move > 0)
            {
                if (mCurrentLevel == 1)
                {
                    string formSentence = CILocalizationManager.Instance().Get("find_wordsin_moves");
                    text = string.Format(formSentence, move, move);
                }
                else
                {
                    string formSentence = CILocalizationManager.Instance().Get("get_points_inmoves");
                    text = string.Format(formSentence, move, formattedText);
                }
            }

            return text;
        }

        /// <summary>
        /// Extra moves accumulate for the current level and raise every move limit computed here;
        /// both init methods clear them.
        /// </summary>
        public void AddExtraMoves(int extraMoves)
        {
            DebugUtility.Log("Added extra moves " + extraMoves.ToString());
            mAddedMoves += extraMoves;
        }

        public void AddExtraTime(int extraTime)
        {
            DebugUtility.Log("Added extra time " + extraTime.ToString());
            mAddedTime += extraTime;
        }

        /// <summary>
        /// Refills lives from the time saved under "crash_time" while fewer than 5 remain. Each
        /// whole life_fill_time period since then adds one life, and crash_time moves forward by
        /// exactly those periods, so leftover time counts toward the next life. Example: a fill
        /// time of 1800 s and 4000 s elapsed add 2 lives and advance crash_time by 3600 s, leaving
        /// 400 s. Returns true when any life was added.
        /// </summary>
        public bool updateLifeCount()
        {
            bool retVal = false;

            PowerupManager pManager = PowerupManager.SharedInstance();
            int currentLifeCount = (int)System.Convert.ToDecimal(pManager.GetPowerupValue(PowerupType.kPowerupTypeSaveMe, 4, PowerupParam.kPowerupParamValue));
            if (5 > currentLifeCount)
            {
                double totalSec = 0.0;

                long ticks = System.DateTime.Now.Ticks;
                // A missing crash_time converts to 0 ticks.
                long crashTime = (long)System.Convert.ToDecimal(GetStringInProgress("crash_time"));

                System.TimeSpan ts = new System.TimeSpan(ticks - crashTime);
                if (ts.TotalSeconds > 0)
                {
                    totalSec += ts.TotalSeconds;
                    int lifeFillTime = System.Convert.ToInt16(CIGameEngine.Instance().mGameSettings["life_fill_time"]);
                    int life = (int)(totalSec / lifeFillTime);
                    if (life > 0)
                    {
                        pManager.AddPowerup(PowerupType.kPowerupTypeSaveMe, 4, life);
                        long crashTimeInTicks = crashTime + (life * lifeFillTime * TimeSpan.TicksPerSecond);
                        SetStringInProgress("crash_time", crashTimeInTicks.ToString());
                        retVal = true;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns followers_limit from settings, or 5; with a valid FacebookInterface session,
        /// fb_followers_limit, or 10. A logged-in player whose settings lack fb_followers_limit
        /// gets 10, not followers_limit.
        /// </summary>
        public int getFollowersLimit()
        {
            int followerlimit = 5;
            try
            {
                followerlimit = System.Convert.ToInt16(CIGameEngine.Instance().mGameSettings["followers_limit"]);
            }
            catch
            { }

            if (FacebookInterface.SharedInstance().isSessionValid())
            {
                followerlimit = 10;

                try
                {
                    followerlimit = System.Convert.ToInt16(CIGameEngine.Instance().mGameSettings["fb_followers_limit"]);
                }
                catch
                { }
            }

            return followerlimit;
        }
        /// <summary>
        /// Reads the leaderboard limit from settings according to login state, falling back to 13
        /// when logged in and 8 when not; the initial 10 is always replaced.
        /// </summary>
        public int getFollowersLeaderBoardLimit()
        {
            int followerlimit = 10;
            bool isSessionValid = FacebookInterface.SharedInstance().isSessionValid();
            if (isSessionValid)
            {
                try
                {
                    followerlimit = System.Convert.ToInt16(CIGameEngine.Instance().mGameSettings["fb_followers_leaderboard_limit"]);
                }
                catch
                {
                    followerlimit = 13;
                }
            }
            else
            {
                try
                {
                    followerlimit = System.Convert.ToInt16(CIGameEngine.Instance().mGameSettings["followers_leaderboard_limit"]);
                }
                catch
                {
                    followerlimit = 8;
                }
            }
            return followerlimit;
        }
        /// <summary>
        /// Seconds since crash_time, measured against DateTime.Now ticks; a missing value counts
        /// from tick 0.
        /// </summary>
        public double getLifeTime()
        {
            long ticks = System.DateTime.Now.Ticks;
            long crashTime = (long)System.Convert.ToDecimal(GetStringInProgress("crash_time"));

            System.TimeSpan ts = new System.TimeSpan(ticks - crashTime);
            return ts.TotalSeconds;
        }

        /// <summary>
        /// Whole days since the saved "game_close_time", truncated, e.g. 1.9 days gives 1. With no
        /// saved value both times are now and the result is 0.
        /// </summary>
        public int getLastPlayedDays()
        {
            long nowTime = System.DateTime.Now.Ticks;
            long lastPlayedTime = System.DateTime.Now.Ticks;
            string lastTime = GetStringInProgress("game_close_time");
            if (lastTime != null)
            {
                lastPlayedTime = (long)System.Convert.ToDecimal(lastTime);
            }

            System.TimeSpan ts = new System.TimeSpan(nowTime - lastPlayedTime);
            return (int)ts.TotalDays;
        }
        /// <summary>
        /// Computes the same count, also returning the full elapsed TimeSpan as text and writing it
        /// to the Unity log at error level.
        /// </summary>
        public int getLastPlayedDays(out string val)
        {
            long nowTime = System.DateTime.Now.Ticks;
            long lastPlayedTime = System.DateTime.Now.Ticks;
            string lastTime = GetStringInProgress("game_close_time");
            if (lastTime != null)
            {
                lastPlayedTime = (long)System.Convert.ToDecimal(lastTime);
            }
            System.TimeSpan ts = new System.TimeSpan(nowTime - lastPlayedTime);
            val = ts.ToString();
            UnityEngine.Debug.LogError("TIME ELAPSED " + ts.ToString());
            return (int)ts.TotalDays;
        }
        /// <summary>
        /// Time when lives will be full again: crash_time plus one life_fill_time for each life
        /// missing below 5. Example: 3 lives and a fill time of 1800 s give crash_time plus 3600 s.
        /// </summary>
        public System.DateTime getFullLifeDateTime()
        {
            PowerupManager pManager = PowerupManager.SharedInstance();

            long crashTime = (long)System.Convert.ToDecimal(GetStringInProgress("crash_time"));
            System.DateTime crashDate = new System.DateTime(crashTime);

            int loseLifeCount = 5 - (int)System.Convert.ToDecimal(pManager.GetPowerupValue(PowerupType.kPowerupTypeSaveMe, 4, PowerupParam.kPowerupParamValue));

            int lifeFillTime = System.Convert.ToInt16(CIGameEngine.Instance().mGameSettings["life_fill_time"]);

            System.DateTime fullLifeTimeSpan = crashDate.AddSeconds(loseLifeCount * lifeFillTime);

            return fullLifeTimeSpan;
        }

        /// <summary>
        /// Next daily bonus time: the midnight after the time stored in "dailyBonusLogTime", or now
        /// when either PlayerPrefs key is missing. Example: a claim at 14:30:20 yields the next day
        /// at 00:00:00, apart from any fractional second, which is kept.
        /// </summary>
        public System.DateTime getNextDailyBonusTime()
        {
            System.DateTime nextDailyBonusTime = System.DateTime.Now;
            long dailyBonusTime = 0;
            if (PlayerPrefs.HasKey("dailyBonusAPICallDate") && PlayerPrefs.HasKey("dailyBonusLogTime"))
            {
                dailyBonusTime = (long)System.Convert.ToDecimal(PlayerPrefs.GetString("dailyBonusAPICallDate"));
                System.DateTime dailyBonusClaimedDate = new System.DateTime(dailyBonusTime);
                System.DateTime UnixEpoch = new System.DateTime(1970, 1, 1);
                long ticks = dailyBonusTime * System.TimeSpan.TicksPerSecond;
                dailyBonusClaimedDate = new System.DateTime(UnixEpoch.Ticks + ticks);

                System.DateTime claimedTime = new System.DateTime((long)System.Convert.ToDecimal(PlayerPrefs.GetString("dailyBonusLogTime")));
                System.DateTime tomorrowDay = claimedTime.AddDays(1);
                tomorrowDay = tomorrowDay.AddHours(-1 * claimedTime.Hour).AddMinutes(-1 * claimedTime.Minute).AddSeconds(-1 * claimedTime.Second);
                System.TimeSpan span = tomorrowDay.Subtract(claimedTime);
                long nextClaimTime = (long)System.Convert.ToDecimal(PlayerPrefs.GetString("dailyBonusLogTime"));
                nextDailyBonusTime = new System.DateTime(nextClaimTime);
                nextDailyBonusTime = nextDailyBonusTime.Add(span);
            }

            return nextDailyBonusTime;
        }

        #region PROGRESS_INTERFACE
        /**
         * LONG VALUES
         */
        public void SetLongInProgress(string key, long value)
        {
            // Each setter inserts or overwrites a top-level key of mLevelProgress, alongside the
            // "levelprogress" record map; nothing reaches disk until saveProgress.
            if (mLevelProgress.ContainsKey(key))
            {
                mLevelProgress[key] = value;
            }
            else
            {
                mLevelProgress.Add(key, value);
            }
        }

        /// <summary>
        /// Numbers go through Convert.ToDecimal because a value read back from JSON can be a
        /// different numeric type than the one stored. A missing key returns defaultValue.
        /// </summary>
        public long GetLongInProgress(string key, long defaultValue = 0)
        {
            long retVal = defaultValue;
            if (mLevelProgress.ContainsKey(key))
            {
                retVal = (long)System.Convert.ToDecimal(mLevelProgress[key]);
            }
            return retVal;
        }

        /**
         * INT
         */
        public void SetIntInProgress(string key, int value)
        {
            if (mLevelProgress.ContainsKey(key))
            {
                mLevelProgress[key] = value;
            }
            else
            {
                mLevelProgress.Add(key, value);
            }
        }

        /// <summary>
        /// Fractional values are truncated toward zero by the cast, e.g. 2.9 gives 2.
        /// </summary>
        public int GetIntInProgress(string key, int defaultValue = 0)
        {
            int retVal = defaultValue;
            if (mLevelProgress.ContainsKey(key))
            {
                retVal = (int)System.Convert.ToDecimal(mLevelProgress[key]);
            }
            return retVal;
        }

        /**
         * FLOAT
         */
        public void SetFloatInProgress(string key, float value)
        {
            if (mLevelProgress.ContainsKey(key))
            {
                mLevelProgress[key] = value;
            }
            else
            {
                mLevelProgress.Add(key, value);
            }
        }

        public float GetFloatInProgress(string key, float defaultValue = 0)
        {
            float retVal = defaultValue;
            if (mLevelProgress.ContainsKey(key))
            {
                retVal = (float)System.Convert.ToDecimal(mLevelProgress[key]);
            }
            return retVal;
        }

        /**
         * BOOL
         */
        public void SetBoolInProgress(string key, bool value)
        {
            if (mLevelProgress.ContainsKey(key))
            {
                mLevelProgress[key] = value;
            }
            else
            {
                mLevelProgress.Add(key, value);
            }
        }

        public bool GetBoolInProgress(string key, bool defaultValue = false)
        {
            bool retVal = defaultValue;
            if (mLevelProgress.ContainsKey(key))
            {
                retVal = System.Convert.ToBoolean(mLevelProgress[key]);
            }
            return retVal;
        }

        /**
         * STRING
         */
        public void SetStringInProgress(string key, string value)
        {
            if (mLevelProgress.ContainsKey(key))
            {
                mLevelProgress[key] = value;
            }
            else
            {
                mLevelProgress.Add(key, value);
            }
        }

        /// <summary>
        /// A value that is not a string comes back as null, not as defaultValue.
        /// </summary>
        public string GetStringInProgress(string key, string defaultValue = null)
        {
            string retVal = defaultValue;
            if (mLevelProgress.ContainsKey(key))
            {
                retVal = mLevelProgress[key] as string;
            }
            return retVal;
        }

        /// <summary>
        /// Returns the gift list under "extramoves_gift", or null when the key is absent or does
        /// not hold a list.
        /// </summary>
        public List<object> GetExtraMovesGiftInProgress()
        {
            List<object> giftConfig = null;
            if (mLevelProgress.ContainsKey("extramoves_gift"))
            {
                giftConfig = mLevelProgress["extramoves_gift"] as List<object>;
            }
            return giftConfig;
        }

        /// <summary>
        /// Appends one gift entry, creating the list on first use; hasGiftMovesForLevel reads the
        /// "level" key of each entry.
        /// </summary>
        public void AddExtraMovesGiftInProgress(Dictionary<string, object> giftConfig)
        {
            List<object> movesGiftConfigs = GetExtraMovesGiftInProgress();
            if (movesGiftConfigs == null)
            {
                movesGiftConfigs = new List<object>();
            }
            movesGiftConfigs.Add(giftConfig);
            mLevelProgress["extramoves_gift"] = movesGiftConfigs;
        }

        /// <summary>
        /// Out-of-range or negative indexes are ignored; the list is changed in place.
        /// </summary>
        public void RemoveExtraMovesGiftInProgress(int giftIndex)
        {
            List<object> movesGiftConfigs = GetExtraMovesGiftInProgress();
            if (movesGiftConfigs != null && giftIndex >= 0 && giftIndex < movesGiftConfigs.Count)
            {
                movesGiftConfigs.RemoveAt(giftIndex);
            }
        }
        #endregion

        #region LIST_INTERFACE
        public List<object> GetListInProgress(string key)
        {
            List<object> listObject = null;
            if (mLevelProgress.ContainsKey(key))
            {
                listObject = mLevelProgress[key] as List<object>;
            }
            return listObject;
        }

        /// <summary>
        /// Appends to the list under key, creating it when the key is missing or holds something
        /// other than a list, which is then replaced.
        /// </summary>
        public void AddItemToListInProgress(string key, object item)
        {
            List<object> listObject = GetListInProgress(key);
            if (listObject == null)
            {
                listObject = new List<object>();
            }
            listObject.Add(item);
            mLevelProgress[key] = listObject;
        }
        #endregion
        #region DICTIONARY_INTERFACE
        public Dictionary<string, object> GetDictionaryInProgress(string key)
        {
            Dictionary<string, object> dictObject = null;
            if (mLevelProgress.ContainsKey(key))
            {
                dictObject = mLevelProgress[key] as Dictionary<string, object>;
            }
            return dictObject;
        }

        /// <summary>
        /// Merges item's pairs into the dictionary under key, with new values overwriting old ones;
        /// item is expected to be a Dictionary&lt;string, object&gt;.
        /// </summary>
        public void AddItemToDictionaryInProgress(string key, object item)
        {
            Dictionary<string, object> dictObject = GetDictionaryInProgress(key);
            if (dictObject == null)
            {
                dictObject = new Dictionary<string, object>();
            }

            Dictionary<string, object> keyValue = item as Dictionary<string, object>;
            foreach (KeyValuePair<string, object> pair in keyValue)
            {
                dictObject[pair.Key] = pair.Value;
            }
            mLevelProgress[key] = dictObject;
        }
        #endregion

        /// <summary>
        /// Increments "level_fail_count_" plus the current level in progress, starting from 0.
        /// </summary>
        public void UpdateLevelFailCount()
        {
            string failCountKey = string.Format("level_fail_count_{0}", Instance().mCurrentLevel.ToString());
            int attempts = Instance().GetIntInProgress(failCountKey);
            attempts += 1;
            Instance().SetIntInProgress(failCountKey, attempts);
        }

        #region FLURRY_INTERFACE
        /// <summary>
        /// Upserts into the dictionary from GetFlurryDictionary, which loads it from disk on first
        /// use.
        /// </summary>
        public void SetFlurryStringInProgress(string key, string value)
        {
            Dictionary<string, object> dict = GetFlurryDictionary();
            if (dict.ContainsKey(key))
            {
                dict[key] = value;
            }
            else
            {
                dict.Add(key, value);
            }
        }

        /// <summary>
        /// A missing key gives defaultValue, while a present non-string value gives null.
        /// </summary>
        public string GetFlurryStringInProgress(string key, string defaultValue = null)
        {
            string retVal = defaultValue;
            Dictionary<string, object> dict = GetFlurryDictionary();
            if (dict.ContainsKey(key))
            {
                retVal = dict[key] as string;
            }
            return retVal;
        }

        /// <summary>
        /// Loads or creates the dictionary once; later calls return the same object.
        /// </summary>
        private Dictionary<string, object> GetFlurryDictionary()
        {
            if (mFlurryData == null)
            {
                string filePath = Application.persistentDataPath + "/flurryData.json";
                if (File.Exists(filePath))
                {
                    mFlurryData = (Dictionary<string, object>)Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(filePath)));
                }
                else
                {
                    mFlurryData = new Dictionary<string, object>();
                }
            }

            return mFlurryData;
        }

        // attempt flurry vs level event attempt
        private void UpdateFlurryAttempts()
        {
            // Counts attempts per level in the analytics data under "attempt_to_clear_level_" plus
            // the level. The first attempt logs the progression and bolts events and stores 1, and
            // later attempts add 1. A stored value containing "Attempt" stops counting for that
            // level.
            string attemptKey = string.Format("attempt_to_clear_level_{0}", mCurrentLevel.ToString());
            string attemptStr = GetFlurryStringInProgress(attemptKey);
            int attempt;
            if (string.IsNullOrEmpty(attemptStr))
            {
                LogFlurryLevelProgressionEvent();
                LogFlurryLevelVsBoltsEvent();
                attempt = 0;
            }
            else
            {
                if (attemptStr.Contains("Attempt"))
                {
                    return;
                }
                attempt = (int)System.Convert.ToDecimal(attemptStr);
            }
            attempt += 1;
            SetFlurryStringInProgress(attemptKey, attempt.ToString());
        }

        /// <summary>
        /// Logs a progression event keyed by the hundred-level block, with the level as text, e.g.
        /// level 7 gives key "Levels [001 - 100]" and value "Level 007". The shared FlurryDict is
        /// cleared first so earlier parameters do not carry over.
        /// </summary>
        private void LogFlurryLevelProgressionEvent()
        {
            FlurryInterface flurry = FlurryInterface.SharedInstance();
            Dictionary<string, string> parameters = flurry.FlurryDict;
            parameters.Clear();
            string level = GetLevelBasedFlurryProgressionParameter(mCurrentLevel);
            string name = "Level " + mCurrentLevel.ToString("000");
            parameters.Add(level, name);
            flurry.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFELevelProgression, false);
        }

        /// <summary>
        /// Logs the current bolt bucket from mCash against the level name, again clearing the
        /// shared FlurryDict first.
        /// </summary>
        private void LogFlurryLevelVsBoltsEvent()
        {
            FlurryInterface flurry = FlurryInterface.SharedInstance();
            Dictionary<string, string> parameters = flurry.FlurryDict;
            parameters.Clear();
            string level = GetBoltBasedFlurryRangeParameter(mCash);
            string name = "Level " + mCurrentLevel.ToString("000");
            parameters.Add(level, name);
            flurry.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFE_Level_Vs_Bolts, false);
        }

        /// <summary>
        /// Buckets a bolt count into fixed ranges by upper bound; zero and negative counts fall in
        /// "0 to 5". Example: 120 gives "101 to 200".
        /// </summary>
        private string GetBoltBasedFlurryRangeParameter(int inBolts)
        {
            string level = string.Empty;
            if (inBolts <= 5)
            {
                level = "0 to 5";
            }
            else if (inBolts <= 10)
            {
                level = "6 to 10";
            }
            else if (inBolts <= 20)
            {
                level = "11 to 20";
            }
            else if (inBolts <= 50)
            {
                level = "21 to 50";
            }
            else if (inBolts <= 100)
            {
                level = "51 to 100";
            }
            else if (inBolts <= 200)
            {
                level = "101 to 200";
            }
            else if (inBolts <= 300)
            {
                level = "201 to 300";
            }
            else if (inBolts <= 400)
            {
                level = "301 to 400";
            }
            else if (inBolts <= 500)
            {
                level = "401 to 500";
            }
            else if (inBolts <= 750)
            {
                level = "501 to 750";
            }
            else if (inBolts <= 1000)
            {
                level = "751 to 1000";
            }
            else if (inBolts <= 1500)
            {
                level = "1001 to 1500";
            }
            else if (inBolts <= 2000)
            {
                level = "1501 to 2000";
            }
            else if (inBolts <= 3000)
            {
                level = "2001 to 3000";
            }
            else if (inBolts <= 4000)
            {
                level = "3001 to 4000";
            }
            else if (inBolts <= 5000)
            {
                level = "4001 to 5000";
            }
            else
            {
                level = "Greater than 5000";
            }
            return level;
        }

        /// <summary>
        /// Names the block of 100 levels that holds the given level; an exact multiple of 100
        /// belongs to the block ending at it. Example: 250 gives "Levels [201 - 300]" and 300 gives
        /// the same. A level of 0 or less gives an empty string.
        /// </summary>
        private string GetLevelBasedFlurryProgressionParameter(int level)
        {
            string progression = string.Empty;
            if (level > 0)
            {
                int index = level / 100;
                string message = "Levels [{0} - {1}]";
                if ((level % 100) != 0)
                {
                    progression = string.Format(message, ((index * 100) + 1).ToString("000"), ((index + 1) * 100).ToString("000"));
                }
                else
                {
                    progression = string.Format(message, (((index - 1) * 100) + 1).ToString("000"), (index * 100).ToString("000"));
                }
            }
            return progression;
        }

        private void LogLocationEventToFlurry()
        {
        }

        /// <summary>
        /// Posts the push-notification event once; after posting, the
        /// "is_notification_event_posted" analytics flag is set and later calls skip. The "Enabled"
        /// parameter carries a null value.
        /// </summary>
        private void LogPushNotificationEventToFlurry()
        {
            string notificationLog = GetFlurryStringInProgress("is_notification_event_posted");
            if (string.IsNullOrEmpty(notificationLog))
            {
                FlurryInterface flurry = FlurryInterface.SharedInstance();
                Dictionary<string, string> parameters = flurry.FlurryDict;
                parameters.Clear();
                string level = default(string);
                parameters.Add("Enabled", level);
                flurry.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEPushNotification, false);
                SetFlurryStringInProgress("is_notification_event_posted", "true");
            }
        }

        /// <summary>
        /// Reports how far the total score got relative to target_score[0], bucketed in percent, as
        /// two events: first keyed by the level text with the bucket as value, then with key and
        /// value swapped. Example: 1800 against 1500 is 120 percent, giving "[101 - 125]% of
        /// Target". A zero target makes the float division infinite, landing in the top bucket, or
        /// NaN for a zero score, landing in the bottom one.
        /// </summary>
        public void LogLevelTargetFlurryEvent()
        {
            FlurryInterface flurry = FlurryInterface.SharedInstance();
            Dictionary<string, string> parameters = flurry.FlurryDict;
            parameters.Clear();
            int level = Instance().mCurrentLevel;
            string levelText = "Level " + level.ToString("000");
            Dictionary<string, object> leveldetail = (Dictionary<string, object>) CIGameEngine.Instance().mLevelDetails["level_" + level];
            List<object> targetscore = (List<object>)leveldetail["target_score"];
            int target = (int)System.Convert.ToDecimal(targetscore[0]);
            int score = Instance().mTotalScore;
            float percentage = ((float)score / (float)target) * 100;
            string percentText = string.Empty;
            if (percentage > 200)
            {
                percentText = "[> 201]% of Target";
            }
            else if (percentage > 150)
            {
                percentText = "[151 - 200]% of Target";
            }
            else if (percentage > 125)
            {
                percentText = "[126 - 150]% of Target";
            }
            else if (percentage > 100)
            {
                percentText = "[101 - 125]% of Target";
            }
            else if (percentage > 90)
            {
                percentText = "[91 - 100]% of Target";
            }
            else if (percentage > 80)
            {
                percentText = "[81 - 90]% of Target";
            }
            else if (percentage > 70)
            {
                percentText = "[71 - 80]% of Target";
            }
            else if (percentage > 60)
            {
                percentText = "[61 - 70]% of Target";
            }
            else if (percentage > 50)
            {
                percentText = "[51 - 60]% of Target";
            }
            else if (percentage > 40)
            {
                percentText = "[41 - 50]% of Target";
            }
            else if (percentage > 30)
            {
                percentText = "[31 - 40]% of Target";
            }
            else if (percentage > 20)
            {
                percentText = "[21 - 30]% of Target";
            }
            else if (percentage > 10)
            {
                percentText = "[11 - 20]% of Target";
            }
            else
            {
                percentText = "[0 - 10]% of Target";
            }
            parameters.Add(levelText, percentText);
            flurry.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFELevelTarget, level, false);

            //Updated the events
            parameters.Clear();
            // These three assignments swap levelText and percentText for the second event.
            string percent = percentText;
            percentText = levelText;
            levelText = percent;
            parameters.Add(levelText, percentText);
            flurry.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFELevelTargetNew, false);
        }

        #endregion
    }
}
