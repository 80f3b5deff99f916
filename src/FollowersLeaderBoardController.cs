/// <summary>
/// Manages a leaderboard of follower cells under mLeaderBoard. It sends follow and unfollow
/// requests to FollowersManager, then updates every cell's status against the player's follower
/// limit. A follow request takes one of three paths. The first follow ever, tracked by the
/// "FirstFollower" PlayerPrefs key, shows a benefits alert and still follows. Later follows go
/// through unless the total has already reached the limit; in that case the player sees either a
/// limit alert or the Facebook sync screen, depending on whether the session is valid. Each alert
/// is shown only after CIScreenshotGrab's blur callback fires, and centerOnIndex carries the chosen
/// cell index from the centering step to the check-box animation.
/// </summary>
public class FollowersLeaderBoardController : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject mLeaderBoard ;
	private int centerOnIndex = 1;

	// Singleton.
	private static FollowersLeaderBoardController instance ;

	/// <summary>
	/// Searches the scene on first use and caches the result; if no component is found, it stays
	/// null and the search repeats on the next call.
	/// </summary>
	public static FollowersLeaderBoardController Instance ( )
	{
		if ( instance == null )
		{
			instance = UnityEngine.Object.FindObjectOfType<FollowersLeaderBoardController>();
		}

		return instance;
	}

	public void followFid ( string inId, string name ) 
	{
		int followersLimit = Zalretra.GamePlayer.CIGamePlayer.Instance().getFollowersLimit();

		// The default of 1 makes a player with no stored key take the first-follow path; the key
		// is set to 0 afterwards, so this branch runs once and skips the limit check.
		int showFollowerBenefit = UnityEngine.PlayerPrefs.GetInt("FirstFollower", 1);
		if(showFollowerBenefit == 1)
		{
			this.showFollowersBenefits();

			FollowersManager followerManager = FollowersManager.SharedInstance();
			followerManager.followFid(inId, name);
			UnityEngine.PlayerPrefs.SetInt("FirstFollower", 0);

		}
		else if(FollowersManager.SharedInstance().getTotalNumberOfFollowers() >= followersLimit)
		{
			// Reached when the total is at or above the limit, for example limit 5 with 5
			// followers; nothing is followed here.
			this.showLimitReachedAlert();
		}
		else
		{
			FollowersManager followerManager = FollowersManager.SharedInstance();
			followerManager.followFid(inId, name);

		}

		// Runs on every path, including the limit case, so the cells match the current total.
		this.updateStatusOfAllCell();
	}

	/// <summary>
	/// Passed to the benefits alert as its delegate; alertStatus is not read, so the same steps run
	/// however the alert closes.
	/// </summary>
	private void animateFirstFollower(AlertCloseStatus alertStatus)
	{
		// -1 means no cell was found; the loop keeps the first child whose cell is in kFollow
		// state.
		this.centerOnIndex = -1;

		for (int index = 0; index < this.mLeaderBoard.transform.childCount; index++) {

			UnityEngine.GameObject cell = this.mLeaderBoard.transform.GetChild(index).gameObject ;
			FollowersCell followerStatus = cell.GetComponent<FollowersCell> ();

			if ( followerStatus != null )
			{
				FollowerCellStatus status = followerStatus.getFollowersCellStatus();

				if (status == FollowerCellStatus.kFollow)
				{
					this.centerOnIndex = index;
					break;
				}
			}
		}

		if ( this.centerOnIndex >= 0 )
		{
			// Removing the handler before adding it keeps a single subscription if this runs more
			// than once.
			this.mLeaderBoard.GetComponent<UICenterOnChild>().onFinished -= this.animateFollowerCheckBox;
			this.mLeaderBoard.GetComponent<UICenterOnChild>().onFinished += this.animateFollowerCheckBox;

			UnityEngine.GameObject cell = this.mLeaderBoard.transform.GetChild(this.centerOnIndex).gameObject ;
			FollowersCell followerStatus = cell.GetComponent<FollowersCell> ();
			followerStatus.setFirstFollowerCheckBoxForAnimation();

			this.mLeaderBoard.GetComponent<UICenterOnChild>().CenterOn(this.mLeaderBoard.transform.GetChild(this.centerOnIndex).transform);
		}
	}

	private void animateFollowerCheckBox()
	{
		// Depends on centerOnIndex still holding the index set before CenterOn started.
		UnityEngine.GameObject cell = this.mLeaderBoard.transform.GetChild(this.centerOnIndex).gameObject ;
		FollowersCell followerStatus = cell.GetComponent<FollowersCell> ();

		// Unsubscribes so that later centering does not replay the animation.
		this.mLeaderBoard.GetComponent<UICenterOnChild>().onFinished -= this.animateFollowerCheckBox;

		followerStatus.animateCheckBox();
	}

	private void updateStatusOfAllCell ( )
	{
		int followersLimit = Zalretra.GamePlayer.CIGamePlayer.Instance().getFollowersLimit();
		// Below the limit, cells marked kLimitReached go back to kFollow; at or above it, kFollow
		// cells become kLimitReached. Cells in other states are left alone.
		if(followersLimit > FollowersManager.SharedInstance().getTotalNumberOfFollowers())
		{
			for( int index = 0; index < this.mLeaderBoard.transform.childCount; index++ )
			{
				UnityEngine.GameObject cell = this.mLeaderBoard.transform.GetChild( index ).gameObject;

				FollowersCell followerStatus = cell.GetComponent<FollowersCell>() ;

				if ( followerStatus == null )
				{
					// Children without a FollowersCell are skipped.
					continue;
				}
				if(followerStatus.getFollowersCellStatus() == FollowerCellStatus.kLimitReached)
				{
					followerStatus.changeStatus(FollowerCellStatus.kFollow);
				}
			}
		}
		else
		{
			for( int index = 0; index < this.mLeaderBoard.transform.childCount; index++ )
			{
				UnityEngine.GameObject cell = this.mLeaderBoard.transform.GetChild( index ).gameObject;

				FollowersCell followerStatus = cell.GetComponent<FollowersCell>() ;

				if ( followerStatus == null )
				{
					continue;
				}
				if(followerStatus.getFollowersCellStatus() == FollowerCellStatus.kFollow)
				{
					followerStatus.changeStatus(FollowerCellStatus.kLimitReached);
				}	
			}
		}

		this.updateUI();
	}

	public void unFollowFid ( string inId )
	{
		FollowersManager followerManager = FollowersManager.SharedInstance();
		followerManager.unFollowFid(inId);

		this.updateStatusOfAllCell();
	}

	public void showLimitReachedAlert ( )
	{
		// A valid session leads to the max-limit alert; otherwise the Facebook sync screen is
		// shown.
		bool status = FacebookInterface.SharedInstance().isSessionValid();

		if ( status )
		{
			this.displayMaxLimitReached();
		}
		else
		{
			this.displayLoginToFbToFollow();
		}
	}

	System.Action mCallBack ;
	public UnityEngine.AudioClip mClickSound ;

	public void loginToFacebook ( System.Action callback = null )
	{
		// A null argument leaves any earlier callback in place.
		if ( null != callback )
		{
			this.mCallBack = callback ;
		}
	}

	public UnityEngine.GameObject mFBSynch ;

	private void displayLoginToFbToFollow ( )
	{
		Zalretra.ResolutionSwitchController.CIResolutionSwitchController.SharedInstance().loadFBSyncAtlas(false);
		CIScreenshotGrab.SharedInstance().addBlurBackground( new CIScreenshotGrab.ScreenCaptureDelegate(this.postFBLoginAction), 1001);
	}

	private void postFBLoginAction()
	{
		Zalretra.Utilities.CIUtilities.PlaySound( this.mClickSound );
		// Stores 2 under "fb_container" before hiding this object and activating mFBSynch.
		UnityEngine.PlayerPrefs.SetInt("fb_container", 2);
		this.gameObject.SetActive( false );
		this.mFBSynch.SetActive( true );
	}

	private void displayMaxLimitReached ( )
	{
		AlertController alertController = AlertController.SharedInstance();

		// With no AlertController, nothing is shown.
		if ( null != alertController)
		{
			string bodyText = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("follower_maxlimit_reached");
			string headerText = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("follower_maxlimit");
			string okButton = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("ok");
			alertController.Init( headerText, bodyText, null, null, okButton, AlertCloseButtonStatus.kDisplayClose );
			alertController.m_alertType =  AlertType.kAlertTypeSimple ;
			// The alert is configured first and shown by postDisplayLoginToFbToFollow once the
			// blur is ready.
			CIScreenshotGrab.SharedInstance().addBlurBackground(new CIScreenshotGrab.ScreenCaptureDelegate(this.postDisplayLoginToFbToFollow), 1001);
		}

	}

	private void showFollowersBenefits ( )
	{
		AlertController alertController = AlertController.SharedInstance();

		if ( null != alertController)
		{
			string bodyText = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("followers_Benefits");
			string headerText = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("followers_Benefits_header");
			string okButton = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("ok");
			alertController.InitAlertWithImage(headerText,bodyText, "addfriends_normal", string.Empty, new AlertDelegate(this.animateFirstFollower) , null, okButton, null, 0, AlertCloseButtonStatus.kDisplayClose );
			alertController.m_alertType =  AlertType.kAlertTypeFollower ;
			
			CIScreenshotGrab.SharedInstance().addBlurBackground(new CIScreenshotGrab.ScreenCaptureDelegate(this.postDisplayLoginToFbToFollow), 1001);
		}
	}


	private void displayLoginToFbToFollowCallBack ( AlertCloseStatus status ) 
	{
		// mCallBack runs only when the alert closes with OK and a callback was stored by
		// loginToFacebook.
		if ( status == AlertCloseStatus.kAlertCloseStatusOk )
		{
			if ( null != mCallBack )
			{
				this.mCallBack();
			}
		}
	}

	private void postDisplayLoginToFbToFollow ( )
	{
		AlertController alertController = AlertController.SharedInstance();
		alertController.Show();
	}

	public void updateUI ( )
	{
		for( int index = 0; index < this.mLeaderBoard.transform.childCount; index++ )
		{
			UnityEngine.GameObject cell = this.mLeaderBoard.transform.GetChild( index ).gameObject;

			FollowersCell followerStatus = cell.GetComponent<FollowersCell>() ;

			if ( followerStatus == null )
			{
				continue;
			}

			// The null check above is what protects updateIndividualUI, which fetches
			// FollowersCell again without checking it.
			this.updateIndividualUI( cell );
		}
	}

	private void updateIndividualUI( UnityEngine.GameObject g )
	{
		FollowersCell followerStatus = g.GetComponent<FollowersCell>();
		followerStatus.updateFollowerUI();
	}
}
