using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zalretra.DictionaryAPI;
using Zalretra.GameEngine;
using Zalretra.GameManager;
using Zalretra.GamePlayer;
using Zalretra.LocalizationManager;

/// <summary>
/// Each kind of level of level_details played through CIGameManager and CIGamePlayer in the
/// order CIGameScreen calls them: the dealt board, a word the finder finds on it tapped cell by
/// cell and submitted, then the win check after the word and the lose check of Update.
/// </summary>
public class PlayTests
{
	static PlayTests()
	{
		TestGame.Load();
	}

	static CIGameManager Board { get { return CIGameManager.Instance(); } }
	static CIGamePlayer Player { get { return CIGamePlayer.Instance(); } }

	/// <summary>
	/// CIGameScreen.initLevel and loadAnimForGrid, for a player who has won the levels before
	/// inLevel and not yet tried it.
	/// </summary>
	static void start(int inLevel)
	{
		Player.mLevelProgress["levelprogress"] = new Dictionary<string, object>();
		Player.unlockLevelsFromTo(1, inLevel - 1);
		Player.SetIntInProgress("level_attempt_" + inLevel, 0);
		Player.mCurrentLevel = inLevel;
		Board.mCurrentOrientation = DeviceOrientation.Portrait;
		Board.initLevel();
		// The target text marks a glazed level.
		Player.getInGameTargetText();
	}

	/// <summary>
	/// Finds a word with the finder, the best one or the first, among the cells the player can tap
	/// that inAvoid leaves, through a cell that inWant names if given; taps it, submits it as
	/// onSubmitClick and postSubmitAction do, and spends 3 seconds, as Update counts them.
	/// </summary>
	static string play(bool inBest, Predicate<int> inWant = null, Predicate<int> inAvoid = null)
	{
		char[] board = new char[Board.mGridSize * Board.mGridSize];
		for (int i = 0; i < board.Length; i++)
		{
			bool tappable = Board.shouldDrawLetter(i) && Board.shouldConsiderClick(i) && (inAvoid == null || !inAvoid(i));
			board[i] = tappable ? char.ToLowerInvariant(Board.mCellData[i].mChar) : '#';
		}
		List<int> path = find(board, inBest);
		Assert.NotEmpty(path);
		bool[] wanted = new bool[board.Length];
		for (int i = 0; i < wanted.Length; i++)
		{
			wanted[i] = inWant != null && inWant(i);
		}
		if (Array.IndexOf(wanted, true) >= 0)
		{
			// A word that misses the wanted cells loses a cell, one away from them if it has one.
			List<int> tried = path;
			while (tried.Count > 0 && !tried.Exists(cell => wanted[cell]))
			{
				int away = tried.FindIndex(cell => !nextTo(cell, wanted));
				board[tried[Math.Max(away, 0)]] = '#';
				tried = find(board, inBest);
			}
			// With no word through them, a word next to them brings new letters in.
			if (tried.Count == 0)
			{
				return play(inBest, cell => nextTo(cell, wanted), inAvoid);
			}
			path = tried;
		}

		string word = tap(path.ToArray());
		Assert.True(CIDictionaryAPI.Instance().isWordLegal(word.ToLowerInvariant()));
		Assert.True(Board.updateCurrentScore() > 0);

		Board.processRules();
		Board.updateCurrentScore();
		Board.copyCurrentSelection();
		// processBlockerTiles takes the glaze off a glazed cell of the word.
		foreach (CISpecialCellData conversion in Board.mBlockerTileConversions)
		{
			if (conversion.mType == CICellType.eGlazedTile)
			{
				Board.mCellData[conversion.mPos].mGlazeType = CICellType.eNoTile;
			}
		}
		Board.processMoveTiles();
		// postTileConversionAction, again for each ingredient that reaches the bottom row.
		do
		{
			Board.addEmptyCellsDownFromWordToPathStack();
			Board.mPathStack.Sort((a, b) => a.mPos.CompareTo(b.mPos));
			Board.wordSubmitted();
			refill();
		}
		while (collectIngredients());
		// postUpdateScreenValues
		Board.mPathStack.Clear();
		Board.mSuperTileSelection.Clear();
		Board.mLastClickedCell = -1;
		Player.saveGame();
		Player.mDuration += 3;
		return word;
	}

