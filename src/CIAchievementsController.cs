/*
 * Builds and drives the achievements screen. One cell is added under the table for each entry in
 * the engine's "achievements" list, and refreshCells fills each cell from GCAchievementManager by
 * matching child order to list order. A finished cell's action button gets its list index as its
 * GameObject name, so claimReward and shareAcheivements find the entry by parsing the tapped
 * button's name. Claiming pays a bonus into "cash_balance", then destroys every cell and rebuilds
 * the table. Enabling the screen fades the panel in after a short delay, and closing hands control
 * back to the level map when one is assigned.
 */
using UnityEngine;
using System.Collections;using System.Collections.Generic;
using System;
using Zalretra.GameManager;
using Zalretra.GamePlayer;
using Zalretra.Utilities;
using Zalretra.LocalizationManager;
using Zalretra.ResolutionSwitchController;
using Zalretra.GameEngine;

public class CIAchievementsController : MonoBehaviour {

	public GameObject mAchievementCell;																	// reference to the cell prefab
	public GameObject mAchievementTable;																	// reference to the cell table 
	public UIPanel mAchievementPanel;
	public GameObject mLevelMap;
	
	/// <summary>
	/// Set by refreshCells when a cell has a completed but unclaimed reward, and cleared by
	/// claimReward before it rebuilds. It decides whether the table centers on that cell or on the
	/// middle child.
	/// </summary>
	private bool rewardClaimExist = false;
	/// <summary>
	/// Cell of the last claimable reward that refreshCells finds; each later match overwrites it.
	/// </summary>
	private Transform mCurrentRewardToClaimTrans;
	private bool animateCloseTween = false;																// the switch to animate close tween
	private float tweenPercentage = 0.0f;																 // percentage value of the percentage amount
	private float tweenTime = 0.15f;																	// the tween anim time 
	private float tweenRunningTime = 0.0f;																// running time of the tween anim
	
	void Start ()
	{
		initCells();		
	}

	/// <summary>
	/// Target of the iTween ValueTo in showAcheivements, called on every tween step with the
	/// current alpha between 0 and 1.
	/// </summary>
	private void updateAchievementAlpha(float inValue)
	{
		mAchievementPanel.alpha = inValue;
	}

