/*
 * Defines the board's data types: enums for cell kinds, game mode, clearing style and cell
 * relations; a mutable per-cell record; a smaller record for special cells; and per-kind word
 * counters. The two cell records use CIConstants.INV_CELL as their unset marker, and CIWordHistory
 * can be reset in place and reused.
 */
using Zalretra.Constants;
using UnityEngine;

namespace Zalretra.GameEngine
{
	public enum CICellType
	{
		/// <summary>
		/// Only the first three members have explicit values; the rest count up from 3, so
		/// eGoldTile is 3 and eMovedTile is 26. Inserting a member mid-list renumbers every later
		/// one.
		/// </summary>
		eNullType = 0, eNormalTile = 1, eGreenTile = 2, eGoldTile, eSuperTile, eWildCardTile, eTimedTile, eBasicBlockerTile, eCrudeBlockerTile, eMutantTile, eNoTile,
		eTumbleVacantCell, eCrude2BlockerCell, eGlazedTile, eDoubleGlazedTile, ePinnedTile, eCrude3BlockerCell, eEmptyTile, eIngredient1Tile, eIngredient2Tile, eIngredient3Tile,
		eHiddenBlocker, eCrude4BlockerCell, eShutteredClickTile, eShutteredNonClickTile, eCyclerTile, eMovedTile
	}
	/// <summary>
	/// eTimed starts at 1, so eTumble is 2, and an unset CIGameMode field holds 0, which no member
	/// names.
	/// </summary>
	public enum CIGameMode { eTimed = 1, eTumble }
	public enum CIClearBoardType { eClearNone, eClearRows, eClearRowsAndColumn, eClearBottom2Rows }
	public enum CIRelation { NOT_RELATED, TOP, BOTTOM, TOP_LEFT, TOP_RIGHT, BOTTOM_LEFT, BOTTOM_RIGHT }

	public class CICellData
	{
		public	char 		mChar	 	= '#';
		public	CICellType	mType	 	= CICellType.eNormalTile;
		public	CICellType	mGlazeType	= CICellType.eNormalTile;
		public	int			mPos		= CIConstants.INV_CELL;
		public	double			mTime		= CIConstants.INV_CELL;
		public	int			mMove		= CIConstants.INV_CELL;
		public	Vector3		mTransformPos = new Vector3(0, 0, 0);

		public CICellData()
		{
			mChar	= '#';
			mType	= CICellType.eNormalTile;
			mPos	= CIConstants.INV_CELL;
			mTime	= CIConstants.INV_CELL;
			mMove	= CIConstants.INV_CELL;
		}

		/// <summary>
		/// Copies only mChar, mType, mTime and mMove; mPos, mGlazeType and mTransformPos keep this
		/// cell's own values.
		/// </summary>
		public void copyCell(CICellData inData) 
			{
				mChar	= inData.mChar;
				mType	= inData.mType;
				mTime= inData.mTime;
				mMove	= inData.mMove;
					
			}
	}
	public class CISpecialCellData
	{
		public	CICellType	mType	 	= CICellType.eNormalTile;
		public	int			mPos		= CIConstants.INV_CELL;
		public CISpecialCellData()
		{
			mType	= CICellType.eNormalTile;
			mPos	= CIConstants.INV_CELL;
		}
		
	}
	public class CIWordHistory
	{
		public short mGreenTileWords,mGoldTileWords,mCachedGreenTileWords, mCachedGoldTileWords,mSuperTileWords,mTimedTileWords,mWildTileWords,mIngredientTileWords;
		public CIWordHistory()
		{
			mGreenTileWords		= 0;
			mGoldTileWords		= 0;
			mCachedGreenTileWords= 0;
			mCachedGoldTileWords	= 0;
			mSuperTileWords		= 0;
			mTimedTileWords		= 0;
			mWildTileWords		= 0;
			mIngredientTileWords = 0;
		}
		
		/// <summary>
		/// Sets all eight counters to 0, the same state the constructor gives, so one instance can
		/// be reused across rounds.
		/// </summary>
		public void resetWordHistory()
		{
			mGreenTileWords		= 0;
			mGoldTileWords		= 0;
			mCachedGreenTileWords= 0;
			mCachedGoldTileWords	= 0;
			mSuperTileWords		= 0;
			mTimedTileWords		= 0;
			mIngredientTileWords = 0;
            mWildTileWords       = 0;
		}
	}
}