	/// <summary>
	/// cellClickedAtIndex: each tapped cell joins the path after the one it is adjacent to.
	/// </summary>
	static string tap(params int[] inCells)
	{
		Board.mPathStack.Clear();
		foreach (int cell in inCells)
		{
			Assert.True(Board.mPathStack.Count == 0 || CIGameEngine.Instance().cellIsAdjacent(cell, Board.mPathStack[Board.mPathStack.Count - 1].mPos, Board.mGridSize));
			CICellData tapped = new CICellData();
			tapped.copyCell(Board.mCellData[cell]);
			tapped.mPos = cell;
			Board.mPathStack.Add(tapped);
			Board.mLastClickedCell = cell;
			Board.updateCurrentWord();
		}
		return Board.mCurrentWord;
	}

	/// <summary>
	/// showPostTileConversionAction without its diagonal pulls: the tiles above each cleared cell
	/// fall into it, and the top one is dealt anew; an ingredient queued by the rules comes in
	/// first, and on a tumble board the top cell is left vacant.
	/// </summary>
	static void refill()
	{
		foreach (CICellData cleared in Board.mPathStack)
		{
			int slot = cleared.mPos;
			for (int above = slot - Board.mGridSize; above >= 0 && (Board.isEmptyTile(above) || Board.shouldPassthroughCell(above)); above -= Board.mGridSize)
			{
				if (!Board.isEmptyTile(above))
				{
					Board.mCellData[slot].copyCell(Board.mCellData[above]);
					slot = above;
				}
			}
			Board.setRandValToCell(slot);
			Board.mCellData[slot].mMove = 0;
			Board.mCellData[slot].mType = CICellType.eNormalTile;
			if (Board.mGameMode == CIGameMode.eTumble)
			{
				Board.mCellData[slot].mType = CICellType.eTumbleVacantCell;
			}
			else if (Board.mSpecialTileConversions.Count > 0 && Board.isIngredientTile(Board.mSpecialTileConversions[0].mType))
			{
				Board.mCellData[slot].mType = Board.mSpecialTileConversions[0].mType;
				Board.mSpecialTileConversions.RemoveAt(0);
			}
		}
	}

	/// <summary>
	/// processIngredientClearing: the lowest tile of each column, if an ingredient, is collected.
	/// </summary>
	static bool collectIngredients()
	{
		Board.mPathStack.Clear();
		for (int column = 0; column < Board.mGridSize; column++)
		{
			int cell = Board.mGridSize * (Board.mGridSize - 1) + column;
			while (cell >= 0 && Board.isEmptyTile(cell))
			{
				cell -= Board.mGridSize;
			}
			if (cell >= 0 && Board.isIngredientTile(Board.mCellData[cell].mType))
			{
				CICellData ingredient = new CICellData();
				ingredient.copyCell(Board.mCellData[cell]);
				ingredient.mPos = cell;
				Board.mPathStack.Add(ingredient);
			}
		}
		if (Board.mPathStack.Count == 0)
		{
			return false;
		}
		Board.copyCurrentSelection();
		Board.processSuperCellClearingRules(true);
		return true;
	}

	/// <summary>
	/// Update's tumble step: a tile drops into the vacant cell that getVacantTumbleCell finds.
	/// </summary>
	static void dropTumbleTile()
	{
		Board.mFinalCellIndex = Board.getVacantTumbleCell();
		if (Board.mFinalCellIndex < Board.mGridSize * Board.mGridSize)
		{
			Board.generateTumbleCell(Board.mFinalCellIndex);
		}
	}

