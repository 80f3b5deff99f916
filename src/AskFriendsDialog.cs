/*
 * Shows a dialog that lists friends to ask for a social item, such as lives or paywall help.
 * shouldShowInviteFriendsDialogue fills m_friendsList from followers and from installed Facebook
 * friends. Show then activates the object, OnEnable builds one AskFriendCell per entry, and the
 * rows fade in one after another. Grid child i and m_friendsList[i] must stay aligned, because
 * checked rows become request items by index. SendAction posts the checked rows to the server and
 * fades a feedback label; on success it removes the sent rows and closes the dialog when none
 * remain.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Zalretra.Utilities;
using Zalretra.GameManager;
using Zalretra.GamePlayer;
using Zalretra.LocalizationManager;

public class AskFriendsDialog : MonoBehaviour
{
	/// <summary>
	/// eFetching and eUnKnown have no display branch, so passing them to
	/// ServerFeedbackDisplayAction changes nothing.
	/// </summary>
	private enum ServerFeebackState: int
	{
		eFetching = 0,
		eSending,
		eSuccessFul,
		eFailed,
		eUnKnown,
	}
	public AudioClip m_clickSound;
	public AudioClip mSendSuccessSound;
	public AudioClip mSendFailedSound;
	public UISprite m_background;
	public UIToggle m_checkAll;
	public UIGrid m_scrollviewGrid;
	public UIScrollView m_scrollview;
	public GameObject m_sendButtonObject;
	public ActivityIndicator m_activityIndicator;
	public UILabel m_headerLabel;

	/// <summary>
	/// Set by shouldShowInviteFriendsDialogue. It chooses the header text and is sent as the type
	/// of every request item.
	/// </summary>
	private SocialItemType m_socialItemType;
	/// <summary>
	/// Index-aligned with the grid children. RefreshGrid removes entries at the same indices as the
	/// rows it destroys.
	/// </summary>
	private List<object> m_friendsList;
	/// <summary>
	/// Maps a Facebook id to a List&lt;object&gt; of cells waiting for that picture, so one
	/// download can fill several rows.
	/// </summary>
	private Dictionary<string, object> m_fbProilePicHolders;
	/// <summary>
	/// True while a server request is in flight. It blocks a second send and Close until the
	/// response arrives.
	/// </summary>
	private bool m_isUpdatingItem;
	
	public UILabel mFeedBackLabel;

	void Awake()
	{
		m_fbProilePicHolders = new Dictionary<string, object>();
	}
	
	/// <summary>
	/// Subscriptions made here are undone in OnDisable, so each enable/disable pair leaves one
	/// handler per event. The controls start hidden and disabled. Calling the check handler with
	/// false turns check-all off and syncs Send with the checked rows before the list is built.
	/// </summary>
	void OnEnable()
	{
		mFeedBackLabel.gameObject.SetActive(false);
		m_isUpdatingItem = false;
		
		FBProfilePicTextureCache.OnFBProfilePicDownloded += FBProfilePicDownlodHandler;
		AskFriendCell.AskFriendCellCheckStateChange += OnAskFriendCellCheckStateChanged;
		
		m_checkAll.gameObject.SetActive(false);
		
		m_sendButtonObject.SetActive(false);
		m_sendButtonObject.GetComponent<UIButton>().enabled = false;
		m_sendButtonObject.GetComponent<UIButton>().isEnabled = false;
		m_sendButtonObject.GetComponent<UIButton>().state = UIButtonColor.State.Disabled;
		
		OnAskFriendCellCheckStateChanged (false );
		
		m_activityIndicator.StartAnimating();
		UpdateFriendsScrollView();
	}
	
	/// <summary>
	/// Returns the entries of m_friendsList, not of inList, whose id matches no "from" value in
	/// inList. For example, friends A and B with inList holding {from: B} yields [A]. A null or
	/// empty inList keeps every friend. Each inList entry must be a dictionary with a "from" key,
	/// or the lookup throws.
	/// </summary>
	List<object> getValidPaywallFriends(List<object>inList)
	{
		List<object> validFriendList = new List<object>();
		bool tobeAdded = false;
		for (int i=0; i<m_friendsList.Count; i++) {
			tobeAdded = false;
			FacebookUser friend = m_friendsList[i] as FacebookUser;
			string friendId = friend.m_id;
			if (inList==null || inList.Count == 0) {
				tobeAdded = false;
			} else {
				for (int j=0;j<inList.Count;j++) {
					Dictionary<string, object> eachDict= inList[j] as Dictionary<string, object> ;
					string inListFriendId = eachDict["from"] as string ;
					if (inListFriendId == friendId) {
						tobeAdded = true;
						break;
					}
				}
			}
			if (!tobeAdded) {
				validFriendList.Add(m_friendsList[i]);
			}
		}
		
		return validFriendList;
	}
	
	/// <summary>
	/// Clears the grid and rebuilds m_friendsList, so it must run before the dialog is enabled.
	/// Followers are gathered and filtered first; installed friends are then appended in the
	/// callback and the whole list is filtered again. True means there is nobody to ask. The
	/// callback's verdict reaches the return value only if the callback runs before the method
	/// returns. Otherwise the result is false when followers exist and true when there are none.
	/// </summary>
	public bool shouldShowInviteFriendsDialogue(SocialItemType itemType,List<object>inExistingList = null)
	{
		bool retVal = true;
		if (m_friendsList != null) {
			m_friendsList.Clear ();
		}
		m_socialItemType = itemType;
		ClearScrollView ();
				
		if (FollowersManager.SharedInstance ().getTotalNumberOfFollowers () > 0) {
			if (m_friendsList != null) {	
				m_friendsList.Clear ();
			} else {
				m_friendsList = new List<object> ();
			}

			FacebookUser[] followers = FollowersManager.SharedInstance ().getFollowersAsFacebookUserObject ();
			foreach (var item in followers) {
				m_friendsList.Add (item);
			}
		
			// The paywall exclusion runs only on a non-null result and only when an exclusion list
			// was passed.
			m_friendsList = SocialItemManager.SharedInstance().GetValidFriends(m_friendsList, m_socialItemType);
			if(m_friendsList != null && inExistingList != null)
			{
					m_friendsList = getValidPaywallFriends(inExistingList);
			}
		retVal = false;	
		}
		FacebookInterface.SharedInstance().GetInstalledFriends((object response)=>
		{
			if(response != null)
			{
				Dictionary<string, object> inviteFriendResponse = response as Dictionary<string, object>;
				FacebookUser[] validFriendsList = inviteFriendResponse["AllFriends"] as FacebookUser[];
				// The list is created only when there are friends to add. With zero installed
				// friends and no followers it stays null, and the loop does nothing.
				if(validFriendsList.Length>0 && m_friendsList == null)
				{
					m_friendsList = new List<object>();
				}
				for(int i=0;i<validFriendsList.Length; i++)
				{
					FacebookUser validFriend = validFriendsList[i];
					// Skips friends whose first name contains a hyphen or whose id is empty.
					if(!validFriend.m_firstName.Contains("-") && (validFriend.m_id != string.Empty))
					{
						m_friendsList.Add(validFriend);
					}
				}
				if (m_friendsList != null && m_friendsList.Count > 0) {
					DebugUtility.Log("AskFriends: requesting player progress from server");
					m_friendsList = SocialItemManager.SharedInstance().GetValidFriends(m_friendsList, m_socialItemType);
					if(m_friendsList != null && inExistingList != null)
					{
						m_friendsList = getValidPaywallFriends(inExistingList);
					}
				}
			}
			if(m_friendsList == null || m_friendsList.Count == 0)
			{
				retVal = true;
			}
			else
			{
				retVal = false;
			}
		});
		return retVal;
	}
	
	void OnDisable()
	{
		m_fbProilePicHolders.Clear();
		
		FBProfilePicTextureCache.OnFBProfilePicDownloded -= FBProfilePicDownlodHandler;
		AskFriendCell.AskFriendCellCheckStateChange -= OnAskFriendCellCheckStateChanged;
	}
	
	void OnDestroy()
	{
		m_friendsList = null;
		m_fbProilePicHolders = null;	
	}
	
	#region
	/// <summary>
	/// Background and header are set before SetActive, because activation runs OnEnable, which
	/// builds the rows from m_friendsList. Any exception in these steps is logged and swallowed.
	/// </summary>
	public void Show()
	{
		try
		{
		UpdateBackground();
		UpdateHeader();
		gameObject.GetComponent<UIWidget>().alpha = 1;
		gameObject.SetActive(true);
		AnimateShow();
		}
		catch
		{
		DebugUtility.Log("Something Went wrong here");
		}
	}
	
	/// <summary>
	/// Ignored while a request is in flight, so the dialog stays open until the server answers.
	/// </summary>
	public void Close()
	{
		if(m_isUpdatingItem)
		{
			return;
		}
		CIMainController.Instance().playClickSound();
		
		AnimateDestroy ();
	}
	
	/// <summary>
	/// Applies the check-all value to every row. Send is enabled exactly when check-all is on.
	/// </summary>
	public void OnCheckAllToggle()
	{
		CIMainController.Instance().playClickSound();
		
		CheckAllAskFriendCells(m_checkAll.value);
		
		m_sendButtonObject.GetComponent<UIButton>().enabled = m_checkAll.value;
		m_sendButtonObject.GetComponent<UIButton>().isEnabled = m_checkAll.value;
		m_sendButtonObject.GetComponent<UIButton>().state = m_checkAll.value ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled;
	}
	
	/// <summary>
	/// Does nothing while the player is animating, which includes the feedback fade that
	/// ServerFeedbackDisplayAction starts. The sending label is shown before the in-flight check,
	/// so a repeat tap during a request only refreshes the label. The callback restores the flag,
	/// the indicator and the button on every outcome.
	/// </summary>
	public void SendAction()
	{
		if(!Zalretra.GamePlayer.CIGamePlayer.Instance().isAnimating())
		{
			CIMainController.Instance().playClickSound();
			ServerFeedbackDisplayAction(ServerFeebackState.eSending);

			if (!m_isUpdatingItem)
			{
				m_isUpdatingItem = true;
				
				m_activityIndicator.StartAnimating();
				
				UIButton sendButton = m_sendButtonObject.GetComponent<UIButton>();
				if (null != sendButton)
				{
					sendButton.enabled = false;
				}
				
				// Built before the request is sent, so the success branch records the same rows
				// that were sent.
				List<object> requestList = GetRequestItemList();
				
				ServerInterface.SharedInstance().RequestSocialItem(requestList, (ServerResponse response) => {
					
					DebugUtility.Log("Finished item request!!");
					if (response.m_status == eResponseStatus.Success)
					{
						ServerFeedbackDisplayAction(ServerFeebackState.eSuccessFul);
						
						SocialItemManager.SharedInstance().UpdateFriendsList(requestList, m_socialItemType);
						if (m_socialItemType == SocialItemType.kSocialItemTypeLives)
						{
							LogRequestSentFlurryEvent();
						}
					}
					else if (response.m_status == eResponseStatus.FailedToConnect)
					{
						showUnableToConnectAlert();
					}
					else
					{
						ServerFeedbackDisplayAction(ServerFeebackState.eFailed);	
					}
					m_isUpdatingItem = false;
					
					m_activityIndicator.StopAnimating();
					if (null != sendButton)
					{
						sendButton.enabled = true;
					}
					
				}, false);
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Success and failure both mark the player as animating and fade the label's alpha from 1 to 0
	/// over one second. iTween calls changeAlphaOfFeedBackLabel on each update and
	/// resetFeedbackLabel at the end, by name on this object, so renaming those methods breaks the
	/// fade. On success, the sent rows are removed before the fade starts.
	/// </summary>
	private void ServerFeedbackDisplayAction(ServerFeebackState state)
	{
		Hashtable args = new Hashtable();
		switch(state)
		{
		case ServerFeebackState.eSending:
		{
			mFeedBackLabel.gameObject.SetActive(true);
			mFeedBackLabel.text = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("ask_friend_sending");
			break;
		}
		case ServerFeebackState.eSuccessFul:
		{
			Zalretra.Utilities.CIUtilities.PlaySound(mSendSuccessSound);
			mFeedBackLabel.gameObject.SetActive(true);
			mFeedBackLabel.text = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("ask_friend_success");
			RefreshGrid();
			Zalretra.GamePlayer.CIGamePlayer.Instance().setAnimating(true);
			args["from"] = 1f;
			args["to"] = 0f;
			args["time"] = 1f;
			args["onUpdate"] = "changeAlphaOfFeedBackLabel";
			args["onUpdateTarget"] = gameObject;
			args["oncomplete"] = "resetFeedbackLabel";
			args["oncompletetarget"] = gameObject;
			iTween.ValueTo(gameObject, args);
			break;
		}
		case ServerFeebackState.eFailed:
		{
			Zalretra.Utilities.CIUtilities.PlaySound(mSendFailedSound);
			mFeedBackLabel.gameObject.SetActive(true);
			mFeedBackLabel.text = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("ask_friend_failed");
			Zalretra.GamePlayer.CIGamePlayer.Instance().setAnimating(true);
			args["from"] = 1f;
			args["to"] = 0f;
			args["time"] = 1f;
			args["onUpdate"] = "changeAlphaOfFeedBackLabel";
			args["onUpdateTarget"] = gameObject;
			args["oncomplete"] = "resetFeedbackLabel";
			args["oncompletetarget"] = gameObject;
			iTween.ValueTo(gameObject, args);
			break;
		}
		default:
		{
			break;
		}
		}
		
	}
	/// <summary>
	/// Walks the children from last to first, so removing index i from m_friendsList does not shift
	/// the indices still to be visited. DestroyImmediate changes the child count at once, which
	/// keeps the grid and the list aligned. Every child must carry an AskFriendCell.
	/// </summary>
	private void RefreshGrid()
	{
		Transform gridElementContainer = m_scrollviewGrid.transform;
		for(int i=gridElementContainer.childCount-1; i>=0;i--)
		{
			var child = gridElementContainer.GetChild(i);
			AskFriendCell cell = child.gameObject.GetComponent<AskFriendCell>();
			if(cell.GetCheckBoxState())
			{
				DestroyImmediate(child.gameObject);
				if (m_friendsList != null && i < m_friendsList.Count)
				{
					m_friendsList.RemoveAt(i);
				}
			}
		}
		m_scrollviewGrid.Reposition();
	}
	private void changeAlphaOfFeedBackLabel(float value)
	{
		mFeedBackLabel.alpha = value;
	}
	/// <summary>
	/// Runs when the feedback fade ends. It releases the animating lock that blocks SendAction,
	/// updates the controls for the remaining rows, and restores the label for its next use.
	/// </summary>
	private void resetFeedbackLabel()
	{
		Zalretra.GamePlayer.CIGamePlayer.Instance().setAnimating(false);
		postRefreshGridAction();
		mFeedBackLabel.gameObject.SetActive(false);
		mFeedBackLabel.alpha = 1;
	}
	
	/// <summary>
	/// Check-all is shown only when more than one row remains. Send is enabled only if some
	/// remaining row is checked. An empty grid closes the dialog, for example after every row was
	/// sent.
	/// </summary>
	private void postRefreshGridAction()
	{
		Transform gridElement = m_scrollviewGrid.transform;
		m_scrollviewGrid.Reposition ();
		if (gridElement.childCount > 1) {
			m_checkAll.gameObject.SetActive (true);
		} else {
			m_checkAll.gameObject.SetActive (false);
		}
		List<object> requestList = GetRequestItemList();
		if(requestList == null || requestList.Count <= 0)
		{
			m_sendButtonObject.GetComponent<UIButton>().enabled = false;
			m_sendButtonObject.GetComponent<UIButton>().isEnabled = false;
			m_sendButtonObject.GetComponent<UIButton>().state = UIButtonColor.State.Disabled;
		}
		else
		{
			m_sendButtonObject.GetComponent<UIButton>().enabled = true;
			m_sendButtonObject.GetComponent<UIButton>().isEnabled = true;
			m_sendButtonObject.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
		}
		if (gridElement.childCount == 0) {
			AnimateDestroy ();
		}
	}
	
	/// <summary>
	/// Runs after the show animation. With more than three rows, check-all is turned on and every
	/// row is checked. With three or fewer, check-all keeps its current value, which OnEnable
	/// leaves false, so the rows start unchecked.
	/// </summary>
	private void selectAllByDefault()
	{	
		if (m_scrollviewGrid.transform.childCount > 3) {
			m_checkAll.value = true;
		}
		CheckAllAskFriendCells(m_checkAll.value);			
		m_sendButtonObject.GetComponent<UIButton>().enabled = m_checkAll.value;
		m_sendButtonObject.GetComponent<UIButton>().isEnabled = m_checkAll.value;
		m_sendButtonObject.GetComponent<UIButton>().state = m_checkAll.value ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled;
	}
	
	/// <summary>
	/// Shows the connection error only when an AlertController exists. The alert appears after the
	/// blurred background is ready, through postShowUnableToConnectAlert.
	/// </summary>
	private void showUnableToConnectAlert()
	{
		AlertController alertController = AlertController.SharedInstance();
		if(alertController)
		{
			string header = CILocalizationManager.Instance().Get ("connect_error_header");
			string description = CILocalizationManager.Instance().Get ("connect_error_desc");
			string okButton = CILocalizationManager.Instance().Get ("ok");
			alertController.Init (header, description, null, null, okButton,AlertCloseButtonStatus.kDisplayClose);
			CIScreenshotGrab.SharedInstance().addBlurBackground (postShowUnableToConnectAlert, 1001);
		}

	}
	
	void postShowUnableToConnectAlert()
	{
		AlertController alertController = AlertController.SharedInstance();
		alertController.m_alertType = AlertType.kAlertTypeSimple;
		alertController.Show ();
	}

	/// <summary>
	/// Each child is detached before Destroy, because Destroy only takes effect at the end of the
	/// frame. Without detaching, childCount would never drop and the loop would not end.
	/// </summary>
	private void ClearScrollView()
	{
		Transform gridElement = m_scrollviewGrid.transform;

		while (gridElement.childCount > 0)
		{
			Transform child = gridElement.GetChild(0);
			DebugUtility.Log(child.gameObject.name);
			child.parent = null;
			Destroy(child.gameObject);
		}
	}

	private void CheckAllAskFriendCells(bool isChecked)
	{
		Transform gridElement = m_scrollviewGrid.transform;
		for (int i = 0; i < gridElement.childCount; i++)
		{
			Transform child = gridElement.GetChild(i);
			AskFriendCell cell = child.gameObject.GetComponent<AskFriendCell>();
			if (null != cell)
			{
				cell.SetCheckBoxState(isChecked);
			}
		}
	}
	
	/// <summary>
	/// Relies on grid child i and m_friendsList[i] describing the same friend. Each checked row
	/// yields one dictionary requesting a count of 1 of the current item type. With no rows
	/// checked, the result is an empty list, not null.
	/// </summary>
	List<object> GetRequestItemList()
	{
		List<object> requestList = new List<object>();
		
		Transform gridElement = m_scrollviewGrid.transform;
		for (int i = 0; i < gridElement.childCount; i++)
		{
			Transform child = gridElement.GetChild(i);
			AskFriendCell cell = child.gameObject.GetComponent<AskFriendCell>();
			if (null != cell && cell.GetCheckBoxState())
			{
				FacebookUser friend = m_friendsList[i] as FacebookUser;
				Dictionary<string, object> item = new Dictionary<string, object>()
				{
					{"id", friend.m_id},
					{"item_state", SocialItemState.kSocialItemStateRequest},
					{"count", 1},
					{"type", m_socialItemType},
					{"name", friend.m_name},
				};
				
				requestList.Add(item);
			}
		}
		
		return requestList;
	}

	private int mCurrentElementSlection;
	/// <summary>
	/// Creates one cell per friend from the askfriend_cell prefab in Resources, parented to the
	/// grid with zero position and unit scale, then fills its title, badge and picture. All rows
	/// start at alpha 0 and fade in through animateEachGridElementsAlpha. With no rows, the
	/// end-of-fade setup runs directly. When m_friendsList is null nothing is built, and only the
	/// indicator stops.
	/// </summary>
	private void UpdateFriendsScrollView()
	{
		if (null != m_friendsList)
		{
			Transform gridElement = m_scrollviewGrid.transform;
			for (int i = 0; i < m_friendsList.Count; i++)
			{
				FacebookUser friend = m_friendsList[i] as FacebookUser;
				GameObject gridElementObject = Instantiate(Resources.Load("Prefabs/askfriend_cell", typeof(GameObject))) as GameObject;
				gridElementObject.transform.parent = gridElement;
				gridElementObject.transform.localPosition = Vector3.zero;
				gridElementObject.transform.localScale = Vector3.one;
				
				AskFriendCell cell = gridElementObject.GetComponent<AskFriendCell>();
				string firstName = friend.m_firstName;
				if(firstName != null)
				{
					// Split with no arguments splits on whitespace, so "Mary Ann" becomes the
					// title "Mary".
					string[] names = firstName.Split();
					if(names != null && names.Length > 0)
					{
						firstName = names[0];
					}
				}
				cell.SetTitle(firstName);
				
				string friendId = friend.m_id;
				cell.SetFriendType(friendId);
				
				DisplayFBProfilePicture(friendId, cell);
			}
			m_scrollviewGrid.repositionNow = true;
			m_scrollview.ResetPosition();
			resetGridElementsAlpha(0);
			if(m_scrollviewGrid.transform.childCount > 0)
			{
				animateEachGridElementsAlpha(0);

			}
			else
			{
				if(m_friendsList.Count > 0)
				{
				}
				else
				{
					m_sendButtonObject.GetComponent<UIButton>().enabled = false;
					m_sendButtonObject.GetComponent<UIButton>().isEnabled = false;
					m_sendButtonObject.GetComponent<UIButton>().state = UIButtonColor.State.Disabled;
				}
				if (m_friendsList.Count > 1) {
					m_checkAll.gameObject.SetActive (true);
				} else {
					m_checkAll.gameObject.SetActive (false);
				}
				m_sendButtonObject.SetActive(true);
			}
		}
		m_activityIndicator.StopAnimating();
	}

	/// <summary>
	/// Called with 0 to hide every row before the staggered fade-in starts.
	/// </summary>
	private void resetGridElementsAlpha(float val )
	{
		for (int i = 0; i < m_scrollviewGrid.transform.childCount; i++)
		{
			GameObject cellObj = m_scrollviewGrid.transform.GetChild(i).gameObject;
			cellObj.GetComponent<UIWidget>().alpha = val;
		}
	}

	/// <summary>
	/// Fades row i from 0 to 1 over 0.3 seconds, then calls itself with the next index, or with -1
	/// after the last row. For three rows the calls run 0, 1, 2, -1. The -1 step shows Send, shows
	/// check-all only for more than one friend, and disables Send when the list is empty.
	/// </summary>
	private void animateEachGridElementsAlpha(int i)
	{
		int nextElementIndex = -1;
		if(i == -1 )
		{
			if(m_friendsList.Count > 0)
			{
			}
			else
			{
				m_sendButtonObject.GetComponent<UIButton>().enabled = false;
				m_sendButtonObject.GetComponent<UIButton>().isEnabled = false;
				m_sendButtonObject.GetComponent<UIButton>().state = UIButtonColor.State.Disabled;
			}
			if (m_friendsList.Count > 1) {
				m_checkAll.gameObject.SetActive (true);
			} else {
				m_checkAll.gameObject.SetActive (false);
			}
			m_sendButtonObject.SetActive(true);
			m_scrollviewGrid.Reposition();
		}
		else
		{
			if(i+1<m_scrollviewGrid.transform.childCount)
			{
				nextElementIndex = i+1;
			}
			
			Hashtable args = new Hashtable();
			args["from"] = 0;
			args["to"] = 1;
			args["time"] = 0.3f;
			args["onUpdate"] = "updateGridElementAlpha";
			args["onUpdateTarget"] = gameObject;
			args["oncomplete"] = "animateEachGridElementsAlpha";
			args["oncompletetarget"] = gameObject;
			args["oncompleteparams"] = nextElementIndex;
			// updateGridElementAlpha receives only the tween value, so the index of the row being
			// faded is stored here.
			mCurrentElementSlection = i;
			iTween.ValueTo(m_scrollviewGrid.transform.GetChild(i).gameObject, args);
		}
	}
	
	private void updateGridElementAlpha(float val)
	{
		m_scrollviewGrid.transform.GetChild(mCurrentElementSlection).gameObject.GetComponent<UIWidget>().alpha = val;
	}
	
	/// <summary>
	/// Registers the cell before checking the cache, so a download started now finds its holder
	/// when OnFBProfilePicDownloded fires. A cached texture is applied at once through the same
	/// handler.
	/// </summary>
	public void DisplayFBProfilePicture(string userId, AskFriendCell cell)
	{
		AddFBProfilePicHolder(userId, cell);
		
		Texture2D picTexture = FBProfilePicTextureCache.SharedInstance().GetTextureInCache(userId);
		if (null == picTexture)
		{
			FBProfilePicTextureCache.SharedInstance().AddTextureToCache(userId);
		}
		else
		{
			FBProfilePicDownlodHandler(userId, picTexture);
		}
	}
	
	private void AddFBProfilePicHolder(string fbId, object holder)
	{
		if (m_fbProilePicHolders.ContainsKey(fbId))
		{
			List<object> list = m_fbProilePicHolders[fbId] as List<object>;
			list.Add(holder);
		}
		else
		{
			m_fbProilePicHolders.Add(fbId, new List<object>(){holder});
		}
	}
	
	private void UpdateBackground()
	{
		m_background.spriteName = CIUtilities.Instance().getBackgroundSpriteForSeason();
	}
	
	private void UpdateHeader()
	{
		string header = string.Empty;
		if (m_socialItemType == SocialItemType.kSocialItemTypeLives)
		{
			header = CILocalizationManager.Instance().Get("ask_lives_header");
		}
		else if (m_socialItemType == SocialItemType.kSocialItemTypePaywall)
		{
			header = CILocalizationManager.Instance().Get("ask_paywall_text");
		}
			
		m_headerLabel.text = header;
	}
	
	#region Animations
	private void AnimateShow()
	{
		CIGameManager.Instance().animateDialog(gameObject, iTween.Hash("x", 0.3, "time", 0.8,"oncomplete","postAnimateShow","oncompletetarget",gameObject));
	}
	
	void postAnimateShow()
	{
		Zalretra.GamePlayer.CIGamePlayer.Instance().setAnimating(false);
		gameObject.GetComponent<UIWidget>().alpha = 1;
		m_scrollviewGrid.Reposition();
		selectAllByDefault();
	}
	
	/// <summary>
	/// Plays the close animation, with an optional 0.8 second delay, and leaves deactivation to
	/// destroyAnimation.
	/// </summary>
	private void AnimateDestroy(bool delay = false)
	{
		Hashtable param = new Hashtable();
		param["oncomplete"] = "destroyAnimation";
		param["oncompletetarget"] = gameObject;
		if(delay)
		{
			param["delay"] = 0.8f; 
		}
		CIGameManager.Instance().animateCloseDialog(gameObject, param);
	}
	
	/// <summary>
	/// Clears the animating flag and restores alpha to 1, so the next Show starts visible.
	/// </summary>
	void destroyAnimation()
	{
		gameObject.SetActive (false);
		gameObject.GetComponent<UIWidget>().alpha = 1;
		Zalretra.GamePlayer.CIGamePlayer.Instance().setAnimating(false);
		CIScreenshotGrab.SharedInstance().revertBlurBackgroundDepth ();
	}

	/// <summary>
	/// Waits on real time, so Time.timeScale does not affect the wait.
	/// </summary>
	private IEnumerator OnAnimateDestroyFinished(float time)
	{
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < start + time)
		{
			yield return null;
		}
	}
	#endregion

	/// <summary>
	/// Null textures and ids with no registered cells are ignored. Any exception is swallowed, so
	/// an error while applying one cell's picture silently skips the remaining cells for that id.
	/// </summary>
	private void FBProfilePicDownlodHandler(string fbId, Texture2D texture)
	{
		try{
		if (null != texture)
		{
			if (m_fbProilePicHolders.ContainsKey(fbId))
			{
				List<object> holders = m_fbProilePicHolders[fbId] as List<object>;
				for (int i = 0; i < holders.Count; i++)
				{
					object holder = holders[i];
					if (holder is AskFriendCell)
					{
						AskFriendCell cell = holder as AskFriendCell;
						cell.SetPicture(texture);
					}
					else
					{
						DebugUtility.Log("AskFriends: Unknown holder type!!");
					}
				}
			}
		}
		}
		catch{}
	}
	/// <summary>
	/// Unchecking any row turns check-all off; checking a row never turns it on. Send is enabled
	/// exactly when at least one row is checked; for example, two checked rows give a two-item list
	/// and an enabled button.
	/// </summary>
	private void OnAskFriendCellCheckStateChanged(bool isChecked)
	{
		if (false == isChecked)
		{
			if (m_checkAll.value)
			{
				m_checkAll.value = false;
			}
		}
		
		List<object> requestList = GetRequestItemList();
		if(requestList == null || requestList.Count <= 0)
		{
			m_sendButtonObject.GetComponent<UIButton>().enabled = false;
			m_sendButtonObject.GetComponent<UIButton>().isEnabled = false;
			m_sendButtonObject.GetComponent<UIButton>().state = UIButtonColor.State.Disabled;
		}
		else
		{
			m_sendButtonObject.GetComponent<UIButton>().enabled = true;
			m_sendButtonObject.GetComponent<UIButton>().isEnabled = true;
			m_sendButtonObject.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
		}
	}
	/// <summary>
	/// Clears the shared parameter dictionary before adding a single entry. The key pads the level
	/// to three digits, so level 7 gives "Level 007".
	/// </summary>
	private void LogRequestSentFlurryEvent()
	{
		FlurryInterface flurry = FlurryInterface.SharedInstance();
		int level = Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel;
		Dictionary<string, string> params_ = flurry.FlurryDict;
		params_.Clear();
		string key = "Level " + level.ToString("000");
		params_.Add(key,"Requests Sent");
		flurry.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFELifeRequest, level, false);
	}
}
