/*
 * Runs the bolt store dialog. Show builds one grid cell per eligible cash pack, subscribes to
 * alert, free-bolt and purchase-status events, animates in, and raises the static
 * VCStoreVisibilityChanged event. CloseAction, or the free-bolt dialog closing, unsubscribes and
 * ends in Dismiss, which destroys the cells and hides the widget. UpdateScrollView can put a
 * time-limited offer cell first and swaps cash pack 1 for a combo cell for non-spenders. Purchase
 * status events set m_isUserPurchasing, which blocks closing until the purchase ends. Reward
 * videos and purchases credit the "cash_balance" progress value that the count label shows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

using Zalretra.GamePlayer;
using Zalretra.GameManager;
using Zalretra.Utilities;
using Zalretra.GameEngine;
using Zalretra.LocalizationManager;

public class VCStoreController : MonoBehaviour
{
	public GameObject m_widget;
	public UIGrid m_scrollviewGrid;
	public UIScrollView m_scrollview;
	public UISprite m_dialogBackground;
	public ActivityIndicator m_activityIndicator;
	public UILabel m_statusLabel;
	public UILabel m_countLabel;
	
	public delegate void OnVCStoreVisibilityChanged (bool isVisible);
	/// <summary>
	/// Static, so subscribers outlive any instance; it is raised with true from Show and with false
	/// from Dismiss.
	/// </summary>
	public static event OnVCStoreVisibilityChanged VCStoreVisibilityChanged;
	
	/// <summary>
	/// Set in Awake, and the last instance to wake wins; SharedInstance returns null before any
	/// Awake.
	/// </summary>
	private static VCStoreController s_globalRef = null;
	/// <summary>
	/// True between a purchase's start and finish status; while it is set, both close paths do
	/// nothing.
	/// </summary>
	private bool m_isUserPurchasing = false;
	/// <summary>
	/// Set true by AnimateShow and false at the start of closing, so a second close request is
	/// ignored. Show itself checks the widget's active state instead.
	/// </summary>
	public bool m_isVisible = false;
	public UIRootAdjustment mRoot;
	/// <summary>
	/// Passed to offer cells' ChangeScale; it is set true when the root scale exceeds 1 and is
	/// reset only in Awake.
	/// </summary>
	private bool isIPhone = false;
	
	//popups
	public GameObject mFreeBoltCreditUI;
	public GameObject mRewardVideoButton;
	public GameObject mVideoRewardBolt;
	public GameObject mRewardText;
	// Use this for initialization
	void Awake()
	{
		s_globalRef = this;
		isIPhone = false;
		// mRoot must be assigned before Awake, because it is read here.
		if(mRoot.mScale>1.0f){
			isIPhone = true;
		}
	}
	
	//singleton
	public static VCStoreController SharedInstance()
	{
		return s_globalRef;
	}
	
	/// <summary>
	/// The scroll view is hidden while an alert is up and returns when the alert closes; the count
	/// is refreshed because a reward alert follows a balance change.
	/// </summary>
	private void HandleAlertVisibilityChanged(bool isVisible)
	{
		//should update count label when we show the dialog back
		UpdateCountLabel();
		m_scrollview.gameObject.SetActive(!isVisible);
	}
	
    //------------------------------------------------
    private void UpdateRewardVideoContents()
    {
		// When reward video is enabled there are three states: daily limit reached, video ready,
		// or still downloading. In the first and last, the button is switched on then off, so it
		// ends hidden with its label still set, and the message shows only once at least one video
		// has been watched.
		if(CIAdManager.SharedInstance().isRewardVideoEnabled()){
	    	bool canVideoPlay = CIAdManager.SharedInstance().canShowVideoAdd();
	    	if (!canVideoPlay)
	    	{
				mRewardVideoButton.gameObject.SetActive(true);
				mRewardText.gameObject.SetActive(true);
				mRewardVideoButton.gameObject.SetActive(false);
				mRewardVideoButton.transform.GetChild(0).GetComponent<UILabel>().text 
					= CILocalizationManager.Instance().Get("watch_later");
	        	mRewardText.GetComponent<UILabel>().text 
					= CILocalizationManager.Instance().Get("video_limit_reached_msg");
				if((int)CIAdManager.SharedInstance().getVideoWatchedCount()<=0){
					mRewardText.gameObject.SetActive(false);
				}else{
					mRewardText.gameObject.SetActive(true);
				}
	    	}
			else{
				// Video ready: both the button and the message are visible.
				if (CIAdManager.SharedInstance().isRewardVideoAvailable())
				{
					mRewardVideoButton.gameObject.SetActive(true);
					mRewardText.gameObject.SetActive(true);
					mRewardVideoButton.transform.GetChild(0).GetComponent<UILabel>().text 
						= CILocalizationManager.Instance().Get("watch_now");
		        	mRewardText.GetComponent<UILabel>().text 
						= CILocalizationManager.Instance().Get("reward_video_msg");
				}else{
					mRewardVideoButton.gameObject.SetActive(true);
					mRewardText.gameObject.SetActive(true);
					mRewardVideoButton.gameObject.SetActive(false);
					mRewardVideoButton.transform.GetChild(0).GetComponent<UILabel>().text 
						= CILocalizationManager.Instance().Get("watch_later");
		        	mRewardText.GetComponent<UILabel>().text 
						= CILocalizationManager.Instance().Get("reward_video_downloading"); //"reward_video_downloading";
					if((int)CIAdManager.SharedInstance().getVideoWatchedCount()<=0){
						mRewardText.gameObject.SetActive(false);
					}else{
						mRewardText.gameObject.SetActive(true);
					}
				}
			}
			// The bolt badge appears only for a positive reward; its amount label is child 1.
			int rewardAmt = (int)CIAdManager.SharedInstance().getVideoReward();
			if(rewardAmt<= 0){
				mVideoRewardBolt.SetActive(false);
			}
			else{
				mVideoRewardBolt.SetActive(true);
				mVideoRewardBolt.transform.GetChild(1).GetComponent<UILabel>().text 
					= rewardAmt.ToString();
			}
		}else{
			// With reward video disabled, both the button and the message are hidden.
			mRewardVideoButton.gameObject.SetActive(false);
			mRewardText.gameObject.SetActive(false);
		}
    }
    public void Show()
    {
		// Guards on the widget's active state, so a second Show while the dialog is open does
		// nothing.
		if (m_widget.activeSelf) return; //Do not show if widget is already shown!
		
		UpdateRewardVideoContents();
		// Removing before adding keeps exactly one subscription even if an earlier Show was never
		// followed by a close.
		CIFreeBoltCreditUI.FreeBoltDialogVisibilityChanged -= freeBoltDialogVisibilityChanged;
		CIFreeBoltCreditUI.FreeBoltDialogVisibilityChanged += freeBoltDialogVisibilityChanged;
		AlertController.AlertVisibilityChanged -= HandleAlertVisibilityChanged;
		AlertController.AlertVisibilityChanged += HandleAlertVisibilityChanged;
		UpdateBackground();
		
		// Alpha is forced to 1 before activation so the widget starts fully opaque whatever state
		// it was left in.
		m_widget.GetComponent<UIWidget>().alpha = 1f;
		m_widget.SetActive(true);
		AnimateShow();
		
		// Cleared so that a flag left from an earlier session cannot block closing.
		m_isUserPurchasing = false;
		
		// Cells added here are destroyed only in Dismiss, through ClearScrollView.
		UpdateScrollView();
		UpdateCountLabel();
		// Added without a preceding removal; both close paths remove it.
		StoreCell.VCPurchaseStatusChanged += OnVCPurchaseStatusChanged;
		
		NotifyVisibilityChange(true);
	
		// The free-bolt credit popup opens over the store when allowed; otherwise the store
		// opening is logged as an analytics event.
		if (CIGameManager.Instance().canShowFreeBoltsCredit())
		{
				mFreeBoltCreditUI.GetComponent<CIFreeBoltCreditUI>().Show();
		} else
		{
				//log from here
				FlurryInterface.SharedInstance().LogEvent (FlurryEventType.kFlurryEventSimple, FlurryEvent.kFEBoltStoreOpen);
		}
    }

    /// <summary>
    /// Ignored while the player is animating, when the dialog is not visible, or while a purchase
    /// is in progress. Otherwise it plays the click sound, starts the close animation whose
    /// completion calls Dismiss, and unsubscribes from events.
    /// </summary>
    public void CloseAction()
    {
        if (!CIGamePlayer.Instance().isAnimating())
        {
            if (!m_isVisible) { return; } //Do not run CloseAction if its not visible currently
			
			CIMainController.Instance().playClickSound();
            
			if (!m_isUserPurchasing)
            {
                m_isVisible = false;
                AnimateDestroy();
				CIFreeBoltCreditUI.FreeBoltDialogVisibilityChanged -= freeBoltDialogVisibilityChanged;
				AlertController.AlertVisibilityChanged -= HandleAlertVisibilityChanged;
				StoreCell.VCPurchaseStatusChanged -= OnVCPurchaseStatusChanged;
				
				ResetFields();
            }
        }
    }
	
	/// <summary>
	/// Same guards and unsubscribing as CloseAction, but with no sound or animation: Dismiss runs
	/// at once. It is used when the free-bolt dialog closes.
	/// </summary>
	private void CloseActionWithoutAnimation()
	{
		if (!CIGamePlayer.Instance().isAnimating())
        {
            if (!m_isVisible) { return; } //Do not run CloseAction if its not visible currently
			
            
			if (!m_isUserPurchasing)
            {
                m_isVisible = false;
				CIFreeBoltCreditUI.FreeBoltDialogVisibilityChanged -= freeBoltDialogVisibilityChanged;
				AlertController.AlertVisibilityChanged -= HandleAlertVisibilityChanged;
				StoreCell.VCPurchaseStatusChanged -= OnVCPurchaseStatusChanged;
				
				ResetFields();
				Dismiss();
            }
        }
	}
	
	/// <summary>
	/// Entries are boxed objects, so each is converted with Convert.ToInt32 before the comparison.
	/// For example, list {1, 3} with id 3 gives true, and an empty list gives false.
	/// </summary>
	private bool isExistInList(List<object> boltlist, int id)
	{
		bool isExist=false;
		foreach (object item in boltlist)
		{
			int boltpack = Convert.ToInt32(item);
			if(id == boltpack)
			{
				isExist = true;
				break;
			}
		}
		return isExist;
	}
	
	private void OfferPurchaseAction ()
	{	
		// Buy callback of the time-limited offer cell; the offer dialog performs the purchase and
		// reports the result to OfferPurchaseHandler.
		BoosterOfferIAPDialog.SharedInstance().BoltStorePurchaseAction(OfferPurchaseHandler);
	}
	public void showRewardVideo(){
		CIAdManager.SharedInstance().showRewardVideo(rewardVideoCompleted);
	}
	void OnApplicationPause(bool pause)
	{
		// On resuming, the reward button and text are refreshed so they match the current ad
		// state.
		if (!pause)
		{
			UpdateRewardVideoContents ();
		}
	}

	private void rewardVideoCompleted(bool value)
	{
		// Contents are refreshed first so the button reflects the used video, and the reward is
		// granted only when the video completed.
		UpdateRewardVideoContents ();
	 	if (value)
        { // In case this was not called due to video failed, 
		// Video Completed
		//Show Reward! if value >0 then show anim!
		 	showVideoReward();
		}
		else
		{
			// Video Failed to Complete, Error case - Do Nothing
		}
	}

	private void showVideoReward()
	{
		// A reward of 0 or less does nothing.
		int reward = (int)CIAdManager.SharedInstance().getVideoReward();
		if (reward > 0)
		{
			string titleText = null;
			string bodyMSg = CILocalizationManager.Instance().Get("reward_bonus");
			string buttonMsg = CILocalizationManager.Instance().Get("continue");
			string productType;
			string iconImgName = null;
		   
		    string skMsg = CILocalizationManager.Instance().Get("reward_bonus_msg");
			
		    titleText = string.Format(skMsg,reward);
		    iconImgName = "Bolts_header";
		    productType = "bolt";
		   
		    int balance = CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);
		    // The balance is credited before the alert, so it increases even when no alert exists;
		    // for example, 40 plus a reward of 5 gives 45.
		    CIGamePlayer.Instance().SetIntInProgress("cash_balance", (balance + reward));
		   
		    //Display Alert
		    AlertController alert = AlertController.SharedInstance();
		   if (null != alert)
		    {
		       alert.InitAlertWithImage(bodyMSg,
		       							titleText,
		       							productType,
		                                CILocalizationManager.Instance().Get(iconImgName),
		                                null,
		                                null,
		                                buttonMsg,
		                                null,
		                                reward,
                                        AlertCloseButtonStatus.kDisplayClose);
               alert.m_alertType = AlertType.kAlertTypeRewardVideo;
		       alert.Show();
		   }
		}
	}


	//combo
	private void purchaseBoltPackThroughOfferUI()
	{
		// On success this credits the bolt count of cash pack type 1, records today's date, logs
		// the event, marks the first grid cell as purchased, and moves a non-spender to minnow.
		string product_id = "com.garvitra.zalretra.combopack_pc1";
		IAPInterface.SharedInstance().PurchaseProduct (product_id, 1, delegate (bool success, string transaction) 
		{
			if (success)
			{
				int boltCount = CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);
				int boughtBolt = (int)Convert.ToDecimal(VCPInterface.SharedInstance().GetCashPackValue(CashPackType.kCashPackType1, CashPackParam.kCashPackCount));
				CIGamePlayer.Instance().SetIntInProgress("cash_balance", (boltCount + boughtBolt));
				
				//user has already claimed this combo offer, do not deactivate this from now on.
				string todayDate = DateTime.Now.Date.ToString();
				PlayerPrefs.SetString("ComboPackPurchasedDate", todayDate);
				
				//Flurry segment Event Purchase at Bolt Store or from Boost
				LogOfferPackPurchasedEvent("c1_10bolt_starter",false);
				
				// Updates grid child 0, which is expected to hold an OfferStoreCell.
				OfferPurchaseHandler(true);
				if(GameConfigManager.SharedInstance().GetUserType()==UserType.kNonSpender)
				{
					//move it to minnow
					GameConfigManager.SharedInstance().setUserType(UserType.kMinnow);
				}
			}
			else
			{
				OfferPurchaseHandler(false);
			}
		}, CashPackType.kCashPackType1);
	}
	//combo
	#region FLURRY LOG
	//oncombo
	void LogOfferPackPurchasedEvent(string comboType,bool addVCTag)
	{
		FlurryInterface flurryInterface = FlurryInterface.SharedInstance();
		int currentLevel = CIGamePlayer.Instance().mCurrentLevel;
		var dictFlurry = flurryInterface.FlurryDict;
		// ToString("000") pads to at least three digits, so level 7 gives "Level 007" and level
		// 1234 gives "Level 1234".
		string levelStr = "Level " + currentLevel.ToString("000");
		
		string comboTypeStr = comboType;
		comboTypeStr =comboTypeStr.ToLower();
		
		// The dictionary belongs to the logging interface and is shared, so it is cleared before
		// this event's single parameter is added.
		dictFlurry.Clear();
		dictFlurry.Add(comboTypeStr,levelStr);
		
		flurryInterface.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEN_Offer_Pack_Purchased, currentLevel);
	}
	//oncombo
	//combo
	void LogOfferPackShownEvent()
	{
		// Logs two events from the same shared dictionary, clearing it before each one.
		FlurryInterface flurryInterface = FlurryInterface.SharedInstance();
		int currentLevel = CIGamePlayer.Instance().mCurrentLevel;

		var dictFlurry = flurryInterface.FlurryDict;
		dictFlurry.Clear();
		
		string levelStr = "Level " + currentLevel.ToString("000");
		#region FLURRY USER SEGMENT AND PLAYER SCENARIO Event LOGGING
		string comboDeciderStr = PowerupManager.SharedInstance().GetFlurryParameterForComboPack(BoosterOfferIAPDialog.SharedInstance().getOfferID());
		comboDeciderStr += BoosterOfferIAPDialog.SharedInstance().getOfferSegment();
		
		comboDeciderStr = comboDeciderStr.ToLower();
		// First event: the level string is the key and the lowercased offer and segment string is
		// the value.
		dictFlurry.Add(levelStr,comboDeciderStr);
		flurryInterface.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEOfferPackShown,currentLevel);
		#endregion
		
		#region FLURRY AMT SPENT AND OFFERS TIMES GOT
		comboDeciderStr = PowerupManager.SharedInstance().GetFlurryParameterForComboPack(BoosterOfferIAPDialog.SharedInstance().getOfferID());
		comboDeciderStr += PowerupManager.SharedInstance().getOffersForFlurry();
		comboDeciderStr += PowerupManager.SharedInstance().GetPowerupValue(BoosterOfferIAPDialog.SharedInstance().getOfferID(),
																					PowerupParam.kPowerupParamPrice);
		comboDeciderStr += BoosterOfferIAPDialog.SharedInstance().getOfferSegment();
		comboDeciderStr += BoosterOfferIAPDialog.SharedInstance().getOfferLocationString();
		
		comboDeciderStr = comboDeciderStr.ToLower();
		dictFlurry.Clear();
		// Second event reverses the roles: the combined offer description is the key and the level
		// string is the value.
		dictFlurry.Add(comboDeciderStr,levelStr);

		flurryInterface.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEN_Offer_Pack_Shown,currentLevel);
		#endregion
		
	}
	//combo
	#endregion
	private void OfferPurchaseHandler (Boolean value)
	{
		//disable old activity indicator
		if (m_scrollviewGrid.transform.childCount == 0)
		{
			// With an empty grid there is no cell to update, so only the count is refreshed.
			UpdateCountLabel ();
			return;
		}
		// Child 0 is the first cell UpdateScrollView created, which is the time-limited offer cell
		// whenever one was valid.
		GameObject offerStoreCell = m_scrollviewGrid.transform.GetChild (0).gameObject;
		offerStoreCell.GetComponent<OfferStoreCell>().StopAnimating();
		if (value)
		{
			UpdateCountLabel ();
			offerStoreCell.GetComponent<OfferStoreCell>().SetPurchaseStatus(CILocalizationManager.Instance().Get("store_purchase"), true);
		}
		else
		{
			offerStoreCell.GetComponent<OfferStoreCell>().SetPurchaseStatus(CILocalizationManager.Instance().Get("purchase_failed"), true);
		}
	}
	
	/// <summary>
	/// The scroll view is hidden while the free-bolt dialog is open; when that dialog closes, the
	/// whole store closes without animation.
	/// </summary>
	private void freeBoltDialogVisibilityChanged(bool value)
	{
		UpdateCountLabel ();
		
		m_scrollview.gameObject.SetActive(!value);
		
		if (!value)
		{
			CloseActionWithoutAnimation();
		}
	}
	
	private void UpdateScrollView()
	{
      	int offerCount =0;
		// If "cash_packs" is not a list, no cells are built and the grid is not repositioned.
		List<object> cashPacks = CIGameEngine.Instance().mInAppDetails["cash_packs"] as List<object>;
		if (null != cashPacks)
        {
			Transform parentTransform = m_scrollviewGrid.transform;
			
			int count = cashPacks.Count;
			List<object> availableBoltSegments = GameConfigManager.SharedInstance().getBoltSegementsFromUserType();
			//for offer bolt pack
			bool isValid=false;
			// Called only to fill isValid; the returned time is not used.
			BoosterOfferIAPDialog.SharedInstance().getOfferRemainingTime(ref isValid);
			if (isValid)
			{
				int boltCount = BoosterOfferIAPDialog.SharedInstance().getBoltCount();
				string discountPrice = BoosterOfferIAPDialog.SharedInstance().getDiscountedPrice();
				string actualPrice = BoosterOfferIAPDialog.SharedInstance().getActualPrice();
	            
				//Create new cell
				GameObject myCell = GameObject.Instantiate(Resources.Load("Prefabs/offer_store_cell", typeof(GameObject))) as GameObject;
				// Assigning the parent keeps the world transform, so the local position and scale
				// are reset afterwards for the grid layout.
				myCell.transform.parent = parentTransform;
				myCell.transform.localPosition = Vector3.zero;
				myCell.transform.localScale = Vector3.one;
				OfferStoreCell cellScript = myCell.GetComponent<OfferStoreCell>();
				string strCount = string.Empty;
				// Adds thousands separators: 12500 gives "12,500" and 0 gives "0".
				strCount =  string.Format("{0:#,###0}", boltCount);
				     
				cellScript.SetCount(strCount);
				cellScript.SetActualPrice(actualPrice);
				cellScript.SetDiscountedPrice(discountPrice);
				cellScript.SetBuyCallback(OfferPurchaseAction);
				cellScript.SetPurchaseStatus(string.Empty, false);
				if(mRoot.mScale>1.0f){
					isIPhone = true;
				}
				cellScript.ChangeScale(isIPhone);
				// Holds the offer's bolt count, so the loop skips any cash pack with the same
				// count; it stays 0 when there is no offer.
				offerCount = boltCount;
				//log here when offer bolt pack is shown
				//flurry
				LogOfferPackShownEvent();
			}
			
			for (int i = 0; i < count; i++)
			{
				Dictionary<string, object> cashPack = cashPacks[i] as Dictionary<string, object>;
				int cashPackCount = (int)Convert.ToDecimal(cashPack["count"]);
				float cashPackValue = (float)Convert.ToDecimal(cashPack["price"]);
				int storeItemId = (int)Convert.ToDecimal(cashPack["id"]);
	            bool defaultValue;
	            try
	            {
	                // A missing or unconvertible setting falls back to true; when it is false, no
	                // cash pack cells are built at all.
	                defaultValue = Convert.ToBoolean(CIGameEngine.Instance().mGameSettings["show_default_bolt_store_offer"]);
	            }
	            catch
	            {
	                defaultValue = true;
	            }
				// A pack is shown only when its id is in the user's segment list, its count
				// differs from the timed offer's, and the default-offer setting allows it.
				if (isExistInList(availableBoltSegments, storeItemId) && cashPackCount != offerCount && defaultValue)
				{
					int discount = (int)Convert.ToDecimal(cashPack["discount"]);
					string strProductID = VCPInterface.SharedInstance().GetCashPackValue((CashPackType)storeItemId, 
																						 CashPackParam.kCashPackProductID) as string;
					// The store price is looked up by full product id; when it is null, the
					// configured price with a "$" prefix is shown.
					string product_id = "com.garvitra.zalretra." + strProductID;					 
					string productPrice = IAPInterface.SharedInstance().GetPriceForProductInProductList(product_id);
					string lastPurchasedDate = PlayerPrefs.GetString("ComboPackPurchasedDate", string.Empty);


					//Compare date of PlayerPrefs; deactivate the cell if already claimed
					if (GameConfigManager.SharedInstance().GetUserType() == UserType.kNonSpender && 
						strProductID == "cash_pack_1")
					{
						DateTime now = DateTime.Now;
						DateTime today = now.Date;
						// The combo cell appears only for a non-spender viewing cash_pack_1, when
						// no purchase was recorded today and no timed offer is active; otherwise a
						// plain cell is built.
						if(today.ToString() != lastPurchasedDate && !isValid)
						{
							GameObject myCell = GameObject.Instantiate(Resources.Load("Prefabs/offer_store_cell", typeof(GameObject))) as GameObject;
							myCell.transform.parent = parentTransform;
							myCell.transform.localPosition = Vector3.zero;
							myCell.transform.localScale = Vector3.one;
							OfferStoreCell cellScript = myCell.GetComponent<OfferStoreCell>();
							string strCount = string.Empty;
							if (discount == 0)
							{
								strCount =  string.Format("{0:#,###0}", cashPackCount);
							}
							else
							{
								// For example, a count of 500 with a discount of 20 gives "500
								// (20% more)".
								strCount =  string.Format("{0:#,###0} ({1}% more)", cashPackCount, discount);
							}
							cellScript.SetCount(strCount);
							
							if (productPrice != null)
							{
								productPrice =  string.Format("{0}", productPrice);
							}
							else
							{
								productPrice =  string.Format("${0}", cashPackValue.ToString());
							}
					 
							cellScript.SetActualPrice(productPrice);
						
							//we are using cashpack 1 to 2 call back!
							string buypackId = "com.garvitra.zalretra.combopack_pc1";
							cellScript.SetDiscountedPrice("$0.99"); //just to show (c) on iphone, its overlapping
							// The callback replaces the placeholder price with the fetched price
							// whenever it runs, and it writes to the captured cell.
							IAPInterface.SharedInstance().GetPriceForProduct (buypackId, delegate (string disprice) {
								cellScript.SetDiscountedPrice(disprice);
							});
							// This cell buys the combo product, not the plain cash pack it
							// replaces.
							cellScript.SetBuyCallback(purchaseBoltPackThroughOfferUI);
							cellScript.SetPurchaseStatus(string.Empty, false);
							if(mRoot.mScale>1.0f){
							isIPhone = true;
							}					
							cellScript.ChangeScale(isIPhone);
						}
						else
						{
							GameObject myCell = GameObject.Instantiate(Resources.Load("Prefabs/store_cell", typeof(GameObject))) as GameObject;
							myCell.transform.parent = parentTransform;
							myCell.transform.localPosition = Vector3.zero;
							myCell.transform.localScale = Vector3.one;
		                	StoreCell cellScript = myCell.GetComponent<StoreCell>();
							string strCount = string.Empty;
							if (discount == 0)
							{
								strCount =  string.Format("{0:#,###0}", cashPackCount);
							}
							else
							{
								strCount =  string.Format("{0:#,###0} ({1}% more)", cashPackCount, discount);
							}
							cellScript.SetCount(strCount);
							
							if (productPrice != null)
							{
								cellScript.SetCost(string.Format("{0}", productPrice));
							}
							else
							{
								cellScript.SetCost(string.Format("${0}", cashPackValue.ToString()));
							}
                    		// Lets the cell identify which cash pack to buy.
                    		cellScript.SetStoreItemId(storeItemId);
						}
					}
					else
					{
						GameObject myCell = GameObject.Instantiate(Resources.Load("Prefabs/store_cell", typeof(GameObject))) as GameObject;
						myCell.transform.parent = parentTransform;
						myCell.transform.localPosition = Vector3.zero;
						myCell.transform.localScale = Vector3.one;
	                	StoreCell cellScript = myCell.GetComponent<StoreCell>();
						string strCount = string.Empty;
						if (discount == 0)
						{
							strCount =  string.Format("{0:#,###0}", cashPackCount);
						}
						else
						{
							strCount =  string.Format("{0:#,###0} ({1}% more)", cashPackCount, discount);
						}
						cellScript.SetCount(strCount);
						
						if (productPrice != null)
						{
							cellScript.SetCost(string.Format("{0}", productPrice));
						}
						else
						{
							cellScript.SetCost(string.Format("${0}", cashPackValue.ToString()));
						}
                		cellScript.SetStoreItemId(storeItemId);
			
					}
				}
			}
            // Runs after all cells are added, so the grid lays them out once and the view scrolls
            // back to its start.
            m_scrollviewGrid.repositionNow = true;
            m_scrollview.ResetPosition();
		}
	}
    //--------------------------
	private void ClearScrollView()
    {
        Transform parentTransform = m_scrollviewGrid.transform;
        // Each child is detached before Destroy because Destroy takes effect only at the end of
        // the frame; without detaching, childCount would never drop and the loop would not end.
        while (parentTransform.childCount > 0)
        {
            Transform child = parentTransform.GetChild(0);
            DebugUtility.Log(child.gameObject.name);
            child.parent = null;
            GameObject.Destroy(child.gameObject);
        }
    }

    private void UpdateBackground()
    {
		string widgetSprite = CIUtilities.Instance().getBackgroundSpriteForSeason();
		m_dialogBackground.spriteName = widgetSprite;
	}
    private void AnimateShow()
    {
        m_isVisible = true;
		// m_isVisible becomes true at the start of the animation, not at its end.
		CIGameManager.Instance().animateDialog(m_widget, iTween.Hash("x", 0.6, "time", 0.8));
    }

    private void AnimateDestroy()
    {
		// iTween calls Dismiss by name on this object when the close animation finishes.
		CIGameManager.Instance().animateCloseDialog(m_widget, iTween.Hash("oncomplete", "Dismiss", "oncompletetarget", this.gameObject));
    }

    private IEnumerator OnAnimateDestroyFinished(float time)
    {
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + time)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Final teardown for both close paths: destroys the cells, clears the player's animating flag,
    /// hides the widget, restores the blur depth, and notifies listeners.
    /// </summary>
    private void Dismiss()
    {
        ClearScrollView();
        CIGamePlayer.Instance().setAnimating(false);
		m_widget.SetActive(false);
		CIScreenshotGrab.SharedInstance().revertBlurBackgroundDepth();
        NotifyVisibilityChange(false);
    }
    
    private void NotifyVisibilityChange(bool isVisible)
    {
        if (VCStoreVisibilityChanged != null)
        {
            VCStoreVisibilityChanged(isVisible);
        }
    }
    
	private void ResetFields()
    {
		// The status label is hidden until the next purchase result shows it again.
		m_statusLabel.gameObject.SetActive(false);
		
	}
    
    private void SetBuyButtonsVisibility(bool isVisible)
    {
        Transform parentTransform = m_scrollviewGrid.transform;
        for (int childIndex = 0; childIndex < parentTransform.childCount; childIndex++)
        {
            Transform child = parentTransform.GetChild(childIndex);
            // Only StoreCell children are affected; offer cells have no StoreCell and are skipped.
            StoreCell storeCell = child.gameObject.GetComponent<StoreCell>();
            if (null != storeCell)
            {
                storeCell.SetButtonVisibility(isVisible);
            }
        }
    }
    
    private void UpdateCountLabel()
	{
		// The text is not localized; a balance of 45 shows "You have 45".
		int count = CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);
		string text = string.Format("You have {0}", count.ToString());
		m_countLabel.text = text;
	}
    
	private void OnVCPurchaseStatusChanged(VCPurchaseStatus status)
	{
	    // A start status locks closing, shows the spinner, and hides the buy buttons; any other
	    // status counts as a finished purchase.
	    if (VCPurchaseStatus.kVCPurchaseStatusStart == status)
	    {
	        m_isUserPurchasing = true;
	        m_activityIndicator.StartAnimating();
	        m_statusLabel.text = string.Empty;
	        SetBuyButtonsVisibility(false);
	    }
	    else
	    {
			// Shown again because ResetFields hid it when the dialog last closed.
			m_statusLabel.gameObject.SetActive(true);
	        
	        if (VCPurchaseStatus.kVCPurchaseStatusFinishedSuccess == status)
	        {
	            m_statusLabel.text = CILocalizationManager.Instance().Get("store_purchase");
				UpdateCountLabel();
	        }
	        else
	        {
	             // Every non-start status other than success is reported as a failed purchase.
	             m_statusLabel.text = CILocalizationManager.Instance().Get("purchase_failed");
	        }
	        
	        SetBuyButtonsVisibility(true);
	        m_activityIndicator.StopAnimating();
	        m_isUserPurchasing = false;
		}
	}
}
