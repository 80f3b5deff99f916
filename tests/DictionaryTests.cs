using System.Collections.Generic;
using Xunit;
using Zalretra.DictionaryAPI;
using Zalretra.GameEngine;
using Zalretra.GameManager;
using Zalretra.GamePlayer;

/// <summary>
/// The word list that CIGamePlayer loads, checked on the board that CIGameManager deals for
/// level 1, and the word finder on that board.
/// </summary>
public class DictionaryTests
{
	static DictionaryTests()
	{
		TestGame.Load();
		CIGamePlayer.Instance().mCurrentLevel = 1;
		CIGameManager.Instance().initLevel();
	}

	/// <summary>
	/// Taps inCells as the finder does, with letters put on the dealt board, and returns the word.
	/// </summary>
	static string tap(string inLetters, params int[] inCells)
	{
		CIGameManager manager = CIGameManager.Instance();
		manager.mPathStack.Clear();
		for (int i = 0; i < inCells.Length; i++)
		{
			if (inLetters != null)
			{
				manager.mCellData[inCells[i]].mChar = inLetters[i];
			}
			CICellData cell = new CICellData();
			cell.copyCell(manager.mCellData[inCells[i]]);
			cell.mPos = inCells[i];
			manager.mPathStack.Add(cell);
		}
		return manager.updateCurrentWord().ToLowerInvariant();
	}

	[Fact]
	public void LegalWordIsAcceptedAndNonWordRefused()
	{
		// A 'Q' tile reads "QU".
		Assert.True(CIDictionaryAPI.Instance().isWordLegal(tap("QIT", 0, 1, 2)));
		Assert.False(CIDictionaryAPI.Instance().isWordLegal(tap("QIX", 0, 1, 2)));
	}

	[Fact]
	public void WildcardResolvesToTheWordShown()
	{
		Assert.True(CIDictionaryAPI.Instance().isWordLegal(tap("C*T", 0, 1, 2)));
		Assert.Equal("cat", CIDictionaryAPI.Instance().mLastValidWord);
		Assert.False(CIDictionaryAPI.Instance().isWordLegal(tap("X*Q", 0, 1, 2)));
	}

	[Fact]
	public void FinderWordRunsAlongAdjacentCellsAndIsLegal()
	{
		CIGameManager.Instance().initLevel();
		CIGameManager manager = CIGameManager.Instance();
		// The board as the finder builds it.
		string board = string.Empty;
		for (int index = 0; index < manager.mGridSize * manager.mGridSize; index++)
		{
			board += manager.shouldDrawLetter(index) ? manager.mCellData[index].mChar : '#';
		}

		List<int> path = CIValidWordGenerator.Instance().generateValidWords(board.ToLowerInvariant(), -1, false);

		Assert.NotEmpty(path);
		for (int i = 1; i < path.Count; i++)
		{
			Assert.True(CIGameEngine.Instance().cellIsAdjacent(path[i], path[i - 1], manager.mGridSize));
		}
		Assert.True(CIDictionaryAPI.Instance().isWordLegal(tap(null, path.ToArray())));
	}

	[Fact]
	public void MinimumLengthAndHighestScoringChooseTheWord()
	{
		string board = "cats" + new string('#', 45);
		Assert.Equal(new List<int> { 0, 1, 2 }, CIValidWordGenerator.Instance2().generateValidWords(board, -1, false));
		Assert.Equal(new List<int> { 0, 1, 2, 3 }, CIValidWordGenerator.Instance2().generateValidWords(board, 4, false));
		Assert.Equal(new List<int> { 0, 1, 2, 3 }, CIValidWordGenerator.Instance2().generateValidWords(board, -1, true));
		Assert.Empty(CIValidWordGenerator.Instance2().generateValidWords(board, 7, false));
	}
}
