/*
 * Drives the power-up tips and booster tutorials shown during a level. showNextTutorial,
 * showShuffleTutorial and showTestTutorial decide whether to show anything and set mTutorialState.
 * They then open either a small tip bubble pointing at a power-up button, or a blurred full-screen
 * intro. The intro's mock-up grid loops an animation for the chosen booster. Level data comes from
 * CIGameEngine.mLevelDetails, hint thresholds from mPowerupUsageHints keyed by the power-up ID,
 * and "shownHintFor<id>" PlayerPrefs flags record which intros have been seen. Closing goes
 * through endTutorial, which works only after showComplete has run, and leaves mTutorialState at
 * eTutorial_None so the next tip can open.
 */
using UnityEngine;
using System.Collections;
using Zalretra.GameEngine;
using System.Collections.Generic;
using Zalretra.GamePlayer;
using Zalretra.NGUI;
using Zalretra.GameManager;
using System;
using Zalretra.LocalizationManager;
using Zalretra.Utilities;

/// <summary>
/// Scene component that also acts as a singleton through the static tutorialController, which Awake
/// sets and OnDestroy clears. Most of its state is per-level and is reset by initLevel.
/// </summary>
public class CIPowerupUsageHintController : MonoBehaviour {
	
	/// <summary>
	/// The non-zero values double as power-up IDs. They are cast straight from the level's
	/// "in_game_boosters" entries and turned back into strings to key mPowerupUsageHints and the
	/// "shownHintFor" PlayerPrefs.
	/// </summary>
	public enum TutorialState
	{
		eTutorial_None = 0,
		eTutoraialReplacer = 101,
		eTutoraialShuffle = 102,
		eTutoraialDischarger = 103,
		eTutoraialShrinker = 104,
		eTutoraialSwapper = 105,
		eTutoraialTimefreezes = 106,
		eTutoraialHint = 107
	};

	/// <summary>
	/// Set by Awake to the live component; Instance() returns it, so callers depend on this object
	/// having awoken.
	/// </summary>
	private static CIPowerupUsageHintController tutorialController = null;


	public TutorialState mTutorialState;
	public AudioClip mClickSound;
    public GameObject mTutorialScreen;
    public GameObject mTutorialDescription;
    public GameObject mTutorialHeader;
    public GameObject mGameGrid;
    public GameObject mPowerupButton1;
    public GameObject mPowerupButton2;
    public GameObject mPowerupButton3;
    public GameObject mPowerupButton4;
    public GameObject mHintButton;
    public GameObject mMarker;
    public GameObject mTipsContatiner;
    public GameObject mBoosterIntroContatiner;
    public GameObject mBoosterCounterDisplay;
    public UILabel mDescription;
	public UIGrid mGameMockUpGrid;
	public UIGrid mReplacerGrid;
	public UISprite mBackground;
	public UILabel mBoosterName;
	/// <summary>
	/// Set whenever any tip or intro opens in the current level; initLevel clears it.
	/// </summary>
	public bool mShownTutorial;
	/// <summary>
	/// Set only by the tip-bubble paths; shuldShowHint refuses every further hint in the level once
	/// it is true.
	/// </summary>
	public bool mShownThisLevel;
	/// <summary>
	/// True when the open tip came from hasSuitableIntroductoryHint at level start, false when it
	/// came from the moves/time thresholds in shuldShowHint.
	/// </summary>
	public bool mLevelStartTip;
	public GameObject mHandPointer;
	public GameObject mTimeFreezeSprite;

    /// <summary>
    /// Position of the chosen booster within the level's "in_game_boosters" list. Values 0 to 3 map
    /// to mPowerupButton1..4 and 4 to mHintButton when the tip marker is placed; -1 means not
    /// chosen yet.
    /// </summary>
    private int mPowerupButtonIndex = -1;

	/// <summary>
	/// Becomes true only in showComplete, after the opening animation; endTutorial and
	/// dismissWithAnim do nothing while it is false, so a tap during the opening tween cannot close
	/// the tip.
	/// </summary>
	private bool mShowComplete;
	/// <summary>
	/// True for the one-time booster introduction, which uses the blurred mock-up screen rather
	/// than the tip bubble. It also changes which description getDescription returns.
	/// </summary>
	public bool mIsIntroductoryHint = false;
	/// <summary>
	/// One letter per mock-up cell, indexed by child position, so it needs at least as many
	/// characters as mGameMockUpGrid has children.
	/// </summary>
	private string mInitialStrings = "linkletterscombineeffectandbecomeawordwizplayspellup";

	   
	// Return singleton instance
	public static CIPowerupUsageHintController Instance()
	{
		// Returns whatever Awake stored, and only builds a new object when no component has awoken
		// yet.
		if (tutorialController == null)
			tutorialController = new CIPowerupUsageHintController();
		return tutorialController;
	}
	
	// Initialization
	protected void Awake()
	{
		// Later calls to Instance() return this scene object.
		tutorialController = this;
        mTutorialState = TutorialState.eTutorial_None;
	}

	public bool isShowingTutorial(){
			// Any state other than eTutorial_None counts as showing; the show methods use this to
			// refuse to open a second tip over the first.
			return !(CIPowerupUsageHintController.Instance().mTutorialState == TutorialState.eTutorial_None);
	}
	 
	// Destruction
	protected void OnDestroy()
	{
		// Clears the static reference so Instance() no longer hands out the destroyed component.
		if (tutorialController != null)
			tutorialController = null;
	}

	void Start() {
		mBackground.spriteName = CIUtilities.Instance().getBackgroundSpriteForSeason();
	}

    public bool hasTutorial()
    {
        bool result = true;        
        return result;
    }

    /// <summary>
    /// Picks which booster the current level's tip should be about and records its button slot in
    /// mPowerupButtonIndex. Only IDs above zero whose power-up is unlocked are considered; if none
    /// qualify the result is eTutorial_None and the button index is left untouched. Example:
    /// boosters [101, 0, 104] with 101 locked leaves [104]; chooseABooster returns 0, the state
    /// becomes 104, and getButtonIndexFromID maps it back to slot 2.
    /// </summary>
    private TutorialState getTutorialState(){
		TutorialState result = TutorialState.eTutorial_None;
        List<object> inBoosterList = null;
    
        List<int> inBoosterListWithUnlock = new List<int>();
        int temp = 0;

        // Level data is keyed as "level_" followed by the current level number, and each entry is
        // a string-keyed dictionary parsed from config.
        Dictionary<string, object> levelDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails[ "level_" + 
                                                     CIGamePlayer.Instance().mCurrentLevel];
    
        inBoosterList = (List<object>)levelDetails["in_game_boosters"];

        for (int i = 0; i < inBoosterList.Count; ++i)
        {
            // Entries are boxed config values, so Convert.ToInt32 is used instead of a direct
            // cast.
            temp = Convert.ToInt32(inBoosterList[i]);
            if (temp > 0 && PowerupManager.SharedInstance().isPowerupUnlocked(temp))
            {
                inBoosterListWithUnlock.Add(temp);
            }
        }

        if (inBoosterListWithUnlock.Count > 0)
        {
            mPowerupButtonIndex = chooseABooster(inBoosterListWithUnlock);
            result = (TutorialState)inBoosterListWithUnlock[mPowerupButtonIndex];
            mPowerupButtonIndex = getButtonIndexFromID((int)result);
        }

		return result;
	}

    /// <summary>
    /// Returns an index into inList. It starts from a random pick, then lets the level's situation
    /// override it. Example: three candidates and Random.Range giving 742 yields 742 % 3 = 1. If
    /// the level still has glazes, ID 103 wins when there is more than one glaze cluster, otherwise
    /// 104. If unmet tile targets remain, 104 wins when an ingredient tile exists, otherwise 107.
    /// If score is still short, 107 wins above 150 points, then 101 above 100, then 105. When no
    /// preferred ID is in the list, the random pick stands.
    /// </summary>
    private int chooseABooster(List<int> inList)
    {
        // Random.Range with int bounds excludes 1000, giving 0..999 before the modulo. inList must
        // be non-empty, which getTutorialState ensures.
        int index = UnityEngine.Random.Range(0, 1000) % inList.Count;       

        Dictionary<string, object> levelDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails[ "level_" + 
                                                     CIGamePlayer.Instance().mCurrentLevel];
        
        List<object> targetScoreList = (List<object>)levelDetails["target_score"];
        // Points still needed: the first target score minus the player's total. It is zero or
        // negative once the target is reached, which skips the score branch below.
        int targetScore = Convert.ToInt32(targetScoreList[0]) - CIGamePlayer.Instance().mTotalScore;
        
        List<object> targetTileList = (List<object>)levelDetails["target_tiles"];
        // Counts glazes still on the board; the glaze branch needs a glaze level with at least one
        // left.
        int targetTile = CIGameManager.Instance().numberOfGlazes();

        if (CIGamePlayer.Instance().mIsGlazeLevel && targetTile > 0)
        {
            if (inList.Contains(103) && CIGameManager.Instance().getNumberOfGlazeClusters() > 1)
            {
                index = inList.IndexOf(103);
            }
            else if(inList.Contains(104))
            {
                index = inList.IndexOf(104);
            }
        }
        else if (targetTileList.Count > 0 && !CIGamePlayer.Instance().canPassTargetTileCheck())
        {
            if (inList.Contains(104) && CIGameManager.Instance().hasIngredientTile())
            {
                index = inList.IndexOf(104);
            }
            else if(inList.Contains(107))
            {
                index = inList.IndexOf(107);
            }
        }
        else if (targetScore > 0)
        {
            if (inList.Contains(107) && targetScore > 150)
            {
                index = inList.IndexOf(107);
            }
            else if (inList.Contains(101) && targetScore > 100)
            {
                index = inList.IndexOf(101);
            }
            else if (inList.Contains(105))
            {
                index = inList.IndexOf(105);
            }
        }

        return index;
    }

    /// <summary>
    /// Returns the position of inID in the level's "in_game_boosters" list. When the ID is missing
    /// it returns 0, which is the first button slot.
    /// </summary>
    private int getButtonIndexFromID(int inID)
    {
        int index = 0;

        Dictionary<string, object> levelDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails[ "level_" + 
                                                     CIGamePlayer.Instance().mCurrentLevel];
        
        List<object> boosterList = null;
        
        boosterList = (List<object>)levelDetails["in_game_boosters"];

        for (int i = 0; i < boosterList.Count; ++i)
        {
            if (inID == Convert.ToInt32(boosterList[i]))
            {
                index = i;
                break;
            }
        }

        return index;
    }

