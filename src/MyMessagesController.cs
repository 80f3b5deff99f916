/*
 * Runs a dialog that lists the player's pending social messages, lets the player tick some or all
 * of them, and sends the ticked item ids to the server in one request. On enable it clears the
 * grid and asks the server for the message list. The reply fills m_myMessageList, and
 * UpdateMessageScrollView builds one grid cell per kept entry, so grid child i and list entry i
 * always describe the same message. On a successful send, UpdateItemHandler grants gifts, follows
 * senders and logs analytics, then fades a feedback label. RefreshGrid removes the sent cells and
 * their list entries together, and postRefreshGridAction updates the buttons or closes the dialog
 * once the grid is empty.
 */
using UnityEngine;
using System.Collections;
using Zalretra;
using Zalretra.LocalizationManager;
using Zalretra.GamePlayer;
using Zalretra.GameManager;
using Zalretra.Utilities;
using System.Collections.Generic;

public class MyMessagesController : MonoBehaviour
{
    /// <summary>
    /// Click sound played when the dialog is closed; the send and failure sounds below play from
    /// ServerFeedbackDisplayAction.
    /// </summary>
    public AudioClip 	m_clickSound	    = null;
	public AudioClip 	mSendSuccessSound	= null;
	public AudioClip	mSendFailedSound	= null;
	/// <summary>
	/// Level map screen that Dismiss and updateAndDismiss reactivate and slide back in when this
	/// dialog goes away.
	/// </summary>
	public GameObject m_levelMapObject		= null;
	public UISprite m_background			= null;
	public UIToggle	m_checkAll				= null;
	public UIGrid m_scrollviewGrid			= null;
	public UIScrollView m_scrollview		= null;
	public GameObject m_sendButtonObject	= null;
	/// <summary>
	/// Spinner that runs while the message list is being fetched and while a send request is in
	/// flight.
	/// </summary>
	public ActivityIndicator m_activityIndicator = null;
	/// <summary>
	/// Raw server item dictionaries, each with "type", "item_state", "from", "name", "id" and
	/// optionally "level", kept parallel to the grid's children by index. It is null between
	/// OnEnable and a successful download.
	/// </summary>
	private List<object> m_myMessageList;
	/// <summary>
	/// Maps a sender id to a List&lt;object&gt; of cells waiting for that sender's profile picture,
	/// so that one download can fill several cells.
	/// </summary>
	private Dictionary<string, object> m_fbProilePicHolders;
	/// <summary>
	/// True while a send request is in flight; Close returns early while it is set.
	/// </summary>
	private bool m_isUpdatingItem = false;
	
	public UILabel mFeedBackLabel = null;
	/// <summary>
	/// Index of the grid child whose alpha is currently being faded in; updateGridElementAlpha
	/// writes to this child.
	/// </summary>
	private int mCurrentElementSlection;
	/// <summary>
	/// Created on first use by GetMessageCellTexCache; maps a sender id to the circular picture
	/// texture already built for it.
	/// </summary>
	private Dictionary<string, object> m_messageCellTexCache;
	
    /// <summary>
    /// Phases of a send request that drive the feedback label; only sending, success and failure
    /// change anything.
    /// </summary>
    enum ServerFeebackState
    {
        eFetching = 0,
        eSending,
        eSuccessFul,
        eFailed,
        eUnKnown
    }
    
	/// <summary>
	/// Shows the localized feedback text for a send phase. On success and failure it also sets the
	/// global animating flag and fades the label from alpha 1 to 0 over one second, then calls
	/// resetFeedbackLabel.
	/// </summary>
	private void ServerFeedbackDisplayAction(ServerFeebackState state)
    {
        // Holds the iTween ValueTo arguments; the onUpdate and oncomplete methods are called by
        // name on this game object.
        Hashtable ht 	= new Hashtable();
        switch (state)
        {
            // Sending only shows the text, with no fade and no sound.
            case ServerFeebackState.eSending:
                {
                    mFeedBackLabel.gameObject.SetActive(true);
					mFeedBackLabel.text	= CILocalizationManager.Instance().Get("my_messages_sending");
                }
                break;
            case ServerFeebackState.eSuccessFul:
                {
					CIUtilities.PlaySound(mSendSuccessSound);
                    mFeedBackLabel.gameObject.SetActive(true);
					mFeedBackLabel.text	= CILocalizationManager.Instance().Get("my_messages_success");
					// Sent cells are removed before the fade starts, so the player sees the
					// shortened list while the success text fades.
					RefreshGrid();
					// The animating flag makes Close and SendAction return early until
					// resetFeedbackLabel clears it.
					CIGamePlayer.Instance().setAnimating(true);
					
					ht["from"]                 = 1.0f;
					ht["to"]                   = 0.0f;
					ht["time"]                 = 1.0f;
					ht["onUpdate"]             = "changeAlphaOfFeedBackLabel";
					ht["onUpdateTarget"]       = this.gameObject; 
					ht["oncomplete"] 		   = "resetFeedbackLabel";
					ht["oncompletetarget"] 	   = this.gameObject;
					iTween.ValueTo (this.gameObject, ht);
                }
                break;
            // Failure leaves the grid untouched, so the ticked cells stay in place and can be sent
            // again.
            case ServerFeebackState.eFailed:
                {
					CIUtilities.PlaySound(mSendFailedSound);
                    mFeedBackLabel.gameObject.SetActive(true);
                    mFeedBackLabel.text	= CILocalizationManager.Instance().Get("my_messages_failed");
					CIGamePlayer.Instance().setAnimating(true);
					ht["from"]                 = 1.0f;
					ht["to"]                   = 0.0f;
					ht["time"]                 = 1.0f;
					ht["onUpdate"]             = "changeAlphaOfFeedBackLabel";
					ht["onUpdateTarget"]       = this.gameObject; 
					ht["oncomplete"] 		   = "resetFeedbackLabel";
					ht["oncompletetarget"] 	   = this.gameObject;
					iTween.ValueTo (this.gameObject, ht);
                }
                break;
			// eFetching has no case and, like eUnKnown, leaves the label as it is.
			case ServerFeebackState.eUnKnown:
				break;
        }
    }
    /// <summary>
    /// iTween onUpdate target that receives each interpolated alpha value from 1 down to 0.
    /// </summary>
    private void changeAlphaOfFeedBackLabel(float value)
    {
        mFeedBackLabel.alpha = value;
    }

    /// <summary>
    /// iTween oncomplete target for the feedback fade; releases the animating lock and brings the
    /// buttons up to date with the grid.
    /// </summary>
    private void resetFeedbackLabel()
	{
		CIGamePlayer.Instance().setAnimating(false);
		// Runs after both success and failure; it can close the whole dialog when no cells are
		// left.
		postRefreshGridAction();
		mFeedBackLabel.gameObject.SetActive(false);
		// Restores full alpha so the next message is visible straight away when the label is
		// reactivated.
		mFeedBackLabel.alpha = 1.0f;
	}
	
	/// <summary>
	/// Creates the empty message list and holder dictionary before OnEnable uses them.
	/// </summary>
	private void Awake()
	{
		Reset();
	}
	
