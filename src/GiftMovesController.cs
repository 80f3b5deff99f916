/// <summary>
/// Handles requesting a list of friends messages and how long ago they were sent 
/// Asks player to send moves to friends.
/// </summary>
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zalretra;
using Zalretra.GamePlayer;
using Zalretra.GameManager;
using Zalretra.LocalizationManager;
using Zalretra.Utilities;


/// <summary>
/// Finds friends with recent activity, lists them as checkable cells and sends each checked friend
/// a gift of extra moves through the server. CanShowGiftMoves starts a chain: it fetches the
/// installed-friend list, requests those friends' activity, and MessageDownloadHandler stores the
/// result in m_myMessageList and raises CanShowGiftMovesEvent. When the widget is enabled,
/// OnEnableHandler builds one grid cell per stored entry, in list order. Grid child index and list
/// index must therefore stay aligned, because GetRequestItemList and RefreshGrid pair them by
/// position. A send fades a feedback label and removes the sent cells, and the dialog is dismissed
/// once the grid is empty.
/// </summary>
public class GiftMovesController : MonoBehaviour
{
    public delegate void ShowGiftMoves();
	/// <summary>
	/// Raised by MessageDownloadHandler only when the downloaded activity list has at least one
	/// entry.
	/// </summary>
	public static ShowGiftMoves CanShowGiftMovesEvent = null;
    public GameObject m_widget;
    public AudioClip m_clickSound;
    public AudioClip mSendSuccessSound;
    public AudioClip mSendFailedSound;
	public GameObject m_levelMapObject;
	public UISprite m_background;
    public UIToggle m_checkAll;
	public UIGrid m_scrollviewGrid;
	public UIScrollView m_scrollview;
    public GameObject m_sendButtonObject;
    public ActivityIndicator m_activityIndicator;

    /// <summary>
    /// Activity entries as dictionaries with "seconds", "name" and "fbid" keys, and entry i backs
    /// grid child i. It is set to null on disable, so the list must be downloaded again before the
    /// next opening.
    /// </summary>
    List<object>	           m_myMessageList;
    /// <summary>
    /// Maps a friend id to a List&lt;object&gt; of cells waiting for that friend's picture, so one
    /// id can hold several cells.
    /// </summary>
    Dictionary<string, object> m_fbProilePicHolders;
    /// <summary>
    /// True while a send request is in flight, and Close ignores clicks until the server callback
    /// clears it.
    /// </summary>
    bool                       m_isUpdatingItem;
	public UILabel mFeedBackLabel;
	/// <summary>
	/// Index of the grid child being faded in, read by updateGridElementAlpha on each tween update.
	/// </summary>
	int mCurrentElementSlection;
	
	enum ServerFeebackState
	{
		eFetching = 0, 
		eSending, 
		eSuccessFul, 
		eFailed, 
		eUnKnown
	}

    void Awake()
    {
        Reset();
        // Keeps the controller alive across scene loads, so a downloaded list survives until the
        // widget is shown.
        DontDestroyOnLoad(gameObject);
    }
	
	void Start()
	{
		m_background.spriteName = CIUtilities.Instance().getBackgroundSpriteForSeason();
	}
	
    public void OnEnableHandler()
    {
		// The feedback label, check-all toggle and send button stay hidden until the cell fade-in
		// chain finishes and decides which of them to show.
		mFeedBackLabel.gameObject.SetActive(false);

        m_isUpdatingItem = false;
        m_checkAll.gameObject.SetActive(false);
        m_sendButtonObject.SetActive(false);

        // These subscriptions are removed in OnDisableHandler, so each enable must be paired with
        // a disable or the same handler runs twice per event.
        FBProfilePicTextureCache.OnFBProfilePicDownloded += FBProfilePicDownlodHandler;

        MessageCell.MessageCellCheckStateChange += OnMessageCellCheckStateChanged;

		// No cell is checked yet, so the send button starts disabled in all three of its state
		// properties.
		m_sendButtonObject.GetComponent<UIButton>().enabled = false;
		m_sendButtonObject.GetComponent<UIButton>().isEnabled = false;
		m_sendButtonObject.GetComponent<UIButton>().state = UIButtonColor.State.Disabled;
		
        // Stores the current time in ticks, which CanShowGiftMoves reads, so opening the dialog
        // restarts the one-day wait before it can be offered again.
        CIGamePlayer.Instance().SetStringInProgress("giftmoves_time",DateTime.Now.Ticks.ToString());	

        UpdateMessageScrollView();
	}

