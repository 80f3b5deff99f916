using System.Collections.Generic;
using Zalretra.Utilities;
using Zalretra.GameEngine;
using Zalretra.GamePlayer;
using Zalretra.LocalizationManager;
using Zalretra.GameManager;
using Zalretra.ResolutionSwitchController;
using UnityEngine;

/// <summary>
/// UIF b sync script.
/// </summary>
public class UIFbSyncScript : MonoBehaviour, AlertBackgroundSpriteProvider
{
	
	//////////Globals///////////////////
	
	
	/// <summary>
	/// The m enable line.
	/// </summary>
	public GameObject 						mEnableLine		= null;
	

	/// <summary>
	/// The m background.
	/// </summary>
	public UISprite 						mBackground		= null;

	/// <summary>
	/// The m fb logo.
	/// </summary>
	public UISprite 						mFbLogo			= null;
	

	/// <summary>
	/// The m game logo.
	/// </summary>
	public UISprite 						mGameLogo		= null;
	

	/// <summary>
	/// The m dev.
	/// </summary>
	public UISprite[] 						mDev			= null;

	/// <summary>
	/// The m empty dev.
	/// </summary>
	public GameObject[] 					mEmptyDev		= null;
	
	/// <summary>
	/// The m center object.
	/// </summary>
	public GameObject 						mCenterObject	= null;

	/// <summary>
	/// DeviceAnimStates.
	/// This enumeration defines different States for Device animation.
	/// </summary>
	enum DeviceAnimStates
	{
		eAnimateOne = 0,
		eAnimateTwo,
		eAnimateThree,
		eAnimateFour,
		eMoveAll,
		eNone
	}
	
	/// <summary>
	/// The m device anim state.
	/// </summary>
	private DeviceAnimStates 				mDeviceAnimState	= DeviceAnimStates.eNone;


	/// <summary>
	/// The m device.
	/// </summary>
	private UISprite 						mDevice				= null;

	/// <summary>
	/// The m fbcontainer.
	/// </summary>
	public GameObject						mFbcontainer		= null;
	
	/// <summary>
	/// The m button container.
	/// </summary>
	public GameObject 						mButtonContainer	= null;

	/// <summary>
	/// The click sound.
	/// </summary>
	public AudioClip						mClickSound			= null;

	/// <summary>
	/// The container2.
	/// Second part when there is no zodiac sign unlocked.
	/// </summary>
	public GameObject						mContainer2			= null;
	
	/// <summary>
	/// The container2 fill.
	/// </summary>
	public UISprite							mContainer2Fill		= null;

	/// <summary>
	/// The header.
	/// </summary>
	public UILabel							mHeader				= null;

	/// <summary>
	/// The description.
	/// </summary>
	public UILabel 							mDescription		= null;
	
	public GameObject						mBoltDisplayContainer	= null;
	
	public UILabel							mBonusText				= null;
	
	public CILevelMapController				mLevelMapController 			= null;

	public ActivityIndicator				mActivityIndicator				= null;

	public UILabel							mSyncLabel						= null;

	public GameObject						mSyncContents					= null;
	
	/// <summary>
	/// Determines if is screen tapped.
	/// </summary>
	private bool 							mScreenTapped			= false;
	private bool allowTap;
	
	/*****/
	
	//////////Call Back Methods/////////
	
	