	/// <summary>
	/// Makes moves until hasLevelWon (after each word) or hasLevelLost (Update) ends the level.
	/// </summary>
	static LevelPlayStatus playOut(Action inMove)
	{
		do
		{
			inMove();
		}
		while (!Player.hasLevelWon() && !Player.hasLevelLost());
		Assert.True(Player.mGameOver);
		// levelComplete and levelFail drop the saved game.
		Player.deleteGame();
		return Player.mLevelPlayStatus;
	}

	/// <summary>
	/// A good player wins the level; a deal can still be too poor for its targets, so a lost game
	/// is dealt again, three times at most.
	/// </summary>
	static LevelPlayStatus playToWin(int inLevel, Action inMove)
	{
		LevelPlayStatus status = LevelPlayStatus.eInProgress;
		for (int deal = 0; deal < 3 && status != LevelPlayStatus.eCompleted; deal++)
		{
			start(inLevel);
			status = playOut(inMove);
		}
		return status;
	}

	/// <summary>
	/// The level's result as the next run reads it from levelProgress.json.
	/// </summary>
	static Dictionary<string, object> saved(int inLevel)
	{
		CIGamePlayer nextRun = (CIGamePlayer)Activator.CreateInstance(typeof(CIGamePlayer), true);
		return (Dictionary<string, object>)((Dictionary<string, object>)nextRun.mLevelProgress["levelprogress"])["level" + inLevel];
	}

	/// <summary>
	/// A won level keeps its stars, score and time, and the next level is the one to play.
	/// </summary>
	static void assertWonAndSaved(int inLevel)
	{
		Assert.Equal(LevelPlayStatus.eCompleted, Player.mLevelPlayStatus);
		Dictionary<string, object> result = saved(inLevel);
		Assert.InRange(Convert.ToInt32(result["Stars"]), 1, 3);
		Assert.Equal(Player.getStarForScore(Player.mTotalScore), Convert.ToInt32(result["Stars"]));
		Assert.Equal(Player.mTotalScore, Convert.ToInt32(result["Score"]));
		Assert.Equal(Player.mDuration, Convert.ToSingle(result["Time"]));
		Assert.Equal(-2, Board.getStarsForLevel(inLevel + 1));
	}

	/// <summary>
	/// A lost level is saved with no stars, and the level after it stays closed.
	/// </summary>
	static void assertLostAndSaved(int inLevel, LevelPlayStatus inStatus, LevelPlayStatus inReason)
	{
		Assert.Equal(inReason, inStatus);
		Assert.Equal(0, Convert.ToInt32(saved(inLevel)["Stars"]));
		Assert.Equal(-1, Board.getStarsForLevel(inLevel + 1));
	}

	static List<int> find(char[] inBoard, bool inBest)
	{
		return CIValidWordGenerator.Instance().generateValidWords(new string(inBoard), -1, inBest);
	}

	static bool nextTo(int inCell, bool[] inCells)
	{
		for (int cell = 0; cell < inCells.Length; cell++)
		{
			if (inCells[cell] && CIGameEngine.Instance().cellIsAdjacent(inCell, cell, Board.mGridSize))
			{
				return true;
			}
		}
		return false;
	}

	static bool isGreen(int inCell)
	{
		return Board.mCellData[inCell].mType == CICellType.eGreenTile;
	}

	static bool isUnderIngredient(int inCell)
	{
		return inCell >= Board.mGridSize && Board.isIngredientTile(Board.mCellData[inCell - Board.mGridSize].mType);
	}

	static string boardText()
	{
		return string.Join(" ", Board.mCellData.ConvertAll(cell => cell.mChar + "/" + cell.mType + "/" + cell.mGlazeType));
	}

	[Fact]
	public void MovesLevelIsWonWithGoodWordsAndLostOnMovesWithAFailureTipBeforeTheLoginTip()
	{
		Assert.Equal(LevelPlayStatus.eCompleted, playToWin(1, () => play(true)));
		Assert.Equal(10, Player.mMoveCount);
		assertWonAndSaved(1);

		start(1);
		assertLostAndSaved(1, playOut(() => play(false)), LevelPlayStatus.eOutOfMove);
		Assert.Equal(10, Player.mMoveCount);
		// The first attempt of a player not logged in gets a tip for the reason; the login tip
		// waits for login_tip_attempts.
		bool showLogin;
		string tip = Player.levelFailureTip(out showLogin);
		Assert.False(showLogin);
		Assert.Contains(tip, new[] { CILocalizationManager.Instance().Get("tip_moves_1"), CILocalizationManager.Instance().Get("tip_moves_2") });
	}