    public void OnDisableHandler()
    {
        // Cells are destroyed and the picture holder map is emptied, so pictures that arrive later
        // for this session find no holders.
        ClearScrollView();
        m_myMessageList = null;
        m_fbProilePicHolders.Clear();
        FBProfilePicTextureCache.OnFBProfilePicDownloded -= FBProfilePicDownlodHandler;
        MessageCell.MessageCellCheckStateChange -= OnMessageCellCheckStateChanged;
    }

    void OnDestroy()
    {
        m_myMessageList = null;
        m_fbProilePicHolders = null;
    }

    public void Close()
    {
        // Closing is refused while a send is pending or while the feedback fade runs, since both
        // callbacks still touch the grid and the button.
        if (m_isUpdatingItem)
        {
            return;
        }

        if(CIGamePlayer.Instance().isAnimating())
        {
            return;	
        }	
		
        CIUtilities.PlaySound(m_clickSound);
        Dismiss();
    }

    public void OnCheckAllToggle()
    {
        CIMainController.Instance().playClickSound();

        CheckAllMessageCells(m_checkAll.value);

        // Every cell now shares the toggle's value, so the button follows the toggle: enabled when
        // checked, disabled when unchecked.
        m_sendButtonObject.GetComponent<UIButton>().enabled = m_checkAll.value;
		m_sendButtonObject.GetComponent<UIButton>().isEnabled = m_checkAll.value;
		m_sendButtonObject.GetComponent<UIButton>().state = (m_checkAll.value == true) ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled;
    }

    public void SendAction()
    {
        // Ignored during the feedback fade, which keeps the animating flag set until
        // resetFeedbackLabel clears it.
        if(!CIGamePlayer.Instance().isAnimating())
        {
			mFeedBackLabel.gameObject.SetActive(false);
			ServerFeedbackDisplayAction(ServerFeebackState.eSending);
			
            CIMainController.Instance().playClickSound();

            m_isUpdatingItem = true;

            m_activityIndicator.StartAnimating();                                           // start animating indicator - end after server responds

            UIButton sendButton = m_sendButtonObject.GetComponent<UIButton>();
            if (null != sendButton)
            {
                // Blocks a second send while this request is pending, and the callback re-enables
                // the button whatever the outcome.
                sendButton.enabled = false;
            }

            // Built from the cells checked at this moment, so later check changes do not alter
            // this request.
            List<object> requestList = GetRequestItemList();
            ServerInterface.SharedInstance().RequestSocialItem(requestList, (response) =>
            {
                DebugUtility.Log("Finished extra moves request!!");
                if (response.m_status == eResponseStatus.Success)
                {
					ServerFeedbackDisplayAction(ServerFeebackState.eSuccessFul);
					// Log flurry event
					LogMovesSentFlurryEvent();
                }
                else if (response.m_status == eResponseStatus.FailedToConnect)
                {
                    // A connection failure shows an alert instead of the feedback fade, so the
                    // animating flag is not set and the grid is left unchanged.
                    showUnableToConnectAlert();
                }
				else
				{
					ServerFeedbackDisplayAction(ServerFeebackState.eFailed);
				}

                // Runs for every response status, so Close and the send button work again after
                // success, failure or a lost connection.
                m_isUpdatingItem = false;
                m_activityIndicator.StopAnimating();
                if (null != sendButton)
                {
                    sendButton.enabled = true;
                }
            }, false);
        }
    }
	
