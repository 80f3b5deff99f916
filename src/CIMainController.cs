/*
 * Keeps one controller alive across scene loads and drives scene switching through a state machine
 * that advances once per frame. SwitchScene stores a target scene name and may first show a splash
 * or loading scene. Update then runs the handler for the current SceneState, which moves from
 * Reset through Preload, Load, Unload, Postload and Ready to Run. Run restarts the cycle whenever
 * currentSceneName and nextSceneName differ. The static mainController, set in Awake and cleared
 * in OnDestroy, is what the static entry points act on. The class also toggles music objects from
 * a stored preference, swaps background atlases, tries launch ads, logs device type once, and
 * saves progress on pause or quit.
 */
using UnityEngine;
using System.Collections.Generic;
using Zalretra.GamePlayer;
using Zalretra.LocalizationManager;
using Zalretra.GameManager;
using Zalretra.GameEngine;
using Zalretra.Utilities;

public class CIMainController : MonoBehaviour 
{	
	/// <summary>
	/// States of the scene switch cycle; each value is used as an index into updateDelegates, so
	/// the order here must match the handlers assigned in Awake.
	/// </summary>
	enum SceneState
	{
		Reset = 0,
		Preload,
		Load,
		Unload,
		Postload,
		Ready,
		Run,
		/// <summary>
		/// Not a real state: it sizes updateDelegates and bounds the clearing loop in OnDestroy.
		/// </summary>
		Count
	}
	
	/// <summary>
	/// Set by Awake and read by the static methods; while it is null, SwitchScene does nothing.
	/// </summary>
	private static CIMainController mainController = null;
	
	/// <summary>
	/// A switch is pending whenever this differs from nextSceneName; UpdateSceneRun watches for
	/// that, and Postload or the synchronous path in Preload makes the two names equal again.
	/// </summary>
	private string currentSceneName = null;
	private string nextSceneName = null;
	/// <summary>
	/// Kept across frames so UpdateSceneUnload starts the unload only once and then polls that same
	/// operation.
	/// </summary>
	private AsyncOperation resourceUnloadTask = null;
	/// <summary>
	/// Assigned only on the async path and never cleared, so loadingProgress reads the last load.
	/// </summary>
	private AsyncOperation sceneLoadTask = null;
	private SceneState sceneState = SceneState.Reset;
	private delegate void UpdateDelegate();
	/// <summary>
	/// One handler per SceneState, indexed by the enum's integer value, so Update dispatches with a
	/// single array lookup.
	/// </summary>
	private UpdateDelegate[] updateDelegates = null;
	/// <summary>
	/// OnEnable runs before Start on first activation, so this stays false then and keeps OnEnable
	/// from repeating the launch ad that Start already handles.
	/// </summary>
	private bool hasStarted = false;

	public GameObject mBackgroundMusic = null;
	public UIAtlas mBackgroundReferenceAtlas = null;
	public UIAtlas mAllBackgroundReferenceAtlas = null;
	public bool mSetOrientations = false;
	public GameObject mGameMusic = null;
	public GameObject mLevelMapMusic = null;
	public AudioClip mClickSound = null;

	/// <summary>
	/// Only records the request; the load itself happens on later frames once UpdateSceneRun sees
	/// the names differ. Asking for the scene that is already current does nothing. Until the
	/// launch image is loaded, the splash scene is shown regardless of showLoadingProgress; after
	/// that, the loading scene is shown only when showLoadingProgress is true.
	/// </summary>
	public static void SwitchScene(string nextSceneName, bool showLoadingProgress = true)
	{
		if (mainController != null)
		{
			if (mainController.currentSceneName != nextSceneName)
			{
				if (!CIGamePlayer.Instance().mIsLaunchImageLoaded)
				{
					Application.LoadLevel("CISplashScene");
				}
				else if (showLoadingProgress)
				{
					Application.LoadLevel("CILoadingScene");
				}
				
				mainController.nextSceneName = nextSceneName;
				// Going to the main menu stores the player's current level and refreshes the game
				// config.
				if (mainController.nextSceneName.Equals("CIMainMenu"))
				{
					PlayerPrefs.SetInt("lastPlayedLevel", CIGamePlayer.Instance().mCurrentLevel);
					mainController.updateConfig();
				}
			}
		}
	}

	public void enbaleAutoFlips(bool inVal)
	{
	}