	/// <summary>
	/// Lines typed to the host, then a line it answers "No handler" to, up to which its output is
	/// read.
	/// </summary>
	static string[] type(System.Diagnostics.Process inHost, string inLines)
	{
		inHost.StandardInput.WriteLine(inLines + "\nTyped lines");
		List<string> output = new List<string>();
		for (string line = inHost.StandardOutput.ReadLine(); line != null && line != "No handler Typed lines"; line = inHost.StandardOutput.ReadLine())
		{
			output.Add(line);
		}
		return output.ToArray();
	}

	/// <summary>
	/// Level 1 from the README's start: the booster tip that opens after the first word is left open
	/// while a word that the finder finds on the board shown is tapped and sent on each move.
	/// </summary>
	[Fact]
	public void MovesRunOutUnderAnOpenBoosterTipAndThePreFailureDialogComesOnceItIsClosed()
	{
		string dataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zalretra-play-" + Guid.NewGuid().ToString("N"));
		using (System.Diagnostics.Process host = StartTests.Launch(dataPath))
		{
			string[] output = type(host, "wait 10\nPushNotificationAnimation closeNotificationAction\nwait 3\nCIMenuController singlePlayerAction\nwait 10\n"
				+ "tap tutorial22.0\ntap tutorial23.0\ntap tutorial24.0\ntap tutorial25.0\nwait 3\ntap tapAnyWhereToSkipTutorial");
			Assert.Contains(output, line => line.StartsWith("Flurry event: [Levels 001 to 015] VC Games Played "));
			for (int move = 0; move < 9; move++)
			{
				output = type(host, "show");
				// The tip opens after the first word once the tutorial is over.
				Assert.Equal(move > 0, output.Contains("Open: CIGameScreen, CIPowerupUsageHintController"));
				string board = string.Concat(output.Skip(Array.IndexOf(output, "Level 1") + 1).Take(7)).Replace(" ", "").Replace('.', '#').Replace('*', '#');
				List<int> path = find(board.ToLowerInvariant().ToCharArray(), false);
				type(host, string.Concat(path.Select(cell => "tap tile" + cell + ".0\n")) + "CIGameScreen onSubmitClick\nwait 3");
			}
			output = type(host, "show\nCIPowerupUsageHintController endTutorial\nwait 3\nshow");
			Assert.Contains(output, line => line.StartsWith("Score ") && line.Contains("Moves 0 "));
			Assert.Equal("Open: CILevelPreFailureController", output.Last(line => line.StartsWith("Open: ")));
			host.StandardInput.Close();
			host.WaitForExit();
		}
	}

	/// <summary>
	/// Timed level 3 in the game scene as the host builds it: the Shuffle introduction pauses the
	/// game behind its blurred screen, and once it is closed the game, and so its clock, runs again.
	/// </summary>
	[Fact]
	public void TheClockRunsAgainOnceTheBlurredShuffleTipIsClosed()
	{
		PlayerPrefs.SetInt("weatherAlertShowed", 1);
		PlayerPrefs.SetInt("enableRemoteNotification", 1);
		// Only the Shuffle introduction is left to show, whatever boosters earlier tests unlocked.
		for (int id = 101; id <= 107; id++)
		{
			PlayerPrefs.SetInt("shownHintFor" + id, id == 102 ? 0 : 1);
		}
		Player.mIsLaunchImageLoaded = false;
		try
		{
			Scenes.Start(Application.persistentDataPath);
			Engine.Run(10);
			start(3);
			CIGameScreen game = UICamera.mainCamera.GetComponent<CIGameScreen>();
			game.levelBegin();
			Engine.Run(15);
			// The level's first lesson waits for a tap.
			CITutorialController.Instance().tapAnyWhereToSkipTutorial();
			Engine.Run(1);
			CIPowerupUsageHintController tip = CIPowerupUsageHintController.Instance();
			Assert.True(tip.showShuffleTutorial());
			Engine.Run(3);
			Assert.True(Player.mGamePaused);
			tip.endTutorial();
			Engine.Run(3);
			// Update runs the clock only while the game is not paused.
			Assert.False(Player.mGamePaused);
		}
		finally
		{
			Engine.Reset();
			Scenes.Stop();
			// The next launch in this process starts as a fresh one does.
			Player.mIsLaunchImageLoaded = false;
		}
	}