    /**
     * Action to share the achievements on Facebook
     * 
     **/
    public void shareAcheivements()
    {
        // refreshCells set the tapped button's name to its cell index, so a name of "3" selects
        // the fourth entry of the achievements list.
        GameObject buttonObj = UICamera.currentTouch.current;
        int indexOfCell = System.Convert.ToInt16((buttonObj as GameObject).name);
        Dictionary<string, object> achievementsDict = CIGameEngine.Instance().mAchievementInfos;
        List<object> achievementsDictList = (List<object>)achievementsDict["achievements"];
        Dictionary<string, object> achievementItem = (Dictionary<string, object>)achievementsDictList[indexOfCell];

        // Nothing is posted for an achievement that is not completed.
        bool isCompleted = System.Convert.ToBoolean(GCAchievementManager.SharedInstance().GetAchievementParameterValue((GCAchievementTriggeringCondition)System.Convert.ToInt16(achievementItem["id"]), AchievementParam.kAchievementParamIsCompleted));

        if (isCompleted)
        {
            string imagePath = GCAchievementManager.SharedInstance().GetAchievementParameterValue((GCAchievementTriggeringCondition)System.Convert.ToInt16(achievementItem["id"]), AchievementParam.kAchievementParamImagePath) as string;
            string mediaFullPath = string.Format("http://www.gamestudio.example/ci/achievement/{0}.png", imagePath);
            
            string completedDescription = GCAchievementManager.SharedInstance().GetAchievementParameterValue((GCAchievementTriggeringCondition)System.Convert.ToInt16(achievementItem["id"]), AchievementParam.kAchievementParamCompletedDescription) as string; ;
            string achievementName = GCAchievementManager.SharedInstance().GetAchievementParameterValue((GCAchievementTriggeringCondition)System.Convert.ToInt16(achievementItem["id"]), AchievementParam.kAchievementParamName) as string;

            // The localized "Unlocked_Achievement" text is used as a format string, and its first
            // placeholder receives the localized achievement name.
            string myMessage = string.Format(CILocalizationManager.Instance().Get("Unlocked_Achievement"), CILocalizationManager.Instance().Get(achievementName));

            FacebookInterface.SharedInstance().postImageWithMessageAndLinkToImage(myMessage, "SpellUp", mediaFullPath, completedDescription, null);

            // The shared FlurryDict is cleared and refilled before logging, and the same
            // dictionary is then passed to the FacebookInterface share event. ToString("000") pads
            // the level number, so level 7 becomes "Level 007".
            FlurryInterface flurry = FlurryInterface.SharedInstance();
            Dictionary<string, string> dict = flurry.FlurryDict;
            dict.Clear();
            int currentLevel = CIGamePlayer.Instance().mCurrentLevel;
            string currentLevelName = "Level " + currentLevel.ToString("000");
            dict.Add("FB_Achievement", currentLevelName);

            flurry.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEVirality, false);

            FacebookInterface.SharedInstance().LogEvent(FacebookEventType.kFbEventWithParameter, FacebookEvent.kFbEShares, dict);
        }
    }

	#region claim reward action function region
	/// <summary>
	/// Records a trophy claim under the padded current level name in the shared FlurryDict,
	/// following the same pattern as sharing.
	/// </summary>
	private void LogClaimEvent()
	{
		FlurryInterface flurry = FlurryInterface.SharedInstance();
		Dictionary<string, string> dict = flurry.FlurryDict;
		dict.Clear();
		int currentLevel = CIGamePlayer.Instance().mCurrentLevel;
		string currentLevelName = "Level " + currentLevel.ToString("000");
		dict.Add("Claims_Tropies_Icon", currentLevelName);
		
		flurry.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFETrophies, false);
	}
	
	// action attached to the claim button
	private void claimReward()
	{
		LogClaimEvent();
		
		CIMainController.Instance().playClickSound();
		
		GameObject buttonObj = UICamera.currentTouch.current;
		// Uses the same lookup as sharing: the button name is the list index that refreshCells
		// wrote.
		int indexOfCell = System.Convert.ToInt16((buttonObj as GameObject).name);																		// get the button and find out which count cell is triggered
		Dictionary<string, object> achievementsDict = CIGameEngine.Instance().mAchievementInfos;
		List<object> achievementsDictList = (List<object>)achievementsDict["achievements"];
		Dictionary<string, object> achievementItem = (Dictionary<string, object>)achievementsDictList[indexOfCell];
		//  mark the reward as claimed trophies
		GCAchievementManager.SharedInstance().RewardClaimed((GCAchievementTriggeringCondition)System.Convert.ToInt16(achievementItem["id"]));
		// The reward is a fixed bonus from CIUtilities, the same number the claim button displays.
		// For example, a balance of 50 with a bonus of 10 stores 60.
		int bonus = CIUtilities.getAchievementUnlockBonusCount();
		int cashBalance = CIGamePlayer.Instance().GetIntInProgress("cash_balance",0);
		CIGamePlayer.Instance().SetIntInProgress("cash_balance",cashBalance + bonus);
		rewardClaimExist = false;
		
		// Children are first copied to a list, so destroying them does not disturb the transform
		// enumeration. DestroyImmediate removes them at once, so initCells adds fresh cells and
		// refreshCells walks only the new ones, with child positions matching list indexes again.
		List<GameObject> temp = new List<GameObject>();
		foreach (Transform child in mAchievementTable.transform) {
			temp.Add(child.gameObject);
		}
		temp.ForEach(child => DestroyImmediate(child));
		
		initCells();
		
		// Starts the bolt counter animation after the rebuild, with no completion callback.
		GetComponent<boltAnimationOnPurchase>().animateBoltCount(null);
	}

	/// <summary>
	/// Runs through Invoke from OnEnable. It refreshes the bolt label and animation objects,
	/// refills the cells, and fades the panel alpha from 0 to 1 over 0.6 seconds.
	/// </summary>
	private void showAcheivements()
	{
		GetComponent<boltAnimationOnPurchase>().UpdateBoltNumberLabel();
		GetComponent<boltAnimationOnPurchase>().resetAnimationObjects();
		refreshCells();
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.6, "onUpdate", "updateAchievementAlpha"));
	}
	
	private void OnEnable()
	{
		mAchievementTable.GetComponent<UIGrid>().Reposition();
		animateCloseTween = false;
		
		// Removing the handler before adding it keeps exactly one subscription across repeated
		// enables.
		AlertController.AlertVisibilityChanged -= HandleAlertVisibilityChanged;
		AlertController.AlertVisibilityChanged += HandleAlertVisibilityChanged;
		
		// The panel starts invisible, and showAcheivements fades it in 0.3 seconds later.
		mAchievementPanel.alpha = 0.0f;
		Invoke("showAcheivements", 0.3f);
	}
	
	private void HandleAlertVisibilityChanged(bool isVisible)
	{
		// Hides the cell table while an alert is visible and shows it again when the alert goes
		// away, re-enabling the grid layout each time.
		mAchievementTable.SetActive(!isVisible);
		mAchievementTable.GetComponent<UIGrid>().enabled = true;
	}
	
	private void OnDisable()
	{
		AlertController.AlertVisibilityChanged -= HandleAlertVisibilityChanged;
	}
	#endregion
	
	#region closing tropies and map reset
	public void tropiesCloseAction()
	{
		// Ignores the close tap while the player reports an animation in progress.
		if(CIGamePlayer.Instance().isAnimating())
		{
			return;
		}
		CIMainController.Instance().playClickSound();
		
		// When the close animation completes, it calls closeTropies on this object.
		CIGameManager.Instance().animateCloseDialog(gameObject,
														iTween.Hash("x",1,"time",0.8,"oncomplete","closeTropies","oncompletetarget",gameObject));
	}
	#endregion
	
	#region onTween
	float linear(float start, float end, float value){
		return Mathf.Lerp(start, end, value);
	}
	
	/// <summary>
	/// Advances the close tween by frame time. With tweenTime at 0.15, 0.075 seconds of running
	/// time gives a percentage of 0.5.
	/// </summary>
	private void UpdatePercentage(){
		tweenRunningTime += Time.deltaTime;
		tweenPercentage = tweenRunningTime / tweenTime;
	}
	
	/// <summary>
	/// Scales uniformly from 1 toward 1.3 by the percentage, so 0.5 gives 1.15. Once the percentage
	/// reaches 1, the scale is pinned at exactly 1.3, the tween flag is cleared and the screen
	/// closes.
	/// </summary>
	private void ApplyScaleToTargets(){
		Vector3 temp = new Vector3(0.0f, 0.0f, 0.0f);
		temp.x = (float)linear(1f, 1.3f, tweenPercentage);
		temp.y = (float)linear(1f, 1.3f, tweenPercentage);
		temp.z = (float)linear(1f, 1.3f, tweenPercentage);
		
		gameObject.transform.localScale = temp;
		if(tweenPercentage >= 1f)
		{
			gameObject.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
			animateCloseTween = false;
			closeTropies();
		}
	}
	#endregion	

	/// <summary>
	/// Switches the achievement atlas and hides the screen. With a level map assigned, it clears
	/// the player's animating flag and pending level animation, then notifies the map 0.05 seconds
	/// later; otherwise it only restores the blurred background's depth.
	/// </summary>
	void closeTropies()
	{
		CIResolutionSwitchController.SharedInstance().loadAchievementAtlas(true);
		gameObject.SetActive(false);
		
		if(mLevelMap)
		{
			CIGamePlayer.Instance().setAnimating(false);
			CIGamePlayer.Instance().mShowNextLevelAnim = LevelMapState.eNone;
			Invoke("delayedCallToLevelMap", 0.05f);
		}
		else
		{
			CIScreenshotGrab.SharedInstance().revertBlurBackgroundDepth();
		}
	}
	
	private void delayedCallToLevelMap()
	{
		mLevelMap.GetComponent<CILevelMapController>().tropiesCloseAction();
	}

	/// <summary>
	/// Adds one cell prefab instance per achievements entry, so the child count equals the list
	/// length. refreshCells depends on this when it indexes the list by child position.
	/// </summary>
	void initCells()
	{
		// add the cell count by the ref
		Dictionary<string, object> achievementsDict = CIGameEngine.Instance().mAchievementInfos;
		List<object> achievementsDictList = (List<object>)achievementsDict["achievements"];
		for(int i = 0; i < achievementsDictList.Count; i++)
		{
			NGUITools.AddChild(mAchievementTable, mAchievementCell);
		}
		refreshCells();
	}
	
	/// <summary>
	/// Loops a punch scale of 0.5 on x and y with a 2 second period, drawing attention to a
	/// claimable reward button.
	/// </summary>
	void animateRewardButton(GameObject ingameObj)
	{
		Hashtable ht = new Hashtable();
		ht["y"]=0.5f;
		ht["x"]=0.5f;
		ht["islocal"] = true;
		ht["delay"] = 0.1f;
		ht["time"] = 2f;
		ht["looptype"]=iTween.LoopType.loop;
		ht["easetype"]=iTween.EaseType.linear;
		iTween.PunchScale(ingameObj,ht);
	}
	
	// function used to refresh all count cells without changing frame location
	void refreshCells()
	{
		// Walks the cells in child order alongside the list. Each cell's layout is fixed: child 0
		// is the name label, 2 the description, 3 the action button and 4 the lock sprite holder.
		Dictionary<string, object> achievementsDict = CIGameEngine.Instance().mAchievementInfos;
		List<object> achievementsDictList = (List<object>)achievementsDict["achievements"];
		int index = 0;
		foreach (Transform child in mAchievementTable.transform) {
			Dictionary<string, object> achievementItem = (Dictionary<string, object>)achievementsDictList[index];
			bool isClaimed = false;
			string title = GCAchievementManager.SharedInstance().GetAchievementParameterValue((GCAchievementTriggeringCondition)System.Convert.ToInt16(achievementItem["id"]), AchievementParam.kAchievementParamName) as string;
			bool isCompleted = System.Convert.ToBoolean(GCAchievementManager.SharedInstance().GetAchievementParameterValue((GCAchievementTriggeringCondition)System.Convert.ToInt16(achievementItem["id"]), AchievementParam.kAchievementParamIsCompleted));
			// A completed achievement counts as 100. Otherwise progress is its ratio to the target
			// in percent, truncated and capped at 100, so progress 3 of target 4 gives 75.
			int progress = 100;
			if(!isCompleted)
			{																									// not completed achievement cell
				progress = System.Convert.ToInt16(GCAchievementManager.SharedInstance().GetAchievementParameterValue((GCAchievementTriggeringCondition)System.Convert.ToInt16(achievementItem["id"]), AchievementParam.kAchievementParamProgress));
				int target = (int)System.Convert.ToDecimal(GCAchievementManager.SharedInstance().GetAchievementParameterValue((GCAchievementTriggeringCondition)System.Convert.ToInt16(achievementItem["id"]), AchievementParam.kAchievementParamTarget));
				progress = (int)(((float)progress / (float)target) * 100.0f);
				if(progress > 100)
				{
					progress = 100;
				}
			}
			else
			{																									// used completed achievement cell as lock floating on top of it
				isClaimed = System.Convert.ToBoolean(GCAchievementManager.SharedInstance().GetAchievementParameterValue((GCAchievementTriggeringCondition)System.Convert.ToInt16(achievementItem["id"]), AchievementParam.kAchievementParamIsClaimed));
			}
			string description = GCAchievementManager.SharedInstance().GetAchievementParameterValue((GCAchievementTriggeringCondition)System.Convert.ToInt16(achievementItem["id"]), AchievementParam.kAchievementParamDescription) as string;
			string completedDescription = GCAchievementManager.SharedInstance().GetAchievementParameterValue((GCAchievementTriggeringCondition)System.Convert.ToInt16(achievementItem["id"]), AchievementParam.kAchievementParamCompletedDescription) as string;
			string claimRewardInfo = CILocalizationManager.Instance().Get("claim_reward");
			string imagePath = GCAchievementManager.SharedInstance().GetAchievementParameterValue((GCAchievementTriggeringCondition)System.Convert.ToInt16(achievementItem["id"]), AchievementParam.kAchievementParamImagePath) as string;

			UILabel descriptionLabel = child.GetChild(2).gameObject.GetComponent<UILabel>();
			// A completed and unclaimed cell shows the localized "claim_reward" text, a completed
			// and claimed cell shows the completed description, and any other cell shows the
			// regular description.
			if(isCompleted && !isClaimed)
			{
				descriptionLabel.text = claimRewardInfo;
			}
			else if(isCompleted)
			{
				descriptionLabel.text = completedDescription;
			}
			else
			{
				descriptionLabel.text = description;
			}
			
			UILabel nameLabel = child.GetChild(0).gameObject.GetComponent<UILabel>();
			nameLabel.text = CILocalizationManager.Instance().Get(title);
			
			UISprite lockSprite = child.GetChild(4).GetChild(0).gameObject.GetComponent<UISprite>();
			UISprite guideLockSprite = child.GetChild(4).gameObject.GetComponent<UISprite>();
			// Any progress above 0 shows the achievement image filled to the progress fraction, so
			// 75 fills three quarters. At 0, a full "help" sprite is shown instead.
			if(progress > 0)
			{
				lockSprite.spriteName = imagePath;
				lockSprite.fillAmount = (float)progress / 100.0f;
			}
			else
			{
				lockSprite.spriteName = "help";
				lockSprite.fillAmount = 1.0f;
			}
			
			UILabel progressLabel = child.GetChild(3).GetChild(0).gameObject.GetComponent<UILabel>();
			UISprite actionIcon = child.GetChild(3).GetChild(1).gameObject.GetComponent<UISprite>();
			actionIcon.fillAmount = (float)progress / 100.0f;
			// Below 100, the cell shows a percentage label such as "75%". At 100, the label and
			// icon are hidden and the action button becomes either a bolt claim button or a share
			// button.
			if(progress < 100)
			{																									// no action button is included
				progressLabel.text = progress.ToString() + "%";
			}
			else
			{
				if(isCompleted && !isClaimed)
				{
					progressLabel.gameObject.SetActive(false);
					actionIcon.gameObject.SetActive(false);
					
					UISprite claimButton = child.GetChild(3).gameObject.GetComponent<UISprite>();
					claimButton.spriteName = "bolt";
					claimButton.transform.GetChild(2).transform.gameObject.SetActive(true);
					UILabel boltAmt = claimButton.transform.GetChild(2).transform.GetChild(0).GetComponent<UILabel>();
					boltAmt.text = CIUtilities.getAchievementUnlockBonusCount().ToString();
					UIButton rewardClaimButton = child.GetChild(3).gameObject.GetComponent<UIButton>();
					// claimReward finds this entry through the index written into the button name.
					// rewardClaimExist and mCurrentRewardToClaimTrans then steer the centering
					// below.
					EventDelegate.Add(rewardClaimButton.onClick, claimReward);
					rewardClaimButton.gameObject.name = index.ToString();
					rewardClaimButton.normalSprite = "bolt";
					rewardClaimExist = true;
					mCurrentRewardToClaimTrans = child;
					
					animateRewardButton(rewardClaimButton.gameObject);
				}
				else
				{
					progressLabel.gameObject.SetActive(false);
					actionIcon.gameObject.SetActive(false);
					
					UISprite claimButton = child.GetChild(3).gameObject.GetComponent<UISprite>();
					claimButton.spriteName = "facebook";
					
					UIButton rewardClaimButton = child.GetChild(3).gameObject.GetComponent<UIButton>();
					// The same index-in-name scheme lets shareAcheivements look up this entry.
					EventDelegate.Add(rewardClaimButton.onClick, shareAcheivements);
					rewardClaimButton.gameObject.name = index.ToString();
					
					rewardClaimButton.normalSprite = "facebook";
				}
			}
			index++;
		}
		// The grid is repositioned before centering, so CenterOn works on the laid-out cell
		// positions.
		mAchievementTable.GetComponent<UIGrid>().Reposition();
		
		if(rewardClaimExist)
		{
			mAchievementTable.GetComponent<UICenterOnChild>().CenterOn(mCurrentRewardToClaimTrans);
		}
		else
		{
			// With no claimable reward, the middle child is centered: childCount / 2 with 7 cells
			// gives index 3.
			mAchievementTable.GetComponent<UICenterOnChild>().CenterOn((mAchievementTable.transform.GetChild(mAchievementTable.transform.childCount/2).transform));
		}
	}
	
}