	// Use this for initialization
	private void Start ()
	{
		// Picks the background sprite for the current season once, when the component first
		// starts.
		m_background.spriteName = CIUtilities.Instance().getBackgroundSpriteForSeason();
	}

	/// <summary>
	/// Each time the dialog opens it starts from an empty grid, hides the controls and requests a
	/// fresh message list.
	/// </summary>
	private void OnEnable () 
	{
        mFeedBackLabel.gameObject.SetActive(false);
		m_isUpdatingItem = false;
		// Subscriptions are added here and removed in OnDisable, so the handlers run only while
		// the dialog is active.
		FBProfilePicTextureCache.OnFBProfilePicDownloded    += FBProfilePicDownlodHandler;
		MessageCell.MessageCellCheckStateChange             += OnMessageCellCheckStateChanged;
		// The grid has to be empty before the list is set to null; with no cells,
		// GetUpdateItemList never indexes the null list.
		ClearScrollView();
		m_myMessageList = null;
		m_checkAll.gameObject.SetActive(false);
		m_sendButtonObject.SetActive(false);
		// Passing false disables the send button, because no cells exist yet and the update list
		// comes back empty.
		OnMessageCellCheckStateChanged(false);
		m_activityIndicator.StartAnimating();
		// The reply arrives in MessageDownloadHandler, which builds the cells and stops the
		// spinner.
		ServerInterface.SharedInstance().GetMyMessages(MessageDownloadHandler, true);
	}
	
	/// <summary>
	/// Clearing the holders means a picture that finishes downloading after the dialog closes finds
	/// no cell to update.
	/// </summary>
	private void OnDisable()
	{
		m_fbProilePicHolders.Clear();
		FBProfilePicTextureCache.OnFBProfilePicDownloded    -= FBProfilePicDownlodHandler;
		MessageCell.MessageCellCheckStateChange             -= OnMessageCellCheckStateChanged;
	}
	