	[Fact]
	public void GreenTileLevelIsWonByItsTilesAndLostWithoutThem()
	{
		Assert.Equal(LevelPlayStatus.eCompleted, playToWin(2, () => play(true, Player.canPassTargetTileCheck() ? null : (Predicate<int>)isGreen)));
		Assert.True(Player.canPassTargetTileCheck());
		assertWonAndSaved(2);

		start(2);
		assertLostAndSaved(2, playOut(() => play(false, null, isGreen)), LevelPlayStatus.eNotClearedGoal);
	}

	[Fact]
	public void TimedLevelIsWonInTimeAndLostWhenTimeRunsOut()
	{
		Assert.Equal(LevelPlayStatus.eCompleted, playToWin(3, () => play(true)));
		Assert.True(Player.mDuration <= 90);
		assertWonAndSaved(3);

		start(3);
		assertLostAndSaved(3, playOut(() => { play(false); Player.mDuration += 30; }), LevelPlayStatus.eTimeOver);
	}

	[Fact]
	public void TumbleLevelIsWonWhileTilesFallAndLostWhenTheyFillTheBoard()
	{
		// Tiles fall back as fast as the words take them.
		Assert.Equal(LevelPlayStatus.eCompleted, playToWin(4, () =>
		{
			foreach (char letter in play(true))
			{
				dropTumbleTile();
			}
		}));
		assertWonAndSaved(4);

		start(4);
		LevelPlayStatus status = playOut(dropTumbleTile);
		Assert.Equal(0, Board.getTopTumbleCellsCount());
		assertLostAndSaved(4, status, LevelPlayStatus.eBoardFillup);
	}

	[Fact]
	public void GlazedLevelIsWonByClearingTheGlazeAndLostWithGlazeLeft()
	{
		Assert.Equal(LevelPlayStatus.eCompleted, playToWin(5, () => play(true, Board.numberOfGlazes() > 0 ? (Predicate<int>)Board.hasGlazeForCell : null)));
		Assert.True(Player.mIsGlazeLevel);
		Assert.Equal(0, Board.numberOfGlazes());
		assertWonAndSaved(5);

		start(5);
		assertLostAndSaved(5, playOut(() => play(false, null, Board.hasGlazeForCell)), LevelPlayStatus.eNotClearedGlaze);
	}

	[Fact]
	public void IngredientLevelIsWonByBringingThemDownAndLostWithThemLeftUp()
	{
		Assert.Equal(LevelPlayStatus.eCompleted, playToWin(6, () => play(true, Player.canPassTargetTileCheck() ? null : (Predicate<int>)isUnderIngredient)));
		Assert.True(Player.canPassTargetTileCheck());
		assertWonAndSaved(6);

		// Words in the top rows never bring an ingredient down to the bottom row.
		start(6);
		assertLostAndSaved(6, playOut(() => play(false, null, cell => cell >= 4 * Board.mGridSize)), LevelPlayStatus.eNotClearedGoal);
		Assert.Equal(0, Player.mTargetTiles1);
	}

