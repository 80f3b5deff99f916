using System;
using System.Collections.Generic;
using Zalretra.Constants;
using Zalretra.GameEngine;
using Zalretra.GameManager;

namespace Zalretra.DictionaryAPI
{
	/// <summary>
	/// Finds a word on the board: Instance for the finder booster (CIGameScreen) and Instance2 for
	/// the simple hint (CIHintFinderController), each called on its own worker thread. A search
	/// keeps its state in a CIWordSearch of its own and only reads the word list, so both can run
	/// at once.
	/// </summary>
	public class CIValidWordGenerator
	{
		private static readonly CIValidWordGenerator instance = new CIValidWordGenerator();
		private static readonly CIValidWordGenerator instance2 = new CIValidWordGenerator();

		private CIValidWordGenerator()
		{
		}

		public static CIValidWordGenerator Instance()
		{
			return instance;
		}

		public static CIValidWordGenerator Instance2()
		{
			return instance2;
		}

		/// <summary>
		/// inBoard has one lower-case letter per cell, row-major, and '#' for a cell with no
		/// letter; a 'q' cell reads "qu", as in CIGameManager.updateCurrentWord. inMinLength is the
		/// fewest letters the word may have: the finder asks for 7 when at most 2 moves are left,
		/// the hint for 4, and -1 (anything under 3) means 3, the shortest word the finder checks.
		/// A path steps only to cells that cellIsAdjacent allows after the last tap, and holds at
		/// most MAX_WORD_LEN cells, as a tapped path does. With inHighestScoring the best word by
		/// CIGameManager.updateCurrentScore's letter values is returned, else the first found.
		/// Returns the cells in tap order, or an empty list when there is no such word.
		/// </summary>
		public List<int> generateValidWords(string inBoard, int inMinLength, bool inHighestScoring)
		{
			CIWordSearch search = new CIWordSearch();
			search.mBoard = inBoard;
			search.mMinLength = Math.Max(inMinLength, 3);
			search.mHighestScoring = inHighestScoring;
			search.mUsed = new bool[inBoard.Length];
			search.mScores = new int[inBoard.Length];
			search.mNeighbours = new List<int>[inBoard.Length];

			int gridSize = (int)Math.Round(Math.Sqrt(inBoard.Length));
			for (int cell = 0; cell < inBoard.Length; cell++)
			{
				search.mNeighbours[cell] = new List<int>();
				for (int next = 0; next < inBoard.Length; next++)
				{
					if (inBoard[next] != '#' && next != cell && CIGameEngine.Instance().cellIsAdjacent(next, cell, gridSize))
					{
						search.mNeighbours[cell].Add(next);
					}
				}
				// Each letter is worth its dot group + 1. The base value is the same for every
				// word, and tile multipliers are left out, as the board string shows no tile types.
				if (inHighestScoring && inBoard[cell] != '#')
				{
					search.mScores[cell] = CIGameManager.Instance().mapCharToScore(char.ToUpperInvariant(inBoard[cell])) + 1;
				}
			}

			for (int cell = 0; cell < inBoard.Length; cell++)
			{
				if (inBoard[cell] != '#' && search.visit(cell, string.Empty, 0))
				{
					break;
				}
			}
			return search.mBestPath;
		}

		private class CIWordSearch
		{
			public string mBoard;
			public int mMinLength;
			public bool mHighestScoring;
			public bool[] mUsed;
			public int[] mScores;
			public List<int>[] mNeighbours;
			public List<int> mPath = new List<int>();
			public List<int> mBestPath = new List<int>();
			public int mBestScore = -1;

			/// <summary>
			/// Adds inCell to the path and goes on while the word is the start of some word.
			/// Returns true once a word is taken and the search should stop.
			/// </summary>
			public bool visit(int inCell, string inWord, int inScore)
			{
				string word = inWord + mBoard[inCell];
				if (mBoard[inCell] == 'q')
				{
					word += 'u';
				}
				if (!CIDictionaryAPI.Instance().hasPrefix(word))
				{
					return false;
				}

				int score = inScore + mScores[inCell];
				mPath.Add(inCell);
				mUsed[inCell] = true;
				bool done = false;
				if (word.Length >= mMinLength && score > mBestScore && CIDictionaryAPI.Instance().containsWord(word))
				{
					mBestPath = new List<int>(mPath);
					mBestScore = score;
					done = !mHighestScoring;
				}
				for (int i = 0; !done && mPath.Count < CIConstants.MAX_WORD_LEN && i < mNeighbours[inCell].Count; i++)
				{
					int next = mNeighbours[inCell][i];
					if (!mUsed[next])
					{
						done = visit(next, word, score);
					}
				}
				mUsed[inCell] = false;
				mPath.RemoveAt(mPath.Count - 1);
				return done;
			}
		}
	}
}