	/// <summary>
	/// Runs as the blur callback for introductory tips. It fills the intro panel with the booster's
	/// name, image and count, and rebuilds the mock-up grid. It then starts the animation loop
	/// after 0.8 s and opens the dialog. showComplete runs after the same 0.8 s, so the panel
	/// cannot be closed during its slide-in.
	/// </summary>
	private void postShowTutorial()
	{
        // Restores full opacity in case a previous loop left the grid faded out by repeatAnim.
        mGameMockUpGrid.transform.parent.GetComponent<UIWidget>().alpha = 1f;
        mReplacerGrid.transform.parent.gameObject.SetActive(false); 
        mTipsContatiner.SetActive(false);
        mBoosterIntroContatiner.SetActive(true);
     
        string description_string = getDescription();
        UILabel description = mDescription.GetComponent<UILabel>();
        description.text = description_string;

        // The power-up name, image and count are all looked up by the state's numeric ID.
        string heading = PowerupManager.SharedInstance().GetPowerupValue(Mathf.Abs((int)mTutorialState), PowerupParam.kPowerupParamName) as string;    
        mBoosterName.GetComponent<UILabel>().text = heading.ToUpper();
        string boosterSprite = PowerupManager.SharedInstance().GetPowerupValue(Mathf.Abs((int)mTutorialState), PowerupParam.kPowerupParamImage) as string;    
        // The counter display uses the "_normal" variant of the booster's image sprite.
        mBoosterCounterDisplay.GetComponent<UISprite>().spriteName = boosterSprite + "_normal";
        // The stored value goes through Convert.ToDecimal before truncating to int, so whatever
        // numeric type GetPowerupValue returns can be converted.
        int boosterCount = (int)Convert.ToDecimal(PowerupManager.SharedInstance().GetPowerupValue(Mathf.Abs((int)mTutorialState), PowerupParam.kPowerupParamValue));

        // The count badge is only switched on, never off, so a badge shown for one booster stays
        // active if a later intro has a zero count.
        if (boosterCount > 0)
        {
            mBoosterCounterDisplay.transform.GetChild(0).gameObject.SetActive(true);
            mBoosterCounterDisplay.transform.GetChild(0).GetChild(0).GetComponent<UILabel>().text = boosterCount.ToString();
        }

        int i=0;
        // The mock-up always uses level 1's "grid_layout", whatever level is being played, so the
        // picture stays the same for every level.
        Dictionary<string, object> levelDetails =  (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails[ "level_" +1 ];
        List<object> passGridData = (List<object>)levelDetails["grid_layout"];

        // Each cell's child 0 is its background, child 2 its letter, child 6 a marker layer turned
        // on for discharger tiles, and child 7 a highlight. Scales, rotation and highlight are
        // reset because the looping animations leave cells shrunk, moved or highlighted.
        foreach (Transform childCell in mGameMockUpGrid.transform)
        {
            childCell.localScale = Vector3.one;
            childCell.GetChild(0).localScale = Vector3.one;
            childCell.localRotation = Quaternion.identity;
            childCell.GetChild(7).gameObject.SetActive(false);

            // Normal cells get a letter from mInitialStrings at the same index. Other cell types
            // hide their background and letter so the mock-up shows the same holes as the layout.
            CICellType tempType = (CICellType)Convert.ToInt16(passGridData[i]);

            if (tempType == CICellType.eNormalTile)
            {
                childCell.GetChild(0).GetComponent<UISprite>().spriteName = "normal_cell";
                UISprite sprite = childCell.GetChild(2).gameObject.GetComponent<UISprite>();

                sprite.spriteName = mInitialStrings[i].ToString();
            }
            else
            {
                childCell.GetChild(0).gameObject.SetActive(false);
                childCell.GetChild(2).gameObject.SetActive(false);  
            }
            i++;
        }

		// Overwrites chosen cells with booster-specific letters and marks them pressed without the
		// punch tween or sound (needsPunch false). The animation then starts from a board that
		// already shows a selection.
		switch (mTutorialState) {
		case TutorialState.eTutoraialShrinker:
			mGameMockUpGrid.transform.GetChild(29).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "s";
			mGameMockUpGrid.transform.GetChild(22).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "h";
			mGameMockUpGrid.transform.GetChild(23).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "x";
			mGameMockUpGrid.transform.GetChild(17).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "i";
			mGameMockUpGrid.transform.GetChild(18).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "n";
			mGameMockUpGrid.transform.GetChild(19).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "k";
			mGameMockUpGrid.transform.GetChild(16).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "r";

			cellSelectionAnim(29, null, false);
			cellSelectionAnim(22, null, false);
			cellSelectionAnim(23, null, false);
			cellSelectionAnim(17, null, false);
			cellSelectionAnim(18, null, false);
			cellSelectionAnim(19, null, false);

			break;
		case TutorialState.eTutoraialReplacer:
			mGameMockUpGrid.transform.GetChild(22).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "r"; 
			mGameMockUpGrid.transform.GetChild(15).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "e";
			mGameMockUpGrid.transform.GetChild(16).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "p";
			mGameMockUpGrid.transform.GetChild(10).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "l";
			mGameMockUpGrid.transform.GetChild(18).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "a";
			mGameMockUpGrid.transform.GetChild(19).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "c";
			mGameMockUpGrid.transform.GetChild(26).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "x";

			cellSelectionAnim(22, null, false);
			cellSelectionAnim(15, null, false);
			cellSelectionAnim(16, null, false);
			cellSelectionAnim(10, null, false);
			cellSelectionAnim(18, null, false);
			cellSelectionAnim(19, null, false);
			cellSelectionAnim(26, null, false);
			break;
		case TutorialState.eTutoraialSwapper:
			mGameMockUpGrid.transform.GetChild(22).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "e";
			mGameMockUpGrid.transform.GetChild(15).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "h";
			mGameMockUpGrid.transform.GetChild(16).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "a";
			mGameMockUpGrid.transform.GetChild(10).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "n";
			mGameMockUpGrid.transform.GetChild(18).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "g";
			mGameMockUpGrid.transform.GetChild(19).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "c";
			
			cellSelectionAnim(22, null, false);
			cellSelectionAnim(15, null, false);
			cellSelectionAnim(16, null, false);
			cellSelectionAnim(10, null, false);
			cellSelectionAnim(18, null, false);
			cellSelectionAnim(19, null, false);
			break;

		case TutorialState.eTutoraialDischarger:
			mGameMockUpGrid.transform.GetChild(10).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "x";
			mGameMockUpGrid.transform.GetChild(16).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "j";
			mGameMockUpGrid.transform.GetChild(18).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "q";
			mGameMockUpGrid.transform.GetChild(23).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "q";
			mGameMockUpGrid.transform.GetChild(24).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "k";
			mGameMockUpGrid.transform.GetChild(25).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "z";
			
			// Turns on the child 6 marker layer on three cells and shrinks their backgrounds to
			// 0.8. postDischargerAnim undoes both after the explosion.
			mGameMockUpGrid.transform.GetChild(10).GetChild(6).gameObject.SetActive(true);
			mGameMockUpGrid.transform.GetChild(16).GetChild(6).gameObject.SetActive(true);
			mGameMockUpGrid.transform.GetChild(25).GetChild(6).gameObject.SetActive(true);
			
			Vector3 var = new Vector3(0.8f, 0.8f, 1f);
			mGameMockUpGrid.transform.GetChild(10).GetChild(0).gameObject.transform.localScale = var;	
			mGameMockUpGrid.transform.GetChild(16).GetChild(0).gameObject.transform.localScale = var;	
			mGameMockUpGrid.transform.GetChild(25).GetChild(0).gameObject.transform.localScale = var;	

			break;
		default:
			break;
		}   

        // Reposition lays the children out again after the per-cell scale and position resets.
        mGameMockUpGrid.Reposition();
        Invoke("animatePreviewCell", 0.8f); 

        NGUITools.SetActive(mTutorialScreen, true);

		// The x of -1 passed in the hash is handled by CIGameManager.animateDialog, which also
		// moves the parent of mTutorialScreen, not the screen itself.
		CIGameManager.Instance().animateDialog(mTutorialScreen.transform.parent.gameObject, 
		                                       iTween.Hash("x", -1,"time", 0.8));
        Invoke("showComplete", 0.8f);
	}

	/// <summary>
	/// iTween onUpdate target used by startAnim and repeatAnim to fade the whole mock-up grid.
	/// </summary>
	void updateGridAlpha(float inValue)
	{
        mGameMockUpGrid.transform.parent.GetComponent<UIWidget>().alpha = inValue;
	}

	/// <summary>
	/// Second half of the animation loop: fades the grid in from 0 to 1 over 1.2 s while rebuilding
	/// the same initial board as postShowTutorial. It then re-runs the booster animation after 1.8
	/// s, once the fade-in has finished.
	/// </summary>
	void startAnim()
	{
		mGameMockUpGrid.transform.parent.GetComponent<UIWidget>().alpha = 0;
		iTween.ValueTo(gameObject, iTween.Hash("from",0, "to", 1, "time", 1.2, "onUpdate","updateGridAlpha"));
		
		int i=0;
		Dictionary<string, object> levelDetails =  (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails[ "level_" +1 ];
		List<object> passGridData = (List<object>)levelDetails["grid_layout"];
		
		foreach (Transform childCell in mGameMockUpGrid.transform)
		{
			childCell.localScale = Vector3.one;
			childCell.GetChild(0).localScale = Vector3.one;
			childCell.localRotation = Quaternion.identity;
			childCell.GetChild(7).gameObject.SetActive(false);
			
			CICellType tempType = (CICellType)Convert.ToInt16(passGridData[i]);
			
			if (tempType == CICellType.eNormalTile)
			{
				childCell.GetChild(0).GetComponent<UISprite>().spriteName = "normal_cell";
				UISprite sprite = childCell.GetChild(2).gameObject.GetComponent<UISprite>();

				sprite.spriteName = mInitialStrings[i].ToString();
			}
			else
			{
				childCell.GetChild(0).gameObject.SetActive(false);
				childCell.GetChild(2).gameObject.SetActive(false);  
			}
			i++;
		}
        
		switch (mTutorialState) {
		case TutorialState.eTutoraialShrinker:
			mGameMockUpGrid.transform.GetChild(29).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "s";
			mGameMockUpGrid.transform.GetChild(22).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "h";
			mGameMockUpGrid.transform.GetChild(23).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "x";
			mGameMockUpGrid.transform.GetChild(17).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "i";
			mGameMockUpGrid.transform.GetChild(18).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "n";
			mGameMockUpGrid.transform.GetChild(19).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "k";
			mGameMockUpGrid.transform.GetChild(16).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "r";
			
			cellSelectionAnim(29, null, false);
			cellSelectionAnim(22, null, false);
			cellSelectionAnim(23, null, false);
			cellSelectionAnim(17, null, false);
			cellSelectionAnim(18, null, false);
			cellSelectionAnim(19, null, false);
			break;
		case TutorialState.eTutoraialReplacer:
			mGameMockUpGrid.transform.GetChild(22).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "r"; 
			mGameMockUpGrid.transform.GetChild(15).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "e";
			mGameMockUpGrid.transform.GetChild(16).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "p";
			mGameMockUpGrid.transform.GetChild(10).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "l";
			mGameMockUpGrid.transform.GetChild(18).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "a";
			mGameMockUpGrid.transform.GetChild(19).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "c";
			mGameMockUpGrid.transform.GetChild(26).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "x";
			
			cellSelectionAnim(22, null, false);
			cellSelectionAnim(15, null, false);
			cellSelectionAnim(16, null, false);
			cellSelectionAnim(10, null, false);
			cellSelectionAnim(18, null, false);
			cellSelectionAnim(19, null, false);
			cellSelectionAnim(26, null, false);
			break;
		case TutorialState.eTutoraialSwapper:
			mGameMockUpGrid.transform.GetChild(22).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "e";
			mGameMockUpGrid.transform.GetChild(15).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "h";
			mGameMockUpGrid.transform.GetChild(16).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "a";
			mGameMockUpGrid.transform.GetChild(10).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "n";
			mGameMockUpGrid.transform.GetChild(18).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "g";
			mGameMockUpGrid.transform.GetChild(19).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "c";
			
			cellSelectionAnim(22, null, false);
			cellSelectionAnim(15, null, false);
			cellSelectionAnim(16, null, false);
			cellSelectionAnim(10, null, false);
			cellSelectionAnim(18, null, false);
			cellSelectionAnim(19, null, false);
			break;
			
		case TutorialState.eTutoraialDischarger:
			mGameMockUpGrid.transform.GetChild(10).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "x";
			mGameMockUpGrid.transform.GetChild(16).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "j";
			mGameMockUpGrid.transform.GetChild(18).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "q";
			mGameMockUpGrid.transform.GetChild(23).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "q";
			mGameMockUpGrid.transform.GetChild(24).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "k";
			mGameMockUpGrid.transform.GetChild(25).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = "z";

			mGameMockUpGrid.transform.GetChild(10).GetChild(6).gameObject.SetActive(true);
			mGameMockUpGrid.transform.GetChild(16).GetChild(6).gameObject.SetActive(true);
			mGameMockUpGrid.transform.GetChild(25).GetChild(6).gameObject.SetActive(true);
			
			Vector3 var = new Vector3(0.8f, 0.8f, 1f);
			mGameMockUpGrid.transform.GetChild(10).GetChild(0).gameObject.transform.localScale = var;	
			mGameMockUpGrid.transform.GetChild(16).GetChild(0).gameObject.transform.localScale = var;	
			mGameMockUpGrid.transform.GetChild(25).GetChild(0).gameObject.transform.localScale = var;	
			break;
		default:
			break;
		}  

		mGameMockUpGrid.Reposition();
		Invoke("animatePreviewCell", 1.8f);
	}

	/// <summary>
	/// Ends one pass of the loop: hides the replacer letter strip, fades the grid out over 0.8 s,
	/// and calls startAnim just as the fade completes. Every booster animation except the time
	/// freeze finishes by invoking this.
	/// </summary>
	void repeatAnim()
	{
        mReplacerGrid.transform.parent.gameObject.SetActive(false);
		iTween.ValueTo(gameObject, iTween.Hash("from",1, "to", 0, "time", 0.8, "onUpdate","updateGridAlpha"));

		Invoke("startAnim", 0.8f);
	}

	/// <summary>
	/// Step one of the discharger demo: highlights cell 17 and moves the hand there. When the
	/// hand's move finishes, handMoveBackShrinkAnim continues with cell 17 and
	/// selectDischargerSurrounding.
	/// </summary>
	void showDischargerAnim()
	{
		mGameMockUpGrid.transform.GetChild(System.Convert.ToInt32(17)).GetChild(7).gameObject.SetActive(true);

	   	handTouchShrinkAnim(new Vector3(38, 127, 0));
	}

	/// <summary>
	/// Presses the six neighbours that the discharger clears together with cell 17, and starts
	/// their dissolve 0.8 s later.
	/// </summary>
	void selectDischargerSurrounding()
	{
		mGameMockUpGrid.transform.GetChild(10).GetChild(0).GetComponent<UISprite>().spriteName = "normal_cell_press";
		mGameMockUpGrid.transform.GetChild(16).GetChild(0).GetComponent<UISprite>().spriteName = "normal_cell_press";
		mGameMockUpGrid.transform.GetChild(25).GetChild(0).GetComponent<UISprite>().spriteName = "normal_cell_press";
		mGameMockUpGrid.transform.GetChild(18).GetChild(0).GetComponent<UISprite>().spriteName = "normal_cell_press";
		mGameMockUpGrid.transform.GetChild(23).GetChild(0).GetComponent<UISprite>().spriteName = "normal_cell_press";
		mGameMockUpGrid.transform.GetChild(24).GetChild(0).GetComponent<UISprite>().spriteName = "normal_cell_press";
		
		Invoke("dischargerDissolveAnim", 0.8f);
	}

	/// <summary>
	/// Shrinks the seven affected cells to zero over 0.6 s. postDischargerAnim is invoked at 0.8 s,
	/// after the tweens end, so its scale reset is not overwritten.
	/// </summary>
	void dischargerDissolveAnim()
	{
		iTween.ScaleTo(mGameMockUpGrid.transform.GetChild(10).gameObject,
		               iTween.Hash("x",0, "y", 0, "time", 0.6, "easetype",iTween.EaseType.linear));
		
		iTween.ScaleTo(mGameMockUpGrid.transform.GetChild(16).gameObject,
		               iTween.Hash("x",0, "y", 0, "time", 0.6, "easetype",iTween.EaseType.linear));
		
		iTween.ScaleTo(mGameMockUpGrid.transform.GetChild(25).gameObject,
		               iTween.Hash("x",0, "y", 0, "time", 0.6, "easetype",iTween.EaseType.linear));
		
		iTween.ScaleTo(mGameMockUpGrid.transform.GetChild(18).gameObject,
		               iTween.Hash("x",0, "y", 0, "time", 0.6, "easetype",iTween.EaseType.linear));
		
		iTween.ScaleTo(mGameMockUpGrid.transform.GetChild(23).gameObject,
		               iTween.Hash("x",0, "y", 0, "time", 0.6, "easetype",iTween.EaseType.linear));
		
		iTween.ScaleTo(mGameMockUpGrid.transform.GetChild(24).gameObject,
		               iTween.Hash("x",0, "y", 0, "time", 0.6, "easetype",iTween.EaseType.linear));

		iTween.ScaleTo(mGameMockUpGrid.transform.GetChild(17).gameObject,
		               iTween.Hash("x",0, "y", 0, "time", 0.6, "easetype",iTween.EaseType.linear));

		Invoke("postDischargerAnim", 0.8f);
	}

	/// <summary>
	/// Restores the seven cells to normal size and sprite and clears the discharger markers and the
	/// cell 17 highlight. Their letters are then refilled by drops from above, and the loop
	/// restarts after 2.2 s.
	/// </summary>
	void postDischargerAnim()
	{
		mGameMockUpGrid.transform.GetChild(10).GetChild(6).gameObject.SetActive(false);
		mGameMockUpGrid.transform.GetChild(16).GetChild(6).gameObject.SetActive(false);
		mGameMockUpGrid.transform.GetChild(25).GetChild(6).gameObject.SetActive(false);

		Vector3 var = Vector3.one;
		mGameMockUpGrid.transform.GetChild(10).GetChild(0).gameObject.transform.localScale = var;	
		mGameMockUpGrid.transform.GetChild(16).GetChild(0).gameObject.transform.localScale = var;	
		mGameMockUpGrid.transform.GetChild(25).GetChild(0).gameObject.transform.localScale = var;	

		mGameMockUpGrid.transform.GetChild(10).GetChild(0).GetComponent<UISprite>().spriteName = "normal_cell";
		mGameMockUpGrid.transform.GetChild(16).GetChild(0).GetComponent<UISprite>().spriteName = "normal_cell";
		mGameMockUpGrid.transform.GetChild(25).GetChild(0).GetComponent<UISprite>().spriteName = "normal_cell";
		mGameMockUpGrid.transform.GetChild(18).GetChild(0).GetComponent<UISprite>().spriteName = "normal_cell";
		mGameMockUpGrid.transform.GetChild(23).GetChild(0).GetComponent<UISprite>().spriteName = "normal_cell";
		mGameMockUpGrid.transform.GetChild(24).GetChild(0).GetComponent<UISprite>().spriteName = "normal_cell";
		mGameMockUpGrid.transform.GetChild(17).GetChild(0).GetComponent<UISprite>().spriteName = "normal_cell";

		mGameMockUpGrid.transform.GetChild(10).gameObject.transform.localScale = var;
		mGameMockUpGrid.transform.GetChild(16).gameObject.transform.localScale = var;
		mGameMockUpGrid.transform.GetChild(25).gameObject.transform.localScale = var;
		mGameMockUpGrid.transform.GetChild(18).gameObject.transform.localScale = var;
		mGameMockUpGrid.transform.GetChild(23).gameObject.transform.localScale = var;
		mGameMockUpGrid.transform.GetChild(24).gameObject.transform.localScale = var;
		mGameMockUpGrid.transform.GetChild(17).gameObject.transform.localScale = var;
		
		mGameMockUpGrid.transform.GetChild(System.Convert.ToInt32(17)).GetChild(7).gameObject.SetActive(false);

		// Move Tiles down for 10 16 17 18 25 23 24
		// and fill with random letters

		moveTilesAnim(10);
		// Each call drops that cell from 240 units above and gives it a random letter; see
		// moveTilesAnim.
		moveTilesAnim(16);
		moveTilesAnim(17);
		moveTilesAnim(18);
		moveTilesAnim(25);
		moveTilesAnim(23);
		moveTilesAnim(24);

		Invoke("repeatAnim", 2.2f);
	}
	
	/// <summary>
	/// Gives every mock-up cell a random letter from the fixed sixteen-letter pool and shakes it
	/// for 0.6 s. The loop restarts after 2 s; no hand or selection is used.
	/// </summary>
	void showShufflerAnim()
	{
		for (int i = 0; i < mGameMockUpGrid.transform.childCount; i++)
		{
			int index = UnityEngine.Random.Range(0, mGameMockUpGrid.transform.childCount); 
			string vowels = "abcedgilmnoprstu"; 
			char[] charArray = vowels.ToCharArray(); 
			string letter = charArray[UnityEngine.Random.Range(0, vowels.Length)].ToString(); 
			mGameMockUpGrid.transform.GetChild(i).GetChild(2).GetComponent<UISprite>().spriteName = letter;

			Hashtable args = new Hashtable();
			
			args["x"] = -0.05f;
			args["y"] = -0.05f;
			args["time"] = 0.6f;
			
			iTween.ShakePosition(mGameMockUpGrid.transform.GetChild(i).gameObject, args);
		}

		Invoke("repeatAnim", 2);
	}
	
	/// <summary>
	/// Swapper demo: highlights cell 22 and sends the hand towards it while punching the cell.
	/// selectNextTile is named as the punch's completion message, with the cell index as its
	/// parameter.
	/// </summary>
	void showSwapperAnim()
	{
		mGameMockUpGrid.transform.GetChild(22).GetChild(7).gameObject.SetActive(true);

		handTouchShrinkAnim(new Vector3(-25, 79, 0));

		cellSelectionAnim(22, "selectNextTile");
	}

	/// <summary>
	/// Second half of the swap: moves the hand towards cell 19, waits 0.6 s, selects and highlights
	/// cell 19, then swaps it with the first cell. The index arrives boxed from iTween's
	/// oncompleteparams, hence the Convert.
	/// </summary>
	IEnumerator selectNextTile(object index){	
		int previousCellIndex = System.Convert.ToInt32(index);
		int nextCellIndex = 0;

		do
		{
			nextCellIndex = 19;
		}while(previousCellIndex == nextCellIndex);

		handTouchShrinkAnim(new Vector3(111, 116, 0));

		yield return new WaitForSeconds(0.6f);
		cellSelectionAnim(nextCellIndex);

		mGameMockUpGrid.transform.GetChild(nextCellIndex).GetChild(7).gameObject.SetActive(true);

		SwapTwoTiles(previousCellIndex, nextCellIndex);
	}

	/// <summary>
	/// Exchanges two cells by moving each to the other's world position after a 0.9 s delay over
	/// 0.8 s. The first position is saved before either tween starts because the tweens change the
	/// transforms. The loop restarts after 3.5 s, and startAnim's Reposition puts the cells back
	/// into grid order.
	/// </summary>
	void SwapTwoTiles(int previousCellIndex, int nextCellIndex)
	{	
		Transform  previousCell = mGameMockUpGrid.transform.GetChild(previousCellIndex);
		Transform  nextIndexedCell = mGameMockUpGrid.transform.GetChild(nextCellIndex);

		mGameMockUpGrid.transform.GetChild(previousCellIndex).GetChild(0).GetComponent<UISprite>().spriteName = "normal_cell_press";
		mGameMockUpGrid.transform.GetChild(nextCellIndex).GetChild(0).GetComponent<UISprite>().spriteName = "normal_cell_press";

		Vector3 tempPos = previousCell.position;
		Dictionary<string, int> tempDictionary = new Dictionary<string, int>();
		tempDictionary["previousCellIndex"] = previousCellIndex;
		tempDictionary["nextCellIndex"] = nextCellIndex;

		iTween.MoveTo(previousCell.gameObject, 
              iTween.Hash("delay", 0.9f, "position", nextIndexedCell.position,
        "time", 0.8));
		iTween.MoveTo(nextIndexedCell.gameObject, 
              iTween.Hash("delay", 0.9f, "position", tempPos,
        "time", 0.8));
		
		Invoke("repeatAnim", 3.5f);
	}

	/// <summary>
	/// Shrinker demo: highlights cell 23 and moves the hand there. When the move completes,
	/// handMoveBackShrinkAnim punches cell 23 and calls shrinkTile.
	/// </summary>
	void showShrinkerAnim()
	{
		mGameMockUpGrid.transform.GetChild(23).GetChild(7).gameObject.SetActive(true);

		handTouchShrinkAnim(new Vector3(9, 90, 0));
	}

	/// <summary>
	/// Replacer demo timeline: the hand appears at once, cells holding "x" are highlighted at 0.3
	/// s, and the letter strip is centred on its fifth entry at 2 s. The hand moves to the strip at
	/// 3.5 s, the letter swap happens at 4 s, and the strip resets at 4.8 s.
	/// </summary>
	void showReplacerAnim()
	{
		mHandPointer.transform.localPosition = new Vector3(111, 79, 0);
		mHandPointer.SetActive(true);

		Invoke("searchForLetterToBeReplaced", 0.3f);

		int i = 0;
		string listOfLetter = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

		// Fills the strip's children with A to Z while skipping X, so button indexes jump from 22
		// to 24. Example: the 24th child gets 'Y' with index 24. The strip must have no more than
		// 25 children, or i runs past the 26-letter string.
		foreach (Transform childObject in mReplacerGrid.transform)
		{
			if (listOfLetter[i] == 'X')
				i++;

			GameObject btnObject = childObject.GetChild(0).gameObject;
			UIGridButton btnTarget = btnObject.GetComponent<UIGridButton>();
			btnTarget.index = i;
			UISprite childSprite = childObject.GetChild(1).gameObject.GetComponent<UISprite>();

			childSprite.spriteName = listOfLetter[i].ToString().ToLowerInvariant();
			
			i++;
		}

		mReplacerGrid.transform.parent.gameObject.SetActive(true);
		// resetReplace sets the panel alpha to 0, so the panel is made fully visible again here on
		// every pass.
		mReplacerGrid.transform.parent.GetComponent<UIPanel>().alpha = 1;
		Invoke("centerReplaceGrid", 2f);
		Invoke("replaceLetter", 4f);
	}

	/// <summary>
	/// Highlights and presses every mock-up cell whose letter sprite is "x". With the replacer
	/// board from startAnim this is cell 26.
	/// </summary>
	void searchForLetterToBeReplaced()
	{
		string letterToBeReplaced = "x";

		int i = 0;
		foreach (Transform childObject in mGameMockUpGrid.transform)
		{
			if (childObject.GetChild(2).GetComponent<UISprite>().spriteName.Equals(letterToBeReplaced))
			{
				cellSelectionAnim(i);

				mGameMockUpGrid.transform.GetChild(i).GetChild(7).gameObject.SetActive(true);
			}
			
			i++;
		}
		
	}

	/// <summary>
	/// Scrolls the strip so child 4 is centred. UICenterOnChild then fires
	/// refreshTheReplacerSprites through the onFinished hook set in OnEnable.
	/// </summary>
	void centerReplaceGrid()
	{
		mReplacerGrid.GetComponent<UICenterOnChild>().CenterOn(mReplacerGrid.GetChild(4));

		Invoke("moveHandToGrid", 1.5f);
	}

	/// <summary>
	/// In the replacer state, the completion handler handMoveBackShrinkAnim only hides the hand and
	/// logs, because no follow-up selection applies.
	/// </summary>
	void moveHandToGrid()
	{
		handTouchShrinkAnim(new Vector3(50, -66, 0));
	}

	/// <summary>
	/// Turns every "x" cell into "e" and removes its highlight. Like searchForLetterToBeReplaced,
	/// it matches by sprite name, so both must use the same letter.
	/// </summary>
	void replaceLetter()
	{
		string letterToBeReplaced = "x";

		int i = 0;

		foreach (Transform childObject in mGameMockUpGrid.transform)
		{
			if (childObject.GetChild(2).GetComponent<UISprite>().spriteName.Equals(letterToBeReplaced))
			{
				mGameMockUpGrid.transform.GetChild(i).GetChild(2).GetComponent<UISprite>().spriteName = "e";
				mGameMockUpGrid.transform.GetChild(i).GetChild(7).gameObject.SetActive(false);
			}
			
			i++;
		}

		Invoke("resetReplace", 0.8f);

		Invoke("repeatAnim", 3f);
	}
	
	/// <summary>
	/// Hides the strip and centres it on child 15, so the next pass's move to child 4 produces
	/// visible scrolling.
	/// </summary>
	void resetReplace()
	{
		mReplacerGrid.transform.parent.GetComponent<UIPanel>().alpha = 0;
		mReplacerGrid.GetComponent<UICenterOnChild>().CenterOn(mReplacerGrid.GetChild(15));
	}

	/// <summary>
	/// Time-freeze preview: the grid is hidden by animatePreviewCell and the sprite rocks ±10
	/// degrees in a ping-pong loop. It never calls repeatAnim, so this preview does not loop
	/// through startAnim.
	/// </summary>
	void showTimeFreeze()
	{
		mTimeFreezeSprite.SetActive(true);

		iTween.PunchRotation(mTimeFreezeSprite,iTween.Hash("amount", new Vector3(0f, 0f, 10f), "looptype","pingpong","time",0.5f));
	}

	/// <summary>
	/// Always switches the cell background to its pressed sprite. Only when needsPunch is true does
	/// it also punch-scale the cell and play the click sound. A named callback is sent to this
	/// object when the punch ends, with the cell index as its parameter.
	/// </summary>
	void cellSelectionAnim(int index, string OncompleteCallback = null, bool needsPunch = true)
	{
		mGameMockUpGrid.transform.GetChild(System.Convert.ToInt32(index)).GetChild(0).GetComponent<UISprite>().spriteName = "normal_cell_press";
		
		if (needsPunch)
        {
            Hashtable args = new Hashtable();

            args["x"] = 0.4f;
            args["y"] = 0.4f;
            args["time"] = 0.8f;
            args["delay"] = 0.1f;

            if (!string.IsNullOrEmpty(OncompleteCallback))
            {
                args["oncomplete"] = OncompleteCallback;
                args["oncompleteparams"] = index;
                args["oncompletetarget"] = gameObject;
            }


			iTween.PunchScale(mGameMockUpGrid.transform.GetChild(index).gameObject, args);
			CIUtilities.PlaySound(mClickSound);
		}
	}

	/// <summary>
	/// Moves the hand to pos in local space over 1.5 s. The hand's starting position is passed to
	/// handMoveBackShrinkAnim so it can jump back there once the move ends.
	/// </summary>
	void handTouchShrinkAnim(Vector3 pos)
	{
		mHandPointer.SetActive(true);

		Vector3 loc = mHandPointer.transform.localPosition;

		iTween.MoveTo(mHandPointer,
		              iTween.Hash("position", pos,
		            "islocal", true,
		            "time", 1.5f,
		            "oncomplete", "handMoveBackShrinkAnim",
		            "oncompletetarget", this.gameObject,
		            "oncompleteparams", loc));
	}

	/// <summary>
	/// Hides the hand, returns it to where it started, and continues the demo that needs a second
	/// step. Shrinker punches cell 23 and then shrinks it; discharger punches cell 17 and then
	/// selects its neighbours. Other states just log.
	/// </summary>
	void handMoveBackShrinkAnim(object pos)
	{
		mHandPointer.SetActive(false); 
		mHandPointer.transform.localPosition = (Vector3)pos;

		// Shrink first tile, check if it's a shrinker
		switch (mTutorialState) {
		case TutorialState.eTutoraialShrinker:
			cellSelectionAnim(23, "shrinkTile");
			break;
		case TutorialState.eTutoraialDischarger:
			cellSelectionAnim(17, "selectDischargerSurrounding");
			break;
		default:
			DebugUtility.Log("booster hand animation skipped");
			break;
		}
	}

	/// <summary>
	/// Shrinks the punched cell to zero after a 0.2 s delay over 0.8 s, then calls
	/// moveTilesAfterShrink with the same boxed index.
	/// </summary>
	private void shrinkTile(object index)
	{
		Hashtable args = new Hashtable();
		
		args["x"] = 0f;
		args["y"] = 0f;
		args["delay"] = 0.2f;
		args["time"] = 0.8f;
		args["easetype"] = iTween.EaseType.linear;

		args["oncomplete"] = "moveTilesAfterShrink";
		args["oncompleteparams"] = index;
		args["oncompletetarget"] = gameObject;
				
		iTween.ScaleTo(mGameMockUpGrid.transform.GetChild(System.Convert.ToInt32(index)).gameObject, args);

		mHandPointer.SetActive(false);
	}

	/// <summary>
	/// Makes a cell appear to fall into place: it is lifted 240 local units and tweened back to its
	/// original local position in 0.2 s. The new letter is the given one, or a random letter from
	/// the sixteen-letter pool when letter is null. inFunction, when set, is sent to this object on
	/// arrival.
	/// </summary>
	void moveTilesAnim(int index, string inFunction = null, string letter=null)
	{
		Vector3 initialPosition = mGameMockUpGrid.transform.GetChild(System.Convert.ToInt32(index)).gameObject.transform.localPosition;

		// The target position is computed before the lift so the cell lands exactly where it
		// started.
		initialPosition.y += 240;

		mGameMockUpGrid.transform.GetChild(System.Convert.ToInt32(index)).gameObject.transform.localPosition = initialPosition;

		initialPosition.y -= 240;

		Hashtable tempDictionary = new Hashtable();
		tempDictionary["position"] = initialPosition;
		tempDictionary["time"] = 0.2f;
		tempDictionary["islocal"] = true; 
		
		if (inFunction != null)
		{
			tempDictionary["oncomplete"] = inFunction;
			tempDictionary["oncompletetarget"] = gameObject;
		}

		mGameMockUpGrid.transform.GetChild(System.Convert.ToInt32(index)).GetChild(2).gameObject.GetComponent<UISprite>().spriteName = letter != null ? letter : "abcedgilmnoprstu"[UnityEngine.Random.Range(0, "abcedgilmnoprstu".Length)].ToString();
		
		
		iTween.MoveTo(mGameMockUpGrid.transform.GetChild(System.Convert.ToInt32(index)).gameObject, tempDictionary);
	}

	/// <summary>
	/// Restores the shrunk cell's scale and highlight, then refills cell 16 and the shrunk cell
	/// with fixed letters "n" and "r". This keeps the shrinker result the same on every pass; the
	/// loop restarts after 2.2 s.
	/// </summary>
	void moveTilesAfterShrink(object index)
	{
		mGameMockUpGrid.transform.GetChild(System.Convert.ToInt32(index)).gameObject.transform.localScale =
			new Vector3(1f, 1f, 1f);

		mGameMockUpGrid.transform.GetChild(System.Convert.ToInt32(index)).GetChild(7).gameObject.SetActive(false);

		// Move Tiles down for the two tiles
		// and fill with fixed letters
		
		moveTilesAnim(16, null, "n");
		moveTilesAnim(System.Convert.ToInt32(index), null, "r");

		Invoke("repeatAnim", 2.2f);
	}
	
	/// <summary>
	/// Hint preview: selects cells 23, 24, 31, 32 and 26 in turn, 0.5 s and then 0.35 s apart, each
	/// with a punch and click. It restarts the loop 1.2 s after the last one.
	/// </summary>
	IEnumerator showHintAnim()
	{
		yield return new WaitForSeconds(0.5f);
		cellSelectionAnim(23);

		yield return new WaitForSeconds(0.35f);
		cellSelectionAnim(24);

		yield return new WaitForSeconds(0.35f);
		cellSelectionAnim(31);

		yield return new WaitForSeconds(0.35f);
		cellSelectionAnim(32);
		
		yield return new WaitForSeconds(0.35f);
		cellSelectionAnim(26);

		Invoke("repeatAnim", 1.2f);
	}
	/// <summary>
	/// Starts the preview for the current state; called by Invoke from postShowTutorial and
	/// startAnim. States without a case, including eTutorial_None, show nothing.
	/// </summary>
	void animatePreviewCell() {

		switch (mTutorialState) {
		case TutorialState.eTutoraialDischarger:
			showDischargerAnim();
			break;
		case TutorialState.eTutoraialReplacer:
			showReplacerAnim();
			break;
		case TutorialState.eTutoraialShrinker:
			showShrinkerAnim();
			break;
		case TutorialState.eTutoraialSwapper:
			showSwapperAnim();
			break;
		case TutorialState.eTutoraialShuffle:
			showShufflerAnim();
			break;
		case TutorialState.eTutoraialTimefreezes:
			// Only the time-freeze preview hides the grid; OnEnable shows it again for every other
			// state.
			mGameMockUpGrid.gameObject.SetActive(false);
			showTimeFreeze();
			break;
		case TutorialState.eTutoraialHint:
			StartCoroutine(showHintAnim());
			break;
		default:
			break;
		}
	}

	public void changeAnim(){
	}

	/// <summary>
	/// Opens the shuffle intro once per install. It is refused while another tip is showing, and
	/// refused when PlayerPrefs "shownHintFor102" is already set. Even on refusal it leaves
	/// mIsIntroductoryHint true and mShowComplete false. The flag itself is only written later by
	/// endTutorial, so quitting before closing shows the intro again.
	/// </summary>
	public bool showShuffleTutorial()
	{
		mShowComplete = false;
		mIsIntroductoryHint = true;
		bool bCanShowTip = false;
		
		if (isShowingTutorial())
		{
			return bCanShowTip;
		}
		
		mTutorialState = TutorialState.eTutoraialShuffle;

		// 102 is the shuffle state's value, giving the same key that endTutorial writes from
		// mTutorialState.
		int isStratergizerHintShown = PlayerPrefs.GetInt("shownHintFor" + 102, 0);
		if (isStratergizerHintShown == 0)
		{
			CIUtilities.PlaySound(mClickSound);
			bCanShowTip = true;
			// The blurred backdrop is built first and postShowTutorial runs as its callback, so
			// the intro panel opens over the blur.
			CIScreenshotGrab.SharedInstance().addBlurBackground(postShowTutorial, 23);
			mShownTutorial = true;
			CIGamePlayer.Instance().setAnimating(true);
		}
		else 
		{
			// State goes back to none so isShowingTutorial does not block later tips.
			mTutorialState = TutorialState.eTutorial_None;
		}
		
		return bCanShowTip;
	}

	/// <summary>
	/// Opens a tip bubble for a randomly chosen power-up without any eligibility checks. It
	/// positions the bubble like showNextTutorial's tip path, opens it with a punch-scale whose
	/// completion calls showComplete, and always returns false.
	/// </summary>
	public bool showTestTutorial()
	{
		mShowComplete = false;
		mIsIntroductoryHint = false;

		bool bCanShowTip = false;
		
		if (isShowingTutorial())
		{
			return bCanShowTip;
		}
		
		// Random.Range with ints excludes the upper bound, so this yields the power-up IDs 101..106.
		mTutorialState = (TutorialState)(100 + UnityEngine.Random.Range(1, 7));
		// If the random ID is not in the level's booster list, getButtonIndexFromID returns 0 and
		// the marker points at the first button.
		mPowerupButtonIndex = getButtonIndexFromID((int)mTutorialState);

		string description_string = getDescription();
		UILabel description = mTutorialDescription.GetComponent<UILabel>();
		description.text = description_string;

        mTipsContatiner.SetActive(true);
        mBoosterIntroContatiner.SetActive(false);

		Vector3 location = Vector3.zero;
		location = mMarker.transform.localPosition;
		// Horizontal offset for the tip container: half its width minus half this object's width,
		// plus 10. Example: widths 400 and 300 give 200 - 150 + 10 = 60. The container moves to x
		// = 60 and the marker is placed 60 left of the chosen button's x.
		float mid = mTipsContatiner.GetComponent<UIWidget>().width / 2f - 
			        		transform.gameObject.GetComponent<UIWidget>().width / 2f + 10f;

		// Slots outside 0 to 4 leave the marker at its previous x.
		switch (mPowerupButtonIndex)
		{
		case 0:
			location.x = mPowerupButton1.transform.localPosition.x;
			break;
		case 1:
			location.x = mPowerupButton2.transform.localPosition.x;
			break;
		case 2:
			location.x = mPowerupButton3.transform.localPosition.x;
			break;
		case 3:
			location.x = mPowerupButton4.transform.localPosition.x;
			break;
		case 4:
			location.x = mHintButton.transform.localPosition.x;
			break;
		default:
			break;
		}

		Vector3 newLocation = mTipsContatiner.transform.localPosition;
		newLocation.x = mid;
		mTipsContatiner.transform.localPosition = newLocation;
		location.x -= mid;
		mMarker.transform.localPosition = location;

		NGUITools.SetActive(mTutorialScreen, true);

		iTween.PunchScale(gameObject, iTween.Hash("x", 0.4, "y", 0.4, 
        		"time", 0.6, "oncomplete", "showComplete", "oncompletetarget", gameObject));

		mShownThisLevel = true;
		mShownTutorial = true;
		CIGamePlayer.Instance().setAnimating(true);
		return bCanShowTip;
	}
	
	/// <summary>
	/// Main entry for in-level tips. Within one call, getTutorialState picks the booster first, and
	/// shuldShowHint may then replace it with an introductory booster and set mIsIntroductoryHint.
	/// Introductory boosters other than the hint open the blurred mock-up intro; everything else
	/// opens the tip bubble over the power-up bar. Returns true when something was opened.
	/// </summary>
	public bool showNextTutorial()
	{
        // Resets the dialog parent's scale, which animateCloseDialog in endTutorial may have
        // changed, before any check can return early.
        mTutorialScreen.transform.parent.localScale = Vector3.one;

		bool bCanShowTip = false;
		
		if (isShowingTutorial())
		{
			return bCanShowTip;
		}
		
		// Cleared here so that only hasSuitableIntroductoryHint, called inside shuldShowHint, can
		// mark this tip as introductory.
		mShowComplete = false;
		mIsIntroductoryHint = false;
		mTutorialState = getTutorialState();

		if(mTutorialState != TutorialState.eTutorial_None)
		{
			if (shuldShowHint())
			{
				// An introductory hint for the hint power-up is dropped when the player holds
				// fewer than one of it. It is also marked as shown, so it is never offered again.
				if (mIsIntroductoryHint && mTutorialState == TutorialState.eTutoraialHint)
				{
					if ((int)System.Convert.ToDecimal(PowerupManager.SharedInstance().GetPowerupValue(PowerupType.kPowerupTypeStratergizer,
					     7, PowerupParam.kPowerupParamValue)) < 1) 
					{
						PlayerPrefs.SetInt("shownHintFor" + ((int)mTutorialState).ToString(), 1);
						mTutorialState = TutorialState.eTutorial_None;
						return bCanShowTip;
					}
				}

				bCanShowTip = true;
				CIUtilities.PlaySound(mClickSound);
				
				if (mIsIntroductoryHint && mTutorialState != TutorialState.eTutoraialHint)
				{
					CIScreenshotGrab.SharedInstance().addBlurBackground(postShowTutorial, 23);
				}
				else
				{
                    string description_string = getDescription();
                    UILabel description = mTutorialDescription.GetComponent<UILabel>();
					// The tip text and header are rotated to match the board's inversion angle so
					// they read the same way as the board.
					float inversionAngle = CIGameManager.Instance().getAngleOfInversion();
					Vector3 fE = new Vector3(0, 0, inversionAngle);
					mTutorialHeader.transform.localEulerAngles = fE;
					mTutorialDescription.transform.localEulerAngles = fE;					
                    description.text = description_string;

                    mTipsContatiner.SetActive(true);
                    mBoosterIntroContatiner.SetActive(false);

					Vector3 location = Vector3.zero;
					location = mMarker.transform.localPosition;
					float mid = mTipsContatiner.GetComponent<UIWidget>().width / 2f - 
						        		transform.gameObject.GetComponent<UIWidget>().width / 2f + 10f;
					switch (mPowerupButtonIndex)
					{
					case 0:
						location.x = mPowerupButton1.transform.localPosition.x;
						break;
					case 1:
						location.x = mPowerupButton2.transform.localPosition.x;
						break;
					case 2:
						location.x = mPowerupButton3.transform.localPosition.x;
						break;
					case 3:
						location.x = mPowerupButton4.transform.localPosition.x;
						break;
					case 4:
						location.x = mHintButton.transform.localPosition.x;
						break;
					default:
						break;
					}

					Vector3 newLocation = mTipsContatiner.transform.localPosition;
					newLocation.x = mid;
					mTipsContatiner.transform.localPosition = newLocation;
					location.x -= mid;
					mMarker.transform.localPosition = location;

                    NGUITools.SetActive(mTutorialScreen, true);

			        // The bubble pops in with a 0.4 punch-scale over 0.6 s, and only its
			        // completion enables closing via showComplete.
			        iTween.PunchScale(gameObject, iTween.Hash("x", 0.4, "y", 0.4, 
					       "time", 0.6, "oncomplete", "showComplete", "oncompletetarget", gameObject));

			        mShownThisLevel = true;
				}

				mShownTutorial = true;
				CIGamePlayer.Instance().setAnimating(true);
			}
			else
			{
				// shuldShowHint said no, so the state chosen by getTutorialState is dropped and
				// isShowingTutorial stays false.
				mTutorialState = TutorialState.eTutorial_None;
			}
		}
		return bCanShowTip;
	}

	/// <summary>
	/// Returns the display name of the tile type still needed. The first target's type is used
	/// while its count is not yet reached, otherwise the second's. Type 0 is passed when no tile
	/// target is unmet or when the first is done and there is no second. Example: first target
	/// count 5 with 5 collected gives remaining 0, so the second target's type is named.
	/// </summary>
	private string getSpecialTileName()
	{
        Dictionary<string, object> levelDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails[ "level_" + 
                                                     CIGamePlayer.Instance().mCurrentLevel];

        List<object> targetTileList = (List<object>)levelDetails["target_tiles"];
        int numTiles = 0;
        int otherNumTiles = 0;

        if (targetTileList.Count > 0 && !CIGamePlayer.Instance().canPassTargetTileCheck())
        {
            int remaining = Convert.ToInt16(((Dictionary<string, object>)targetTileList[0])["count"]) -  CIGamePlayer.Instance().mTargetTiles1;
            numTiles = Convert.ToInt16(((Dictionary<string, object>)targetTileList[0])["type"]);
            if (targetTileList.Count>1)
                otherNumTiles = Convert.ToInt16(((Dictionary<string, object>)targetTileList[1])["type"]);
            numTiles = remaining > 0 ? numTiles : otherNumTiles;
        }
    	return CIGamePlayer.Instance().getTileName(numTiles);
	}

    /// <summary>
    /// Builds the tip text for the current state. The base text key comes from the state's "desc"
    /// entry in mPowerupUsageHints. Introductory tips use the power-up's unlock description
    /// instead. Tips that don't come from a multi-reason failure use the plain key. Otherwise
    /// "_glaze" or "_special" is appended before localising, with glaze checked first.
    /// </summary>
    private string getDescription()
    {
		// Both checks run before the branches, so canShowSpecialTileTip's scene lookups happen
		// even when its result is not used.
		bool showGlaze = canShowGlazeTip();
		bool showSpecialTileTip = canShowSpecialTileTip();
		string key = ((int)mTutorialState).ToString();

		Dictionary<string, object> powerupUsageHint = (Dictionary<string, object>)CIGameEngine.Instance().mPowerupUsageHints[key];
        string result = powerupUsageHint["desc"].ToString();

		if (mIsIntroductoryHint)
		{
			result = PowerupManager.SharedInstance().GetPowerupUnlockDescription((int)mTutorialState);
		}
        else if (!CIGamePlayer.Instance().isMultiReasonFail())
		{
			result = CILocalizationManager.Instance().Get(result);
		}
		else if (showGlaze)
		{
			result = result + "_glaze";
			// Also makes the next lettered glaze cell on the real board pulse in a ping-pong loop
			// as a visual pointer. dismissWithAnim and endTutorial later stop tweens on mGameGrid
			// with iTween.Stop.
			int index = CIGameManager.Instance().getNextLetteredGlazeCell();
			iTween.PunchScale(mGameGrid.transform.GetChild(index).gameObject,iTween.Hash("x",0.4, "y", 0.4, 
			                                                                             "time", 1.6, "looptype","pingPong"));

			result = CILocalizationManager.Instance().Get(result);
		}
		else if (showSpecialTileTip)
		{
			result = result + "_special";
			result = CILocalizationManager.Instance().Get(result);			
			// The "_special" text is a format string whose {0} receives the remaining tile type's
			// name.
			result = String.Format(result, getSpecialTileName());
		}
		else
		{
			result = CILocalizationManager.Instance().Get(result);
		}
		
		return result;
	}

	/// <summary>
	/// Looks for a booster in this level that should be introduced now. It must be unlocked, the
	/// level must not be completed yet, and its "shownHintFor" flag must be unset. Its hint data
	/// must have "introduce_use" of 1, and the current level must be the booster's unlock level. On
	/// the first match it sets mTutorialState, mPowerupButtonIndex and mIsIntroductoryHint, logs a
	/// tips-shown event, and stops searching.
	/// </summary>
	private bool hasSuitableIntroductoryHint()
	{
		List<object> boosterList = null;
		
		Dictionary<string, object> levelDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails[ "level_" +
		                                                                                                           CIGamePlayer.Instance().mCurrentLevel];
		
		boosterList = (List<object>)levelDetails["in_game_boosters"];

		string tempString = string.Format("level_attempt_{0}", CIGamePlayer.Instance().mCurrentLevel.ToString());
		// Attempt count for this level from the player's progress data, defaulting to 0, and sent
		// with the analytics event.
		int currentAttempt = CIGamePlayer.Instance().GetIntInProgress(tempString, 0);
		int temp = 0;

		bool bResult = false;

		for (int i = 0; i < boosterList.Count; ++i)
		{
			temp = Convert.ToInt32(boosterList[i]);
			if (temp > 0 && PowerupManager.SharedInstance().isPowerupUnlocked(temp))
			{
				int levelsCompleted = CIGameManager.Instance().getNumberOfLevelsCompleted();
				// A level number above the completed count means the player has not beaten this
				// level before, so replays never get introductions.
				if (CIGamePlayer.Instance().mCurrentLevel > levelsCompleted)
				{
					Dictionary<string, object> powerupUsageHint = (Dictionary<string, object>)CIGameEngine.Instance().mPowerupUsageHints[temp.ToString()];
					
					int hintShown = PlayerPrefs.GetInt("shownHintFor" + temp, 0);
					
					if (hintShown == 0)
					{
						int introduce = Convert.ToInt32(powerupUsageHint["introduce_use"]);
						int unLockLevel = PowerupManager.SharedInstance().GetUnlockLevelForPowerup(temp);
						if (introduce == 1 &&
						    CIGamePlayer.Instance().mCurrentLevel == unLockLevel)
						{
							bResult = true;
							mTutorialState = (TutorialState)temp;

							mPowerupButtonIndex = getButtonIndexFromID(temp);

							mIsIntroductoryHint = true;
							
							FlurryInterface flurryInterface = FlurryInterface.SharedInstance();

							Dictionary<string, string> flurryDict = flurryInterface.FlurryDict;
							flurryDict.Clear();
							
							// The analytics key pads the level to three digits, e.g. level 7
							// becomes "Level 007"; the value is the lower-case booster name, an
							// underscore and the attempt count.
							string key = "Level " + CIGamePlayer.Instance().mCurrentLevel.ToString("000");
							
							
							string valueCode = PowerupManager.SharedInstance().GetPowerupValue((int)mTutorialState, PowerupParam.kPowerupParamName) as string;
							valueCode = valueCode.ToLower();
							string fullValue = valueCode+"_"+currentAttempt;
							
							flurryDict.Add(key, fullValue);
							
							flurryInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEN_GS_Tips_Shown, false);
							mLevelStartTip = true;
							break;
						} 
					}
				}
			}
		}

		return bResult;
	}

	/// <summary>
	/// Decides whether a tip may appear, using mTutorialState as chosen by getTutorialState.
	/// Nothing is shown once a bubble has appeared this level. An introduction wins outright.
	/// Otherwise it needs the "shouldShowInGameTip" preference (default 1), an attempt count of at
	/// least the booster's "attempts" value, and isWorthShowing. After that the game must be close
	/// enough to its move or time limit.
	/// </summary>
	private bool shuldShowHint()
	{
		bool bResult = false;
 
		int shouldShow = PlayerPrefs.GetInt("shouldShowInGameTip", 1);
        
		if (!mShownThisLevel)
		{         
			Dictionary<string, object> levelsDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails[ "level_" + 
		                                                                              CIGamePlayer.Instance().mCurrentLevel];

			// Read before hasSuitableIntroductoryHint may change mTutorialState, so "attempts",
			// "time_left" and "moves_left" always belong to the booster chosen by
			// getTutorialState.
			string key = ((int)mTutorialState).ToString();

			Dictionary<string, object> powerupUsageHint = 
				(Dictionary<string, object>)CIGameEngine.Instance().mPowerupUsageHints[key];

			int attempts = Convert.ToInt32(powerupUsageHint["attempts"]);

			string tempString = string.Format("level_attempt_{0}",CIGamePlayer.Instance().mCurrentLevel.ToString());
			int currentAttempt = CIGamePlayer.Instance().GetIntInProgress(tempString, 0);
    
			if(hasSuitableIntroductoryHint())
			{
				bResult = true;
			}
			else if (shouldShow == 1 &&
			    currentAttempt >= attempts &&
			    isWorthShowing())
			{
				if (CIGameManager.Instance().mGameMode == CIGameMode.eTimed)
				{
					int movesLeft = Convert.ToInt32(powerupUsageHint["time_left"]);
					
					// Seconds remaining: the target duration plus any added time minus the elapsed
					// duration. Example: 60 + 10 - 55 = 15, which shows the tip when "time_left"
					// is 20 or more.
					int movesTillTarget = (int)((Convert.ToInt16(levelsDetails["target_duration"]) + 
					                       CIGamePlayer.Instance().mAddedTime) - CIGamePlayer.Instance().mDuration);

					if (movesTillTarget <= movesLeft)
					{
						bResult = true;
					}
				}
				else
				{
					int movesLeft = Convert.ToInt32(powerupUsageHint["moves_left"]);
                
					// Near a special-tile target the larger or smaller "special_moves_left"
					// threshold replaces the normal one.
					if (canShowSpecialTileTip())
					{
						movesLeft = Convert.ToInt32(powerupUsageHint["special_moves_left"]);
					}
                
					// Moves remaining, which must be between 1 and the threshold. Example: 20
					// target moves, none added, 17 used gives 3, which passes with "moves_left" 5.
					// At 20 used it gives 0 and fails.
					int movesTillTarget = Convert.ToInt16(levelsDetails["target_moves"]) + 
						                       CIGamePlayer.Instance().mAddedMoves - CIGamePlayer.Instance().mMoveCount;
					
					if (movesTillTarget <= movesLeft && movesTillTarget > 0)  
					{
						bResult = true;
					}
				}

				if (bResult)
				{
					mLevelStartTip = false;

					FlurryInterface flurryInterface = FlurryInterface.SharedInstance();

					Dictionary<string, string> flurryDict = flurryInterface.FlurryDict;
					flurryDict.Clear();
					
					string flurryKey = "Level " + CIGamePlayer.Instance().mCurrentLevel.ToString("000");

					
					string valueCode = PowerupManager.SharedInstance().GetPowerupValue((int)mTutorialState, PowerupParam.kPowerupParamName) as string;
					valueCode = valueCode.ToLower();
					string fullValue = valueCode+"_"+currentAttempt;
					
					flurryDict.Add(flurryKey, fullValue);
					
					flurryInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEN_GC_Tips_Shown, false);
				}
			}
		}

		return bResult;
    }