	[Fact]
	public void HalfFinishedGameResumesToTheSameBoardMovesAndScore()
	{
		start(5);
		play(true, Board.hasGlazeForCell);
		play(true);
		Assert.True(Player.hasHalfCompleteGame());
		string board = boardText();
		int moves = Player.mMoveCount;
		int score = Player.mTotalScore;

		// The next run deals another board, then CIGameScreen.resumeGame restores the saved one.
		Player.mCurrentLevel = 1;
		Board.initLevel();
		Player.loadGame();
		Player.mCurrentLevel = Convert.ToInt16(Player.mCurrentGame["mCurrentLevel"]);
		Board.initLevel();
		Player.resumeGame();

		Assert.Equal(5, Player.mCurrentLevel);
		Assert.Equal(board, boardText());
		Assert.Equal(moves, Player.mMoveCount);
		Assert.Equal(score, Player.mTotalScore);
		Assert.True(Player.mIsGlazeLevel);
	}

	[Fact]
	public void WildcardLevelDealsAWildcardAndAWordThroughItIsAccepted()
	{
		start(9);
		int wild = Board.mCellData.FindIndex(cell => cell.mType == CICellType.eWildCardTile);
		Assert.Equal('*', Board.mCellData[wild].mChar);
		// The two cells after it spell the end of a word of three.
		Board.mCellData[wild + 1].mChar = 'A';
		Board.mCellData[wild + 2].mChar = 'T';
		string word = tap(wild, wild + 1, wild + 2);
		Assert.Equal("*AT", word);
		// onSubmitClick takes the word, and its label shows the word that the wildcard made.
		Assert.True(CIDictionaryAPI.Instance().isWordLegal(word.ToLowerInvariant()));
		Assert.Matches("^[a-z]at$", CIDictionaryAPI.Instance().mLastValidWord);
		Board.processRules();
		Assert.True(Board.updateCurrentScore() > 0);
	}

	[Fact]
	public void SuperTileLevelDealsASuperTileForAWordThroughAGreenAndAGoldTile()
	{
		start(12);
		int green = Board.mCellData.FindIndex(cell => cell.mType == CICellType.eGreenTile);
		Assert.Equal(CICellType.eGoldTile, Board.mCellData[green + 1].mType);
		Board.mCellData[green].mChar = 'C';
		Board.mCellData[green + 1].mChar = 'A';
		Board.mCellData[green + 2].mChar = 'T';
		Assert.True(CIDictionaryAPI.Instance().isWordLegal(tap(green, green + 1, green + 2).ToLowerInvariant()));
		Board.processRules();
		Assert.Contains(Board.mSpecialTileConversions, conversion => conversion.mType == CICellType.eSuperTile);
	}

	static Dictionary<string, object> tile(int inType, int inCount)
	{
		return new Dictionary<string, object> { { "type", (long)inType }, { "count", (long)inCount } };
	}

	[Fact]
	public void IngredientOfTheSecondTargetComesWhileItsOwnCountIsNotMet()
	{
		// Level 6 with a second target: one ingredient of the first kind and three of the second,
		// one of the second kind scheduled after each word.
		Dictionary<string, object> level = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_6"];
		object targets = level["target_tiles"];
		object schedule = level["words_for_ingredient"];
		try
		{
			level["target_tiles"] = new List<object> { tile(18, 1), tile(19, 3) };
			level["words_for_ingredient"] = new List<object>(Enumerable.Repeat<object>(tile(19, 1), 6));
			start(6);
			// One of the first kind collected and two more on the board; two of the second collected.
			Player.mTargetTiles1 = 1;
			Player.mTargetTiles2 = 2;
			Predicate<CICellData> ingredient = cell => Board.isIngredientTile(cell.mType);
			int before = Board.mCellData.FindAll(ingredient).Count;
			play(false, null, cell => cell >= 4 * Board.mGridSize);
			Assert.Equal(before + 1, Board.mCellData.FindAll(ingredient).Count);
		}
		finally
		{
			level["target_tiles"] = targets;
			level["words_for_ingredient"] = schedule;
		}
	}