	void RefreshGrid()
	{
		Transform parent = m_scrollviewGrid.transform;
		// Walks children from last to first so that removing list entry i never shifts the entries
		// still to be checked. Example: with cells 0 and 2 of 3 checked, it removes 2 and then 0,
		// leaving the former entry 1 at index 0, matching the one remaining child.
		for(int i = parent.childCount - 1; i >= 0; i--)
		{
			Transform child = parent.GetChild(i);
			MessageCell cell = child.gameObject.GetComponent<MessageCell>();
			if(cell.GetCheckBoxState()==true)
			{
				// Destroyed at once rather than at frame end, so childCount and indices already
				// reflect the removal when the grid repositions and the request list is rebuilt.
				DestroyImmediate(child.gameObject);
				if (null != m_myMessageList && i < m_myMessageList.Count)
				{
					m_myMessageList.RemoveAt(i);
				}
			}
		}
		
		m_scrollviewGrid.Reposition();
	}
	
	void changeAlphaOfFeedBackLabel(float value)
	{
		// onUpdate target of the feedback fade, receiving values from 1 down to 0 over one second.
		mFeedBackLabel.alpha = value;
	}
	
	void resetFeedbackLabel()
	{
		// oncomplete target of the feedback fade: it unblocks Close and SendAction, then updates
		// the toggle and send button for the cells that remain.
		CIGamePlayer.Instance().setAnimating(false);
		postRefreshGridAction();		
		mFeedBackLabel.gameObject.SetActive(false);
		mFeedBackLabel.alpha = 1.0f;
	}
	
	void postRefreshGridAction()
	{
		Transform parent = m_scrollviewGrid.transform;
		m_scrollviewGrid.Reposition();
		// The check-all toggle appears only when at least two cells remain.
		if(parent.childCount>1)
		{
			m_checkAll.gameObject.SetActive(true);	
		}
		else
		{
			m_checkAll.gameObject.SetActive(false);
		}
		
		
		List<object> requestList = GetRequestItemList();
        // Cells kept after a failed send may still be checked, so the button follows whether any
        // cell is checked.
        if (null == requestList || requestList.Count <= 0)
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
		
		// An empty grid, as after sending to every listed friend, closes the dialog.
		if(parent.childCount==0)
		{
			Dismiss();
		}		
	}
	
	void ServerFeedbackDisplayAction( ServerFeebackState state ) 
	{
		// eFetching has no case and, like eUnKnown, changes nothing.
		Hashtable itweenParams = new Hashtable();
		switch(state)
		{
			case ServerFeebackState.eSending:
				mFeedBackLabel.gameObject.SetActive(true);
				mFeedBackLabel.text = CILocalizationManager.Instance().Get("gift_moves_sending");
			break;
		
			case ServerFeebackState.eSuccessFul:
				CIUtilities.PlaySound (mSendSuccessSound);
				mFeedBackLabel.gameObject.SetActive(true);
				mFeedBackLabel.text = CILocalizationManager.Instance().Get("gift_moves_success");
				
				// Sent cells are removed before the fade starts, but the toggle and button are
				// updated only when the fade completes.
				RefreshGrid();
				
				// Sets the shared animating flag for the one-second fade, and Close and SendAction
				// return early until resetFeedbackLabel clears it.
				CIGamePlayer.Instance().setAnimating(true);
				itweenParams["from"] = 1.0f;
				itweenParams["to"] = 0.0f;
				itweenParams["time"] = 1.0f;
				itweenParams["onUpdate"] = "changeAlphaOfFeedBackLabel";
				itweenParams["onUpdateTarget"] = this.gameObject;
				itweenParams["oncomplete"] = "resetFeedbackLabel";
				itweenParams["oncompletetarget"] = this.gameObject;
				iTween.ValueTo(this.gameObject, itweenParams);
			break;
			
			case ServerFeebackState.eFailed:
				CIUtilities.PlaySound (mSendFailedSound);
				mFeedBackLabel.gameObject.SetActive(true);
				mFeedBackLabel.text = CILocalizationManager.Instance().Get("gift_moves_failed");
				
				// Failure fades the same label but keeps all cells and their checks, so the same
				// friends can be sent to again.
				CIGamePlayer.Instance().setAnimating(true);
				itweenParams["from"] = 1.0f;
				itweenParams["to"] = 0.0f;
				itweenParams["time"] = 1.0f;
				itweenParams["onUpdate"] = "changeAlphaOfFeedBackLabel";
				itweenParams["onUpdateTarget"] = this.gameObject;
				itweenParams["oncomplete"] = "resetFeedbackLabel";
				itweenParams["oncompletetarget"] = this.gameObject;
				iTween.ValueTo(this.gameObject, itweenParams);
			break;
			
			case ServerFeebackState.eUnKnown:
			break;
		}
	}

