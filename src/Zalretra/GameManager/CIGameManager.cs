/*
 * Holds the live state of one square letter grid (mGridSize cells per side, 7 by default) in a
 * single lazily created manager: the cell array, the path the player is tracing, letter-generation
 * quotas, bonus figures, and two dictionaries persisted as JSON. initLevel drives setup by calling
 * resetForNewGame for difficulty and quotas, then filling each cell's type, glaze, move counter
 * and letter through setRandValToCell, planting preset words and recounting letter usage. A traced
 * word is valued by updateCurrentScore with getWordMultiplier, turned into queued tile changes by
 * processRules, and committed by wordSubmitted, which also ticks move counters. Level, score,
 * letter and settings dictionaries come from the game engine, and progress and stars from the
 * player singleton; nearly every method reads them, so both must be loaded first. The remaining
 * methods answer board queries for other screens, such as tumble-cell drop searches, visible row
 * counts, star graphics and dialog tweens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using Zalretra.GameEngine;
using Zalretra.Utilities;
using Zalretra.GamePlayer;


namespace Zalretra.GameManager
{
 
	/// <summary>
	/// Cell indices are row-major throughout: index = row * mGridSize + col, so with the default 7
	/// cell 17 is row 2, column 3. Loops assume mCellData holds exactly mGridSize * mGridSize
	/// entries, created once by the constructor. Numeric config values are mostly read with
	/// Convert.ToInt16, so they must fit in a short (at most 32767) or the conversion throws.
	/// </summary>
	public class CIGameManager : IDisposable 
	{
		/// <summary>
		/// Selects which difficulty value AdjustDifficulty lowers and which level-config key it
		/// reads the fail thresholds from.
		/// </summary>
		private enum DifficultyType
		{
			kDifficultyTypeLetter,
			kDifficultyTypeLevel
		}
		/// <summary>
		/// Created on the first Instance() call and never replaced; Dispose does not clear it.
		/// </summary>
		private static CIGameManager instance;
		/// <summary>
		/// Rebuilt from mPathStack by updateCurrentWord, so it can be longer than the path when a Q
		/// tile adds a U.
		/// </summary>
		public string mCurrentWord = string.Empty;
		public string mLastWord = string.Empty;
		public int mLastClickedCell = -1;
		/// <summary>
		/// Read by the constructor to size mCellData; changing it afterwards without rebuilding the
		/// list makes the grid loops read past the end.
		/// </summary>
		public int mGridSize = 7;
		public List<CICellData> mCellData;
		/// <summary>
		/// Cells of the current selection in trace order, each holding its board index in mPos.
		/// Several helpers append copies of board cells so that later rules treat those cells as
		/// part of the word.
		/// </summary>
		public List<CICellData> mPathStack;
		/// <summary>
		/// Board indices copied from the path by copyCurrentSelection. isPartOfCurrentSelection
		/// checks against it, and its count can replace the path length as the word multiplier.
		/// </summary>
		public List<int> mSuperTileSelection;
		public int mCurrent_Score;
		public int mLastWord_Score;
		public bool mIsLegal;
		/// <summary>
		/// Remaining number of cells each letter group (dot_0 to dot_3) may still fill.
		/// resetVarCount sets it and setRandValToCell decrements it.
		/// </summary>
		private short[] mVariableCount;
		/// <summary>
		/// Round-robin cursor over the four letter groups, always kept in 0..3 by getNextVariant.
		/// </summary>
		private int mCurrentVariable;
		/// <summary>
		/// How many of each letter A to Z are on the board, indexed by the character minus 65 (the
		/// code of 'A').
		/// </summary>
		private int[] mLetterDistributionMatrix;
		/// <summary>
		/// Key into the engine's letter classification, choosing which language's letter groups are
		/// used.
		/// </summary>
		public string mSelectedLanguage = "english";
		public CIGameMode mGameMode;
		/// <summary>
		/// Cell types the player cannot tap; checked by shouldConsiderClick.
		/// </summary>
		private List<CICellType> mNotClickerCellTypes;
		/// <summary>
		/// Cell types treated as blockers by shouldPassthroughCell. Unlike the click list it also
		/// holds pinned and open shutter tiles.
		/// </summary>
		private List<CICellType> mBlockerCellTypes;
		/// <summary>
		/// Types isVacantTile counts as holes that tumble-cell searches can pass through.
		/// </summary>
		private List<CICellType> mVacantTiles;
		/// <summary>
		/// Types that get no letter, checked by shouldDrawLetter.
		/// </summary>
		private List<CICellType> mNotDrawLetterCellTypes;
		/// <summary>
		/// Special tile types; used by isSpecialTile and by getSpecialTilePos when locating a
		/// special tile already on the board.
		/// </summary>
		private List<CICellType> mSpecialBeneficiaryCellTypes;
		private List<CICellType> mIngredientTypes;
		/// <summary>
		/// Types the CICellType overload of isEmptyTile reports as empty. The int overload checks
		/// only eNoTile.
		/// </summary>
		private List<CICellType> mEmptyTiles;
		/// <summary>
		/// Counts letters generated since the quotas were last reset; setRandValToCell resets the
		/// quotas once it reaches the cell count.
		/// </summary>
		private int mRandomCount = 1;
		/// <summary>
		/// New tiles to create, filled by the rule methods and cleared at the start of
		/// processRules. Most entries carry only a type, and putTile gives them a position.
		/// </summary>
		public List<CISpecialCellData> mSpecialTileConversions;
		/// <summary>
		/// In-place type changes at given board positions (blocker step-downs, glaze hits, moved
		/// tiles), also cleared at the start of processRules.
		/// </summary>
		public List<CISpecialCellData> mBlockerTileConversions;
		/// <summary>
		/// Set by generateCells. Once it reaches the cell count, generateCells reports there is
		/// nothing left to unlock.
		/// </summary>
		public int mFinalCellIndex;
		/// <summary>
		/// mHintsBonus through mSuperTileBonus are end-of-level parts written by getBonusScores,
		/// which returns their sum.
		/// </summary>
		public int mHintsBonus;
		public int mMovesBonus;
		public int mTimeBonus;
		public int mGreenBonus;
		public int mGoldBonus;
		public int mSuperTileBonus;
		/// <summary>
		/// Whole-word multiplier, reset to 1 by getWordMultiplier, processSpecialRules,
		/// inValidWordSubmitted and wordSubmitted.
		/// </summary>
		public int mWordMultiplier = 1;
		/// <summary>
		/// Board-clear effect chosen by processSpecialRules: none, rows, or rows and columns.
		/// </summary>
		public CIClearBoardType mClearBoard;
		/// <summary>
		/// Stays true only while every word passed to processAchievements has four letters;
		/// initLevel sets it back to true.
		/// </summary>
		public bool mIsOnlyFourLetteredWordUsed = true;
		/// <summary>
		/// Both difficulty values are read from level config in resetForNewGame and then lowered by
		/// AdjustDifficulty; CIUtilities.getDifficultyLevel turns them into config keys.
		/// </summary>
		public int mLevelDifficulty;
		public int mLetterDifficulty;
		/// <summary>
		/// Saved best scores keyed by level number as a string, each entry holding score and
		/// c_score.
		/// </summary>
		private Dictionary<string, object> mLevelsAndScores;
		/// <summary>
		/// Pending booster-usage report with keys booster_usage (level to list of booster ids) and
		/// bolt_count (accumulated price).
		/// </summary>
		private Dictionary<string, object> mBoosterUsageAnalytics;

		/// <summary>
		/// Set outside this class; isInvertedBoard flips the tumble search and turns off ingredient
		/// spawning when it is upside down.
		/// </summary>
		public DeviceOrientation mCurrentOrientation;
		/// <summary>
		/// Consecutive six-letter words, used by processAchievements.
		/// </summary>
		private int mSixLetteredWordInRowCount;
		/// <summary>
		/// Builds the board cells and the fixed type lists, then loads the saved score and booster
		/// dictionaries. A file that does not exist leaves an empty dictionary.
		/// </summary>
		private CIGameManager() 
		{
			mCellData = new List<CICellData> ();
			mPathStack = new List<CICellData> ();
			mSuperTileSelection = new List<int> ();
			mSpecialTileConversions  = new List<CISpecialCellData> ();
			mBlockerTileConversions  = new List<CISpecialCellData> ();

			// One quota slot per letter group dot_0..dot_3.
			mVariableCount = new short[4];
			mLetterDistributionMatrix = new int[26];

			// The matrix was just allocated, so this only makes the zero start explicit; later
			// calls use the same method to recount.
			resetLetterDistributionMatrix ();

			// One data object per cell, reused for every level; initLevel overwrites their fields
			// instead of replacing them.
			for (int i = 0; i < mGridSize * mGridSize; i++) 
			{
				mCellData.Add (new CICellData ());
			}
		
			mNotClickerCellTypes = new List<CICellType> ();
			mNotClickerCellTypes.Add (CICellType.eBasicBlockerTile);
			mNotClickerCellTypes.Add (CICellType.eMutantTile);
			mNotClickerCellTypes.Add (CICellType.eNoTile);
			mNotClickerCellTypes.Add (CICellType.eTumbleVacantCell);
			mNotClickerCellTypes.Add (CICellType.eCrude2BlockerCell);
			mNotClickerCellTypes.Add (CICellType.eCrude3BlockerCell);
			mNotClickerCellTypes.Add (CICellType.eCrude4BlockerCell);
			mNotClickerCellTypes.Add (CICellType.eCrudeBlockerTile);
			mNotClickerCellTypes.Add (CICellType.eEmptyTile);
			mNotClickerCellTypes.Add (CICellType.eIngredient1Tile);
			mNotClickerCellTypes.Add (CICellType.eIngredient2Tile);
			mNotClickerCellTypes.Add (CICellType.eIngredient3Tile);
			mNotClickerCellTypes.Add (CICellType.eHiddenBlocker);
			mNotClickerCellTypes.Add (CICellType.eShutteredNonClickTile);

			mBlockerCellTypes = new List<CICellType> ();
			mBlockerCellTypes.Add (CICellType.eBasicBlockerTile);
			mBlockerCellTypes.Add (CICellType.eMutantTile);
			mBlockerCellTypes.Add (CICellType.eNoTile);
			mBlockerCellTypes.Add (CICellType.eCrude2BlockerCell);
			mBlockerCellTypes.Add (CICellType.eCrude3BlockerCell);
			mBlockerCellTypes.Add (CICellType.eCrude4BlockerCell);
			mBlockerCellTypes.Add (CICellType.eCrudeBlockerTile);
			mBlockerCellTypes.Add (CICellType.ePinnedTile);
			mBlockerCellTypes.Add (CICellType.eEmptyTile);
			mBlockerCellTypes.Add (CICellType.eTumbleVacantCell);
			mBlockerCellTypes.Add (CICellType.eHiddenBlocker);
			mBlockerCellTypes.Add (CICellType.eShutteredNonClickTile);
			mBlockerCellTypes.Add (CICellType.eShutteredClickTile);

			// eBasicBlockerTile appears twice, which does not change Contains results.
			// eShutteredNonClickTile is listed, yet getNumberOfLetteredTiles and setRandValToCell
			// still give such cells a letter through explicit exceptions.
			mNotDrawLetterCellTypes = new List<CICellType> ();
			mNotDrawLetterCellTypes.Add(CICellType.eBasicBlockerTile);
			mNotDrawLetterCellTypes.Add (CICellType.eWildCardTile);
			mNotDrawLetterCellTypes.Add (CICellType.eCrudeBlockerTile);
			mNotDrawLetterCellTypes.Add (CICellType.eMutantTile);
			mNotDrawLetterCellTypes.Add (CICellType.eNoTile);
			mNotDrawLetterCellTypes.Add (CICellType.eTumbleVacantCell);
			mNotDrawLetterCellTypes.Add (CICellType.eBasicBlockerTile);
			mNotDrawLetterCellTypes.Add (CICellType.eCrude2BlockerCell);
			mNotDrawLetterCellTypes.Add (CICellType.eCrude3BlockerCell);
			mNotDrawLetterCellTypes.Add (CICellType.eCrude4BlockerCell);
			mNotDrawLetterCellTypes.Add (CICellType.eEmptyTile);
			mNotDrawLetterCellTypes.Add (CICellType.eIngredient1Tile);
			mNotDrawLetterCellTypes.Add (CICellType.eIngredient2Tile);
			mNotDrawLetterCellTypes.Add (CICellType.eIngredient3Tile);
			mNotDrawLetterCellTypes.Add (CICellType.eHiddenBlocker);
			mNotDrawLetterCellTypes.Add (CICellType.eShutteredNonClickTile);

			mSpecialBeneficiaryCellTypes = new List<CICellType> ();
			mSpecialBeneficiaryCellTypes.Add (CICellType.eSuperTile);
			mSpecialBeneficiaryCellTypes.Add (CICellType.eGoldTile);
			mSpecialBeneficiaryCellTypes.Add (CICellType.eGreenTile);
			mSpecialBeneficiaryCellTypes.Add (CICellType.eWildCardTile);

			mVacantTiles = new List<CICellType>();
			mVacantTiles.Add(CICellType.eEmptyTile);
			mVacantTiles.Add (CICellType.eTumbleVacantCell);
			mIngredientTypes = new List<CICellType> ();
			mIngredientTypes.Add (CICellType.eIngredient1Tile);
			mIngredientTypes.Add (CICellType.eIngredient2Tile);
			mIngredientTypes.Add (CICellType.eIngredient3Tile);
			mEmptyTiles = new List<CICellType> ();
			mEmptyTiles.Add (CICellType.eNoTile);
			mEmptyTiles.Add (CICellType.eTumbleVacantCell);
			mEmptyTiles.Add (CICellType.eHiddenBlocker);
			mEmptyTiles.Add (CICellType.eEmptyTile);
			mLevelsAndScores = new Dictionary<string, object> ();
			// The same file name is passed to CIUtilities.Save in saveLevelsScores.
			string levelsScorePath = Application.persistentDataPath + "/levelScores.json";
			if (File.Exists (levelsScorePath)) 
			{
				// The loaded bytes go through CIUtilities.getEncodedString before JSON parsing,
				// and the parsed object replaces the empty dictionary created above.
				mLevelsAndScores = (Dictionary<string, object>)MiniJSON.Json.Deserialize( CIUtilities.getEncodedString(CIUtilities.Load (levelsScorePath)));
			}
			else 
			{
			
			}
			mBoosterUsageAnalytics = new Dictionary<string, object> ();
			string boosterAnalyticsPath = Application.persistentDataPath + "/boosterUsageAnalytics.json";
			if (File.Exists (boosterAnalyticsPath)) 
			{
				// Same load sequence as the score file, for the booster report.
				mBoosterUsageAnalytics = (Dictionary<string, object>)MiniJSON.Json.Deserialize( CIUtilities.getEncodedString(CIUtilities.Load (boosterAnalyticsPath)));
			}
			else 
			{

			}
		}
		/// <summary>
		/// Lazy accessor; the first call runs the constructor, which reads both JSON files from
		/// disk.
		/// </summary>
		public static CIGameManager Instance()
		{
			if (instance == null)
			{
				instance = new CIGameManager ();
			}

			return instance;
		}
		/// <summary>
		/// Stores the score only when isBetteredScore finds it at least equal to the score already
		/// in player progress, then persists through setLevelsScore. Returns whether anything was
		/// stored.
		/// </summary>
		public bool addValidScoreToLevelsScore(int score)
		{
			bool returnValue = false;

			if (isBetteredScore (score)) 
			{
				setLevelsScore (CIGamePlayer.Instance ().mCurrentLevel, score);
				returnValue = true;
			}

			return returnValue;
		}
		/// <summary>
		/// Recreates the dictionary if it was set to null, so callers always get a usable instance.
		/// </summary>
		public Dictionary<string, object> getLevelsScoresDict()
		{
			if (null == mLevelsAndScores) 
			{
				mLevelsAndScores = new Dictionary<string, object> ();
			}
			return mLevelsAndScores;
		}

		/// <summary>
		/// True only when all four checks pass: the ads enable setting equals 1, the user is a
		/// non-spender, completed levels reach the level setting (20 when absent), and the
		/// isFirstLaunch preference equals 1. For example, enable 1, level 20, a non-spender with
		/// 25 levels done and the flag set gives true.
		/// </summary>
		public bool canShowChartBoostAds()
		{
			bool returnValue = false;
			{
				int isEnableAds = 0;
				if (CIGameEngine.Instance().mGameSettings.ContainsKey("enable_chartboost")) 
				{
					isEnableAds  = Convert.ToInt16(CIGameEngine.Instance().mGameSettings["enable_chartboost"]);
				}
				int shouldShowAdTillLevel = 20;
				if (CIGameEngine.Instance().mGameSettings.ContainsKey("chartboost_level")) 
				{
					shouldShowAdTillLevel  = Convert.ToInt16(CIGameEngine.Instance().mGameSettings["chartboost_level"]);
				}
				returnValue = (1 == isEnableAds);
				returnValue = returnValue && (UserType.kNonSpender == GameConfigManager.SharedInstance().GetUserType());
				returnValue = returnValue && (getNumberOfLevelsCompleted() >= shouldShowAdTillLevel);
				returnValue = returnValue && (PlayerPrefs.GetInt("isFirstLaunch", 0) == 1);
			}
			return returnValue;
		}

		/// <summary>
		/// Returns 0 for a level with no saved entry.
		/// </summary>
		private int getScoreFromLevelsScoreDict(int inLevel)
		{
			int returnValue = 0;
			if (mLevelsAndScores.ContainsKey (inLevel.ToString ())) 
			{
				Dictionary<string, object> dict = (Dictionary<string, object>)mLevelsAndScores [inLevel.ToString ()];
				returnValue =  Convert.ToInt16 (dict ["score"]);
			}
			return returnValue;
		}

		/// <summary>
		/// Updates an existing entry's score in place. A new entry also gets c_score: the third
		/// target score plus its crown percentage, rounded up. With a third target of 1000 and
		/// crown_percentage 10 that is 1000 + 100 = 1100. The file is rewritten on every call.
		/// </summary>
		private void setLevelsScore(int inLevel, int Score)
		{
			if (mLevelsAndScores.ContainsKey (inLevel.ToString ())) 
			{
				((Dictionary<string,object>)mLevelsAndScores [inLevel.ToString ()])["score"] = Score;
			} 
			else 
			{
				Dictionary<string, object> scoreDict = new Dictionary<string, object>();
				scoreDict ["score"] = Score;
				// A new entry needs the level's config entry with at least three target scores;
				// otherwise the cast or index throws.
				Dictionary<string, object> levelDict = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + inLevel];
				List<object> targetScoreList = (List<object>)levelDict ["target_score"];
				float crownPercntage = 0.1f;
				// A missing or unconvertible crown_percentage throws inside the try and leaves the
				// 0.1 default.
				try 
				{
					int score = Convert.ToInt32(CIGameEngine.Instance().mGameSettings["crown_percentage"]);
					crownPercntage = score/ 100f;
				} 
				catch
				{
				}
				int plusTargetScore = Convert.ToInt16(targetScoreList[2]) + Mathf.CeilToInt(Convert.ToInt16(targetScoreList[2]) * crownPercntage);
				scoreDict["c_score"] = plusTargetScore;
				mLevelsAndScores.Add (inLevel.ToString (), scoreDict);
			}
			saveLevelsScores ();
		}

		/// <summary>
		/// Rebuilds the saved-score file from player progress for levels 1 through levelCount - 1,
		/// copying only levels with at least one star. Each copied level rewrites the file, because
		/// setLevelsScore saves every time.
		/// </summary>
		public void restoreLevelsScoresDict()
		{
			Dictionary<string, object>  levelsData = CIGameEngine.Instance().mLevelDetails;
			int levelCount = levelsData.Count;
			Dictionary<string, object>  levelProgress = (Dictionary<string, object>)CIGamePlayer.Instance ().mLevelProgress ["levelprogress"];
			for (int levels = 1; levels < levelCount; levels++) 
			{
				if (levelProgress.ContainsKey ("level" + levels)) 
				{
					Dictionary<string, object> levelScore = (Dictionary<string, object>)levelProgress ["level" + levels];
					int score = Convert.ToInt16 (levelScore ["Score"]);
					int star = Convert.ToInt16 (levelScore ["Stars"]);
					if (star > 0) 
					{
						setLevelsScore (levels, score);
					}
				}
			}
		}
		/// <summary>
		/// True when the initial profile's cash is above zero and the progress flag
		/// free_bolt_credit is still 0.
		/// </summary>
		public bool canShowFreeBoltsCredit()
		{
			bool returnValue = false;
			int dollarBalnce = Convert.ToInt32(CIGameEngine.Instance().mInitialProfile ["cash"]);
			bool isTapJoyFreeBoltCreditReceived =   (CIGamePlayer.Instance().GetIntInProgress ("free_bolt_credit", 0) == 0) ? false : true;
			if (dollarBalnce > 0 && !isTapJoyFreeBoltCreditReceived ) 
			{
				returnValue = true;
			}
			return returnValue;
		}
		/// <summary>
		/// Persists the empty dictionary, so the cleared state survives a restart.
		/// </summary>
		public void clearLevelsScoreDict()
		{
			mLevelsAndScores.Clear ();
			saveLevelsScores ();
		}
		/// <summary>
		/// Serialises the whole dictionary to UTF-8 JSON and hands the bytes to CIUtilities.Save.
		/// </summary>
		private void saveLevelsScores()
		{
			CIUtilities.Save ("levelScores.json", Encoding.UTF8.GetBytes (MiniJSON.Json.Serialize (mLevelsAndScores)));
		}
		private void saveBoosterAnalytics()
		{
			CIUtilities.Save ("boosterUsageAnalytics.json", Encoding.UTF8.GetBytes (MiniJSON.Json.Serialize (mBoosterUsageAnalytics)));
		}
		/// <summary>
		/// Runs only for users other than non-spenders. The report is sent once bolt_count reaches
		/// bolt_threshold (9 when missing or unconvertible) and is cleared only after a successful
		/// response; otherwise it is saved as is and kept for the next call.
		/// </summary>
		public void updateBoosterAnalyticsToServer()
		{
			if (UserType.kNonSpender != GameConfigManager.SharedInstance().GetUserType()) 
			{
				int boltThreshold = 9;
				try 
				{
					boltThreshold = Convert.ToInt16 (CIGameEngine.Instance ().mGameSettings ["bolt_threshold"]);
				}
				catch
				{
					// IGNORE ERROR
				}
				int boltCount = 0;
				// bolt_count is written only together with booster_usage in
				// recordInBoosterAnalytics, so when the threshold is met the booster_usage lookup
				// below has an entry.
				if (mBoosterUsageAnalytics.ContainsKey ("bolt_count")) 
				{
					boltCount = Convert.ToInt32 (mBoosterUsageAnalytics ["bolt_count"]);
				
				}
				if (boltCount >= boltThreshold) 
				{
					// The callback runs when the server responds. Clearing before saving makes the
					// stored file empty after a successful upload.
					ServerInterface.SharedInstance ().UpdateBoosteAnalytics ((Dictionary<string, object>)mBoosterUsageAnalytics["booster_usage"],(ServerResponse response) =>	 
						{
							if (response.m_status == eResponseStatus.Success) 
							{
								mBoosterUsageAnalytics.Clear ();
								saveBoosterAnalytics ();
							}
							else
							{
								saveBoosterAnalytics ();
							}
					}, true);
				} 
				else 
				{
					saveBoosterAnalytics ();
				}
			}
		}
		/// <summary>
		/// Appends the booster id to that level's list and adds the price to bolt_count. For level
		/// 12, id 3, price 5 and a previous bolt_count of 4, the list "12" gains 3 and bolt_count
		/// becomes 9. Non-spenders keep the report in memory only, because the save is skipped for
		/// them.
		/// </summary>
		public void recordInBoosterAnalytics(int inLevel, int id, int price)
		{
			int boltCount =  0;
			Dictionary<string, object> boosterUsageAnalytics =  new Dictionary<string, object>();
			if (mBoosterUsageAnalytics.ContainsKey ("booster_usage")) 
			{
				boosterUsageAnalytics = (Dictionary<string, object>)mBoosterUsageAnalytics ["booster_usage"];
			}
			if (mBoosterUsageAnalytics.ContainsKey ("bolt_count")) 
			{
				boltCount = Convert.ToInt32(mBoosterUsageAnalytics ["bolt_count"]);

			}
			List<object> idList = new List<object> ();
			if (boosterUsageAnalytics.ContainsKey (inLevel.ToString ())) 
			{
				idList = (List<object>)boosterUsageAnalytics[inLevel.ToString ()];
			}
			idList.Add (id);
			boosterUsageAnalytics [inLevel.ToString ()] = idList;
			mBoosterUsageAnalytics ["booster_usage"] = boosterUsageAnalytics;
			boltCount += price;
			mBoosterUsageAnalytics ["bolt_count"] = boltCount;
			if (UserType.kNonSpender != GameConfigManager.SharedInstance().GetUserType())
			{
				saveBoosterAnalytics ();
			}
		}
		/// <summary>
		/// Only empties the in-memory score dictionary; nothing is written and the singleton stays
		/// in place.
		/// </summary>
		public void Dispose()
		{
			mLevelsAndScores.Clear ();
		}
		
		/// <summary>
		/// Prepares per-level state before initLevel fills the board. The level defaults to 1 when
		/// unset, and difficulty is read and lowered before resetVarCount, because the quotas
		/// depend on the final letter difficulty.
		/// </summary>
		public void resetForNewGame()
		{
			mLevelDifficulty = 0;
			mLetterDifficulty = 0;
			CIGamePlayer.Instance().mCurrentLevel = (CIGamePlayer.Instance().mCurrentLevel > 0) ? CIGamePlayer.Instance().mCurrentLevel : 1;
			Dictionary<string, object>levelDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
			if (levelDetails.ContainsKey ("difficulty")) 
			{
				mLevelDifficulty = Convert.ToInt16 ( levelDetails ["difficulty"]);
			}

			if (levelDetails.ContainsKey ("letter_difficulty")) 
			{
				mLetterDifficulty = Convert.ToInt16 ( levelDetails ["letter_difficulty"]);
			}
			// Under the normal letter-difficulty test case, a letter difficulty of 3 drops to 2
			// before any fail-count adjustment.
			if (3 == mLetterDifficulty && LetterDifficultyTestType.kNormalTestCase == GameConfigManager.SharedInstance().GetLetterDifficultyTestType()) 
			{
				mLetterDifficulty = mLetterDifficulty - 1;
			}
			AdjustDifficulty (DifficultyType.kDifficultyTypeLetter);
			AdjustDifficulty (DifficultyType.kDifficultyTypeLevel);

			resetVarCount ();
			// Picks a random starting group 0..3 for the round-robin in getNextVariant.
			mCurrentVariable = UnityEngine.Random.Range (0, 2000) % 4;
			mFinalCellIndex = 0;
			mRandomCount = 1;
			CIGamePlayer.Instance().mTotalScore = 0;
			// Clears the path, the current score and the multiplier left over from the previous
			// level.
			inValidWordSubmitted ();
			resetLetterDistributionMatrix ();

			mLastWord_Score = 0;
			mCurrentWord = string.Empty;
			mLastWord = string.Empty;
		}
		/// <summary>
		/// Lowers letter difficulty by one but not below zero, and reports whether it moved, so
		/// AdjustDifficulty can stop early.
		/// </summary>
		public bool decreaseLetterDifficulty()
		{
			bool returnValue = false;
			if (mLetterDifficulty > 0) 
			{
				returnValue = true;
			}
			mLetterDifficulty = (mLetterDifficulty > 0) ? mLetterDifficulty - 1 : mLetterDifficulty;
			return returnValue;
		}
		/// <summary>
		/// Same floor-at-zero step for level difficulty.
		/// </summary>
		public bool decreaseLevelDifficulty()
		{
			bool returnValue = false;
			if (mLevelDifficulty > 0 ) 
			{
				returnValue = true;
			}
			mLevelDifficulty = (mLevelDifficulty > 0) ? mLevelDifficulty - 1 : mLevelDifficulty;
			return returnValue;
		}
		/// <summary>
		/// Reads a two-number list [level fail threshold, letter fail threshold] from level config,
		/// where -1 turns a threshold off. Reaching the letter threshold gives 2 steps, otherwise
		/// reaching the level threshold gives 1, and a level already completed adds 1 more. With
		/// [3, 5] and five fails on a completed level that is 3 steps, so a difficulty of 2 goes to
		/// 1, then 0, and the third step stops.
		/// </summary>
		private void AdjustDifficulty(DifficultyType diffType)
		{
			string key = null;
			if (DifficultyType.kDifficultyTypeLetter == diffType) 
			{
				key = "adjust_letter_difficulty";
			} 
			else 
			{
				key = "adjust_level_difficulty";
			}
			Dictionary<string, object>levelDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
			if (levelDetails.ContainsKey (key)) 
			{
				List<object> difficulty = levelDetails [key] as List<object>;
				// Going through ToDecimal accepts JSON numbers parsed as either integers or
				// doubles.
				int levelDifficultyFailCount =(int)Convert.ToDecimal( difficulty[0]);
				int letterDifficultyFailCount = (int)Convert.ToDecimal(difficulty[1]);

				// The fail count lives in player progress under a key that includes the level
				// number.
				string failCountKey = string.Format ("level_fail_count_{0}", CIGamePlayer.Instance ().mCurrentLevel.ToString ());
				int failCount = CIGamePlayer.Instance ().GetIntInProgress (failCountKey, 0 );
				int countToDecrease = 0;
				if ((-1 != letterDifficultyFailCount) && (failCount >= letterDifficultyFailCount)) 
				{
					countToDecrease = 2;
				} 
				else if ((-1 != levelDifficultyFailCount) && (failCount >= levelDifficultyFailCount)) 
				{
					countToDecrease = 1;
				}
				// If player already completed the levle then reduce difficulty
				if ( CIGamePlayer.Instance ().mCurrentLevel <= CIGameManager.Instance ().getNumberOfLevelsCompleted ())
				{
					countToDecrease = countToDecrease + 1;
				}
				// The same step count applies to whichever difficulty diffType selects;
				// resetForNewGame calls this once for each.
				for (int iter = 0; iter < countToDecrease; iter++) 
				{
					bool canDecrease = false;
					if (DifficultyType.kDifficultyTypeLetter == diffType) 
					{
						canDecrease = decreaseLetterDifficulty ();
					} 
					else 
					{
						canDecrease = decreaseLevelDifficulty ();
					}
					if (canDecrease == false) 
					{
						break;
					}
				}
			}
		}
		/// <summary>
		/// Resets everything tied to the word being traced, so the next tap starts a fresh word.
		/// </summary>
		public void inValidWordSubmitted()
		{
			mCurrent_Score = 0;
			mWordMultiplier = 1;
			mCurrentWord = string.Empty;
			mPathStack.Clear ();
			mLastWord_Score = 0;
		}
		
		/// <summary>
		/// A word scoring 1000 or more counts toward an achievement. Only a positive score is
		/// committed: last-word fields take the values, current ones reset, and move counters tick.
		/// The letter counts and quotas are recounted even for a zero score.
		/// </summary>
		public void wordSubmitted()
		{
			if (mCurrent_Score >= 1000) 
			{
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kTopNotch, 1);
			}
			if (mCurrent_Score > 0) 
			{
				// Called while mCurrent_Score still holds the word's value, before it is zeroed
				// below.
				CIGamePlayer.Instance().updateTotalScore ();
				mLastWord_Score = mCurrent_Score;
				mCurrent_Score = 0;
				mWordMultiplier = 1;
				mLastWord = mCurrentWord;
				mCurrentWord = string.Empty;
				updateMoveTileCount ();
			}
			updateLetterDistributionMatrix ();
		}
		/// <summary>
		/// Move counters above 1 count down by one per scoring word. A counter already at 1 is left
		/// as is and raises the player's blast flag, and 0 or -1 means no counter. For example, 3
		/// becomes 2 and then 1, and the word after that sets the flag.
		/// </summary>
		private void updateMoveTileCount()
		{
			for (int index = 0; index < mGridSize * mGridSize; index++) 
			{
				if (mCellData [index].mMove > 1) 
				{
					mCellData [index].mMove--;
				} 
				else if(mCellData [index].mMove == 1)
				{
					CIGamePlayer.Instance ().mMoveTileBlast = true;
				}
			}
		}
		/// <summary>
		/// Each letter is worth (group index + 1) * base_value, times the tile multiplier on green
		/// or gold tiles; the sum is multiplied by the word multiplier. With base 10, a group-1
		/// letter on a plain tile (20) plus a group-0 letter on a gold tile with multiplier 3 (30)
		/// gives 50 before the word multiplier.
		/// </summary>
		public int updateCurrentScore()
		{
			int current_score = 0;
			int current_letter_worth = 0;
			int wordValueConfig = Convert.ToInt16 ( CIGameEngine.Instance().mScoreConfig ["base_value"]);
			Dictionary<string, object> greenConfig = (Dictionary<string, object>)CIGameEngine.Instance().mScoreConfig["green_tile"];
			Dictionary<string, object> goldConfig =  (Dictionary<string, object>)CIGameEngine.Instance().mScoreConfig["gold_tile"];
			// Sets mWordMultiplier from the path's special tiles; the return value is not needed
			// because the field is read below.
			getWordMultiplier ();
			for (int index = 0; index < mPathStack.Count; index++) 
			{
				current_letter_worth = (mapCharToScore( mPathStack[index].mChar) + 1) * wordValueConfig;
				CICellType type = mPathStack[index].mType;
				switch (type) 
				{
				case CICellType.eGreenTile:
					current_letter_worth *= Convert.ToInt16 (greenConfig ["tile_multiplier"]);
					break;
				case CICellType.eGoldTile:
					current_letter_worth *= Convert.ToInt16 (goldConfig ["tile_multiplier"]);
					break;
				}
				current_score += current_letter_worth;
			}
			current_score *= mWordMultiplier;
			mCurrent_Score = current_score;
			return current_score;
		}
		/// <summary>
		/// Returns the index of the first letter group whose uppercased list contains the
		/// character. Characters found in no group, such as '*' unless it is listed, score as group
		/// 0, and lowercase input never matches.
		/// </summary>
		public int mapCharToScore(char inChar)
		{
			Dictionary<string, object> alphabetDistribution = CIGameEngine.Instance().mLetterClassification;
			alphabetDistribution = (Dictionary<string, object>)alphabetDistribution[mSelectedLanguage];

			string dot0 = ((string)((Dictionary<string, object>)alphabetDistribution ["dot_0"]) ["letters"]).ToUpper ();
			string dot1 = ((string)((Dictionary<string, object>)alphabetDistribution ["dot_1"]) ["letters"]).ToUpper ();
			string dot2 = ((string)((Dictionary<string, object>)alphabetDistribution ["dot_2"]) ["letters"]).ToUpper ();
			string dot3 = ((string)((Dictionary<string, object>)alphabetDistribution ["dot_3"]) ["letters"]).ToUpper ();

			int return_value = 0;
			if (dot0.IndexOf (inChar) != -1) 
			{
				return_value = 0;
			} 
			else if (dot1.IndexOf (inChar) != -1) 
			{
				return_value = 1;
			} 
			else if (dot2.IndexOf (inChar) != -1) 
			{
				return_value = 2;
			} 
			else if (dot3.IndexOf (inChar) != -1) 
			{
				return_value = 3;
			}
			return return_value;
		}
		/// <summary>
		/// Counts cells that get a letter according to the level's layout config, not the live
		/// board. Shuttered non-click cells count even though shouldDrawLetter excludes them.
		/// </summary>
		private int getNumberOfLetteredTiles()
		{
			Dictionary<string, object>levelDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
			List<object> cell_layout = (List<object>)levelDetails["grid_layout"];
			int number_of_letters = 0;
			for (int index = 0; index < mGridSize * mGridSize; index++) 
			{
				CICellType type =  (CICellType)Convert.ToInt16 ( cell_layout [index]);
				if (!mNotDrawLetterCellTypes.Contains (type) || type == CICellType.eShutteredNonClickTile) 
				{
					number_of_letters++;
				}
			}
			return number_of_letters;
		}
		/// <summary>
		/// Each group's quota is its difficulty percentage of the lettered-cell count, truncated,
		/// and any shortfall goes to group 0. For 40 lettered cells at 33, 33, 33, 1 percent the
		/// quotas are 13, 13, 13, 0, total 39, and group 0 gets the missing one for 14.
		/// </summary>
		private void resetVarCount()
		{
			string difficulty_level = CIUtilities.getDifficultyLevel (mLetterDifficulty);
			Dictionary<string, object> alphabetDistribution = CIGameEngine.Instance().mLetterClassification;
			alphabetDistribution = (Dictionary<string, object>)alphabetDistribution[mSelectedLanguage];
			int dotCount = 4;
			for (int index = 0; index < dotCount; index++) 
			{
				Dictionary<string, object> dotDistribution = 
					(Dictionary<string, object>)((Dictionary<string, object>)alphabetDistribution ["dot_" + index]) ["distribution"];
				Dictionary<string, object> dotDiffilculyLevel = 
					(Dictionary<string, object>)dotDistribution [difficulty_level];
				double percentage = Convert.ToInt16 (dotDiffilculyLevel ["percentage"]);
				// Dividing by 100 as a double keeps the fraction until the cast to short truncates
				// it, as in 0.33 * 40 = 13.2 becoming 13.
				mVariableCount [index] = (short)((double)(percentage / 100) * getNumberOfLetteredTiles()); 
			}
			int count = 0;
			for (int index = 0; index < dotCount; index++) 
			{
				count = count + mVariableCount [index];
			}
			int remainingCount = getNumberOfLetteredTiles() - count;
			// When the percentages total more than 100 the remainder is negative and this loop
			// does nothing.
			for (int index = 0; index < remainingCount; index++) 
			{
				int indexOf0 = 0;
				mVariableCount [indexOf0]++;
				
			}
		}
		/// <summary>
		/// Refills all quotas only when every group is exhausted, and restarts the generation
		/// counter with them.
		/// </summary>
		private void resetVarCountIfNeeded()
		{
			// if all count are zero, then reset the array.
			if (mVariableCount [0] == 0 &&
				mVariableCount[1] == 0 &&
				mVariableCount[2] == 0 &&
				mVariableCount[3] == 0) 
			{
				mRandomCount = 1;
				resetVarCount ();
			}
		}
		/// <summary>
		/// Returns the next group that still has quota, advancing the cursor round-robin. With
		/// counts [0, 3, 0, 1] and the cursor at 2, group 2 is skipped, 3 is returned, and the
		/// cursor wraps to 0. A call that finds all four groups empty refills them through
		/// resetVarCountIfNeeded before moving on.
		/// </summary>
		private int getNextVariant()
		{
			// if the index has zero count, select the next with count
			if (mVariableCount [mCurrentVariable] == 0) 
			{
				resetVarCountIfNeeded ();
				mCurrentVariable++;
				// The cursor only ever reaches 4 here, so this wraps it back to 0.
				if (mCurrentVariable % 4 == 0) 
				{
					mCurrentVariable = 0;
				} 
				return getNextVariant ();
			} 
			else 
			{
				int return_index = mCurrentVariable;
				mCurrentVariable++;
				if (mCurrentVariable % 4 == 0) 
				{
					mCurrentVariable = 0;
				} 
				return return_index;
			}
		}
		/// <summary>
		/// Gets the index of a letter based on the min count.
		/// </summary>
		/// <returns>The next letter index.</returns>
		/// <param name="inVariant">In variant.</param>
		/// <param name="inIndex">In index.</param>
		private int getNextLetterIndex(int inVariant, int inIndex)
		{
			// Letters of the up to eight neighbours, so the chosen letter avoids repeating an
			// adjacent one.
			string letters_around = getLettersAround (inIndex);
			
			Dictionary<string, object> alphabetDistribution = CIGameEngine.Instance().mLetterClassification;
			alphabetDistribution = (Dictionary<string, object>)alphabetDistribution[mSelectedLanguage];

			string dot0 = ((string)((Dictionary<string, object>)alphabetDistribution ["dot_0"]) ["letters"]).ToUpper ();
			string dot1 = ((string)((Dictionary<string, object>)alphabetDistribution ["dot_1"]) ["letters"]).ToUpper ();
			string dot2 = ((string)((Dictionary<string, object>)alphabetDistribution ["dot_2"]) ["letters"]).ToUpper ();
			string dot3 = ((string)((Dictionary<string, object>)alphabetDistribution ["dot_3"]) ["letters"]).ToUpper ();

			string zeroPriorityLetters = getZeroPriorityLetters ();
		
			int returnIndex = 0;
			int lowestCount = 0;
			int index = 0;

			switch (inVariant) 
			{
			case 0:
				index = UnityEngine.Random.Range (0, 2000) % (dot0.Length); 
				// Subtracting 65 assumes uppercase A to Z; the group strings are uppercased above
				// for this reason.
				lowestCount = mLetterDistributionMatrix [dot0 [returnIndex] - 65];
				// Starts at 1, so Length - 1 positions are visited from the random start.
				for (int Ptr = 1; Ptr < dot0.Length; Ptr++)  
				{
					if (mLetterDistributionMatrix [dot0 [index] - 65] < lowestCount)
					{
						if (!letters_around.Contains(dot0[index].ToString())) 
						{
							if (!zeroPriorityLetters.Contains(dot0[index].ToString())) 
							{
								returnIndex = index;
								lowestCount = mLetterDistributionMatrix [dot0 [index] - 65];
							}
						}
					}
					index++;
					if (index >= dot0.Length) 
					{
						index = 0;
					}
				}
				break;
			// Cases 1 to 3 repeat the same scan over their own group strings.
			case 1:
				index = UnityEngine.Random.Range (0, 2000) % (dot1.Length); 
				lowestCount = mLetterDistributionMatrix [dot1 [returnIndex] - 65];
				for (int Ptr = 1; Ptr < dot1.Length; Ptr++) 
				{
					if (mLetterDistributionMatrix [dot1 [index] - 65] < lowestCount) 
					{
						if (!letters_around.Contains (dot1 [index].ToString ())) 
						{
							if (!zeroPriorityLetters.Contains (dot1 [index].ToString ())) 
							{
								returnIndex = index;
								lowestCount = mLetterDistributionMatrix [dot1 [index] - 65];
							}
						}
					}
					index++;
					if (index >= dot1.Length) 
					{
						index = 0;
					}
				}
				break;
			case 2:
				index = UnityEngine.Random.Range (0, 2000) % (dot2.Length); 
				lowestCount = mLetterDistributionMatrix [dot2 [returnIndex] - 65];
				for (int Ptr = 1; Ptr < dot2.Length; Ptr++) 
				{
					if (mLetterDistributionMatrix [dot2 [index] - 65] < lowestCount)
					{
						if (!letters_around.Contains(dot2[index].ToString())) 
						{
							if (!zeroPriorityLetters.Contains(dot2[index].ToString())) 
							{
								returnIndex = index;
								lowestCount = mLetterDistributionMatrix [dot2 [index] - 65];
							}
						}
					}
					index++;
					if (index >= dot2.Length) 
					{
						index = 0;
					}
				}
				break;
			case 3:
				index = UnityEngine.Random.Range (0, 2000) % (dot3.Length); 
				lowestCount = mLetterDistributionMatrix [dot3 [returnIndex] - 65];
				for (int Ptr = 1; Ptr < dot3.Length; Ptr++) 
				{
					if (mLetterDistributionMatrix [dot3 [index] - 65] < lowestCount)
					{
						if (!letters_around.Contains(dot3[index].ToString()))
						{
							if (!zeroPriorityLetters.Contains(dot3[index].ToString())) 
							{
								returnIndex = index;
								lowestCount = mLetterDistributionMatrix [dot3 [index] - 65];
							}
						}
					}
					index++;
					if (index >= dot3.Length) 
					{
						index = 0;
					}
				}
				break;
			}
			return returnIndex;
		}
		/// <summary>
		/// Records the cell's index, then skips cells that take no letter (shuttered non-click
		/// cells still get one). It takes a group from getNextVariant, charges its quota, picks a
		/// letter, and retries from the start when that letter has already reached its cap for the
		/// current difficulty. Each retry draws a group and charges a quota again.
		/// </summary>
		public void setRandValToCell(int inIndex)
		{
			mCellData [inIndex].mPos = inIndex;
			if (!shouldDrawLetter (inIndex) && mCellData[inIndex].mType != CICellType.eShutteredNonClickTile ) 
			{
				return;
			}
			int variable = getNextVariant ();
			// The quota is charged before the letter cap is checked, so a rejected pick still uses
			// up one slot.
			mVariableCount [variable]--;

			Dictionary<string, object> alphabetDistribution = CIGameEngine.Instance().mLetterClassification;
			alphabetDistribution = (Dictionary<string, object>)alphabetDistribution[mSelectedLanguage];

			string dot0 = ((string)((Dictionary<string, object>)alphabetDistribution ["dot_0"]) ["letters"]).ToUpper ();
			string dot1 = ((string)((Dictionary<string, object>)alphabetDistribution ["dot_1"]) ["letters"]).ToUpper ();
			string dot2 = ((string)((Dictionary<string, object>)alphabetDistribution ["dot_2"]) ["letters"]).ToUpper ();
			string dot3 = ((string)((Dictionary<string, object>)alphabetDistribution ["dot_3"]) ["letters"]).ToUpper ();

			string difficulty_level = CIUtilities.getDifficultyLevel (mLetterDifficulty);
			// A list of 26 per-letter caps for the current letter difficulty, indexed the same way
			// as mLetterDistributionMatrix.
			List<object> letter_distribution = (List<object>)CIGameEngine.Instance().mLetter_distribution [difficulty_level];
			if (variable == 0) 
			{
				int letter_index_0_dot = getNextLetterIndex(0, inIndex);
				// For example, if the cap for a letter is 1 and one is already on the board, the
				// pick is rejected and the method retries.
				if (mLetterDistributionMatrix [dot0[letter_index_0_dot] - 65] >= Convert.ToInt16 (letter_distribution [dot0[letter_index_0_dot] - 65])) 
				{
					setRandValToCell (inIndex);
					return;
				}
				mCellData[inIndex].mChar = dot0[letter_index_0_dot];
				mCellData [inIndex].mPos = inIndex;
				// The letter count is kept current as cells are filled, so later picks in the same
				// pass see it.
				mLetterDistributionMatrix [dot0[letter_index_0_dot] - 65]++;
			}
			else if (variable == 1) 
			{
				int letter_index_1_dot = getNextLetterIndex(1, inIndex);
				if (mLetterDistributionMatrix [dot1[letter_index_1_dot] - 65] >= Convert.ToInt16 (letter_distribution [dot1[letter_index_1_dot] - 65])) 
				{
					setRandValToCell (inIndex);
					return;
				}
				mCellData[inIndex].mChar = dot1[letter_index_1_dot];
				mCellData [inIndex].mPos = inIndex;
				mLetterDistributionMatrix [dot1[letter_index_1_dot] - 65]++;
			}
			else if (variable == 2) 
			{
				int letter_index_2_dot = getNextLetterIndex(2, inIndex);
				if (mLetterDistributionMatrix [dot2[letter_index_2_dot] - 65] >= Convert.ToInt16 (letter_distribution [dot2[letter_index_2_dot] - 65])) 
				{
					setRandValToCell (inIndex);
					return;
				}
				mCellData[inIndex].mChar = dot2[letter_index_2_dot];
				mCellData [inIndex].mPos = inIndex;
				mLetterDistributionMatrix [dot2[letter_index_2_dot] - 65]++;
			}
			else if (variable == 3) 
			{
				int letter_index_3_dot = getNextLetterIndex(3, inIndex);
				if (mLetterDistributionMatrix [dot3[letter_index_3_dot] - 65] >= Convert.ToInt16 (letter_distribution [dot3[letter_index_3_dot] - 65])) 
				{
					setRandValToCell (inIndex);
					return;
				}
				mCellData[inIndex].mChar = dot3[letter_index_3_dot];
				mCellData [inIndex].mPos = inIndex;
				mLetterDistributionMatrix [dot3[letter_index_3_dot] - 65]++;
			}
			// After one letter per cell has been generated, the quotas are recomputed so the group
			// mix starts over.
			if (mRandomCount != mGridSize * mGridSize) 
			{
				mRandomCount++;
			} 
			else 
			{
				mRandomCount = 1;
				resetVarCount ();
			}
		}
		public string getCharecterAtIndex(int inIndex)
		{
			return mCellData [inIndex].mChar.ToString ();
		}
		/// <summary>
		/// Concatenates the path's letters and adds U after every Q, so a path Q, I, T reads
		/// "QUIT".
		/// </summary>
		public string updateCurrentWord()
		{
			mCurrentWord = string.Empty;
			for (int Ptr = 0; Ptr < mPathStack.Count; Ptr++) 
			{
				mCurrentWord = mCurrentWord + mPathStack[Ptr].mChar.ToString();
				if (mPathStack [Ptr].mChar == 'Q') 
				{
					mCurrentWord = mCurrentWord + 'U';
				}
			}
			return mCurrentWord;
		}
		/// <summary>
		/// Starts at a random cell and walks forward with wrap-around to the first eNormalTile that
		/// is not a wildcard '*'. If none exists the random start is returned unchanged, so callers
		/// that need a normal cell must check its type.
		/// </summary>
		private int getNextNormalCell()
		{
			int returnIndex = UnityEngine.Random.Range (0, mGridSize * mGridSize);
			int offset = returnIndex;
			for (int i = 0; i < mGridSize * mGridSize; i++) 
			{
				if (mCellData [offset].mChar == '*' || mCellData[offset].mType != CICellType.eNormalTile) 
				{
					offset++;
				} 
				else 
				{
					break;
				}
				if (offset == mGridSize * mGridSize) 
				{
					offset = 0;
				} 
				else if (offset == returnIndex) 
				{
					break;
				}
			}
			return offset;
		}
		/// <summary>
		/// Same wrap-around scan, for a lettered cell carrying single or double glaze; it likewise
		/// returns the start index when nothing matches.
		/// </summary>
		public int getNextLetteredGlazeCell()
		{
			System.Random rand = new System.Random ();
			int returnIndex = rand.Next () % (mGridSize * mGridSize);
			int offset = returnIndex;
			for (int i = 0; i < mGridSize * mGridSize; i++) 
			{
				if (!shouldDrawLetter(offset) || (mCellData [offset].mGlazeType != CICellType.eGlazedTile && mCellData[offset].mGlazeType != CICellType.eDoubleGlazedTile)) 
				{
					offset++;
				} 
				else 
				{
					break;
				}
				if (offset == mGridSize * mGridSize) 
				{
					offset = 0;
				} 
				else if (offset == returnIndex) 
				{
					break;
				}
			}
			return offset;
		}
		/// <summary>
		/// Lowest index holding a green tile, or -1 when there is none; getAGoldTile and
		/// getAIngridentTile follow the same pattern.
		/// </summary>
		public int getAGreenTile()
		{
			int returnValue = -1;
			for (int i = 0; i < mGridSize * mGridSize; i++) 
			{
				if (mCellData [i].mType == CICellType.eGreenTile) 
				{
					returnValue = i;
					break;
				}
			}
			return returnValue;
		}
		public int getAGoldTile()
		{
			int returnValue = -1;
			for (int i = 0; i < mGridSize * mGridSize; i++) 
			{
				if (mCellData [i].mType == CICellType.eGoldTile) 
				{
					returnValue = i;
					break;
				}
			}
			return returnValue;
		}
		public int getAIngridentTile()
		{
			int returnValue = -1;
			for (int i = 0; i < mGridSize * mGridSize; i++) 
			{
				if (mCellData [i].mType == CICellType.eIngredient1Tile || 
					mCellData [i].mType == CICellType.eIngredient2Tile ||
					mCellData [i].mType == CICellType.eIngredient3Tile) 
				{
					returnValue = i;
					break;
				}
			}
			return returnValue;
		}
		/// <summary>
		/// Works out end-of-level bonuses from leftover moves and time, the hint powerup, and
		/// special tiles still on the board, stores each part in its field, and returns their sum.
		/// It also clears the powerup manager's hint friend id.
		/// </summary>
		public int getBonusScores()
		{
			Dictionary<string, object>levelDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
			int targetMoves = Convert.ToInt16 (levelDetails ["target_moves"]);
			// A target of 0 means no limit, and the value is left at 0 so no bonus is paid below.
			if (targetMoves > 0) 
			{
				targetMoves -= CIGamePlayer.Instance().mMoveCount;
			}

			int targetDuration = Convert.ToInt16 (levelDetails ["target_duration"]);
			if (targetDuration > 0) 
			{
				// The duration is truncated to whole units by the int cast.
				targetDuration = (int)(targetDuration - CIGamePlayer.Instance().mDuration);
			}
			
			List<CICellData> greenCellData = new List<CICellData>();
			List<CICellData> goldCellData = new List<CICellData>();
			List<CICellData> superTileCellData = new List<CICellData>();

			for (int index = 0; index < (mGridSize * mGridSize); index++) 
			{
				if (mCellData [index].mType == CICellType.eGreenTile) 
				{
					greenCellData.Add (mCellData [index]);
				}
				else if (mCellData [index].mType == CICellType.eGoldTile) 
				{
					goldCellData.Add (mCellData [index]);
				}
				else if (mCellData [index].mType == CICellType.eSuperTile) 
				{
					superTileCellData.Add (mCellData [index]);
				}
			}

			int current_score = 0;
			int time_value = Convert.ToInt16 ( CIGameEngine.Instance().mScoreConfig ["time_value"]);

			int move_value = Convert.ToInt16 ( CIGameEngine.Instance().mScoreConfig ["move_value"]);

			int move_multiplier = Convert.ToInt16 ( CIGameEngine.Instance().mScoreConfig ["move_multiplier"]);
			int time_multiplier = Convert.ToInt16 ( CIGameEngine.Instance().mScoreConfig ["time_multiplier"]);
			int hints_value =  Convert.ToInt16 ( CIGameEngine.Instance().mScoreConfig ["hint_value"]);
			Dictionary<string, object> greenConfig = (Dictionary<string, object>)CIGameEngine.Instance().mScoreConfig["green_tile"];
			Dictionary<string, object> goldConfig =  (Dictionary<string, object>)CIGameEngine.Instance().mScoreConfig["gold_tile"];
			Dictionary<string, object> superTileConfig = (Dictionary<string, object>)CIGameEngine.Instance().mScoreConfig["super_tile"];
			PowerupManager powerupMgr = PowerupManager.SharedInstance ();
			int hintsCount = (int)Convert.ToDecimal(powerupMgr.GetPowerupValue (PowerupType.kPowerupTypeStratergizer, 7, PowerupParam.kPowerupParamValue));

			mHintsBonus = hints_value * hintsCount;
			powerupMgr.ClearHintFriendId ();
			int moveScore = 0;
			// With 5 moves left, move_value 100 and move_multiplier 2 this is 500 + 25 = 525;
			// Math.Pow is truncated by the int cast.
			if (targetMoves > 0) 
			{
				// move_score = move_value * move_count + pow(move_count, move_multiplier);
				moveScore = move_value * targetMoves + (int)System.Math.Pow(targetMoves, move_multiplier);
			}
			// Moves bought during the level add a second part at half the move value, computed
			// from target minus used plus added moves.
			if (CIGamePlayer.Instance ().mAddedMoves > 0) 
			{
				targetMoves = Convert.ToInt16(levelDetails ["target_moves"]);
				targetMoves = targetMoves - CIGamePlayer.Instance().mMoveCount + CIGamePlayer.Instance ().mAddedMoves;
				moveScore += ((move_value/2) * targetMoves) + (int)System.Math.Pow(targetMoves, move_multiplier); 
			}
			mMovesBonus = moveScore;

			int timeScore = 0;
			if (targetDuration > 0) 
			{
				timeScore = time_value * targetDuration + (int)System.Math.Pow(targetDuration, time_multiplier);
			}

			if (CIGamePlayer.Instance ().mAddedTime > 0) 
			{
				targetDuration = Convert.ToInt16 (levelDetails ["target_duration"]); 
				// The added-time part also uses half the time value, with leftover time recomputed
				// from the configured duration.
				if (targetDuration > 0) 
				{
					targetDuration = (int)(targetDuration  - CIGamePlayer.Instance().mDuration + CIGamePlayer.Instance().mAddedTime);
				}
				timeScore +=  ((time_value/2) * targetDuration) + (int)System.Math.Pow(targetDuration, time_multiplier);
			}
			mTimeBonus = timeScore;

			// Green, gold and super bonuses count those tile types anywhere on the board at the
			// time of the call.
			mGreenBonus = greenCellData.Count * Convert.ToInt16 (greenConfig ["score_value"]);
			mGoldBonus = goldCellData.Count * Convert.ToInt16 (goldConfig ["score_value"]);
			mSuperTileBonus = superTileCellData.Count * Convert.ToInt16 (superTileConfig ["score_value"]);
			current_score = mHintsBonus + mMovesBonus + mTimeBonus + mGreenBonus + mGoldBonus + mSuperTileBonus;
			return current_score;
		}
		/// <summary>
		/// True when the index is in the saved selection and the board cell is not an ingredient,
		/// so ingredient cells are never treated as already selected.
		/// </summary>
		public bool isPartOfCurrentSelection(int inIndex)
		{
			bool returnValue = false;
			for (int index = 0; index < mSuperTileSelection.Count; index++) 
			{
				if (mSuperTileSelection [index] == inIndex && !isIngredientTile(mCellData[inIndex].mType)) 
				{
					returnValue = true;
					break;
				}
			}
			return returnValue;
		}
		/// <summary>
		/// Looks for the cell from position inFrom onward and removes the first match from the
		/// path, so a true result also shortens mPathStack.
		/// </summary>
		public bool isPartOfNextSelection(int inFrom, int inIndex)
		{
			bool returnValue = false;
			for (int index = inFrom; index < mPathStack.Count; index++) 
			{
				if (mPathStack [index].mPos == inIndex ) 
				{
					mPathStack.RemoveAt (index);
					returnValue = true;
					break;
				}
			}
			return returnValue;
		}
		/// <summary>
		/// Returns three values, [green, gold, super], for path cells outside the saved selection,
		/// reading types from the live board rather than from the path copies.
		/// </summary>
		public List<int> getSuperTileBonusScores()
		{
			List<CICellData> greenCellData = new List<CICellData>();
			List<CICellData> goldCellData = new List<CICellData>();
			List<CICellData> superTileCellData = new List<CICellData>();

			for (int index = 0; index < mPathStack.Count; index++) 
			{
				int mPosIndex = mPathStack[index].mPos;
				if (isPartOfCurrentSelection(mPosIndex)) 
				{
					continue;
				}
				if (mCellData [mPosIndex].mType == CICellType.eGreenTile) 
				{
					greenCellData.Add (mCellData [mPosIndex]);
				}
				else if (mCellData [mPosIndex].mType == CICellType.eGoldTile) 
				{
					goldCellData.Add (mCellData [mPosIndex]);
				}
				else if (mCellData [mPosIndex].mType == CICellType.eSuperTile) 
				{
					superTileCellData.Add (mCellData [mPosIndex]);
				}
			}

			List<int> returnValues = new List<int>();
			Dictionary<string, object> greenConfig = (Dictionary<string, object>)CIGameEngine.Instance().mScoreConfig["green_tile"];
			Dictionary<string, object> goldConfig =  (Dictionary<string, object>)CIGameEngine.Instance().mScoreConfig["gold_tile"];
			Dictionary<string, object> superTileConfig = (Dictionary<string, object>)CIGameEngine.Instance().mScoreConfig["super_tile"];
			returnValues.Add (greenCellData.Count * Convert.ToInt16 (greenConfig ["score_value"]));
			returnValues.Add (goldCellData.Count * Convert.ToInt16 (goldConfig ["score_value"]));
			returnValues.Add (superTileCellData.Count * Convert.ToInt16 (superTileConfig ["score_value"]));
			
			return returnValues;
		}
		/// <summary>
		/// Passes only once no cell on the board carries single or double glaze.
		/// </summary>
		public bool canPassGalzeTileCheck()
		{
			bool returnValue = true;
			for (int index = 0; index < mGridSize * mGridSize; index++) 
			{
				if (mCellData [index].mGlazeType == CICellType.eDoubleGlazedTile || mCellData [index].mGlazeType == CICellType.eGlazedTile) 
				{
					returnValue = false;
					break;
				}
			}
			return returnValue;
		}
		public int numberOfGlazes()
		{
			int returnValue = 0;
			for (int index = 0; index < mGridSize * mGridSize; index++) 
			{
				if (mCellData [index].mGlazeType == CICellType.eDoubleGlazedTile || mCellData [index].mGlazeType == CICellType.eGlazedTile) 
				{
					returnValue = returnValue + 1;
				}
			}
			return returnValue;
		}
		/// <summary>
		/// Runs every rule for a submitted word against the same cleared lists. processSpecialRules
		/// must run before callers read mWordMultiplier or mClearBoard, and processAchievements
		/// reads mCurrentWord, so updateCurrentWord has to run before this.
		/// </summary>
		public void processRules()
		{
			mSpecialTileConversions.Clear ();
			mBlockerTileConversions.Clear ();

			processIngredientRule ();
			processGreenCellRule ();
			processGoldCellRule ();
			processTimedTileRule ();
			processBasicBlockerRule ();
			processCrudeBlockerRule ();
			processCrude2BlockerRule ();
			processCrude3BlockerRule ();
			processCrude4BlockerRule ();
			processPinnedTileRule ();
			processMutantTileRule ();
			processGlazedTileRule ();
			processDoubleGlazedTileRule ();
			processSpecialRules ();
			processTargetTileRule ();
			processAchievements ();
			processCycleAndShutterTiles ();
		}
		/// <summary>
		/// Queues each shutter-click or cycler cell in the path at its own position with its type
		/// unchanged.
		/// </summary>
		private void processCycleAndShutterTiles()
		{
			for (int index = 0; index < mPathStack.Count; index++) 
			{
				if (mPathStack [index].mType == CICellType.eShutteredClickTile) 
				{
					CISpecialCellData conversion = new CISpecialCellData ();
					conversion.mPos = mPathStack [index].mPos;
					conversion.mType = mPathStack [index].mType ;
					mBlockerTileConversions.Add (conversion);
				}
				else if(mPathStack [index].mType == CICellType.eCyclerTile)
				{
					CISpecialCellData conversion = new CISpecialCellData ();
					conversion.mPos = mPathStack [index].mPos;
					conversion.mType = mPathStack [index].mType;
					mBlockerTileConversions.Add (conversion);
				}
			}
		}
		/// <summary>
		/// Sets the move counter of every board cell in the path to -1, so updateMoveTileCount
		/// stops counting it.
		/// </summary>
		public void processMoveTiles()
		{
			for (int index = 0; index < mPathStack.Count; index++) 
			{
				mCellData [mPathStack [index].mPos].mMove = -1;
			}
		}
		/// <summary>
		/// Queues one conversion per path cell: blockers step down one stage (crude 4 to 3 to 2 to
		/// crude to basic to normal), pinned and mutant cells become normal, shutters keep their
		/// type, otherwise glaze is hit, otherwise a counting tile becomes moved. With
		/// inShouldClear, earlier blocker conversions are discarded first and every path cell is
		/// handled; without it, saved-selection cells with no move counter are skipped.
		/// </summary>
		public void processSuperCellClearingRules(bool inShouldClear)
		{
			Dictionary<string, object>levelDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
			List<object> target_tiles = (List<object>)levelDetails["target_tiles"];
			if (inShouldClear) 
			{
					mBlockerTileConversions.Clear ();
			}
			for (int index = 0; index < mPathStack.Count; index++) 
			{
				bool addConversion = true;
				if (!inShouldClear)
				{
					if (isPartOfCurrentSelection (mPathStack[index].mPos) && mPathStack[index].mMove < 1) 
					{
						continue;
					}
				}
				CISpecialCellData conversion = new CISpecialCellData ();
				conversion.mPos = mPathStack [index].mPos;
				switch (mCellData [mPathStack [index].mPos].mType) 
				{
				case CICellType.eBasicBlockerTile:
					conversion.mType = CICellType.eNormalTile;
					break;
				case CICellType.eCrudeBlockerTile:
					conversion.mType = CICellType.eBasicBlockerTile;
					break;
				case CICellType.eCrude2BlockerCell:
					conversion.mType = CICellType.eCrudeBlockerTile;
					break;
				case CICellType.eCrude3BlockerCell:
					conversion.mType = CICellType.eCrude2BlockerCell;
					break;
				case CICellType.eCrude4BlockerCell:
					conversion.mType = CICellType.eCrude3BlockerCell;
					break;
				case CICellType.ePinnedTile:
					conversion.mType = CICellType.eNormalTile;
					break;
				case CICellType.eMutantTile:
					conversion.mType = CICellType.eNormalTile;
					break;
				case CICellType.eShutteredClickTile:
					conversion.mType = CICellType.eShutteredClickTile;
					break;
				case CICellType.eShutteredNonClickTile:
					conversion.mType = CICellType.eShutteredNonClickTile;
					break;
				default:
					addConversion = false;
					break;
				}
				if (!addConversion) 
				{
					switch (mCellData[mPathStack[index].mPos].mGlazeType) 
					{
					case CICellType.eGlazedTile:
						addConversion = true;
						conversion.mType = CICellType.eGlazedTile;
						break;
					case CICellType.eDoubleGlazedTile:
						addConversion = true;
						conversion.mType = CICellType.eDoubleGlazedTile;
						break;
					}
				}
				if ((!addConversion ) && (mPathStack [index].mMove > 0))
				{
					conversion.mType = CICellType.eMovedTile;
					addConversion = true;
				}
				// hasInBlocker keeps one conversion per position, so a cell already queued by
				// another rule is not queued twice.
				if (addConversion && !hasInBlocker (mPathStack[index].mPos)) 
				{
					mBlockerTileConversions.Add (conversion);
				}
				// Target counts grow only for cells outside the saved selection, matching either
				// the path copy's type or the board cell's glaze.
				if (!isPartOfCurrentSelection (mPathStack [index].mPos) && target_tiles.Count > 0) 
				{
					CICellType type = (CICellType)Convert.ToInt16 (((Dictionary<string, object>)target_tiles [0]) ["type"]);
					if (mPathStack [index].mType == type) 
					{
						CIGamePlayer.Instance ().mTargetTiles1 += 1;
					}
					else if(mCellData [mPathStack [index].mPos].mGlazeType == type)
					{
						CIGamePlayer.Instance ().mTargetTiles1 += 1;
					}
					if (target_tiles.Count > 1) 
					{
						type = (CICellType)Convert.ToInt16 (((Dictionary<string, object>)target_tiles [1]) ["type"]);
						if (mPathStack [index].mType == type) 
						{
							CIGamePlayer.Instance ().mTargetTiles2 += 1;
						}
						else if(mCellData [mPathStack [index].mPos].mGlazeType == type)
						{
							CIGamePlayer.Instance ().mTargetTiles2 += 1;
						}
					}
				}
				// Path cells that take no letter are removed unless they are ingredients. The
				// index is stepped back so the entry that moved into this slot is not skipped.
				if (!shouldDrawLetter (mPathStack [index].mPos) && !isIngredientTile(mCellData[mPathStack [index].mPos].mType)) 
				{
					mPathStack.RemoveAt (index);
					index--;
				}
			}
		}
		/// <summary>
		/// True when a blocker conversion is already queued for the position.
		/// </summary>
		private bool hasInBlocker(int inIndex)
		{
			bool returnValue = false;
			for (int index = 0; index < mBlockerTileConversions.Count; index++) 
			{
				if (mBlockerTileConversions [index].mPos == inIndex) 
				{
					returnValue = true;
					break;
				}
			}
			return returnValue;
		}
		/// <summary>
		/// Fires word-length achievements for 6 to 10 letters, plus achievements for a path with
		/// more than one counting tile, a word with no vowel, and a palindrome. The six-in-a-row
		/// count grows with each six-letter word and resets on any other length; the achievement
		/// fires when it equals exactly 5, so a sixth six-letter word does not fire it again.
		/// </summary>
		private void processAchievements()
		{
			switch (mCurrentWord.Length)
			{
			case 6:
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kWordSix, 1);
				break;
			case 7:
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kWordSeven, 1);
				break;
			case 8:
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kWordEight, 1);
				break;
			case 9:
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kWordNine, 1);
				break;
			case 10:
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kWordTen, 1);
				break;
			}
			if (isTimeTileDestroyer ()) 
			{
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kDestroyer, 1);
			}
			if (!hasVowel ()) 
			{
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kVoweless, 1);
			}
			if (isPalindrome ()) 
			{
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kPalindromist, 1);
			}
			if (mCurrentWord.Length == 6) 
			{
				mSixLetteredWordInRowCount++;
				if (mSixLetteredWordInRowCount == 5) 
				{
					GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kSixer, 1);
				}
			} 
			else 
			{
				mSixLetteredWordInRowCount = 0;
			}

			// Once a word of another length is seen the flag stays false until initLevel.
			if (mIsOnlyFourLetteredWordUsed && mCurrentWord.Length == 4) 
			{
				mIsOnlyFourLetteredWordUsed = true;
			} 
			else 
			{
				mIsOnlyFourLetteredWordUsed = false;
			}
		}
		/// <summary>
		/// Counts green, gold and super tiles by their type in the path; only the counts matter.
		/// Any super tile uses super_tile's word_multiplier, unless green and gold are both present
		/// or there are two or more supers, in which case the multiplier is the saved-selection
		/// size (or path length when it is empty). Without supers, two golds or gold plus green use
		/// gold's multiplier, two greens use green's, and a single gold or green leaves 1.
		/// </summary>
		public int getWordMultiplier()
		{
			mWordMultiplier = 1;
			Dictionary<string, object> greenConfig = (Dictionary<string, object>)CIGameEngine.Instance().mScoreConfig["green_tile"];
			Dictionary<string, object> goldConfig =  (Dictionary<string, object>)CIGameEngine.Instance().mScoreConfig["gold_tile"];
			Dictionary<string, object> superTileConfig = (Dictionary<string, object>)CIGameEngine.Instance().mScoreConfig["super_tile"];
			List<CICellData> greenCellData = new List<CICellData>();
			List<CICellData> goldCellData = new List<CICellData>();
			List<CICellData> superTileCellData = new List<CICellData>();
			
			for (int index = 0; index < mPathStack.Count; index++) 
			{
				if (mPathStack [index].mType == CICellType.eGreenTile) 
				{
					greenCellData.Add (mCellData [index]);
				}
				else if (mPathStack [index].mType == CICellType.eGoldTile) 
				{
					goldCellData.Add (mCellData [index]);
				}
				else if (mPathStack [index].mType == CICellType.eSuperTile) 
				{
					superTileCellData.Add (mCellData [index]);
				}
			}
			if (superTileCellData.Count > 0) 
			{
				if (greenCellData.Count > 0 && goldCellData.Count > 0) 
				{
					// A six-cell path with an empty saved selection gives a multiplier of 6.
					mWordMultiplier = (mSuperTileSelection.Count > 0) ? mSuperTileSelection.Count : mPathStack.Count;
				} 
				else if (superTileCellData.Count > 1) 
				{
					mWordMultiplier = (mSuperTileSelection.Count > 0) ? mSuperTileSelection.Count : mPathStack.Count;
				}
				else if (goldCellData.Count > 0) 
				{
					mWordMultiplier = Convert.ToInt16 (superTileConfig ["word_multiplier"]);
				} 
				else if (greenCellData.Count > 0) 
				{
					mWordMultiplier = Convert.ToInt16 (superTileConfig ["word_multiplier"]);
				}
				else
				{
					mWordMultiplier = Convert.ToInt16 (superTileConfig ["word_multiplier"]);
				}
			}
			else if (goldCellData.Count > 0) 
			{
				if (goldCellData.Count > 1) 
				{
					mWordMultiplier = Convert.ToInt16 (goldConfig ["word_multiplier"]);
				} 
				else if (greenCellData.Count > 0) 
				{
					mWordMultiplier = Convert.ToInt16 (goldConfig ["word_multiplier"]);
				}
				else
				{
				}
			} 
			else if (greenCellData.Count > 1) 
			{
				mWordMultiplier = Convert.ToInt16 (greenConfig ["word_multiplier"]);
			}
			else if (greenCellData.Count > 0) 
			{
				// Retain word multiplier
			}
			return mWordMultiplier;
		}
		/// <summary>
		/// Repeats getWordMultiplier's rules and also sets the board-clear effect: any super tile
		/// clears rows, and two or more supers clear rows and columns. When green and gold are both
		/// in the word, one super tile per smaller count is queued, so 2 green and 1 gold queue
		/// one. Tile-combination achievements are then counted.
		/// </summary>
		private void processSpecialRules()
		{
			mClearBoard = CIClearBoardType.eClearNone;
			  
			Dictionary<string, object> greenConfig = (Dictionary<string, object>)CIGameEngine.Instance().mScoreConfig["green_tile"];
			Dictionary<string, object> goldConfig =  (Dictionary<string, object>)CIGameEngine.Instance().mScoreConfig["gold_tile"];
			Dictionary<string, object> superTileConfig = (Dictionary<string, object>)CIGameEngine.Instance().mScoreConfig["super_tile"];
			mWordMultiplier = 1;
			List<CICellData> greenCellData = new List<CICellData>();
			List<CICellData> goldCellData = new List<CICellData>();
			List<CICellData> superTileCellData = new List<CICellData>();
			
			for (int index = 0; index < mPathStack.Count; index++) 
			{
				if (mPathStack [index].mType == CICellType.eGreenTile) 
				{
					greenCellData.Add (mCellData [index]);
				}
				else if (mPathStack [index].mType == CICellType.eGoldTile) 
				{
					goldCellData.Add (mCellData [index]);
				}
				else if (mPathStack [index].mType == CICellType.eSuperTile) 
				{
					superTileCellData.Add (mCellData [index]);
				}
			}
			if (greenCellData.Count > 0 && goldCellData.Count > 0 ) 
			{
				int multiplier = (greenCellData.Count > goldCellData.Count) ? goldCellData.Count : greenCellData.Count;
				if (multiplier > 0) 
				{
					invokeSuperTiles (multiplier);
				}
			}
			if (superTileCellData.Count > 0) 
			{
				 mClearBoard = CIClearBoardType.eClearRows;
				if (greenCellData.Count > 0 && goldCellData.Count > 0) 
				{
					mWordMultiplier = (mSuperTileSelection.Count > 0) ? mSuperTileSelection.Count : mPathStack.Count;
				} 
				else if (superTileCellData.Count > 1) 
				{
					mClearBoard = CIClearBoardType.eClearRowsAndColumn;
					mWordMultiplier = (mSuperTileSelection.Count > 0) ? mSuperTileSelection.Count : mPathStack.Count;
				}
				else if (goldCellData.Count > 0) 
				{
					mWordMultiplier = Convert.ToInt16 (superTileConfig ["word_multiplier"]);
				} 
				else if (greenCellData.Count > 0) 
				{
					mWordMultiplier = Convert.ToInt16 (superTileConfig ["word_multiplier"]);
				}
				else
				{
					mWordMultiplier = Convert.ToInt16 (superTileConfig ["word_multiplier"]);
				}
			}
			else if (goldCellData.Count > 0) 
			{
				if (goldCellData.Count > 1) 
				{
					mWordMultiplier = Convert.ToInt16 (goldConfig ["word_multiplier"]);
				} 
				else if (greenCellData.Count > 0) 
				{
					mWordMultiplier = Convert.ToInt16 (goldConfig ["word_multiplier"]);
				}
				else
				{
				}
			} 
			else if (greenCellData.Count > 1) 
			{
				mWordMultiplier = Convert.ToInt16 (greenConfig ["word_multiplier"]);
			}
			else if (greenCellData.Count > 0) 
			{
				// Retain word multiplier
			}
			if (greenCellData.Count >= 2) 
			{
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kWordWithGreenTiles, 1);
			}
			if (goldCellData.Count >= 2) 
			{
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kWordWithGoldTiles, 1);
			}
			if (superTileCellData.Count >= 2) 
			{
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kWordWithSuperTiles, 1);
			}
			if (greenCellData.Count >= 1 && goldCellData.Count >= 1 && superTileCellData.Count >=1) 
			{
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kWordWithGreenGoldSuperTile, 1);
			}


			if (greenCellData.Count >= 1) 
			{
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kGreenParadise, 1);
			}
			if (goldCellData.Count >= 1) 
			{
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kGoldMiner, 1);
			}
			if (superTileCellData.Count >= 1) 
			{
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kSuperStriker, 1);
			}
		}

		/// <summary>
		/// For up to two configured targets, adds one to the player's counter for each path cell
		/// whose path type or board glaze matches; the else-if keeps a cell from counting twice for
		/// the same target.
		/// </summary>
		private void processTargetTileRule()
		{
			Dictionary<string, object>levelDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
			List<object> target_tiles = (List<object>)levelDetails["target_tiles"];
			if (target_tiles.Count > 0) 
			{
				CICellType type = (CICellType)Convert.ToInt16 (((Dictionary<string, object>)target_tiles [0]) ["type"]);
				for (int index = 0; index < mPathStack.Count; index++) 
				{
					if (mPathStack [index].mType == type) 
					{
						CIGamePlayer.Instance ().mTargetTiles1 += 1;
					}
					else if(mCellData [mPathStack [index].mPos].mGlazeType == type)
					{
						CIGamePlayer.Instance ().mTargetTiles1 += 1;
					}
				}
				if (target_tiles.Count > 1) 
				{
					type = (CICellType)Convert.ToInt16 (((Dictionary<string, object>)target_tiles [1]) ["type"]);
					for (int index = 0; index < mPathStack.Count; index++) 
					{
						if (mPathStack [index].mType == type) 
						{
							CIGamePlayer.Instance ().mTargetTiles2 += 1;
						}
						else if(mCellData [mPathStack [index].mPos].mGlazeType == type)
						{
							CIGamePlayer.Instance ().mTargetTiles2 += 1;
						}
					}
				}
			}
		}
		/// <summary>
		/// Once a level with green tiles enabled has been played, the PlayerPrefs flag makes this
		/// true for all later levels. Until then the level config must contain the has_GreenTile
		/// key.
		/// </summary>
		public bool hasGreenTile()
		{
			bool return_value = false;
			if (PlayerPrefs.GetInt("has_GreenTile", 0) != 0) 
			{
				return_value = true;
			} 
			else 
			{
				Dictionary<string, object>levelDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
				if (Convert.ToBoolean (levelDetails ["has_GreenTile"])) 
				{
					return_value = true;
					PlayerPrefs.SetInt("has_GreenTile", 1);
				}
			}
			return return_value;
		}

		/// <summary>
		/// True when a special conversion is already queued at this position.
		/// </summary>
		private bool specialTilePosOccupied(int inCell)
		{
			bool returnValue = false;
			for (int index = 0; index < mSpecialTileConversions.Count; index++) 
			{
				if (mSpecialTileConversions [index].mPos == inCell) 
				{
					returnValue = true;
					break;
				}
			}
			return returnValue;
		}
		/// <summary>
		/// Search distance follows level difficulty: 1 at 0, 2 at 1, otherwise 3. From inPos it
		/// walks forward with wrap-around and stops at the first cell with a normal, unqueued
		/// neighbour at that distance, checking left, right, down, then up and taking only the
		/// first match. At difficulty 1 and inPos 24 on a 7-wide grid it checks 22, 26, 38 and 10.
		/// If nothing is found it falls back to a random normal cell.
		/// </summary>
		private int getNextNormalCellFrom(int inPos)
		{
			int outPos = inPos;

			int offset = getNextNormalCell ();
			int distance = (mLevelDifficulty == 0) ? 1 : (mLevelDifficulty == 1 ? 2 : 3);
			List<int> finalOffsetList = new List<int> ();
			for (int iter = 0; iter < mGridSize * mGridSize; iter++) 
			{
				if (distance == 1) 
				{
					// Only distance 1 asks the engine whether the neighbour is truly adjacent,
					// which keeps left and right steps from wrapping onto another row; the larger
					// distances check only the index bounds.
					if (outPos > 0 && CIGameEngine.Instance ().cellIsAdjacent (outPos, outPos - distance, mGridSize) && mCellData [outPos - distance].mType == CICellType.eNormalTile && !specialTilePosOccupied (outPos - distance)) {
						offset = outPos - distance;
						finalOffsetList.Add (offset);
					} else if (outPos + distance < (mGridSize * mGridSize) && CIGameEngine.Instance ().cellIsAdjacent (outPos, outPos + distance, mGridSize) && mCellData [outPos + distance].mType == CICellType.eNormalTile && !specialTilePosOccupied (outPos + distance)) {
						offset = outPos + distance;
						finalOffsetList.Add (offset);
					} else if (outPos + (mGridSize * distance) < (mGridSize * mGridSize) && CIGameEngine.Instance ().cellIsAdjacent (outPos, outPos + (mGridSize * distance), mGridSize) && mCellData [outPos + (mGridSize * distance)].mType == CICellType.eNormalTile && !specialTilePosOccupied (outPos + (mGridSize * distance))) {
						offset = outPos + (mGridSize * distance);
						finalOffsetList.Add (offset);
					} else if (outPos - (mGridSize * distance) > 0 && CIGameEngine.Instance ().cellIsAdjacent (outPos, outPos - (mGridSize * distance), mGridSize) && mCellData [outPos - (mGridSize * distance)].mType == CICellType.eNormalTile && !specialTilePosOccupied (outPos - (mGridSize * distance))) {
						offset = outPos - (mGridSize * distance);
						finalOffsetList.Add (offset);
					}
					if(finalOffsetList.Count > 0)
					{
						break;
					}
				} 
				else 
				{
					if (outPos - distance >= 0 && mCellData [outPos - distance].mType == CICellType.eNormalTile && !specialTilePosOccupied (outPos - distance)) {
						offset = outPos - distance;
						finalOffsetList.Add (offset);
					} else if (outPos + distance < (mGridSize * mGridSize) && mCellData [outPos + distance].mType == CICellType.eNormalTile && !specialTilePosOccupied (outPos + distance)) {
						offset = outPos + distance;
						finalOffsetList.Add (offset);
					} else if (outPos + (mGridSize * distance) < (mGridSize * mGridSize) && mCellData [outPos + (mGridSize * distance)].mType == CICellType.eNormalTile && !specialTilePosOccupied (outPos + (mGridSize * distance))) {
						offset = outPos + (mGridSize * distance);
						finalOffsetList.Add (offset);
					} else if (outPos - (mGridSize * distance) > 0 && mCellData [outPos - (mGridSize * distance)].mType == CICellType.eNormalTile && !specialTilePosOccupied (outPos - (mGridSize * distance))) {
						offset = outPos - (mGridSize * distance);
						finalOffsetList.Add (offset);
					}
					if(finalOffsetList.Count > 0)
					{
						break;
					}
				}
				outPos++;
				if (outPos == mGridSize * mGridSize) 
				{
					outPos = 0;
				}
			}
			if (finalOffsetList.Count > 0) 
			{
				// The loop stops as soon as one offset is added, so the random pick always chooses
				// among a single entry.
				offset = finalOffsetList [UnityEngine.Random.Range (0, 4000) % finalOffsetList.Count];
			}
			return offset;
		}
		/// <summary>
		/// Gets the position for special tile.
		/// When words greater than 6 letter are formed
		/// The special tile generation count goes high.
		/// To reduce to generation a random choice is written on where the location of special tile
		/// is available. The same is configured in Game configuration file.
		/// </summary>
		/// <returns>The position for special tile.</returns>
		public int getPosForSpecialTile()
		{
			// A random normal cell is the fallback for every branch below.
			int initial_val = getNextNormalCell ();
			// With a saved selection, the special tile goes on its last normal, unqueued cell,
			// searching from the end, and the rest of the method is skipped.
			if (mSuperTileSelection.Count > 0)
			{
				for (int iter = mSuperTileSelection.Count - 1; iter >= 0; iter--) 
				{
					if (mCellData [mSuperTileSelection [iter]].mType == CICellType.eNormalTile && !specialTilePosOccupied(mSuperTileSelection [iter])) 
					{
						initial_val = mSuperTileSelection [iter];
						break;
					}
				}
				return initial_val;
			}
			int offset = initial_val;
			string difficultyLevel = CIUtilities.getDifficultyLevel(mLevelDifficulty);
			int location_percentage = Convert.ToInt16 (((Dictionary<string, object>)CIGameEngine.Instance().mGameSettings ["special_tile_location"]) [difficultyLevel]);
			// A random digit 0..9 compared with the difficulty's location_percentage; a setting of
			// 3 accepts 0 to 3, about four times in ten.
			bool should_generate_at_point = ((UnityEngine.Random.Range (0, 32000) % 10) <= location_percentage) ? true : false;
			int ptr = getSpecialTilePos ();
			// getSpecialTilePos returns 0 when no special tile exists, so 0 also turns this branch
			// off.
			if (should_generate_at_point && ptr > 0) 
			{
				initial_val = getNextNormalCellFrom (ptr);

			} 
			else 
			{

				Dictionary<string, object> alphabetDistribution = CIGameEngine.Instance().mLetterClassification;
				alphabetDistribution = (Dictionary<string, object>)alphabetDistribution[mSelectedLanguage];

				string dot0 = ((string)((Dictionary<string, object>)alphabetDistribution ["dot_0"]) ["letters"]).ToUpper ();

				// Find a cell which has common letters, if inability to find
				// local to initial_val, then search for any common letter on the mGridSize
				for (int iter = 0; iter < mGridSize * mGridSize; iter++) 
				{
					// Looks for a normal, unqueued cell holding a group-0 letter, walking forward
					// from the random cell with wrap-around. If the walk returns to where it
					// started, that start cell is used as is.
					if (dot0.Contains(mCellData [initial_val].mChar.ToString()) && mCellData[initial_val].mType == CICellType.eNormalTile && !specialTilePosOccupied(initial_val))
					{
						break;
					}
					initial_val++;
					if (initial_val == offset) 
					{
						initial_val = offset;
						break;
					}
					if (initial_val >= mGridSize * mGridSize) 
					{
						initial_val = 0;
					}
				}
			}
			return initial_val;
		}
		/// <summary>
		/// With green tiles enabled, each four-letter word adds to the counter, and the third one
		/// queues a green tile and resets the counter. Words of other lengths leave the count
		/// alone. During the tutorial word in state eTutoraial3_3 no tile is queued and both
		/// counters are zeroed. If green is disabled, both counters stay at 0.
		/// </summary>
		private void processGreenCellRule()
		{
			if (hasGreenTile()) 
			{
				if (mCurrentWord.Length == 4) 
				{
					CIGamePlayer.Instance().mWordHistory.mGreenTileWords++;
					// The cached copy mirrors the live counter at each increment.
					CIGamePlayer.Instance().mWordHistory.mCachedGreenTileWords = CIGamePlayer.Instance().mWordHistory.mGreenTileWords;
					if (CIGamePlayer.Instance().mWordHistory.mGreenTileWords >= 3) 
					{
						CIGamePlayer.Instance().mWordHistory.mGreenTileWords = 0;
						if (CITutorialController.Instance().mIsTutorialWord && 
							CIGamePlayer.Instance ().mCompletedTutorial == CITutorialController.TutorialState.eTutoraial3_3) 
						{
							CIGamePlayer.Instance().mWordHistory.mGreenTileWords = 0;
							CIGamePlayer.Instance().mWordHistory.mCachedGreenTileWords = 0;
							return;
						}
						CISpecialCellData conversion = new CISpecialCellData ();
						conversion.mType = CICellType.eGreenTile;
						mSpecialTileConversions.Add (conversion);
					}
				}
			} 
			else 
			{
				CIGamePlayer.Instance().mWordHistory.mGreenTileWords = 0;
				CIGamePlayer.Instance().mWordHistory.mCachedGreenTileWords = 0;
			}
		}
		/// <summary>
		/// Same sticky PlayerPrefs pattern as hasGreenTile, keyed on has_GoldTile.
		/// </summary>
		public bool hasGoldTile()
		{
			bool return_value = false;
			if (PlayerPrefs.GetInt("has_GoldTile", 0) != 0) 
			{
				return_value = true;
			}
			else 
			{
				Dictionary<string, object>levelDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
				if (Convert.ToBoolean (levelDetails ["has_GoldTile"])) 
				{
					return_value = true;
					PlayerPrefs.SetInt("has_GoldTile", 1);
				}
			}
			return return_value;
		}
		/// <summary>
		/// Counts words of five or more letters, and any shorter word resets both counters, so
		/// three long words in a row are needed to queue a gold tile. The tutorial word in state
		/// eTutoraial5_3 resets instead of spawning.
		/// </summary>
		private void processGoldCellRule()
		{
			if (hasGoldTile()) 
			{
				if (mCurrentWord.Length >= 5) 
				{
					CIGamePlayer.Instance().mWordHistory.mGoldTileWords++;
					CIGamePlayer.Instance().mWordHistory.mCachedGoldTileWords = CIGamePlayer.Instance().mWordHistory.mGoldTileWords;
					if (CIGamePlayer.Instance().mWordHistory.mGoldTileWords >= 3) 
					{
						CIGamePlayer.Instance().mWordHistory.mGoldTileWords = 0;
						if (CITutorialController.Instance().mIsTutorialWord 
							&& CIGamePlayer.Instance ().mCompletedTutorial == CITutorialController.TutorialState.eTutoraial5_3) 
						{
							CIGamePlayer.Instance().mWordHistory.mGoldTileWords = 0;
							CIGamePlayer.Instance().mWordHistory.mCachedGoldTileWords = 0;
							return;
						}
						CISpecialCellData conversion = new CISpecialCellData ();
						conversion.mType = CICellType.eGoldTile;
						mSpecialTileConversions.Add (conversion);
					}
				} 
				else 
				{
					CIGamePlayer.Instance().mWordHistory.mGoldTileWords = 0;
					CIGamePlayer.Instance().mWordHistory.mCachedGoldTileWords = 0;
				}
			}
		}
		/// <summary>
		/// Sticky check for super tiles under the key hasSuperTile, the same as the green and gold
		/// versions.
		/// </summary>
		public bool hasSuperTile()
		{
			bool returnValue = false;
			if (PlayerPrefs.GetInt("hasSuperTile", 0) != 0) 
			{
				returnValue = true;
			} 
			else 
			{
				Dictionary<string, object>levelDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
				if (Convert.ToBoolean (levelDetails ["hasSuperTile"])) 
				{
					returnValue = true;
					PlayerPrefs.SetInt("hasSuperTile", 1);
				}
			}
			return returnValue;
		}
		/// <summary>
		/// Every third word of six or more letters queues a super tile, except while a tutorial
		/// word is active; the counter resets in both cases.
		/// </summary>
		private void processSuperCellRule()
		{
			if (hasSuperTile() && mCurrentWord.Length >= 6) 
			{
				CIGamePlayer.Instance().mWordHistory.mSuperTileWords++;
				if (CIGamePlayer.Instance().mWordHistory.mSuperTileWords >= 3) 
				{
					CIGamePlayer.Instance().mWordHistory.mSuperTileWords = 0;
					if (CITutorialController.Instance().mIsTutorialWord) 
					{
						return;
					}
					CISpecialCellData conversion = new CISpecialCellData ();
					conversion.mType = CICellType.eSuperTile;
					mSpecialTileConversions.Add (conversion);
				}
			}
		}
		/// <summary>
		/// Queues inNumber super tiles without positions, but only when super tiles are enabled and
		/// no tutorial word is active.
		/// </summary>
		private void invokeSuperTiles(int inNumber)
		{
			if (hasSuperTile()) 
			{
				if (CITutorialController.Instance().mIsTutorialWord) 
				{
					return;
				}
				for (int ptr = 0; ptr < inNumber; ptr++) 
				{
					CISpecialCellData conversion = new CISpecialCellData ();
					conversion.mType = CICellType.eSuperTile;
					mSpecialTileConversions.Add (conversion);
				}
			}
		}

		/// <summary>
		/// Sticky check for wildcard tiles under the key hasWildCard.
		/// </summary>
		private bool hasWildcardTile()
		{
			bool returnValue = false;
			if (PlayerPrefs.GetInt("hasWildCard", 0) != 0) 
			{
				returnValue = true;
			}
			else
			{
				Dictionary<string, object>levelDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
				if (Convert.ToBoolean (levelDetails["hasWildCard"])) 
				{
					returnValue = true;
					PlayerPrefs.SetInt("hasWildCard", 1);
				}
			}
			return returnValue;
		}
		/// <summary>
		/// Every third word of three letters or fewer queues a wildcard tile.
		/// </summary>
		private void processWildCardRule()
		{
			if (hasWildcardTile() && mCurrentWord.Length <= 3) 
			{
				CIGamePlayer.Instance().mWordHistory.mWildTileWords++;
				if (CIGamePlayer.Instance().mWordHistory.mWildTileWords >= 3) 
				{
					CIGamePlayer.Instance().mWordHistory.mWildTileWords = 0;
					CISpecialCellData conversion = new CISpecialCellData ();
					conversion.mType = CICellType.eWildCardTile;
					mSpecialTileConversions.Add (conversion);
				}
			}
		}
		/// <summary>
		/// True when any configured target tile type is an ingredient.
		/// </summary>
		public bool hasIngredientTile()
		{
			bool returnValue = false;
			Dictionary<string, object>levelDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
			if (levelDetails.ContainsKey ("target_tiles")) 
			{
				List<object>target_tiles = (List<object>)levelDetails["target_tiles"];
				for (int index = 0; index < target_tiles.Count; index++) 
				{
					CICellType type = (CICellType)Convert.ToInt16 (((Dictionary<string, object>)target_tiles [index]) ["type"]);
					if (isIngredientTile (type)) 
					{
						returnValue = true;
						break;
					}
				}
			}
			return returnValue;
		}
		private int getCountOfCell(CICellType inType)
		{
			int returnValue = 0;
			for (int index = 0; index < mGridSize * mGridSize; index++) 
			{
				if (mCellData [index].mType == inType) 
				{
					returnValue++;
				}
			}
			return returnValue;
		}
		/// <summary>
		/// Adds the collected count to the count still on the board for each configured target.
		/// processIngredientRule uses the sum as an index into words_for_ingredient, so 2 collected
		/// plus 1 on the board selects entry 3.
		/// </summary>
		private int getNewIngredientIndex()
		{
			int iter = 0;
			Dictionary<string, object>levelDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
			List<object>target_tiles = (List<object>)levelDetails["target_tiles"];
			if (target_tiles.Count > 0) 
			{
				CICellType type = (CICellType)Convert.ToInt16 (((Dictionary<string, object>)target_tiles [0]) ["type"]);
				iter = CIGamePlayer.Instance().mTargetTiles1 + getCountOfCell(type);
				if (target_tiles.Count > 1) 
				{
					type = (CICellType)Convert.ToInt16 (((Dictionary<string, object>)target_tiles [1]) ["type"]);
					iter += CIGamePlayer.Instance().mTargetTiles2 + getCountOfCell(type);
				}
			}
			return iter;
		}
		/// <summary>
		/// Counts every word while ingredients are targets. When words_for_ingredient has an entry
		/// for the current ingredient index and the count reaches that entry's count (default 3),
		/// the counter resets. Unless the board is upside down, it then queues the entry's type,
		/// falling back to eIngredient1Tile for non-ingredient types. A tile is queued unless both
		/// targets' remaining counts are negative; with a single target the second count stays 0,
		/// so one is always queued.
		/// </summary>
		private void processIngredientRule()
		{
			if (hasIngredientTile()) 
			{
				CIGamePlayer.Instance().mWordHistory.mIngredientTileWords++;
				int wordsForIngredient = 3;
				bool isBoardInverted = CIGameManager.Instance().isInvertedBoard ();
				Dictionary<string, object>levelDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
				if (levelDetails.ContainsKey ("words_for_ingredient")) 
				{
					if (null != levelDetails ["words_for_ingredient"]) 
					{
						if (levelDetails ["words_for_ingredient"] is System.Collections.IList) 
						{
							List<object>WordsForIngredient = (List<object>)levelDetails["words_for_ingredient"];
							int iter = getNewIngredientIndex();
							if (iter < WordsForIngredient.Count) 
							{
								wordsForIngredient = Convert.ToInt16(((Dictionary<string, object>)WordsForIngredient [iter]) ["count"]);
								CICellType type = (CICellType)Convert.ToInt16 (((Dictionary<string, object>)WordsForIngredient [iter]) ["type"]);
								if (CIGamePlayer.Instance ().mWordHistory.mIngredientTileWords >= wordsForIngredient
									&& !isBoardInverted) 
								{
									CIGamePlayer.Instance ().mWordHistory.mIngredientTileWords = 0;
									CISpecialCellData conversion = new CISpecialCellData ();
									List<object> target_tiles = (List<object>)levelDetails ["target_tiles"];
									if (target_tiles.Count > 0) 
									{
										int target_count = Convert.ToInt16 (((Dictionary<string, object>)target_tiles [0]) ["count"]);
										CICellType ptr = (CICellType)Convert.ToInt16 (((Dictionary<string, object>)target_tiles [0]) ["type"]);
										// Remaining is the target count minus collected minus
										// on-board, so a target of 5 with 3 collected and 1 on the
										// board leaves 1.
										int remain = target_count - CIGamePlayer.Instance ().mTargetTiles1 - getCountOfCell (ptr);
										int remain_1 = 0;
										if (target_tiles.Count > 1) 
										{
											ptr = (CICellType)Convert.ToInt16 (((Dictionary<string, object>)target_tiles [1]) ["type"]);
											remain_1 = Convert.ToInt16 (((Dictionary<string, object>)target_tiles [1]) ["count"]) - CIGamePlayer.Instance ().mTargetTiles2 - getCountOfCell (ptr);
										}
										int string_index = -1;
										if (remain >= 0 && remain_1 >= 0) 
										{
											string_index = UnityEngine.Random.Range (0, target_tiles.Count);
										} else if (remain_1 >= 0) 
										{
											string_index = 1;
										} else if (remain >= 0) 
										{
											string_index = 0;
										}
										if (string_index >= 0) 
										{
											if (!isIngredientTile(type)) 
											{
												type = CICellType.eIngredient1Tile;
											}
											conversion.mType = type;
											mSpecialTileConversions.Add (conversion);
										}
									}
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Reads only the current level's config, so unlike the green and gold checks it is not
		/// sticky; the PlayerPrefs flag is written but not read here.
		/// </summary>
		private bool hasTimedTile()
		{
			bool returnValue = false;
			Dictionary<string, object>levelDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
			if (Convert.ToBoolean (levelDetails ["has_timed_tile"])) 
			{
				returnValue = true;
				PlayerPrefs.SetInt("has_timed_tile", 1);
			}
			return returnValue;
		}
		/// <summary>
		/// Counts words of three letters or fewer and queues a timed tile once the count reaches
		/// time_tile_words for the current level difficulty, then resets.
		/// </summary>
		private void processTimedTileRule()
		{
			if (hasTimedTile() && mCurrentWord.Length <= 3) 
			{
				CIGamePlayer.Instance().mWordHistory.mTimedTileWords++;
				string difficultyLevel = CIUtilities.getDifficultyLevel(mLevelDifficulty);
				int word_ptr_count = Convert.ToInt16 (((Dictionary<string, object>)CIGameEngine.Instance().mGameSettings ["time_tile_words"]) [difficultyLevel]);
				if (CIGamePlayer.Instance().mWordHistory.mTimedTileWords >= word_ptr_count) 
				{
					CIGamePlayer.Instance().mWordHistory.mTimedTileWords = 0;
					CISpecialCellData conversion = new CISpecialCellData ();
					conversion.mType = CICellType.eTimedTile;
					mSpecialTileConversions.Add (conversion);
				}
			}
		}
		/// <summary>
		/// A pinned cell in the path is queued to become normal.
		/// </summary>
		private void processPinnedTileRule()
		{
			for (int index = 0; index < mPathStack.Count; index++) 
			{
				if (mCellData [mPathStack [index].mPos].mType == CICellType.ePinnedTile) 
				{
					CISpecialCellData conversion = new CISpecialCellData ();
					conversion.mPos = mPathStack [index].mPos;
					conversion.mType = CICellType.eNormalTile;
					mBlockerTileConversions.Add (conversion);
				}
			}
		}
		/// <summary>
		/// Any basic blocker next to any path cell is queued to become normal. Removing it from the
		/// candidate list, and stepping the index back, keeps it from being queued again when
		/// several path cells touch it.
		/// </summary>
		private void processBasicBlockerRule()
		{
			List<CICellData> basic_blockers = new List<CICellData> ();
			for (int index = 0; index < mGridSize * mGridSize; index++) 
			{
				if (mCellData [index].mType == CICellType.eBasicBlockerTile) 
				{
					basic_blockers.Add (mCellData [index]);
				}
			}
			for (int path = 0; path < mPathStack.Count; path++) 
			{
				for (int iter = 0; iter < basic_blockers.Count; iter++) 
				{
					if (CIGameEngine.Instance ().cellIsAdjacent (mPathStack [path].mPos, basic_blockers [iter].mPos, mGridSize)) 
					{
						CISpecialCellData conversion = new CISpecialCellData ();
						conversion.mPos = basic_blockers [iter].mPos;
						conversion.mType = CICellType.eNormalTile;
						mBlockerTileConversions.Add (conversion);
						basic_blockers.RemoveAt (iter);
						iter--;
					}
				}
			}
		}
		/// <summary>
		/// Same adjacency rule one stage up: a neighbouring crude blocker is queued to become a
		/// basic blocker.
		/// </summary>
		private void processCrudeBlockerRule()
		{
			List<CICellData> crude_blockers = new List<CICellData> ();
			for (int index = 0; index < mGridSize * mGridSize; index++) 
			{
				if (mCellData [index].mType == CICellType.eCrudeBlockerTile) 
				{
					crude_blockers.Add (mCellData [index]);
				}
			}
			for (int path = 0; path < mPathStack.Count; path++) 
			{
				for (int iter = 0; iter < crude_blockers.Count; iter++) 
				{
					if (CIGameEngine.Instance ().cellIsAdjacent (mPathStack [path].mPos, crude_blockers [iter].mPos, mGridSize)) 
					{
						CISpecialCellData conversion = new CISpecialCellData ();
						conversion.mPos = crude_blockers [iter].mPos;
						conversion.mType = CICellType.eBasicBlockerTile;
						mBlockerTileConversions.Add (conversion);
						crude_blockers.RemoveAt (iter);
						iter--;
					}
				}
			}
		}
		/// <summary>
		/// A neighbouring crude-2 blocker becomes a crude blocker.
		/// </summary>
		private void processCrude2BlockerRule()
		{
			List<CICellData> crude_blockers = new List<CICellData> ();
			for (int index = 0; index < mGridSize * mGridSize; index++) 
			{
				if (mCellData [index].mType == CICellType.eCrude2BlockerCell) 
				{
					crude_blockers.Add (mCellData [index]);
				}
			}
			for (int path = 0; path < mPathStack.Count; path++) 
			{
				for (int iter = 0; iter < crude_blockers.Count; iter++) 
				{
					if (CIGameEngine.Instance ().cellIsAdjacent (mPathStack [path].mPos, crude_blockers [iter].mPos, mGridSize)) 
					{
						CISpecialCellData conversion = new CISpecialCellData ();
						conversion.mPos = crude_blockers [iter].mPos;
						conversion.mType = CICellType.eCrudeBlockerTile;
						mBlockerTileConversions.Add (conversion);
						crude_blockers.RemoveAt (iter);
						iter--;
					}
				}
			}
		}
		/// <summary>
		/// A neighbouring crude-3 blocker becomes crude-2.
		/// </summary>
		private void processCrude3BlockerRule()
		{
			List<CICellData> crude_blockers = new List<CICellData> ();
			for (int index = 0; index < mGridSize * mGridSize; index++) 
			{
				if (mCellData [index].mType == CICellType.eCrude3BlockerCell) 
				{
					crude_blockers.Add (mCellData [index]);
				}
			}
			for (int path = 0; path < mPathStack.Count; path++) 
			{
				for (int iter = 0; iter < crude_blockers.Count; iter++) 
				{
					if (CIGameEngine.Instance ().cellIsAdjacent (mPathStack [path].mPos, crude_blockers [iter].mPos, mGridSize)) 
					{
						CISpecialCellData conversion = new CISpecialCellData ();
						conversion.mPos = crude_blockers [iter].mPos;
						conversion.mType = CICellType.eCrude2BlockerCell;
						mBlockerTileConversions.Add (conversion);
						crude_blockers.RemoveAt (iter);
						iter--;
					}
				}
			}
		}
		/// <summary>
		/// A neighbouring crude-4 blocker becomes crude-3.
		/// </summary>
		private void processCrude4BlockerRule()
		{
			List<CICellData> crude_blockers = new List<CICellData> ();
			for (int index = 0; index < mGridSize * mGridSize; index++) 
			{
				if (mCellData [index].mType == CICellType.eCrude4BlockerCell) 
				{
					crude_blockers.Add (mCellData [index]);
				}
			}
			for (int path = 0; path < mPathStack.Count; path++) 
			{
				for (int iter = 0; iter < crude_blockers.Count; iter++) 
				{
					if (CIGameEngine.Instance ().cellIsAdjacent (mPathStack [path].mPos, crude_blockers [iter].mPos, mGridSize)) 
					{
						CISpecialCellData conversion = new CISpecialCellData ();
						conversion.mPos = crude_blockers [iter].mPos;
						conversion.mType = CICellType.eCrude3BlockerCell;
						mBlockerTileConversions.Add (conversion);
						crude_blockers.RemoveAt (iter);
						iter--;
					}
				}
			}
		}
		/// <summary>
		/// Mutants next to the path are queued to become normal. If none were hit, mutants remain,
		/// and the word has no super tile, mutantAction spreads a mutant instead.
		/// </summary>
		private void processMutantTileRule()
		{
			List<CICellData> mutant_blockers = new List<CICellData> ();
			for (int index = 0; index < mGridSize * mGridSize; index++) 
			{
				if (mCellData [index].mType == CICellType.eMutantTile) 
				{
					mutant_blockers.Add (mCellData [index]);
				}
			}
			bool didBlow = false;
			for (int path = 0; path < mPathStack.Count; path++) 
			{
				for (int iter = 0; iter < mutant_blockers.Count; iter++) 
				{
					if (CIGameEngine.Instance ().cellIsAdjacent (mPathStack [path].mPos, mutant_blockers [iter].mPos, mGridSize)) 
					{
						CISpecialCellData conversion = new CISpecialCellData ();
						conversion.mPos = mutant_blockers [iter].mPos;
						conversion.mType = CICellType.eNormalTile;
						mBlockerTileConversions.Add (conversion);
						mutant_blockers.RemoveAt (iter);
						iter--;
						didBlow = true;
					}
				}
			}
			if (!didBlow && mutant_blockers.Count > 0 && getSuperTileCountInSelection() == 0) 
			{
				mutantAction ();
			}
		}
		/// <summary>
		/// A path cell with single glaze is queued for a glaze hit only if its type is not a
		/// blocker, so glaze under a blocker stays until the blocker is gone.
		/// </summary>
		private void processGlazedTileRule()
		{
			for (int index = 0; index < mPathStack.Count; index++) 
			{
				if (mCellData [mPathStack [index].mPos].mGlazeType == CICellType.eGlazedTile && shouldPassthroughCell(mPathStack [index].mPos)) 
				{
					CISpecialCellData conversion = new CISpecialCellData ();
					conversion.mPos = mPathStack [index].mPos;
					conversion.mType = CICellType.eGlazedTile;
					mBlockerTileConversions.Add (conversion);
				}
			}
		}
		/// <summary>
		/// Same rule for double glaze.
		/// </summary>
		private void processDoubleGlazedTileRule()
		{
			for (int index = 0; index < mPathStack.Count; index++) 
			{
				if (mCellData [mPathStack [index].mPos].mGlazeType == CICellType.eDoubleGlazedTile 
					&& shouldPassthroughCell(mPathStack [index].mPos)) 
				{
					CISpecialCellData conversion = new CISpecialCellData ();
					conversion.mPos = mPathStack [index].mPos;
					conversion.mType = CICellType.eDoubleGlazedTile;
					mBlockerTileConversions.Add (conversion);
				}
			}
		}

		/// <summary>
		/// Queues every lettered cell holding inLetter as a normal-tile conversion at its own
		/// position.
		/// </summary>
		public void clearAllTileWithLetter(char inLetter)
		{
			for (int index = 0; index < mGridSize * mGridSize; index++) 
			{
				if (shouldDrawLetter(index) && mCellData [index].mChar == inLetter) 
				{
					CISpecialCellData conversion = new CISpecialCellData ();
					conversion.mPos = mCellData [index].mPos;
					conversion.mType = CICellType.eNormalTile;
					mSpecialTileConversions.Add (conversion);
				}
			}
		}
		/// <summary>
		/// Counts path entries whose copied type is a super tile.
		/// </summary>
		public int getSuperTileCountInSelection()
		{
			int returnValue = 0;
			for (int index = 0; index < mPathStack.Count; index++) 
			{
				if (mPathStack [index].mType == CICellType.eSuperTile) 
				{
					returnValue++;
				}
			}
			return returnValue;
		}
		public int getSuperTileCount()
		{
			int returnValue = 0;
			for (int index = 0; index < mGridSize * mGridSize; index++) 
			{
				if (mCellData [index].mType == CICellType.eSuperTile) 
				{
					returnValue++;
				}
			}
			return returnValue;
		}
		/// <summary>
		/// Returns the mPos of the last special tile in index order, or 0 when there is none, which
		/// getPosForSpecialTile treats as none.
		/// </summary>
		public int getSpecialTilePos()
		{
			int returnValue = 0;
			for (int index = 0; index < mGridSize * mGridSize; index++) 
			{
				if (mSpecialBeneficiaryCellTypes.Contains (mCellData [index].mType)) 
				{
					returnValue = mCellData [index].mPos;
				}
			}
			return returnValue;
		}
		/// <summary>
		/// Snapshots the path's board indices, which isPartOfCurrentSelection and the multiplier
		/// rules read later.
		/// </summary>
		public void copyCurrentSelection()
		{
			mSuperTileSelection.Clear ();
			for (int index = 0; index < mPathStack.Count; index++) 
			{
				mSuperTileSelection.Add (mPathStack [index].mPos);
			}
		}
		/// <summary>
		/// Collects each path cell's whole row, keeping valid tiles once each. A path cell at 17 on
		/// a 7-wide grid adds cells 14 to 20.
		/// </summary>
		public List<int> getAllCellsofRowsFromCurrentSelection()
		{
			List<int> returnList = new List<int>();
			int offset = -1;
			int position = 0;
			for (int index = 0; index < mPathStack.Count; index++) 
			{
				offset = (mPathStack [index].mPos / mGridSize) * mGridSize;
				for (int ptr = 0; ptr < mGridSize; ptr++) 
				{
					position = offset + ptr;
					if ( isValidTile(position) && !returnList.Contains (position)) 
					{
						returnList.Add (position);
					}
				}
			}
			return returnList;
		}
		/// <summary>
		/// Counts changes of row between consecutive path cells rather than distinct rows, so rows
		/// 1, 2, 1 count as 3.
		/// </summary>
		public int getRowCountCurrentSelection()
		{
			int returnValue = 0;
			int currentMax = -1;
			for (int index = 0; index < mPathStack.Count; index++) 
			{
				if (currentMax != mPathStack [index].mPos / mGridSize) 
				{
					currentMax = mPathStack [index].mPos / mGridSize;
					returnValue++;
				}
			}
			return returnValue;
		}
		/// <summary>
		/// Distinct column numbers of the path, in the order they are first seen.
		/// </summary>
		public List<int> getColumnsFromCurrentSelection()
		{
			List<int> returnList = new List<int>();
			int position = 0;
			for (int index = 0; index < mPathStack.Count; index++) 
			{
				position = mPathStack [index].mPos % mGridSize;
				if (!returnList.Contains (position)) 
				{
					returnList.Add (position);
				}
			}
			return returnList;
		}
		/// <summary>
		/// Union of each path cell's row and column. Cell 17 on a 7-wide grid adds 14 to 20 and 3,
		/// 10, 17, 24, 31, 38, 45, each kept once if valid.
		/// </summary>
		public List<int> getAllCellsofRowsAndColumnFromCurrentSelection()
		{
			List<int> returnList = new List<int>();
			int offset = -1;
			int position = 0;
			for (int index = 0; index < mPathStack.Count; index++) 
			{
				// Adding entire row to list
				offset = (mPathStack [index].mPos / mGridSize) * mGridSize;
				for (int ptr = 0; ptr < mGridSize; ptr++) 
				{
					position = offset + ptr;
					if ( isValidTile(position) && !returnList.Contains (position)) 
					{
						returnList.Add (position);
					}
				}
				// Adding entire column to list
				offset = (mPathStack [index].mPos % mGridSize);
				for (int ptr = 0; ptr < mGridSize; ptr++) 
				{
					position = offset + ptr * mGridSize;
					if ( isValidTile(position) && !returnList.Contains (position)) 
					{
						returnList.Add (position);
					}
				}
			}			
			return returnList;
		}
		/// <summary>
		/// Appends a copy of every lettered cell holding inLetter to the path, so the rules that
		/// follow handle those cells as part of the word; no letter on the board is changed here.
		/// </summary>
		public void replaceAllTileWithLetter(char inLetter, char toLetter)
		{
			for (int index = 0; index < mGridSize * mGridSize; index++) 
			{
				if (shouldDrawLetter(index) && mCellData [index].mChar == inLetter) 
				{
					CICellData data = new CICellData ();
					data.copyCell (mCellData [index]);
					data.mPos = index;
					mPathStack.Add (data);
				}
			}
		}
		/// <summary>
		/// Gathers the letters of up to eight neighbours. Keeping indices on the board depends on
		/// cellIsAdjacent, since shouldDrawLetter does not reject negative indices.
		/// </summary>
		private string getLettersAround(int inIndex)
		{
			string returnLetters = string.Empty;
			if (CIGameEngine.Instance().cellIsAdjacent(inIndex, inIndex + 1, mGridSize) && shouldDrawLetter(inIndex + 1)) 
			{
				returnLetters = returnLetters + mCellData[inIndex + 1].mChar;
			}
			if (CIGameEngine.Instance().cellIsAdjacent(inIndex, inIndex -1, mGridSize) && shouldDrawLetter(inIndex - 1)) 
			{
				returnLetters = returnLetters + mCellData[inIndex - 1].mChar;
			}
			if (CIGameEngine.Instance().cellIsAdjacent(inIndex, inIndex + mGridSize, mGridSize) && shouldDrawLetter(inIndex + mGridSize)) 
			{
				returnLetters = returnLetters + mCellData[inIndex + mGridSize].mChar;
			}
			if (CIGameEngine.Instance().cellIsAdjacent(inIndex, inIndex - mGridSize, mGridSize) && shouldDrawLetter(inIndex - mGridSize)) 
			{
				returnLetters = returnLetters + mCellData[inIndex - mGridSize].mChar;
			}
			if (CIGameEngine.Instance().cellIsAdjacent(inIndex, inIndex + mGridSize + 1, mGridSize) && shouldDrawLetter(inIndex + mGridSize + 1)) 
			{
				returnLetters = returnLetters + mCellData[inIndex + mGridSize + 1].mChar;
			}
			if (CIGameEngine.Instance().cellIsAdjacent(inIndex, inIndex + mGridSize - 1, mGridSize) && shouldDrawLetter(inIndex + mGridSize - 1)) 
			{
				returnLetters = returnLetters + mCellData[inIndex + mGridSize - 1].mChar;
			}
			if (CIGameEngine.Instance().cellIsAdjacent(inIndex, inIndex - mGridSize + 1, mGridSize) && shouldDrawLetter(inIndex - mGridSize + 1)) 
			{
				returnLetters = returnLetters + mCellData[inIndex - mGridSize + 1].mChar;
			}
			if (CIGameEngine.Instance().cellIsAdjacent(inIndex, inIndex - mGridSize - 1, mGridSize) && shouldDrawLetter(inIndex - mGridSize - 1)) 
			{
				returnLetters = returnLetters + mCellData[inIndex - mGridSize - 1].mChar;
			}
			return returnLetters;
		}
		/// <summary>
		/// False past the end of the grid, and for missing, hidden-blocker and ingredient cells.
		/// Callers pass only non-negative indices.
		/// </summary>
		private bool isValidTile(int inIndex)
		{
			bool returnValue = false;
			if (inIndex >= (mGridSize * mGridSize)) 
			{
				return returnValue;
			}
			if (mCellData [inIndex].mType != CICellType.eNoTile &&
				mCellData [inIndex].mType != CICellType.eHiddenBlocker &&
				!isIngredientTile(mCellData [inIndex].mType)) 
			{
				returnValue = true;
			}
			return returnValue;
		}
		/// <summary>
		/// Like isValidTile, but ingredient cells count as visible.
		/// </summary>
		public bool isVisibleTile(int inIndex)
		{
			bool returnValue = false;
			if(inIndex >= (mGridSize * mGridSize))
			{
				return returnValue;
			}
			if (mCellData [inIndex].mType != CICellType.eNoTile &&
				mCellData [inIndex].mType != CICellType.eHiddenBlocker) 
			{
				returnValue = true;
			}
			return returnValue;
		}
		/// <summary>
		/// Appends copies of the cell and its valid neighbours, up to nine entries, to the path for
		/// the clearing rules to process.
		/// </summary>
		public void clearAClusterAtIndex(int inIndex)
		{
			if (isValidTile(inIndex)) 
			{
				CICellData data = new CICellData ();
				data.copyCell (mCellData [inIndex]);
				data.mPos = inIndex;
				mPathStack.Add (data);
			}
			if (CIGameEngine.Instance().cellIsAdjacent(inIndex, inIndex + 1, mGridSize) && isValidTile(inIndex + 1)) 
			{
				CICellData data = new CICellData ();
				data.copyCell(mCellData [inIndex + 1]);
				data.mPos = inIndex + 1;
				mPathStack.Add (data);
			}
			if (CIGameEngine.Instance().cellIsAdjacent(inIndex, inIndex -1, mGridSize) && isValidTile(inIndex - 1)) 
			{
				CICellData data = new CICellData ();
				data.copyCell(mCellData [inIndex - 1]);
				data.mPos = inIndex - 1;
				mPathStack.Add (data);
			}
			if (CIGameEngine.Instance().cellIsAdjacent(inIndex, inIndex + mGridSize, mGridSize) && isValidTile(inIndex + mGridSize)) 
			{
				CICellData data = new CICellData ();
				data.copyCell(mCellData [inIndex + mGridSize]);
				data.mPos = inIndex + mGridSize;
				mPathStack.Add (data);
			}
			if (CIGameEngine.Instance().cellIsAdjacent(inIndex, inIndex - mGridSize, mGridSize) && isValidTile(inIndex - mGridSize)) 
			{
				CICellData data = new CICellData ();
				data.copyCell(mCellData [inIndex - mGridSize]);
				data.mPos = inIndex - mGridSize;
				mPathStack.Add (data);
			}
			if (CIGameEngine.Instance().cellIsAdjacent(inIndex, inIndex + mGridSize + 1, mGridSize) && isValidTile(inIndex + mGridSize + 1)) 
			{
				CICellData data = new CICellData ();
				data.copyCell(mCellData [inIndex + mGridSize + 1]);
				data.mPos = inIndex + mGridSize + 1;
				mPathStack.Add (data);
			}
			if (CIGameEngine.Instance().cellIsAdjacent(inIndex, inIndex + mGridSize - 1, mGridSize) && isValidTile(inIndex + mGridSize - 1)) 
			{
				CICellData data = new CICellData ();
				data.copyCell(mCellData [inIndex + mGridSize - 1]);
				data.mPos = inIndex + mGridSize - 1;
				mPathStack.Add (data);
			}
			if (CIGameEngine.Instance().cellIsAdjacent(inIndex, inIndex - mGridSize + 1, mGridSize) && isValidTile(inIndex - mGridSize + 1)) 
			{
				CICellData data = new CICellData ();
				data.copyCell(mCellData [inIndex - mGridSize + 1]);
				data.mPos = inIndex - mGridSize + 1;
				mPathStack.Add (data);
			}
			if (CIGameEngine.Instance().cellIsAdjacent(inIndex, inIndex - mGridSize - 1, mGridSize) && isValidTile(inIndex - mGridSize - 1)) 
			{
				CICellData data = new CICellData ();
				data.copyCell(mCellData [inIndex - mGridSize - 1]);
				data.mPos = inIndex - mGridSize - 1;
				mPathStack.Add (data);
			}
		}
		/// <summary>
		/// Changes the board cell's type immediately and also queues a conversion at that spot, so
		/// specialTilePosOccupied steers later placements away from it. A wildcard also gets '*' as
		/// its letter.
		/// </summary>
		public void putTile(CICellType inType)
		{
			int offset = getPosForSpecialTile ();
			mCellData [offset].mType = inType;
			if (inType == CICellType.eWildCardTile) 
			{
				mCellData [offset].mChar = '*';
			}
			CISpecialCellData conversion = new CISpecialCellData ();
			conversion.mPos = offset;
			conversion.mType = inType;
			mSpecialTileConversions.Add (conversion);
		}
		/// <summary>
		/// Queues a new mutant on a cell next to an existing one, if getMutantAdjacentNormalCell
		/// finds a spot.
		/// </summary>
		public void mutantAction()
		{
			int pos = getMutantAdjacentNormalCell ();
			if (pos >= 0) 
			{
				CISpecialCellData conversion = new CISpecialCellData ();
				conversion.mPos = pos;
				conversion.mType = CICellType.eMutantTile;
				mSpecialTileConversions.Add (conversion);
			}
		}
		/// <summary>
		/// Walks every cell from a random start. For each mutant it collects normal neighbours with
		/// no move counter, and prefers the first one that has no glaze and is not already queued.
		/// Later mutants overwrite the result, so the last mutant in scan order with any candidate
		/// decides; if none qualifies its last candidate is returned, and -1 if no mutant has one.
		/// </summary>
		private int getMutantAdjacentNormalCell()
		{
			int retIndex = getNextNormalCell ();
			int returnValue = -1;
			List<int> possibleIndices = new List<int>();
			for (int iter = 0; iter < mGridSize * mGridSize; iter++) 
			{
				if (mCellData [retIndex].mType == CICellType.eMutantTile) 
				{
					if (retIndex > 0 && CIGameEngine.Instance().cellIsAdjacent(retIndex, retIndex - 1, mGridSize) && mCellData [retIndex - 1].mType == CICellType.eNormalTile && mCellData [retIndex - 1].mMove <= 0) 
					{
						returnValue = retIndex - 1;
						possibleIndices.Add (returnValue);
					} 
					if (retIndex + 1 < mGridSize * mGridSize && CIGameEngine.Instance().cellIsAdjacent(retIndex, retIndex + 1, mGridSize) && mCellData [retIndex + 1].mType == CICellType.eNormalTile && mCellData [retIndex + 1].mMove <= 0) 
					{
						returnValue = retIndex + 1;
						possibleIndices.Add (returnValue);
					} 
					if (retIndex + mGridSize < mGridSize * mGridSize && CIGameEngine.Instance().cellIsAdjacent(retIndex, retIndex + mGridSize, mGridSize) && mCellData [retIndex + mGridSize].mType == CICellType.eNormalTile && mCellData [retIndex + mGridSize].mMove <= 0) 
					{
						returnValue = retIndex + mGridSize;
						possibleIndices.Add (returnValue);
					} 
					if (retIndex - mGridSize > 0 && CIGameEngine.Instance().cellIsAdjacent(retIndex, retIndex - mGridSize, mGridSize) && mCellData [retIndex - mGridSize].mType == CICellType.eNormalTile && mCellData [retIndex - mGridSize].mMove <= 0) 
					{
						returnValue = retIndex - mGridSize;
						possibleIndices.Add (returnValue);
					} 
					if (possibleIndices.Count > 0) 
					{
						for (int ptr = 0; ptr < possibleIndices.Count; ptr++) 
						{
							if (!hasGlazeForCell (possibleIndices [ptr]) && !specialTilePosOccupied (possibleIndices[ptr])) 
							{
								returnValue = possibleIndices [ptr];
								break;
							}
						}
						possibleIndices.Clear ();
					}
				}
				retIndex++;
				if (retIndex == mGridSize * mGridSize) 
				{
					retIndex = 0;
				}
			}
			return returnValue;
		}
		public void addMoves(int inMoves)
		{
			CIGamePlayer.Instance ().mAddedMoves += inMoves;
		}
		public void addTime(int inTime)
		{
			CIGamePlayer.Instance ().mAddedTime += inTime;
		}
		/// <summary>
		/// If either cell is a shutter, or exactly one is pinned, the contents are swapped with
		/// copyCell and then the two mType values are exchanged once more. When both or neither are
		/// pinned, only the copyCell swap is done.
		/// </summary>
		public void switchTile(int inIndex1, int inIndex2)
		{
			if (mCellData [inIndex1].mType == CICellType.eShutteredClickTile ||
				mCellData [inIndex1].mType == CICellType.eShutteredNonClickTile ||
				mCellData [inIndex2].mType == CICellType.eShutteredClickTile ||
				mCellData [inIndex2].mType == CICellType.eShutteredNonClickTile)
			{
				CICellData data = new CICellData ();
				data.copyCell (mCellData [inIndex1]);

				mCellData [inIndex1].copyCell (mCellData [inIndex2]);
				mCellData [inIndex2].copyCell (data);

				CICellType temp = mCellData [inIndex1].mType;
				mCellData [inIndex1].mType = mCellData [inIndex2].mType;
				mCellData [inIndex2].mType = temp;
			}
			else if ((mCellData [inIndex1].mType == CICellType.ePinnedTile && 
				mCellData [inIndex2].mType == CICellType.ePinnedTile) ||
				(mCellData [inIndex1].mType != CICellType.ePinnedTile &&
					mCellData [inIndex2].mType != CICellType.ePinnedTile))
			{
				CICellData data = new CICellData ();
				data.copyCell (mCellData [inIndex1]);

				mCellData [inIndex1].copyCell (mCellData [inIndex2]);
				mCellData [inIndex2].copyCell (data);
			}
			else
			{
				CICellData data = new CICellData ();
				data.copyCell (mCellData [inIndex1]);

				mCellData [inIndex1].copyCell (mCellData [inIndex2]);
				mCellData [inIndex2].copyCell (data);

				CICellType temp = mCellData [inIndex1].mType;
				mCellData [inIndex1].mType = mCellData [inIndex2].mType;
				mCellData [inIndex2].mType = temp;				
			}
		}
		/// <summary>
		/// Order matters: resetForNewGame fixes difficulty and quotas before any letter is drawn,
		/// the player's level state resets, then each cell gets its type, glaze, move counter and
		/// letter. Presets are written over the generated letters, and the letter counts are
		/// rebuilt from the final board.
		/// </summary>
		public void initLevel()
		{
			resetForNewGame ();
			CIGamePlayer.Instance().initLevel ();
			Dictionary<string, object>levelDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
			mGameMode = (CIGameMode)Convert.ToInt16 (levelDetails ["game_mode"]);
			List<object> cell_layout = (List<object>)levelDetails["grid_layout"];
			// Glaze and move layouts are optional; without them cells get eNullType glaze and no
			// move counter (-1).
			List<object> glaze_layout = null;
			if (levelDetails.ContainsKey ("grid_glaze_layout")) 
			{
				glaze_layout = (List<object>) levelDetails ["grid_glaze_layout"];
				if(!(glaze_layout is IList))
				{
					glaze_layout = null;
				}
			} 

			List<object> move_layout = null;
			if (levelDetails.ContainsKey ("move_layout")) 
			{
				move_layout = (List<object>)levelDetails ["move_layout"];
				if(!(move_layout is IList))
				{
					move_layout = null;
				}
			} 

			for (int index = 0; index < (mGridSize * mGridSize); index ++) 
			{
				CICellType type = (CICellType)Convert.ToInt16 (cell_layout [index]);
				CICellType glaze = (glaze_layout == null) ? CICellType.eNullType : (CICellType)Convert.ToInt16 (glaze_layout [index]);
				mCellData [index].mType = type;
				mCellData [index].mGlazeType = glaze;
				// A group-0 placeholder first, so cells that setRandValToCell skips still hold a
				// letter.
				mCellData [index].mChar = getAReplacementLetter (0);
				mCellData [index].mMove = (move_layout == null) ? -1 : Convert.ToInt32 (move_layout [index]);
				setRandValToCell (index);
				if (mCellData [index].mType == CICellType.eTumbleVacantCell) 
				{
					// Tumble holes show '#' and wildcards '*' in place of the generated letter.
					mCellData [index].mChar = '#';
					mCellData [index].mTime = -1;
				} 
				else if (mCellData [index].mType == CICellType.eWildCardTile) 
				{
					mCellData [index].mChar = '*';
				}
				mCellData [index].mTime = -1;
			}
			addPresets ();
			updateLetterDistributionMatrix ();
			mIsOnlyFourLetteredWordUsed = true;
			mSixLetteredWordInRowCount = 0;
		}
		/// <summary>
		/// preset_words holds word lengths, and preset_counts how many words of each length to
		/// plant; [4] with [2] plants two four-letter words.
		/// </summary>
		private void addPresets()
		{
			Dictionary<string, object>levelDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
			List<object>preset_words = (List<object>)levelDetails["preset_words"];
			List<object>preset_counts = (List<object>)levelDetails["preset_counts"];
			for (int index = 0; index < preset_words.Count; index++) 
			{
				for (int count = 0; count < Convert.ToInt16(preset_counts[index]); count++) 
				{
					addPreset(Convert.ToInt16(preset_words[index]));
				}
			}
		}
		/// <summary>
		/// Gets the preset choice for current word, based on the length of the current word in pathstack
		/// The dictionary is queried to gather a random word which also passes the difficulty strategy 
		/// of zero priority letters.
		/// </summary>
		/// <returns>The preset for current word.</returns>
		public string getPresetForCurrentWord()
		{
			int wordLength = mPathStack.Count > 5 ? 5 : mPathStack.Count;
			if (wordLength < 3) 
			{
				wordLength = 3;
			}

			List<object>preset_words = (List<object>)CIGameEngine.Instance().mPresetWords[string.Format("{0}_words", wordLength)];
			
			string zeroPriorityLetters = getZeroPriorityLetters ();
			var zeroPriorityLettersArray = zeroPriorityLetters.ToCharArray ();
			string wordInfo = string.Empty;
			if (preset_words != null && preset_words.Count > 0) 
			{
				while (true) 
				{
					System.Random rand = new System.Random ();
					int index = rand.Next () % preset_words.Count;
					wordInfo = (string)preset_words [index];
					if (wordInfo.IndexOfAny(zeroPriorityLettersArray) != -1) 
					{
						continue;
					} 
					break;
				}
			}
			return wordInfo;
		}
		/// <summary>
		/// This function depends on letter difficulty to provide the set of zero priority letters.
		/// </summary>
		/// <returns>The zero priority letters.</returns>
		private string getZeroPriorityLetters()
		{
			string difficulty_level = CIUtilities.getDifficultyLevel (mLetterDifficulty);
			List<System.Object>letter_distribution = (List<object>)CIGameEngine.Instance().mLetter_distribution [difficulty_level];
			
			string outputString = string.Empty;
			for (int index = 0; index < letter_distribution.Count; index++) 
			{
				if (Convert.ToInt16 (letter_distribution [index]) == 0) 
				{
					outputString = outputString + Convert.ToChar (65 + index);
				}
			}
			return outputString;
		}
		/// <summary>
		/// Draws a word without zero-priority letters and anchors it at a random normal cell. On a
		/// 7-wide grid with anchor 12 (column 5) and length 4, 5 - 4 &gt;= 0 so cells 12, 11, 10, 9
		/// get the letters in order and the word reads right to left. Otherwise it goes rightward,
		/// downward, upward ending just above the anchor, or centred on the anchor's row (even
		/// anchor) or column (odd anchor).
		/// </summary>
		private void addPreset(int inWordLength)
		{
			List<object>preset_words = (List<object>)CIGameEngine.Instance().mPresetWords[string.Format("{0}_words", inWordLength)];
			string zeroPriorityLetters = getZeroPriorityLetters ();
			var zeroPriorityLettersArray = zeroPriorityLetters.ToCharArray ();
			if(preset_words != null && preset_words.Count > 0)
			{
				while(true)
				{
					int index = UnityEngine.Random.Range (0, preset_words.Count);
					string thisWord = (string)preset_words [index];
					if (thisWord.IndexOfAny (zeroPriorityLettersArray) != -1) 
					{
						continue;
					}
					index = getNextNormalCell ();
					if (index % mGridSize - inWordLength >= 0) 
					{
						for (int i = 0; i < thisWord.Length; i++) 
						{
							// Letters are written whatever the target cell's type, and the letter
							// counts are not updated here; initLevel recounts afterwards.
							mCellData [index - i].mChar = thisWord [i];
						}
					} 
					else if (index % mGridSize + inWordLength < mGridSize) 
					{
						for (int i = 0; i < thisWord.Length; i++) 
						{
							mCellData [index + i].mChar = thisWord [i];
						}
					} 
					else if (index / mGridSize + inWordLength < mGridSize) 
					{
						for (int i = 0; i < thisWord.Length; i++) 
						{
							mCellData [index + (i * mGridSize)].mChar = thisWord [i];
						}
					} 
					else if (index / mGridSize - inWordLength >= 0) 
					{
						for (int i = 0; i < thisWord.Length; i++) 
						{
							mCellData [index - ((thisWord.Length - i) * mGridSize)].mChar = thisWord [i];
						}
					} 
					else if (index % 2 == 0) 
					{
						index = (index / mGridSize) * mGridSize;
						index = index + ((mGridSize - inWordLength) / 2);
						for (int i = 0; i < thisWord.Length; i++) 
						{
							mCellData [index + i].mChar = thisWord [i];
						}
					}
					else 
					{
						index = index % mGridSize;
						index = index + (((mGridSize - inWordLength) / 2) * mGridSize);
						for (int i = 0; i < thisWord.Length; i++) 
						{
							mCellData [index + (i * mGridSize)].mChar = thisWord [i];
						}
					}
					break;
				}
			}
		}
		/// <summary>
		/// Resets counts, quotas and the group cursor, then counts the letters on cells that take
		/// one. The index below assumes uppercase A to Z.
		/// </summary>
		public void updateLetterDistributionMatrix()
		{
			resetLetterDistributionMatrix ();
			resetVarCount ();
			mCurrentVariable = UnityEngine.Random.Range (0, 2000) % 4;
			for (int index = 0; index < mGridSize * mGridSize; index++) 
			{
				if (Char.IsLetter (mCellData [index].mChar) && shouldDrawLetter(index)) 
				{
					mLetterDistributionMatrix [mCellData [index].mChar - 65]++;
				}
			}
		}
		public void resetLetterDistributionMatrix()
		{
			for (int index = 0; index < 26; index++) 
			{
				mLetterDistributionMatrix [index] = 0;
			}
		}

		/// <summary>
		/// Turns a tumble hole into a normal cell and gives it a generated letter.
		/// </summary>
		public void generateTumbleCell(int inIndex)
		{
			mCellData [inIndex].mType = CICellType.eNormalTile;
			setRandValToCell (inIndex);
		}
		/// <summary>
		/// Opens at most one tumble hole per call, the first found scanning from the bottom row up
		/// and left to right. On a 49-cell grid with 5 holes, mFinalCellIndex becomes 43 + 1 = 44.
		/// With none left it becomes 49, and the next call returns false.
		/// </summary>
		public bool generateCells()
		{
			if (mFinalCellIndex >= mGridSize * mGridSize) 
			{
				return false;
			}
			List<int> tumbleCellIndexes = new List<int>();
			int cellUnlocked = 1;
			for (int row = mGridSize - 1; row >= 0; row--) 
			{
				for (int col = 0; col < mGridSize; col++) 
				{
					int offsetIndex = mGridSize * row + col;
					if (mCellData [offsetIndex].mType == CICellType.eTumbleVacantCell) 
					{
						tumbleCellIndexes.Add (offsetIndex);
					}
				}
			}
			int filledTillNow = mGridSize * mGridSize - 1;
			filledTillNow = filledTillNow - tumbleCellIndexes.Count;
			for (int index = 0; index < tumbleCellIndexes.Count && index < cellUnlocked; index++) 
			{
				mCellData [tumbleCellIndexes [index]].mType = CICellType.eNormalTile;
				setRandValToCell (tumbleCellIndexes [index]);
			}
			mFinalCellIndex = filledTillNow + cellUnlocked;
			return true;
		}
		/// <summary>
		/// Random letter from the given group, or 'a' when the group number is outside 0..3.
		/// </summary>
		private char getAReplacementLetter(int InVariant)
		{
			char output = 'a';
			int index = 0;

			Dictionary<string, object> alphabetDistribution = CIGameEngine.Instance().mLetterClassification;
			alphabetDistribution = (Dictionary<string, object>)alphabetDistribution[mSelectedLanguage];
			string dot0 = ((string)((Dictionary<string, object>)alphabetDistribution ["dot_0"]) ["letters"]).ToUpper ();
			string dot1 = ((string)((Dictionary<string, object>)alphabetDistribution ["dot_1"]) ["letters"]).ToUpper ();
			string dot2 = ((string)((Dictionary<string, object>)alphabetDistribution ["dot_2"]) ["letters"]).ToUpper ();
			string dot3 = ((string)((Dictionary<string, object>)alphabetDistribution ["dot_3"]) ["letters"]).ToUpper ();

			switch (InVariant) 
			{
			case 0:
				index = UnityEngine.Random.Range (0, 32000) % (dot0.Length); 
				output = dot0 [index];
				break;
			case 1:
				index = UnityEngine.Random.Range (0, 32000) % (dot1.Length); 
				output = dot1 [index];
				break;
			case 2:
				index = UnityEngine.Random.Range (0, 32000) % (dot2.Length); 
				output = dot2 [index];
				break;
			case 3:
				index = UnityEngine.Random.Range (0, 32000) % (dot3.Length); 
				output = dot3 [index];
				break;
			}
			return output;
		}
		/// <summary>
		/// Builds seven distinct letters: three from group 0 when group 3's percentage is 0,
		/// otherwise two from group 0, plus two each from groups 1 and 2 and one from group 3. That
		/// gives 3+2+2 or 2+2+2+1.
		/// </summary>
		public string getReplacementLetters()
		{
			string returnString = string.Empty;
			Dictionary<string, object> alphabetDistribution = CIGameEngine.Instance().mLetterClassification;
			alphabetDistribution = (Dictionary<string, object>)alphabetDistribution[mSelectedLanguage];
			string difficulty_level = CIUtilities.getDifficultyLevel (mLetterDifficulty);
			Dictionary<string, object> dotDistribution = 
				(Dictionary<string, object>)((Dictionary<string, object>)alphabetDistribution ["dot_3"])["distribution"];
			Dictionary<string, object> dotDiffilculyLevel = 
				(Dictionary<string, object>)dotDistribution [difficulty_level];
			int percentage = Convert.ToInt16 (dotDiffilculyLevel ["percentage"]);
			int count = (percentage > 0) ? 2 : 3;
			char lettr = 'a';
			for (int iter = 0; iter < count; iter++) 
			{
				while (true) 
				{
					lettr = getAReplacementLetter (0);
					if (!returnString.Contains (lettr.ToString ())) 
					{
						returnString = returnString + lettr;
						break;
					}
				}
			}
			for (int iter = 0; iter < 2; iter++) 
			{
				while (true) 
				{
					lettr = getAReplacementLetter (1);
					if (!returnString.Contains (lettr.ToString ())) 
					{
						returnString = returnString + lettr;
						break;
					}
				}
			}
			for (int iter = 0; iter < 2; iter++) 
			{
				while (true) 
				{
					lettr = getAReplacementLetter (2);
					if (!returnString.Contains (lettr.ToString ())) 
					{
						returnString = returnString + lettr;
						break;
					}
				}
			}
			if (percentage > 0) 
			{
				while (true) 
				{
					lettr = getAReplacementLetter (3);
					if (!returnString.Contains (lettr.ToString ())) 
					{
						returnString = returnString + lettr;
						break;
					}
				}
			}
			return returnString ;
		}
		/// <summary>
		/// Maps a cell type to its sprite name, defaulting to normal_cell for types not listed.
		/// </summary>
		public string getGraphicsForCellType(CICellType inType)
		{
			string returnValue = "normal_cell";
			switch (inType) 
			{
			case CICellType.eNormalTile:
				returnValue = "normal_cell";
				break;
			case CICellType.eGreenTile:
				returnValue = "green_cell";
				break;
			case CICellType.eGoldTile:
				returnValue = "gold_cell";
				break;
			case CICellType.eSuperTile:
				returnValue = "super_cell";
				break;
			case CICellType.eWildCardTile:
				returnValue = "wild_cell";
				break;
			case CICellType.eTimedTile:
				returnValue = "timed_cell";
				break;
			case CICellType.eBasicBlockerTile:
				returnValue = "first_blocker";
				break;
			case CICellType.eCrudeBlockerTile:
				returnValue = "second_blocker";
				break;
			case CICellType.eMutantTile:
				returnValue = "mutant_cell";
				break;
			case CICellType.eNoTile:
			case CICellType.eEmptyTile:
				returnValue = "no_cell";
				break;
			case CICellType.eHiddenBlocker:
				returnValue = "no_cell";
				break;
			case CICellType.eTumbleVacantCell:
				returnValue = "tumble_cell";
				break;
			case CICellType.eCrude3BlockerCell:
				returnValue = "fourth_blocker";
				break;
			case CICellType.eCrude4BlockerCell:
				returnValue = "fifth_blocker";
				break;
			case CICellType.eCrude2BlockerCell:
				returnValue = "third_blocker";
				break;
			case CICellType.eGlazedTile:
				returnValue = "glazed_cell";
				break;
			case CICellType.eDoubleGlazedTile:
				returnValue = "double_glazed_cell";
				break;
			case CICellType.ePinnedTile:
				returnValue = "pinned_cell";
				break;
			case CICellType.eIngredient1Tile:
				returnValue = "ingredient_one";
				break;
			case CICellType.eIngredient2Tile:
				returnValue = "ingredient_two";
				break;
			case CICellType.eIngredient3Tile:
				returnValue = "ingredient_three";
				break;
			case CICellType.eShutteredClickTile:
				returnValue = "opened_shutter_cell";
				break;
			case CICellType.eShutteredNonClickTile:
				returnValue = "closed_shutter_cell";
				break;
			case CICellType.eCyclerTile:
				returnValue = "cyclers_cell";
				break;
			}
			return returnValue;
		}
		/// <summary>
		/// True when the level is in follower_tip_levels. Otherwise it is true only while
		/// followerTipDisplayed is 0 and the level is at or past the lowest listed one. With [5,
		/// 9], level 9 is always true, and level 7 only until the preference is set. The value 1000
		/// stands for an empty or missing list.
		/// </summary>
		public bool IsFollowerTipDisplayLevel(int level)
		{
			bool returnValue = false;
			int lowestLevel = 1000;
			List<object> levelValues;
			try 
			{
				levelValues = (List<object>) CIGameEngine.Instance().mGameSettings["follower_tip_levels"];
			}
			catch
			{
				levelValues = null;
			}
			if (null != levelValues) 
			{
				foreach (object levelVal in levelValues) 
				{
					int val = Convert.ToInt16 (levelVal);
					if (lowestLevel > val ) 
					{
						lowestLevel = val;
					}
					if (val == level) 
					{
						returnValue = true;					
					}
				}
			}
			if (false == returnValue) 
			{
				// Every one has to see a tip anyway.
				int alreadyDisplayed = PlayerPrefs.GetInt ("followerTipDisplayed", 0);
				if (0 == alreadyDisplayed && 1000 != lowestLevel && lowestLevel <= level) 
				{
					returnValue = true;					
				}
			}
			return returnValue;
		}
		/// <summary>
		/// Short name per cell type, with both shutter variants mapped to the same name.
		/// </summary>
		public string getStringForCellType(CICellType inType)
		{
			string returnValue = "normal";
			switch (inType) 
			{
			case CICellType.eNormalTile:
				returnValue = "normal";
				break;
			case CICellType.eGreenTile:
				returnValue = "green";
				break;
			case CICellType.eGoldTile:
				returnValue = "gold";
				break;
			case CICellType.eSuperTile:
				returnValue = "super";
				break;
			case CICellType.eWildCardTile:
				returnValue = "wild";
				break;
			case CICellType.eTimedTile:
				returnValue = "timed";
				break;
			case CICellType.eBasicBlockerTile:
				returnValue = "basicblocker";
				break;
			case CICellType.eCrudeBlockerTile:
				returnValue = "crudeblocker";
				break;
			case CICellType.eMutantTile:
				returnValue = "mutant";
				break;
			case CICellType.eNoTile:
				returnValue = "no";
				break;
			case CICellType.eHiddenBlocker:
				returnValue = "hiddenblocker";
				break;
			case CICellType.eEmptyTile:
				returnValue = "empty";
				break;
			case CICellType.eTumbleVacantCell:
				returnValue = "tumble";
				break;
			case CICellType.eCrude2BlockerCell:
				returnValue = "tripleblocker";
				break;
			case CICellType.eCrude3BlockerCell:
				returnValue = "fourblocker";
				break;
			case CICellType.eCrude4BlockerCell:
				returnValue = "fifthblocker";
				break;
			case CICellType.eGlazedTile:
				returnValue = "glazed";
				break;
			case CICellType.eDoubleGlazedTile:
				returnValue = "double_glazed";
				break;
			case CICellType.ePinnedTile:
				returnValue = "pinned";
				break;
			case CICellType.eIngredient1Tile:
				returnValue = "ingredient1";
				break;
			case CICellType.eIngredient2Tile:
				returnValue = "ingredient2";
				break;
			case CICellType.eIngredient3Tile:
				returnValue = "ingredient3";
				break;
			case CICellType.eShutteredNonClickTile:
			case CICellType.eShutteredClickTile:
				returnValue = "shutter";
				break;
			case CICellType.eCyclerTile:
				returnValue = "cycler";
				break;
			}
			return returnValue;
		}
		public string getGraphicsForCell(int index)
		{
			string return_value = "normal_cell";
			CICellType type = mCellData [index].mType ;
			return_value = getGraphicsForCellType (type);
			return return_value;
		}
		/// <summary>
		/// Every branch yields 1.0, so the listed types get the same alpha as all others.
		/// </summary>
		public float getLetterAlphaForCell(int index)
		{
			float return_value = 1.0f;
			switch (mCellData [index].mType) 
			{
			case CICellType.eWildCardTile:
			case CICellType.eIngredient1Tile:
			case CICellType.eEmptyTile:
				return_value = 1.0f;
				break;
			}
			return return_value;
		}
		/// <summary>
		/// Determines whether this instance should consider click the specified inIndex.
		/// </summary>
		/// <returns><c>true</c> if this instance should consider click the specified inIndex; otherwise, <c>false</c>.</returns>
		/// <param name="inIndex">In index.</param>
		public bool shouldConsiderClick(int inIndex)
		{
			bool returnValue = true;
			CICellType type = mCellData [inIndex].mType;
			if (mNotClickerCellTypes.Contains (type)) 
			{
				returnValue = false;
			}
			return returnValue;
		}
		/// <summary>
		/// Determines whether this instance should passthrough cell the specified inIndex.
		/// </summary>
		/// <returns><c>true</c> if this instance should passthrough cell the specified inIndex; otherwise, <c>false</c>.</returns>
		/// <param name="inIndex">In index.</param>
		public bool shouldPassthroughCell(int inIndex)
		{
			bool returnValue = true; 
			CICellType type = mCellData [inIndex].mType;
			if (mBlockerCellTypes.Contains (type)) 
			{
				returnValue = false;
			}
			return returnValue;
		}
		/// <summary>
		/// Only eNoTile counts here, unlike the CICellType overload. A negative index returns false
		/// instead of throwing.
		/// </summary>
		public bool isEmptyTile(int inIndex)
		{
			bool returnValue = false;
			if (inIndex >= 0) 
			{
				returnValue = (mCellData [inIndex].mType == CICellType.eNoTile);
			}
			return returnValue;
		}

		public bool isVacantTile(int inIndex)
		{
			bool returnValue = false;
			CICellType type = mCellData [inIndex].mType;
			if (mVacantTiles.Contains (type)) 
			{
				returnValue = true;
			}
			return returnValue;
		}
		/// <summary>
		/// Defaults to 10 when the setting is missing or cannot be converted.
		/// </summary>
		public int getLeaderBoardHideLevel()
		{
			int returnValue = 10;
			try 
			{
				returnValue = Convert.ToInt16 ( CIGameEngine.Instance().mGameSettings ["hide_leaderboard_till_level"]);
			} 
			catch
			{
				// Ignore error
			}
			return returnValue;
		}
		/// <summary>
		/// Determines whether this instance should draw letter the specified inIndex.
		/// </summary>
		/// <returns><c>true</c> if this instance should draw letter the specified inIndex; otherwise, <c>false</c>.</returns>
		/// <param name="inIndex">In index.</param>
		public bool shouldDrawLetter(int inIndex)
		{
			bool returnValue = true; 
			if (inIndex >= 0) 
			{
				CICellType type = mCellData [inIndex].mType;
				if (mNotDrawLetterCellTypes.Contains (type)) 
				{
					returnValue = false;
				}
			}
			return returnValue;
		}
		public bool isSpecialTile(CICellType inType)
		{
			bool returnValue = false;
			if (mSpecialBeneficiaryCellTypes.Contains(inType)) 
			{
				returnValue = true;
			}
			return returnValue;
		}
		public bool isIngredientTile(CICellType inType)
		{
			bool returnValue = false;
			if (mIngredientTypes.Contains (inType)) 
			{
				returnValue = true;
			}
			return returnValue;
		}
		public bool isEmptyTile(CICellType inType)
		{
			bool returnValue = false;
			if (mEmptyTiles.Contains (inType)) 
			{
				returnValue = true;
			}
			return returnValue;
		}
		/// <summary>
		/// Bounds-checked, so neighbour calculations that leave the grid can be passed in directly.
		/// </summary>
		public bool hasGlazeForCell(int index)
		{
			bool returnValue = false; 
			if (index >= 0 && index < mGridSize * mGridSize) 
			{
				if (mCellData [index].mGlazeType == CICellType.eGlazedTile || mCellData [index].mGlazeType == CICellType.eDoubleGlazedTile) 
				{
					returnValue = true;
				}
			}
			return returnValue;
		}
		/// <summary>
		/// True when either configured target has type value 2 and its collected count is still
		/// below the target count.
		/// </summary>
		private bool hasGreenTileTargetLeft()
		{
			bool returnValue = false;
			Dictionary<string, object>levelDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
			List<object> target_tiles = (List<object>)levelDetails["target_tiles"];
			if (target_tiles.Count > 0) 
			{
				bool left_1 = CIGamePlayer.Instance ().mTargetTiles1 < Convert.ToInt16 (((Dictionary<string, object>)target_tiles [0]) ["count"]);
				left_1 = left_1 && (Convert.ToInt16 (((Dictionary<string, object>)target_tiles [0]) ["type"]) == 2);
				bool left_2 = false;
				if (target_tiles.Count > 1) 
				{
					left_2 = CIGamePlayer.Instance ().mTargetTiles2 < Convert.ToInt16 (((Dictionary<string, object>)target_tiles [1]) ["count"]);
					left_2 = left_2 && (Convert.ToInt16 (((Dictionary<string, object>)target_tiles [1]) ["type"]) == 2);
				}
				if (left_1 || left_2) 
				{
					returnValue = true;
				}
			}
			return returnValue;
		}
		/// <summary>
		/// A word counts as special at its first cell that has glaze, is green while a matching
		/// target remains, is any other special type, or is a blocker type.
		/// </summary>
		public bool isSpecialWord(List<int> inWordIndices)
		{
			bool returnValue = false; 
			for (int index = 0; index < inWordIndices.Count; index++) 
			{
				if (hasGlazeForCell (inWordIndices [index])) 
				{
					returnValue = true;
				}
				else if (mCellData [inWordIndices [index]].mType == CICellType.eGreenTile && hasGreenTileTargetLeft())
				{
					returnValue = true;
				}
				else if (mCellData [inWordIndices [index]].mType != CICellType.eGreenTile && isSpecialTile (mCellData [inWordIndices [index]].mType)) 
				{
					returnValue = true;
				}
				else if (!shouldPassthroughCell (inWordIndices [index])) 
				{
					returnValue = true;
				}
				if (returnValue) 
				{
					break;
				}
			}
			return returnValue;
		}
		/// <summary>
		/// Counts tumble holes anywhere on the board, not only in the top row.
		/// </summary>
		public int getTopTumbleCellsCount()
		{
			int returnValue = 0; 
			for (int index = 0; index < mGridSize*mGridSize; index++) 
			{
				if (CIGameManager.Instance ().mCellData [index].mType == CICellType.eTumbleVacantCell) 
				{
					returnValue++;
				}
			}
			return returnValue;
		}
		/// <summary>
		/// Counts glaze among the four diagonals and the cells directly above and below, not left
		/// and right, and reports a cluster when more than one is found. Neighbour indices off the
		/// grid are rejected by hasGlazeForCell's bounds test.
		/// </summary>
		public bool hasAClusterOfGlaze(int i)
		{
			bool hasAClusterOfGlaze = false;
			if (!isEmptyTile (i) && shouldConsiderClick (i)) 
			{
				int top_left = CIGameEngine.Instance ().getTopLeft (i, mGridSize);
				int top_right = CIGameEngine.Instance ().getTopRight (i, mGridSize);
				int bottom_right = CIGameEngine.Instance ().getBottomRight (i, mGridSize);
				int bottom_left = CIGameEngine.Instance ().getBottomLeft (i, mGridSize);
				int up = i - mGridSize;
				int down = i + mGridSize;
				int count = 0;
				if (hasGlazeForCell (top_left)) 
				{
					count++;
				}
				if (hasGlazeForCell (top_right)) 
				{
					count++;
				}
				if (hasGlazeForCell (bottom_left)) 
				{
					count++;
				}
				if (hasGlazeForCell (bottom_right)) 
				{
					count++;
				}
				if (hasGlazeForCell (up)) 
				{
					count++;
				}
				if (hasGlazeForCell (down)) 
				{
					count++;
				}
				if (count > 1) 
				{
					hasAClusterOfGlaze = true;
				}
				return hasAClusterOfGlaze; 
			}
			return hasAClusterOfGlaze;
		}
		/// <summary>
		/// Returns -1 when no cell has a cluster, otherwise the exact number of cluster cells; two
		/// cluster cells give 2.
		/// </summary>
		public int getNumberOfGlazeClusters()
		{
			int retValue = -1;
			for (int index = 0; index < mGridSize * mGridSize; index++) 
			{
				if (hasAClusterOfGlaze (index)) 
				{
					if (retValue < 0) 
					{
						retValue = 0;
					}
					retValue++;
				}
			}
			return retValue;
		}
		/// <summary>
		/// Finds a tumble hole whose way down (upward when the board is upside down) is clear:
		/// scanning from the far edge, it follows each candidate's column. Holes and missing cells
		/// are passed over, and a solid cell is stepped around through a vacant diagonal. The flag
		/// is set when the way is blocked, and the first unflagged candidate is kept and then slid
		/// diagonally as far as it goes. mGridSize * mGridSize means nothing was found.
		/// </summary>
		public int getVacantTumbleCell()
		{
			int retValue = mGridSize * mGridSize;
			if (isInvertedBoard ()) 
			{
				List<int>possibleCells = new List<int>();
				for (int row = 0; row < CIGameManager.Instance ().mGridSize; row++) 
				{
					for (int col = 0; col < CIGameManager.Instance ().mGridSize; col++) 
					{
						int offsetIndex = CIGameManager.Instance ().mGridSize * row + col;
						if (CIGameManager.Instance ().mCellData [offsetIndex].mType == CICellType.eTumbleVacantCell) 
						{
							possibleCells.Add (offsetIndex);
						}
					}
				}
				for (int index = 0; index < possibleCells.Count; index++) 
				{
					int ptr = possibleCells[index];
					if (CIGameManager.Instance ().mCellData [ptr].mType == CICellType.eTumbleVacantCell) 
					{
						bool isThereEmptyCellBelow = false;
						for (int a = ptr; a < mGridSize * (mGridSize - 1); a += mGridSize) 
						{
							int i = a + mGridSize;
							if (CIGameManager.Instance ().isEmptyTile (a + mGridSize)) 
							{
								continue;
							}
							if (CIGameManager.Instance ().isVacantTile (a + mGridSize)) 
							{
								continue;
							}
							if (!CIGameManager.Instance ().isVacantTile (a + mGridSize)) 
							{
								int bottom_indexLeft = CIGameEngine.Instance ().getBottomLeft (a, mGridSize);
								int bottom_indexRight = CIGameEngine.Instance ().getBottomRight (a, mGridSize);
								if (bottom_indexLeft >= 0 && CIGameManager.Instance ().isVacantTile (bottom_indexLeft)) 
								{
									i = bottom_indexLeft;
								} 
								else if (bottom_indexRight >= 0 && CIGameManager.Instance ().isVacantTile (bottom_indexRight)) 
								{
									i = bottom_indexRight;
								} 
								else 
								{
									isThereEmptyCellBelow = true;
									break;
								}
							}
							if (i != a + mGridSize) 
							{
								// Jumps the walk to the diagonal cell's row, so the next step
								// continues below it.
								a = i - mGridSize;
							}
						}
						if (!isThereEmptyCellBelow) 
						{
							retValue = ptr;
							break;
						}
						
					}
					if (retValue != mGridSize * mGridSize ) 
					{
						break;
					}
				}
				retValue = getUppermostTumbleCell (retValue);
			} 
			else 
			{
				List<int>possibleCells = new List<int>();
				for (int row = CIGameManager.Instance ().mGridSize - 1; row >= 0; row--) 
				{
					for (int col = 0; col < CIGameManager.Instance ().mGridSize; col++) 
					{
						int offsetIndex = CIGameManager.Instance ().mGridSize * row + col;
						if (CIGameManager.Instance ().mCellData [offsetIndex].mType == CICellType.eTumbleVacantCell) 
						{
							possibleCells.Add (offsetIndex);
						}
					}
				}
				for (int index = 0; index < possibleCells.Count; index++) 
				{
					int ptr = possibleCells[index];
					if (CIGameManager.Instance ().mCellData [ptr].mType == CICellType.eTumbleVacantCell) 
					{
						bool isThereEmptyCellAbove = false;
						for (int a = ptr; a >= mGridSize ; a -= mGridSize) 
						{
							int i = a - mGridSize;
							if (CIGameManager.Instance ().isEmptyTile (a - mGridSize)) 
							{
								continue;
							}
							if (CIGameManager.Instance ().isVacantTile (a - mGridSize)) 
							{
								continue;
							}
							if (!CIGameManager.Instance ().isVacantTile (a - mGridSize)) 
							{
								int top_indexLeft = CIGameEngine.Instance ().getTopLeft (a, mGridSize);
								int top_indexRight = CIGameEngine.Instance ().getTopRight (a, mGridSize);
								if (top_indexLeft >= 0 && CIGameManager.Instance ().isVacantTile (top_indexLeft)) 
								{
									i = top_indexLeft;
								} 
								else if (top_indexRight >= 0 && CIGameManager.Instance ().isVacantTile (top_indexRight)) 
								{
									i = top_indexRight;
								} 
								else 
								{
									isThereEmptyCellAbove = true;
									break;
								}
							}
							if (i != a - mGridSize) 
							{
								a = i + mGridSize;
							}
						}
						if (!isThereEmptyCellAbove) 
						{
							retValue = ptr;
							break;
						}
						
					}
					if (retValue != mGridSize * mGridSize ) 
					{
						break;
					}
				}
				retValue = getLowermostTumbleCell (retValue);
			}
			return retValue;
		}
		/// <summary>
		/// Slides diagonally downward while the bottom-left, or failing that the bottom-right,
		/// neighbour is vacant, recursing until neither is.
		/// </summary>
		private int getLowermostTumbleCell(int inIndex)
		{
			int retValue = inIndex;
			int bottom_indexLeft = CIGameEngine.Instance ().getBottomLeft (inIndex, mGridSize);
			int bottom_indexRight = CIGameEngine.Instance ().getBottomRight (inIndex, mGridSize);
			if (bottom_indexLeft >= 0 && CIGameManager.Instance ().isVacantTile (bottom_indexLeft)) 
			{
				retValue = bottom_indexLeft;
			} 
			else if (bottom_indexRight >= 0 && CIGameManager.Instance ().isVacantTile (bottom_indexRight)) 
			{
				retValue = bottom_indexRight;
			} 
			if (retValue != inIndex) 
			{
				retValue = getLowermostTumbleCell (retValue);
			}
			return retValue;
		}
		/// <summary>
		/// Mirror of getLowermostTumbleCell, sliding diagonally upward.
		/// </summary>
		private int getUppermostTumbleCell(int inIndex)
		{
			int retValue = inIndex;
			int top_indexLeft = CIGameEngine.Instance ().getTopLeft (inIndex, mGridSize);
			int top_indexRight = CIGameEngine.Instance ().getTopRight (inIndex, mGridSize);
			if (top_indexLeft >= 0 && CIGameManager.Instance ().isVacantTile (top_indexLeft)) 
			{
				retValue = top_indexLeft;
			} 
			else if (top_indexRight >= 0 && CIGameManager.Instance ().isVacantTile (top_indexRight)) 
			{
				retValue = top_indexRight;
			} 
			if (retValue != inIndex) 
			{
				retValue = getUppermostTumbleCell (retValue);
			}
			return retValue;
		}
		/// <summary>
		/// Tappable cells get the _press variant of their sprite name.
		/// </summary>
		public string getPressedGraphicsForCell(int index)
		{
			string return_value = getGraphicsForCell (index);
			if (shouldConsiderClick (index)) 
			{
				return_value = return_value + "_press";
			}
			return return_value;
		}
		/// <summary>
		/// Counts consecutive starred levels from level1 and stops at the first one with zero
		/// stars; levels 1 and 2 starred and 3 unstarred give 2. A missing entry is skipped without
		/// stopping, and the loop runs as many times as there are progress entries.
		/// </summary>
		public int getNumberOfLevelsCompleted()
		{
			int tillLevels = 0;
			Dictionary<string, object>  levelProgress = (Dictionary<string, object>)CIGamePlayer.Instance ().mLevelProgress ["levelprogress"];
			for (int levels = 0; levels < levelProgress.Count; levels++) 
			{
				if (levelProgress.ContainsKey ("level" + (levels +  1))) 
				{
					Dictionary<string, object> levelScore = (Dictionary<string, object>)levelProgress ["level" + (levels +  1)];
					int stars = Convert.ToInt16( levelScore ["Stars"]);
					if (stars > 0) 
					{
						tillLevels++;
					} 
					else 
					{
						break;
					}
				}
			}
			return tillLevels;
		}
		/// <summary>
		/// Returns -2 for the next level to play, -1 when there is no progress entry, and 0 for a
		/// played but unstarred level. Other levels have their stars worked out again from the
		/// score: targets [100, 200, 300] and a score of 250 give 2. A score below the first target
		/// keeps the stored value.
		/// </summary>
		public int getStarsForLevel(int inLevel)
		{
			int stars = -1;
			int numberOfLevelsCompleted = getNumberOfLevelsCompleted ();
			Dictionary<string, object>  levelProgress = (Dictionary<string, object>)CIGamePlayer.Instance().mLevelProgress["levelprogress"];
			if (inLevel == (numberOfLevelsCompleted + 1)) 
			{
				stars = -2;
			} 
			else if (levelProgress.ContainsKey ("level" + inLevel)) 
			{
				Dictionary<string, object> levelScore = (Dictionary<string, object>)levelProgress ["level" + inLevel];
				stars = Convert.ToInt16 ( levelScore ["Stars"]);
				if (stars != 0) 
				{
					int score = Convert.ToInt16 (levelScore ["Score"]);
					Dictionary<string, object>levelDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + inLevel];
					List<object> target_score = (List<object>)levelDetails["target_score"];
					if (score >= Convert.ToInt16(target_score[2])) 
					{
						stars = 3;
					} 
					else if (score >= Convert.ToInt16(target_score[1])) 
					{
						stars = 2;
					}
					else if (score >= Convert.ToInt16(target_score[0])) 
					{
						stars = 1;
					}
				}
			}
			return stars;
		}
		/// <summary>
		/// A tie counts as better. The current level must already have a progress entry or the
		/// lookup throws.
		/// </summary>
		public bool isBetteredScore(int inScore)
		{
			bool returnValue = false;
			Dictionary<string, object>  levelProgress = (Dictionary<string, object>)CIGamePlayer.Instance().mLevelProgress["levelprogress"];
			Dictionary<string, object>  levelScore = (Dictionary<string, object>)levelProgress["level" + CIGamePlayer.Instance().mCurrentLevel];
			if (Convert.ToInt16(levelScore["Score"]) <= inScore) 
			{
				returnValue = true;
			}
			return returnValue;
		}
		/// <summary>
		/// First target score floored at 0; any missing key or bad value returns 0.
		/// </summary>
		public int getTargetScoreForLevel(int inLevel)
		{
			int scoreVal = 0;
			try 
			{
				Dictionary<string, object>levelDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + inLevel];
				List<object> target_score = (List<object>)levelDetails["target_score"];
				scoreVal = Convert.ToInt16 (target_score [0]) < scoreVal ? scoreVal : Convert.ToInt16 (target_score [0]);
			}
			catch
			{
				// Ignore error
			}
			return scoreVal;
		}
		/// <summary>
		/// Repeats the same lookup once per progress entry, so the result is the level's score, or
		/// 0 when it has no stars, no entry, or a lookup fails.
		/// </summary>
		public int getUserScoreForLevel(int level)
		{
			int returnValue = 0;
			try 
			{
				Dictionary<string, object>  levelProgress = (Dictionary<string, object>)CIGamePlayer.Instance ().mLevelProgress ["levelprogress"];
				for (int levels = 0; levels < levelProgress.Count; levels++) 
				{
					if (levelProgress.ContainsKey ("level" + level)) 
					{
						Dictionary<string, object> levelScore = (Dictionary<string, object>)levelProgress ["level" + level];
						returnValue = Convert.ToInt16(levelScore ["Score"]);
						int stars = Convert.ToInt16 (levelScore ["Stars"]);
						if (0 == stars) 
						{
							returnValue = 0;
						}
					} 
				}
			} 
			catch 
			{
				returnValue = 0;
			}

			return returnValue;
		}
		public Color getLevelColorForLevel(int inLevel)
		{
			Color levelColor = Color.white;
			int stars = getStarsForLevel (inLevel);
			switch (stars) 
			{
			case -2:
			case -1:
				levelColor = Color.grey;
				break;
			}
			return levelColor;
		}
		/// <summary>
		/// Three stars and any unlisted value both give the green button.
		/// </summary>
		public string getStarGraphicsForLevel(int inLevel)
		{
			string star = "green_button_normal";
			int stars = getStarsForLevel (inLevel);
			switch (stars) 
			{
			case 1:
				star = "orange_button_normal";
				break;
			case 2:
				star = "blue_button_normal";
				break;
			case 3:
				star = "green_button_normal";
				break;
			case 0:
				star = "red_button_normal";
				break;
			case -1:
				star = "disable_button";
				break;
			case -2:
				star = "enable_button_c";
				break;
			}
			return star;
		}
		/// <summary>
		/// Walks up the column from inCell, passing over missing cells, collecting vacant ones and
		/// branching into vacant upper diagonals, and stops at the first solid cell. The list
		/// passed in is filled and returned, and a negative start adds nothing.
		/// </summary>
		private List<int> addEmptyCellsUpFrom(List<int> inList, int inCell)
		{
			for (int cellIndex = inCell; cellIndex >= 0; cellIndex = cellIndex - mGridSize) 
			{
				if (CIGameManager.Instance().isEmptyTile (cellIndex)) 
				{
					continue;
				}
				if (isVacantTile (cellIndex)) 
				{
					if (!inList.Contains (cellIndex)) 
					{
						inList.Add (cellIndex);
					}
					int top_left = CIGameEngine.Instance ().getTopLeft (cellIndex, mGridSize); 
					int top_right = CIGameEngine.Instance ().getTopRight (cellIndex, mGridSize);
					if (top_left >= 0 && CIGameManager.Instance ().isVacantTile (top_left)) 
					{
						addEmptyCellsUpFrom(inList, top_left);
					}
					if (top_right >= 0 && CIGameManager.Instance ().isVacantTile (top_right)) 
					{
						addEmptyCellsUpFrom(inList, top_right);
					} 
				}
				else
				{
					break;
				}
			}
			return inList;
		}

		/// <summary>
		/// Mirror of addEmptyCellsUpFrom, walking down the column and branching into vacant lower
		/// diagonals.
		/// </summary>
		private List<int> addEmptyCellsDownFrom(List<int> inList, int inCell)
		{
			for (int cellIndex = inCell; cellIndex < mGridSize * mGridSize; cellIndex = cellIndex + mGridSize) 
			{
				if (CIGameManager.Instance().isEmptyTile (cellIndex)) 
				{
					continue;
				}
				if (isVacantTile (cellIndex)) 
				{
					if (!inList.Contains (cellIndex)) 
					{
						inList.Add (cellIndex);
					}
					int bottom_left = CIGameEngine.Instance ().getBottomLeft (cellIndex, mGridSize); 
					int bottom_right = CIGameEngine.Instance ().getBottomRight (cellIndex, mGridSize);
					if (bottom_left >= 0 && CIGameManager.Instance ().isVacantTile (bottom_left)) 
					{
						addEmptyCellsDownFrom(inList, bottom_left);
					}
					if (bottom_right >= 0 && CIGameManager.Instance ().isVacantTile (bottom_right)) 
					{
						addEmptyCellsDownFrom(inList, bottom_right);
					} 
				}
				else
				{
					break;
				}
			}
			return inList;
		}
		public bool containsCellInSelection(int inCell)
		{
			bool returnValue = false;
			for (int index = 0; index < mPathStack.Count; index++) 
			{
				if (mPathStack [index].mPos == inCell) 
				{
					returnValue = true;
					break;
				}
			}
			return returnValue;

		}
		/// <summary>
		/// For each path cell, collects the vacant cells above it, straight up and through both
		/// upper diagonals, without duplicates. The copies are appended only after the loop, since
		/// the loop re-reads mPathStack.Count and would otherwise visit the new entries.
		/// </summary>
		public void addEmptyCellsUpFromWordToPathStack()
		{
			List<int> indexList = new List<int>();
			List<int> appendList = new List<int>();
			int index = 0;
			for (int Ptr = 0; Ptr < mPathStack.Count; Ptr++) 
			{
				appendList.Clear ();
				appendList = addEmptyCellsUpFrom (appendList, mPathStack [Ptr].mPos - mGridSize);
				for (index = 0; index < appendList.Count; index++) 
				{
					if (!indexList.Contains (appendList [index])) 
					{
						indexList.Add (appendList [index]);
					}
				}
				appendList.Clear ();
				int top_left = CIGameEngine.Instance ().getTopLeft (mPathStack [Ptr].mPos, mGridSize); 
				if (top_left >= 0 && isVacantTile (top_left)) 
				{
					appendList = addEmptyCellsUpFrom (appendList, top_left);
					for (index = 0; index < appendList.Count; index++) 
					{
						if (!indexList.Contains (appendList [index])) 
						{
							indexList.Add (appendList [index]);
						}
					}
				}
				appendList.Clear ();
				int top_right = CIGameEngine.Instance ().getTopRight (mPathStack [Ptr].mPos, mGridSize); 
				if (top_right >= 0 && isVacantTile (top_right)) 
				{
					appendList = addEmptyCellsUpFrom (appendList, top_right);
					for (index = 0; index < appendList.Count; index++) 
					{
						if (!indexList.Contains (appendList [index])) 
						{
							indexList.Add (appendList [index]);
						}
					}
				}
			}
			for (index = 0; index < indexList.Count; index++) 
			{
				CICellData cellData = new CICellData ();
				cellData.copyCell (mCellData [indexList [index]]);
				cellData.mPos = indexList [index];
				mPathStack.Add (cellData);
			}
		}
		/// <summary>
		/// Downward version of addEmptyCellsUpFromWordToPathStack, appending the collected cells
		/// after the loop for the same reason.
		/// </summary>
		public void addEmptyCellsDownFromWordToPathStack()
		{
			
			List<int> indexList = new List<int>();
			List<int> appendList = new List<int>();
			int index = 0;
			for (int Ptr = 0; Ptr < mPathStack.Count; Ptr++) 
			{
				appendList.Clear ();
				appendList = addEmptyCellsDownFrom (appendList, mPathStack [Ptr].mPos + mGridSize);
				for (index = 0; index < appendList.Count; index++) 
				{
					if (!indexList.Contains (appendList [index])) 
					{
						indexList.Add (appendList [index]);
					}
				}
				appendList.Clear ();
				int bottom_left = CIGameEngine.Instance ().getBottomLeft (mPathStack [Ptr].mPos, mGridSize); 
				if (bottom_left >= 0 && isVacantTile (bottom_left)) 
				{
					appendList = addEmptyCellsDownFrom (appendList, bottom_left);
					for (index = 0; index < appendList.Count; index++) 
					{
						if (!indexList.Contains (appendList [index])) 
						{
							indexList.Add (appendList [index]);
						}
					}
				}
				appendList.Clear ();
				int bottom_right = CIGameEngine.Instance ().getBottomRight (mPathStack [Ptr].mPos, mGridSize); 
				if (bottom_right >= 0 && isVacantTile (bottom_right)) 
				{
					appendList = addEmptyCellsDownFrom (appendList, bottom_right);
					for (index = 0; index < appendList.Count; index++) 
					{
						if (!indexList.Contains (appendList [index])) 
						{
							indexList.Add (appendList [index]);
						}
					}
				}
			}
			for (index = 0; index < indexList.Count; index++) 
			{
				CICellData cellData = new CICellData ();
				cellData.copyCell (mCellData [indexList [index]]);
				cellData.mPos = indexList [index];
				mPathStack.Add (cellData);
			}
		}
		/// <summary>
		/// Scales the dialog from 1.3 back to its normal size over 0.3 s, ignoring time scale. If
		/// the caller set no completion target, completion is routed to the main controller's
		/// postScreenAnimation, and its preScreenAnimation runs first.
		/// </summary>
		public void animateDialog(GameObject inObject, Hashtable inArgs)
		{
			inArgs ["time"] = 0.3f;
			inArgs ["x"] = 1.3f;
			inArgs ["y"] = 1.3f;
			inArgs ["ignoretimescale"] = true;
			inObject.transform.localScale = new Vector3 (1,  1,  1);
			inArgs["easeType"] = iTween.EaseType.linear;
			if (!inArgs.ContainsKey ("oncompletetarget")) 
			{
				inArgs ["oncomplete"]  = "postScreenAnimation";
				inArgs ["oncompletetarget"] = CIMainController.Instance().gameObject;
				CIMainController.Instance ().preScreenAnimation ();
			}

			// Stops earlier tweens on the object so a new one does not fight a running one.
			iTween.Stop (inObject);
			iTween.ScaleFrom (inObject, inArgs);

		}
		/// <summary>
		/// Closing counterpart that scales the dialog up to 1.3 over 0.4 s, with the same
		/// completion routing.
		/// </summary>
		public void animateCloseDialog(GameObject inObject, Hashtable inArgs)
		{
			inArgs ["time"] = 0.4f;
			inArgs ["x"] = 1.3f;
			inArgs ["y"] = 1.3f;
			inArgs ["ignoretimescale"] = true;
			inArgs["easeType"] = iTween.EaseType.linear;
			inObject.transform.localScale = new Vector3 (1,  1,  1);
			if (!inArgs.ContainsKey ("oncompletetarget")) 
			{
				inArgs ["oncomplete"]  = "postScreenAnimation";
				inArgs ["oncompletetarget"] = CIMainController.Instance().gameObject;
				CIMainController.Instance ().preScreenAnimation ();
			}

			iTween.Stop (inObject);
			iTween.ScaleTo (inObject, inArgs);

		}
		/// <summary>
		/// Punch-scale over 0.8 s with the same completion routing.
		/// </summary>
		public void animateScreen(GameObject inObject, Hashtable inArgs)
		{
			inArgs ["time"] = 0.8f;
			inArgs ["x"] = 0.3f;
			inArgs ["easeType"] = "easeInBounce";
			if (!inArgs.ContainsKey ("oncompletetarget")) 
			{
				inArgs ["oncomplete"]  = "postScreenAnimation";
				inArgs ["oncompletetarget"] = CIMainController.Instance().gameObject;
				CIMainController.Instance ().preScreenAnimation ();
			}
			iTween.Stop (inObject);
			iTween.PunchScale (inObject, inArgs);
		}
		/// <summary>
		/// Fades the camera fully over 1 s; the object passed in only has its tweens stopped.
		/// </summary>
		public void dissolveScreen(GameObject inObject, Hashtable inArgs)
		{
			inArgs ["time"] = 1.0f;
			inArgs ["amount"] = 1.0f;
			inArgs ["easeType"] = "linear";
			if (!inArgs.ContainsKey ("oncompletetarget")) 
			{
				inArgs ["oncomplete"]  = "postScreenAnimation";
				inArgs ["oncompletetarget"] = CIMainController.Instance().gameObject;
				CIMainController.Instance ().preScreenAnimation ();
			}
			iTween.Stop (inObject);
			iTween.CameraFadeAdd ();
			iTween.CameraFadeTo (inArgs);
		}
		/// <summary>
		/// True when more than one path cell sits on a board cell whose move counter is still above
		/// 0.
		/// </summary>
		public bool isTimeTileDestroyer()
		{
			bool returnValue = false;
			List<CICellData> temp = new List<CICellData>();
			for (int i = 0; i < mPathStack.Count; i++) 
			{
				if (mCellData [mPathStack [i].mPos].mMove > 0) 
				{
					temp.Add (mCellData [i]);
				}
			}
			returnValue = (temp.Count > 1) ? true : false;
			return returnValue;
		}
		/// <summary>
		/// Checks only uppercase A, E, I, O and U, so a word whose only vowel-like letter is Y has
		/// no vowel here.
		/// </summary>
		public bool hasVowel()
		{
			bool returnValue = false;
			for (int i = 0; i < mCurrentWord.Length; i++) 
			{
				if ("AEIOU".Contains (mCurrentWord [i].ToString ())) 
				{
					returnValue = true;
					break;
				}
			}
			return returnValue;
		}
		/// <summary>
		/// Words of three or more letters that read the same reversed, compared case-sensitively;
		/// the U added after Q counts as a letter.
		/// </summary>
		public bool isPalindrome()
		{
			bool returnValue = false;
			if (mCurrentWord.Length > 2) 
			{
				char[] charArray = mCurrentWord.ToCharArray();
				Array.Reverse( charArray );
				string reverseString = new string (charArray);
				returnValue = mCurrentWord.Equals (reverseString);
			}
			return returnValue;
		}
		/// <summary>
		/// Colour priority is super, then gold, then green, and white when the path has none of
		/// them.
		/// </summary>
		public Color getColorForWordScore()
		{
			Color retColor = Color.white;
			bool bGold = false;
			bool bSuperTile = false;
			bool bGreenTile = false;
			for (int index = 0; index < mPathStack.Count; index++) 
			{
				switch (mPathStack [index].mType) 
				{
				case CICellType.eSuperTile:
					bSuperTile = true;
					break;
				case CICellType.eGoldTile:
					bGold = true;
					break;
				case CICellType.eGreenTile:
					bGreenTile = true;
					break;
				}
			}
			if (bSuperTile) 
			{
				retColor = new Color (0xfa/255.0f, 0x99/255.0f, 0x00/255.0f);
			} 
			else if (bGold) 
			{
				retColor = Color.yellow;
			} 
			else if (bGreenTile) 
			{
				retColor = Color.green;
			}
			return retColor;
		}
		/// <summary>
		/// Same priority as getColorForWordScore; a path with none of the three still returns
		/// super_cell.
		/// </summary>
		public string getSpriteForSpecialTile()
		{
			string retValue = "super_cell";
			bool bGold = false;
			bool bSuperTile = false;
			bool bGreenTile = false;
			for (int index = 0; index < mPathStack.Count; index++) 
			{
				switch (mPathStack [index].mType) 
				{
				case CICellType.eSuperTile:
					bSuperTile = true;
					break;
				case CICellType.eGoldTile:
					bGold = true;
					break;
				case CICellType.eGreenTile:
					bGreenTile = true;
					break;
				}
			}
			if (bSuperTile) 
			{
				retValue = "super_cell";
			} 
			else if (bGold) 
			{
				retValue = "gold_cell";
			} 
			else if (bGreenTile) 
			{
				retValue = "green_cell";
			}
			return retValue;
		}
		/// <summary>
		/// Counts green, gold, super and wildcard tiles on the board.
		/// </summary>
		public int getCountOfSpecialTiles()
		{
			int retValue = 0; 
			for (int index = 0; index < mGridSize * mGridSize; index++) 
			{
				switch (mCellData[index].mType) 
				{
				case CICellType.eGreenTile:
				case CICellType.eGoldTile:
				case CICellType.eSuperTile:
				case CICellType.eWildCardTile:
					retValue++;
					break;
				}
			}
			return retValue;
		}
		/// <summary>
		/// Counts rows holding a visible tile, plus one for each gap between them however wide.
		/// Visible rows 6, 5 and 3 give 3 + 1 = 4.
		/// </summary>
		public int getVisibleRows()
		{
			int count = 0;
			List<int>availableRows = new List<int>();
			for (int row = mGridSize - 1; row >= 0; row--) 
			{
				for (int col = 0; col < mGridSize; col++) 
				{
					int offsetIndex = mGridSize * row + col;
					if (isVisibleTile (offsetIndex)) 
					{
						count++;
						availableRows.Add (row);
						break;
					}
				}
			}
			for (int index = 0; index < availableRows.Count -1 ; index++) 
			{
				if (availableRows [index] != (availableRows [index + 1] + 1)) 
				{
					count++;
				}
			}
			return count;
		}
		/// <summary>
		/// The outer variable runs over columns, last to first, and the inner over rows; gaps add
		/// one each, as in getVisibleRows.
		/// </summary>
		public int getVisibleColumns()
		{
			int count = 0;
			List<int>availableColumns = new List<int>();
			for (int row = mGridSize - 1; row >= 0; row--) 
			{
				for (int col = 0; col < mGridSize; col++) 
				{
					int offsetIndex = mGridSize * col + row;
					if (isVisibleTile (offsetIndex)) 
					{
						availableColumns.Add (row);
						count++;
						break;
					}
				}
			}
			for (int index = 0; index < availableColumns.Count -1 ; index++) 
			{
				if (availableColumns [index] != (availableColumns [index + 1] + 1)) 
				{
					count++;
				}
			}
			return count;
		}
		/// <summary>
		/// Defaults to 3 and logs when the setting is missing or cannot be converted.
		/// </summary>
		public int getPaywallAutoUnlockDate()
		{
			int returnValue = 3;
			try 
			{
				returnValue = Convert.ToInt16 ( CIGameEngine.Instance().mGameSettings ["paywall_auto_unlock_days"]);
			}
			catch
			{
				DebugUtility.Log ("Key Not Found");
				// Ignore Errors
			}
			return returnValue;
		}
		/// <summary>
		/// Splits a string of the form month/day/year hour:minute:second by hand and builds a
		/// DateTime from the six numbers. A missing separator makes IndexOf return -1, and
		/// Substring then throws.
		/// </summary>
		public DateTime getDateTimeObject(string inDateTime)
		{
			DateTime retVal;
			int offset = inDateTime.IndexOf ('/');
			string strMonth = inDateTime.Substring(0, offset);
			offset = offset + 1;
			inDateTime = inDateTime.Substring (offset);

			offset = inDateTime.IndexOf ('/');
			string strDate = inDateTime.Substring(0, offset);
			offset = offset + 1;
			inDateTime = inDateTime.Substring (offset);

			offset = inDateTime.IndexOf (' ');
			string strYear = inDateTime.Substring(0, offset);
			offset = offset + 1;
			inDateTime = inDateTime.Substring (offset);

			offset = inDateTime.IndexOf (':');
			string strHour = inDateTime.Substring(0, offset);
			offset = offset + 1;
			inDateTime = inDateTime.Substring (offset);

			offset = inDateTime.IndexOf (':');
			string strMinute = inDateTime.Substring(0, offset);
			offset = offset + 1;
			inDateTime = inDateTime.Substring (offset);

			string strSecond = inDateTime;

			retVal = new DateTime(Convert.ToInt32(strYear), 
				Convert.ToInt32(strMonth),
				Convert.ToInt32(strDate),
				Convert.ToInt32(strHour),
				Convert.ToInt32(strMinute),
				Convert.ToInt32(strSecond));

			return retVal;
		}
		/// <summary>
		/// Moves an uppercase letter to the next one, wrapping Z to A; C becomes D.
		/// </summary>
		public void cycleLetterAt(int inCell)
		{
			char l_inChar = mCellData [inCell].mChar;
			char returnChar = (char)(((l_inChar - 'A' + 1) % 26) + 'A');
			mCellData [inCell].mChar = returnChar;
		}
		/// <summary>
		/// Same four special types as getCountOfSpecialTiles, counted in the path instead of on the
		/// board.
		/// </summary>
		public int getCountOfSpecialTilesInSelection()
		{
			int retValue = 0; 
			for (int index = 0; index < mPathStack.Count; index++) 
			{
				switch (mPathStack[index].mType) 
				{
				case CICellType.eGreenTile:
				case CICellType.eGoldTile:
				case CICellType.eSuperTile:
				case CICellType.eWildCardTile:
					retValue++;
					break;
				}
			}
			return retValue;
		}

		/// <summary>
		/// Depends only on orientation, whereas getAngleOfInversion also needs the
		/// enableInverteBoard preference set to 1 before it returns 180.
		/// </summary>
		public bool isInvertedBoard()
		{
			return  (mCurrentOrientation == DeviceOrientation.PortraitUpsideDown);
		}
		public float getAngleOfInversion()
		{
			float angle = 0;
			if (PlayerPrefs.GetInt ("enableInverteBoard", 0) == 1) 
			{
				angle =(mCurrentOrientation == DeviceOrientation.PortraitUpsideDown) ? 180 : 0;
			}
			return angle;
		}
		public bool hasCycler()
		{
			bool returnValue = false;
			for (int index = 0; index < (mGridSize * mGridSize); index++) 
			{
				if (mCellData [index].mType == CICellType.eCyclerTile) 
				{
					returnValue = true;
					break;
				}
			}
			return returnValue;
		}
	}
}