	[Fact]
	public void TumbleTileOnAnInvertedBoardRisesOnlyIntoACellItCanReach()
	{
		start(4);
		foreach (CICellData cell in Board.mCellData)
		{
			cell.mType = CICellType.eNormalTile;
		}
		// Tiles rise from the bottom edge: 35 is open to it through 42, while 8 is reached only
		// through 14, whose way down is closed.
		foreach (int cell in new[] { 8, 14, 35, 42 })
		{
			Board.mCellData[cell].mType = CICellType.eTumbleVacantCell;
		}
		Board.mCurrentOrientation = DeviceOrientation.PortraitUpsideDown;
		dropTumbleTile();
		Board.mCurrentOrientation = DeviceOrientation.Portrait;
		Assert.Equal(35, Board.mFinalCellIndex);
	}

	[Fact]
	public void TumbleLevelOutOfMovesWithATileJustInTheLastCellIsLostOnMoves()
	{
		start(4);
		// A word down the last column left it vacant, and the next tile falls to its bottom cell.
		for (int cell = 4 * Board.mGridSize - 1; cell < Board.mGridSize * Board.mGridSize; cell += Board.mGridSize)
		{
			Board.mCellData[cell].mType = CICellType.eTumbleVacantCell;
		}
		dropTumbleTile();
		Assert.Equal(Board.mGridSize * Board.mGridSize - 1, Board.mFinalCellIndex);
		// All 20 moves are used, with no score.
		Player.mMoveCount = 20;
		Assert.True(Player.hasLevelLost());
		Assert.Equal(LevelPlayStatus.eOutOfMove, Player.mLevelPlayStatus);
		Assert.Equal(CILocalizationManager.Instance().Get("out_moves"), Player.levelFailReason());
	}

	[Fact]
	public void CrownOfTheLastLevelIsKeptInTheProgressFile()
	{
		int last = CIGameEngine.Instance().getMaxLevel();
		Player.mLevelProgress["levelprogress"] = new Dictionary<string, object>();
		Player.unlockLevelsFromTo(1, last);
		// The level map stores the crowns the server gives.
		Player.setCrownedLevels(new[] { 1, last });
		Player.storeCrownLevelsToFile();

		CIGamePlayer nextRun = (CIGamePlayer)Activator.CreateInstance(typeof(CIGamePlayer), true);
		Assert.True(nextRun.isLevelExistInCrownList(1));
		Assert.True(nextRun.isLevelExistInCrownList(last));
		Assert.False(nextRun.isLevelExistInCrownList(2));
	}
}

/// <summary>
/// A word through a super tile, played on the game screen as the host builds it: its rows clear
/// one after the other while the praise text comes and goes.
/// </summary>
public class SuperTileWordTests
{
	static SuperTileWordTests()
	{
		TestGame.Load();
	}

	/// <summary>
	/// The player taps on at a player's pace while the rows clear: no tap is taken before the move
	/// is done, and the board is refilled with no fault.
	/// </summary>
	[Fact]
	public void TapsDuringTheRowClearWaitForTheMoveToEnd()
	{
		try
		{
			CIGameScreen game = TestGame.BeginLevel(7);
			int faults = Engine.ExceptionCount;
			// P-L-A across row 1, N-E-T across row 2, the L a super tile; a gold tile in row 1 and a
			// green one in row 2 score bonuses while their rows clear.
			CIGameManager board = CIGameManager.Instance();
			int[] path = { 7, 8, 9, 16, 17, 18 };
			for (int i = 0; i < path.Length; i++)
			{
				board.mCellData[path[i]].mChar = "PLANET"[i];
				board.mCellData[path[i]].mType = i == 1 ? CICellType.eSuperTile : CICellType.eNormalTile;
			}
			board.mCellData[12].mType = CICellType.eGoldTile;
			board.mCellData[20].mType = CICellType.eGreenTile;
			game.refreshAllCells();
			foreach (int cell in path)
			{
				Assert.True(Scenes.Tap("tile" + cell + ".0"));
			}
			Assert.Equal("PLANET", board.mCurrentWord);
			game.onSubmitClick();
			for (int tap = 0; tap < 12; tap++)
			{
				Engine.Run(0.5f);
				Scenes.Tap("tile45.0");
			}
			Assert.Equal(faults, Engine.ExceptionCount);
			Assert.Equal(1, CIGamePlayer.Instance().mMoveCount);
			Assert.All(board.mCellData, cell => Assert.True(char.IsLetter(cell.mChar) || cell.mChar == '*'));
		}
		finally
		{
			Engine.Reset();
			Scenes.Stop();
		}
	}
}