	/// <summary>
	/// Called when [enable].
	/// </summary>
	private void OnEnable()
	{
		// Taps stay ignored until the open animation's oncomplete calls setAnimation, so a touch
		// during the slide-in cannot skip anything.
		allowTap = false;
		changeBackground();
		
		// Reset the sync view every time the dialog opens, since a previous login may have left
		// the sync contents showing and the buttons hidden.
		mSyncLabel.text = CILocalizationManager.Instance().Get("profile_sync");
		mSyncContents.SetActive(false);
		mButtonContainer.SetActive(true);
		
		//Set propper status of container to display.
		//Here "fb_container" is a key for NSUserDefaults.
		//I used NSUserDefaults to track whether the container is second container or not.
		if(PlayerPrefs.GetInt("fb_container",0)==0)
		{
			//00 is in NSUserDefaults.
			//Set 1 for animation to occur. 
			mContainer2.SetActive(true);
			// "fb_container" drives a three-way cycle: 0 (or unset) shows container 2 and stores
			// 1; 2 shows container 2 with the follow text and leaves it; any other value, such as
			// 1, plays the device animation of container 1 and stores 0.
			mCenterObject.SetActive(false);

			mHeader.text 		= CILocalizationManager.Instance().Get("FbSync_HeaderText1");
			mDescription.text 	= CILocalizationManager.Instance().Get("FbSync_DescText1");
			
			// Stored before the animation starts so the next opening takes the device-animation
			// branch instead.
			PlayerPrefs.SetInt("fb_container",1);
			Invoke("playAnimationOfInviteFriends",0.4f);
		}
		else if(PlayerPrefs.GetInt("fb_container",2)==2)
		{
			//If container is second container then goto container 2.
			//Else show the first container.
			mContainer2.SetActive(true);
			// Value 2 is written elsewhere; it is not changed here, so destroyAnimation can still
			// see it and start the level directly.
			mCenterObject.SetActive(false);
					
			mHeader.text 		= CILocalizationManager.Instance().Get("FbSync_HeaderText1");
			mDescription.text 	= CILocalizationManager.Instance().Get("loginFbToFollow");

			mScreenTapped = false;

			//Invoke animation process for container2.
			Invoke("playAnimationOfInviteFriends",0.4f);
		}
		else
		{
			// Reached only when "fb_container" is neither 0 nor 2, in practice 1.
			mCenterObject.SetActive(true);
			mContainer2.SetActive(false);
			
			//Begin animation of sprites.
			//This part of code is of container1
			
			//This is punch animation that attaches to game logo.
			iTween.ScaleFrom(mGameLogo.gameObject,iTween.Hash("x",1.25,"y",1.25,"time",1));
			
			//Again a little time out is required for the sprites to be initialized.
			Invoke("moveSprites", 0.8f);

			// Written back to 0 so the following opening shows container 2 again.
			PlayerPrefs.SetInt("fb_container",0);
		}
		
		// Add fb bonus code
		if(CIUtilities.isFbLoginOfferAvailable())
		{
			mBoltDisplayContainer.SetActive(true);
			// Child index 1 of the bolt container is taken to hold the count label; reordering its
			// children breaks this line.
			mBoltDisplayContainer.transform.GetChild(1).GetComponent<UILabel>().text = CIUtilities.getFBLoginBonusCount().ToString();

			string labelSuffix 	= CILocalizationManager.Instance().Get("FbSync_LoginBonus");
			// The localized "FbSync_LoginBonus" string must take a {0} slot for the text from
			// getFBLoginBonusDesc, e.g. "5 Bolts".
			mBonusText.text 	= string.Format(labelSuffix,getFBLoginBonusDesc());
		}
		else
		{
			mBoltDisplayContainer.SetActive(false);
			// Only the label object is hidden here, and nothing in this method turns it back on,
			// so it stays hidden when the offer later becomes available.
			mBonusText.gameObject.SetActive(false);
		}

		allowTap = false;
		// Set to false again just before the open tween so that nothing set earlier in this method
		// can enable taps before setAnimation runs.
		CIGameManager.Instance().animateDialog(gameObject, iTween.Hash("x", 0.3,"time", 0.8, "oncomplete", "setAnimation", "oncompletetarget", gameObject));
	}