    /// <summary>
    /// A threshold tip is worth it when a special-tile target is nearly met, or when the missing
    /// score lies strictly between the booster's "score_min" and "score". In the score case the
    /// level must also either have between 1 and "glaze" glazes left on a glaze level, or not be a
    /// multi-reason failure. Example: target 1000 with 880 scored leaves 120, which is inside a 50
    /// to 200 window.
    /// </summary>
    private bool isWorthShowing()
    {
		bool show = false;
		Dictionary<string, object> levelsDetails =  (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails[ "level_"
		                                                                                                                + CIGamePlayer.Instance().mCurrentLevel];
		
		
		List<object> targetScoreList = (List<object>)levelsDetails["target_score"];
		int targetScore = Convert.ToInt32(targetScoreList[0]) - CIGamePlayer.Instance().mTotalScore;
		
		string key = ((int)mTutorialState).ToString();
		
		Dictionary<string, object> powerupUsageHint = (Dictionary<string, object>)CIGameEngine.Instance().mPowerupUsageHints[key];
		int scorePriority = Convert.ToInt32(powerupUsageHint["score"]);
		int scoreMinLimit = Convert.ToInt32(powerupUsageHint["score_min"]);
		int glazeLimit = Convert.ToInt32(powerupUsageHint["glaze"]);
		
		if (canShowSpecialTileTip())
		{
			show = true;
		}
		else if (targetScore < scorePriority && targetScore > scoreMinLimit)
		{    
					if (CIGameManager.Instance().numberOfGlazes() <= glazeLimit && 
						CIGamePlayer.Instance().mIsGlazeLevel && CIGameManager.Instance().numberOfGlazes() > 0)
					{
						show = true;
					}
					else if (!CIGamePlayer.Instance().isMultiReasonFail())
					{
						show = true;
					}
		}
		
		return show;
    }

	/// <summary>
	/// True on a glaze level with at least one and at most the booster's "glaze" limit of glazes
	/// still on cells that draw a letter.
	/// </summary>
	private bool canShowGlazeTip()
	{
		bool bResult = false;

		string key = ((int)mTutorialState).ToString();
		
		Dictionary<string, object> powerupUsageHint = (Dictionary<string, object>)CIGameEngine.Instance().mPowerupUsageHints[key];	

		int glazeLimit = Convert.ToInt32(powerupUsageHint["glaze"]);

		if (numberOfLetteredGlazes() <= glazeLimit && 
			CIGamePlayer.Instance().mIsGlazeLevel &&  numberOfLetteredGlazes() > 0)
		{
			bResult = true;
		}

		return 	bResult;
	}

	/// <summary>
	/// Scans all mGridSize × mGridSize cells and counts those that draw a letter and are glazed or
	/// double-glazed. Cells that don't draw a letter are not counted.
	/// </summary>
	public int numberOfLetteredGlazes()
	{
		int numOfGlaze = 0;        
		for (int i = 0; i < (CIGameManager.Instance().mGridSize * CIGameManager.Instance().mGridSize); i++)
        {
           if (CIGameManager.Instance().shouldDrawLetter(i))
		   {
			   if (CIGameManager.Instance().mCellData[i].mGlazeType == CICellType.eDoubleGlazedTile 
                   || CIGameManager.Instance().mCellData[i].mGlazeType == CICellType.eGlazedTile)
               {				
                   numOfGlaze++;
               }
		   }
        }
		return numOfGlaze;
	}

	/// <summary>
	/// True when the level has tile targets and exactly two gold-tile words or exactly two
	/// green-tile words have been made, since 3 minus the count must equal 1.
	/// </summary>
	bool canShowSpecialTileTipHint()
	{
		bool bResult = false;

		Dictionary<string, object> levelsDetails =  (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails[ "level_"
		                                                                                                                + CIGamePlayer.Instance().mCurrentLevel];

		List<object> targetTileList = (List<object>)levelsDetails["target_tiles"];
		if (targetTileList.Count > 0)
		{
			if (3 - CIGamePlayer.Instance().mWordHistory.mGoldTileWords == 1)
			{
				bResult = true;
			}
			else if (3 - CIGamePlayer.Instance().mWordHistory.mGreenTileWords == 1)
			{
				bResult = true;
			}
		}

		return bResult;
	}

	/// <summary>
	/// True when either of the first two tile targets is gold with exactly one tile left to
	/// collect. The second target is only checked when the first is not a match.
	/// </summary>
	bool isOnlyGoldHint()
	{
		bool bResult = false;
		
		Dictionary<string, object> levelsDetails =  (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails[ "level_"
		                                                                                                                + CIGamePlayer.Instance().mCurrentLevel];
		
		List<object> targetTileList = (List<object>)levelsDetails["target_tiles"];
		if (targetTileList.Count > 0)
		{
			CICellType type = (CICellType)Convert.ToInt16(((Dictionary<string, object>)targetTileList[0])["type"]);
			int remaining = Convert.ToInt16(((Dictionary<string, object>)targetTileList[0])["count"]) - CIGamePlayer.Instance().mTargetTiles1;

			if (type == CICellType.eGoldTile && remaining == 1)
			{
				bResult = true;
			}
			else if (targetTileList.Count>1)
			{
				type = (CICellType)Convert.ToInt16(((Dictionary<string, object>)targetTileList[1])["type"]);
				remaining = Convert.ToInt16(((Dictionary<string, object>)targetTileList[1])["count"]) - CIGamePlayer.Instance().mTargetTiles2;
				
				if (type == CICellType.eGoldTile && remaining == 1)
				{
					bResult = true;
				}
			}
		}
		
		return bResult;
	}

	/// <summary>
	/// True when the first tile target is green or gold and, if there is a second target, that one
	/// is green or gold too. Any other mix gives false.
	/// </summary>
	bool isSpecialTileTarget()
	{
		bool bResult = false;
        
		Dictionary<string, object> levelsDetails =  (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails[ "level_" +
		                                                                                                              CIGamePlayer.Instance().mCurrentLevel];
		List<object> targetTileList = (List<object>)levelsDetails["target_tiles"];

		if (targetTileList.Count > 0)
		{
			CICellType type = (CICellType)Convert.ToInt16(((Dictionary<string, object>)targetTileList[0])["type"]);
			
			if (type == CICellType.eGreenTile|| type == CICellType.eGoldTile)
			{
				bResult = true;
				
				if (targetTileList.Count > 1)
				{
					CICellType type2 = (CICellType)Convert.ToInt16(((Dictionary<string, object>)targetTileList[1])["type"]);
					
					if (type2 == CICellType.eGreenTile|| type2 == CICellType.eGoldTile)
					{
						bResult = true;
					}
					else{
						bResult = false;
					}
				}
			}
		}
		
		return bResult;
	}

	/// <summary>
	/// True when only one special tile is missing in total. The two targets' remaining counts are
	/// clamped at zero and summed: e.g. counts 3 and 2 with 3 and 1 collected give 0 + 1 = 1. If a
	/// word was made in the last 10 s, moves left must also be between 1 and "special_moves_left".
	/// Otherwise the missing tile must be gold (isOnlyGoldHint).
	/// </summary>
	bool canShowSpecialTileTip()
	{
		bool bResult = false;
		
		Dictionary<string, object> levelsDetails = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails[ "level_" + 
		                                                   CIGamePlayer.Instance().mCurrentLevel];
		
		List<object> targetTileList = (List<object>)levelsDetails["target_tiles"];       
        
		if (targetTileList.Count > 0 && !CIGamePlayer.Instance().canPassTargetTileCheck() && isSpecialTileTarget())
		{
			int remaining1 = Convert.ToInt16(((Dictionary<string, object>)targetTileList[0])["count"]) - CIGamePlayer.Instance().mTargetTiles1;
			
			int remaining2 = 0;
			
			if (targetTileList.Count > 1)
			{
				remaining2 = Convert.ToInt16(((Dictionary<string, object>)targetTileList[1])["count"]) - CIGamePlayer.Instance().mTargetTiles2;
			}
			
			remaining1 = remaining1 > 0 ? remaining1 : 0;
			remaining2 = remaining2 > 0 ? remaining2 : 0;
			
			int remaining = remaining1 + remaining2;
			
			if (remaining > 0 && remaining < 2)
			{
				bResult = true;

				string key = ((int)mTutorialState).ToString();
				
				Dictionary<string, object> powerupUsageHint = (Dictionary<string, object>)CIGameEngine.Instance().mPowerupUsageHints[key];
				int movesLeft = Convert.ToInt32(powerupUsageHint["special_moves_left"]);
				
				int movesTillTarget = Convert.ToInt16(levelsDetails["target_moves"]) + CIGamePlayer.Instance().mAddedMoves
                                                                    - CIGamePlayer.Instance().mMoveCount;
				
				// Reads mTimeSinceLastWord from the CIGameScreen component on the main UI camera,
				// so that component must exist there when tips are evaluated.
				CIGameScreen inGameScreen = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
				
				if (inGameScreen.mTimeSinceLastWord < 10)
				{
					if (movesTillTarget > movesLeft || movesTillTarget <= 0)
					{
						bResult = false;
					}
				}
				else if(!isOnlyGoldHint())
				{
					bResult = false;
				}
			}
		}

		return bResult;
	}

	/// <summary>
	/// Invoked when the open animation finishes; allows closing and hands animation control back to
	/// the player object.
	/// </summary>
	private void showComplete()
	{
		mShowComplete = true;	
        CIGamePlayer.Instance().setAnimating(false);  
	}
	
	/// <summary>
	/// Completion step of the animated close of an introductory tip. It asks the game screen to
	/// show the introduced power-up, using the ID minus 100 (e.g. 104 gives 4). It then clears the
	/// state, hides the screen, stops tweens on the real grid, resumes time, resets the board and
	/// puts the blur back.
	/// </summary>
	private void dismissWithAnim()
	{
		if (mShowComplete)
		{
			CIGameScreen inGameScreen = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();

			if (mIsIntroductoryHint && mTutorialState != TutorialState.eTutoraialHint)
			{
				inGameScreen.showIntroductoryPowerUp((int)mTutorialState - 100);
			}
			
			mTutorialState = TutorialState.eTutorial_None;
			
			NGUITools.SetActive(mTutorialScreen, false);
			
			CIUtilities.PlaySound(mClickSound);

			iTween.Stop(mGameGrid, true);
			
			inGameScreen.resumeTime();
			inGameScreen.resetBoardTrans();

			CIScreenshotGrab.SharedInstance().revertBlurBackgroundDepth();
		}
	}

	/// <summary>
	/// Closes the open tip, and does nothing until showComplete has run. Introductory tips other
	/// than the hint are marked as shown and closed with an animation that ends in dismissWithAnim.
	/// Tip bubbles and the hint introduction close at once; only the hint introduction gets its
	/// flag set here.
	/// </summary>
	public void endTutorial()
	{
		if (mShowComplete)
		{			
			CIUtilities.PlaySound(mClickSound);
			
			// Stops the looping mock-up tweens so no pending callback keeps changing the hidden
			// grid.
			iTween.Stop(mGameMockUpGrid.gameObject, true);
			
			if (mIsIntroductoryHint && mTutorialState != TutorialState.eTutoraialHint)
			{				
				PlayerPrefs.SetInt("shownHintFor" + ((int)mTutorialState).ToString(), 1);

				CIGameManager.Instance().animateCloseDialog(mTutorialScreen.transform.parent.gameObject, 
				                                            iTween.Hash("oncomplete", "dismissWithAnim", 
				            							"oncompletetarget", gameObject));
			} else
			{
				if (mIsIntroductoryHint)
				{
					PlayerPrefs.SetInt("shownHintFor" + ((int)mTutorialState).ToString(), 1);
				}
				
				mTutorialState = TutorialState.eTutorial_None;
				
				NGUITools.SetActive(mTutorialScreen, false);
				
				CIUtilities.PlaySound(mClickSound);

				iTween.Stop(mGameGrid, true);
				
				CIGameScreen inGameScreen = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
				inGameScreen.resumeTime();
				inGameScreen.resetBoardTrans();
			}
		}
	}
	
	/// <summary>
	/// Called at the start of each level so tips can appear again and the button slot is
	/// recomputed.
	/// </summary>
	public void initLevel(){
		mShownThisLevel = false;
		mShownTutorial = false;
		mLevelStartTip = false;
		mPowerupButtonIndex = -1;
	}
	
	/// <summary>
	/// iTween onUpdate target that fades the whole tutorial screen.
	/// </summary>
	void updateAlpha(float inValue){
		UIWidget widget = mTutorialScreen.GetComponent<UIWidget>(); 
		widget.alpha = inValue;
	}

	/// <summary>
	/// Each time the panel is enabled it shows either the mock-up grid or the time-freeze sprite,
	/// depending on the current state. It also hooks the replacer strip's centring callback.
	/// </summary>
	protected void OnEnable()
	{
		if (mTutorialState == TutorialState.eTutoraialTimefreezes)
		{
			mGameMockUpGrid.gameObject.SetActive(false);
			mTimeFreezeSprite.SetActive(true);
		}
		else
		{
			mGameMockUpGrid.gameObject.SetActive(true);
			mTimeFreezeSprite.SetActive(false);
		}

		mReplacerGrid.GetComponent<UICenterOnChild>().onFinished = refreshTheReplacerSprites;
	}

	/// <summary>
	/// After the replacer strip settles, shows the centred letter at full brightness and dims all
	/// others to 60% grey, so the selected replacement letter stands out.
	/// </summary>
	void refreshTheReplacerSprites()
	{
		GameObject centeredObject = mReplacerGrid.GetComponent<UICenterOnChild>().centeredObject;
		
		foreach (Transform t in mReplacerGrid.transform)
		{
			if (t.gameObject == centeredObject)
			{
				centeredObject.transform.GetChild(1).gameObject.GetComponent<UISprite>().color = new Color(1, 1, 1);
			}
			else
			{
				t.GetChild(1).gameObject.GetComponent<UISprite>().color = new Color(0.6f, 0.6f, 0.6f);
			}
		}
	}
}