/// <summary>
/// The board turned upside down on the game screen as the host builds it: letters fall toward the
/// top edge.
/// </summary>
public class InvertedBoardTests
{
	static InvertedBoardTests()
	{
		TestGame.Load();
	}

	/// <summary>
	/// A hole right below an empty cell is passed as on an upright board: the letter comes from
	/// beyond the hole, its bottom-left neighbour, not from beside the empty cell.
	/// </summary>
	[Fact]
	public void LetterReachesAnEmptyCellAroundAHoleFromBeyondIt()
	{
		try
		{
			TestGame.BeginLevel(7);
			PlayerPrefs.SetInt("enableInverteBoard", 1);
			CIGameManager board = CIGameManager.Instance();
			for (int i = 0; i < board.mCellData.Count; i++)
			{
				board.mCellData[i].mType = CICellType.eNormalTile;
				board.mCellData[i].mChar = (char)('A' + i % 26);
			}
			board.mCellData[17].mType = CICellType.eTumbleVacantCell;
			board.mCellData[24].mType = CICellType.eNoTile;
			char beyond = board.mCellData[CIGameEngine.Instance().getBottomLeft(24, board.mGridSize)].mChar;
			int faults = Engine.ExceptionCount;

			Engine.Turn(DeviceOrientation.PortraitUpsideDown);
			Engine.Run(2);
			Assert.Equal(beyond, board.mCellData[17].mChar);
			Assert.Equal(faults, Engine.ExceptionCount);
		}
		finally
		{
			Engine.Turn(DeviceOrientation.Portrait);
			PlayerPrefs.DeleteKey("enableInverteBoard");
			Engine.Reset();
			Scenes.Stop();
		}
	}
}

/// <summary>
/// The dialogs of the game screen as the host builds it.
/// </summary>
public class GameScreenDialogTests
{
	static GameScreenDialogTests()
	{
		TestGame.Load();
	}

	/// <summary>
	/// A tip for a booster picked at random shows that booster's description.
	/// </summary>
	[Fact]
	public void TestTipShowsTheDescriptionOfABooster()
	{
		for (int id = 101; id <= 107; id++)
		{
			PlayerPrefs.SetInt("shownHintFor" + id, 1);
		}
		try
		{
			TestGame.BeginLevel(3);
			CIPowerupUsageHintController tip = CIPowerupUsageHintController.Instance();
			tip.showTestTutorial();
			Engine.Run(1);
			Assert.InRange((int)tip.mTutorialState, 101, 106);
			Assert.NotEmpty(tip.mTutorialDescription.GetComponent<UILabel>().text);
			tip.endTutorial();
		}
		finally
		{
			Engine.Reset();
			Scenes.Stop();
		}
	}

	/// <summary>
	/// The like-us prompt that a signed-in player gets after a won level shows its bonus line.
	/// </summary>
	[Fact]
	public void LikeUsPromptShowsItsBonusLine()
	{
		try
		{
			CILevelCompleteController complete = TestGame.BeginLevel(1).mLevelComplete.GetComponent<CILevelCompleteController>();
			typeof(CILevelCompleteController).GetMethod("showLikeUs", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(complete, null);
			Engine.Run(2);
			LikeUsAnimation likeUs = UnityEngine.Object.FindObjectOfType<LikeUsAnimation>();
			Assert.NotEmpty(likeUs.bonusLabelObject.GetComponent<UILabel>().text);
		}
		finally
		{
			Engine.Reset();
			Scenes.Stop();
		}
	}
}
