/*
 * Searches the current grid for hint words on a background thread and publishes the resulting word
 * indices for the main thread to poll. findASimpleHint stops any earlier search and starts a new
 * one. The worker and stopEarlierThread share mFinderLock, so only the latest thread can replace
 * mFinderWordIndex and set the completion flag. isFoundASimpleHint reports true once a non-empty
 * result is published.
 */
using UnityEngine;
using System.Threading;
using Zalretra.GameManager;
using Zalretra.GameEngine;
using Zalretra.GamePlayer;
using Zalretra.DictionaryAPI;
using System.Collections.Generic;
public class CIHintFinderController : System.IDisposable
{
	public List<int>	mFinderWordIndex;
	Thread				mFinderThread;
	bool				mFinderActionComplete;
	private readonly object mFinderLock = new object();
	private static CIHintFinderController instance;
	
	private CIHintFinderController()
	{
		mFinderWordIndex = new List<int> ();
	}
	
	public static CIHintFinderController Instance ()
	{
		if (instance == null)
		{
			instance = new CIHintFinderController();
		}
		return instance;
	}
	
	#region IDisposable implementation
	public void Dispose ()
	{
		stopEarlierThread ();
	}
	#endregion
	
	void finderActionThread()
	{
		// The grid is flattened in index order into one string, with '#' for cells that draw no
		// letter, so a 7×7 grid gives 49 characters.
		string str = string.Empty;
		for (int i = 0; i < (CIGameManager.Instance().mGridSize * CIGameManager.Instance().mGridSize); ++i)
		{
			if(!CIGameManager.Instance().shouldDrawLetter(i))
			{
				str += "#";
			}
			else
			{
				str += CIGameManager.Instance().mCellData[i].mChar.ToString(); 
			}
		}
		// Find best possible word
		int maxCharLength = 10;
		// A missing or unconvertible relevant_hint_level setting leaves the default of 10. Levels
		// up to that value ask for the highest-scoring find.
		try {
			maxCharLength = System.Convert.ToInt32(CIGameEngine.Instance().mGameSettings["relevant_hint_level"]);
		} catch {
		}
		bool isHighestScoringFind = CIGamePlayer.Instance().mCurrentLevel <= maxCharLength;

		List<int> indexList = CIValidWordGenerator.Instance2().generateValidWords(str.ToLowerInvariant(), 4, isHighestScoringFind);
		lock (mFinderLock)
		{
			// A search that has since been replaced or stopped publishes nothing.
			if (Thread.CurrentThread != mFinderThread)
				return;
			if (indexList != null)
				mFinderWordIndex = indexList;
			
			mFinderActionComplete = true;
		}
	}
	
	public void stopEarlierThread()
	{
		lock (mFinderLock)
		{
			if (mFinderThread != null)
			{
				// Clearing mFinderThread under the lock makes the old worker fail its identity
				// check, so its late result is dropped.
				mFinderThread.Interrupt();
				mFinderThread = null;
			}
			mFinderWordIndex.Clear();
			mFinderActionComplete = false;
		}
	}
	
	public bool isFoundASimpleHint()
	{
		return mFinderActionComplete && mFinderWordIndex.Count > 0;
	}
	
	public void findASimpleHint()
	{
		stopEarlierThread();
		mFinderThread = new Thread(finderActionThread);					
		mFinderThread.Start();
	}
	
}