    void showUnableToConnectAlert()
    {
        AlertController alertController = AlertController.SharedInstance();
        if (alertController)
        {
            string header = CILocalizationManager.Instance().Get("connect_error_header");
            string description = CILocalizationManager.Instance().Get("connect_error_desc");
            string button = CILocalizationManager.Instance().Get("ok");
            alertController.Init(header, description, null, null, button, AlertCloseButtonStatus.kDisplayClose);

            // The alert is shown from the callback passed here, postShowUnableToConnectAlert, not
            // directly in this method.
            CIScreenshotGrab.SharedInstance().addBlurBackground(postShowUnableToConnectAlert, 1001);
        }
    }

    void postShowUnableToConnectAlert()
    {
        AlertController alertController = AlertController.SharedInstance();
        alertController.m_alertType = AlertType.kAlertTypeSimple;
        alertController.Show();
    }

    public void CanShowGiftMoves()
    {
        bool fbSessionExists = false;
        FacebookInterface facebook = FacebookInterface.SharedInstance();
        fbSessionExists = facebook.isSessionValid();
    
        // bail out if there is no facebook session
        if(fbSessionExists)
        {
            CIGamePlayer cgp = CIGamePlayer.Instance();
            // Falls back to the install time when the dialog has never been opened.
            string lastUpdateTimeString = cgp.GetStringInProgress("giftmoves_time", null);
            if(lastUpdateTimeString==null)
            {
                lastUpdateTimeString = cgp.GetStringInProgress("install_time",null);
            }
            // The stored value is a tick count as a string. A null string converts to 0, giving a
            // DateTime in year 1, which passes the check below.
            long lastMessageSentTime = (long)Convert.ToDecimal((lastUpdateTimeString));
            DateTime lastTime = DateTime.Now.AddDays(-1);
            // Positive when the stored time is earlier than one day before now. Example: stored 30
            // hours ago means the friend list is fetched, and stored one hour ago gives a negative
            // result, so nothing happens.
            int Check = lastTime.CompareTo(new DateTime((long)lastMessageSentTime));

            if (Check>0)
            {
                GetFBFriendList();
            }
        }
    }

    void Reset()
    {
        m_myMessageList = new List<object>();
        m_fbProilePicHolders = new Dictionary<string, object>();
    }