	/// <summary>
	/// Drops the references to the message data when the component is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		m_myMessageList = null;
		m_fbProilePicHolders = null;
	}
    /// <summary>
    /// Called to close the dialog; it is ignored while a send is in flight or a feedback fade is
    /// running.
    /// </summary>
    public void Close()
    {
		if (m_isUpdatingItem) return;
        if (CIGamePlayer.Instance().isAnimating()) return;
		CIUtilities.PlaySound(m_clickSound);
        // The close animation calls Dismiss by name on this object when it finishes.
        CIGameManager.Instance().animateCloseDialog(this.gameObject, iTween.Hash("oncomplete", "Dismiss", "oncompletetarget", this.gameObject));
    }
	
	/// <summary>
	/// Ticks or unticks every cell to match the check-all toggle, and enables the send button only
	/// when the toggle is on.
	/// </summary>
	public void OnCheckAllToggle(){
		CIMainController.Instance().playClickSound();
		CheckAllMessageCells(m_checkAll.value);		
		// Both enabled and isEnabled are set, and the visual state is forced to match, so the
		// button looks and acts the same.
		m_sendButtonObject.GetComponent<UIButton>().enabled = m_checkAll.value;
		m_sendButtonObject.GetComponent<UIButton>().isEnabled = m_checkAll.value;
		if(m_checkAll.value)
			m_sendButtonObject.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
		else
			m_sendButtonObject.GetComponent<UIButton>().state = UIButtonColor.State.Disabled;
	}
	
	/// <summary>
	/// Sends the ids of every ticked cell to the server; the callback handles the reply and then
	/// re-enables the button.
	/// </summary>
	public void SendAction()
	{
		
		// A running feedback fade blocks a new send until resetFeedbackLabel clears the flag.
		if (CIGamePlayer.Instance().isAnimating()) return;
        mFeedBackLabel.gameObject.SetActive(false);
        // Hides the label first so it restarts from a clean state, then shows the sending text.
        ServerFeedbackDisplayAction(ServerFeebackState.eSending);
		CIMainController.Instance().playClickSound();
		// Set before the request goes out so Close cannot dismiss the dialog while the reply is
		// pending.
		m_isUpdatingItem = true;
		m_activityIndicator.StartAnimating();
		// The button is captured once so the callback re-enables the same component; a null
		// component is tolerated on both sides.
		UIButton sendButton = m_sendButtonObject.GetComponent<UIButton>();
		if(null != sendButton) {
			sendButton.enabled = false;
		}
		// The paywall bookkeeping inside GetUpdateItemList also runs here, once more, for each
		// ticked paywall request.
		List<object> updateList = GetUpdateItemList();
		// The callback closes over updateList, so the handler works on exactly the ids that were
		// sent.
		ServerInterface.SharedInstance().UpdateSocialItem(updateList, (response)=>{
			UpdateItemHandler(response, updateList);
			m_isUpdatingItem = false;
			m_activityIndicator.StopAnimating();
			if(null != sendButton) {
				sendButton.enabled = true;
			}
		}, false);
	}
	
	/// <summary>
	/// Replaces the message list and the picture holder map with empty collections.
	/// </summary>
	private void Reset()
	{
		m_myMessageList = new List<object>();
		m_fbProilePicHolders = new Dictionary<string, object>();
	}
	
	/// <summary>
	/// Builds one grid cell per message and fades the cells in one after another. Entries that get
	/// no cell are removed from m_myMessageList so that child i keeps matching entry i, which
	/// GetUpdateItemList and RefreshGrid depend on.
	/// </summary>
	private void UpdateMessageScrollView()
	{
		// A failed download leaves the list null, and then nothing is built.
		if (null == m_myMessageList)
			return;
		
		Transform gridTransform = m_scrollviewGrid.transform;
		
		// send button is initially invisible
		m_sendButtonObject.GetComponent<UIButton>().enabled = false;
		// isEnabled and the Disabled state are set together with enabled so the button is both
		// inactive and drawn as disabled.
		m_sendButtonObject.GetComponent<UIButton>().isEnabled = false;
		m_sendButtonObject.GetComponent<UIButton>().state = UIButtonColor.State.Disabled;
		
		// The button object is briefly activated and then hidden; the fade chain or the else
		// branch below decides whether it shows.
		m_sendButtonObject.SetActive(true);
		m_sendButtonObject.SetActive(false);
		
		// The loop index is stepped back after each RemoveAt so the entry that shifts into slot i
		// is not skipped.
		for (int i = 0; i < m_myMessageList.Count; ++i)
		{
			
			Dictionary<string, object> itemDict = m_myMessageList[i] as Dictionary<string, object>;
			// Values are read through Convert.ToDecimal so that any numeric type the parsed reply
			// holds converts to int.
			int type	= (int)System.Convert.ToDecimal(itemDict["type"]);
			int state	= (int)System.Convert.ToDecimal(itemDict["item_state"]);
			string from	= itemDict["from"] as string;
			string name = itemDict["name"] as string;
			// Split() with no arguments splits on white space, so only the first word is kept;
			// "Ann Lee" becomes "Ann".
			string[] names = name.Split();
			if (null != names && names.Length > 0) {
				name = names[0];
			}
			// Names whose first word contains a hyphen get no cell at all, and their entry is
			// dropped so that cell i stays paired with entry i.
			if(name.Contains("-"))
			{
				m_myMessageList.RemoveAt(i--);
				continue;
			}
			// A follow request from someone who is already in the followers list gets no cell, and
			// its entry is dropped.
			if (type == (int)SocialItemType.kSocialItemTypeFollowing && FollowersManager.SharedInstance().isAlreadyInFollwersList(from))
			{
				m_myMessageList.RemoveAt(i--);
				continue;
			}
			
			// Each cell is a fresh instance of the message_cell prefab loaded from Resources,
			// reparented under the grid with zero position and unit scale.
			GameObject messageCellObject 	= Object.Instantiate(Resources.Load("Prefabs/message_cell", typeof(GameObject))) as GameObject;

			messageCellObject.transform.parent				= gridTransform;
			messageCellObject.transform.localPosition		= Vector3.zero;
			messageCellObject.transform.localScale               = Vector3.one;
			MessageCell messageCell 		= messageCellObject.GetComponent<MessageCell>();

			// Title and description are format templates chosen by the type and state pair;
			// unknown pairs give empty strings.
			string cellTitle = GetMessageCellTitle((SocialItemType) type, (SocialItemState)state, name);
			string cellDesc  = GetMessageCellDescription((SocialItemType) type, (SocialItemState)state);
			string cellText = string.Empty;
			
			// A missing or non-numeric "level" leaves the level at 0 instead of stopping the whole
			// build.
			int level = 0;
			try {
				level = (int)System.Convert.ToDecimal(itemDict["level"]);
			} catch {
			}
			
			// The templates take the name as {0}; approved extra moves also take the level as {1}.
			// For example, name "Ann" and level 12 fill both slots.
			if (null != name) {
				if (type == (int)SocialItemType.kSocialItemTypeExtraMoves && state == (int)SocialItemState.kSocialItemStateAproved) {
					cellText = string.Format(cellDesc, name, level);
				} else if (type == (int)SocialItemType.kSocialItemTypePaywall && state == (int)SocialItemState.kSocialItemStateAproved) {
					cellText = string.Format(cellDesc, name);
				} else if (type == (int)SocialItemType.kSocialItemTypeFollowing && state == (int)SocialItemState.kSocialItemStateAproved) {
					// The approved follow description is used as it is, because its title already
					// carries the friend's name.
					cellText = cellDesc;
				} else {
					cellText = string.Format(cellDesc, name);
				}
			} else {
				// Without a name the same templates are filled with the literal "Your Friend".
				if (type == (int)SocialItemType.kSocialItemTypeExtraMoves && state == (int)SocialItemState.kSocialItemStateAproved) {
					cellText = string.Format(cellDesc, "Your Friend", level);
				} else if (type == (int)SocialItemType.kSocialItemTypePaywall && state == (int)SocialItemState.kSocialItemStateAproved) {
					cellText = string.Format(cellDesc, "Your Friend");
				} else if (type == (int)SocialItemType.kSocialItemTypeFollowing && state == (int)SocialItemState.kSocialItemStateAproved) {
					cellText = cellDesc;
				} else {
					cellText = string.Format(cellDesc, "Your Friend");
				}
			}
			
			messageCell.SetTitle(cellTitle);
			messageCell.SetDescription(cellText);
			string iconSprite = GetMessageCellSprite((SocialItemType)type);
			messageCell.SetIconSprite(iconSprite);
			
			DisplayFBProfilePicture(from, messageCell);
		}
		
		// Asks the grid to lay out the new children on its next update and scrolls the view back
		// to the start.
		m_scrollviewGrid.repositionNow = true;
		m_scrollview.ResetPosition();
		
		// The grid's parent panel is set fully visible, while each cell is then set to alpha 0 so
		// it can be faded in.
		UIPanel containerPanel = ((Transform)m_scrollviewGrid.transform.parent).GetComponent<UIPanel>();
		containerPanel.alpha = 1.0f;
		resetGridElementsAlpha(0.0f);
		
		// With cells present, the fade chain shows the buttons when it ends; otherwise they are
		// set at once. Every entry then either got a cell or was removed, so an empty grid goes
		// with a zero count here.
		if (m_scrollviewGrid.transform.childCount > 0) {
			animateEachGridElementsAlpha(0);
		}
		else
		{
			// Check-all is offered only for more than one message and send for at least one.
			if(m_myMessageList.Count>1)
				m_checkAll.gameObject.SetActive(true);
			else
				m_checkAll.gameObject.SetActive(false);
			
			if (m_myMessageList.Count > 0) {
				m_sendButtonObject.SetActive(true);
			}
			else {
				m_sendButtonObject.SetActive(false);
			}
		}
		

	}
	
	/// <summary>
	/// Sets the alpha of every grid child's UIWidget to one value; each child is expected to carry
	/// a UIWidget.
	/// </summary>
	private void resetGridElementsAlpha(float val)
	{
		for (int i = 0; i < m_scrollviewGrid.transform.childCount; i++) {
			GameObject gridElement = m_scrollviewGrid.transform.GetChild(i).gameObject;
			gridElement.GetComponent<UIWidget>().alpha = val;
		}
	}
	
	/// <summary>
	/// Fades grid child i from 0 to 1 in 0.05 seconds, and on completion calls itself with the next
	/// index. The index -1 ends the chain and shows the controls; for three cells the calls go 0,
	/// 1, 2 and then -1.
	/// </summary>
	private void animateEachGridElementsAlpha(int i)
	{
		int next = -1;
		// The end of the chain shows check-all only for more than one message and the send button
		// for at least one, then lays the grid out again.
		if (i == -1)
		{
			if(m_myMessageList.Count>1)
				m_checkAll.gameObject.SetActive(true);
			else
				m_checkAll.gameObject.SetActive(false);
			
			if (m_myMessageList.Count > 0) {
				m_sendButtonObject.SetActive(true);
			}
			else {
				m_sendButtonObject.SetActive(false);
			}
			
			m_scrollviewGrid.Reposition();
		}
		else
		{
			// The last child passes -1 as next, which turns the next call into the final step.
			if (i + 1 < m_scrollviewGrid.transform.childCount)
			{
				next = i + 1;
			}
			
			Hashtable ht 	= new Hashtable();
			ht["from"]                 = 0;
			ht["to"]                   = 1;
			ht["time"]                 = 0.05f;
			ht["onUpdate"]             = "updateGridElementAlpha";
			ht["onUpdateTarget"]       = this.gameObject; 
			ht["oncomplete"] = "animateEachGridElementsAlpha";
			ht["oncompletetarget"] = this.gameObject;
			// iTween hands this value to animateEachGridElementsAlpha when the tween completes.
			ht["oncompleteparams"] = next;
			// Recorded before the tween starts so that updateGridElementAlpha changes the child
			// being faded.
			mCurrentElementSlection = i;
			iTween.ValueTo (m_scrollviewGrid.transform.GetChild(i).gameObject, ht);

		}
	}
	
	/// <summary>
	/// iTween onUpdate target for the per-cell fade; applies the value to the child at
	/// mCurrentElementSlection.
	/// </summary>
	private void updateGridElementAlpha(float val)
	{
		m_scrollviewGrid.transform.GetChild(mCurrentElementSlection).gameObject.GetComponent<UIWidget>().alpha = val;
	}
	
	/// <summary>
	/// Sets the alpha of the panel that contains the grid.
	/// </summary>
	private void updateMovesAlpha(float inValue)
	{
		UIPanel containerPanel = ((Transform)m_scrollviewGrid.transform.parent).GetComponent<UIPanel>();
		containerPanel.alpha = inValue;
	}
	
	/// <summary>
	/// Removes every cell from the grid.
	/// </summary>
	private void ClearScrollView()
	{
		Transform gridTransform = m_scrollviewGrid.transform;
		
		while (gridTransform.childCount > 0)
		{
			Transform cloneGridElement = gridTransform.GetChild(0);
			DebugUtility.Log(cloneGridElement.gameObject.name);
			// Destroy only takes effect at the end of the frame, so each child is detached first;
			// that lowers childCount at once and lets the loop finish.
			cloneGridElement.parent = null;
			Object.Destroy(cloneGridElement.gameObject);
		}
	}

	/// <summary>
	/// Returns the localized title for a type and state pair. Only the approved follow title is
	/// formatted, with friendName as {0}; unknown pairs log and return an empty string.
	/// </summary>
	private string GetMessageCellTitle(SocialItemType type, SocialItemState state, string friendName)
    {
        string cellTitle        = string.Empty;
        string textLocalization = string.Empty;
        switch (type)
        {
            case SocialItemType.kSocialItemTypeExtraMoves:
                {
                    switch (state)
                    {
                        case SocialItemState.kSocialItemStateRequest:
                            {
                                textLocalization = CILocalizationManager.Instance().Get("send_extra_moves");
                                cellTitle        = textLocalization;
                            }
                            break;

                        case SocialItemState.kSocialItemStateAproved:
                            {
                                textLocalization = CILocalizationManager.Instance().Get("got_extra_moves");
                                cellTitle        = textLocalization;
                            }
                            break;
                        default:
							DebugUtility.Log("Unknown SocialItemState!!");
                            break;
                    }
                }
                break;

            case SocialItemType.kSocialItemTypeFollowing:
                {
                    switch (state)
                    {
                        case SocialItemState.kSocialItemStateRequest:
                            {
                                textLocalization = CILocalizationManager.Instance().Get("start_to_follow_title");
                                cellTitle        = textLocalization;
                            }
                            break;
                        case SocialItemState.kSocialItemStateAproved:
                            {
                                textLocalization = CILocalizationManager.Instance().Get("started_following_title");
                                textLocalization = string.Format(textLocalization, friendName);
                                cellTitle        = textLocalization;
                            }
                            break;
                        default:
							DebugUtility.Log("Unknown SocialItemState!!");
                            break;
                    }
                }
                break;
            case SocialItemType.kSocialItemTypeLives:
                {
                    switch (state)
                    {
                        case SocialItemState.kSocialItemStateRequest:
                            {
                                textLocalization = CILocalizationManager.Instance().Get("send_life");
                                cellTitle        = textLocalization;
                            }
                            break;

                        case SocialItemState.kSocialItemStateAproved:
                            {
                                textLocalization = CILocalizationManager.Instance().Get("got_extra_life");
                                cellTitle        = textLocalization;
                            }
                            break;

                        default:
							DebugUtility.Log("Unknown SocialItemState!!");
                            break;
                    }
                }
                break;
            case SocialItemType.kSocialItemTypePaywall:
                {
                    switch (state)
                    {
                        case SocialItemState.kSocialItemStateRequest:
                            {
                                textLocalization = CILocalizationManager.Instance().Get("send_paywall");
                                cellTitle        = textLocalization;
                            }
                            break;

                        case SocialItemState.kSocialItemStateAproved:
                            {
                                textLocalization = CILocalizationManager.Instance().Get("get_paywall");
                                cellTitle        = textLocalization;
                            }
                            break;

                        default:
							DebugUtility.Log("Unknown SocialItemState!!");
                            break;
                    }
                }
                break;

            default:
				DebugUtility.Log("Unknown SocialItemType!!");
                break;
        }
        return cellTitle;
    }

    /// <summary>
    /// Returns the localized description template for a type and state pair. Requests for extra
    /// moves, lives and paywall all share the "help" text; unknown pairs log and return an empty
    /// string.
    /// </summary>
    private string GetMessageCellDescription(SocialItemType type, SocialItemState state)
    {
        string cellDesc = string.Empty;
        string textLocalization = string.Empty;
        switch (type)
        {
            case SocialItemType.kSocialItemTypeExtraMoves:
                {
                    switch (state)
                    {
                        case SocialItemState.kSocialItemStateRequest:
                            {
                                textLocalization = CILocalizationManager.Instance().Get("help");
                                cellDesc         = textLocalization;
                            }
                            break;

                        case SocialItemState.kSocialItemStateAproved:
                            {
                                textLocalization = CILocalizationManager.Instance().Get("friend_extra_moves");
                                cellDesc         = textLocalization;
                            }
                            break;

                        default:
							DebugUtility.Log("Unknown SocialItemState!!");
                            break;
                    }
                }
                break;

            case SocialItemType.kSocialItemTypeFollowing:
                {
                    switch (state)
                    {
                        case SocialItemState.kSocialItemStateRequest:
                            {
                                textLocalization = CILocalizationManager.Instance().Get("start_to_follow");
                                cellDesc         = textLocalization;
                            }
                            break;
         
                        case SocialItemState.kSocialItemStateAproved:
                            {
                                textLocalization = CILocalizationManager.Instance().Get("started_following");
                                cellDesc         = textLocalization;
                            }
                            break;
         
                        default:
							DebugUtility.Log("Unknown SocialItemState!!");
                            break;
                    }
                }
                break;
            case SocialItemType.kSocialItemTypeLives:
                {
                    switch (state)
                    {
                        case SocialItemState.kSocialItemStateRequest:
                            {
                                textLocalization = CILocalizationManager.Instance().Get("help");
                                cellDesc         = textLocalization;
                            }
                            break;

                        case SocialItemState.kSocialItemStateAproved:
                            {
                                textLocalization = CILocalizationManager.Instance().Get("gave_life");
                                cellDesc         = textLocalization;
                            }
                            break;

                        default:
							DebugUtility.Log("Unknown SocialItemState!!");
                            break;
                    }
                }
                break;
            case SocialItemType.kSocialItemTypePaywall:
                {
                    switch (state)
                    {
                        case SocialItemState.kSocialItemStateRequest:
                            {
                                textLocalization = CILocalizationManager.Instance().Get("help");
                                cellDesc         = textLocalization;
                            }
                            break;

                        case SocialItemState.kSocialItemStateAproved:
                            {
                                textLocalization = CILocalizationManager.Instance().Get("friend_paywall_help");
                                cellDesc         = textLocalization;
                            }
                            break;

                        default:
							DebugUtility.Log("Unknown SocialItemState!!");
                            break;
                    }
                }
                break;

            default:
				DebugUtility.Log("Unknown SocialItemType!!");
                break;
        }
        return cellDesc;
    }

    /// <summary>
    /// Maps an item type to the icon sprite name for its cell; unknown types log and give an empty
    /// name.
    /// </summary>
    private string GetMessageCellSprite(SocialItemType type)
    {
        string cellSprite = string.Empty;
        switch (type)
        {
            case SocialItemType.kSocialItemTypeExtraMoves:
                {
                    cellSprite = "3_moves_normal";
                }
                break;
            case SocialItemType.kSocialItemTypeLives:
                {
                    cellSprite = "life_normal";
                }
                break;
            case SocialItemType.kSocialItemTypeFollowing:
                {
                    cellSprite = "power_ups_normal";
                }
                break;

            case SocialItemType.kSocialItemTypePaywall:
                {
                    cellSprite = "ticket_lock_icon_normal";
                }
                break;

            default:
				DebugUtility.Log("Unknown SocialItemType!!");
                break;
        }
        return cellSprite;
    }

    /// <summary>
    /// Connects a cell to its sender's profile picture, either at once from the texture cache or
    /// later through the download event.
    /// </summary>
    public void DisplayFBProfilePicture(string userId, MessageCell cell)
	{
		// The cell is registered before the lookup so that FBProfilePicDownlodHandler finds it on
		// both the cached and the downloaded path.
		AddFBProfilePicHolder(userId, cell);
		Texture2D userTexture = FBProfilePicTextureCache.SharedInstance().GetTextureInCache(userId);
		// Without a cached texture a download is started, and the OnFBProfilePicDownloded event
		// later calls FBProfilePicDownlodHandler with the result.
		if (null == userTexture)
			FBProfilePicTextureCache.SharedInstance().AddTextureToCache(userId);
		else
			FBProfilePicDownlodHandler(userId, userTexture);
	}
	
	/// <summary>
	/// Adds a holder to the list stored for a sender id, creating that list the first time the id
	/// is seen.
	/// </summary>
	private void AddFBProfilePicHolder(string fbId, object holder)
	{
		if (m_fbProilePicHolders.ContainsKey(fbId))
		{
			List<object> holders = m_fbProilePicHolders[fbId] as List<object>;
			holders.Add(holder);
		}
		else
		{
			m_fbProilePicHolders.Add(fbId, new List<object>() { holder });
		}
	}
	
	/// <summary>
	/// Sets the checkbox of every grid child that has a MessageCell; children without one are
	/// skipped.
	/// </summary>
	private void CheckAllMessageCells(bool isChecked)
	{
		Transform gridTransform = m_scrollviewGrid.transform;
		for (int i = 0; i < gridTransform.childCount; i++)
		{
			Transform child = gridTransform.GetChild(i);	
			MessageCell cell = child.gameObject.GetComponent<MessageCell>();
			if (null != cell)
			{
				cell.SetCheckBoxState(isChecked);
			}
		}
	}
	
	/// <summary>
	/// Deletes every ticked cell together with its list entry, so the pairing by index is kept.
	/// </summary>
	private void RefreshGrid()
	{
		Transform panel = m_scrollviewGrid.transform;
		// The loop runs from the last child down, so removing index i never shifts an index still
		// to be visited. For example, with cells 0 to 3 and cells 1 and 3 ticked, index 3 is
		// removed first and then index 1.
		for (int i = panel.childCount - 1; i >= 0 ; i--)
		{
			Transform child = panel.GetChild(i);
			MessageCell cell = child.gameObject.GetComponent<MessageCell>();
			if (cell.GetCheckBoxState())
			{
				// DestroyImmediate takes the child out of the grid at once, so the Reposition
				// below lays out only the cells that remain.
				GameObject.DestroyImmediate(child.gameObject);
				m_myMessageList.RemoveAt(i);
			}
		}
		// Lays out the remaining cells at once to close the gaps.
		m_scrollviewGrid.Reposition();
	}
	
	/// <summary>
	/// Brings the controls in line with the grid after a feedback fade and closes the dialog once
	/// no cells remain.
	/// </summary>
	private void postRefreshGridAction()
	{
		Transform panel = m_scrollviewGrid.transform;
		m_scrollviewGrid.Reposition();
		// Check-all stays visible only while more than one cell is left.
		if (panel.childCount > 1)
			m_checkAll.gameObject.SetActive(true);
		else
			m_checkAll.gameObject.SetActive(false);
	
		
		// The send button is enabled only while at least one remaining cell is ticked.
		List<object> updateList = GetUpdateItemList();
		if (null == updateList || updateList.Count <= 0)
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
		
		// An empty grid runs the same close animation as Close, which ends in Dismiss.
		if(panel.childCount == 0)
		{
            CIGameManager.Instance().animateCloseDialog(this.gameObject, iTween.Hash("oncomplete", "Dismiss", "oncompletetarget", this.gameObject));
		}	
	}

	/// <summary>
	/// Collects the ids of the ticked cells by reading entry i for cell i. For each ticked paywall
	/// request it also records the helper and may log paywall success, and it does so every time it
	/// is called: on each checkbox change, before a send and after a refresh.
	/// </summary>
	private List<object> GetUpdateItemList()
	{
		List<object> itemList = new List<object>();;
		Transform gridTransform = m_scrollviewGrid.transform;
		for (int i = 0; i < gridTransform.childCount; i++)
		{
			Transform child = gridTransform.GetChild(i);	
			MessageCell cell = child.gameObject.GetComponent<MessageCell>();
			if (null != cell)
			{
				
				// Cell i is paired with m_myMessageList[i] by position.
				Dictionary<string, object> itemDict = m_myMessageList[i] as Dictionary<string, object>;
				// Type and state are read for every cell, ticked or not.
				int type = (int)System.Convert.ToDecimal(itemDict["type"]);
				int state = (int)System.Convert.ToDecimal(itemDict["item_state"]);
				if (cell.GetCheckBoxState())
				{
					// The paywall checked is the one after the next level; with 14 levels
					// completed it looks up the paywall type after level 15.
					if (type == (int) SocialItemType.kSocialItemTypePaywall && state == (int)SocialItemState.kSocialItemStateRequest)
					{
                        int levelsCompleted   = CIGameManager.Instance().getNumberOfLevelsCompleted();
                        levelsCompleted++;
                        int paywallType       = PaywallManager.SharedInstance().GetPaywallTypeAfterLevel(levelsCompleted);
                        // A type of -1 means no paywall follows that level. Success is checked
                        // only when addHelpedFriendsDetails returns true for this item.
                        if(paywallType != -1 && PaywallManager.SharedInstance().addHelpedFriendsDetails((PaywallType)paywallType, itemDict))
                        {
                            
                            int helpedFriendsCountPerPaywall     = 0;
                            List<object> helpedFriendsDetails    = null;
                            // Any failure while reading the helper list, such as a null value or
                            // another list type, counts as zero helpers, and then no success is
                            // logged.
                            try
                            {
                                if(paywallType != -1)
                                {
                                    helpedFriendsDetails             = (List<object>)PaywallManager.SharedInstance().GetPaywallValue((PaywallType)paywallType, PaywallParam.kPaywallParamFrndsDetails);
                                    helpedFriendsCountPerPaywall     = helpedFriendsDetails.Count;
                                }
                            }
                            catch
                            {
                                helpedFriendsCountPerPaywall = 0;
                            }
                            // Three or more recorded helpers count as success for this paywall.
                            if (helpedFriendsCountPerPaywall >= 3 && paywallType != -1)
                            {
                                // Removes the pending paywall requests for the installed friend
                                // ids, but only while the social session is valid.
                                if (FacebookInterface.SharedInstance().isSessionValid())
                                {
                                    ServerInterface.SharedInstance().RemovePayWallRequests(FacebookInterface.SharedInstance().getInstalledFriendsIds(), null, true);
                                }
                                // The shared analytics dictionary is cleared and refilled before
                                // each event, so no keys carry over from earlier events.
                                FlurryInterface fInterface 	= FlurryInterface.SharedInstance();
                                Dictionary<string, string> eventDict = fInterface.FlurryDict;
                                eventDict.Clear();
                                string PWString = PaywallManager.SharedInstance().GetFlurryParameterForPaywall(PaywallManager.SharedInstance().mCurrentPaywall);
                                eventDict.Add(PWString, "Invited 3 Friends");
                                fInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEPaywallSuccess, false);
                                if (GameConfigManager.SharedInstance().GetABTestType() == ABTestType.kTypeB)
                                {
                                    fInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEVCPaywallSuccess, false);
                                }
                            }
                        }
                    }
                    // The item id is added for every ticked cell, whatever its type.
                    string itemId = itemDict["id"] as string;
					itemList.Add(itemId);
				}
			}
		}
		return itemList;
	}
	
	/// <summary>
	/// For each sent id, follows the sender of each matching follow request in the message list. It
	/// has to run before RefreshGrid removes the sent entries.
	/// </summary>
	private void addFollowersIfAny(List<object>  inList)
	{
		if(null != inList && null != m_myMessageList)
		{
			// The count is read once, which holds because this loop never changes the list.
			int totalItemCount = m_myMessageList.Count;
			for (int i = 0; i < inList.Count; ++i)
			{
				string checkedItem = inList[i].ToString();
				for (int j = 0; j < totalItemCount; ++j)
				{
					Dictionary<string, object> itemDict = m_myMessageList[j] as Dictionary<string, object>;
					int type	= (int)System.Convert.ToDecimal(itemDict["type"]);
					int state	= (int)System.Convert.ToDecimal(itemDict["item_state"]);
					string itemId = itemDict["id"] as string;
					// Only follow requests are acted on; approved follow notices with the same id
					// are skipped.
					if (itemId == checkedItem && type == (int) SocialItemType.kSocialItemTypeFollowing && state == (int) SocialItemState.kSocialItemStateRequest)
					{
						string name = itemDict["name"] as string;
						string fromid = itemDict["from"] as string;
						FollowersManager.SharedInstance().followFid(fromid, name);
					}
				}
			}
		}
	}

    /// <summary>
    /// Runs the same paywall helper bookkeeping as GetUpdateItemList for every paywall request
    /// cell, ticked or not, and returns the ids of those cells.
    /// </summary>
    private List<object> savePaywallHelpsToFile()
    {
        List<object> itemList = new List<object>();
        Transform gridTransform = m_scrollviewGrid.transform;
        for (int i = 0; i < gridTransform.childCount; i++)
        {
            Transform child = gridTransform.GetChild(i);
            MessageCell cell = child.gameObject.GetComponent<MessageCell>();
            if (null != cell)
            {

                Dictionary<string, object> itemDict = m_myMessageList[i] as Dictionary<string, object>;
                int type = (int)System.Convert.ToDecimal(itemDict["type"]);
                int state = (int)System.Convert.ToDecimal(itemDict["item_state"]);
                if (type == (int)SocialItemType.kSocialItemTypePaywall && state == (int)SocialItemState.kSocialItemStateRequest)
                {
                    int levelsCompleted = CIGameManager.Instance().getNumberOfLevelsCompleted();
                    levelsCompleted++;
                    int paywallType = PaywallManager.SharedInstance().GetPaywallTypeAfterLevel(levelsCompleted);
                    if (paywallType != -1 && PaywallManager.SharedInstance().addHelpedFriendsDetails((PaywallType)paywallType, itemDict))
                    {

                        int helpedFriendsCountPerPaywall = 0;
                        List<object> helpedFriendsDetails = null;
                        try
                        {
                            if (paywallType != -1)
                            {
                                helpedFriendsDetails = (List<object>)PaywallManager.SharedInstance().GetPaywallValue((PaywallType)paywallType, PaywallParam.kPaywallParamFrndsDetails);
                                helpedFriendsCountPerPaywall = helpedFriendsDetails.Count;
                            }
                        }
                        catch
                        {
                            helpedFriendsCountPerPaywall = 0;
                        }
                        if (helpedFriendsCountPerPaywall >= 3 && paywallType != -1)
                        {
                            if (FacebookInterface.SharedInstance().isSessionValid())
                            {
                                ServerInterface.SharedInstance().RemovePayWallRequests(FacebookInterface.SharedInstance().getInstalledFriendsIds(), null, true);
                            }
                            FlurryInterface fInterface = FlurryInterface.SharedInstance();
                            Dictionary<string, string> eventDict = fInterface.FlurryDict;
                            eventDict.Clear();
                            string PWString = PaywallManager.SharedInstance().GetFlurryParameterForPaywall(PaywallManager.SharedInstance().mCurrentPaywall);
                            eventDict.Add(PWString, "Invited 3 Friends");
                            fInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEPaywallSuccess, false);
                            if (GameConfigManager.SharedInstance().GetABTestType() == ABTestType.kTypeB)
                            {
                                fInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEVCPaywallSuccess, false);
                            }
                        }
                    }
                    string itemId = itemDict["id"] as string;
                    itemList.Add(itemId);
                }
            }
        }
        return itemList;
    }

	/// <summary>
	/// Returns the index of the message with this id when it is still a request, and -1 when the id
	/// is missing or the item is in another state.
	/// </summary>
	private int CanUseSocialItem(string uniqueId)
	{
		int index = -1;

        // FindIndex stops at the first id match, so a duplicate id later in the list is never
        // looked at.
        int idx = m_myMessageList.FindIndex((item) =>
        {
            Dictionary<string, object> itemDict = item as Dictionary<string, object>;
		    string itemId = itemDict["id"] as string;
            return itemId.Equals(uniqueId);
        } );

        if (idx != -1) {
            Dictionary<string, object> itemDict = m_myMessageList[idx] as Dictionary<string, object>;
			int state = (int)System.Convert.ToDecimal(itemDict["item_state"]);
			if (state == (int) SocialItemState.kSocialItemStateRequest)
			{
				index = idx;
			}
        }

		return index;
	}
	
	/// <summary>
	/// Hides the dialog, clears its cells and slides the level map back in over 0.8 seconds. It may
	/// also move the current level into the range shown by the map.
	/// </summary>
	private void Dismiss()
	{
		CIGamePlayer.Instance().setAnimating(false);
		this.gameObject.SetActive(false);
		// Cells are destroyed here so the next opening starts empty even before OnEnable clears
		// the grid again.
		ClearScrollView();
		m_levelMapObject.SetActive(true);
        CIScreenshotGrab.SharedInstance().removeBlurBackground();
        CIGameManager.Instance().animateScreen(m_levelMapObject, iTween.Hash("x", 1, "time", 0.8));
	
		CILevelMapController levelMapController = m_levelMapObject.GetComponent<CILevelMapController>();
		
			// The map's "from" and "to" values give a range in which the start is included and the
			// end is not.
			int levelsCompleted = CIGameManager.Instance().getNumberOfLevelsCompleted();
			int startLevel = System.Convert.ToInt32(levelMapController.mCurrentZodiacSignInfo["from"]);
			int endLevel   = System.Convert.ToInt32(levelMapController.mCurrentZodiacSignInfo["to"]);
			
			// With start 10 and end 20, 14 levels completed makes 14 the current level. If 25 are
			// completed and the current level is 5, it is moved to 10; a current level already in
			// range is kept.
			if (levelsCompleted >= startLevel && 
				levelsCompleted < endLevel)
			{
				CIGamePlayer.Instance().mCurrentLevel = CIGameManager.Instance().getNumberOfLevelsCompleted();
			}
			else if (CIGamePlayer.Instance().mCurrentLevel < startLevel || 
				CIGamePlayer.Instance().mCurrentLevel >= endLevel) 
			{
				CIGamePlayer.Instance().mCurrentLevel = startLevel;
			}
			
		// Allows the move animation when the completed count is one below the start or lies inside
		// the range; with start 10, completed counts from 9 to 19 qualify.
		bool canAnimateMove = (levelsCompleted >= startLevel - 1 && 
			levelsCompleted < endLevel);
			
        if(canAnimateMove){
            levelMapController.showLevelMap(true,false,true);
        }
        else
        {
            levelMapController.showLevelMap(false, false,true);
        }
		// This call runs after the branch above, so showLevelMap is always called last with true
		// as its first argument.
		levelMapController.showLevelMap(true, false,true);
		
	}
	
	/// <summary>
	/// Same return to the level map as Dismiss, but the slide takes 0.1 seconds, the grid cells are
	/// kept, and showLevelMap is called only once.
	/// </summary>
	private void updateAndDismiss(){
		CIGamePlayer.Instance().setAnimating(false);
		this.gameObject.SetActive(false);
		m_levelMapObject.SetActive(true);
        CIScreenshotGrab.SharedInstance().removeBlurBackground();
        // A 0.1 second slide instead of Dismiss's 0.8 seconds.
        CIGameManager.Instance().animateScreen(m_levelMapObject, iTween.Hash("x", 1, "time",0.1));
	
		CILevelMapController levelMapController = m_levelMapObject.GetComponent<CILevelMapController>();
		
			int levelsCompleted = CIGameManager.Instance().getNumberOfLevelsCompleted();
			int startLevel = System.Convert.ToInt32(levelMapController.mCurrentZodiacSignInfo["from"]);
			int endLevel   = System.Convert.ToInt32(levelMapController.mCurrentZodiacSignInfo["to"]);
			
			if (levelsCompleted >= startLevel && 
				levelsCompleted < endLevel)
			{
				CIGamePlayer.Instance().mCurrentLevel = CIGameManager.Instance().getNumberOfLevelsCompleted();
			}
			else if (CIGamePlayer.Instance().mCurrentLevel < startLevel || 
				CIGamePlayer.Instance().mCurrentLevel >= endLevel) 
			{
				CIGamePlayer.Instance().mCurrentLevel = startLevel;
			}
			
		bool canAnimateMove = (levelsCompleted >= startLevel - 1 && 
			levelsCompleted < endLevel);
			
			if (canAnimateMove)
			{
				levelMapController.showLevelMap(true, false,true);
			}
			else
			{
				levelMapController.showLevelMap(false, false,true);
			}

	}
	
	/// <summary>
	/// Handles the reply to the message list request; it always stops the spinner, but builds cells
	/// only on success.
	/// </summary>
	private void MessageDownloadHandler(ServerResponse response)
	{
		// On failure m_myMessageList stays null, so later list lookups find nothing and no cells
		// are created.
		if (response.m_status == eResponseStatus.Success)
		{
			Dictionary<string, object> data = response.m_data as Dictionary<string, object>;
			m_myMessageList = data["items"] as List<object>;
            
			UpdateMessageScrollView();
			
		}
		
		// Runs on both success and failure so the spinner never keeps turning.
		m_activityIndicator.StopAnimating();
	}
	
	/// <summary>
	/// Applies the effects of a send reply, then shows success or failure feedback. The whole loop
	/// has to finish before the success feedback, because that step runs RefreshGrid and removes
	/// the sent entries this loop looks up.
	/// </summary>
	private void UpdateItemHandler(ServerResponse response, List<object> updateItemList)
	{
		if (response.m_status == eResponseStatus.Success)
		{
			// Follow requests among the sent ids are handled here, before the per-item loop.
			addFollowersIfAny(updateItemList);
			// Each sent id is matched again against the list by id rather than by position.
			for (int i = 0; i < updateItemList.Count; ++i)
			{
				string uniqueId = updateItemList[i] as string;
				// An id that is still a request was claimed by this send; any other state takes
				// the approved branch below.
				int idx = CanUseSocialItem(uniqueId);
				if (idx != -1) {
					// process for accepted
					Dictionary<string, object> itemDict = m_myMessageList[idx] as Dictionary<string, object>;
					int type = (int)System.Convert.ToDecimal(itemDict["type"]);
					switch ((SocialItemType)type)
					{
						case SocialItemType.kSocialItemTypeExtraMoves:
						{
							// Extra moves become a gift only when the item has a non-null "level".
							if (itemDict.ContainsKey ("level"))
							{
								object extraMovesLevel = itemDict["level"];
								if (null != extraMovesLevel)
								{
									int level            = (int) System.Convert.ToDecimal(extraMovesLevel);
									// Used as the sender id when reading "from" throws.
									string friendFBId	  = "100000000000001";
									try
									{
										friendFBId = itemDict["from"].ToString();
									}
									catch{}	
									// A gift for the same sender and level is added at most once.
									if (!isAlreadyExistInGiftConfig(friendFBId, level))
									{
										Dictionary<string, object> giftDict = new Dictionary<string, object>();
										giftDict.Add("level", level );
										// Each extra moves gift is stored with a count of 3.
										giftDict.Add("count", 3 );
										giftDict.Add("from", friendFBId  );
										Dictionary<string, object> gift = giftDict;
										CIGamePlayer.Instance().AddExtraMovesGiftInProgress(gift);
									}
								}
							}
						}
						break;
						
						case SocialItemType.kSocialItemTypeLives:
							// A claimed life request adds a SaveMe powerup.
							PowerupManager.SharedInstance().AddPowerup(PowerupType.kPowerupTypeSaveMe, 4, 1);
							break;

						default:
							DebugUtility.Log("Unknown SocialItemType!!");
							break;
					}
					// Logged for every claimed item; only lives and extra moves lead to an event
					// being sent.
					LogSocialItemClaimedFlurryEvent((SocialItemType)type);
				}
				else {
					// process for aproved
					int index = m_myMessageList.FindIndex((item) =>
			        {
			            Dictionary<string, object> itemDict = item as Dictionary<string, object>;
					    string itemId = itemDict["id"] as string;
			            return itemId.Equals(uniqueId);
			        } );

			        if (index != -1) {
			            Dictionary<string, object> itemDict = m_myMessageList[index] as Dictionary<string, object>;
			            int type = (int)System.Convert.ToDecimal(itemDict["type"]);
						if (type == (int) SocialItemType.kSocialItemTypeLives)
						{
                            DebugUtility.Log("*** Posting Lives Accepted");
							LogRequestAcceptedFlurryEvent();
						}	
			        }
				}
			}
            // Success feedback removes the ticked cells and fades the label; failure only fades
            // the label.
            ServerFeedbackDisplayAction(ServerFeebackState.eSuccessFul);
        }
        else
        {
            ServerFeedbackDisplayAction(ServerFeebackState.eFailed);
        }
	}
	
	/// <summary>
	/// Returns true when the player's in-progress extra moves gifts already hold one with the same
	/// level and sender id; a null gift list gives false.
	/// </summary>
	private bool isAlreadyExistInGiftConfig(string inFid, int inLevel)
	{
		bool isFound = false;
		CIGamePlayer player = CIGamePlayer.Instance();
		List<object> savedExtraMoveGifts = player.GetExtraMovesGiftInProgress();
		if( null != savedExtraMoveGifts)
		{
			for(int i = 0; i < savedExtraMoveGifts.Count; ++i)
			{
				Dictionary<string, object> itemDict = savedExtraMoveGifts[i] as Dictionary<string, object>;
	
				int level = (int) System.Convert.ToDecimal(itemDict["level"]);
				// Used when reading "from" throws, so such a gift matches only when inFid is this
				// same value.
				string friendFBId	  = "100000000000001";
				try
				{
					friendFBId = itemDict["from"].ToString();
				} catch{}
	
				// Both level and sender have to match; the scan stops at the first match.
				if (level == inLevel && inFid == friendFBId) {
					isFound = true;
					break;
				}
			}
		}
		return isFound;
	}
	
	/// <summary>
	/// Returns the sender to circular texture cache, creating the dictionary on first use.
	/// </summary>
	private Dictionary<string, object> GetMessageCellTexCache()
	{
		if (null == m_messageCellTexCache)
			m_messageCellTexCache = new Dictionary<string, object>();
		return m_messageCellTexCache;
	}

	/// <summary>
	/// Sets the picture of every cell registered for this sender. A null texture or an id with no
	/// registered holders is ignored.
	/// </summary>
	private void FBProfilePicDownlodHandler(string fbId, Texture2D texture)
	{
		// After OnDisable clears the holders, late downloads fail this check and change nothing.
		if ((null != texture) && m_fbProilePicHolders.ContainsKey(fbId))
		{
			List<object> holders = m_fbProilePicHolders[fbId] as List<object>;
			for (int i = 0; i < holders.Count; ++i)
			{
				object holder = holders[i];
				if (holder is MessageCell)
				{
					MessageCell profilePic = holder as MessageCell;
					Texture target = null;
					// The circular texture is built once per sender and then reused for every
					// further cell from that sender.
					Dictionary<string, object> textureCache = GetMessageCellTexCache();
					if (textureCache.ContainsKey(fbId))
					{
						target = textureCache[fbId] as Texture;
					}
					else
					{
						// The first cell's picture widget is passed when the circular texture is
						// built, and the result is shared through the cache.
						target = FacebookInterface.SharedInstance().GetCircularFBPicForSquareUITexture(texture, profilePic.m_picture);
						textureCache.Add(fbId, target);
					}
					profilePic.SetPictureDirect(target);
				}
				else
					DebugUtility.Log("MyMessagesController: Unknown holder type!!");
			}
		}	
	}
	
	/// <summary>
	/// Runs whenever a cell's checkbox changes, and once from OnEnable with false.
	/// </summary>
	private void OnMessageCellCheckStateChanged(bool isChecked)
	{
		// Unticking any single cell also turns check-all off.
		if (!isChecked && m_checkAll.value)
		{
			m_checkAll.value= false;
		}
		
		// Building the list here also runs the paywall bookkeeping in GetUpdateItemList on every
		// checkbox change.
		List<object> updateList = GetUpdateItemList();
		if (null == updateList || updateList.Count <= 0)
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
	/// Logs a lives request accepted event keyed by the player's current level.
	/// </summary>
	private void LogRequestAcceptedFlurryEvent()
	{
		FlurryInterface fInterface 	= FlurryInterface.SharedInstance();
		int level = CIGamePlayer.Instance().mCurrentLevel;
		Dictionary<string, string> eventDict = fInterface.FlurryDict;
		eventDict.Clear();
		// The level is padded to three digits, so level 7 gives "Level 007"; level 1234 keeps all
		// four digits.
		string lvString = "Level " + level.ToString("000");
		eventDict.Add(lvString, "Requests Accepted");
		
			fInterface.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFELifeRequest, level, false);


	}

	/// <summary>
	/// Logs a claim event keyed by the current level; lives map to a request claimed event and
	/// extra moves to a moves accepted event.
	/// </summary>
	private void LogSocialItemClaimedFlurryEvent(SocialItemType type)
	{
		FlurryInterface fInterface 	= FlurryInterface.SharedInstance();
		int level = CIGamePlayer.Instance().mCurrentLevel;
		Dictionary<string, string> eventDict = fInterface.FlurryDict;
		eventDict.Clear();
		string lvString = "Level " + level.ToString("000");
        // The default event is never logged, because other types return before LogLevelBasedEvent
        // is reached.
        FlurryEvent eventType = FlurryEvent.kFETest;
        string eventDescription = string.Empty;
		if (type == SocialItemType.kSocialItemTypeLives)
		{
            eventType = FlurryEvent.kFELifeRequest;
            eventDescription = "Requests Claimed";
		} else if (type == SocialItemType.kSocialItemTypeExtraMoves)
        {
            eventType = FlurryEvent.kFEMovesSent;
            eventDescription = "Moves Accepted";
        } else
        {
            // Other types leave without logging, but the shared analytics dictionary has already
            // been cleared.
            return;
        }
        
        eventDict.Add(lvString, eventDescription);
        fInterface.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter, eventType, level, false);
	}

}
