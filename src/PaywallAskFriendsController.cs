/*
 * Drives a paywall panel where the player asks friends for help to unlock more levels. On enable
 * it resets the labels and main button to the ask state, subscribes to profile-picture downloads
 * and requests the player's messages. MessageDownloadHandler hands each paywall request in the
 * sent state to PaywallManager and logs a success event when a paywall reaches three helping
 * friends. It then fills m_myMessageList, which UpdateMessageScrollView shows as up to three names
 * and pictures. With three or more entries the main button switches to sending the request ids,
 * enabling the paywall and dismissing to the unlock-more-levels view. m_isUpdatingItem blocks
 * Close while a server call is pending.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zalretra.LocalizationManager;
using Zalretra.Utilities;
using Zalretra.GamePlayer;
using Zalretra.GameManager;
using Zalretra.GameEngine;

public class PaywallAskFriendsController : MonoBehaviour
{
    /// <summary>
    /// Selects what the main button does: start the ask-friends flow, or send the collected
    /// approvals to the server.
    /// </summary>
    private enum ButtonAction
    {
        kAskFriend,
        kSendUpdate
    }

	public AudioClip			mClickSound;
	public GameObject			mUnlockMoreLevels;
	public UIButton				mAskFriends;
	public AskFriendsDialog	    mAskFriendsDialog;
	/// <summary>
	/// mFriendTextures and mFriendNameLabels are indexed in step by UpdateMessageScrollView using
	/// slots 0 to 2. Each array therefore needs at least three entries once three or more messages
	/// are listed.
	/// </summary>
	public UITexture[]			mFriendTextures = null;
	public UILabel				mAskFriends_Header;
	public UILabel				mAskFriends_Description;
	public ActivityIndicator	mActivityIndicator;
	public UILabel[]			mFriendNameLabels = null;

    /// <summary>
    /// Set back to kAskFriend on every enable. UpdateMessageScrollView switches it to kSendUpdate
    /// once three messages are listed.
    /// </summary>
    ButtonAction m_mainButtonAction = ButtonAction.kAskFriend;
    public UILabel m_mainButtonLabel;

    //Caches profile pictures associated with friend's id
    private Dictionary<string, object> m_fbProilePicHolders = null;
    //holds my paywall messages for till aprovals are collected
    private List<object> m_myMessageList = null;

    //Indicates whether approval or send request is in progress
	private bool	m_isUpdatingItem = false;
	
	//-------------------------------------Callbacks-----------------------------------------
	
    private static System.Action<ServerResponse> nw;
	
    //--------------------------------Game Loop Functions-------------------------------------
	
    void Awake () 
    {
        // Both collections are created once here. OnDisable only clears them, so they are reused
        // across enable cycles until OnDestroy drops them.
        Reset();
    }

    void intializeFriendNames()
    {
		for(int ii = 0; ii < mFriendNameLabels.Length; ++ii)
		{
			UILabel label		=	mFriendNameLabels[ii];
            label.text			=	string.Empty;
		}
	}

	void OnEnable () 
    {
		intializeFriendNames();
		m_isUpdatingItem					=	false;
		mActivityIndicator.StopAnimating();
        m_mainButtonAction                  =	ButtonAction.kAskFriend;
        m_mainButtonLabel.text              =	CILocalizationManager.Instance().Get("askfriendtext_header");
        mAskFriends.normalSprite            =	"blue_button_normal";
        mAskFriends.pressedSprite           =	"blue_button_press";
        mAskFriends_Header.text             =	CILocalizationManager.Instance().Get("askfriendtext_header");
		mAskFriends_Description.text		=	CILocalizationManager.Instance().Get("quest_askfriends");	
		
        (mAskFriends.gameObject.GetComponent<UISprite>() as UISprite).spriteName    =	"blue_button_normal";
        // Subscribed on each enable and removed in OnDisable, so the handler is registered only
        // while the panel is active.
        FBProfilePicTextureCache.OnFBProfilePicDownloded						    +=	FBProfilePicDownlodHandler;
        // Close is refused until MessageDownloadHandler clears this flag, which it does on both
        // success and failure.
        m_isUpdatingItem														    =	true;
        mActivityIndicator.StartAnimating();
        // The reply goes to the ServerResponse overload of MessageDownloadHandler.
        ServerInterface.SharedInstance().GetMyMessages(MessageDownloadHandler, true);
    }
	
    void OnDisable() 
    {
        if(null != m_fbProilePicHolders)
        {
            m_fbProilePicHolders.Clear();
        }
        // Emptying the list and the holder map lets the next enable rebuild both from a fresh
        // download.
        m_myMessageList.Clear();

        foreach(UITexture texture in mFriendTextures)
        {
            // Passing null disables each texture and shows its square fallback sprite.
            UpdateUserProfilePic(texture, null);
        }
        FBProfilePicTextureCache.OnFBProfilePicDownloded -= FBProfilePicDownlodHandler;
    }
	
    void OnDestroy() 
    {
        m_myMessageList			    =	null;
        m_fbProilePicHolders	    =	null;
    }
	
    // ----------------------CallBacks--------------------

    public void Close()
    {
        // Ignored while a server call is pending or the player reports an animation, so the panel
        // cannot be dismissed mid-request.
        if(m_isUpdatingItem)
        {
            return;
        }

        if(CIGamePlayer.Instance().isAnimating())
        {
            return;
        }
        CIUtilities.PlaySound (mClickSound);
        Dismiss();
    }
	
	// Ask my friends only
	public void askFriendAction()
	{
		CIMainController.Instance().playClickSound();

        if(m_mainButtonAction == ButtonAction.kAskFriend)
        {
            FacebookInterface fbInstance    =	FacebookInterface.SharedInstance();

            // A running indicator means a login or online check from an earlier tap is still
            // pending, so the repeated tap is dropped. The online-check callback in
            // ShowAskFriendsDialog stops it.
            if (mActivityIndicator.IsAnimating())
            {
                return;
            }
            mActivityIndicator.StartAnimating();

            if(fbInstance.isSessionValid())
            {
                ShowAskFriendsDialog();
            }
            else
            {
                // Without a valid session, login runs first. The dialog is shown only when login
                // reports LoginSuccessfull; otherwise the result is only logged.
                fbInstance.login((object obj) =>
				{
					FbLoginState	state	=	(FbLoginState)obj;
				
					if( state == FbLoginState.LoginSuccessfull )
                	{
                        DebugUtility.Log("PaywallAskFriends: FB Login Successful");
	                    ShowAskFriendsDialog();
					}
					else
					{
						DebugUtility.Log("PaywallAskFriends: FB Login Failed");
					}
					
				},true);
            }
        }
        else
        {
            // In the send state the flag blocks Close until the server replies. On success the
            // paywall is enabled and the current level is set to the completed count. Paywall
            // requests to installed friends are then removed and the panel is dismissed.
            m_isUpdatingItem    =	true;
            //Update the paywall request
            mActivityIndicator.StartAnimating();
            List<object> requestIdList = GetThreePaywallApprovals();
            ServerInterface.SharedInstance().UpdateSocialItem(requestIdList, response =>
            {
                if(response.m_status == eResponseStatus.Success)
                {
                    PaywallManager.SharedInstance().EnablePaywall(PaywallManager.SharedInstance().mCurrentPaywall);
                    CIGamePlayer.Instance().mCurrentLevel   =	CIGameManager.Instance().getNumberOfLevelsCompleted();
                    ServerInterface.SharedInstance().RemovePayWallRequests(FacebookInterface.SharedInstance().getInstalledFriendsIds(),rep => 
                    {
                        if(rep.m_status == eResponseStatus.Success)
                        {
                            DebugUtility.Log("Success");
                        }
                        else
                        {
                            DebugUtility.Log("fail");
                        }
                    }, true);    
                    Dismiss();
                }
                // On failure the panel stays open in the send state, with the flag and indicator
                // reset so the player can retry or close.
                m_isUpdatingItem                                        =	false;
                mActivityIndicator.StopAnimating();
            }, false);
        }
	}

//--------------------------------------------
//---------Custom Callbacks-------------------	
    void MessageDownloadHandler(ServerResponse response)
    {
        if(response.m_status == eResponseStatus.Success)
        {
            // The reply data must be a dictionary holding an items list. Each item's type and
            // item_state are numbers read through a decimal conversion.
            Dictionary<string, object>	dict                =	response.m_data as Dictionary<string, object>;
            List<object>				itemsReceivedByMeList	=	dict["items"] as List<object>;

            if(null != itemsReceivedByMeList)
            {
                int numberOfItemsRecieved   =	itemsReceivedByMeList.Count;

                for(int i = 0; i < numberOfItemsRecieved; ++i)
                {
                    Dictionary<string, object> 	itemReceivedByMe    =	itemsReceivedByMeList[i] as Dictionary<string, object>;
                    //It must be paywall type always
                    int 						itemType            =	(int)System.Convert.ToDecimal(itemReceivedByMe["type"]);
                    int 						itemCurrentState    =	(int)System.Convert.ToDecimal(itemReceivedByMe["item_state"]);

                    if( ( itemType == (int)SocialItemType.kSocialItemTypePaywall )
                     && ( itemCurrentState == (int)SocialItemState.kSocialItemStateRequestSent ) )
                    {
                        // The level checked is the completed count plus one: for example, with 11
                        // levels completed GetPaywallTypeAfterLevel is asked about level 12. A
                        // result of -1 means no paywall, and the item is skipped.
                        int 					currentLevel	=	CIGameManager.Instance().getNumberOfLevelsCompleted();
                        currentLevel++;
                        int 				paywallType			=	PaywallManager.SharedInstance().GetPaywallTypeAfterLevel(currentLevel);
                        // The friend count is rechecked only when addHelpedFriendsDetails accepts
                        // this item.
                        if((-1 != paywallType) && (PaywallManager.SharedInstance().addHelpedFriendsDetails((PaywallType)paywallType, itemReceivedByMe)))
                        {
                            //Check whether we have already recieved 3 requests
                            int 					currentFriendsCount	=	0;
                            List<object> 			friends 			=	null;
                            // Any failure reading or casting the stored friends list counts as
                            // zero friends, so no success event is logged for that item.
                            try
                            {
                                PaywallManager 		paywallInstance		=	PaywallManager.SharedInstance();

                                if(-1 != paywallType)
                                {
                                    friends							=	(List<object>)PaywallManager.SharedInstance().GetPaywallValue((PaywallType)paywallType, PaywallParam.kPaywallParamFrndsDetails);
                                    currentFriendsCount				=	friends.Count;
                                }
                            }catch
                            {
                                currentFriendsCount					=	0;
                            }

                            // With three or more friends recorded, pending requests are removed
                            // when a session is valid and a success event is logged. For AB test
                            // type B a second event is also logged.
                            if( currentFriendsCount >= 3
                            && (-1 != paywallType) )
                            {
                                //Remove all nofications
                                if(FacebookInterface.SharedInstance().isSessionValid())
                                {
                                    ServerInterface.SharedInstance().RemovePayWallRequests(FacebookInterface.SharedInstance().getInstalledFriendsIds(),null, true);
                                }

                                //Log an event to display paywall success
                                FlurryInterface fsi					=	FlurryInterface.SharedInstance();
                                Dictionary<string, string> flurryDict 	=	fsi.FlurryDict;
                                // The shared parameter dictionary is cleared first so only the
                                // current paywall's parameter goes with the event.
                                flurryDict.Clear ();
                                string paywallParam					=	PaywallManager.SharedInstance().GetFlurryParameterForPaywall(PaywallManager.SharedInstance().mCurrentPaywall);
                                flurryDict.Add(paywallParam, "Invited 3 Friends");
                                fsi.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEPaywallSuccess, false);

                                if( GameConfigManager.SharedInstance().GetABTestType() == ABTestType.kTypeB)
                                {
                                    fsi.LogEvent(FlurryEventType.kFlurryEventWithParameter,FlurryEvent.kFEVCPaywallSuccess, false);
                                }
                            }
                        }
                    }
                }
            }
            //Pass the final list
            MessageDownloadHandler((List<object>)PaywallManager.SharedInstance().GetPaywallValue(PaywallManager.SharedInstance().mCurrentPaywall, PaywallParam.kPaywallParamFrndsDetails));
        }
        else
        {
            // On failure only the indicator stops; the list and view keep their earlier contents.
            mActivityIndicator.StopAnimating();
        }

        m_isUpdatingItem	=	false;
    }
	
    /// <summary>
    /// Receives the current paywall's stored friends details from the ServerResponse overload. Each
    /// entry that is a paywall item in the sent state is appended to m_myMessageList, then the view
    /// is refreshed. A null list still refreshes and clears the busy state.
    /// </summary>
    void MessageDownloadHandler(List<object> response)
    {
        List<object>			itemsReceivedByMeList	=	response;

        if(null != itemsReceivedByMeList)
        {
            int 				numberOfItemsRecieved	=	itemsReceivedByMeList.Count;

            for(int i = 0; i < numberOfItemsRecieved; ++i)
            {
                Dictionary<string, object> 	itemReceivedByMe	=	itemsReceivedByMeList[i] as Dictionary<string, object>;
                //It must be paywall type always
                int 						itemType			=	(int)System.Convert.ToDecimal(itemReceivedByMe["type"]);
                int 						itemCurrentState	=	(int)System.Convert.ToDecimal(itemReceivedByMe["item_state"]);

                if( ( itemType == (int)SocialItemType.kSocialItemTypePaywall )
                     && ( itemCurrentState == (int)SocialItemState.kSocialItemStateRequestSent ) )
                {
                    // m_myMessageList is emptied only in OnDisable.
                    m_myMessageList.Add(itemReceivedByMe);
                }
            }
        }
        UpdateMessageScrollView();
        m_isUpdatingItem	=	false;
        mActivityIndicator.StopAnimating();
    }

    void Reset()
    {
        m_myMessageList					=	new List<object>();
        m_fbProilePicHolders			=	new Dictionary<string, object>();
    }
	
	/// <summary>
	/// Registers the texture under this id, then either applies a cached texture at once or asks
	/// the cache to fetch it. A fetched texture arrives later through the download event, and
	/// FBProfilePicDownlodHandler applies it.
	/// </summary>
	private void DisplayFBProfilePicture(string userId, UITexture cell)
    {
		AddFBProfilePicHolder(userId, cell);
		Texture2D source 											=	FBProfilePicTextureCache.SharedInstance().GetTextureInCache(userId);
		
		if(null == source)
		{
            //Caches the picture to the disk
			FBProfilePicTextureCache.SharedInstance().AddTextureToCache(userId);
		}
		else
		{
			FBProfilePicDownlodHandler(userId,source);
		}
	}
	
	/// <summary>
	/// Keeps a list of widgets per id so one download can update several of them. A repeated id
	/// appends to its existing list.
	/// </summary>
	private void AddFBProfilePicHolder(string fbId, object holder)
    {
		if(m_fbProilePicHolders.ContainsKey(fbId))
		{
			List<object>	picHolders				=	m_fbProilePicHolders[fbId] as List<object>;
			picHolders.Add(holder);
		}
		else
		{
			m_fbProilePicHolders.Add(fbId,new List<object>{holder});
		}
	}
	
	//Called by MessageDownloadHandler to update UI with friends' names and profile pictures
	void UpdateMessageScrollView()
	{
		if(null != m_myMessageList)
		{
			// Three or more messages switch the panel to the help-received state: green button,
			// continue label, help-received texts and the kSendUpdate action. Fewer messages leave
			// the ask state set in OnEnable.
			if(m_myMessageList.Count >= 3 )
			{
                m_mainButtonLabel.text															=	CILocalizationManager.Instance().Get("continue");
				mAskFriends.normalSprite														=	"green_button_normal";
				mAskFriends.pressedSprite														=	"green_button_press";
				mAskFriends_Header.text															=	CILocalizationManager.Instance().Get("help_recieved");
				mAskFriends_Description.text													=	CILocalizationManager.Instance().Get("help_recieved_description");
				
				(mAskFriends.gameObject.GetComponent<UISprite>() as UISprite).spriteName		=	"green_button_normal";
                m_mainButtonAction                                                              =	ButtonAction.kSendUpdate;
	       }
			
			// At most three entries are shown, each using the label and texture at the same index.
			for(int i = 0;i < m_myMessageList.Count && i < 3;++i)
			{
				Dictionary<string, object> dict			=	m_myMessageList[i] as Dictionary<string, object>;
				string 						from		=	dict["from"] as string;
				string 						nm			=	dict["name"] as string;
				// Split(null) splits on whitespace, so only the first word of the name is shown;
				// for example "First Last" shows "First".
				string[] 					separtor	=	nm.Split(null);
				
				if(null != separtor && separtor.Length > 0)
				{
					nm										=	separtor[0];
				}
				
				UpdateFriendsName(nm, mFriendNameLabels[i]);
				DisplayFBProfilePicture(from, mFriendTextures[i]);
			}
		}
	}
	
    //------------------Start of UIGridVariable Updates-------
    //Called by Updated Scroll view
	void UpdateFriendsName(string inName, UILabel inLabel)
    {
        // A CIMarqueeEffect is added only when the label lacks one, so repeated refreshes don't
        // stack components.
        inLabel.text                                            =	inName;
        CIMarqueeEffect marqueeEffect	                        =	inLabel.gameObject.GetComponent<CIMarqueeEffect>();
        if(null == marqueeEffect)
        {
            inLabel.gameObject.AddComponent<CIMarqueeEffect>();
        }
    }
    //------------------End of UIGrid Variable Updates---------
	
    List<object> GetThreePaywallApprovals()
    {
        // Collects the id of every entry in m_myMessageList, however many there are. The result is
        // sent as-is by the send action in askFriendAction.
        List<object> 	requestIdList	=	new List<object>();
        
        for(int i = 0; i < m_myMessageList.Count;++i)
        {
            var												itemData				=	m_myMessageList[i] as Dictionary<string, object>;
            string											itemId					=	itemData["id"] as string;
			requestIdList.Add(itemId);
        }
		
		return requestIdList;
    }
	
	//Callbacks
	//---------------Display Invite Friends------------------------------
	private void ShowAskFriendsDialog()
    {
        // The callback stops the indicator started in askFriendAction. When online, it shows the
        // invite alert if shouldShowInviteFriendsDialogue returns true, otherwise the ask dialog.
        // When offline it shows a no-network alert. Any other state does nothing beyond stopping
        // the indicator.
        FacebookInterface.SharedInstance().isUserOnline((object obj) => 
		{
            mActivityIndicator.StopAnimating();

            FbUserState     state                                     = (FbUserState)obj;

            if(state == FbUserState.Online)
            {
                if(mAskFriendsDialog.shouldShowInviteFriendsDialogue(SocialItemType.kSocialItemTypePaywall, m_myMessageList))
                {
                    showInviteFriendsDialog();
                }
                else
                {
                    mAskFriendsDialog.Show();
                }
            }
            else if (state == FbUserState.Offline)
            {
                showNoNetworkAlert();
            }
		});
    }

    void inviteNowAlertClicked(AlertCloseStatus inState)
    {
        if( inState == AlertCloseStatus.kAlertCloseStatusOk)
        {
            // Only an OK close opens the invite dialog, whose result comes back in
            // inviteFriendsCallBack.
            FacebookInterface.SharedInstance().showInviteFriendsDialogue(inviteFriendsCallBack);
        }
    }

    void showNoNetworkAlert()
    {
        AlertController alertController				=	AlertController.SharedInstance();
        if(null != alertController)
        {
            string		messageString               =	CILocalizationManager.Instance().Get("no_network_message");
            string		titleString                 =	CILocalizationManager.Instance().Get("network_text");
            string      buttonString                =	CILocalizationManager.Instance().Get("ok");
            alertController.Init(titleString, messageString, null, null, buttonString, AlertCloseButtonStatus.kDisplayClose);
            alertController.m_alertType             =	AlertType.kAlertTypeSimple;
            alertController.Show();
        }
    }
	
    void inviteFriendsCallBack(object obj)
    {
        // obj is read as the number of invites sent. Nothing happens unless it is positive and the
        // invite offer is available.
        int value		=	Convert.ToInt16(obj);
        if(value > 0 && Zalretra.Utilities.CIUtilities.isInviteFriendsOfferAvailable())
        {
            PlayerPrefs.SetString("InvitedDate", DateTime.Now.Date.ToString());

            // Uses the first invite_bonus entry in game settings; for example, count 5 with 3
            // invites adds 15 to the stored cash_balance and shows 15 in the alert.
            List<object>	inviteBonus         =	(List<object>)CIGameEngine.Instance().mGameSettings["invite_bonus"];
            Dictionary<string, object> dict		=	(Dictionary<string, object>)inviteBonus[0];
            int 			boltBonus			=	Convert.ToInt32(dict["count"]);

            //Bonus is the configured count times the number of invites sent
            int boltsBalance					=	CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);
            boltBonus							*=	value;
            CIGamePlayer.Instance().SetIntInProgress("cash_balance", boltsBalance + boltBonus);
            showInviteFrndsBonus(boltBonus);
        }
    }
    
    void showInviteFrndsBonus(int count)
    {
        List<object>	inviteBonus     =	(List<object>)CIGameEngine.Instance().mGameSettings["invite_bonus"];

        string 			description;
        string 			title			=	CILocalizationManager.Instance().Get( "invite_bonus" );
        string 			exitText		=	CILocalizationManager.Instance().Get( "continue" );
        string 			image;

        string			currencyText	=	CILocalizationManager.Instance().Get("Bolts");
        // The bonus fills the first format slot and the localized currency name the second.
        description						=	String.Format(CILocalizationManager.Instance().Get("invite_bonus_message"), count, currencyText);
        image							=	"Bolts_header";

        const string	imageBundleName	=	"bolt";

        AlertController alertController				=	AlertController.SharedInstance();

        if(null != alertController)
        {
            alertController.InitAlertWithImage(title, description, imageBundleName, CILocalizationManager.Instance().Get(image), inviteBonusCompleted, null, exitText, null, count, AlertCloseButtonStatus.kDisplayClose);
            alertController.m_alertType				=	AlertType.kAlertTypeWithImage;
            // The alert is shown only by postShowInviteBonus, which is passed to addBlurBackground
            // as its callback.
            CIScreenshotGrab.SharedInstance().addBlurBackground(postShowInviteBonus, 1001);
        }
    }
	
    void inviteBonusCompleted(AlertCloseStatus closeStatus)
    {
        DebugUtility.Log("BONUS COMPLETED");
    }

    void postShowInviteBonus()
    {
        AlertController alertController				=	AlertController.SharedInstance();
        alertController.Show();
    }
	
	public void showInviteFriendsDialog()
	{
		AlertController alertController    			= 	AlertController.SharedInstance();
        
        if(alertController)
        {
            string         title                     =   CILocalizationManager.Instance().Get("invite_title");
            string         description               =   CILocalizationManager.Instance().Get("invite_tip");
            string         buttonLabel               =   CILocalizationManager.Instance().Get("invite_friends_label");
            string         buttonImageName           =   "invite_friends";
            string         incompleteLabel           =   string.Empty;
			
			alertController.InitAlertWithImage(title, description, buttonImageName, incompleteLabel,inviteNowAlertClicked, null, buttonLabel, null, 0,AlertCloseButtonStatus.kDisplayClose);
            alertController.m_alertType            		=   AlertType.KAlertTypeInviteFriends;
            alertController.setButtonColor(new Color(0.2314f, 0.349f, 0.596f));	//fb buttton color
            alertController.Show();
        }
	}

    /// <summary>
    /// Hides this panel, activates mUnlockMoreLevels and passes it to animateDialog with x -1 over
    /// 0.8 seconds.
    /// </summary>
    void Dismiss()
    {
		NGUITools.SetActive(gameObject, false);
		NGUITools.SetActive(mUnlockMoreLevels, true);
		CIGameManager.Instance().animateDialog(mUnlockMoreLevels, iTween.Hash("x", -1, "time", 0.8));
    }
	
	//Update a given texture widget or backup square sprite
	void UpdateUserProfilePic(UITexture textureComponent,Texture tex)
    {
        // A null component is ignored. Without a texture the widget is disabled and its square
        // sprite shown as a fallback; with one, the texture is displayed and the sprite hidden.
        if( null != textureComponent )
		{
        	UISprite square					=	textureComponent.gameObject.GetComponent<UISprite>();
			
			if(tex == null)
			{
				textureComponent.enabled	=	false;
				FacebookInterface.SharedInstance().DisplayFBPicOnSquareUITexture(null,textureComponent);
				square.enabled				=	true;
			}
			else
			{
				textureComponent.enabled	=	true;
				FacebookInterface.SharedInstance().DisplayFBPicOnSquareUITexture(tex,textureComponent);
				square.enabled				=	false;
			}
		}
	}

    void FBProfilePicDownlodHandler(string fbId, Texture2D texture)
    {
        // Ignores null textures and ids this panel has not registered. Every widget registered
        // under the id gets the texture; any other holder type is only logged.
        if((null != texture) && m_fbProilePicHolders.ContainsKey(fbId))
        {
            List<object> picHolders         =   m_fbProilePicHolders[fbId] as List<object>;
			
			int count						=	picHolders.Count;
            for(int i = 0; i < count; ++i )
            {
                object obj                  =   picHolders[i];
                if(obj is UITexture)
                {
                    UITexture uiTexture     =   obj as UITexture;
                    UpdateUserProfilePic(uiTexture, texture);
                }
                else
                {
                    DebugUtility.Log("PaywallAskFriendsController: Unknown holder type!!");
                }
            }
        }
    }
}
