/*
 * Runs the level-map screen. It lays out the level cells of the current zodiac section from
 * configuration, paywall and progress data, moves the player's picture from the completed level to
 * the next one, and routes taps into levels, paywalls, the store, messages and bonus dialogs.
 * showLevelMap is the main entry point: it picks the zodiac through setZodiacFromCurrentLevel and
 * loadCurrentZodiac, which can swap the whole map prefab and rebind the grid references, and then
 * either scrolls and runs levelMoveAnim or plays the join animation. State is shared through
 * CIGamePlayer values such as mShowNextLevelAnim, mCurrentLevel and the animating flag, which most
 * tap handlers check, and through mCurrentZodiacSignInfo and LevelNumbers, which the index and
 * level lookups read. Dialogs follow one pattern: request a blurred background with a callback,
 * deactivate this object in that callback, and restore the map from visibility events or alert
 * close handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zalretra;
using Zalretra.GameManager;
using Zalretra.GamePlayer;
using Zalretra.GameEngine;
using Zalretra.Utilities;
using Zalretra.LocalizationManager;
using ResolutionSwitchController = Zalretra.ResolutionSwitchController;
using System;

public class CILevelMapController : MonoBehaviour {

	/// <summary>
	/// Keys of the small dictionaries kept in mFriendsDetail: kId holds a player id and kScore
	/// holds the level that player has reached.
	/// </summary>
	private const string kId    = "id";
    private const string kScore = "score";
    public  AudioClip mClickSound;
	public  AudioClip mDialogSound;
	public 	AudioClip mAlertSound;
	public 	AudioClip mUnlockSound;
	public 	AudioClip mTriviaSound;
	/// <summary>
	/// ChangeZodiacPrefab reassigns mLevelMapGrid, mLevelJoins, mNextZodiac, the two anchors and
	/// the sticky holder each time a zodiac prefab loads. Values set in the inspector hold only
	/// until the first zodiac switch.
	/// </summary>
	public 	GameObject mLevelMapGrid;
	public	UIPanel    mLevelMapGridPanel;
	public  GameObject mMenuPanel;
	public	GameObject mCellPrefab;
    public  GameObject mGameScreen;
	public	GameObject mLifeTime;
    public  GameObject mCombopackObject;
    public  GameObject mTopPanel;
    public  UIScrollBar mScrollBar;
    public  GameObject mAddLifeButtonObject;
    public  GameObject mQuestObject;
	public	GameObject mUnlockMoreLevelObject;
	public	GameObject mMyMessagesObject;
	public  GameObject mInviteButton;
	public  GameObject mFBLoginButton;
	public	GameObject mMyMessagesButton;

	public  GameObject mMyMessagesTag1;
	public  GameObject mMyMessagesTag2;
	public  GameObject mMyMessagesTag3;

	public  GameObject mBoltsTag1;
	public  GameObject mBoltsTag2;
	public  GameObject mBoltsTag3;

	public	UILabel    mMyMessagesLabel;
    public  GiftMovesController mGiftMovesController;
	public	ActivityIndicator	m_activityIndicator;
	public	GameObject			m_eventBlocker;
    public  CILifeUpdater mLifeUpdater;
	public  GameObject mFBSynch;
	/// <summary>
	/// Holds one join sprite per grid cell, addressed by the same index. Alpha 1.0 draws a lit path
	/// segment and 0.07 a dim one. Loops over the grid children index into this object directly, so
	/// it needs at least as many children as mLevelMapGrid.
	/// </summary>
	public  GameObject mLevelJoins;
	public	GameObject mTropiesObject;
    public  UIAtlas    BakgroundReferenceAtlas;
    public  GameObject mGameScreenBackground;
    public  GameObject mVirtualBackground;
    public 	GameObject mBottomPanel;
    public  UIRootAdjustment	mAdjustment;
	/// <summary>
	/// Help count read from the server in GetMessageCountHandler. unlockMoreLevelsAction adds it to
	/// the paywall's friend count to choose between the ask-friends view and the unlock dialog.
	/// UpdateMessageButton resets it to 0 before each request.
	/// </summary>
	private int		   mPayWallHelpCount = 0;
	
    public GameObject mLevelMapHolder;
	public CILevelZodiacsView mLevelZodiacView;
	/// <summary>
	/// Icon for the following zodiac at the end of the map. ChangeZodiacPrefab rebinds it, and
	/// refreshLevels gives it its lock sprite, unlock sprite and click handlers while it handles
	/// the last cell.
	/// </summary>
	private GameObject		  mNextZodiac;
	/// <summary>
	/// Name of the zodiac whose prefab is loaded. loadCurrentZodiac compares it with the stored
	/// currentZodiacName preference and does nothing while the two match.
	/// </summary>
	private string	          mCurrentZodiacName;
	/// <summary>
	/// Configuration entry of the zodiac on screen. The code reads its from, to, name, atlas_name
	/// and description_trivia keys. Most methods index it without a null check, so
	/// loadCurrentZodiac or setZodiacFromCurrentLevel must set it before they run.
	/// </summary>
	public	Dictionary<string,object>   mCurrentZodiacSignInfo;
	/// <summary>
	/// Player picture container, loaded from Prefabs/PlayerPicContainer on demand and reparented
	/// onto level cells. Unity reports a destroyed object as null. When ChangeZodiacPrefab destroys
	/// the old map with the picture inside, the null checks below therefore create a new one.
	/// </summary>
	private GameObject        mUserProfilePicObj;
	public  GameObject mMapSwitcher;
	/// <summary>
	/// Trivia key object, created on first use in displayTriviaAnimation and reused afterwards.
	/// destroyTriviaKey deactivates it rather than destroying it.
	/// </summary>
	private GameObject        mTriviaKey;
	private UITexture         mUserProfilePicTexture;
    
	/// <summary>
	/// Level number shown by each grid cell, built by generateLevelNumber. When a value appears at
	/// two adjacent indices, the second of those cells is a paywall slot.
	/// </summary>
	private int[] LevelNumbers;
	public GameObject mTopLeftAnchor;
	public GameObject mBottomLeftAnchor;
    public UIPanel mZodiacLevelMap;

	/// <summary>
	/// Set by any frame with exactly one touch in Update. It stops the join animation loop and the
	/// sticky-note fade. showLevelMap clears it each time it opens the map.
	/// </summary>
	private bool screenTapped = false;
	/// <summary>
	/// True when the root adjustment scale is above 1. It is passed to every sticky note through
	/// setStickyNoteAttribute.
	/// </summary>
	private bool isIphone;

	public GameObject mDailyGiftIcon;
    public GameObject mTropiesIcon;
	private GameObject mStickyNotesHolder;
    public GameObject mRewardVideoTag;
	/// <summary>
	/// True while the daily bonus dialog is visible. ShowGiftMoves returns early while it is set.
	/// </summary>
	bool dailyBonusUIDisplaying = false;
	/// <summary>
	/// Entries of player id and reached level, built by the two progress handlers.
	/// ShowFBFriendOnLevelIcon and DisplayFriendsProfilePicOnNextZodiac read them.
	/// </summary>
	private List<System.Object> mFriendsDetail;
	/// <summary>
	/// Maps a player id to the list of UITexture holders waiting for that player's picture.
	/// AddFBProfilePicHolder fills it, and OnDisable clears it.
	/// </summary>
	private Dictionary<string, System.Object> m_fbProilePicHolders;
	public  UIButton m_boltButton;
	public  UILabel  m_boltLabel;
	/// <summary>
	/// Number of cells per row in the serpentine layout. The corner tests and getRowComplement use
	/// it.
	/// </summary>
	private int mNumberOfItemsInRow = 5;
	
    void Awake() 
    {
		DebugUtility.Log ("LevelMap Awake");
		// The scale test only records the isIphone flag here. The grid panel itself starts fully
		// transparent.
		if(mAdjustment.mScale > 1.0f)
		{
			isIphone = true;
		}
		else
		{
			isIphone = false;
		}
	

		mLevelMapGridPanel.alpha = 0.0f;
    }
    
	/// <summary>
	/// Reads the current count of the life powerup. The add-life button is hidden at five or more
	/// and shown below that. Life changes, purchases and the first-time gift call this method.
	/// </summary>
	void UpdateAddLifeButton()
	{	
		DebugUtility.Log ("LevelMap UpdateAddLifeButton");
		PowerupManager powerupManager = PowerupManager.SharedInstance();
		int saveMeCount = (int)Convert.ToDecimal(powerupManager.GetPowerupValue(PowerupType.kPowerupTypeSaveMe, 4, PowerupParam.kPowerupParamValue));
		if(saveMeCount >= 5)
		{
			mAddLifeButtonObject.SetActive(false);
		}
		else
		{
            mAddLifeButtonObject.SetActive(true);
        }
	}
		
	void playHeartBeat()
	{
		DebugUtility.Log ("LevelMap playHeartBeat");
		CIUtilities.PlaySound(mClickSound);
	}

    /// <summary>
    /// Lays out the top buttons for two states. When the free bolts credit can be shown, the bolt
    /// button is hidden and the login, messages and invite buttons move to x = 50. Otherwise the
    /// bolt button shows and the three buttons sit at x = 0, -10 and 0. Only x changes; y and z
    /// keep their scene values.
    /// </summary>
    void updateTopButtonPositions()
    {
		DebugUtility.Log ("LevelMap updateTopButtonPositions");
		bool showLoginButton = CIGameManager.Instance().canShowFreeBoltsCredit();
        m_boltButton.gameObject.SetActive(!showLoginButton);
        Vector3 pos = new Vector3(0.0f, 0.0f, 0.0f);
        if(!showLoginButton)
        {
			pos = mFBLoginButton.transform.localPosition;
			pos.x = 0.0f;
            mFBLoginButton.transform.localPosition = pos;
			pos = mMyMessagesButton.transform.localPosition;
			pos.x = -10.0f;
			mMyMessagesButton.transform.localPosition = pos;

			pos = mInviteButton.transform.localPosition;
			pos.x = 0.0f;
            mInviteButton.transform.localPosition = pos;
        }
        else
        {
			pos = mFBLoginButton.transform.localPosition;
			pos.x = 50.0f;
            mFBLoginButton.transform.localPosition = pos;
			pos = mMyMessagesButton.transform.localPosition;
			pos.x = 50.0f;
			mMyMessagesButton.transform.localPosition = pos;

			pos = mInviteButton.transform.localPosition;
			pos.x = 50.0f;
            mInviteButton.transform.localPosition = pos;
        }
    }

    /// <summary>
    /// Turns on or off the BoxCollider on the button child (index 4) of every cell. refreshLevels
    /// ends by turning them off. The paths that finish scrolling or animating turn them back on, so
    /// cells ignore taps while the map is settling.
    /// </summary>
    void enableCollider(bool inValue)
    {
		DebugUtility.Log ("LevelMap enableCollider");
		GameObject cell = null;
		for(int i = 0; i < mLevelMapGrid.transform.childCount; i++)
		{
			cell = mLevelMapGrid.transform.GetChild(i).gameObject;
			GameObject button = cell.transform.GetChild(4).gameObject; 
			BoxCollider collider = button.GetComponent<BoxCollider>();
			collider.enabled = inValue;
				
		}
    }

	/// <summary>
	/// Rebuilds every cell of the current zodiac: label and colour, button sprite, the join to the
	/// previous cell, stars, gift marker, crown, lock or paywall button, and the next-zodiac
	/// control on the last cell. LevelNumbers is regenerated first because getLevelNumFromIndex
	/// reads it for every cell.
	/// </summary>
	public void refreshLevels() 
	{
		DebugUtility.Log ("LevelMap refreshLevels");
		GameObject cell = null;
		int from = (Convert.ToInt32(mCurrentZodiacSignInfo["from"]));
		int to = (Convert.ToInt32(mCurrentZodiacSignInfo["to"]));
		
        LevelNumbers = generateLevelNumber(from, to);
        // Restores the alpha of every cell's button sprite before the per-cell pass.
        updateAlphaOfLevelCell(1.0f);

		for(int i = 0; i < mLevelMapGrid.transform.childCount; i++)
		{
			cell = mLevelMapGrid.transform.GetChild(i).gameObject;
			UILabel label = cell.transform.GetChild(8).gameObject.GetComponent<UILabel>();
			
			// LEVEL CELL
			int level = getLevelNumFromIndex(i);
			
			label.text = level.ToString();
			label.color = CIGameManager.Instance().getLevelColorForLevel(level);
			UIButton button = cell.transform.GetChild(4).gameObject.GetComponent<UIButton>();
            
            // levelBeginAction works out the tapped cell from the current touch, so one delegate
            // serves every cell.
            EventDelegate.Add(button.onClick, levelBeginAction);

			UISprite buttonSprite = cell.transform.GetChild(4).gameObject.GetComponent<UISprite>();
			buttonSprite.spriteName = CIGameManager.Instance().getStarGraphicsForLevel(level);
			// normalSprite is set to the same name so the button shows this graphic again when it
			// returns to its idle state.
			button.normalSprite = buttonSprite.spriteName;

			// JOIN
			int num_levels = CIGameManager.Instance().getNumberOfLevelsCompleted();
			// Number of paywalls before this level inside the zodiac. The buy-button test below
			// uses it to pick which locked cell carries the button.
			int numPaywalls = PaywallManager.SharedInstance().GetNumberOfPaywallBefore(from, to, level);

			// Joins are lit only after the player has completed at least the zodiac's first level.
			// Levels at or below the completed count get a lit join and later levels a dim one.
			// When the paywall after the next level is already unlocked, the join one index
			// earlier is lit too. Example: 12 levels done and that paywall after 13 unlocked, so
			// the cell showing 13 lights join i - 1.
			if(num_levels >= Convert.ToInt32(mCurrentZodiacSignInfo["from"]))
			{

				if(level <= num_levels)
				{
					mLevelJoins.transform.GetChild(i).GetComponent<UISprite>().alpha = 1.0f;
				}
				else
				{
					mLevelJoins.transform.GetChild(i).GetComponent<UISprite>().alpha = 0.07f;
					if(isPaywallUnlocked(num_levels+1) && level == (num_levels + 1))
					{
						mLevelJoins.transform.GetChild(i-1).GetComponent<UISprite>().alpha = 1.0f;
					}

				}
			}
			else
			{
				mLevelJoins.transform.GetChild(i).GetComponent<UISprite>().alpha = 0.07f;
			}
			
			// During the post-level animation, the join of the just-completed level is dimmed and
			// the join one index earlier is lit. postLevelMoveAnim lights the remaining join once
			// the picture has moved.
			if(CIGamePlayer.Instance().mShowNextLevelAnim == LevelMapState.eShowNextLevelAnimAndProceed ||
				CIGamePlayer.Instance().mShowNextLevelAnim == LevelMapState.eJustShowNextLevelAnim)
			{
				if(level == num_levels)
				{
					mLevelJoins.transform.GetChild(i).GetComponent<UISprite>().alpha = 0.07f;
					if(i != 0)
					{
						mLevelJoins.transform.GetChild(i-1).GetComponent<UISprite>().alpha = 1.0f;
					}
				}
			}
			
            // With no paywalls counted, getIndexFromLevelNum(num_levels) is the cell after the
            // completed level. Example: from 1 with 3 levels done gives index 3, which shows level
            // 4. Its button shows disable_button until postLevelMoveAnim switches it to
            // enable_button_c.
            if(CIGamePlayer.Instance().mShowNextLevelAnim == LevelMapState.eShowNextLevelAnimAndProceed ||
               CIGamePlayer.Instance().mShowNextLevelAnim == LevelMapState.eJustShowNextLevelAnim)
            {
                if(i == getIndexFromLevelNum(num_levels))
                {
                    button.normalSprite = "disable_button";
                }
            }

			// Child 14 is shown only for levels where the player has gift moves waiting.
			if(CIGamePlayer.Instance().hasGiftMovesForLevel(level)) 
			{
				cell.transform.GetChild(14).gameObject.SetActive(true);
			}
			else
			{
				cell.transform.GetChild(14).gameObject.SetActive(false);
			}

			
			
			// LEVEL STAR
			UISprite has_star_l = cell.transform.GetChild(1).gameObject.GetComponent<UISprite>();
			UISprite has_star_m = cell.transform.GetChild(2).gameObject.GetComponent<UISprite>();
			UISprite has_star_h = cell.transform.GetChild(3).gameObject.GetComponent<UISprite>();
            
            // Star layout: the three star sprites are first reset to active and enabled, then
            // arranged by count. One star uses the middle sprite at (0, -38). Two stars use the
            // outer sprites pulled in to x = -10 and 10 at y = -38 (left_pos.x / 2 and left_pos.y
            // - 4). Three stars use the arc -20/-34, 0/-40, 20/-34. Any other count, including 0,
            // hides all three.
            int numOfStars = CIGameManager.Instance().getStarsForLevel(level);
            
            Vector3 left_pos = new Vector3(-20.0f, -34.0f, 0.0f);
            Vector3 mid_pos = new Vector3(0.0f, -40.0f, 0.0f);
            Vector3 right_pos = new Vector3(20.0f, -34.0f, 0.0f);
            
            cell.transform.GetChild(1).gameObject.SetActive(true);
			cell.transform.GetChild(2).gameObject.SetActive(true);
			cell.transform.GetChild(3).gameObject.SetActive(true);
            
            has_star_l.enabled = true;
            has_star_m.enabled = true;
            has_star_h.enabled = true;
            
            switch (numOfStars)
            {
                case 1:
                    has_star_l.enabled = false;
                    has_star_m.spriteName = "star_normal";
					has_star_m.gameObject.transform.localPosition = new Vector3(mid_pos.x, left_pos.y - 4.0f, mid_pos.z);
					has_star_h.enabled = false;
                    break;
                
                case 2:
                    has_star_l.spriteName = "star_normal";
					has_star_l.gameObject.transform.localPosition = new Vector3(left_pos.x/2, left_pos.y - 4.0f, mid_pos.z);
					has_star_m.enabled = false;
                    has_star_h.spriteName = "star_normal";
					has_star_h.gameObject.transform.localPosition = new Vector3(right_pos.x/2, left_pos.y - 4.0f, right_pos.z);
                    break;
                
                case 3:
                    has_star_l.spriteName = "star_normal";
                    has_star_l.gameObject.transform.localPosition = left_pos;
				    has_star_m.spriteName = "star_normal";
					has_star_m.gameObject.transform.localPosition = mid_pos;
				    has_star_h.spriteName = "star_normal";
					has_star_h.gameObject.transform.localPosition = right_pos;
                    break;
                
                default:
                    has_star_l.enabled = false;
                    has_star_m.enabled = false;
                    has_star_h.enabled = false;
                    break;
            }
            
            
            
            if(CIGamePlayer.Instance().hasGiftMovesForLevel(level)) 
            {
                cell.transform.GetChild(14).gameObject.SetActive(true);
            }
            else
            {
                cell.transform.GetChild(14).gameObject.SetActive(false);
            }
			
			// Shows or hides the crown from saved level progress, and may flag the cell for the
			// crown-fall animation.
			enableLocalCrownIfNeeded(level,i);
			
			// ACTIVE LEVEL OR CURRENT LEVEL AUREOLE
			GameObject aureole = cell.transform.GetChild(0).gameObject;
			// Resets the scale of the cell's first child and stops any tween on it, so a highlight
			// from an earlier refresh does not carry over.
			aureole.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
			iTween.Stop(aureole);
			
			// A cell shows a lock when the paywall manager reports it locked, or when it lies more
			// than one level past the completed count.
			bool show_lock = PaywallManager.SharedInstance().isLevelLocked(level);
			if( level > num_levels + 1)
			{
				show_lock = true;
			}

			// Case: a locked cell for an already completed level, with an enabled paywall after it
			// that is not yet unlocked. EnablePaywall is called for that paywall's type and the
			// cell is shown unlocked. In the other branches the level label stays visible, and the
			// no-lock branch also hides the paywall button on child 13.
			if(show_lock == true)
            {
				if(level <= num_levels)
				{
					if(showLockForLevel(level))
					{
						int paywall_type = PaywallManager.SharedInstance().GetPaywallTypeAfterLevel(level);
						PaywallManager.SharedInstance().EnablePaywall( (PaywallType) paywall_type );
						show_lock = false;
					}
					else
					{
						label.enabled = true;
					}
				}
				else
				{
					label.enabled = true;
				}
			}
			else
			{
				label.enabled = true;

				button = cell.transform.GetChild(13).gameObject.GetComponent<UIButton>();
				button.gameObject.SetActive(false);
			}

			// Without repeated entries, level - i equals from at every cell (from 1: cell 4 shows
			// level 5). Each repeated entry before a cell lowers level - i by one, and the paywall
			// count on the right side has to match that drop.
			bool show_buy_package = (((level) - (i)) == (from - numPaywalls));
			// A locked cell with a pending paywall right after it gets the buy button on child 13.
			// The button is tagged with that paywall's type so buyLevelPackage can pass it on, and
			// the level label is hidden.
			if(show_lock && showLockForLevel(level)  && show_buy_package)
			{

				button = cell.transform.GetChild(13).gameObject.GetComponent<UIButton>();
				EventDelegate.Add(button.onClick, buyLevelPackage);
                button.gameObject.SetActive(true);

				PaywallManager paywall_manager = PaywallManager.SharedInstance();
				int paywall_type = paywall_manager.GetPaywallTypeAfterLevel(level);
				PaywallButton event_obj = button.gameObject.GetComponent<PaywallButton>();
                
				if(event_obj != null)
				{
					event_obj.m_paywallType = ((PaywallType) paywall_type);
				}
				
				label.enabled = false;
            }

			// The second copy of a repeated level number is the paywall slot. It shows the
			// disabled sprite until that paywall is unlocked.
			if(i != 0 && LevelNumbers[i] == LevelNumbers[i - 1] && !isPaywallUnlocked(level))
			{
				buttonSprite.spriteName = "disable_button";
			}


            // An unlocked paywall slot keeps only children 13 and 17 (see DisableChilds). It shows
            // the ticket icon on 13 with its button disabled, and hides the sprites on children 15
            // and 14.
            if(isPaywallUnlocked(level) && i != 0 && LevelNumbers[i] != LevelNumbers[i - 1])
            {                
                DisableChilds(cell.transform);
                cell.transform.GetChild(13).gameObject.SetActive(true);
                cell.transform.GetChild(13).gameObject.GetComponent<UISprite>().spriteName = "ticket_unlock_icon_normal";
                cell.transform.GetChild(13).gameObject.GetComponent<UIButton>().enabled = false;
                cell.transform.GetChild(15).GetComponent<UISprite>().enabled = false;
                cell.transform.GetChild(13).gameObject.GetComponent<UIButton>().enabled = false;
                cell.transform.GetChild(14).GetComponent<UISprite>().enabled = false;
            }
            
			// from of the last zodiac entry in the configuration. When the next level reaches it,
			// or passes the configured level count, the last cell's child 13 opens the zodiac
			// view.
			Dictionary<string, System.Object> lastElement = CIGameEngine.Instance().mZodiacConfig[CIGameEngine.Instance().mZodiacConfig.Count -1] as Dictionary<string, System.Object>;
            int fromLevel = Convert.ToInt32(lastElement["from"]);
			// The last cell holds the next-zodiac control and keeps only children 13 and 17. The
			// icon sprite is the next zodiac's name in lower case plus _locked_icon or
			// _unlocked_icon. While the closing paywall is locked, a tap opens the zodiac view.
			// Once it is unlocked, the tap calls nextZodiac, the ticket icon shows, and the icon
			// pulses in a 0.7 ping-pong scale.
			if(i == mLevelMapGrid.transform.childCount-1)
			{
				bool paywall_unlocked = isPaywallUnlocked(to);
				if(CIGameManager.Instance().getNumberOfLevelsCompleted()+1 >= CIGameEngine.Instance().mLevelDetails.Count || CIGameManager.Instance().getNumberOfLevelsCompleted()+1 >= fromLevel)
				{
					UIButton buttonZodiac = cell.transform.GetChild(13).gameObject.GetComponent<UIButton>();
					EventDelegate.Add(buttonZodiac.onClick, clickedZodiac);
				}
				
				DisableChilds(mLevelMapGrid.transform.GetChild(i));

				if(paywall_unlocked == false)
				{
					mNextZodiac.GetComponent<UISprite>().spriteName = getZodiacNameFromLevel(to).ToLower() + "_locked_icon";
					EventDelegate.Add(mNextZodiac.GetComponent<UIButton>().onClick, clickedZodiac);

					cell.transform.GetChild(13).gameObject.SetActive(true);
				}
				else
				{
					mNextZodiac.GetComponent<UISprite>().spriteName = getZodiacNameFromLevel(to).ToLower() + "_unlocked_icon";
					EventDelegate.Remove(mNextZodiac.GetComponent<UIButton>().onClick, clickedZodiac);
					EventDelegate.Add(mNextZodiac.GetComponent<UIButton>().onClick, nextZodiac);
					cell.transform.GetChild(13).gameObject.SetActive(true);
					cell.transform.GetChild(13).gameObject.GetComponent<UISprite>().spriteName = "ticket_unlock_icon_normal";
					
					iTween.Stop(mNextZodiac.gameObject);
					iTween.ScaleFrom(mNextZodiac.gameObject, iTween.Hash("x", 0.7, "y", 0.7, "time", 0.8, "looptype", "pingPong", "easeType", iTween.EaseType.linear, "delay", 0.5f));

				}
			}
        }
        
        // Cell colliders stay off until a caller turns them back on. The sticky notes are rebuilt
        // for the new cells, and the crowns start falling two seconds later.
        enableCollider(false);
        initialzeAllStickyNotes();
		Invoke ("animateCrownsForAllCells", 2.0f);
	} // refreshLevels
    
    /// <summary>
    /// Deactivates every child of the given cell except indices 13 and 17, which keep their current
    /// state.
    /// </summary>
    void DisableChilds(Transform paywall)
    {
		DebugUtility.Log ("LevelMap DisableChilds");
        
		for(int i = 0; i < paywall.childCount; i++)
		{
			if(i != 13 && i != 17)
				paywall.GetChild(i).gameObject.SetActive(false);
		}
    }


    /// <summary>
    /// Loads the stored zodiac, swapping the map prefab if the name changed, and then rebuilds its
    /// cells. The order matters because refreshLevels reads the grid and zodiac info that
    /// loadCurrentZodiac sets.
    /// </summary>
    void initAllCell() 
    {
		DebugUtility.Log ("LevelMap initAllCell");
		loadCurrentZodiac(true);
		refreshLevels();
	} // initAllCell

	/// <summary>
	/// Scans paywall types 0 to GetPaywallsCount() - 1, which relies on the types being numbered
	/// from 0. Returns true at the first enabled paywall whose status is still false and whose
	/// after-level equals this level. With no match, or no paywalls, it returns false.
	/// </summary>
	bool showLockForLevel(int level)
	{
		DebugUtility.Log ("LevelMap showLockForLevel");
		bool retVal = false;
		PaywallManager paywall_manager = PaywallManager.SharedInstance();
		int count = paywall_manager.GetPaywallsCount();
		for(int i = 0; i < count; i ++)
		{
			int after_level = (int) Convert.ToDecimal( paywall_manager.GetPaywallValue((PaywallType) i, PaywallParam.kPaywallParamAfterLevel ));
			bool enabled = Convert.ToBoolean( paywall_manager.GetPaywallValue((PaywallType) i, PaywallParam.kPaywallParamIsEnabled ));
			bool status = Convert.ToBoolean( paywall_manager.GetPaywallValue((PaywallType) i, PaywallParam.kPaywallParamStatus ));

			if(enabled == true && status == false)
			{
				if(after_level == level)
				{
					retVal = true;
					break;
				}
			}
		}
		return retVal;
	}

	/// <summary>
	/// Same scan as showLockForLevel, but it matches enabled paywalls whose status is true. It
	/// therefore reports whether the paywall after this level is already unlocked.
	/// </summary>
	bool isPaywallUnlocked(int level)
	{
		DebugUtility.Log ("LevelMap isPaywallUnlocked");
		bool retVal = false;
		PaywallManager paywall_manager = PaywallManager.SharedInstance();
		int count = paywall_manager.GetPaywallsCount();
		
		for(int i = 0; i < count; i ++)
		{
			int after_level = (int) Convert.ToDecimal( paywall_manager.GetPaywallValue((PaywallType) i, PaywallParam.kPaywallParamAfterLevel ));
			bool enabled = Convert.ToBoolean( paywall_manager.GetPaywallValue((PaywallType) i, PaywallParam.kPaywallParamIsEnabled ));
			bool status = Convert.ToBoolean( paywall_manager.GetPaywallValue((PaywallType) i, PaywallParam.kPaywallParamStatus ));
			
			if(enabled == true && status == true)
			{
				if(after_level == level)
				{
					retVal = true;
					break;
				}
			}
		}
		return retVal;
	}

    /// <summary>
    /// Centres the scroll view on the player's position only when no quest is running. It then
    /// refreshes the cells, enables their colliders and fades the top panel, bottom panel and
    /// zodiac map from 0 to 1 over one second, after a 0.3 s delay, through
    /// updateAlphaOfGameObject.
    /// </summary>
    void scollToCurrentPos()
    {
		DebugUtility.Log ("LevelMap scollToCurrentPos");
		int level = CIGamePlayer.Instance().mCurrentLevel > 0 ? CIGamePlayer.Instance().mCurrentLevel:CIGameManager.Instance().getNumberOfLevelsCompleted();
        level = level > 0 ? level : 1;

		// mageLevel is the current level, at least 1. When it is the level just before the
		// zodiac's first level, it moves to from, so a player at the threshold is centred on the
		// new zodiac. Example: from 21 and current 20 gives 20 + 1 == 21, so mageLevel becomes 21.
		if (CIGamePlayer.Instance().mQuestState == CIQuestState.eQuestNone)
		{            
			int mageLevel = CIGamePlayer.Instance ().mCurrentLevel;
			mageLevel = mageLevel > 0 ? mageLevel : 1;
			int from = Convert.ToInt32 (mCurrentZodiacSignInfo ["from"]);
			int to = Convert.ToInt32 (mCurrentZodiacSignInfo ["to"]);
			if ((mageLevel + 1) == from && mageLevel <= from)
			{
				mageLevel = from;
			}
            
			// Only levels in [from, to) are centred. The view aims at the midpoint of the cells at
			// getIndexFromLevelNum(level) - 1 and getIndexFromLevelNum(level), and uses a single
			// cell if the other one tests false.
			if (mageLevel >= from && mageLevel < to)
			{
				ScrollRectEnsureVisible ensureVis = mLevelMapHolder.GetComponent<ScrollRectEnsureVisible> ();
				if (ensureVis != null)
				{
					Transform t1 = mLevelMapGrid.transform.GetChild (getIndexFromLevelNum (mageLevel) - 1);
					Transform t2 =  mLevelMapGrid.transform.GetChild (getIndexFromLevelNum (mageLevel));
					
					Vector3 tempPos = Vector3.zero; 
					if(t1 && t2)
					{
						tempPos = (t1.position + t2.position) / 2.0f;
						ensureVis.CenterOnItem(tempPos, mBottomLeftAnchor, mTopLeftAnchor);
					}
					else if(t1)
					{
						tempPos = t1.position; 
						ensureVis.CenterOnItem(tempPos, mBottomLeftAnchor, mTopLeftAnchor);
					}
					else if(t2)
					{
						tempPos = t2.position;
						ensureVis.CenterOnItem(tempPos, mBottomLeftAnchor, mTopLeftAnchor);
					}
				}
			}
		}
		int num_levels = level - 1;
		num_levels = num_levels > 0 ? num_levels : 1;
        refreshLevels();
		enableCollider(true);

		mTopPanel.GetComponent<UIWidget>().alpha =  0.0f;
		mBottomPanel.GetComponent<UIWidget>().alpha =  0.0f;
        mZodiacLevelMap.alpha = 0.0f;
		iTween.ValueTo(base.gameObject, iTween.Hash("from", 0,"to",1.0f, "delay", 0.3f, "time", 1.0f, "onUpdate", "updateAlphaOfGameObject"));
	} // scollToCurrentPos

	/// <summary>
	/// iTween onUpdate target that applies the tweened value as a uniform scale to the map content
	/// under mLevelMapHolder.
	/// </summary>
	void updateZoomScaleValue(float value)
	{
		DebugUtility.Log ("LevelMap updateZoomScaleValue");
		mLevelMapHolder.transform.GetChild(0).GetComponent<RectTransform>().localScale = new Vector3(value, value, value);
	}

	/// <summary>
	/// True only when all of these hold: the completed count lies in [from - 1, to), a next-level
	/// animation is pending, the count is below the number of configured levels, and
	/// canShowTriviaAnimation agrees. showLevelMap then shows the trivia count for one level fewer.
	/// </summary>
	bool canShowDecrementedvalueForTrivia()
	{
		DebugUtility.Log ("LevelMap canShowDecrementedvalueForTrivia");
		bool retVal = true;
		
		int level = CIGameManager.Instance().getNumberOfLevelsCompleted();
		int from = (Convert.ToInt32(mCurrentZodiacSignInfo["from"]));
		int to = (Convert.ToInt32(mCurrentZodiacSignInfo["to"]));
       	
        retVal = (level >= (from - 1)  && level < to);
		retVal = retVal && (CIGamePlayer.Instance().mShowNextLevelAnim == LevelMapState.eShowNextLevelAnimAndProceed ||
                            CIGamePlayer.Instance().mShowNextLevelAnim == LevelMapState.eJustShowNextLevelAnim);
        Dictionary<String,System.Object> levelDetails = CIGameEngine.Instance().mLevelDetails;
        retVal = retVal && ((level) < levelDetails.Count);
        
        retVal = retVal && canShowTriviaAnimation ();
		return retVal;
    }

	/// <summary>
	/// Places the player picture once the map has settled. With a next-level animation pending, it
	/// parks the picture on the completed level's cell and then opens the bolts store, opens the
	/// daily bonus, or starts ProfilePicMoveAnimation. With no animation pending, it puts the
	/// picture on the target cell, starts its pulse and re-enables input. Outside the zodiac range
	/// it only re-enables input.
	/// </summary>
	void levelMoveAnim() 
	{
		DebugUtility.Log ("LevelMap levelMoveAnim");
		int num_levels = CIGameManager.Instance().getNumberOfLevelsCompleted();
		int from = (Convert.ToInt32(mCurrentZodiacSignInfo["from"]));
		int to = (Convert.ToInt32(mCurrentZodiacSignInfo["to"]));
        
		Dictionary<string, System.Object> lastElement = CIGameEngine.Instance().mZodiacConfig[CIGameEngine.Instance().mZodiacConfig.Count -1] as Dictionary<string, System.Object>;
        int fromLevel = Convert.ToInt32(lastElement["from"]);
		
		// True when the paywall after the next level is already unlocked and the next level is
		// neither the zodiac's from nor its to. The target then moves one more cell so it steps
		// past the paywall slot.
		bool isNextLevelLocked = isPaywallUnlocked(num_levels + 1) && (num_levels + 1) != from && !((num_levels + 1) == to);
		if(num_levels >= from - 1 && num_levels < to)
		{
			// Target cell. With no paywalls counted, this is the cell showing the level after the
			// completed one.
			GameObject cell = mLevelMapGrid.transform.GetChild(getIndexFromLevelNum(num_levels)).gameObject;

			if(isNextLevelLocked) 
			{
				cell = mLevelMapGrid.transform.GetChild(getIndexFromLevelNum(num_levels) + 1).gameObject;
			}

			if(CIGamePlayer.Instance().mShowNextLevelAnim == LevelMapState.eShowNextLevelAnimAndProceed ||
				CIGamePlayer.Instance().mShowNextLevelAnim == LevelMapState.eJustShowNextLevelAnim)
			{
                Dictionary<String,System.Object> levelDetails = CIGameEngine.Instance().mLevelDetails;
				// Once the completed count reaches the first level of the last zodiac, nothing is
				// placed and the method returns.
				if(num_levels < fromLevel)
				{
					if(mUserProfilePicObj == null)
					{
						mUserProfilePicObj = Instantiate(Resources.Load("Prefabs/PlayerPicContainer")) as GameObject;
						mUserProfilePicObj.transform.localScale = Vector3.one;
					}
					
					// The picture starts on the previous index, which shows the completed level.
					// When the next level is the zodiac's first, there is no earlier cell, so it
					// starts on the target cell instead. Turning it off and on runs its OnDisable
					// and OnEnable handlers again.
					if(num_levels + 1 == from)
					{
						mUserProfilePicObj.transform.parent = mLevelMapGrid.transform.GetChild(getIndexFromLevelNum(num_levels)).gameObject.transform;
					}
					else
					{
						mUserProfilePicObj.transform.parent = mLevelMapGrid.transform.GetChild(getIndexFromLevelNum(num_levels)-1).gameObject.transform;
					}

					if(isNextLevelLocked) 
					{
						mUserProfilePicObj.transform.parent = mLevelMapGrid.transform.GetChild(getIndexFromLevelNum(num_levels)).gameObject.transform;
					}
					
					mUserProfilePicObj.transform.localScale = Vector3.one;
					mUserProfilePicObj.transform.localPosition = new Vector3(0, 70.0f, 0);
					mUserProfilePicObj.SetActive(false);
					mUserProfilePicObj.SetActive(true);
				}
				else
				{
					return;
				}
                if(mUserProfilePicObj == null)
                {
                    mUserProfilePicObj = Instantiate(Resources.Load("Prefabs/PlayerPicContainer")) as GameObject;
                    mUserProfilePicObj.transform.localScale = Vector3.one;
                }
				mUserProfilePicObj.SetActive(true);
				DisplaySelfFBPicture(FacebookInterface.SharedInstance().getCurrentUser().m_id, false);

                Vector3 target = cell.transform.position;
				target.y += 0.200f;

                // Only one of three follow-ups runs. The bolts store needs five or more levels
                // done. The daily bonus needs six or more levels, an unclaimed bonus and no
                // booster offer on screen. Both clear the animating flag first, because addBolts
                // and DailyBonusAction return while it is set. The visibility handlers for the
                // store and the daily bonus later start the picture move.
                if(CIGameManager.Instance().canShowFreeBoltsCredit() && CIGameManager.Instance().getNumberOfLevelsCompleted() >= 5)
				{
					CIGamePlayer.Instance().setAnimating(false);                
					addBolts();
                }
                else if ((PlayerPrefs.GetInt("daily_bonus_claimed", 1) == 0) && CIGameManager.Instance().getNumberOfLevelsCompleted() >= 6 && BoosterOfferIAPDialog.SharedInstance().mShow == false)
                {
                    CIGamePlayer.Instance().setAnimating(false);
                    DailyBonusAction();

                }
                else
                {
                    ProfilePicMoveAnimation();
                }
                // The target cell's button shows disable_button until postLevelMoveAnim switches
                // it back.
                GameObject button_cell = mLevelMapGrid.transform.GetChild(getIndexFromLevelNum(num_levels)).gameObject;

                UIButton button = button_cell.transform.GetChild(4).gameObject.GetComponent<UIButton>();
                button.normalSprite = "disable_button";
			}
			else
			{

				if(mUserProfilePicObj)
				{
					iTween.Stop(mUserProfilePicObj);
				}

				// No animation pending: the input layer is restored. A pending out-of-lives state
				// blocks events, shows the out-of-lives flow after 0.8 s, and is reset to eNone so
				// it shows only once.
				setEventSystemState(true);
				if(CIGamePlayer.Instance().mShowNextLevelAnim == LevelMapState.eShowOutOfLives)
				{
					BlockEvents(true);
					Invoke("showOutOfLives", 0.8f);
					CIGamePlayer.Instance().mShowNextLevelAnim  = LevelMapState.eNone;
				}

				
				if(mUserProfilePicObj == null)
				{
					mUserProfilePicObj = Instantiate(Resources.Load("Prefabs/PlayerPicContainer")) as GameObject;
					mUserProfilePicObj.transform.localPosition = Vector3.one;
				}
				
				mUserProfilePicObj.transform.parent = cell.transform;
				
				mUserProfilePicObj.transform.localScale = Vector3.one;
				mUserProfilePicObj.transform.localPosition = new Vector3(0, 70.0f, 0);
				mUserProfilePicObj.SetActive(false);
				mUserProfilePicObj.SetActive(true);
				
				DisplaySelfFBPicture(FacebookInterface.SharedInstance().getCurrentUser().m_id, false);

				if(isNextLevelLocked) 
				{
					mLevelJoins.transform.GetChild(getIndexFromLevelNum(num_levels)).GetComponent<UISprite>().alpha =  1.0f;
				}
				// Once the zodiac's closing paywall is unlocked and the next level is at or past
				// to, the picture is hidden.
				if(isPaywallUnlocked(to) && (num_levels + 1) >= to)
				{
					mUserProfilePicObj.SetActive(false);
				}
                
				// Named ping-pong pulse between scale 1.25 and 1, starting after 0.5 s.
				iTween.ScaleFrom(mUserProfilePicObj,iTween.Hash("name", "ProfilePicScaleTween", "x", 1.25, "y", 1.25, "islocal", true, "time", 1.25f, "looptype", "pingPong", "easeType", iTween.EaseType.linear, "delay", 0.5f));
				CIGamePlayer.Instance().setAnimating(false);
				enableCollider(true);
                
                if(CIGameManager.Instance().canShowFreeBoltsCredit() && CIGameManager.Instance().getNumberOfLevelsCompleted() >= 5)
				{
					CIGamePlayer.Instance().setAnimating(false);
					addBolts();
				}
			}
		}
		else
		{
			setEventSystemState(true);
			CIGamePlayer.Instance().setAnimating(false);
			enableCollider(true);
		}
	} // levelMoveAnim

	/// <summary>
	/// Flies a trivia key from a world position to the map switcher in one second. Its first child
	/// hops up 0.3 in 0.5 s and back down in the next 0.5 s. When the move ends, destroyTriviaKey
	/// starts the picture move. The key object is created once and reused.
	/// </summary>
	void displayTriviaAnimation(Vector3 pos)
	{
		DebugUtility.Log ("LevelMap displayTriviaAnimation");
		Vector3 to = mMapSwitcher.transform.position;
		
		if(mTriviaKey == null)
		{
			mTriviaKey = Instantiate(Resources.Load("Prefabs/TriviaKey")) as GameObject;
		}
		mTriviaKey.transform.parent = mMapSwitcher.transform;
		mTriviaKey.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		mTriviaKey.transform.position = pos;
		mTriviaKey.SetActive(true);
		CIUtilities.PlaySound(mTriviaSound);
		
		iTween.MoveTo(mTriviaKey, iTween.Hash("delay", 0.1f, "time", 1.0f, "position", to, "oncomplete", "destroyTriviaKey", "oncompletetarget", this.gameObject, "easetype", iTween.EaseType.linear));
		iTween.MoveBy(mTriviaKey.transform.GetChild(0).gameObject, iTween.Hash("y", 0.3, "islocal", true, "time", 0.5f, "easeType", iTween.EaseType.easeOutQuad));
		iTween.MoveBy(mTriviaKey.transform.GetChild(0).gameObject, iTween.Hash("y", -0.3, "islocal", true, "time", 0.5f, "delay", 0.5f, "easeType", iTween.EaseType.easeInCubic));
	}
    
	/// <summary>
	/// Moves the picture to the target cell, chosen the same way as in levelMoveAnim, 0.2 units
	/// above that cell's position. The move takes 1.25 s after a 0.4 s delay. The first child hops
	/// up 0.1 and back: up from 0.4 s to 1.025 s, down for another 0.625 s. postLevelMoveAnim runs
	/// when the move ends. The target is looked up only while the completed count lies in [from -
	/// 1, to), and the method expects that state.
	/// </summary>
	void ProfilePicMoveAnimation()
	{
		
		DebugUtility.Log ("LevelMap ProfilePicMoveAnimation");
		iTween.Stop(mUserProfilePicObj);

		GameObject cell = null;
		int num_levels = CIGameManager.Instance().getNumberOfLevelsCompleted();
		int from = (Convert.ToInt32(mCurrentZodiacSignInfo["from"]));
		int to = (Convert.ToInt32(mCurrentZodiacSignInfo["to"]));
		bool isNextLevelLocked = isPaywallUnlocked(num_levels + 1) && (num_levels + 1) != from && !((num_levels + 1) == to);
		if(num_levels >= from - 1 && num_levels < to)
		{
			cell = mLevelMapGrid.transform.GetChild(getIndexFromLevelNum(num_levels)).gameObject;
			if(isNextLevelLocked) 
			{
				cell = mLevelMapGrid.transform.GetChild(getIndexFromLevelNum(num_levels) + 1).gameObject;
			}
		}
		
		Vector3 target = cell.transform.position;
		target.y += 0.200f;
			
		iTween.MoveTo(mUserProfilePicObj, iTween.Hash("position", target, "time", 1.25f, "easeType", iTween.EaseType.linear, "delay", 0.4f, "oncomplete", "postLevelMoveAnim", "oncompletetarget", this.gameObject));
			
		iTween.MoveBy(mUserProfilePicObj.transform.GetChild(0).gameObject, iTween.Hash("y", 0.1f, "islocal", true, "delay", 0.4f, "time", 0.625f, "easeType", iTween.EaseType.easeOutQuad));
		iTween.MoveBy(mUserProfilePicObj.transform.GetChild(0).gameObject, iTween.Hash("y", -0.1f, "islocal", true,  "time", 0.625f, "delay", 1.025f, "easeType", iTween.EaseType.easeInCubic));
		
	}// profileMovePicAnimation

	void destroyTriviaKey()
	{
		
		DebugUtility.Log ("LevelMap destroyTriviaKey");
		// Starts the picture move once the key has arrived, then updates the trivia badge and
		// hides the key.
		ProfilePicMoveAnimation();
		UpdateTriviaNumberLabel(CIGameManager.Instance().getNumberOfLevelsCompleted());
        if(mTriviaKey != null)
        {
		    mTriviaKey.SetActive(false);
        }
    }
        
	    
    
    public bool canShowTriviaAnimation()
    {
		DebugUtility.Log ("LevelMap canShowTriviaAnimation");
		bool retVal = false;
		return retVal;
	} // canShowTriviaAnimation

	/// <summary>
	/// Returns the first zodiac entry whose inclusive range [from, to] contains the level, or a new
	/// empty dictionary when none does. Most other lookups in this class use the half-open range
	/// [from, to).
	/// </summary>
	Dictionary<string,System.Object> getZodiacObjectFromLevel(int level )
	{
		DebugUtility.Log ("LevelMap getZodiacObjectFromLevel");
		Dictionary<string,System.Object> retVal = new Dictionary<string, System.Object>();
		Dictionary<string,System.Object> dict = null;
		for(int index = 0;  index < CIGameEngine.Instance().mZodiacConfig.Count ; index ++)
		{
			dict = CIGameEngine.Instance().mZodiacConfig[index] as Dictionary<string,System.Object>;
			if(level >= Convert.ToInt32(dict["from"]) && level <= Convert.ToInt32(dict["to"]))
			{
				retVal = dict;
				break;
			}
		}
		return retVal;
	} // getZodiacObjectFromLevel

	public int getCountOfTotalTriviaUnlocked(int tillLevel)
	{
		DebugUtility.Log ("LevelMap getCountOfTotalTriviaUnlocked");
		int retVal = 0;
        return retVal;
    }

    /// <summary>
    /// showLevelMap ends by switching this child off. levelMoveAnim and postLevelMoveAnim switch it
    /// back on.
    /// </summary>
    void setEventSystemState(bool value)
    {
		DebugUtility.Log ("LevelMap setEventSystemState");
		mLevelMapGridPanel.gameObject.transform.GetChild(1).gameObject.SetActive(value); // Set Sprite Collider active to value
    }
    
	/// <summary>
	/// Runs when the picture reaches the target cell. It lights the join into the completed level,
	/// unless the next level is the zodiac's first. It reparents the picture onto the target cell,
	/// or one cell further when the next level's paywall is already unlocked. Then it resets the
	/// hop offset, shows the cell's button as enable_button_c, restarts the pulse, and calls
	/// moveToNextLevel after the 0.8 s punch.
	/// </summary>
	void postLevelMoveAnim()
	{
		DebugUtility.Log ("LevelMap postLevelMoveAnim");
		setEventSystemState(true);
		// Play The Unlock Sound Effect
		CIUtilities.PlaySound(mUnlockSound);


		// Unlock the path
		int level = CIGameManager.Instance ().getNumberOfLevelsCompleted ();
		level = level > 0 ? level:1;

		int from = (Convert.ToInt32(mCurrentZodiacSignInfo["from"]));
		int to = (Convert.ToInt32(mCurrentZodiacSignInfo["to"]));
		if(from != level+1)
		{
			mLevelJoins.transform.GetChild(getIndexFromLevelNum(level)-1).GetComponent<UISprite>().alpha = 1.0f;
		}
		
		if(mUserProfilePicObj == null)
		{
			mUserProfilePicObj = Instantiate(Resources.Load("Prefabs/PlayerPicContainer")) as GameObject;
			mUserProfilePicObj.transform.localScale = Vector3.one;
		}
		mUserProfilePicObj.transform.parent = mLevelMapGrid.transform.GetChild(getIndexFromLevelNum(level)).gameObject.transform;
		
		if(isPaywallUnlocked(level + 1) && (level + 1) != from && (level + 1) != to)
		{
			mUserProfilePicObj.transform.parent = mLevelMapGrid.transform.GetChild(getIndexFromLevelNum(level)+1).transform;
			mLevelJoins.transform.GetChild(getIndexFromLevelNum(level)).GetComponent<UISprite>().alpha = 1.0f;
		}

		// Local position is zeroed before the scale reset, then set to 70 above the cell, the same
		// offset the other placements use.
		mUserProfilePicObj.transform.localPosition = new Vector3(0, 0, 0);
		mUserProfilePicObj.transform.localScale = Vector3.one;
		mUserProfilePicObj.transform.localPosition = new Vector3(0, 70.0f, 0);
		
		// Stops the hop tween on the first child and clears its offset, so the next move starts
		// from rest.
		iTween.Stop(mUserProfilePicObj.transform.GetChild(0).gameObject);
		mUserProfilePicObj.transform.GetChild(0).transform.localPosition = new Vector3(0, 0, 0);
		
		mUserProfilePicObj.SetActive(false);
		mUserProfilePicObj.SetActive(true);
		DisplaySelfFBPicture(FacebookInterface.SharedInstance().getCurrentUser().m_id, false);
		if(isPaywallUnlocked(to) && (level + 1) >= to)
		{
			mUserProfilePicObj.SetActive(false);
		}
		
		GameObject cell = mLevelMapGrid.transform.GetChild(getIndexFromLevelNum(level)).gameObject;
		UIButton button = cell.transform.GetChild(4).gameObject.GetComponent<UIButton>();
		button.normalSprite = "enable_button_c";

		iTween.ScaleFrom(mUserProfilePicObj,iTween.Hash("name", "ProfilePicScaleTween", "x", 1.25, "y", 1.25, "time", 1.25f, "islocal", true, "looptype", "pingPong", "easeType", iTween.EaseType.linear, "delay", 0.5f));
		iTween.PunchScale(mUserProfilePicObj, iTween.Hash("x", 0.4f, "y", 0.4f, "time", 0.8f));
		Invoke("moveToNextLevel", 0.8f);
	}
    
	/// <summary>
	/// Clears the animating flag and re-enables cells. Only in the proceed state does it go on to
	/// the next level. A locked next level opens the unlock flow for the paywall button found near
	/// it, and the zodiac view as well when the level is past the configured ones or inside the
	/// last zodiac. An open next level starts unless a sticky note is still open. The state is
	/// reset to eNone on every path.
	/// </summary>
	void moveToNextLevel()
	{
		DebugUtility.Log ("LevelMap moveToNextLevel");
		CIGamePlayer.Instance().setAnimating(false);
		enableCollider(true);
        
        Dictionary<string, System.Object> lastElement = CIGameEngine.Instance().mZodiacConfig[CIGameEngine.Instance().mZodiacConfig.Count -1] as Dictionary<string, System.Object>;
        int fromLevel = Convert.ToInt32(lastElement["from"]);        
        if(CIGamePlayer.Instance().mShowNextLevelAnim == LevelMapState.eShowNextLevelAnimAndProceed)
        {
			// Next level to play: one past the current level when that is set, otherwise one past
			// the completed count. Example: current level 14 gives 15.
			int levelToPlay = CIGamePlayer.Instance().mCurrentLevel > 0 ? CIGamePlayer.Instance().mCurrentLevel + 1 : CIGameManager.Instance ().getNumberOfLevelsCompleted () + 1;
            Dictionary<String,System.Object> levelDetails = CIGameEngine.Instance().mLevelDetails;
			if(PaywallManager.SharedInstance().isLevelLocked(levelToPlay))
			{
				if((levelToPlay >= levelDetails.Count) || (levelToPlay >= fromLevel))
				{
					clickedZodiac();
				}
                
				levelToPlay = levelToPlay - 1;

				GameObject cell = mLevelMapGrid.transform.GetChild(getIndexFromLevelNum(levelToPlay)).gameObject;
				PaywallButton eventObj = cell.transform.GetChild(13).gameObject.GetComponent<PaywallButton>();
				if(eventObj != null)
				{
					DebugUtility.Log("**** Current event obj tag " + eventObj.m_paywallType);
					unlockMoreLevelsAction(eventObj.m_paywallType);
				}
			}
			else
			{
				CIGamePlayer.Instance().mCurrentLevel = levelToPlay;
				
				CIGameScreen game_screen = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
				// The map is deactivated before the decision, and is activated again if an open
				// sticky note blocks the start.
				gameObject.SetActive(false);
				if((levelToPlay >= levelDetails.Count) || (levelToPlay >= fromLevel))
				{
					clickedZodiac();
				}
				else if(isAllStickyNotesClosed())
				{
					game_screen.levelBegin();
				}
                else
                {
                    gameObject.SetActive(true);
                }
			}
        }
        CIGamePlayer.Instance().mShowNextLevelAnim  = LevelMapState.eNone;
	}

    /// <summary>
    /// Stops any tween on the daily gift icon. When daily_bonus_claimed is 0, it resets the icon to
    /// the local origin and bounces it 10 units up and back in a 0.8 s ping-pong loop. Otherwise it
    /// hides the icon. A missing key counts as claimed.
    /// </summary>
    void animateDailyGiftIcon()
    {
		DebugUtility.Log ("LevelMap animateDailyGiftIcon");
        iTween.Stop(mDailyGiftIcon);
        int isClaimed = Convert.ToInt32(PlayerPrefs.GetInt("daily_bonus_claimed", 1));
        
		if(isClaimed != 0)
		{
            mDailyGiftIcon.SetActive(false);
		}
		else
		{
			
            Vector3 pos = new Vector3(0.0f, 0.0f, 0.0f);
            mDailyGiftIcon.transform.localPosition = pos;
		
		    if(isClaimed == 0)
		    {
			    Hashtable hash = new Hashtable();
        		hash[ "time" ] = 0.8f;
                
                pos = mDailyGiftIcon.transform.localPosition;
                pos.y += 10.0f ;
        		hash["position"] = pos;
        		hash[ "looptype" ] = iTween.LoopType.pingPong;
                hash["islocal"] = true;
        		hash[ "easetype" ] = iTween.EaseType.easeInBounce;
			    iTween.MoveTo(mDailyGiftIcon, hash);
		    }
		}
    }
    
	/// <summary>
	/// Closes the current zodiac's sticky notes, up to the smaller of the trivia list length and
	/// the holder's child count. Containers whose first child has no CIStickyNoteUnit are skipped.
	/// </summary>
	void closeAllStickyNotes()
	{
		DebugUtility.Log ("LevelMap closeAllStickyNotes");
		if(mStickyNotesHolder != null)
		{
			List<System.Object> dict_arr = mCurrentZodiacSignInfo["description_trivia"] as List<System.Object>;
			
			int count = dict_arr.Count > mStickyNotesHolder.transform.childCount ? mStickyNotesHolder.transform.childCount : dict_arr.Count;
			for(int i = 0; i < count; i ++)
			{
                if(mStickyNotesHolder.transform.GetChild(i).gameObject != null &&
                   mStickyNotesHolder.transform.GetChild(i).transform.GetChild(0).gameObject != null &&
                   mStickyNotesHolder.transform.GetChild(i).transform.GetChild(0).GetComponent<CIStickyNoteUnit>() != null)
				{
                    mStickyNotesHolder.transform.GetChild(i).transform.GetChild(0).GetComponent<CIStickyNoteUnit>().closePanelAnimation();
				}
			}
		}
	}

	
	/// <summary>
	/// Runs every frame. It shows the daily gift icon only while the bonus is unclaimed. A
	/// single-touch frame counts as a skip: it sets screenTapped, closes the sticky notes, lights
	/// the completed joins and shows the sticky layer fully. While the map is active, it also
	/// redraws the life sprites and the refill countdown.
	/// </summary>
	void Update()
	{
        mDailyGiftIcon.SetActive(Convert.ToInt32(PlayerPrefs.GetInt("daily_bonus_claimed", 1)) == 0);
		if(Input.touchCount == 1)
		{
			screenTapped = true;
			if(!VCStoreController.SharedInstance().m_isVisible && gameObject.activeSelf)
			{
				closeAllStickyNotes();
				updateJoinAlphaValue(1.0f);
				skipTweeningStickies(1.0f);
			}
		}
        
        if(gameObject.activeSelf)
        {
            if(CIGamePlayer.Instance().updateLifeCount())
            {
                mLifeUpdater.updateLifeSprites(0.0f);
                UpdateAddLifeButton();
            }
            
            PowerupManager power_up_manager = PowerupManager.SharedInstance();
            int saveMeCount = (int)Convert.ToDecimal(power_up_manager.GetPowerupValue(PowerupType.kPowerupTypeSaveMe, 4, PowerupParam.kPowerupParamValue));
            // At five or more lives the countdown is hidden. Otherwise it shows life_fill_time
            // minus the player's life time as minutes and seconds. Example: 1800 - 1675 = 125 s
            // gives 02:05. TimeSpan.Minutes wraps at 60, so hours are not shown.
            if(saveMeCount >= 5)
            {
                mLifeTime.SetActive(false);
            }
            else
            {
                mLifeTime.SetActive(true);
                int lifeFillTime = Convert.ToInt16(CIGameEngine.Instance().mGameSettings["life_fill_time"]);
                
                TimeSpan newVal = new TimeSpan(0, 0, (int)(lifeFillTime - CIGamePlayer.Instance().getLifeTime()));
                
                UILabel label = mLifeTime.GetComponent<UILabel>();
                label.text = String.Format("{0:00}:{1:00}", newVal.Minutes, newVal.Seconds);
            }
        }
	}
	
    /// <summary>
    /// Opens the unlock flow for one paywall. It returns while animating, or while the player is
    /// more than one level short of the wall. Example: wall after 20 and 18 done gives 18 &lt; 19,
    /// so it returns; with 19 done it proceeds. If the unlock controller is present, the wall
    /// becomes mCurrentPaywall. When server helps plus friends already set up reach three, it opens
    /// the ask-friends view, otherwise the unlock dialog, each once the blur is ready.
    /// </summary>
    void unlockMoreLevelsAction(PaywallType paywallType)
    {
		DebugUtility.Log ("LevelMap unlockMoreLevelsAction");
        if(CIGamePlayer.Instance().isAnimating())
		{
			return;
		}
		
		int level = CIGameManager.Instance().getNumberOfLevelsCompleted();
        int wallAfterLevel = (int)Convert.ToDecimal(PaywallManager.SharedInstance().GetPaywallValue(paywallType, PaywallParam.kPaywallParamAfterLevel));
		if(level < wallAfterLevel - 1)
		{
			return;
		}
		
		CIUtilities.PlaySound(mClickSound);
		
		List<System.Object> details = (List<System.Object>) PaywallManager.SharedInstance().GetPaywallValue(paywallType, PaywallParam.kPaywallParamFrndsDetails);
		int	num_of_friends_setup = 0;
		if(details != null)
		{
			num_of_friends_setup = details.Count;
		}
		if(gameObject.activeSelf)
		{
			UnlockMoreLevelsUIController controller = mUnlockMoreLevelObject.GetComponent<UnlockMoreLevelsUIController>();
			if(null != controller)
			{
				PaywallManager.SharedInstance().mCurrentPaywall = paywallType;
			}
			
			if(mPayWallHelpCount + num_of_friends_setup >= 3)
			{
				CIScreenshotGrab.SharedInstance().addBlurBackground(postAskFriendsAction, -2);
			}
			else
			{
				CIScreenshotGrab.SharedInstance().addBlurBackground(postUnlockMoreLevelsAction, -2);
			}
		}
	}
	
	/// <summary>
	/// Sets the paywall after the next level as current and opens the quest screen behind a blur.
	/// Ignored while animating.
	/// </summary>
	void questDisplayAction()
	{
		DebugUtility.Log ("LevelMap questDisplayAction");
		if(CIGamePlayer.Instance().isAnimating())
		{
			return;
		}
		
		CIUtilities.PlaySound(mClickSound);
		
		int level = CIGameManager.Instance().getNumberOfLevelsCompleted();
		int index = PaywallManager.SharedInstance().GetPaywallTypeAfterLevel(level + 1);
		PaywallManager.SharedInstance().mCurrentPaywall = ((PaywallType)index);
		if(gameObject.activeSelf)
		{
			CIScreenshotGrab.SharedInstance().addBlurBackground(postQuestDisplayAction, -2);
		}
	}

	/// <summary>
	/// Deactivates the map and hands control to the unlock controller's quest button handler.
	/// </summary>
	void postQuestDisplayAction()
	{
		DebugUtility.Log ("LevelMap postQuestDisplayAction");
		UnlockMoreLevelsUIController controller = mUnlockMoreLevelObject.GetComponent<UnlockMoreLevelsUIController>();
		gameObject.SetActive(false);
		controller.questButtonAction();
	}

	/// <summary>
	/// Deactivates the map, activates the unlock controller's ask-friends object and slides it in
	/// from the left.
	/// </summary>
	void postAskFriendsAction()
	{
		DebugUtility.Log ("LevelMap postAskFriendsAction");
		UnlockMoreLevelsUIController controller = mUnlockMoreLevelObject.GetComponent<UnlockMoreLevelsUIController>();
		gameObject.SetActive(false);
		GameObject ask_friends_obj = controller.getAskFriendsObject();
		NGUITools.SetActive(ask_friends_obj, true);
		CIGameManager.Instance().animateDialog(ask_friends_obj, iTween.Hash("x", -1, "time", 0.8));
	}
    
	void postUnlockMoreLevelsAction()
	{
		DebugUtility.Log ("LevelMap postUnlockMoreLevelsAction");
		gameObject.SetActive(false);
		mUnlockMoreLevelObject.SetActive(true);
		CIGameManager.Instance().animateDialog(mUnlockMoreLevelObject, iTween.Hash("x", -1, "time", 0.8));
	}
	
	/// <summary>
	/// Ignored while animating. Otherwise postShowMyMessagesAction runs once the blur is in place.
	/// </summary>
	public void showMyMessagesAction()
	{	
		DebugUtility.Log ("LevelMap showMyMessagesAction");
		if(CIGamePlayer.Instance().isAnimating())
		{
			return;
		}
		CIScreenshotGrab.SharedInstance().addBlurBackground(postShowMyMessagesAction, -1);
	}

	void postShowMyMessagesAction()
	{
		DebugUtility.Log ("LevelMap postShowMyMessagesAction");
		CIUtilities.PlaySound(mClickSound);
		gameObject.SetActive(false);
		mMyMessagesObject.SetActive(true);
		CIGameManager.Instance().animateDialog(mMyMessagesObject, iTween.Hash("x", -1, "time", 0.8));
	}

	/// <summary>
	/// The sync atlas load and the click sound happen before the animating check, so they run even
	/// when the tap is ignored. With a valid Facebook session this opens the invite alert,
	/// otherwise the login panel.
	/// </summary>
	public  void showInviteAction()
	{
		DebugUtility.Log ("LevelMap showInviteAction");
		ResolutionSwitchController.CIResolutionSwitchController.SharedInstance().loadFBSyncAtlas(false);
		CIMainController.Instance().playClickSound();
		if(CIGamePlayer.Instance().isAnimating())
		{
			return;
		}

		if( FacebookInterface.SharedInstance().isSessionValid() )
		{
			CIScreenshotGrab.SharedInstance().addBlurBackground(postInviteAction, -1);
		}
		else
		{
			CIScreenshotGrab.SharedInstance().addBlurBackground(postFBLoginAction, -1);
		}
	}

	/// <summary>
	/// Resets the fb_container preference to 0 and swaps the map for the sync panel.
	/// </summary>
	void postFBLoginAction()
	{
		DebugUtility.Log ("LevelMap postFBLoginAction");
		CIUtilities.PlaySound(mClickSound);
		PlayerPrefs.SetInt("fb_container", 0);
		gameObject.SetActive (false);
		mFBSynch.SetActive (true);
	}

	void postInviteAction()
	{
		DebugUtility.Log ("LevelMap postInviteAction");
		gameObject.SetActive (false);
		showInviteFriendsDialog ();
	}
	
	/// <summary>
	/// Builds the invite alert with one of two localized tips. Random.Range(0, 1000) % 2 gives 0 or
	/// 1, which picks the tip. inviteNowAlertClicked is the close handler.
	/// </summary>
	public void showInviteFriendsDialog()
	{
		DebugUtility.Log ("LevelMap showInviteFriendsDialog");
        AlertController alertCtlr = AlertController.SharedInstance();
		if(alertCtlr)
		{
			string alert_header = CILocalizationManager.Instance().Get("invite_title");
			string[] keys = {"invite_tip1", "invite_tip2"};
			string alert_msg = CILocalizationManager.Instance().Get(keys[UnityEngine.Random.Range(0, 1000) % 2]);
			string button_title = CILocalizationManager.Instance().Get("invite_friends_label");
            string imageName = "invite_friends";
            string header = string.Empty;
			alertCtlr.InitAlertWithImage(alert_header, 
                                         alert_msg, imageName, header, 
			                             inviteNowAlertClicked,
			                             null, button_title,
			                             null, 0, AlertCloseButtonStatus.kDisplayClose);

			alertCtlr.m_alertType = AlertType.KAlertTypeInviteFriends;
			alertCtlr.setButtonColor(new Color(0.2314f, 0.349f, 0.596f));
			alertCtlr.Show();
		}
    }
	/// <summary>
	/// Callback of canShowDailyBonusUI. It does nothing once the next level is past the configured
	/// levels or inside the last zodiac. Otherwise, when val is true and a paywall after the next
	/// level exists but is not yet enabled, it shows the auto-unlock alert behind a blur.
	/// GetPaywallTypeAfterLevel returns -1 when there is no paywall.
	/// </summary>
	void checkForPaywallAutoUnlock(bool val)
	{
		DebugUtility.Log ("LevelMap checkForPayWallAutoUnlock");
		int current_level = CIGameManager.Instance().getNumberOfLevelsCompleted() + 1;
        
		Dictionary<string, System.Object> lastElement = CIGameEngine.Instance().mZodiacConfig[CIGameEngine.Instance().mZodiacConfig.Count -1] as Dictionary<string, System.Object>;
        int fromLevel = Convert.ToInt32(lastElement["from"]);
        Dictionary<String,System.Object> levelDetails = CIGameEngine.Instance().mLevelDetails;
        if((current_level >= levelDetails.Count) || (current_level >= fromLevel))
        {
            return;
        }
		if(current_level != 0)
		{
			int paywall_type = PaywallManager.SharedInstance().GetPaywallTypeAfterLevel(current_level);
			if(paywall_type != -1 && val && !PaywallManager.SharedInstance().IsPaywallEnabled((PaywallType) paywall_type))
			{
				CIScreenshotGrab.SharedInstance().addBlurBackground(autoPaywallUnlockAlert, - 100);
			}
		}
	}
	
	public void autoPaywallUnlockAlert()
	{
		int currentLevel = CIGameManager.Instance().getNumberOfLevelsCompleted() + 2;
		int to = Convert.ToInt32(mCurrentZodiacSignInfo["to"]);
		AlertController alertController = AlertController.SharedInstance();
		
		if(alertController)
		{
			string alertHeader = CILocalizationManager.Instance().Get("paywall_auto_unlocked");
			string alertMessage = CILocalizationManager.Instance().Get("paywall_auto_unlocked_desc");
			
			// Picks the new-zodiac text when the level after next passes to. Example: to 30 with
			// 29 levels done gives 31 > 30.
			if(currentLevel > to)
			{
				alertHeader = CILocalizationManager.Instance().Get("paywall_auto_unlocked_new_zodiac");
				alertMessage = CILocalizationManager.Instance().Get("paywall_auto_unlocked_desc_new_zodiac");
			}
			
			string buttonTitle = CILocalizationManager.Instance().Get("ok");
			
			alertController.m_alertType = AlertType.kAlertTypeSimple;
			alertController.Init(alertHeader, alertMessage, autoPaywallUnlockAlertCompleted,
			                     String.Empty, buttonTitle, AlertCloseButtonStatus.kDisplayClose);
			alertController.setButtonColor(new Color(0.34f, 0.65f, 0.086f));
			
			alertController.Show();
		}
	}
	
	/// <summary>
	/// Enables the paywall after the next level, then sets mCurrentLevel. Inside [from, to) it
	/// becomes the completed count. Outside that range it moves back to from, but only if it had
	/// left the zodiac's range. The map is shown zoomed when the level lies in [from - 1, to), and
	/// unzoomed otherwise.
	/// </summary>
	private void autoPaywallUnlockAlertCompleted(AlertCloseStatus inState)
	{
		int level = CIGameManager.Instance().getNumberOfLevelsCompleted() + 1;
		int index = PaywallManager.SharedInstance().GetPaywallTypeAfterLevel(level);
		
		PaywallManager.SharedInstance().EnablePaywall((PaywallType) index);
		int from = (Convert.ToInt32(mCurrentZodiacSignInfo["from"]));
		int to = (Convert.ToInt32(mCurrentZodiacSignInfo["to"]));
		if(level >= from  && level < to)
		{
			CIGamePlayer.Instance().mCurrentLevel = CIGameManager.Instance().getNumberOfLevelsCompleted();
		}
		else
		{
			if(CIGamePlayer.Instance().mCurrentLevel < from ||
			   CIGamePlayer.Instance().mCurrentLevel >= to)
			{
				CIGamePlayer.Instance().mCurrentLevel = from;
			}
		}
		bool zoom = (level >= from - 1 && level < to );
		if(zoom)
		{
			showLevelMap(true, false);
		}
		else
		{
			showLevelMap(false, false);
		}
    }
	
    /// <summary>
    /// Any close state restores the map and the bolt label. Only OK opens the invite dialog.
    /// </summary>
    private void inviteNowAlertClicked(AlertCloseStatus inState)
    {
        if(inState == AlertCloseStatus.kAlertCloseStatusOk)
        {
            FacebookInterface.SharedInstance().showInviteFriendsDialogue(inviteFriendsCallBack);
        }
        UpdateBoltNumberLabel();
        gameObject.SetActive(true);
    }
	
	/// <summary>
	/// Credits bolts per invited friend while the offer is available. The amount is the first
	/// invite_bonus entry's count times the number of friends invited; for example 10 × 3 = 30 is
	/// added to cash_balance. Today's date string is stored as InvitedDate.
	/// </summary>
	private void inviteFriendsCallBack(System.Object obj)
	{
		int invited_friends_count = Convert.ToInt16(obj);
		
		if(invited_friends_count > 0 && CIUtilities.isInviteFriendsOfferAvailable())
		{
			PlayerPrefs.SetString("InvitedDate", System.DateTime.Now.Date.ToString());
			var tableArray = (List<System.Object>) CIGameEngine.Instance().mGameSettings["invite_bonus"];
			Dictionary<string, System.Object> gameSettings = (Dictionary<string, System.Object>) tableArray[0];
			int getCount = Convert.ToInt32(gameSettings["count"]);
			int cash_balance = CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);
			getCount = getCount * invited_friends_count;
			
			CIGamePlayer.Instance().SetIntInProgress("cash_balance",cash_balance + getCount);
			showInviteFrndsBonus(getCount);
		}
	}
	
	/// <summary>
	/// Formats invite_bonus_message with the bolt count and the localized bolt word. The alert
	/// shows at once if a blur background already exists, otherwise after one is added.
	/// </summary>
	private void showInviteFrndsBonus(int count)
	{
		string prefix = null;
		string title = CILocalizationManager.Instance().Get("invite_bonus");
		string closeButtonTitle = CILocalizationManager.Instance().Get("continue");
		string imageName = null;
		string imageFont = null;
		
		string message = CILocalizationManager.Instance().Get("invite_bonus_message");
		
		prefix = string.Format(message,count,CILocalizationManager.Instance().Get("Bolts"));
		imageFont = "Bolts_header";
		
		imageName = "bolt";
		AlertController alertController = AlertController.SharedInstance();
		
		if(null != alertController)
		{
			alertController.InitAlertWithImage(title, prefix, imageName, CILocalizationManager.Instance().Get(imageFont), inviteBonusCompleted, null, closeButtonTitle, null, count, AlertCloseButtonStatus.kDisplayClose);
			alertController.m_alertType = AlertType.kAlertTypeWithImage;
			if(CIScreenshotGrab.SharedInstance().isBlurBackgroundAvailable())
			{
				postShowInviteBonus();
			}
			else
			{
				CIScreenshotGrab.SharedInstance().addBlurBackground(postShowInviteBonus, 1001);
			}
        }
    }
	
	private void postShowInviteBonus()
	{
		AlertController alertCtlr =  AlertController.SharedInstance();
		alertCtlr.Show();
	}
	
	private void inviteBonusCompleted(AlertCloseStatus closeStatus)
	{
		UpdateBoltNumberLabel();
		gameObject.SetActive(true);
		DebugUtility.Log ("BONUS COMPLETED");
	}

	/// <summary>
	/// Marks the quest as begun, swaps the map for the quest view and starts it. showLevelMap
	/// routes here when a quest is active and no next-level animation is pending.
	/// </summary>
	void questBeginButtonAction()
	{
		CIUtilities.PlaySound(mClickSound);
		CIGamePlayer.Instance().mQuestState = CIQuestState.eQuestBegin;
		gameObject.SetActive(false);
		mQuestObject.SetActive(true);
		CIGameManager.Instance().animateDialog(mQuestObject, iTween.Hash("x", -1, "time", 0.8));
		CIQuestController controller = mQuestObject.GetComponent<CIQuestController>();
		controller.showQuestAction();
	}

	/// <summary>
	/// Reached from showLevelMap when a quest level was just finished. It adds one to the current
	/// paywall's quest progress, stamps it with DateTime.Now.Ticks, and reopens the quest view.
	/// </summary>
	void questEndButtonAction()
	{
		int progress = PaywallManager.SharedInstance().getQuestProgress(PaywallManager.SharedInstance().mCurrentPaywall);
		progress += 1;
		PaywallManager.SharedInstance().setQuestProgress(PaywallManager.SharedInstance().mCurrentPaywall, progress );
		PaywallManager.SharedInstance().setQuestTimeStamp(PaywallManager.SharedInstance().mCurrentPaywall, DateTime.Now.Ticks);
		CIQuestController controller = mQuestObject.GetComponent<CIQuestController>();
		gameObject.SetActive(false);
		mQuestObject.SetActive(true);
		CIGameManager.Instance().animateDialog(mQuestObject, iTween.Hash("x", -1, "time", 0.8));
		
		controller.showQuestAction();
	}

	/// <summary>
	/// Leaves for the main menu. It unloads the zodiac atlas after 0.2 s, stops both music tracks,
	/// broadcasts End to all objects, switches scene and sets mGoToLevelMap.
	/// </summary>
	public void closeButtonAction()
	{
		if(CIGamePlayer.Instance().isAnimating())
		{
			return;
		}
		
		Invoke ("unloadZodiacJoinAtlas", 0.2f);
		
		CIMainController.Instance().playGameMusic(false);
		CIMainController.Instance().levelMapMusic(false);
		CIUtilities.PlaySound(mClickSound);
		
		NGUITools.Broadcast("End");
		CIMainController.SwitchScene("CIMainMenu", true);
		CIGamePlayer.Instance ().mGoToLevelMap = true;
		
	}
    
	void unloadZodiacJoinAtlas()
	{
		DebugUtility.Log ("LevelMap unloadZodiacJoinAtlas");
		ResolutionSwitchController.CIResolutionSwitchController.SharedInstance().unloadOnlyCurrentZodiacSignAtlas();
	}

    /// <summary>
    /// The tapped object is a cell button. Child 8 of its parent is the label that refreshLevels
    /// filled with the level number, so the level is parsed back from that text. Taps are refused
    /// while the spinner or an animation runs, past the configured level count, on locked levels,
    /// and beyond the next playable level. With no lives left, the out-of-lives flow opens instead.
    /// </summary>
    public void levelBeginAction()
    {
		if(m_activityIndicator.IsAnimating() == true)
		{
			return;
		}
		
		if(CIGamePlayer.Instance().isAnimating())
        {
            return;
        }
        GameObject go = UICamera.currentTouch.current;
        
        if(go == null)
        {
            return;
        }
        
        UILabel label = go.transform.parent.GetChild(8).gameObject.GetComponent<UILabel>();
        
        int level = Convert.ToInt32(label.text);
        
        if(level > CIGameEngine.Instance().mLevelDetails.Count)
        {
            return;
        }
        
        int numberOfLevelComplated = CIGameManager.Instance().getNumberOfLevelsCompleted();
        if(PaywallManager.SharedInstance().isLevelLocked(level))
        {
            return;
        }
        
        if(level > numberOfLevelComplated + 1)
        {
            return;
        }
        
		PowerupManager power_up_manager = PowerupManager.SharedInstance();
        if((int)Convert.ToDecimal(power_up_manager.GetPowerupValue(PowerupType.kPowerupTypeSaveMe, 4, PowerupParam.kPowerupParamValue)) <= 0)
        {
            showOutOfLives();
            return;
        }
        
        // From level 12 on, the enableInverteBoard preference is set to 1.
        if(level > 11)
        {
            PlayerPrefs.SetInt("enableInverteBoard", 1);
        }
        
		CIGamePlayer.Instance().mCurrentLevel = level;
        
		CIGameScreen game_screen = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
		gameObject.SetActive(false);
        game_screen.levelBegin();
        GameConfigManager.SharedInstance().UpdateGameConfigIfRequired();
        CIMainController.Instance().playGameMusic(false);
        CIMainController.Instance().levelMapMusic(false);
    }
	
	/// <summary>
	/// The first time the player runs out of lives (no LifeGifted key), free lives are granted.
	/// After that, the out-of-lives controller opens.
	/// </summary>
	void showOutOfLives()
	{
		if(!PlayerPrefs.HasKey("LifeGifted"))
		{
			CIScreenshotGrab.SharedInstance().addBlurBackground(giftLifeForFirstTime, -100);
		}
		else
		{
			CIScreenshotGrab.SharedInstance().addBlurBackground(postShowOutOfLives, -100);
		}
	}
	
	/// <summary>
	/// Adds 5 of the powerup with id 204 before showing the alert. The alert image is the powerup's
	/// image name plus _normal, and the alert has no close button.
	/// </summary>
	void giftLifeForFirstTime()
	{
		AlertController alertcontroller = AlertController.SharedInstance();
		PowerupManager power_up_manager = PowerupManager.SharedInstance();
        string message = CILocalizationManager.Instance().Get("gifted_life_desc");
		string header = CILocalizationManager.Instance().Get("gifted_life_title");
		string button = CILocalizationManager.Instance().Get("continue");
		int id = 204;
		
		if(null != alertcontroller)
		{
			string imagefontname = string.Empty;
            
            string textureName = power_up_manager.GetPowerupValue(id, PowerupParam.kPowerupParamImage) as string;
			int save_me_amount = 5;
			string til_til_normal = textureName + "_normal";
			
			power_up_manager.AddPowerup(id, save_me_amount);
			
			alertcontroller.InitAlertWithImage(header, message, til_til_normal, imagefontname, giftLifeAlertCompleted, null, button, mAlertSound, save_me_amount,AlertCloseButtonStatus.kDisplayNoClose);
			alertcontroller.m_alertType = AlertType.kAlertTypeWithImage;
			
            alertcontroller.Show();
        }
    }
	
	private void giftLifeAlertCompleted(AlertCloseStatus closeStatus)
	{
		// Setting LifeGifted makes the free lives a one-time grant for showOutOfLives and
		// addLifeFromStore.
		PlayerPrefs.SetInt("LifeGifted", 1);
        OnPurchasedLife();
        UpdateAddLifeButton();
    }
	
	void postShowOutOfLives()
	{
        // The grid is hidden while the out-of-lives view shows. lifeAlertClicked and
        // postOutOfLifeAlert activate it again.
        mLevelMapGrid.SetActive(false);
        VCOutOfLivesController.SharedInstance().showOutOfLives(outOfLifeAlert, null);
        gameObject.SetActive(false);
    }
	
	private void lifeAlertClicked(AlertCloseStatus inState)
	{
        mLevelMapGrid.SetActive(true);
		if(inState == AlertCloseStatus.kAlertCloseStatusOk)
		{
			CIUtilities.PlaySound(mClickSound);
            CIScreenshotGrab.SharedInstance().addBlurBackground(ShowIAPDialogForLife, -100);
		}
	}
    
	/// <summary>
	/// Returns LevelNumbers[index]. It returns 0 when no zodiac is set, or logs an error and
	/// returns 0 when the index is out of range or LevelNumbers is not built yet.
	/// </summary>
	int getLevelNumFromIndex(int index)
	{
		int retVal = 0;
        
        if(mCurrentZodiacSignInfo != null)
        {
		  try
		  {
			retVal = LevelNumbers[index];
		  }
		  catch
		  {
			Debug.LogError("Not enough Levels for Zodiac!");
		  }
        }
        
		return retVal;
	}
    
    /// <summary>
    /// Maps a level to a grid index. The offset is inLevel - from + 1, plus the paywalls counted
    /// before the level, plus one more when the paywall after this level is unlocked and the level
    /// is not the zodiac's first. With no paywalls counted, the result is one past the level's own
    /// cell, so callers subtract 1 to reach it. Example: from 21, level 23 gives 3, and
    /// LevelNumbers[2] is 23.
    /// </summary>
    int getIndexFromLevelNum(int inLevel)
    {
        
		int retVal = 0;
        
		int from = Convert.ToInt32(mCurrentZodiacSignInfo["from"]);
		int to = Convert.ToInt32(mCurrentZodiacSignInfo["to"]);
		
		int numPaywalls = PaywallManager.SharedInstance().GetNumberOfPaywallBefore(from, to ,inLevel);
		if(isPaywallUnlocked(inLevel) && inLevel != from )
		{
			numPaywalls += 1;
		}
        
		// Levels more than one below from are shifted up by one before the offset is computed.
		if(inLevel < (from - 1))
		{
			inLevel += 1;
		}
		
		retVal = inLevel - from + numPaywalls + 1;
        
        return retVal;
    }

	/// <summary>
	/// Corner tests for a serpentine grid of mNumberOfItemsInRow columns; rows counted from 0
	/// alternate direction. A cell is top-left only on even rows where level % 5 == 1. Examples:
	/// level 1 (row 0) and level 11 (row 2) are; level 6 (row 1) is not.
	/// </summary>
	bool isLeftTopCell(int index)
	{
		
		int level = getLevelNumFromIndex(index);

		int rows = (level - 1)/ mNumberOfItemsInRow;
		
		var retVal = (rows %2 == 0) ? level % mNumberOfItemsInRow == 1:level % mNumberOfItemsInRow == 0;
		
		if(retVal)
		{
			retVal = (rows%2 == 0);
		}

		return retVal;
	}

	/// <summary>
	/// Bottom-left: odd rows where the level is a multiple of 5, for example level 10 in row 1.
	/// </summary>
	bool isLeftBottomCell(int index)
	{
		int level = getLevelNumFromIndex(index);
		int rows = (level-1)/mNumberOfItemsInRow;
		var retVal = (rows % 2 == 0) ? level % mNumberOfItemsInRow == 1:level % mNumberOfItemsInRow == 0;
		if(retVal)
		{
			retVal = !(rows % 2 == 0);
		}
		
		return retVal;
	}

	/// <summary>
	/// Bottom-right: even rows where the level is a multiple of 5, for example level 5 in row 0.
	/// </summary>
	bool isRightBottomCell(int index)
	{
		int level = getLevelNumFromIndex(index);
		int rows = (level - 1)/mNumberOfItemsInRow;
		var retVal = (rows%2 == 0) ? level % mNumberOfItemsInRow == 0:level % mNumberOfItemsInRow == 1;
		if(retVal)
		{
			retVal = (rows%2 == 0);
		}
		
		return retVal;
	}
	
	/// <summary>
	/// Top-right: odd rows where level % 5 == 1, for example level 6 in row 1.
	/// </summary>
	bool isRightTopCell(int index)
	{
		int level  = getLevelNumFromIndex(index);
		
        int rows = (level -1)/mNumberOfItemsInRow;
		
		var retVal = (rows % 2 == 0) ? level % mNumberOfItemsInRow == 0:level % mNumberOfItemsInRow == 1;
		if(retVal)
		{
			retVal = !(rows%2 == 0);
		}
        
		return retVal;
	}

	/// <summary>
	/// Position counted from the other end of the row for a 1-based index. Index 1 gives 5; index 7
	/// is column 2 and gives 4.
	/// </summary>
	int getRowComplement(int index)
	{
		int level = (index - 1) % mNumberOfItemsInRow + 1;
		
		int retVal = (mNumberOfItemsInRow + 1) - level;
		return retVal;
	}
	
	/// <summary>
	/// Ignored while animating. Before the first gift, it grants the free lives. After that it
	/// opens the store only below five lives, so with five or more a tap does nothing beyond the
	/// click.
	/// </summary>
	public void addLifeFromStore()
	{
		if(CIGamePlayer.Instance().isAnimating())
		{
			return;
		}
        	
		CIUtilities.PlaySound(mClickSound);
		if(!PlayerPrefs.HasKey("LifeGifted"))
		{
			CIScreenshotGrab.SharedInstance().addBlurBackground(giftLifeForFirstTime, -100);
		}
		else
		{
			// Dont purchase life if power up available
			PowerupManager power_up_manager = PowerupManager.SharedInstance();
            int chances = (int)Convert.ToDecimal(power_up_manager.GetPowerupValue(PowerupType.kPowerupTypeSaveMe, 4, PowerupParam.kPowerupParamValue)) ;
			if(chances  < 5)
            {
                CIScreenshotGrab.SharedInstance().addBlurBackground(postAddLifeFromStore, 1001);
            }
        }
    }
    void postAddLifeFromStore()
    {
        VCOutOfLivesController.SharedInstance().showOutOfLives(outOfLifeAlert, null);
        gameObject.SetActive(false);
    }

	/// <summary>
	/// Close handler of the out-of-lives controller. It restores the blur depth, the bolt label and
	/// input, then schedules both the map restore and showLevelMap 0.01 s later.
	/// </summary>
	void outOfLifeAlert(AlertCloseStatus inState)
	{
		CIScreenshotGrab.SharedInstance().revertBlurBackgroundDepth();
		UpdateBoltNumberLabel();
		BlockEvents(false);
		Invoke("postOutOfLifeAlert", 0.01f);
		Invoke("showLevelMap", 0.01f);
	}

	/// <summary>
	/// Makes the map visible at full alpha, reactivates the grid and redraws the lives. Several
	/// visibility handlers schedule it after a dialog closes.
	/// </summary>
	void postOutOfLifeAlert()
	{
		gameObject.GetComponent<UIWidget>().alpha = 1.0f;
		gameObject.SetActive(true);
		
		mLevelMapGrid.SetActive(true);
		OnPurchasedLife();
	}

	/// <summary>
	/// iTween onUpdate target that fades the top panel, bottom panel and zodiac map together.
	/// </summary>
	void updateAlphaOfGameObject(float value)
	{
		mTopPanel.GetComponent<UIWidget>().alpha =  value;
		mBottomPanel.GetComponent<UIWidget>().alpha =  value;
        mZodiacLevelMap.alpha = value;

	}
	
	public void mailIcon()
	{
		if(CIGamePlayer.Instance().isAnimating())
		{
			return;
		}
		
		CIUtilities.PlaySound(mClickSound);
	}

	/// <summary>
	/// Shows the combo offer only when the daily bonus dialog is not active. It records today's
	/// date, so displayComboOffer skips the automatic panel for the rest of that day.
	/// </summary>
	void displayOfferPanel()
    {
        if(!DailyBonusController.SharedInstance().isActive())
        {
            PlayerPrefs.SetString("OfferAlreadyDisplayed", System.DateTime.Now.Date.ToString());
            int count = mCombopackObject.GetComponent<ComboPackButton>().setComboPackVariable(OfferLocation.kOfferLocationLevelMap);
            BoosterOfferIAPDialog.SharedInstance().mShow =  true;
            PowerupManager.SharedInstance().ShowBuyDialogForPowerup(count, PowerupConfigType.kPowerupConfigComboPack, null);
        }
    }
    
    /// <summary>
    /// Hides the combo button, then queries the booster offer. If an offer is running, the panel
    /// opens automatically after 0.8 s at most once per calendar day, the combo button scales in
    /// over 0.8 s, and the reward video tag is hidden. With no offer, the reward tag shows only
    /// when ads may show and a rewarded video is available and enabled.
    /// </summary>
    public void displayComboOffer()
    {
        mCombopackObject.SetActive(false);
        bool isOfferAvailable = false;
        BoosterOfferIAPDialog.SharedInstance().setOfferLocation(OfferLocation.kOfferLocationLevelMap);
        BoosterOfferIAPDialog.SharedInstance().unAvailableGameBoosterId();
        BoosterOfferIAPDialog.SharedInstance().getOfferRemainingTime(ref isOfferAvailable);
        if(isOfferAvailable)
        {
			string alreadyOfferDisplayed = string.Empty;
			if(PlayerPrefs.HasKey("OfferAlreadyDisplayed"))
			{
				alreadyOfferDisplayed = PlayerPrefs.GetString("OfferAlreadyDisplayed");
			}
			if(alreadyOfferDisplayed != System.DateTime.Now.Date.ToString())
			{
				Invoke("displayOfferPanel", 0.8f);
			}
            Vector3 scale = new Vector3(0.0f, 0.0f, 0.0f);
            mCombopackObject.transform.localScale = scale;
            iTween.ScaleTo(mCombopackObject, iTween.Hash("x", 1, "y", 1, "time", 0.8f));
            mCombopackObject.SetActive(isOfferAvailable);
            mRewardVideoTag.SetActive(false);
        }else if(CIAdManager.SharedInstance().canShowVideoAdd() &&
                CIAdManager.SharedInstance().isRewardVideoAvailable() &&
                CIAdManager.SharedInstance().isRewardVideoEnabled())
        {
            mRewardVideoTag.SetActive(true);
        }
        else
        {
            mRewardVideoTag.SetActive(false);
        }
    }
    
    /// <summary>
    /// Hides the reward video tag unless ads may show and a rewarded video is available and
    /// enabled. It never turns the tag on.
    /// </summary>
    void updateFreeLabelDisplay()
    {
        if(CIAdManager.SharedInstance().canShowVideoAdd() &&
                CIAdManager.SharedInstance().isRewardVideoAvailable() &&
                CIAdManager.SharedInstance().isRewardVideoEnabled())
        {
        }else
        {
            mRewardVideoTag.SetActive(false);
        }
    }
	/// <summary>
	/// Opens the map. It syncs levels if requested, refreshes the top bar and music, raises the
	/// animating flag, and picks and loads the zodiac. A quest or an open booster offer panel can
	/// end it early. Otherwise shouldAnimateZodiac chooses between two paths: the normal
	/// scroll-and-move sequence, or the zodiac-change sequence with the join animation. shouldZoom
	/// applies only to the first path.
	/// </summary>
	public void showLevelMap(bool shouldZoom = true, bool shouldAnimateZodiac = false, bool shouldTween = true)
	{	
		DebugUtility.Log ("LevelMap showLevelMap");
		// After a Facebook level sync, the current level becomes the completed count when at least
		// one level is done. The zodiac preference is set from that level, and the virtual
		// background takes the current background atlas.
		if(FacebookInterface.SharedInstance().mShouldSyncLevels)
		{
            CIGamePlayer.Instance().mCurrentLevel = (CIGameManager.Instance().getNumberOfLevelsCompleted() < 1) ? CIGamePlayer.Instance().mCurrentLevel : CIGameManager.Instance().getNumberOfLevelsCompleted();
			FacebookInterface.SharedInstance().mShouldSyncLevels = false;
            int level = CIGamePlayer.Instance().mCurrentLevel;
            PlayerPrefs.SetString("currentZodiacName", getZodiacNameFromLevel(level));
			
			mVirtualBackground.SetActive(false);
			mVirtualBackground.GetComponent<UISprite>().atlas = BakgroundReferenceAtlas.replacement;
			mVirtualBackground.SetActive(true);
		}
        
        updateTopButtonPositions();
        screenTapped = false;
		
        if(GameConfigManager.SharedInstance().canShowHasGameDialogue())
        {
          GameConfigManager.SharedInstance().showFacebookLogin();
        }
        CIMainController.Instance().playGameMusic(false);
        CIMainController.Instance().levelMapMusic(true);
        UpdateBoltNumberLabel();
        CIGamePlayer.Instance().setAnimating(true);

        // Sets the enableInverteBoard preference once the current level reaches 11.
        if(CIGamePlayer.Instance().mCurrentLevel >= 11)
        {
            PlayerPrefs.SetInt("enableInverteBoard", 1);
        }

		if(canShowDecrementedvalueForTrivia())
		{
			UpdateTriviaNumberLabel(CIGameManager.Instance().getNumberOfLevelsCompleted()-1);
		}
		else
		{
            UpdateTriviaNumberLabel(CIGameManager.Instance().getNumberOfLevelsCompleted());
        }

        // While the booster offer panel is open the method stops here, skipping deleteGame, the
        // zodiac load and the map setup below.
        if(BoosterOfferIAPDialog.SharedInstance().isOfferPanelVisible())
        {
            return;
        }
        
        CIGamePlayer.Instance().deleteGame();
        
        // The zodiac is chosen before loadCurrentZodiac runs, because loadCurrentZodiac only acts
        // when the stored name differs from the loaded one.
        setZodiacFromCurrentLevel(shouldAnimateZodiac);
        displayComboOffer();
		loadCurrentZodiac(true);
		mZodiacLevelMap.alpha = 0.0f;

		// Returning with no lives cancels any quest state, so the quest branch below does not run.
		if(CIGamePlayer.Instance().mShowNextLevelAnim == LevelMapState.eShowOutOfLives)
		{
			CIGamePlayer.Instance().mQuestState = CIQuestState.eQuestNone;
		}
		
		// With a quest active, the quest screen replaces the map: after a finished level the quest
		// step ends, otherwise the quest begins.
		if(CIGamePlayer.Instance().mQuestState != CIQuestState.eQuestNone)
		{
			if(CIGamePlayer.Instance().mShowNextLevelAnim == LevelMapState.eShowNextLevelAnimAndProceed ||
				CIGamePlayer.Instance().mShowNextLevelAnim == LevelMapState.eJustShowNextLevelAnim)
			{
				CIScreenshotGrab.SharedInstance().addBlurBackground(questEndButtonAction, -100);
			}
			else
			{
				CIScreenshotGrab.SharedInstance().addBlurBackground(questBeginButtonAction, -100);
			}
			return;
		}
		
        gameObject.SetActive(true);
        mTopPanel.SetActive(true);
		mLifeUpdater.updateLifeSprites(0.0f);
        UpdateAddLifeButton();

		if(!shouldAnimateZodiac)
		{
			// Normal entry: the panels start transparent and the content can jump to maximum zoom.
			// scollToCurrentPos centres the view and fades it in, and levelMoveAnim runs 1.5 s
			// later.
			mTopPanel.GetComponent<UIWidget>().alpha =  0.0f;
			mBottomPanel.GetComponent<UIWidget>().alpha =  0.0f;
            mZodiacLevelMap.alpha = 0.0f;
            float zoomValue = mLevelMapHolder.GetComponent<ZoomScrollRect>().maxScale;
			if(shouldZoom)
			{
				updateZoomScaleValue(zoomValue);
			}
            mLevelMapHolder.GetComponent<ScrollRectEnsureVisible>()._Snap = true;
			scollToCurrentPos();
			Invoke("levelMoveAnim", 1.5f);
		}
		else
		{
            // Zodiac-change entry, used by nextZodiac: cells are rebuilt with dim joins and hidden
            // stickies at minimum zoom. When the completed count lies in [from - 1, to - 1),
            // joinEnableAnimation lights the path and zooms in. Otherwise enableJoins runs it
            // after 0.8 s without the zoom.
            refreshLevels();
			updateAlphaOfStickies(0.0f);
			for(int i = 0; i < mLevelMapGrid.transform.childCount; i++)
			{
				mLevelJoins.transform.GetChild(i).GetComponent<UISprite>().alpha = 0.07f;
			}
            mLevelMapHolder.GetComponent<ScrollRectEnsureVisible>()._Snap = false;
			float zoomValue = mLevelMapHolder.GetComponent<ZoomScrollRect>().minScale;
			mLevelMapHolder.transform.GetChild(0).GetComponent<RectTransform>().localScale = Vector3.one * zoomValue;
			mTopPanel.GetComponent<UIWidget>().alpha =  1.0f;
			mBottomPanel.GetComponent<UIWidget>().alpha =  1.0f;
			if(!shouldTween)
			{
                iTween.ValueTo (base.gameObject, iTween.Hash ("from", 0, "to", 1.0f, "time", 0.8f, "onUpdate", "updateAlphaOfZodiacLevelMap", "easetype", iTween.EaseType.linear));
			}
			int num_levels = CIGameManager.Instance().getNumberOfLevelsCompleted();
			int from = (Convert.ToInt32(mCurrentZodiacSignInfo["from"]));
			int to = (Convert.ToInt32(mCurrentZodiacSignInfo["to"]));
			bool showJoinAnimation = (num_levels >= (from - 1) && num_levels < to - 1);
			CIGamePlayer.Instance().setAnimating(true);

			if(showJoinAnimation)
			{
				StartCoroutine(joinEnableAnimation(true));
			}
			else
			{
				Invoke ("enableJoins", 0.8f);
			}
		}
        
		// Left off here. levelMoveAnim and postLevelMoveAnim switch it back on.
		setEventSystemState(false);
	}
	
	/// <summary>
	/// A pending push value of 2 opens the daily bonus, but only when the messages view is closed
	/// and the map is active; the value is then cleared. The animating flag is cleared first
	/// because DailyBonusAction returns while it is set.
	/// </summary>
	void invokeDailyBonusFromNotification()
	{
		int notification = PlayerPrefs.GetInt("handle_push_notification", 0);
		if((notification == 2) && !mMyMessagesObject.activeSelf && gameObject.activeSelf)
		{
			CIGamePlayer.Instance().setAnimating(false);
			DailyBonusAction();
			PlayerPrefs.SetInt("handle_push_notification", 0);
		}
	}
	
	/// <summary>
	/// A pending push value of 3 opens the quest display under the same conditions. If those
	/// conditions do not hold, the value is still cleared and the request is dropped.
	/// </summary>
	void invokeQuestFromNotification()
	{
		int notification = PlayerPrefs.GetInt("handle_push_notification", 0);
		if((notification == 3) && !mMyMessagesObject.activeSelf && gameObject.activeSelf)
		{
			PlayerPrefs.SetInt("handle_push_notification", 0);
			CIGamePlayer.Instance().setAnimating(false);
			questDisplayAction();
		}
		else if(notification == 3)
		{
			PlayerPrefs.SetInt("handle_push_notification", 0);
		}
	}

	void enableJoins()
	{
		StartCoroutine(joinEnableAnimation(false));
	}
	
	/// <summary>
	/// The tween is named so updateAlphaOfStickies can stop it by name when the screen is tapped.
	/// </summary>
	void fadeINStickies()
	{
		iTween.ValueTo (base.gameObject, iTween.Hash ("name", "tweenStickies", "from", 0, "to", 1, "delay", 0.2f, "time", 1.0f, "onUpdate", "updateAlphaOfStickies"));
	}
	
	/// <summary>
	/// The sticky notes live under child 4 of the grid's parent. A tap during the fade stops the
	/// tween and shows them fully.
	/// </summary>
	void updateAlphaOfStickies(float alpha)
	{
		if(screenTapped)
		{
			iTween.StopByName("tweenStickies");
			skipTweeningStickies(1.0f);
		}
		
		Transform no_mask_mask_container = mLevelMapGrid.transform.parent.GetChild(4);
		no_mask_mask_container.GetComponent<UIWidget>().alpha = alpha;
	}
	
	void skipTweeningStickies(float alpha)
	{
		Transform no_mask_mask_container = mLevelMapGrid.transform.parent.GetChild(4);
		no_mask_mask_container.GetComponent<UIWidget>().alpha = alpha;
	}
	
	/// <summary>
	/// Sets the alpha of the button sprite on child 4 of every cell.
	/// </summary>
	void updateAlphaOfLevelCell(float alpha) 
	{
		for(int i = 0; i < mLevelMapGrid.transform.childCount; i++)
		{
			GameObject cell = mLevelMapGrid.transform.GetChild(i).gameObject;
			cell.transform.GetChild(4).gameObject.GetComponent<UISprite>().alpha = alpha;
		}
	}
	
	/// <summary>
	/// Coroutine. After one second it lights the join of each completed level in turn, 0.05 s
	/// apart, with a click on every tenth index, and stops early on a tap. It then fades the
	/// stickies in. With shouldZoom, it tweens the zoom from the current scale to maxScale and
	/// calls centerScroll when done; without it, centerScroll runs at once. The animating flag is
	/// cleared as soon as the zoom tween has started.
	/// </summary>
	System.Collections.IEnumerator joinEnableAnimation(bool shouldZoom = true)
	{
		float delay = 1.0f;
		yield return new WaitForSeconds(delay);
        
		int num_levels = CIGameManager.Instance().getNumberOfLevelsCompleted();
		CIGamePlayer.Instance().setAnimating(true);
		for(int i = 0; i < mLevelMapGrid.transform.childCount;i ++)
		{
			//Play The UnlockEffect One Cell at a Time
			int level = getLevelNumFromIndex(i);
			// Applies only once the completed count has reached the zodiac's first level. Joins of
			// levels up to the completed count are lit.
			if(level < (num_levels + 1) && num_levels >= Convert.ToInt32(mCurrentZodiacSignInfo["from"]) && level < (num_levels + 1))
			{
				mLevelJoins.transform.GetChild(i).GetComponent<UISprite>().alpha = 1.0f;
				
				if(i % 10 == 0)
				{
					CIUtilities.PlaySound(mClickSound);
				}
				yield return new WaitForSeconds(0.05f);
			}
			
			if(screenTapped == true)
			{
				break;
			}
		}
		
		fadeINStickies();
		
		float minZoomValue = mLevelMapHolder.transform.GetChild(0).GetComponent<RectTransform>().localScale.x;
		float maxZoomValue = mLevelMapHolder.GetComponent<ZoomScrollRect>().maxScale;
		if(shouldZoom)
		{
			iTween.ValueTo(base.gameObject, iTween.Hash("from", minZoomValue, "to", maxZoomValue, "time", 1.0f,
			                                            "delay", 0.3f, "onUpdate", "updateZoomScaleValue", "oncomplete", "centerScroll", "oncompletetarget", base.gameObject));
			
		}
		else
		{
			centerScroll ();
		}
		
		CIGamePlayer.Instance().setAnimating(false);
	}
	
	/// <summary>
	/// Uses the same selection as joinEnableAnimation without the delays. Update calls it to finish
	/// the path at once on a tap.
	/// </summary>
	void updateJoinAlphaValue(float value)
	{
		int num_levels = CIGameManager.Instance().getNumberOfLevelsCompleted();
		for(int i = 0; i < mLevelMapGrid.transform.childCount;i ++)
		{
			int level = getLevelNumFromIndex(i);
			if(level < (num_levels + 1) && num_levels >= Convert.ToInt32(mCurrentZodiacSignInfo["from"]) && level < (num_levels + 1))
			{
				mLevelJoins.transform.GetChild(i).GetComponent<UISprite>().alpha = value;
			}
		}
	}

	/// <summary>
	/// Resets mCurrentLevel to the completed count and centres between the completed level's cells,
	/// using the threshold rule from scollToCurrentPos. It then schedules levelMoveAnim after 1.5
	/// s. It runs as the zoom tween's oncomplete in joinEnableAnimation.
	/// </summary>
	public void centerScroll()
	{
		int level = CIGameManager.Instance().getNumberOfLevelsCompleted();
		CIGamePlayer.Instance ().mCurrentLevel = level;
		
		int from = Convert.ToInt32(mCurrentZodiacSignInfo["from"]);
		int to = Convert.ToInt32(mCurrentZodiacSignInfo["to"]);
		
		mLevelMapHolder.GetComponent<ScrollRectEnsureVisible>()._Snap = false;
		
		level = level > 0 ? level : 1;
		if ((level + 1) == from && level <= from)
		{
			level = from;
		}
		
		if (level >= from && level < to)
		{
			ScrollRectEnsureVisible ensureVis = mLevelMapHolder.GetComponent<ScrollRectEnsureVisible> ();
			
			if(ensureVis != null)
			{
				Transform firstCell = mLevelMapGrid.transform.GetChild(getIndexFromLevelNum(level) - 1);
				Transform secondCell = mLevelMapGrid.transform.GetChild(getIndexFromLevelNum(level));

				Vector3 centerPos = Vector3.zero;
				if(firstCell && secondCell)
				{
					centerPos = (firstCell.position + secondCell.position) / 2.0f;
					ensureVis.CenterOnItem(centerPos, mBottomLeftAnchor, mTopLeftAnchor);
				}
				else if(firstCell)
				{
					centerPos = firstCell.position;
					ensureVis.CenterOnItem(centerPos, mBottomLeftAnchor, mTopLeftAnchor);
				}
				else if(secondCell)
				{
					centerPos = secondCell.position;
					ensureVis.CenterOnItem(centerPos, mBottomLeftAnchor, mTopLeftAnchor);
				}
			}
		}
		Invoke("levelMoveAnim", 1.5f);
	}

	/// <summary>
	/// Centres on the single cell at getIndexFromLevelNum(level) - 1, which shows that level when
	/// no paywalls are counted. Only levels in [from, to) move the view.
	/// </summary>
	public void centerScroll(int inLevel)
	{
		int level = inLevel;
		
		level = level > 0 ? level : 1;
		
		int from = Convert.ToInt32(mCurrentZodiacSignInfo["from"]);
		int to = Convert.ToInt32(mCurrentZodiacSignInfo["to"]);
		if (level >= from && level < to)
		{
			ScrollRectEnsureVisible ensureVis = mLevelMapHolder.GetComponent<ScrollRectEnsureVisible>();

			if (ensureVis != null)
			{
				GameObject mageTrans = mLevelMapGrid.transform.GetChild(getIndexFromLevelNum(level) - 1).gameObject;
				if (mageTrans != null)
				{
					RectTransform rTransform = mageTrans.GetComponent<RectTransform>();
					if (rTransform != null)
					{
						ensureVis.CenterOnItem(mageTrans, mBottomLeftAnchor, mTopLeftAnchor);
					}
				}
			}
		}
	}
	
	System.Collections.IEnumerator loadAnimForTopBar()
	{
		yield return new WaitForSeconds(0.5f);
	}
	
	int getScrollValue()
	{
		Dictionary<String,System.Object> levelDetails = CIGameEngine.Instance().mLevelDetails;
		int level = CIGamePlayer.Instance().mCurrentLevel > 0 ? CIGamePlayer.Instance().mCurrentLevel:CIGameManager.Instance().getNumberOfLevelsCompleted();
		int levelCount = levelDetails.Count;
        
        float val;
		float totalRows = (float) System.Math.Ceiling((levelCount/((float)mNumberOfItemsInRow))) ;
		totalRows = totalRows + Mathf.FloorToInt(totalRows / 2) - 1;
		float scrollRow = (float) System.Math.Ceiling((level / ((float) mNumberOfItemsInRow)));
		scrollRow = scrollRow + Mathf.FloorToInt(scrollRow / 2);
		val = (scrollRow - 1)/totalRows;
		val = 1.0f - val;
		
		return level;
	}
	
    /// <summary>
    /// Hides the grid while the store dialog for the life powerup is open.
    /// __ShowIAPDialogForLifeComplete shows it again.
    /// </summary>
    private void ShowIAPDialogForLife()
    {
        mLevelMapGrid.SetActive(false);
        PowerupManager power_up_manager = PowerupManager.SharedInstance();
        int typeID = power_up_manager.ConvertEnumToID(PowerupType.kPowerupTypeSaveMe, 4);
        power_up_manager.ShowBuyDialogForPowerup(typeID, __ShowIAPDialogForLifeComplete);
    }

    private void __ShowIAPDialogForLifeComplete()
    {
        mLevelMapGrid.SetActive(true);
    }
    
    /// <summary>
    /// Each handler is removed before it is added, so repeated calls keep a single subscription;
    /// OnApplicationPause calls this on resume. It also unloads unused assets and starts the daily
    /// bonus check when the free bolts credit is not shown. It animates the gift icon after 2 s,
    /// shows the player picture, requests friend progress and the message count, and checks gift
    /// moves after 3 s.
    /// </summary>
    void OnEnable()
	{
		DebugUtility.Log ("LevelMap OnEnable");
        PowerupManager.PurchaseBuySuccess -= OnPurchasedLife;
        PowerupManager.PurchaseBuySuccess += OnPurchasedLife;
       
        Resources.UnloadUnusedAssets();
        
        mTropiesIcon.GetComponent<UISprite>().spriteName = "googleplay_achievements";

        if(!Zalretra.GameManager.CIGameManager.Instance().canShowFreeBoltsCredit())
        {
            PowerupManager.SharedInstance().canShowDailyBonusUI(checkForPaywallAutoUnlock);
        }
        
        Invoke("animateDailyGiftIcon", 2.0f);
        DisplaySelfFBPicture(FacebookInterface.SharedInstance().getCurrentUser().m_id, false);
        
		GetFriendDetails();
		
        FBProfilePicTextureCache.OnFBProfilePicDownloded -= FBProfilePicDownlodHandler;
        FBProfilePicTextureCache.OnFBProfilePicDownloded += FBProfilePicDownlodHandler;
		UpdateMessageButton ();
		
		Invoke("giftMovesCheck", 3f);
        
        updateBoltButtonVisibility();
        invokeQuestFromNotification();
        
		VCStoreController.VCStoreVisibilityChanged -= OnVCStoreVisibilityChanged;
		AlertController.AlertVisibilityChanged -= HandleAlertVisibilityChanged;
		BoosterOfferIAPDialog.ComboOfferDialogVisibilityChanged -= BoosterOfferDialogueVisibilityChanged;
        
		VCStoreController.VCStoreVisibilityChanged += OnVCStoreVisibilityChanged;
		AlertController.AlertVisibilityChanged += HandleAlertVisibilityChanged;
		BoosterOfferIAPDialog.ComboOfferDialogVisibilityChanged += BoosterOfferDialogueVisibilityChanged;
        
		DailyBonusController.DailyBonusDialogVisibilityChanged -= dailyBonusDialogueVisibilityChanged;
		DailyBonusController.DailyBonusDialogVisibilityChanged += dailyBonusDialogueVisibilityChanged;
	}
	
	void giftMovesCheck()
	{
		// Runs 3 s after OnEnable and only while the map is active. ShowGiftMoves applies further
		// checks before anything opens.
		if(gameObject.activeSelf)
		{
			// The handler is removed before being added, so repeated calls subscribe it only once
			// until OnDisable.
			GiftMovesController.CanShowGiftMovesEvent -= ShowGiftMoves;
			GiftMovesController.CanShowGiftMovesEvent += ShowGiftMoves;
			mGiftMovesController.CanShowGiftMoves();
		}
	}
    /// <summary>
    /// Clears the picture holders and removes every subscription that OnEnable and giftMovesCheck
    /// added.
    /// </summary>
    void OnDisable()
    {
        if (null != m_fbProilePicHolders)
        {
            m_fbProilePicHolders.Clear();
        }
        PowerupManager.PurchaseBuySuccess -= OnPurchasedLife;
        FBProfilePicTextureCache.OnFBProfilePicDownloded -= FBProfilePicDownlodHandler;
        GiftMovesController.CanShowGiftMovesEvent -= ShowGiftMoves;

		VCStoreController.VCStoreVisibilityChanged -= OnVCStoreVisibilityChanged;
		AlertController.AlertVisibilityChanged -= HandleAlertVisibilityChanged;
		BoosterOfferIAPDialog.ComboOfferDialogVisibilityChanged -= BoosterOfferDialogueVisibilityChanged;
        
		DailyBonusController.DailyBonusDialogVisibilityChanged -= dailyBonusDialogueVisibilityChanged;
    }
	
	/// <summary>
	/// Returns false as soon as one note with a CIStickyNoteUnit reports open. Returns true when
	/// every checked note is closed, or when there is no holder yet.
	/// </summary>
	bool isAllStickyNotesClosed()
	{
		bool retVal = true;
		if(mStickyNotesHolder != null)
		{
			List<System.Object> dict_arr = mCurrentZodiacSignInfo["description_trivia"] as List<System.Object>;
			
			int count = dict_arr.Count > mStickyNotesHolder.transform.childCount ? mStickyNotesHolder.transform.childCount : dict_arr.Count;
			for(int i = 0; i < count; i ++)
			{
				if(mStickyNotesHolder.transform.GetChild(i).gameObject != null &&
				   mStickyNotesHolder.transform.GetChild(i).transform.GetChild(0).gameObject != null &&
				   mStickyNotesHolder.transform.GetChild(i).transform.GetChild(0).GetComponent<CIStickyNoteUnit>() != null)
				{
					retVal = mStickyNotesHolder.transform.GetChild(i).transform.GetChild(0).GetComponent<CIStickyNoteUnit>().isStickyNoteClosed();
					if(retVal == false)
					{
						break;
					}
				}
			}
		}
		return retVal;
	}
    
    /// <summary>
    /// On resume, an active map reruns OnEnable, which refreshes counts, friends and subscriptions.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == true)
        {
        }
        else{
            
            if(gameObject.activeSelf)
            {
			    OnEnable();
			}
		}
	}
	/// <summary>
	/// With a Facebook session, it requests the installed friends. Without one, it falls back to
	/// followers when there are any, and otherwise does nothing.
	/// </summary>
	void GetFriendDetails()
	{
		FacebookInterface faceBookInterface = FacebookInterface.SharedInstance();
        if (faceBookInterface.isSessionValid())
		{
		    faceBookInterface.GetInstalledFriends(FBFriendsHandler);
		}
		else if (FollowersManager.SharedInstance().getTotalNumberOfFollowers() > 0)
		{
			FollowersHandler();
		}
    }
    
	public void GetPlayersProgressFromServer(List<string> friendsList)
	{
		// Sends the friend ids together with the local completed count and level scores.
		// PlayersProgressHandler receives the reply.
		int level = CIGameManager.Instance().getNumberOfLevelsCompleted();
		Dictionary<string, object> levelScoreDict = CIGameManager.Instance().getLevelsScoresDict();
		// Get all prfiles including self profile
		ServerInterface.SharedInstance().GetPlayersProgress(friendsList, level, levelScoreDict, PlayersProgressHandler, true);
    }

	public void GetFollowersProgressFromServer(List<string> friendsList)
	{
		ServerInterface.SharedInstance().GetFollowersProgress(friendsList, FollowersProgressHandler, true);
	}

	/// <summary>
	/// Requests the followers' progress and their hint lists for the same id list.
	/// </summary>
	void FollowersHandler()
	{
		GetFollowersProgressFromServer(FollowersManager.SharedInstance().getCurrentFollowersId());
		PowerupManager.SharedInstance ().fetchFollowersHintListFromServer(FollowersManager.SharedInstance().getCurrentFollowersId(), null);
	}

    /// <summary>
    /// Reads the FacebookUser array under AllFriends and collects their ids. When there is at least
    /// one, it requests their progress and hint lists. A null response does nothing.
    /// </summary>
    void FBFriendsHandler(System.Object fbFriends) 
	{
		List<string> FBfriendsIdList = null;
        
		if (null != fbFriends)
		{
			FBfriendsIdList = new List<string>();
			Dictionary<string, System.Object> response = fbFriends as Dictionary<string, System.Object>;
			FacebookUser[] all_friends =  (FacebookUser[]) response["AllFriends"];
			
			foreach(FacebookUser user in all_friends)
			{
				FBfriendsIdList.Add(user.m_id);
			}
			
			if(null != FBfriendsIdList && 0 < FBfriendsIdList.Count)
			{
				// Fetch score and progress of all friends who are playing your game
				DebugUtility.Log ("LevelMapController: requesting player progress from server");
				GetPlayersProgressFromServer(FBfriendsIdList);
				PowerupManager.SharedInstance ().fetchFriendsHintListFromServer(FBfriendsIdList, null);
			}
		}
    }

	/// <summary>
	/// On success, builds mFriendsDetail from the progress list, with the player moved first, and
	/// places pictures on level cells and on the next-zodiac icon. Unlike PlayersProgressHandler,
	/// it leaves the score dictionary and the crowns alone.
	/// </summary>
	void FollowersProgressHandler(ServerResponse response)
	{
		if(response.m_status == eResponseStatus.Success)
		{
			Dictionary<string, System.Object> data = response.m_data as Dictionary<string, System.Object>;
			List<System.Object> progressList = data["progress"] as List<System.Object>;
			
			SwapUserWithFirstUserInPlayerProgress(progressList);
			
			int prev_level = -1;
			Dictionary<string, System.Object> friendsProgressDict;
			mFriendsDetail = new List<System.Object>();
			for(int i = 0; i < progressList.Count; i++)
			{
				Dictionary<string, System.Object> progressDict = progressList[i] as Dictionary<string, System.Object>;
                
				string fbid = progressDict["fbid"] as string;
				int level = (int)Convert.ToDecimal(progressDict["level"]);
				
				if(prev_level != level)
				{
					friendsProgressDict = new Dictionary<string, System.Object> { {kId, fbid}, 
						{kScore, level} };
					mFriendsDetail.Add(friendsProgressDict);
				}
			}
			ShowFBFriendOnLevelIcon();
			DisplayFriendsProfilePicOnNextZodiac();
		}
	}

	/// <summary>
	/// Also clears the local score dictionary before reading the reply. It then passes the crown
	/// list to displayCrownForCells, or an empty list when the reply has none.
	/// </summary>
	void PlayersProgressHandler(ServerResponse response) 
	{
		if(response.m_status == eResponseStatus.Success)
		{
			CIGameManager.Instance().clearLevelsScoreDict();
			Dictionary<string, System.Object> data = response.m_data as Dictionary<string, System.Object>;
			List<System.Object> progressList = data["progress"] as List<System.Object>;
			
			SwapUserWithFirstUserInPlayerProgress(progressList);
			
			int prev_level = -1;
			Dictionary<string, System.Object> friendsProgressDict;
			mFriendsDetail = new List<System.Object>();
			for(int i = 0; i < progressList.Count; i++)
			{
				Dictionary<string, System.Object> progressDict = progressList[i] as Dictionary<string, System.Object>;
				
				string	fbid = progressDict["fbid"] as string;
				int		level = (int)Convert.ToDecimal(progressDict["level"]);

				if(prev_level != level)
				{
					friendsProgressDict = new Dictionary<string, System.Object> { {kId, fbid}, 
																				  {kScore, level} };
					mFriendsDetail.Add(friendsProgressDict);
				}
			}
			ShowFBFriendOnLevelIcon();
			DisplayFriendsProfilePicOnNextZodiac();
			List<System.Object> crownList = data["crown"] as List<System.Object>;
			if(crownList != null )
			{
				displayCrownForCells(crownList);
			}
			else
			{
				crownList = new List<System.Object>();
				displayCrownForCells(crownList);
			}
			
		}
	}
	
	/// <summary>
	/// Moves the current player's entry to index 0 by swapping. If it is already first, or absent
	/// (FindIndex gives -1), the list is unchanged.
	/// </summary>
	void SwapUserWithFirstUserInPlayerProgress(List<object> progressList)
	{
		int currUserIdx = -1;
		string userId = FacebookInterface.SharedInstance().getCurrentUser().m_id;
		currUserIdx = progressList.FindIndex(delegate(object item)
			  {
			  	Dictionary<string, System.Object> itemInfo = item as Dictionary<string, System.Object>;
			  	string itemUserId = itemInfo["fbid"] as string;
			  	return itemUserId == userId;
			  });
		if(0 < currUserIdx)
		{
			object temp = progressList[0];
			progressList[0] = progressList[currUserIdx];
			progressList[currUserIdx] = temp;
		}
	}
	
	/// <summary>
	/// Registers the texture holder first, so a later download can find it. It then draws the
	/// cached texture now, or asks the cache to fetch it; the download reaches
	/// FBProfilePicDownlodHandler through the OnFBProfilePicDownloded event.
	/// </summary>
	void DisplayFBProfilePicture(string userId, UITexture cell)
	{
		AddFBProfilePicHolder(userId, cell);
		
		Texture2D cachedTexture = FBProfilePicTextureCache.SharedInstance().GetTextureInCache(userId);
		if(null == cachedTexture)
		{
			FBProfilePicTextureCache.SharedInstance().AddTextureToCache(userId);
		}
		else
		{
			FBProfilePicDownlodHandler(userId, cachedTexture);
		}
	}
	
	/// <summary>
	/// Does nothing without a session. With instantiate set and no picture object yet, it creates
	/// one. A newly instantiated object has no parent, so the parent lookup throws and the catch
	/// hides it until a placement path reparents and activates it. The texture sits at child 0 of
	/// child 0.
	/// </summary>
	void DisplaySelfFBPicture(string userId, bool instantiate = true)
	{
        if(FacebookInterface.SharedInstance().isSessionValid() == false)
        {
            return;
        }
        if(instantiate)
        {
            if(mUserProfilePicTexture == null && mUserProfilePicObj == null)
            {
                mUserProfilePicObj = Instantiate(Resources.Load("Prefabs/PlayerPicContainer")) as GameObject;
                mUserProfilePicObj.transform.localScale = Vector3.one;
				try
				{
					if(mUserProfilePicObj.transform.parent.gameObject.transform.parent.name != "LevelCells")
					{
						mUserProfilePicObj.SetActive(false);
					}
				}
				catch
				{
					mUserProfilePicObj.SetActive(false);
				}
            }
        }
		if(mUserProfilePicObj != null)
		{
			mUserProfilePicTexture = mUserProfilePicObj.transform.GetChild(0).transform.GetChild(0).GetComponent<UITexture>();
			AddFBProfilePicHolder(userId, mUserProfilePicTexture);
			Texture2D cachedTexture = FBProfilePicTextureCache.SharedInstance().GetTextureInCache(userId);
			if(null == cachedTexture)
			{
				FBProfilePicTextureCache.SharedInstance().AddTextureToCache(userId);
			}
			else
			{
				FBProfilePicDownlodHandler(userId, cachedTexture);
			}
		}
	}
	
	/// <summary>
	/// For each entry whose level is within the configured level count, or which belongs to the
	/// player, it finds the cell showing that level (getIndexFromLevelNum - 1). The picture goes
	/// into the LevelCellFriendsContainer on that cell's child 10. Friends get a texture slot from
	/// the container; the player goes through DisplaySelfFBPicture.
	/// </summary>
	void ShowFBFriendOnLevelIcon()
	{
		Dictionary<String,System.Object> levelDetails = CIGameEngine.Instance().mLevelDetails;
		int levelCount = levelDetails.Count;
        DebugUtility.Log("** Level map count "+ levelDetails.Count.ToString());
		if (null != mFriendsDetail && 0 < mFriendsDetail.Count)
		{
			for (int i = 0; i < mFriendsDetail.Count; ++i)
			{
				Dictionary<string, System.Object> progressDict = mFriendsDetail[i] as Dictionary<string, System.Object>;
				
				int		score = (int)Convert.ToDecimal(progressDict[kScore]);
				string	userId = progressDict[kId] as string;
				
                if(score <= levelCount || FacebookInterface.SharedInstance().getCurrentUser().m_id.Equals(userId))
				{
					Transform cellsTrans  = mLevelMapGrid.transform;
					int idx = getIndexFromLevelNum(score) - 1;
					if (0 <= idx && idx < cellsTrans.childCount)
					{
						Transform cellTrans = cellsTrans.GetChild(idx);
						LevelCellFriendsContainer levelFrndsTexCont = 
						cellTrans.GetChild(10).gameObject.GetComponent<LevelCellFriendsContainer>();
						if (null != levelFrndsTexCont)
						{
							if(!FacebookInterface.SharedInstance().getCurrentUser().m_id.Equals(userId))
							{
								UITexture friendFacebookPicture = levelFrndsTexCont.GetFriendTex(userId);
								DisplayFBProfilePicture(userId, friendFacebookPicture);
							}
							else
							{
								DisplaySelfFBPicture(userId);
							}
						}
						else
						{
							DebugUtility.Log("LevelMap: Can't find friendsCellContainer");
						}
					}
					else
					{
						DebugUtility.Log("LevelMap: Can't find levelTrans to show FB profile Image");
					}
				}
			}
		}
	}

    /// <summary>
    /// Click handler that refreshLevels adds to child 13 of paywall cells. It reads the paywall
    /// type from the PaywallButton on the tapped object.
    /// </summary>
    public void buyLevelPackage()
    {
        GameObject go = UICamera.currentTouch.current;
        
        if(go == null)
        {
            return;
        }
        
        PaywallButton eventObj = go.GetComponent<PaywallButton>();
        
        if(eventObj == null)
        {
            return;
        }
        
        DebugUtility.Log("**** Current event obj tag " + eventObj.m_paywallType);
        unlockMoreLevelsAction(eventObj.m_paywallType);
    }

    void OnPurchasedLife()
    {
        UpdateAddLifeButton();
        mLifeUpdater.updateLifeSprites(0.0f);
    }

	/* Add UITexture to cache with key fbId */
	void AddFBProfilePicHolder(string fbId, System.Object holder)
	{
		// One player id can collect several holders, such as a level cell and the next-zodiac
		// icon. Adding the same holder twice keeps both copies.
		if(null == m_fbProilePicHolders)
		{
			m_fbProilePicHolders = new Dictionary<string, System.Object>();
		}
		
		if(m_fbProilePicHolders.ContainsKey(fbId))
		{
			List<System.Object> holderList = m_fbProilePicHolders[fbId] as List<System.Object>;
			holderList.Add(holder);
		}
		else
		{
			m_fbProilePicHolders.Add(fbId, new List<System.Object>{holder});
		}
	}

    /* Callback function for when profile pic is fetched from FB or from cache, 
     * set the Profile pic to UITexture corresponding to key fbId in m_fbProilePicHolders */
	void FBProfilePicDownlodHandler(string fbId, Texture2D texture)
	{
		// Ignores null textures and ids with no holders. Each UITexture holder is drawn square,
		// set to scale 0 and shown. The player's own picture switches its parent off and on,
		// re-enables the parent's sprite and snaps to full scale; friends scale up linearly over
		// 1.4 s. Errors on a holder are swallowed, and holders stay registered after drawing.
		if(null != texture &&
		   null != m_fbProilePicHolders &&
		   m_fbProilePicHolders.ContainsKey(fbId))
		{
			List<System.Object> holderList = m_fbProilePicHolders[fbId] as List<System.Object>;
			for(int i = 0; i < holderList.Count; ++ i)
			{
				object holder = holderList[i];
				if(holder is UITexture)
				{
					UITexture downloadedTexture = holder as UITexture;
                    
					FacebookInterface.SharedInstance().DisplayFBPicOnSquareUITexture(texture, downloadedTexture);
					try
					{
                        downloadedTexture.cachedGameObject.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
                        downloadedTexture.cachedGameObject.SetActive(true);
                        downloadedTexture.enabled = true;
                        if(fbId == FacebookInterface.SharedInstance().getCurrentUser().m_id)
                        {
                            try
                            {
                                downloadedTexture.cachedGameObject.GetComponent<UISprite>().enabled = false;
                                downloadedTexture.cachedGameObject.transform.parent.gameObject.SetActive(false);
                                downloadedTexture.cachedGameObject.transform.parent.gameObject.transform.GetComponent<UISprite>().enabled = false;

                                downloadedTexture.cachedGameObject.transform.parent.gameObject.transform.GetComponent<UISprite>().enabled = true;
                                
                                downloadedTexture.cachedGameObject.transform.parent.gameObject.SetActive(true);
                            }
                            catch
                            {
                                DebugUtility.Log("child Not found");
                            }
                        }
                        if(fbId == FacebookInterface.SharedInstance().getCurrentUser().m_id)
                        {
                            downloadedTexture.cachedGameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        }
                        else
                        {
							iTween.ScaleTo(downloadedTexture.cachedGameObject,iTween.Hash("x", 1, "y", 1, "time", 1.4f,"easetype", iTween.EaseType.linear));
                        }

					}
					catch
					{
						
					}
				}
				else
				{
					DebugUtility.Log("LevelMap: Unknown holder type!!");
				}
			}
		}
	}
	
	/// <summary>
	/// Starts with all three top buttons hidden and the help count at 0. The message-count reply
	/// then decides between the messages button and the invite button; without a session only the
	/// login button shows.
	/// </summary>
	void UpdateMessageButton()
	{
		mMyMessagesButton.SetActive(false);
		mPayWallHelpCount = 0;
		mInviteButton.SetActive(false);
		mFBLoginButton.SetActive(false);
		
		invokeDailyBonusFromNotification();
		if( FacebookInterface.SharedInstance().isSessionValid() )
		{
			ServerInterface.SharedInstance().GetMessageCount(GetMessageCountHandler, false);
		}
        else
        {
            mFBLoginButton.SetActive(true);
        }
	}
	
	/// <summary>
	/// Handles the message-count reply. It sets the help count (0 if missing), the message badge
	/// and buttons, and compares server and local progress to restore or upload it. It then handles
	/// a pending push or the badge punch.
	/// </summary>
	void GetMessageCountHandler(ServerResponse response)
	{
		int tempCount = 0;
		if(response.m_status == eResponseStatus.Success)
		{
			DebugUtility.Log ("Got Msg Count");
			Dictionary<string, System.Object> responseData = response.m_data as Dictionary<string, System.Object>;
			tempCount = (int) Convert.ToDecimal(responseData["ietms_count"]);
            try
            {
                mPayWallHelpCount = (int)Convert.ToDecimal(responseData["paywall_helps"]);
            }
            catch
            {
                mPayWallHelpCount = 0;
            }
			// Counts digits by repeated division: 37 → 3 → 0 gives 2, so the two-digit badge
			// shows. Four digits use the three-digit badge widened 1.5 times; five or more fall
			// back to the one-digit badge.
			if(tempCount > 0)
			{
				int totalDigits = 0;
				int count = tempCount;
				while(count!=0)
				{
					count /= 10;
					totalDigits ++;
				}

				switch(totalDigits)
				{
					case 1:      
						mMyMessagesTag1.SetActive(true);
						mMyMessagesTag2.SetActive(false);
						mMyMessagesTag3.SetActive(false);
						break;
					case 2:
						mMyMessagesTag2.SetActive(true);
						mMyMessagesTag1.SetActive(false);
						mMyMessagesTag3.SetActive(false);
						break;
					case 3:
						mMyMessagesTag3.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
						mMyMessagesTag3.SetActive(true);
						mMyMessagesTag2.SetActive(false);
						mMyMessagesTag1.SetActive(false);
						break;
					case 4:
						mMyMessagesTag3.transform.localScale = new Vector3(1.5f,1.0f,1.0f);
						mMyMessagesTag3.SetActive(true);
						mMyMessagesTag2.SetActive(false);
						mMyMessagesTag1.SetActive(false);
						break;
					default:
						mMyMessagesTag1.SetActive(true);
						mMyMessagesTag2.SetActive(false);
						mMyMessagesTag3.SetActive(false);
						break;
				}
				if(mMyMessagesButton != null)
				{
					mMyMessagesButton.SetActive(true);
				}
				mMyMessagesLabel.text = tempCount.ToString();
            }
            else
            {
                mInviteButton.SetActive(true);
            }
			
			// Compares the server's max_level with the number of entries in local level progress.
			// A larger server value restores the profile with events blocked, and a smaller one
			// uploads local progress. Equal values still restore when the server reports a
			// different device.
			int max_level = (int) Convert.ToDecimal(responseData["max_level"]);
			bool same_device = Convert.ToBoolean(responseData["same_device"]);
			
			Dictionary<string, System.Object> level_progress = CIGamePlayer.Instance().mLevelProgress["levelprogress"] as Dictionary<string, System.Object>;
			int levelProgressCount = level_progress.Count;
			if(max_level > levelProgressCount)
			{
				m_activityIndicator.StartAnimating();
				BlockEvents(true);
				ServerInterface.SharedInstance().GetProfileData(RestoreProfileHandler, true);
			}
			else if(max_level < levelProgressCount)
			{
				ServerInterface.SharedInstance().SaveProfileData(SaveProfileDataType.Progress, delegate(ServerResponse response_content) 
				                                                 {
					if(response_content.m_status == eResponseStatus.Success)
					{
						DebugUtility.Log("Zalretra: Save Data Successful");
					}
					else
					{
						DebugUtility.Log("Zalretra: Save Data Failure");
					}
				}
				                                                );
			}
			else if(!same_device)
			{
				m_activityIndicator.StartAnimating();
				BlockEvents(true);
				ServerInterface.SharedInstance().GetProfileData(RestoreProfileHandler, true);
			}
            
			// Push value 1 opens messages. Otherwise the badge object is punched when the count
			// grew since the stored previous_msg_count, which is then updated. The push value is
			// cleared at the end whether or not the request succeeded.
			if(gameObject.activeSelf && tempCount > 0)
			{
				int notification = PlayerPrefs.GetInt("handle_push_notification", 0);
				if(notification == 1)
				{
					showMyMessagesAction();
				}
				else
				{
					int previousMsgCount = PlayerPrefs.GetInt("previous_msg_count", 0);
					
					if(previousMsgCount < tempCount)
					{
						iTween.PunchScale(mMyMessagesObject, iTween.Hash("x", 0.6f, "y", 0.6f, "time", 0.8f));
					}
					PlayerPrefs.SetInt("previous_msg_count", tempCount);
				}
			}
		}
		PlayerPrefs.SetInt("handle_push_notification", 0);
	}
	
	/// <summary>
	/// Applies a server profile. Each section present (powerups, paywalls, achievements, progress,
	/// followers) is restored. Then the Facebook login bonus may be paid, and the map is rebuilt
	/// and shown. A connection failure shows an alert instead.
	/// </summary>
	void RestoreProfileHandler(ServerResponse response)
	{
		if(response.m_status == eResponseStatus.Success)
		{
			Dictionary<string, System.Object> data = response.m_data as Dictionary<string, System.Object>;
			if(data.ContainsKey("profile_data"))
			{
				Dictionary<string, System.Object> profileData = data["profile_data"] as Dictionary<string, System.Object>;
				if(profileData.ContainsKey("powerup_data")) // Enough data to restore profile
				{
					PowerupManager.SharedInstance().RestorePowerupData(profileData["powerup_data"] as Dictionary<string, System.Object>);
				}
				
				if(profileData.ContainsKey("paywall_data")) // Enough data to restore profile
				{
					PaywallManager.SharedInstance().RestorePaywallData(profileData["paywall_data"] as Dictionary<string, System.Object>);
				}

				if(profileData.ContainsKey("achievement_data")) // Enough data to restore profile
				{
					GCAchievementManager.SharedInstance().RestoreAchievementData(profileData["achievement_data"] as Dictionary<string, System.Object>);
				}
				
				// Server progress entries overwrite local entries with the same key. Keys present
				// only locally are kept, and the merged progress is saved.
				if(profileData.ContainsKey("progress_data")) // Enough data to restore profile
				{
					Dictionary<string, System.Object> progressData = profileData["progress_data"] as Dictionary<string, System.Object>;
					foreach(string id in progressData.Keys)
					{
						Zalretra.GamePlayer.CIGamePlayer.Instance().mLevelProgress[id] = progressData[id];
					}
                    
					Zalretra.GamePlayer.CIGamePlayer.Instance().saveProgress();
				}
				
				if(profileData.ContainsKey("followers_data")) // Enough data to restore profile
				{
					List<System.Object> followers_list = profileData["followers_data"] as List<System.Object>;
					FollowersManager.SharedInstance().UpdateFollowersList(followers_list);
				}

				// The login bonus is paid once per set flag, because the flag is cleared first.
				// Either bolts are added to cash_balance or, for a product id that matches a
				// powerup, that powerup is added. A missing or unreadable is_bolt_offer counts as
				// false, and an unknown product id (-1) grants nothing.
				if(Zalretra.GamePlayer.CIGamePlayer.Instance().mCreditFBBonus)
				{
					Zalretra.GamePlayer.CIGamePlayer.Instance().mCreditFBBonus = false;
					List<System.Object> fbLoginsettings = (List<System.Object>)CIGameEngine.Instance().mGameSettings["fb_login_bonus"];

					if(fbLoginsettings.Count > 0) // credit player
					{
						Dictionary<string, System.Object> fbBonus = (Dictionary<string, System.Object>)fbLoginsettings[0];

						string productId = fbBonus["pack_id"] as string;
						bool isBoltOffer = false;
						try
						{
							isBoltOffer = Convert.ToBoolean(fbBonus["is_bolt_offer"]);
						}
						catch
						{
							isBoltOffer = false;
						}

						if(isBoltOffer)
						{
							int boltCount = Convert.ToInt32(fbBonus["count"]);
							int cashBalance = Zalretra.GamePlayer.CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);
							Zalretra.GamePlayer.CIGamePlayer.Instance().SetIntInProgress("cash_balance",cashBalance + boltCount);
						}
						else
						{
							PowerupManager powerUpManager = PowerupManager.SharedInstance();
							int powerId = powerUpManager.GetPowerupWithProductId(productId);
							if(-1 != powerId)
							{
								int amount = Convert.ToInt32(fbBonus["count"]);
								powerUpManager.AddPowerup(powerId, amount);
							}
						}
					}
				}
			}
			// The current level follows the restored completed count when at least one level is
			// done. The map is then rebuilt and shown.
			Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel = CIGameManager.Instance().getNumberOfLevelsCompleted() < 1 ? Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel:CIGameManager.Instance().getNumberOfLevelsCompleted();
			refreshLevels();
			showLevelMap();

		}
		else if(response.m_status == eResponseStatus.FailedToConnect)
		{
			showUnableToConnectAlert();
		}
		// These lines run for every status, so the spinner and event blocker started in
		// GetMessageCountHandler are released.
		m_activityIndicator.StopAnimating();
		BlockEvents(false);
	}
	
	void BlockEvents(bool block)
	{
		m_eventBlocker.SetActive(block);
	}
	
	/// <summary>
	/// Prepares the connection error alert and shows it in postShowUnableToConnectAlert once the
	/// blur is in place.
	/// </summary>
	void showUnableToConnectAlert()
	{
		AlertController alertCtlr = AlertController.SharedInstance();
		if(alertCtlr)
		{
			string alert_header = CILocalizationManager.Instance().Get("connect_error_header");
			string alert_msg = CILocalizationManager.Instance().Get("connect_error_desc");
			string button_title = CILocalizationManager.Instance().Get("ok");
			alertCtlr.Init(alert_header, alert_msg,
			               null, null, button_title,
			               AlertCloseButtonStatus.kDisplayClose);

			CIScreenshotGrab.SharedInstance().addBlurBackground(postShowUnableToConnectAlert, 1001);
		}
	}

	void postShowUnableToConnectAlert()
	{
		AlertController alertCtlr =  AlertController.SharedInstance();
		alertCtlr.m_alertType = AlertType.kAlertTypeSimple;
		alertCtlr.Show();
	}

    /// <summary>
    /// Event handler for gift moves. Ignored while the grid is hidden, an animation runs, or the
    /// daily bonus is on screen.
    /// </summary>
    void ShowGiftMoves()
    {
        if(!mLevelMapGrid.activeSelf)
        {
            return;
        }
		if(CIGamePlayer.Instance().isAnimating())
		{
			return;
		}
		if(dailyBonusUIDisplaying)
			return;
		
		CIUtilities.PlaySound(mClickSound);

		CIScreenshotGrab.SharedInstance().addBlurBackground(ShowSendExtraMoves, -100);
    }
	
	void ShowSendExtraMoves()
	{
		gameObject.SetActive(false);
		mGiftMovesController.m_widget.SetActive(true);
		CIGameManager.Instance().animateDialog(mGiftMovesController.m_widget, iTween.Hash("x", -1, "time", 0.8));
	}

    /// <summary>
    /// Sets the offer location before opening the store. It then raises the animating flag, which
    /// blocks other taps, and shows the store after the blur. Callers must clear the flag first, or
    /// this returns immediately.
    /// </summary>
    public void addBolts()
    {
        DebugUtility.Log ("addBolts");
		if(CIGamePlayer.Instance().isAnimating())
		{
			return;
		}
        
        CIMainController.Instance().playClickSound();
        bool isOfferAvailable = false;
        BoosterOfferIAPDialog.SharedInstance().setOfferLocation(OfferLocation.kOfferLocationLevelMap);
        BoosterOfferIAPDialog.SharedInstance().unAvailableGameBoosterId();
        BoosterOfferIAPDialog.SharedInstance().getOfferRemainingTime(ref isOfferAvailable);
		CIGamePlayer.Instance().setAnimating (true);
        
		CIScreenshotGrab.SharedInstance().addBlurBackground(postAddBolts, 1201);
    }
    
	/// <summary>
	/// Makes the map transparent and hides the grid while the store is visible.
	/// OnVCStoreVisibilityChanged restores them.
	/// </summary>
	void postAddBolts()
	{
        gameObject.GetComponent<UIWidget>().alpha = 0.0f;
        mLevelMapGrid.SetActive(false);
		VCStoreController.SharedInstance().Show();
    }
    
    /// <summary>
    /// Under the hash-pager test type, the messages button takes the bolt button's world position.
    /// Otherwise it sits 60 units left of the bolt button and the bolt label is refreshed.
    /// </summary>
    public void updateBoltButtonVisibility()
    {
        ABTestType type = GameConfigManager.SharedInstance().GetABTestType();
        if(type == ABTestType.testTypeLevelMenuHashPagerTest)
        {
            mMyMessagesButton.transform.position = m_boltButton.transform.position;
        }
        else
        {
            Vector3 pos = m_boltButton.transform.localPosition;
            pos.x -= 60;
            mMyMessagesButton.transform.localPosition = pos;
            UpdateBoltNumberLabel();
        }
    }
    
    /// <summary>
    /// Hides all four children of the trophies icon, including the score label.
    /// </summary>
    void UpdateTropiesCount()
    {
        GameObject gameCenter = mTropiesIcon.transform.GetChild(0).gameObject;
        GameObject google = mTropiesIcon.transform.GetChild(1).gameObject;
        GameObject offline = mTropiesIcon.transform.GetChild(2).gameObject;
        UILabel scoreLabel = mTropiesIcon.transform.GetChild(3).gameObject.GetComponent<UILabel>();
        
        gameCenter.SetActive(false);
        google.SetActive(false);
        offline.SetActive(false);
        
        scoreLabel.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Shows a badge sized by the number of digits in the bolt balance. One and two digits use
    /// their own badges, three and four share the third badge widened to 0.8, and longer values use
    /// the first. A zero or negative balance hides every badge and the label.
    /// </summary>
    public void UpdateBoltNumberLabel()
    {
        updateFreeLabelDisplay();
        int boltBalance = CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);
        m_boltLabel.gameObject.SetActive(true);
		int balance = boltBalance;
		if(balance > 0)
		{
			int totalDigits = 0;
			int count = balance;
			while(count!=0)
			{
				count /= 10;
				totalDigits ++;
			}
			
			switch(totalDigits)
			{
			case 1:      
				mBoltsTag1.SetActive(true);
				mBoltsTag2.SetActive(false);
				
				mBoltsTag3.SetActive(false);
				
				break;
			case 2:
				mBoltsTag1.SetActive(false);
				
				
				mBoltsTag2.SetActive(true);
				
				mBoltsTag3.SetActive(false);
                
				break;
			case 3:
				mBoltsTag1.SetActive(false);
				
				mBoltsTag2.SetActive(false);
				
				mBoltsTag3.transform.localScale = new Vector3(0.8f,1.0f,1.0f);
				mBoltsTag3.SetActive(true);
				
				break;
			case 4:
				mBoltsTag1.SetActive(false);
				
				mBoltsTag2.SetActive(false);
				
				mBoltsTag3.transform.localScale = new Vector3(0.8f, 1.0f, 1.0f);
				mBoltsTag3.SetActive(true);
				
				break;
			default:
				mBoltsTag1.SetActive(true);
				mBoltsTag2.SetActive(false);
				
				mBoltsTag3.SetActive(false);
				break;
			}
			m_boltLabel.text = boltBalance.ToString();
		}
		else
		{
			mBoltsTag1.SetActive(false);
			
			mBoltsTag2.SetActive(false);
			
			mBoltsTag3.SetActive(false);
			
			
			m_boltLabel.gameObject.SetActive(false);
			m_boltLabel.text = boltBalance.ToString();
		}
        UpdateTropiesCount();
    }
    
    /// <summary>
    /// The trivia badge on the map switcher shows only for a positive count.
    /// </summary>
    void UpdateTriviaNumberLabel(int level)
    {

        int trivia = getCountOfTotalTriviaUnlocked(level);
        if(trivia > 0)
		{
			mMapSwitcher.transform.GetChild(0).transform.gameObject.SetActive(true);
			mMapSwitcher.transform.GetChild(0).transform.GetChild(0).GetComponent<UILabel>().text = trivia.ToString();
        }else{
			mMapSwitcher.transform.GetChild(0).transform.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// When the store closes and no out-of-lives view is open, it refreshes the top bar and
    /// restores the map after 0.01 s. Under the condition that made levelMoveAnim open the store
    /// instead of moving the picture (five or more levels, proceed state), it starts
    /// ProfilePicMoveAnimation.
    /// </summary>
    void OnVCStoreVisibilityChanged(bool isVisible)
    {
		if (isVisible == false && VCOutOfLivesController.SharedInstance().isVisible() == false)
		{
            UpdateBoltNumberLabel();
            updateTopButtonPositions();
			Invoke("postOutOfLifeAlert", 0.01f);
			if(CIGameManager.Instance().getNumberOfLevelsCompleted() >= 5 && CIGamePlayer.Instance().mShowNextLevelAnim == LevelMapState.eShowNextLevelAnimAndProceed)
			{
				ProfilePicMoveAnimation();
			}
		}
    }
    
    /// <summary>
    /// While the store is not visible, hides the grid, joins and map holder as long as an alert
    /// shows, and restores them when it closes. tropiesCloseAction reuses the closing case.
    /// </summary>
    void HandleAlertVisibilityChanged(bool isVisible)
    {
        if(VCStoreController.SharedInstance().m_isVisible == false)
        {
            mLevelMapGrid.SetActive(!isVisible);
            mLevelJoins.SetActive(!isVisible);
            mLevelMapHolder.SetActive(!isVisible);
            if(isVisible == false)
            {
                Invoke("postOutOfLifeAlert", 0.01f);
            }
        }
    }
    
    /// <summary>
    /// Hides the map parts while the booster offer dialog is visible and restores them after it
    /// closes.
    /// </summary>
    void BoosterOfferDialogueVisibilityChanged(bool isVisible)
    {
        UpdateBoltNumberLabel();
        
        mLevelMapGrid.SetActive(!isVisible);
        
        mLevelJoins.SetActive(!isVisible);
        mLevelMapHolder.SetActive(!isVisible);
        if(isVisible == false)
        {
            Invoke("postOutOfLifeAlert", 0.01f);
        }
    }
    
    /// <summary>
    /// Besides toggling the map parts and dailyBonusUIDisplaying, closing the dialog rebuilds the
    /// cells. Under the condition that made levelMoveAnim open the bonus (six or more levels,
    /// proceed state), it resumes the picture move.
    /// </summary>
    void dailyBonusDialogueVisibilityChanged(bool isVisible)
    {
        UpdateBoltNumberLabel();
        
        mLevelMapGrid.SetActive(!isVisible);
        
        mLevelJoins.SetActive(!isVisible);
		mLevelMapHolder.SetActive(!isVisible);
		if(isVisible == true)
		{
			dailyBonusUIDisplaying = true;
		}
		else
		{	
			dailyBonusUIDisplaying = false;
		}
        if(isVisible == false)
        {
			refreshLevels();
			enableCollider(true);
			if(CIGameManager.Instance().getNumberOfLevelsCompleted() >= 6 && CIGamePlayer.Instance().mShowNextLevelAnim == LevelMapState.eShowNextLevelAnimAndProceed)
			{
				ProfilePicMoveAnimation();
			}
            Invoke("postOutOfLifeAlert", 0.01f);
        }
    }
	/// <summary>
	/// Releasing the A key starts the crown fall on every cell.
	/// </summary>
	void AnimateCrownTestCase()
	{
		if(Input.GetKeyUp(KeyCode.A))
		{
			for(int i = 0; i < mLevelMapGrid.transform.childCount; i++)
			{
				GameObject cell = mLevelMapGrid.transform.GetChild(i).gameObject;
				cell.GetComponent<LevelCell>().AnimateCrownFall();
			}
		}
	}
	
   
	/// <summary>
	/// Runs only with a session or followers. It reads hasCrown from the stored level entry "level"
	/// + n, and the crown child 15 follows that value. A level that the saved crown list still
	/// holds but that lost its crown is flagged for the fall animation. Levels without the key hide
	/// the crown. The crowned-level list is reloaded from file on every call.
	/// </summary>
	void enableLocalCrownIfNeeded(int inLevel, int index)
	{
		if(FacebookInterface.SharedInstance().isSessionValid() || FollowersManager.SharedInstance().getTotalNumberOfFollowers() > 0)
		{
			Dictionary<string, System.Object> level_progress = CIGamePlayer.Instance().mLevelProgress["levelprogress"] as Dictionary<string, System.Object>;
			
			if(level_progress.ContainsKey("level" + inLevel))
			{
				Dictionary<string, System.Object> levelInfo = (Dictionary<string, System.Object>) level_progress["level" + inLevel];
				
				if(levelInfo.ContainsKey("hasCrown"))
				{
					bool isLevelExistInCrownList = CIGamePlayer.Instance().isLevelExistInCrownList(inLevel);
					bool isCrownActive = Convert.ToBoolean(levelInfo["hasCrown"]);
					mLevelMapGrid.transform.GetChild(index).gameObject.transform.GetChild(15).gameObject.SetActive(isCrownActive);
					if (isLevelExistInCrownList && !isCrownActive)
					{
						GameObject cell = null;
						cell = mLevelMapGrid.transform.GetChild(index).gameObject;
						if (cell != null)
						{
							cell.GetComponent<LevelCell>().SetAnimateCrownFall(true);
						}
					}
				}
				else
				{
					mLevelMapGrid.transform.GetChild(index).gameObject.transform.GetChild(15).gameObject.SetActive(false);
				}
			}
		}
        CIGamePlayer.Instance().fetchCrownedLevelsFromFile();
	}
	
	/// <summary>
	/// For each trivia entry of the zodiac, uses the matching child of the sticky holder. When that
	/// child has no note yet, GetChild(0) throws and the catch creates one from
	/// Prefabs/stickyNoteContainer. The holder needs at least as many children as there are
	/// entries.
	/// </summary>
	void initialzeAllStickyNotes()
	{
		List<System.Object> dict_arr = mCurrentZodiacSignInfo["description_trivia"] as List<System.Object>;
		for(int i = 0; i < dict_arr.Count; i ++)
		{
			Dictionary<string,System.Object> dict = dict_arr[i] as Dictionary<string,System.Object>;
			
			string text = dict["unlock_text"].ToString();
			
			int unlock_level = Convert.ToInt32(dict["unlock_level"]);
			
			Transform Sticky_container = mStickyNotesHolder.transform.GetChild(i);
			
			GameObject childStickyNoteContainer = null;
			
			try
			{
				childStickyNoteContainer = Sticky_container.GetChild(0).gameObject;
			}
			catch
			{
				if(childStickyNoteContainer == null)
				{
					childStickyNoteContainer = Instantiate(Resources.Load("Prefabs/stickyNoteContainer")) as GameObject;
					childStickyNoteContainer.transform.parent = Sticky_container;
					childStickyNoteContainer.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
					childStickyNoteContainer.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
					childStickyNoteContainer.SetActive(false);
					childStickyNoteContainer.SetActive(true);
				}
			}
			
			childStickyNoteContainer.GetComponent<CIStickyNoteUnit>().setStickyNoteAttribute(unlock_level, text,isIphone);
			
		}
	}
	/// <summary>
	/// Collects the unlock levels of the zodiac named by the stored preference, then sets the note
	/// on child 16 of the cell. A note already seen (trivia_ preference 1) gets the disabled sprite
	/// and a click handler. A reached but unseen note gets the normal sprite and a wiggle. An
	/// unreached, unseen note gets the disabled sprite raised to y = 25. Any error is swallowed.
	/// </summary>
	void displayTriviaKeyIfExist(int inLevel, int index)
	{
		List<int> levelsUnlockingTriviaList = new List<int>();
		
		mCurrentZodiacName = PlayerPrefs.GetString("currentZodiacName", "Aries");
		List<System.Object> zodiacInfo = CIGameEngine.Instance().mZodiacConfig;
		if(zodiacInfo.Count != 0)
		{
			
			for(int i = 0; i < zodiacInfo.Count; i ++)
			{
				Dictionary<string, System.Object> dict = zodiacInfo[i] as Dictionary<string, System.Object>;
				
				string zodiacName = dict["name"].ToString();
				
				if(zodiacName.Equals(PlayerPrefs.GetString("currentZodiacName", "Aries")))
				{
					try
					{
						List<System.Object> level_array = dict["description_trivia"] as List<System.Object>;
						for(int levelCount = 0; levelCount < level_array.Count; levelCount ++)
						{
							Dictionary<string, System.Object> level_dict = level_array[levelCount] as Dictionary<string, System.Object>;
							try // Checking if a key is present or not
							{
								int unlockLevel = Convert.ToInt32(level_dict["unlock_level"]);
								levelsUnlockingTriviaList.Add(unlockLevel);
							}
							catch {}
							
						}		
					}
					catch{}					
				}	
			}
		}
		try
		{

			if(levelsUnlockingTriviaList.Contains(inLevel)) // Check if trivia belongs to this cell
			{
				if(PlayerPrefs.GetInt("trivia_" + inLevel.ToString(), 0) == 1)
				{
					mLevelMapGrid.transform.GetChild(index).gameObject.transform.GetChild(16).transform.GetChild(0).GetComponent<UISprite>().spriteName = "sticky_disabled";
					List<System.Object> dict_arr = mCurrentZodiacSignInfo["description_trivia"] as List<System.Object>;
					for(int i = 0; i < dict_arr.Count; i ++)
					{
						Dictionary<string,System.Object> dict = dict_arr[i] as Dictionary<string,System.Object>;
						
						string text = dict["unlock_text"].ToString();
						
						int unlock_level = Convert.ToInt32(dict["unlock_level"]);
						
						if(inLevel == unlock_level)
						{
							CIStickyNoteUnit stickyNote = mLevelMapGrid.transform.GetChild(index).gameObject.transform.GetChild(16).transform.GetChild(0).gameObject.GetComponent<CIStickyNoteUnit>();
							if(stickyNote == null)
							{
								stickyNote = mLevelMapGrid.transform.GetChild(index).gameObject.transform.GetChild(16).transform.GetChild(0).gameObject.AddComponent<CIStickyNoteUnit>();
							}
							EventDelegate.Add(mLevelMapGrid.transform.GetChild(index).gameObject.transform.GetChild(16).transform.GetChild(0).gameObject.GetComponent<UIButton>().onClick, stickyNote.OnStickyNoteClick);
							break;
						}
					}
					iTween.Stop(mLevelMapGrid.transform.GetChild(index).gameObject.transform.GetChild(16).gameObject);
					mLevelMapGrid.transform.GetChild(index).gameObject.transform.GetChild(16).gameObject.SetActive(true);
				}
				else
				{
					if(CIGameManager.Instance().getNumberOfLevelsCompleted() >= inLevel)
					{
						mLevelMapGrid.transform.GetChild(index).gameObject.transform.GetChild(16).transform.GetChild(0).gameObject.GetComponent<UISprite>().spriteName = "sticky_normal";
						
						mLevelMapGrid.transform.GetChild(index).gameObject.transform.GetChild(16).gameObject.SetActive(true);
						
						List<System.Object> dict_arr = mCurrentZodiacSignInfo["description_trivia"] as List<System.Object>;
						for(int i = 0; i < dict_arr.Count; i ++)
						{
							Dictionary<string,System.Object> dict = dict_arr[i] as Dictionary<string,System.Object>;
							
							string text = dict["unlock_text"].ToString();
							
							int unlock_level = Convert.ToInt32(dict["unlock_level"]);
							
							if(inLevel == unlock_level)
							{
								CIStickyNoteUnit stickyNote = mLevelMapGrid.transform.GetChild(index).gameObject.transform.GetChild(16).transform.GetChild(0).gameObject.GetComponent<CIStickyNoteUnit>();
								if(stickyNote == null)
								{
									stickyNote = mLevelMapGrid.transform.GetChild(index).gameObject.transform.GetChild(16).transform.GetChild(0).gameObject.AddComponent<CIStickyNoteUnit>();
								}
								break;
							}
						}
						iTween.Stop(mLevelMapGrid.transform.GetChild(index).gameObject.transform.GetChild(16).gameObject);
						stickyNoteAnimation(mLevelMapGrid.transform.GetChild(index).gameObject.transform.GetChild(16).gameObject);
					}
					else if(PlayerPrefs.GetInt("trivia_" + inLevel.ToString(), 0) == 0)
					{
						mLevelMapGrid.transform.GetChild(index).gameObject.transform.GetChild(16).transform.GetChild(0).gameObject.GetComponent<UISprite>().spriteName = "sticky_disabled";
						Vector3 pos = mLevelMapGrid.transform.GetChild(index).gameObject.transform.GetChild(16).transform.GetChild(0).gameObject.transform.localPosition;
						pos.y = 25.0f;
						mLevelMapGrid.transform.GetChild(index).gameObject.transform.GetChild(16).transform.GetChild(0).gameObject.transform.localPosition = pos;
						mLevelMapGrid.transform.GetChild(index).gameObject.transform.GetChild(16).gameObject.SetActive(true);
					}
				}
			}
			else
			{
				// Cells whose level unlocks no trivia hide child 16.
				mLevelMapGrid.transform.GetChild(index).gameObject.transform.GetChild(16).gameObject.SetActive(false);
			}
		}
		catch{}
	}
	
	/// <summary>
	/// Punches the rotation 10 degrees around z over 0.8 s in a ping-pong loop.
	/// </summary>
	void stickyNoteAnimation(GameObject g)
	{
		Hashtable hash = new Hashtable();
		hash["time"] = 0.8f;
		hash["z"] = 10.0f;
		hash["looptype"] = iTween.LoopType.pingPong;
		
		iTween.PunchRotation(g, hash);
	}
	
	
	/// <summary>
	/// Asks every cell's LevelCell to play its crown fall. refreshLevels and displayCrownForCells
	/// schedule it.
	/// </summary>
	void animateCrownsForAllCells()
	{
		GameObject cell = null;
		for(int i = 0; i < mLevelMapGrid.transform.childCount; i++)
		{
			
			cell = mLevelMapGrid.transform.GetChild(i).gameObject;
			cell.GetComponent<LevelCell>().AnimateCrownFall();
		}
	}
	/// <summary>
	/// Reconciles the server's crowns with the locally stored list. An empty server list becomes
	/// {-1}, so no level number matches. Per cell: stored but no longer crowned gets the fall
	/// animation, crowned now shows child 15, and neither hides it. The server list then replaces
	/// the stored list on disk.
	/// </summary>
	void displayCrownForCells(List<object> crownLevels )
	{
		int[] crownLevel;
		
		if(crownLevels.Count == 0)
		{
			crownLevel = new int[]{-1};
		}
		else
		{
			crownLevel = new int[crownLevels.Count];
			for (int i = 0; i < crownLevels.Count; i++) 
			{
				crownLevel[i] = (int) Convert.ToDecimal(crownLevels[i]);
			}
		}
		GameObject cell = null;
		for(int i = 0; i < mLevelMapGrid.transform.childCount; i++)
		{
            int level = getLevelNumFromIndex(i);
            bool levelExistInCrown = false;
            levelExistInCrown =  Array.Exists<int> (crownLevel ,delegate(int value) {
                if(value == level)
                return true;
                else
                return false;
            });
            
            
            //If Level is not present in crownlevel list then hide crown and show animation
            //If Level is present animate crown fall
			
            bool isLevelExistInCrownList = CIGamePlayer.Instance().isLevelExistInCrownList(level);
            if (isLevelExistInCrownList && !levelExistInCrown)
            {
                cell = mLevelMapGrid.transform.GetChild(i).gameObject;
                cell.GetComponent<LevelCell>().SetAnimateCrownFall(true);
            }
            else if (!isLevelExistInCrownList && !levelExistInCrown)
            {
                cell = mLevelMapGrid.transform.GetChild(i).gameObject;
                cell.transform.GetChild(15).gameObject.SetActive(false);
            }
            else if (!isLevelExistInCrownList && levelExistInCrown)
            {
                cell = mLevelMapGrid.transform.GetChild(i).gameObject;
                cell.transform.GetChild(15).gameObject.SetActive(true);
            }
			else if (isLevelExistInCrownList && levelExistInCrown)
            {
                cell = mLevelMapGrid.transform.GetChild(i).gameObject;
                cell.transform.GetChild(15).gameObject.SetActive(true);
				
            }
            
		}
		Invoke ("animateCrownsForAllCells", 0.2f);
        
        CIGamePlayer.Instance().setCrownedLevels(crownLevel);
        CIGamePlayer.Instance().storeCrownLevelsToFile();
		
	}
	
	/// <summary>
	/// Picks the zodiac for the current level, at least 1. Near a zodiac border it can step one
	/// level forward first. It stores the name, sets mCurrentZodiacSignInfo, loads the zodiac and
	/// updates the zodiac achievements.
	/// </summary>
	public void setZodiacFromCurrentLevel(bool shouldTween)
	{
		int level = CIGamePlayer.Instance().mCurrentLevel;
		
		level = level > 0 ? level:1;
        
		Dictionary<string, System.Object> lastElement = CIGameEngine.Instance().mZodiacConfig[CIGameEngine.Instance().mZodiacConfig.Count -1] as Dictionary<string, System.Object>;
        int fromLevel = Convert.ToInt32(lastElement["from"]);
        Dictionary<String,System.Object> levelDetails = CIGameEngine.Instance().mLevelDetails;
        if((CIGameManager.Instance().getNumberOfLevelsCompleted()+1) < levelDetails.Count)
        {
			if(CIGameManager.Instance().getNumberOfLevelsCompleted()+1 < fromLevel)
			{
				bool levelLocked = PaywallManager.SharedInstance().isLevelLocked(level+1);
				if(!levelLocked)
				{
					// If the next level is open and is this zodiac's to or from, and the player
					// has not gone past it, the level steps forward. Example: zodiac to 30,
					// current 29, 29 done: 30 equals to, so level becomes 30 and the lookup below
					// picks the entry whose range contains 30.
					if((level + 1) == Convert.ToInt32(mCurrentZodiacSignInfo["to"]) || (level + 1) == Convert.ToInt32(mCurrentZodiacSignInfo["from"]))
					{
						if(CIGameManager.Instance().getNumberOfLevelsCompleted() <= level)
						{
							level += 1;
						}
					}
				}
			}
        }
		
		for(int i = 0; i < CIGameEngine.Instance().mZodiacConfig.Count; i ++)
		{
			Dictionary<string, System.Object> dict = CIGameEngine.Instance().mZodiacConfig[i] as Dictionary<string, System.Object>;
			
			string zodiacName = dict["name"].ToString();
			
			// The last zodiac is not picked here because level + 1 must stay below its from. If no
			// entry matches, the previous zodiac info stays.
			if( level >= Convert.ToInt32(dict["from"]) && level < Convert.ToInt32(dict["to"]) && (level+1)<fromLevel)
			{
                PlayerPrefs.SetString("currentZodiacName", zodiacName);
				DebugUtility.Log("Zodiac Set On Current Level Zodiac\t" + zodiacName);
				mCurrentZodiacSignInfo = dict;
				
				if(!shouldTween)
				{
					loadCurrentZodiac (false);
				}
				else
				{
					loadCurrentZodiac (true);
				}
				break;
			}
		}
		
		updateZodiacAchievements ();
	}
	
	/// <summary>
	/// Finds the zodiac whose range contains the current zodiac's to, that is, the next one. A
	/// friend's picture goes onto the next-zodiac icon if their level lies in that range. It also
	/// goes there if their level is at least that zodiac's from and the player's completed count is
	/// at most to. The player's own entry is skipped.
	/// </summary>
	void DisplayFriendsProfilePicOnNextZodiac()
	{
		int to = Convert.ToInt32(mCurrentZodiacSignInfo["to"]);
		Dictionary<string, System.Object> current_zodiac = null;
		Dictionary<string, System.Object> zodiac_info;
		for(int i = 0; i < CIGameEngine.Instance().mZodiacConfig.Count; i ++)
		{
			zodiac_info = CIGameEngine.Instance().mZodiacConfig[i] as Dictionary<string, System.Object>;
			
			int from = Convert.ToInt32(zodiac_info["from"]);
			int zodiacTo = Convert.ToInt32(zodiac_info["to"]);
			
			if(to >= from && to < zodiacTo)
			{
				current_zodiac = zodiac_info;
				break;
			}
		}
        
		if(current_zodiac != null)
		{
			GameObject mageTrans = mNextZodiac.transform.GetChild(2).gameObject;
			
			int from = Convert.ToInt32(current_zodiac["from"]);
			int next_zodiac_from_level = Convert.ToInt32(current_zodiac["to"]);
			
			if (null != mFriendsDetail && 0 < mFriendsDetail.Count)
			{
				for (int i = 0; i < mFriendsDetail.Count; ++i)
				{
					Dictionary<string, System.Object> progressDict = mFriendsDetail[i] as Dictionary<string, System.Object>;
					int score = (int)Convert.ToDecimal(progressDict[kScore]);
					string	userId = progressDict[kId] as string;
					if ((score >= from && score < next_zodiac_from_level) ||
					    ((score >= from) && (CIGameManager.Instance().getNumberOfLevelsCompleted() <= to)))
					{
						Transform cellsTrans  = mageTrans.transform;
						LevelCellFriendsContainer levelFrndsTexCont = cellsTrans.GetChild(0).gameObject.GetComponent<LevelCellFriendsContainer>();
                        
						if (null != levelFrndsTexCont)
						{
							if(!FacebookInterface.SharedInstance().getCurrentUser().m_id.Equals(userId))
							{
								UITexture facebookPicture = levelFrndsTexCont.GetFriendTex(userId);
								DisplayFBProfilePicture(userId, facebookPicture);
							}
						}
						else
						{
							DebugUtility.Log("LevelMap: Can't find friendsCellContainer");
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the name of the first zodiac whose range [from, to) holds the level, or Aries when
	/// none does.
	/// </summary>
	public string getZodiacNameFromLevel(int level)
	{
		string name = "Aries";
		Dictionary<string, System.Object> dict = null;
		string zodiacName = null;
		for(int i = 0; i < CIGameEngine.Instance().mZodiacConfig.Count; i ++)
		{
			dict = CIGameEngine.Instance().mZodiacConfig[i] as Dictionary<string, System.Object>;
			
			zodiacName = dict["name"].ToString();
            
			if(level >= Convert.ToInt32(dict["from"]) && level < Convert.ToInt32(dict["to"]))
			{
				DebugUtility.Log("Current Level Zodiac " +zodiacName);
				name = zodiacName;
				break;
			}
		}
		return name;
	}
	
	/// <summary>
	/// Sends an analytics event with Taps set to Level plus the current level in three digits, for
	/// example level 7 gives Level007. The shared parameter dictionary is cleared first.
	/// </summary>
	void LogTropiesButtonTapsEvent()
	{
		FlurryInterface flurryInterface = FlurryInterface.SharedInstance();
		Dictionary<string, string> flurryDict = flurryInterface.FlurryDict;
		flurryDict.Clear ();
		string flurryStateKey = "Taps";
		string flurryLevelValue = "Level"+CIGamePlayer.Instance().mCurrentLevel.ToString("000");
		flurryDict.Add(flurryStateKey,flurryLevelValue);
		flurryInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFETrophies, false);
	}

	void LogDailyBonusButtonTapsEvent()
	{
		FlurryInterface flurryInterface = FlurryInterface.SharedInstance();
		Dictionary<string, string> flurryDict = flurryInterface.FlurryDict;
		flurryDict.Clear ();
		string flurryStateKey = "Taps";
		string flurryLevelValue = "Level"+CIGamePlayer.Instance().mCurrentLevel.ToString("000");
		flurryDict.Add(flurryStateKey,flurryLevelValue);
		flurryInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEN_Daily_Bonus, false);
	}
	
	/// <summary>
	/// Switches to the zodiac named in the stored preference when it differs from the loaded one.
	/// It swaps the background atlas, with a cross-fade when the atlas changes, loads the sign
	/// atlas and replaces the map prefab. It does nothing when the names match or no entry has that
	/// name.
	/// </summary>
	public void loadCurrentZodiac(bool shouldTween = true)
	{
		string cachedZodiacName = null;
		try
		{
			cachedZodiacName = PlayerPrefs.GetString("currentZodiacName", "Aries");
		}
		catch
		{
			cachedZodiacName = "Aries";
		}
		
		if(!cachedZodiacName.Equals(mCurrentZodiacName))
		{
			// The name is updated before ChangeZodiacPrefab runs, because that method loads the
			// prefab by mCurrentZodiacName.
			mCurrentZodiacName = PlayerPrefs.GetString("currentZodiacName", "Aries");
			
			List<System.Object> zodiacInfo = CIGameEngine.Instance().mZodiacConfig;
			if(zodiacInfo.Count != 0)
			{
				
				for(int i = 0; i < zodiacInfo.Count; i ++)
				{
					Dictionary<string, System.Object> dict = zodiacInfo[i] as Dictionary<string, System.Object>;
					
					string zodiacName = dict["name"].ToString();
					string atlasName = dict["atlas_name"].ToString();
					// refAtlas is the background atlas from before the switch. It goes onto the
					// virtual background so the old image stays visible while the real background
					// changes.
					UIAtlas refAtlas = BakgroundReferenceAtlas.replacement;
					string cachedName = PlayerPrefs.GetString("currentZodiacName", "Aries");
					if(zodiacName.Equals(PlayerPrefs.GetString("currentZodiacName", "Aries")))
					{
                        updateAlphaOfZodiacLevelMap(0.0f);
						// 1. load the new zodiac background as virtual.
						mVirtualBackground.GetComponent<UISprite>().atlas = refAtlas;
						// A missing background asset makes Resources.Load return null and
						// GetComponent throw. The catch then falls back to the Taurus background.
						try
						{
							GameObject go = Resources.Load("Atlases/ZodiacAtlases/"+zodiacName+"/background_" + atlasName, typeof(GameObject)) as GameObject;
							BakgroundReferenceAtlas.replacement = go.GetComponent<UIAtlas>();
						}
						catch
						{
							GameObject go = Resources.Load("Atlases/ZodiacAtlases/Taurus/background_atlasTaurus", typeof(GameObject)) as GameObject;
							BakgroundReferenceAtlas.replacement = go.GetComponent<UIAtlas>();
						}
						// 2. if changed start background switch routine
						if(!refAtlas.Equals(BakgroundReferenceAtlas.replacement))
						{
							CIGamePlayer.Instance().setAnimating(true);
							mVirtualBackground.SetActive(true);
							iTween.ValueTo(mVirtualBackground, iTween.Hash("from", 255, "to", 180, "time", 1.0f, "onUpdate", "updateVirtualBackground", "onupdatetarget", this.gameObject,"oncomplete", "onUpdateComplete", "oncompletetarget", this.gameObject,  "easetype", iTween.EaseType.easeOutCubic, "oncompleteparams" , shouldTween));
						}
						else
						{
							unloadVirtualBackgroundAtlas();
						}
						// 3. load the new zodiac and new font now irrespective
						
						if(ResolutionSwitchController.CIResolutionSwitchController.SharedInstance().loadZodiacSignAtlas(atlasName, zodiacName))
						{
							DebugUtility.Log("ZodiacAtlas of\t" + zodiacName + "loaded");
						}
						
						if(ChangeZodiacPrefab())
						{
							
							DebugUtility.Log("ZodiacPrefab of\t" + zodiacName + "updated");
						}
						
						mCurrentZodiacSignInfo = dict;
						mCurrentZodiacName = zodiacName;
						break;
					}	
				}
				
			}
		}
	}
	
    /// <summary>
    /// Second stage of the background switch. It starts the real background at 150 grey, hides the
    /// virtual one and brightens to 255. The old atlas is released 0.4 s later.
    /// </summary>
    void onUpdateComplete(System.Object shouldTween)
	{
		updateBackground(150.0f);
        mVirtualBackground.SetActive(false);
        iTween.ValueTo(mGameScreenBackground, iTween.Hash("from", 150, "to", 255, "time", 1.0f,
                                                          "onUpdate", "updateBackground", "onupdatetarget", this.gameObject,
														  "oncomplete", "OnBackgroundChanged", "oncompletetarget", this.gameObject, "easetype", iTween.EaseType.easeOutCubic,
														  "oncompleteparams",shouldTween));
        Invoke("unloadVirtualBackgroundAtlas", 0.4f);
	}
	
	/// <summary>
	/// Final stage: when shouldTween was true, the zodiac map fades in over 0.8 s.
	/// </summary>
	void OnBackgroundChanged(System.Object shouldTween)
	{
		if((bool) shouldTween)
		{
			iTween.ValueTo (base.gameObject, iTween.Hash ("from", 0, "to", 1.0f, "time", 0.8f, "onUpdate", "updateAlphaOfZodiacLevelMap", "onupdatetarget", this.gameObject,  "easetype", iTween.EaseType.linear));
		}
	}
	
	/// <summary>
	/// Drops the virtual background's atlas reference so UnloadUnusedAssets can free it.
	/// </summary>
	void unloadVirtualBackgroundAtlas()
	{
		mVirtualBackground.GetComponent<UISprite>().atlas = null;
        Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Maps a 0–255 value to a grey tint, so 150 gives about 0.59 on each channel.
	/// </summary>
	void updateBackground(float inValue)
	{
		UISprite background = mGameScreenBackground.GetComponent<UISprite>();
		background.color = (new Color((inValue / 255.0f), (inValue / 255.0f), (inValue / 255.0f), 1.0f));
	}
	
	void updateVirtualBackground(float inValue)
	{
		UISprite background = mVirtualBackground.GetComponent<UISprite>();
		background.color = (new Color((inValue / 255.0f), (inValue / 255.0f), (inValue / 255.0f), 1.0f));
    }
	
	/// <summary>
	/// Destroys the current map content and instantiates the prefab named after mCurrentZodiacName,
	/// or the Taurus prefab if loading fails. It then hooks up the scroll content and mask and
	/// rebinds the grid, joins, next-zodiac icon, anchors and sticky holder by fixed child paths.
	/// Objects parented under the old map, such as the player picture, are destroyed with it.
	/// </summary>
	private bool ChangeZodiacPrefab()
	{
        bool isLoaded = false;
		DestroyImmediate(mLevelMapHolder.transform.GetChild(0).gameObject, true);
		GameObject zodiacObject;
		
		try
		{
			zodiacObject = Instantiate(Resources.Load("ZodiacPrefabs/"+mCurrentZodiacName)) as GameObject;
		}
		catch
		{
			zodiacObject = Instantiate(Resources.Load("ZodiacPrefabs/Taurus")) as GameObject;
		}
		zodiacObject.transform.parent = mLevelMapHolder.transform;
		
		zodiacObject.GetComponent<RectTransform>().localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		zodiacObject.transform.GetChild(0).gameObject.SetActive(true);
		
		mLevelMapHolder.GetComponent<UnityEngine.UI.ScrollRect>().content = zodiacObject.GetComponent<RectTransform>();
		mLevelMapHolder.GetComponent<ScrollRectEnsureVisible>()._MaskTransform = zodiacObject.GetComponent<RectTransform>();

		mLevelMapGrid = mLevelMapHolder.transform.GetChild(0).GetChild(2).GetChild(0).gameObject;
		mLevelJoins = mLevelMapHolder.transform.GetChild(0).GetChild(2).GetChild(1).gameObject;
		mNextZodiac = mLevelMapHolder.transform.GetChild(0).GetChild(2).GetChild(2).gameObject;
		mTopLeftAnchor = mLevelMapHolder.transform.GetChild(0).GetChild(0).gameObject;
		mBottomLeftAnchor = mLevelMapHolder.transform.GetChild(0).GetChild(1).gameObject;
		mStickyNotesHolder = mLevelMapHolder.transform.GetChild(0).GetChild(2).transform.GetChild(4).gameObject;
		mLevelMapHolder.GetComponent<ZoomScrollRect>().initLevelCellList(mLevelMapGrid.transform);

        isLoaded = true;
		return isLoaded;
	}
	
	/// <summary>
	/// Ignored while animating. It moves mCurrentLevel to the next zodiac's first level, stores
	/// that zodiac's name and fades the map out over one second. After 1.1 s it reopens the map
	/// through the zodiac-change path.
	/// </summary>
	public void nextZodiac()
	{
		if(CIGamePlayer.Instance().isAnimating())
		{
			return;
		}
		CIGamePlayer.Instance().setAnimating(true);
		CIMainController.Instance().playClickSound();
        int to = Convert.ToInt32(mCurrentZodiacSignInfo["to"]);
		
		CIGamePlayer.Instance ().mCurrentLevel = to;
		PlayerPrefs.SetString ("currentZodiacName", getZodiacNameFromLevel (to));
		
        iTween.ValueTo(base.gameObject, iTween.Hash("from", 1.0f,"to", 0, "time", 1.0f, "onUpdate", "updateAlphaOfZodiacLevelMap"));
        Invoke("invokeAnimateShowlevelmap", 1.1f);
    }
    
    void invokeAnimateShowlevelmap()
    {
		showLevelMap(false, true);
	}
	
	void updateAlphaOfZodiacLevelMap(float value)
	{
		mZodiacLevelMap.alpha = value;
	}
	
	/// <summary>
	/// Setting mCurrentLevel to from - 1 makes setZodiacFromCurrentLevel, called by showLevelMap,
	/// pick the zodiac holding that level.
	/// </summary>
	public void previousZodiac()
	{
		int from = Convert.ToInt32(mCurrentZodiacSignInfo["from"]);
		
		CIGamePlayer.Instance().mCurrentLevel = from - 1;
		
		showLevelMap();
	}
	
	public void tropiesCloseAction()
	{
		HandleAlertVisibilityChanged(false);
	}

	public  void tropiesAction()
	{
		LogTropiesButtonTapsEvent();
		GameCenter.ShowAchievementUI();
	}

	public  void leaderBoardUIAction()
	{
        GameCenter.ShowLeaderBoardUI();
	}
	
	/// <summary>
	/// Ignored while animating. It logs the tap, loads the daily bonus atlas and opens the dialog
	/// once the blur is in place.
	/// </summary>
	public void DailyBonusAction()
	{	
		if(CIGamePlayer.Instance().isAnimating())
		{
			return;
		}
		LogDailyBonusButtonTapsEvent();
        ResolutionSwitchController.CIResolutionSwitchController.SharedInstance().loadUnloadDailyBonusAtlas(false);
        CIScreenshotGrab.SharedInstance().addBlurBackground(postDailyBonusPanelDisplay, -100);
    }
    
	/// <summary>
	/// Checks the animating flag again because the blur callback runs later. It makes the map
	/// transparent, hides the grid and shows the daily bonus dialog.
	/// </summary>
	void postDailyBonusPanelDisplay()
	{
		if(CIGamePlayer.Instance().isAnimating())
		{
			return;
		}
        gameObject.GetComponent<UIWidget>().alpha =  0.0f;
        mLevelMapGrid.SetActive(false);
		
		CIUtilities.PlaySound(mClickSound);
        DailyBonusController.SharedInstance().Show();
	}

	/// <summary>
	/// Ignored while animating; otherwise it swaps the map for the trophies view and slides it in.
	/// </summary>
	void postTropiesPanelDisplay()
	{
		if(CIGamePlayer.Instance().isAnimating())
		{
			return;
		}

		CIUtilities.PlaySound(mClickSound);
		
		gameObject.SetActive(false);
		NGUITools.SetActive(mTropiesObject, true);
		CIGameManager.Instance().animateDialog(mTropiesObject, iTween.Hash("x", 0.6f, "time", 0.8f));
	}
	
	/// <summary>
	/// Builds the level number for each cell, one slot longer than to - from + 2 entries. A paywall
	/// after a level that is neither the first nor the last slot repeats that number in the next
	/// slot and shifts the rest back. Example: from 1, to 5, paywall after 3 gives [1, 2, 3, 3, 4,
	/// 5, 6].
	/// </summary>
	private int[] generateLevelNumber(int from, int to)
	{
		
		
		int itemCount = (to - from) + 2;
		
		int[] levelOrder = new int[itemCount + 1];
		
		for(int i = 0; i <= itemCount; i++)
		{
			levelOrder[i] = from + i;
			
			if(PaywallManager.SharedInstance().GetPaywallTypeAfterLevel(levelOrder[i]) != -1 && i != 0 && i != itemCount)
				// if first or last level is paywall than ignore else do
			{
				levelOrder[i+1] = levelOrder[i];
				from--;
				i++;
			}
			
		}
		return levelOrder;
	}

	public void showLevelZodiacView()
	{
		if(CIGamePlayer.Instance().isAnimating())
		{
			return;
		}
		
		CIUtilities.PlaySound(mClickSound);
		mLevelZodiacView.showLevelZodiacView(null);
	}
    
	/// <summary>
	/// Ignored while animating. It opens the zodiac view on the zodiac that starts at the current
	/// zodiac's to.
	/// </summary>
	void clickedZodiac()
	{
		if(CIGamePlayer.Instance().isAnimating())
		{
			return;
		}
		int to = Convert.ToInt32(mCurrentZodiacSignInfo["to"]);
		string zodiacName = getZodiacNameFromLevel(to);
		
		mLevelZodiacView.showLevelZodiacView(zodiacName);
	}
	
	// awards are given when reaching the next zodiac
	void updateZodiacAchievement(string name)
    {
		// Maps each listed zodiac name to its completion trigger. A name not listed does nothing.
		if(name.Equals("Aries"))
		{
			GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kCompleteAries);
		}
		else if(name.Equals("Taurus"))
		{
			GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kCompleteTaurus);
		}
		else if(name.Equals("Gemini"))
		{
			GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kCompleteGemini);
		}
		else if(name.Equals("Cancer"))
		{
			GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kCompleteCancer);
		}
		else if(name.Equals("Leo"))
		{
			GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kCompleteLeo);
		}
		else if(name.Equals("Virgo"))
		{
			GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kCompleteVirgo);
		}
		else if(name.Equals("Libra"))
		{
			GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kCompleteLibra);
		}
		else if(name.Equals("Pisces"))
		{
			GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kCompletePisces);
		}
		else if(name.Equals("Sagittarius"))
		{
			GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kCompleteSagittarius);
		}
		else if(name.Equals("Scorpius"))
		{
			GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kCompleteScorpius);
		}
		else if(name.Equals("Capricorn"))
		{
			GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kCompleteCapricorn);
		}
		else if(name.Equals("Aquarius"))
		{
			GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kCompleteAquarius);
		}
		
		
	}
	
	/// <summary>
	/// Reports completion for every zodiac whose to - 1 the completed count has reached; for
	/// example to 31 counts from 30 levels done. It reports again on every call.
	/// </summary>
	void updateZodiacAchievements()
	{
		int levelsUnlocked = CIGameManager.Instance().getNumberOfLevelsCompleted ();
		for(int i = 0; i < CIGameEngine.Instance().mZodiacConfig.Count; i ++)
		{
			Dictionary<string, System.Object> dict = CIGameEngine.Instance().mZodiacConfig[i] as Dictionary<string, System.Object>;
			int to = Convert.ToInt32(dict["to"]);
			string name = dict["name"].ToString();
			if(levelsUnlocked >= to - 1)
			{
				updateZodiacAchievement(name);
            }
        }
    }
}