	/// <summary>
	/// Returns the controller that Awake assigned; the creation branch only runs when
	/// mainController is null, before Awake or after OnDestroy.
	/// </summary>
	public static CIMainController Instance()
	{	
		if (mainController == null)
		{
			mainController = new CIMainController();
		}
		return mainController;
	}

	//------------------------------ Unity methods --------------------------------

	protected void Awake()
	{
		// don't delete this object across scene loads
		DontDestroyOnLoad(gameObject);

		// Must be assigned before the SwitchScene call below, which returns without effect while
		// mainController is null.
		mainController = this;
		
		// setup updating delegates
		this.updateDelegates = new UpdateDelegate[(int)SceneState.Count];
		// A state left without a handler would be skipped silently by the null check in Update and
		// stay stuck.
		this.updateDelegates[(int)SceneState.Reset] = this.UpdateSceneReset;
		this.updateDelegates[(int)SceneState.Preload] = this.UpdateScenePreload;
		this.updateDelegates[(int)SceneState.Load] = this.UpdateSceneLoad;
		this.updateDelegates[(int)SceneState.Unload] = this.UpdateSceneUnload;
		this.updateDelegates[(int)SceneState.Postload] = this.UpdateScenePostload;
		this.updateDelegates[(int)SceneState.Ready] = this.UpdateSceneReady;
		this.updateDelegates[(int)SceneState.Run] = this.UpdateSceneRun;

		// Only enable the background music if the player really wants it
		if (PlayerPrefs.GetInt("shouldPlayMusic", 1) > 0)
		{
			// The preference defaults to 1 when it has never been saved, so music is on for new
			// players; any positive value counts as on.
			mBackgroundMusic.SetActive(true);
		}

		// Initialize scene state to be 'switch scene'
		this.sceneState = SceneState.Reset;
		// currentSceneName is still null, so this always counts as a change; if the launch image
		// is not yet loaded, the splash scene is shown first.
		CIMainController.SwitchScene("CILoadingScene", false);
	}

	/// <summary>
	/// Returns null when no reference atlas is assigned.
	/// </summary>
	public UIAtlas getBackgroundAtlast()
	{
		UIAtlas tempAtlast = null;
		if (mBackgroundReferenceAtlas)
		{
            tempAtlast = mBackgroundReferenceAtlas.GetComponent<UIAtlas>();
		}

		return tempAtlast;
	}

	/// <summary>
	/// Loads the prefab only while the reference atlas has no replacement, so later calls return
	/// early. If the prefab is not found, replacement stays null and the next call tries again.
	/// Unused assets are unloaded only after a successful assignment.
	/// </summary>
	public void loadBackgroundAtlast()
	{
		if (mBackgroundReferenceAtlas.replacement == null)
		{
			GameObject gameObject = null;
			gameObject = Resources.Load("Background/weather_backgrounds", typeof(GameObject)) as GameObject;
			if (gameObject)
			{
                mBackgroundReferenceAtlas.replacement = gameObject.GetComponent<UIAtlas>();
				Resources.UnloadUnusedAssets();
			}			
		}
	}

	/// <summary>
	/// Same once-only load and retry rule as loadBackgroundAtlast, applied to the second reference
	/// atlas.
	/// </summary>
	public void loadAllBackgroundAtlast()
	{
		if (mAllBackgroundReferenceAtlas.replacement == null)
		{
			GameObject gameObject = null;
			gameObject = Resources.Load("Background/weather_backgrounds", typeof(GameObject)) as GameObject;
			if (gameObject)
			{
				mAllBackgroundReferenceAtlas.replacement = gameObject.GetComponent<UIAtlas>();
				Resources.UnloadUnusedAssets();
			}			
		}
	}

	public void addWeatherComponent()
	{
		// Add weather component
		mainController.gameObject.AddComponent("CIWeatherMachine");
	}

	/// <summary>
	/// Clears the handler table and the static reference, so Update stops dispatching and
	/// SwitchScene stops acting on this controller.
	/// </summary>
	protected void OnDestroy()
	{
		if (updateDelegates != null)
		{
			for (int i = 0;i < (int)SceneState.Count; ++i)
			{
				updateDelegates[i] = null;
			}
			updateDelegates = null;
		}
		
		if (mainController != null)
		{
			mainController = null;	
		}

	}