    void UpdateMessageScrollView()
    {
        if (null != m_myMessageList)
        {
            Transform parent = m_scrollviewGrid.transform;

            for (int i = 0; i < m_myMessageList.Count; i++)
            {
                Dictionary<string, object> messageData = m_myMessageList[i] as Dictionary<string, object>;
                int secondsAgo = (int)Convert.ToDecimal(messageData["seconds"]);
                // Whole days by integer division, raised to at least 1. Example: 200000 seconds
                // gives 3333 minutes, 55 hours and 2 days, so the plural format is used. 3600
                // seconds gives 0, which is raised to 1, so the singular format is used.
                int daysAgo = secondsAgo / 60 / 60 / 24;
                if (daysAgo < 1)
                {
                    daysAgo = 1;
                }

                // Add cell to grid
                GameObject cellObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/help_friends", typeof(GameObject))) as GameObject;
                // Position and scale are reset after parenting so that the grid layout alone
                // decides where the cell sits.
                cellObject.transform.parent = parent;
                cellObject.transform.localPosition = Vector3.zero;
                cellObject.transform.localScale = Vector3.one;

                // Update cell
                MessageCell cell = cellObject.GetComponent<MessageCell>();

                string title = CILocalizationManager.Instance().Get("send_extra_moves");
                string descriptionFormat = null;
                if (daysAgo < 2)
                {
                    descriptionFormat = CILocalizationManager.Instance().Get("stuck_for_day");
                }
                else
                {
                    descriptionFormat = CILocalizationManager.Instance().Get("stuck_for_days");
                }

                string first_name = messageData["name"] as string;
                if (first_name != null)
                {
                    // Split(null) splits on whitespace, so "Ann Lee" becomes "Ann".
                    string[] splitArray = first_name.Split(null);
                    if (splitArray != null && splitArray.Length > 0)
                    {
                        first_name = splitArray[0];
                    }
                }

                string description = string.Empty;
                if (first_name != null)
                {
                    // The format receives the day count as {0} and the first name as {1}. Entries
                    // without a name use the fixed text "your friend".
                    description = string.Format(descriptionFormat, daysAgo, first_name);
                }
                else
                {
                    description = string.Format(descriptionFormat, daysAgo, "your friend");
                }

                cell.SetTitle(title);
                cell.SetDescription(description);
                cell.SetIconSprite("3_moves_normal");
                string fbId = messageData["fbid"] as string;
                cell.SetFriendType(fbId);
                // Registers the cell as a holder for this friend's picture before the picture is
                // looked up.
                DisplayFBProfilePicture(fbId, cell);
            }
            m_scrollviewGrid.repositionNow = true;
            m_scrollview.ResetPosition();  
			
			
			UIPanel messsages = m_scrollviewGrid.transform.parent.GetComponent<UIPanel>();
			messsages.alpha = 1.0f;
			// Every cell starts transparent and is then faded in one at a time.
			resetGridElementsAlpha(0.0f);
			if(m_scrollviewGrid.transform.childCount>0)
			{
				animateEachGridElementsAlpha(0);
			}
			else
			{
	            // Reached only when the list produced no cells, so the setup that the fade chain
	            // does at its end is done here directly.
	            if (m_myMessageList.Count > 1)
                {
                    m_checkAll.gameObject.SetActive(true);
                }
                else
                {
                    m_checkAll.gameObject.SetActive(false);
                }
				if((null == m_myMessageList) || (m_myMessageList.Count <= 0))
				{
					m_sendButtonObject.GetComponent<UIButton>().enabled = false;
				    m_sendButtonObject.GetComponent<UIButton>().isEnabled = false;
				    m_sendButtonObject.GetComponent<UIButton>().state = UIButtonColor.State.Disabled;
				}
				m_sendButtonObject.SetActive(true);
			}
        }
    }
	
	void resetGridElementsAlpha(float val)
	{
		for (int i = 0; i < m_scrollviewGrid.transform.childCount; i++)
		{
			GameObject cellObject = m_scrollviewGrid.transform.GetChild(i).gameObject;
			cellObject.GetComponent<UIWidget>().alpha = val;
		}
	}
	
	/// <summary>
	/// Fades child i from 0 to 1 over 0.3 seconds, and on completion calls itself with the next
	/// index, or -1 after the last child. Example: three cells give the calls 0, 1 and 2, then -1,
	/// which shows the toggle and send button and repositions the grid.
	/// </summary>
	void animateEachGridElementsAlpha(int i) 
    {
		int j = -1;
		if(i==-1)
		{
            if (m_myMessageList.Count > 1)
            {
                m_checkAll.gameObject.SetActive(true);
            }
            else
            {
                m_checkAll.gameObject.SetActive(false);
            }
			if((null==m_myMessageList)||(m_myMessageList.Count <= 0))
			{
				m_sendButtonObject.GetComponent<UIButton>().enabled = false;
			    m_sendButtonObject.GetComponent<UIButton>().isEnabled = false;
			    m_sendButtonObject.GetComponent<UIButton>().state = UIButtonColor.State.Disabled;
			}
			
			m_sendButtonObject.SetActive(true);
			m_scrollviewGrid.Reposition();
		}
		else
		{
        	if(i+1 < m_scrollviewGrid.transform.childCount)
			{
            	j=i+1;
			}			
			
		    Hashtable itweenParams = new Hashtable();
	   	 	itweenParams["from"] = 0;
	     	itweenParams["to"] = 1;
		    itweenParams["time"] = 0.3f;
		    itweenParams["onUpdate"] = "updateGridElementAlpha";
		    itweenParams["onUpdateTarget"] = this.gameObject;
			itweenParams["oncomplete"] = "animateEachGridElementsAlpha";
			itweenParams["oncompletetarget"] = this.gameObject;
			itweenParams["oncompleteparams"] = j;
			
			// Only one fade runs at a time, so this single shared index is enough for
			// updateGridElementAlpha.
			mCurrentElementSlection = i;
			
			iTween.ValueTo(m_scrollviewGrid.transform.GetChild (i).gameObject, itweenParams);
		}		
	}
	