	void setAnimation()
	{
		allowTap = true;
	}
	
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		//Just to simulate that screen is tapped!
		//Because NGUI provides events when tap is performed!
		//These events should be extended to make it reliable!
		if(Input.touchCount >= 1 && allowTap)
		{
			// Any touch counts, wherever it lands; allowTap is cleared below so the skip runs once
			// for each opening.
			mScreenTapped = true;
			
			//Skip animation.
			skipMovingAnimation();
			allowTap = false;
		}
	}
	
	////////////////////////////////////
	
	//////////////Animations////////////

	/// <summary>
	/// Plaies the animation of invite friends.
	/// Contains container2 animation.
	/// </summary>
	void playAnimationOfInviteFriends()
	{
		// The fill runs from 0 to 1 over 2 s after a 1 s delay, about 3.4 s after OnEnable
		// counting the 0.4 s Invoke.
		iTween.ValueTo(mContainer2Fill.gameObject, iTween.Hash("delay",1,"from", 0, "to", 1f,"time",2,"onUpdate", "changeContainer2Fill","onupdatetarget",gameObject));
	}


	/// <summary>
	/// Changes the container2 fill.
	/// </summary>
	/// <param name="inValue">In value.</param>
	void changeContainer2Fill(float inValue)
	{
		mContainer2Fill.fillAmount = inValue;
		
		// A tap only sets a flag, so the fill tween is stopped at its next update and the fill is
		// pinned at full.
		if(mScreenTapped)
		{	
			iTween.Stop(gameObject);
			mContainer2Fill.fillAmount = 1f;
		}
	}

	/// <summary>
	/// Changes the background.
	/// </summary>
	void changeBackground()
	{
		string currentBackgroundSprite = CIUtilities.Instance().getBackgroundSpriteForSeason();
		if(!mBackground.spriteName.Equals(currentBackgroundSprite))
		{
			mBackground.spriteName = currentBackgroundSprite;
		}
	}
	
	/// <summary>
	/// Moves the sprites.
	/// Animates all the dev sprites and moves it towards empty dev sprites!
	/// </summary>
	void moveSprites()
	{
		for(int i =0; i<mEmptyDev.Length;i++)
		{
			// mDev and mEmptyDev are paired by index, so mDev must have at least as many entries
			// as mEmptyDev.
			iTween.MoveTo(mEmptyDev[i].gameObject,iTween.Hash("position",mDev[i].gameObject.transform.position,"time",2.0f));
		}
		CIUtilities.PlaySound(mClickSound);
		// The 1.2 s wait lets the 2 s move partly finish before the first device pulse starts.
		mDeviceAnimState = DeviceAnimStates.eAnimateOne;
		Invoke("animateDevice",1.2f);
	}
	
	/// <summary>
	/// Skips the moving animation.
	/// Called when screen is tapped while playing the animation!
	/// </summary>
	void skipMovingAnimation()
	{
		//First cancel invoking of animation for device!
		CancelInvoke("animateDevice");
		
		//Holds all tidily position together!
		mEnableLine.GetComponent<UISprite>().fillAmount 	= 1.0f;
		mContainer2Fill.fillAmount							= 1.0f;
		
		// Child index 2 of the button container is taken to be the close button; it is activated
		// and wired to closeAction here.
		mButtonContainer.transform.GetChild(2).gameObject.SetActive(true);
		mButtonContainer.transform.GetChild(2).GetComponent<BoxCollider>().enabled = true;
		mButtonContainer.transform.GetChild(2).GetComponent<UIButton>().enabled		= true;
		// EventDelegate.Add is called on every skip; for repeated openings NGUI's own duplicate
		// check decides whether closeAction is added more than once.
		EventDelegate.Add(mButtonContainer.transform.GetChild(2).GetComponent<UIButton>().onClick, new EventDelegate.Callback(closeAction));
		
		for(int i =0; i<mEmptyDev.Length;i++)
		{
			mDev[i].enabled					= true;
			mEmptyDev[i].transform.position = mDev[i].gameObject.transform.position;
			iTween.Stop(mDev[i].gameObject);
			iTween.Stop(mEmptyDev[i].gameObject);
		}
		
		iTween.Stop(mGameLogo.gameObject);
		iTween.Stop(mFbLogo.gameObject);
		iTween.Stop(mContainer2Fill.gameObject);

		CIGamePlayer.Instance().setAnimating(false);
	}
	
	/**********/
	
	/// <summary>
	/// Changes the fill value.
	/// Keeps track of the animation values.
	/// </summary>
	/// <param name="Value">Value.</param>
	void changeFillValue(float Value)
	{
		mEnableLine.GetComponent<UISprite>().fillAmount = Value;
	}
	
	

	/// <summary>
	/// Animates the device.
	/// 
	/// 4 states are there to animate device sprites.
	/// Each state causes some animation.
	/// </summary>
	void animateDevice()
	{
		// Every state except eMoveAll chains the next call through the PunchScale oncomplete;
		// eMoveAll ends the chain. mDeviceAnimState starts at eNone and moveSprites sets
		// eAnimateOne before the chain starts.
		switch(mDeviceAnimState)
		{
		//Animation For First Device!
		case DeviceAnimStates.eAnimateOne:
			{
				// mDev[1] is enabled one step early, and each step lights the next device while
				// the current one pulses; the line fill goes 0 → 0.25 → 0.5 → 0.75 → 1 across the
				// four steps.
				mDev[0].enabled = true;
				mDev[1].enabled = true;
				iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", 0.25f, "time", 1, "onUpdate", "changeFillValue"));
				iTween.PunchScale (mDev[0].gameObject, iTween.Hash ("x", 0.8, "y", 0.8, "delay", 0.2, "time", 1, "oncomplete", "animateDevice", "oncompletetarget", gameObject));
				CIUtilities.PlaySound(mClickSound);
				mDeviceAnimState = DeviceAnimStates.eAnimateTwo;
			}
			break;
			//Animation For Second Device!	
		case DeviceAnimStates.eAnimateTwo:
			{
				mDev[2].enabled = true;
				iTween.ValueTo (gameObject, iTween.Hash ("from", 0.25f, "to", 0.5f, "time", 1, "onUpdate", "changeFillValue"));
				iTween.PunchScale (mDev[1].gameObject, iTween.Hash ("x", 0.8, "y", 0.8, "delay", 0.2, "time", 1, "oncomplete", "animateDevice", "oncompletetarget", gameObject));
				CIUtilities.PlaySound(mClickSound);
				mDeviceAnimState = DeviceAnimStates.eAnimateThree;
				break;
			}
			//Animation For Third Device!	
		case DeviceAnimStates.eAnimateThree:
			{
				mDev[3].enabled = true;
				iTween.ValueTo (gameObject, iTween.Hash ("from", 0.5f, "to", 0.75f, "time", 1, "onUpdate", "changeFillValue"));
				iTween.PunchScale (mDev[2].gameObject, iTween.Hash ("x", 0.8, "y", 0.8, "delay", 0.2, "time", 1, "oncomplete", "animateDevice", "oncompletetarget", gameObject));
				CIUtilities.PlaySound(mClickSound);
				mDeviceAnimState = DeviceAnimStates.eAnimateFour;
				break;
			}
			//Animation For Fourth Device!
		case DeviceAnimStates.eAnimateFour:
			{
				// The state is moved to eMoveAll before the tween starts, so the oncomplete
				// callback reaches the FB icon step.
				mDeviceAnimState = DeviceAnimStates.eMoveAll;
				iTween.ValueTo (gameObject, iTween.Hash ("from", 0.75f, "to", 1.0f, "time", 1, "onUpdate", "changeFillValue"));
				CIUtilities.PlaySound(mClickSound);
				iTween.PunchScale (mDev[3].gameObject, iTween.Hash ("x", 0.8, "y", 0.8, "delay", 0.2, "time", 1, "oncomplete", "animateDevice", "oncompletetarget", gameObject));
				break;
			}
			//Animation For FB Icon!
		case DeviceAnimStates.eMoveAll:
			{
				mGameLogo.enabled = false;
				mFbLogo.enabled = true;
				iTween.PunchScale (mFbLogo.gameObject, iTween.Hash ("x", 0.6, "y", 0.6, "time", 2.5));
				CIUtilities.PlaySound(mClickSound);
				Invoke("animateWeather",1.5f);
				break;
			}
			
			default:
				//In this state no animation is there!
				break;
		}
		
		//Check if screen is tapped when animation carries out!
		if(mScreenTapped)
		{
			mEnableLine.GetComponent<UISprite>().fillAmount      = 1.0f;
			mButtonContainer.transform.GetChild(2).gameObject.SetActive(true);
			mDeviceAnimState = DeviceAnimStates.eNone;
			return;
		}
	}
	
	////////////Button Handlers//////////
	
	
	/// <summary>
	/// Logins to facebook action.
	/// </summary>
	public void loginToFacebookAction()
	{
		CIUtilities.PlaySound(mClickSound);

		DebugUtility.Log("CIMenuController: FB Login Successful");
		// The final false is handed to FacebookInterface.login unchanged; its meaning belongs to
		// that method.
		FacebookInterface.SharedInstance().login(delegate(object obj) {
			// The callback object is unboxed to int and then cast to the enum, so the plugin has
			// to pass a boxed int.
			FbLoginState loginState = (FbLoginState)((int)obj);
			if(loginState == FbLoginState.LoginSuccessfull)
			{
				Dictionary<string, string> eventDict = new Dictionary<string, string>();
				eventDict.Add("LOGIN", "Facebook");
				FacebookInterface.SharedInstance().LogEvent(FacebookEventType.kFbEventWithParameter, FacebookEvent.kFbLoggedIn, eventDict);

				mButtonContainer.SetActive(false);
				
				DebugUtility.Log("CIMenuController: FB Login Successful");
				
				mSyncContents.SetActive(true);
				
				mActivityIndicator.StartAnimating();
				// Profile sync runs only after a successful login, and the bonus or level map
				// follows only when the sync callback fires.
				FacebookInterface.SharedInstance().synProfileData(delegate (object resObj){
					mActivityIndicator.StopAnimating();
					mSyncContents.SetActive(false);
					firstTimeLogin();
				});
			}
			else 
			{
				// Any other failure state only logs, and the dialog stays open with its buttons
				// showing.
				if(loginState == FbLoginState.LoginFailedPermissionDenied)
				{
					showFbLoginPermissionFailedAlert();
				}
				else if(loginState == FbLoginState.LoginFailedNoNetwork)
				{
					showFbLoginFailedNoNetworkAlert();
				}
				DebugUtility.Log("CIMenuController: FB Login Failed");
			}
		}, false);
	}
	/// <summary>
	/// Shows the fb login failed alert.
	/// </summary>
	void showFbLoginPermissionFailedAlert()
	{
		AlertController cachedAlert = AlertController.SharedInstance();
		if(null != cachedAlert)
		{
			string fbErrorMessage	= CILocalizationManager.Instance().Get("fb_app_permission_denied");
			string headerMessage	= CILocalizationManager.Instance().Get("permission_denied");
			string okMessage		= CILocalizationManager.Instance().Get("ok");

			cachedAlert.Init(headerMessage,fbErrorMessage,null,null,okMessage,AlertCloseButtonStatus.kDisplayClose);
			cachedAlert.m_alertType = AlertType.kAlertTypeSimple;
			// The alert is shown from postShowFbBonus once the blurred background is ready; 1001
			// is passed through as given.
			CIScreenshotGrab.SharedInstance().addBlurBackground(postShowFbBonus, 1001);
		}
	}
	
	void showFbLoginFailedNoNetworkAlert()
	{
		AlertController cachedAlert = AlertController.SharedInstance();
		if(null != cachedAlert)
		{
			string fbErrorMessage 	= CILocalizationManager.Instance().Get("login_failed_no_network");
			string headerMessage	= CILocalizationManager.Instance().Get("login_failed");
			string okMessage		= CILocalizationManager.Instance().Get("ok");
			
			cachedAlert.Init(headerMessage,fbErrorMessage,null,null,okMessage,AlertCloseButtonStatus.kDisplayClose);
			cachedAlert.m_alertType = AlertType.kAlertTypeSimple;
			CIScreenshotGrab.SharedInstance().addBlurBackground(postShowFbBonus, 1001);
		}
	}

	/// <summary>
	/// Destroies the animation.
	/// </summary>
	void destroyAnimation()
	{
		gameObject.SetActive(false);
		
		//Means the fb sync has to load or not!
		//For second container nothing should load.
		if(PlayerPrefs.GetInt("fb_container",0)==2)
		{
			//Reset The indication to Original.
			PlayerPrefs.SetInt("fb_container",1);	

			//Load the game directly to level!
			//And no fb sync.
			CIResolutionSwitchController.SharedInstance().loadFBSyncAtlas(true);

			// The main UI camera must carry a CIGameScreen component, or this line throws.
			CIGameScreen gameScreenScript = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
			gameScreenScript.levelBegin();
		}
		else
		{
			CIGamePlayer.Instance().mGoToLevelMap = true;
			CIResolutionSwitchController.SharedInstance().loadFBSyncAtlas(true);
			EnableLevelMap();
		}
	}

	/// <summary>
	/// Enables the level map. It shows the appropriate sign for the level.
	/// </summary>
	void EnableLevelMap()
	{
		int NoOfLevelsCompleted = CIGameManager.Instance().getNumberOfLevelsCompleted();
		int from = System.Convert.ToInt32(mLevelMapController.mCurrentZodiacSignInfo["from"]);
		int to = System.Convert.ToInt32(mLevelMapController.mCurrentZodiacSignInfo["to"]);

		// This result is never read; the level map opens whatever it is.
		bool bZodiac = (NoOfLevelsCompleted >= (from - 1)) && (NoOfLevelsCompleted < to);

		// The level map is opened a frame later instead of inside the close-animation callback.
		Invoke("goToLevelMap",0.01f);
	}

	/// <summary>
	/// Goes to level map.
	/// </summary>
	void goToLevelMap()
	{
		mLevelMapController.showLevelMap(true,false,true);
	}

	#region Buttons Action
	
	/// <summary>
	/// Shows the level map.
	/// </summary>
	void showLevelMap()
	{
		CIUtilities.PlaySound(mClickSound);
		// When no level is completed the current level is kept; otherwise it jumps to the
		// completed count.
		CIGamePlayer.Instance().mCurrentLevel = CIGameManager.Instance().getNumberOfLevelsCompleted()<1?CIGamePlayer.Instance().mCurrentLevel:CIGameManager.Instance().getNumberOfLevelsCompleted();
		int currentLevel = CIGamePlayer.Instance().mCurrentLevel;
		PlayerPrefs.SetString("currentZodiacName", mLevelMapController.getZodiacNameFromLevel(currentLevel));
		CIGameManager.Instance().animateCloseDialog(mButtonContainer.transform.parent.gameObject, iTween.Hash("oncomplete", "destroyAnimation", "oncompletetarget", gameObject));
	}
	
	/// <summary>
	/// Closes the action.
	/// </summary>
	public void closeAction()
	{
		CIUtilities.PlaySound(mClickSound);
		
		int from		= System.Convert.ToInt32(mLevelMapController.mCurrentZodiacSignInfo["from"]);
		int to		= System.Convert.ToInt32(mLevelMapController.mCurrentZodiacSignInfo["to"]);
		// Keeps the current level inside the zodiac range [from, to); a level outside it is reset
		// to from.
		if((CIGamePlayer.Instance().mCurrentLevel < from) || (CIGamePlayer.Instance().mCurrentLevel >= to)) 
		{
			CIGamePlayer.Instance().mCurrentLevel = from;
		}
		CIGameManager.Instance().animateCloseDialog(gameObject, iTween.Hash("oncomplete", "destroyAnimation", "oncompletetarget", gameObject));
	}
	#endregion

	private void firstTimeLogin()
	{
		if(CIUtilities.isFbLoginOfferAvailable()){
			LogFacebookLoginEvent();
			// Flag and events are set before the bonus is granted, so getting through this point
			// again can grant again while the offer is still available.
			PlayerPrefs.SetInt("fbLogin", 1);
			fbBonus();
		}else{
			// for the user who is already watched the login bonus video goes to level map directly
			showLevelMap();
		}
	}
	
	void fbBonus(){

		List<object> bonusItemList = (List<object>)CIGameEngine.Instance().mGameSettings["fb_login_bonus"];
		// An empty list skips the bonus; an unknown non-bolt pack leaves the dialog open without
		// an alert.
		if(bonusItemList.Count > 0)
		{
			Dictionary<string, object> bonusItem = (Dictionary<string, object>)bonusItemList[0];
			string puIAP = bonusItem["pack_id"] as string;
			int puId = PowerupManager.SharedInstance().GetPowerupWithProductId(puIAP);
			if(puId != -1 || puIAP.Contains("bolts"))
			{
				//get number of lives
				int count = System.Convert.ToInt32(bonusItem["count"]);				
				
				//Alert to Bonus
				showFbBonus(puId, count);
				// LogLoginBonusEvent looks up a power-up name by id; for a bolts pack the id is
				// -1 and nothing is logged.
				if (puId != -1) LogLoginBonusEvent(puId);
				
			}
		}else{
			showLevelMap();
		}
	}

	private void showFbBonus(int id, int count)
	{
		List<object> bonusItemList = (List<object>)CIGameEngine.Instance().mGameSettings["fb_login_bonus"];
		Dictionary<string, object> bonusItem = (Dictionary<string, object>)bonusItemList[0];
		bool isBolt = false;
		string puIAP = bonusItem["pack_id"] as string;
		try
		{
			// "is_bolt_offer" is optional: if it is missing or cannot be converted the catch makes
			// it false, and a "bolts" pack id still forces true.
			isBolt = System.Convert.ToBoolean(bonusItem["is_bolt_offer"]);
		}
		catch {
			isBolt = false;
		}
		if(puIAP.Contains("bolts"))
		{
			isBolt = true;
		}
		
		string message 		= null;
		string header 		= CILocalizationManager.Instance().Get("login_bonus");				
		string continueStr	= CILocalizationManager.Instance().Get("continue");
		string puImage;
		string puNameLocKey = null;

		if(isBolt)
		{
			string bonusMessage	= CILocalizationManager.Instance().Get("fb_login_message");							
			message				= string.Format(bonusMessage,count,Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("Bolts"));

			puImage = "bolt";
			puNameLocKey = "Bolts_header";
			
			int fbBonusGFSignalCount = CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);
			// Bolts are credited straight to "cash_balance" in the progress store before the alert
			// is shown.
			CIGamePlayer.Instance().SetIntInProgress("cash_balance", fbBonusGFSignalCount + count);
			CIGamePlayer.Instance().mCreditFBBonus = true;
		
		}
		else
		{
			PowerupManager pu = PowerupManager.SharedInstance();	
			puNameLocKey = pu.GetPowerupValue(id, PowerupParam.kPowerupParamName) as string;
			
			puImage = (pu.GetPowerupValue(id, PowerupParam.kPowerupParamImage) as string) + "_normal";
			string bonusMessage	= CILocalizationManager.Instance().Get("fb_login_message");							
			message				= string.Format(bonusMessage,count, CILocalizationManager.Instance().Get(puNameLocKey));
			
			// The power-up is granted before the alert, so closing the alert does not undo it.
			pu.AddPowerup(id,count);
			CIGamePlayer.Instance().mCreditFBBonus = true;
		}
		
		AlertController cachedAlert = AlertController.SharedInstance();
		if(null != cachedAlert)
		{
			cachedAlert.InitAlertWithImage(header,message,puImage,CILocalizationManager.Instance().Get(puNameLocKey),showFbBonusComplete,null,continueStr,null,count, AlertCloseButtonStatus.kDisplayClose);
			cachedAlert.m_alertType = AlertType.kAlertTypeWithImage;
			CIScreenshotGrab.SharedInstance().addBlurBackground(postShowFbBonus, 1001);
		}
	}

	/// <summary>
	/// Gets the F.
	/// </summary>
	/// <returns>The B login bonus desc.</returns>
	private string getFBLoginBonusDesc()
	{
		string desc = string.Empty;
		List<object> bonusItemList = (List<object>)CIGameEngine.Instance().mGameSettings["fb_login_bonus"];
		// Returns an empty string when there is no bonus or the pack is unknown, leaving the {0}
		// slot of the bonus label blank.
		if(bonusItemList.Count > 0)
		{
			Dictionary<string, object> bonusItem = (Dictionary<string, object>)bonusItemList[0];
			string puIAP = bonusItem["pack_id"] as string;
			int puId = PowerupManager.SharedInstance().GetPowerupWithProductId(puIAP);
			if(puId != -1 || puIAP.Contains("bolts"))
			{
				//get number of lives
				int count = System.Convert.ToInt32(bonusItem["count"]);	
				if(puIAP.Contains("bolts"))
				{
					desc = count + " " + Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("Bolts");
				}else{
					PowerupManager pu = PowerupManager.SharedInstance();	
					string puNameLocKey = pu.GetPowerupValue(puId, PowerupParam.kPowerupParamName) as string;
					desc = count + " " + CILocalizationManager.Instance().Get(puNameLocKey);
				}
			}
		}
		return desc;
	}
	/// <summary>
	/// Posts the show fb bonus.
	/// </summary>
	void postShowFbBonus()
	{
		AlertController cachedAlert = AlertController.SharedInstance();
		// Invoked by the blur callback; it assumes the alert instance exists, since no null check
		// is made here.
		cachedAlert.Show();
	}

	void showFbBonusComplete(AlertCloseStatus closeStatus)
	{
		// Deferred by one tick so the alert can finish closing before the level map opens.
		Invoke("showLevelMap", 0.01f);
		DebugUtility.Log("BONUS COMPLETED");
	}

	private void LogLoginBonusEvent(int puId)
	{
		FlurryInterface flurryInterface = FlurryInterface.SharedInstance();
		int currentLevel = CIGamePlayer.Instance().mCurrentLevel;
		Dictionary<string, string> flurryDict = flurryInterface.FlurryDict;
		flurryDict.Clear();
		// "000" pads the level to three digits, so level 7 becomes "Level 007".
		string levelStr = "Level " + currentLevel.ToString("000");
		string puName =  PowerupManager.SharedInstance().GetPowerupValue(puId, PowerupParam.kPowerupParamName) as string;
		puName = puName.ToLower();
		flurryDict.Add(levelStr, puName);
		flurryInterface.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEFacebookLoginBonus, currentLevel, false);
	}

	public UISprite GetBackgroundSprite()
	{
		UISprite background = null;
		if(null != mBackground)
		{
			background = mBackground.GetComponent<UISprite>();
		}
		return background;
	}

	private void LogFacebookLoginEvent()
	{
		FlurryInterface flurryInterface = FlurryInterface.SharedInstance();
		Dictionary<string, string> flurryDict = flurryInterface.FlurryDict;
		flurryDict.Clear();
		int currentLevel = CIGamePlayer.Instance().mCurrentLevel;
		string levelStr = "Level " + currentLevel.ToString("000");
		if(PlayerPrefs.GetInt("fb_container",0)==2)
		{
			flurryDict.Add("Follower_Limit_Reached", levelStr);
		}
		else
		{
			flurryDict.Add("Facebook_Sync", levelStr);
		}
		flurryInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEFacebookLogin, false);
	}
}