	/// <summary>
	/// Pairs with the subscription in OnEnable, so the handler is registered at most once across
	/// disable and enable cycles.
	/// </summary>
	protected void OnDisable()
	{
		// Unregister event
		PowerupManager.LifeCountReduced -= new PowerupManager.OnLifeCountReduced(this.OnLifeCountReduced);
	}

	protected void OnEnable()
	{
		// Register event
		PowerupManager.LifeCountReduced += new PowerupManager.OnLifeCountReduced(this.OnLifeCountReduced);	

		// Show add
		if (hasStarted && PlayerPrefs.GetInt("isFirstLaunch", 0) == 1)
		{
			if (CIAdManager.SharedInstance().canShowAdd(CIAdManager.GameAddLocation.eOnLaunch) && CIAdManager.SharedInstance().isAddAvailable())
			{
				CIAdManager.SharedInstance().showAdd(CIAdManager.GameAddLocation.eOnLaunch);
			}
			else
			{
				CIAdManager.SharedInstance().IncrementAddCount(CIAdManager.GameAddLocation.eOnLaunch);
			}
		}
	}

	protected void Start()
	{
		// Caps rendering at 30 frames per second for the whole app.
		Application.targetFrameRate = 30;
		hasStarted = true;

		// Show AddView if the app is played for the first time
		if (PlayerPrefs.GetInt("isFirstLaunch", 0) == 1)
		{
			if (CIAdManager.SharedInstance().canShowAdd(CIAdManager.GameAddLocation.eOnLaunch) && CIAdManager.SharedInstance().isAddAvailable())
			{
				CIAdManager.SharedInstance().showAdd(CIAdManager.GameAddLocation.eOnLaunch);
			}
			else
			{
				CIAdManager.SharedInstance().IncrementAddCount(CIAdManager.GameAddLocation.eOnLaunch);
			}
		}
		
		// updateCrashTime
		if (!CIGamePlayer.Instance().GetBoolInProgress("is_launched_more_than_once", false))
		{
			this.updateCrashTime();
			CIGamePlayer.Instance().SetStringInProgress("install_time", System.DateTime.Now.Ticks.ToString());
			CIGamePlayer.Instance().SetBoolInProgress("is_launched_more_than_once", true);
		}
		
		// A second install time kept in the analytics store, written only when empty, so players
		// who already had the flag above still get one.
		string installTime = CIGamePlayer.Instance().GetFlurryStringInProgress("install_time");
		if (string.IsNullOrEmpty(installTime))
		{
			string curYearMOnthDateHoursMinuteSeconds = System.DateTime.Now.Ticks.ToString();
			CIGamePlayer.Instance().SetFlurryStringInProgress("install_time", curYearMOnthDateHoursMinuteSeconds);
		}

		// Send device info
		string isDeviceInfoLogged = CIGamePlayer.Instance().GetFlurryStringInProgress("is_device_info_logged");
		// First branch: sends device type to both analytics interfaces and sets both flags. Second
		// branch: runs only for players with the old flag but not the new one, sends one event and
		// sets the new flag. Each player is therefore reported once per path.
		if (string.IsNullOrEmpty(isDeviceInfoLogged))
		{
			FlurryEvent eventType = FlurryEvent.kFETest;
			FacebookEvent fbEventType = FacebookEvent.kFbETest;
			string deviceKey = string.Empty;

			string deviceInfo = SystemInfo.deviceModel;
			// Any model string containing "iPad", in any letter case, counts as iPad; every other
			// model is reported as iPhone.
			int index = deviceInfo.IndexOf("iPad", System.StringComparison.OrdinalIgnoreCase);
			if (-1 == index)
			{
				//this is an iPhone
				eventType = FlurryEvent.kFEiPhonePlayer;
				fbEventType = FacebookEvent.kFbIPhonePlayers;
				deviceKey = "iPhone";
			}
			else
			{
				//this is an iPad
				eventType = FlurryEvent.kFEiPadPlayer;
				fbEventType = FacebookEvent.kFbIPadPlayers;
				deviceKey = "iPad";
			}
			
			// Send info to Flurry
			FlurryInterface flurryInterface = FlurryInterface.SharedInstance();
			Dictionary<string, string> dict = flurryInterface.FlurryDict;
			// The dictionary belongs to the interface, so it is cleared first; that way only this
			// device entry goes with the event.
			dict.Clear();
			dict.Add(deviceKey, deviceInfo);
			flurryInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter, eventType, false);
			
			// Send info to Facebook
			FacebookInterface fbInterface = FacebookInterface.SharedInstance();
			fbInterface.LogEvent(FacebookEventType.kFbEventWithParameter, fbEventType, dict);
			
			// Set flag as sent
			CIGamePlayer.Instance().SetFlurryStringInProgress("is_device_info_logged", "true");
			CIGamePlayer.Instance().SetFlurryStringInProgress("is_device_info_logged_new", "true");
		}
		else if (string.IsNullOrEmpty(CIGamePlayer.Instance().GetFlurryStringInProgress("is_device_info_logged_new")))
		{
			// Send info to Apsalar for old users (not the first time)
			string eventType = null;
			string deviceKey = string.Empty;
			string deviceInfo = SystemInfo.deviceModel;
			int index = deviceInfo.IndexOf("iPad", System.StringComparison.OrdinalIgnoreCase);
			if (-1 == index)
			{
				//this is an iPhone
				eventType = "iPhone Players";
				deviceKey = "iPhone";
			}
			else
			{
				//this is an iPad
				eventType = "iPad Players";
				deviceKey = "iPad";
			}
			
			Dictionary<string, object> eventArgs = new Dictionary<string, object>();
			eventArgs.Add(deviceKey, deviceInfo);
			
			Apsalar.SendEvent(eventArgs, eventType);

			// Set flag as sent
			CIGamePlayer.Instance().SetFlurryStringInProgress("is_device_info_logged_new", "true");
		}
	}
	
	/// <summary>
	/// Runs at most one handler per frame, so each state change takes effect on the next frame. The
	/// null checks keep this quiet after OnDestroy.
	/// </summary>
	protected void Update()
	{
		// dispatch to current state
		if (this.updateDelegates != null && this.updateDelegates[(int)this.sceneState] != null)
		{
			this.updateDelegates[(int)this.sceneState]();
		}
	}

	/// <summary>
	/// Forces a collection before loading, then moves to Preload on the next frame.
	/// </summary>
	private void UpdateSceneReset()
	{
		// collect garbage
		System.GC.Collect();

		// advance to next state
		this.sceneState = SceneState.Preload;
	}

	/// <summary>
	/// Async path: goes through Load, Unload, Postload and Ready. Sync path: sets currentSceneName
	/// right away and jumps to Run, skipping the resource unload and the second collection.
	/// </summary>
	private void UpdateScenePreload()
	{

		// if application has pro licence a seamless loading animation will be shown
		// otherwise, the new level is loaded synchronously
		if (Application.HasProLicense())
		{
			this.sceneLoadTask = Application.LoadLevelAsync(this.nextSceneName);
			this.sceneState = SceneState.Load;
		}
		else
		{
			Application.LoadLevel(this.nextSceneName);
			this.currentSceneName = this.nextSceneName;
			this.sceneState = SceneState.Run;
		}

		// The game is not animating at this point
		CIGamePlayer.Instance().setAnimating(false);
	}

	/// <summary>
	/// Uses upside-down portrait autorotation as the on/off flag, matching what
	/// setAutoScreenOrientaion(true) enables.
	/// </summary>
	public bool isEnbaledAutoFlip()
	{
		return Screen.autorotateToPortraitUpsideDown;
	}


	/// <summary>
	/// Landscape rotation is always turned off. false locks the screen to portrait; true allows
	/// rotation between portrait and upside-down portrait.
	/// </summary>
	public void setAutoScreenOrientaion(bool val)
	{
		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;
		
		if (val == false)
		{
			Screen.autorotateToPortraitUpsideDown = false;
			Screen.autorotateToPortrait = true;
			Screen.orientation = ScreenOrientation.Portrait;
		}
		else
		{
			Screen.autorotateToPortraitUpsideDown = true;
			Screen.autorotateToPortrait = true;
			Screen.orientation = ScreenOrientation.AutoRotation;
		}
	}

	/// <summary>
	/// Polls the async load each frame; isLoading reports true only during this state.
	/// </summary>
	private void UpdateSceneLoad()
	{

		if (this.sceneLoadTask.isDone == true)
		{
			this.sceneState = SceneState.Unload;
		}
	}

	/// <summary>
	/// The first frame starts the unload and later frames wait for it. The field is reset to null
	/// so the next switch starts a new unload.
	/// </summary>
	private void UpdateSceneUnload()
	{
		if (this.resourceUnloadTask == null)
		{
			this.resourceUnloadTask = Resources.UnloadUnusedAssets();
		}
		else
		{
			if (this.resourceUnloadTask.isDone == true)
			{
				this.resourceUnloadTask = null;
				this.sceneState = SceneState.Postload;
			}
		}
	}

	private void UpdateScenePostload()
	{
		// make currentLevelName the new current level
		this.currentSceneName = this.nextSceneName;
		this.sceneState = SceneState.Ready;
	}

	private void UpdateSceneReady()
	{
		// garbage collect before showing the next level
		System.GC.Collect();
		this.sceneState = SceneState.Run;
	}

	/// <summary>
	/// A SwitchScene call made while in Run changes nextSceneName, and the next frame restarts the
	/// cycle from Reset.
	/// </summary>
	private void UpdateSceneRun()
	{
		// check if we should switch scene
		if (this.currentSceneName != this.nextSceneName)
		{
			this.sceneState = SceneState.Reset;
		}
	}

	/// <summary>
	/// Flips the stored preference and the background music object together, then saves so the
	/// choice is kept even without a clean quit.
	/// </summary>
	public void musicAction()
	{	
		if (PlayerPrefs.GetInt("shouldPlayMusic", 1) > 0)
		{
			PlayerPrefs.SetInt("shouldPlayMusic", 0);

			// Stop background music
			mBackgroundMusic.SetActive(false);
		}
		else
		{
			PlayerPrefs.SetInt("shouldPlayMusic", 1);

			// Play back background music
			mBackgroundMusic.SetActive(true);
		}
		
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Plays only when isPlay is true and music is enabled; any other case stops game music. The
	/// activeSelf checks skip objects already in the wanted state.
	/// </summary>
	public void playGameMusic(bool isPlay = true)
	{
		if (isPlay && PlayerPrefs.GetInt("shouldPlayMusic", 1) > 0)
		{
			// Play back background music
			if (!mGameMusic.activeSelf)
			{
				mGameMusic.SetActive(true);
			}
		}
		else
		{
			if (mGameMusic.activeSelf)
			{
				mGameMusic.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Same rule as playGameMusic, applied to the level map music object.
	/// </summary>
	public void levelMapMusic(bool isPlay = true)
	{
		if (isPlay && PlayerPrefs.GetInt("shouldPlayMusic", 1) > 0)
		{
			// Play back background music
			if (!mLevelMapMusic.activeSelf)
			{
				mLevelMapMusic.SetActive(true);
			}
		}
		else
		{
			if (mLevelMapMusic.activeSelf)
			{
				mLevelMapMusic.SetActive(false);
			}
		}
	}

	public void playClickSound()
	{
		CIUtilities.PlaySound(mClickSound);
	}

	public void preScreenAnimation()
	{
		CIGamePlayer.Instance().setAnimating(true);
	}

	public void postScreenAnimation()
	{
		CIGamePlayer.Instance().setAnimating(false);
	}

	/// <summary>
	/// Called only from SwitchScene when the target is the main menu.
	/// </summary>
	private void updateConfig()
	{
		GameConfigManager.SharedInstance().UpdateGameConfigIfRequired();
	}

	/// <summary>
	/// Opens the store page only when the alert was closed with OK.
	/// </summary>
	private void alertClicked(AlertCloseStatus inState)
	{
		if (inState == AlertCloseStatus.kAlertCloseStatusOk)
		{
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.ZaldaLia.zalretra");
		}
	}

	/// <summary>
	/// On success, reads the game_config entry. If it contains force_upgrade, an upgrade alert is
	/// shown and the config is not applied; otherwise the config is passed to the game engine and
	/// written to file. Responses without success status are ignored.
	/// </summary>
	private void GameConfigDownloadHandler(ServerResponse data)
	{
		Dictionary<string, object> dictValue = data.m_data as Dictionary<string, object>;
		if (data.m_status == eResponseStatus.Success)
		{
			dictValue =	(Dictionary<string, object>)dictValue["game_config"];
			if (dictValue.ContainsKey("force_upgrade"))
			{
				AlertController alert = AlertController.SharedInstance();
				if (alert)
				{
					string message = CILocalizationManager.Instance().Get("new_update");
					string buttonYes = CILocalizationManager.Instance().Get("download_play");
					string buttonNo = CILocalizationManager.Instance().Get("download");
					alert.Init(message, buttonYes, new AlertDelegate(this.alertClicked), null, buttonNo);
					alert.m_alertType = AlertType.kAlertTypeSimple;
					alert.Show();
				}
			}
			else
			{
				CIGameEngine.Instance().updateConfig(dictValue);
				CIGameEngine.Instance().writeToFile();
			}
		}
	}

	/// <summary>
	/// Stores today's date as the offer-shown marker, then saves player progress and followers.
	/// </summary>
	private void OnApplicationQuit()
	{
		// Set the finished today offer flag
		PlayerPrefs.SetString("OfferAlreadyDisplayed", System.DateTime.Now.Date.ToString());
		
		// Save progress to file
		CIGamePlayer.Instance().saveProgress();
		
		// Save followers details to file
		FollowersManager.SharedInstance().saveFollowersDetailsToFile();
	}

	/// <summary>
	/// On pause: logs a completed session, stores the close time unless a retention offer is
	/// active, and saves the same data as on quit plus the current level. On resume: tries the
	/// launch ad unless a level complete or failure panel is showing.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			// FB session tracking
			FacebookInterface fbInterface = FacebookInterface.SharedInstance();
			fbInterface.LogEvent(FacebookEventType.kFbEventSimple, FacebookEvent.kFbCompletedSessions);

			if (!BoosterOfferIAPDialog.SharedInstance().isRetentionOffer())
			{
				CIGamePlayer.Instance().SetStringInProgress("game_close_time", System.DateTime.Now.Ticks.ToString());
			}

			// Set the finished today offer flag
			PlayerPrefs.SetString("OfferAlreadyDisplayed", System.DateTime.Now.Date.ToString());
			
			// Save progress to file
			CIGamePlayer.Instance().saveProgress();

			PlayerPrefs.SetInt("lastPlayedLevel", CIGamePlayer.Instance().mCurrentLevel);

			// Save followers details to file
			FollowersManager.SharedInstance().saveFollowersDetailsToFile();
		}
		else
		{
			if (!isLevelCompleteLevelFailPanelEnabled())
			{
				if (CIAdManager.SharedInstance().canShowAdd(CIAdManager.GameAddLocation.eOnLaunch) && CIAdManager.SharedInstance().isAddAvailable())
				{
					CIAdManager.SharedInstance().showAdd(CIAdManager.GameAddLocation.eOnLaunch);
				}
				else
				{
					CIAdManager.SharedInstance().IncrementAddCount(CIAdManager.GameAddLocation.eOnLaunch);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns true when the object tagged levelComplete is active; otherwise checks the one tagged
	/// levelFailure. If neither is found, returns false.
	/// </summary>
	private bool isLevelCompleteLevelFailPanelEnabled()
	{
		bool inVal = false;
		GameObject ofp = GameObject.FindGameObjectWithTag("levelComplete");
		if (ofp != null)
		{
			inVal = ofp.activeSelf;
		}
		
		if (!inVal)
		{
			ofp = GameObject.FindGameObjectWithTag("levelFailure");
			if (ofp != null)
			{
				inVal = ofp.activeSelf;
			}
		}

		return inVal;
	}

	private void showChartBoostAds()
	{
		if (CIGameManager.Instance().canShowChartBoostAds())
		{
			CBInterface chartBoost = CBInterface.SharedInstance();
			if (null != chartBoost)
			{
				chartBoost.ShowInterstitial(null);
			}
		}
	}

	public bool isLoading()
	{
		return this.sceneState == SceneState.Load;
	}

	/// <summary>
	/// Returns 1 when no async load has run or the last one has finished; otherwise returns the
	/// operation's progress.
	/// </summary>
	public float loadingProgress()
	{
		float progress = 1.0f;
		if (this.sceneLoadTask != null)
		{
			if (this.sceneLoadTask.isDone != true)
			{
				progress = this.sceneLoadTask.progress;
			}
		}
		return progress;
	}

	// Event handler
	private void OnLifeCountReduced()
	{
		this.updateCrashTime();
	}
	
	private void updateCrashTime()
	{
		// crash_time is updated only when the powerup value read here converts to the integer 5;
		// any other value leaves it unchanged.
		if ((int)System.Convert.ToDecimal(PowerupManager.SharedInstance().GetPowerupValue(PowerupType.kPowerupTypeSaveMe, 4, PowerupParam.kPowerupParamValue)) == 5)
		{
			CIGamePlayer.Instance().SetStringInProgress("crash_time", System.DateTime.Now.Ticks.ToString());
		}
	}
}