	void updateGridElementAlpha(float val)
	{
		m_scrollviewGrid.transform.GetChild (mCurrentElementSlection).gameObject.GetComponent<UIWidget>().alpha = val;
	}
	
	void updateMovesAlpha(float inValue)
	{
		UIPanel sales = m_scrollviewGrid.transform.parent.GetComponent<UIPanel>();
		sales.alpha = inValue;
		
	}	
	
    void ClearScrollView()
    {	
        Transform parent = m_scrollviewGrid.transform;
        // Each child is detached before Destroy because Destroy takes effect at frame end. Without
        // detaching, childCount would not fall and the loop would not end.
        while (parent.childCount > 0)
        {
            Transform child = parent.GetChild(0);
            DebugUtility.Log(child.gameObject.name);
            child.parent = null;
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    void DisplayFBProfilePicture(string userId, MessageCell cell)
    {
        AddFBProfilePicHolder(userId, cell);
        
        // A cached texture is applied at once. Otherwise the picture is requested through the
        // cache and applied later by FBProfilePicDownlodHandler through OnFBProfilePicDownloded.
        Texture2D texture = FBProfilePicTextureCache.SharedInstance().GetTextureInCache(userId);
        if (null == texture)
        {
            FBProfilePicTextureCache.SharedInstance().AddTextureToCache(userId);
        }
        else
        {
            FBProfilePicDownlodHandler(userId, texture);
        }
    }

    void AddFBProfilePicHolder(string fbId, object holder)
    {
        // A repeated id appends the cell to that id's list, so every cell for that friend gets the
        // picture.
        if (m_fbProilePicHolders.ContainsKey(fbId))
        {
            List<object> holderList = m_fbProilePicHolders[fbId] as List<object>;
            holderList.Add(holder);
        }
        else
        {
            m_fbProilePicHolders.Add(fbId, new List<object> { holder });
        }
    }

    void CheckAllMessageCells(bool isChecked)
    {
        Transform parent = m_scrollviewGrid.transform;
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            MessageCell cell = child.gameObject.GetComponent<MessageCell>();
            if (null != cell)
            {
                cell.SetCheckBoxState(isChecked);
            }
        }
    }

    List<object> GetRequestItemList()
    {
        // Pairs grid child i with list entry i and builds one approved extra-moves item with count
        // 1 for each checked cell. The result is empty when nothing is checked.
        List<object> requestItemList = new List<object>();
        Transform parent = m_scrollviewGrid.transform;
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            MessageCell cell = child.gameObject.GetComponent<MessageCell>();
            if (null != cell && cell.GetCheckBoxState())
            {
                Dictionary<string, object> valuePair = m_myMessageList[i] as Dictionary<string, object>;
                string fbId = valuePair["fbid"] as string;
                string fbName = valuePair["name"] as string;
                var requestItem = new Dictionary<string,object> {
                    {"id", fbId}, 
                    {"item_state", SocialItemState.kSocialItemStateAproved}, 
                    {"count", 1}, 
                    {"type", SocialItemType.kSocialItemTypeExtraMoves},
                    {"name", fbName}
                };
                requestItemList.Add(requestItem);
            }
        }

        return requestItemList;
    }

    void GetFBFriendList()
    {
        FacebookInterface.SharedInstance().GetInstalledFriends(FBFriendsHandler);
    }

    void GetFriendsActivity(List<object> friendList)
    {
        ServerInterface.SharedInstance().GetFriendsActivity(friendList, MessageDownloadHandler, true);
    }

    /// <summary>
    /// Hides the dialog, removes the blur and shows the level map. The map is animated with x set
    /// to 1 over 0.8 seconds, after a 0.8-second wait when delay is true.
    /// </summary>
    void Dismiss(bool delay = false)
    {
		m_widget.SetActive(false);
		m_levelMapObject.SetActive(true);
			
		Hashtable itweenParams = new Hashtable();
		itweenParams["x"] = 1;
		itweenParams["time"] = 0.8f;

		if(delay)
		{
			itweenParams["delay"] = 0.8f;
		}
		
		CIScreenshotGrab.SharedInstance().removeBlurBackground();

		CIGameManager.Instance().animateDialog(m_levelMapObject, itweenParams);
		CILevelMapController levelMapController = m_levelMapObject.GetComponent<CILevelMapController>();
		levelMapController.showLevelMap(true, false, true);
    }

    void MessageDownloadHandler(ServerResponse response)
    {
        if (response.m_status == eResponseStatus.Success)
        {
            Dictionary<string, object> data = response.m_data as Dictionary<string, object>;
            // Replaces the list wholesale, while a failed response leaves the previous list in
            // place.
            m_myMessageList = data["fb_activity"] as List<object>;
			
			if(m_myMessageList!=null && m_myMessageList.Count>0 && CanShowGiftMovesEvent != null)
	        {
				CanShowGiftMovesEvent.Invoke();
	        }
        }
    }

    void FBFriendsHandler(object fbFriends)
    {
        List<object> fbActivityList = null;

        if (null != fbFriends)
        {
            fbActivityList = new List<object>();
            var dictionay = fbFriends as Dictionary<string, object>;
            // Expects an "AllFriends" entry holding a FacebookUser array, and only the friends'
            // ids are sent on.
            FacebookUser[] allFriends = dictionay["AllFriends"] as FacebookUser[];
            foreach (FacebookUser friend in allFriends)
            {
                fbActivityList.Add(friend.m_id);
            }

            // if we have friends list then get server data
            if (null != fbActivityList && fbActivityList.Count > 0)
            {
                DebugUtility.Log("GiftMovesController: requesting high scores from server");
                // Activity is requested only when there is at least one friend.
                GetFriendsActivity(fbActivityList);
            }
        }
    }

    void FBProfilePicDownlodHandler(string fbId, Texture2D texture)
    {
        // A picture arriving for an id with no holders, such as after a disable cleared the map,
        // is ignored.
        if (null != texture && m_fbProilePicHolders.ContainsKey(fbId))
        {
            List<object> holderList = m_fbProilePicHolders[fbId] as List<object>;
            for (int i = 0; i < holderList.Count; i++)
            {
                object holder = holderList[i];
                if (holder is MessageCell)
                {
                    MessageCell cell = holder as MessageCell;
                    cell.SetPicture(texture);
                }
                else
                {	
                    DebugUtility.Log("MyMessagesController: Unknown holder type!!");
                }
            }
        }
    }

    void OnMessageCellCheckStateChanged(bool isChecked)
    {   
        // Unchecking any cell clears check-all, but checking every cell one by one does not set
        // it.
        if (!isChecked && m_checkAll.value)
        {
            m_checkAll.value = false;
        }

        // The send button is enabled exactly when at least one cell is checked.
        List<object> requestList = GetRequestItemList();
        if (null == requestList || requestList.Count <= 0)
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
	
	void LogMovesSentFlurryEvent()
	{
		FlurryInterface flurryHelper = FlurryInterface.SharedInstance();
		int iLevel = CIGamePlayer.Instance().mCurrentLevel;
		Dictionary<string,string> dict = flurryHelper.FlurryDict;
		// The shared dictionary is cleared so that only this event's parameter is present.
		dict.Clear();	

		// Example: level 7 gives the key "Level 007" with the value "Moves Sent".
		string level = "Level " + iLevel.ToString("000");
		dict.Add(level, "Moves Sent");	
		flurryHelper.LogLevelBasedEvent( FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEMovesSent, iLevel, false );			
	}
	
} // GiftMovesController
