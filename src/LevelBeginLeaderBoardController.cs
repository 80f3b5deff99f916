/*
 * Builds the leaderboard shown before a level starts by filling an NGUI grid with one cell per
 * score entry. On enable it clears the grid. With a Facebook session it fetches installed friends
 * and requests their scores; without one it sends a followers request. Both server handlers drop
 * entries below the level's target score, narrow the list with filterFriendsHighScore, cache it
 * per level in a JSON dictionary, order it with SortMyScoreInHighScores and render it in
 * UpdateLeaderboardUI. A failed request falls back to the cached list plus the player's locally
 * stored score. Rendering also settles the level's crown, and m_fbProilePicHolders routes
 * downloaded profile pictures back to waiting cells and the refill button.
 */
using UnityEngine;
using System.IO;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class LevelBeginLeaderBoardController : MonoBehaviour {
    /// <summary>
    /// Grid whose children are the rows. ClearScrollView empties it and UpdateLeaderboardUI refills
    /// it, so a child's index matches the entry's position in m_friendsHighScoreList. The index is
    /// shifted by one when the login row is inserted as the first child.
    /// </summary>
    public UIGrid               m_scrollviewGrid;
    public UIScrollView         m_scrollview;
    public GameObject           m_highscoreLabel;
    /// <summary>
    /// Refill hints button. Its sprite depends on whether a session exists, and it can carry the
    /// profile picture of the friend whose hints were taken. Every use in this class is guarded by
    /// a null check.
    /// </summary>
    public PowerupButton        m_refillButton;
    
    /// <summary>
    /// Base sprite names joined with kNormalSuffix or kPressedSuffix in UpdateRefillButtonSprite:
    /// the invite-friends art without a session, the refill art with one.
    /// </summary>
    private const string kRefillInviteFriends   =   "addfriends";
    private const string kRefillHints           =   "refill";
    private const string kNormalSuffix          =   "_normal";
    private const string kPressedSuffix         =   "_press";

    public  int                 m_maxUsersInLeaderboard = 10;
    /// <summary>
    /// Current score entries. Each is a Dictionary with "fbid", "name" and "score" keys, plus
    /// "follower" in some responses. It is replaced by each server response or by the cached list,
    /// and OnEnable sets it to null until one arrives.
    /// </summary>
    private List<object>        m_friendsHighScoreList;
    /// <summary>
    /// Copy of the ordered score list handed out by GetInGameFriendsList. It is refilled at the end
    /// of every SortMyScoreInHighScores() call.
    /// </summary>
    private List<object>        mInGameFriendsList;
    private List<object>        m_friendsHintList;
    /// <summary>
    /// Position of the player's entry found in UpdateLeaderboardUI, or -1 when absent. It decides
    /// the crown branches and, with the login-row offset, which grid row moveCrown animates.
    /// </summary>
    private int                 mUserIndex              =   -1;
    public GameObject           m_fblogincontainer;
    /// <summary>
    /// Maps a profile id to a List&lt;object&gt; of PowerupButton or LeaderboardCell objects
    /// waiting for that id's picture. It is filled by AddFBProfilePicHolder and emptied in
    /// OnDisable.
    /// </summary>
    private Dictionary<string, object> m_fbProilePicHolders;
    /// <summary>
    /// Grid child index of the first followers cell in kFollow state. centerOnFollowers sets it and
    /// InvokeFollowerTip reads it once centering ends.
    /// </summary>
    private int                 centerOnIndex = -1;

    public  UIRootAdjustment    mRoot;
    public  ActivityIndicator   mActivityIndicator;
    /// <summary>
    /// Parsed cache in which keys "level_N" map to that level's score list. It is read in Awake or
    /// on demand and rewritten after each successful server response.
    /// </summary>
    private Dictionary<string, object> mLeaderBoardFile;
    public  FollowersLeaderBoardController mFollowersLeaderBoard;

    /// <summary>
    /// True while the shown list came from the cache rather than the server. It blocks awarding a
    /// new crown, skips recording a crown in level progress, and makes GetInGameFriendsList return
    /// null.
    /// </summary>
    public bool isOfflineLeaderBoard = false;

    //Added code for saving file
    private void readLeaderBoardDataFromFile()
    {
        // A missing file leaves an empty cache instead of an error.
        string path             =   Application.persistentDataPath + "/LeaderBoard.json";
        if (File.Exists(path))
        {
            // The bytes from CIUtilities.Load are decoded as UTF-8 and parsed with MiniJSON. If
            // the text is not a JSON object, the 'as' cast leaves mLeaderBoardFile null, and
            // getLeaderBoardFromFileForLevel then reads the file again.
            string strLevelList =   Encoding.UTF8.GetString(Zalretra.Utilities.CIUtilities.Load(path));
            mLeaderBoardFile    =   MiniJSON.Json.Deserialize(strLevelList) as Dictionary<string, object>;
        }
        else
        {
            mLeaderBoardFile    =   new Dictionary<string, object>();
        }
    }
    //till here
    void Awake()
    {
        // Allocates the lists and the picture-holder map first. OnDisable calls Clear on
        // m_fbProilePicHolders, which would throw on a null map.
        Reset();

        //Added code for saving file
        readLeaderBoardDataFromFile();
        //till here
 
        if (mRoot.mScale > 1.0f)
        {
            Vector3 scrollPos           =   new Vector3(0.0f, 0.0f, 0.0f);
            scrollPos                   =   m_scrollview.gameObject.transform.localPosition;
            scrollPos.y                 =   30.0f;
        }
    }

    //Added code for saving file
    void saveLeaderBoardToFile()
    {
        string path =  "LeaderBoard.json" ;
        // Serializes the whole dictionary, every cached level included, and writes it as UTF-8
        // bytes; a single level is never written alone.
        string js   =   MiniJSON.Json.Serialize(mLeaderBoardFile);
        Zalretra.Utilities.CIUtilities.Save(path, Encoding.UTF8.GetBytes(js));
    }
    //till here

    void showFirstCrownAlert()
    {
        // Queued through the blur-background callback in UpdateLeaderboardUI the first time the
        // player's own entry takes the top row. Title, body and OK text are localized, and the
        // alert uses the "firstCrown" image.
        AlertController alert                   =   AlertController.SharedInstance();
        if (null != alert)
        {
            string str                          =   Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("crown_details");
            string title                        =   Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("first_crown_header");
            string okText                       =   Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("ok");

            alert.InitAlertWithImage(title, str, "firstCrown", string.Empty, null, null, okText, null, 0, AlertCloseButtonStatus.kDisplayClose);
            alert.m_alertType                   =   AlertType.kAlertTypeWithImage;
            alert.Show();
        }
    }

    //Added code for saving file
    public List<object> getLeaderBoardFromFileForLevel(int level)
    {
        // Starts as an empty list, so a level with no cached entry yields an empty list rather
        // than null.
        List<object>        returnhighScoresList    =   new List<object>();

        string levelKey                             =   "level_" + level.ToString();
        // A cache that is null or has no levels triggers a new read of the file. Once any level is
        // cached, the file is not read again here.
        if (mLeaderBoardFile == null || mLeaderBoardFile.Count < 1)
        {
            readLeaderBoardDataFromFile();
        }
        // A missing key (KeyNotFoundException), a value of another type (InvalidCastException) or
        // a null cache (NullReferenceException) is swallowed, and the empty list above is
        // returned. A found list is returned by reference, so a caller that appends to it also
        // changes the cached copy.
        try
        {
            returnhighScoresList                    =   (List<object>)mLeaderBoardFile[levelKey];
        }
        catch
        {

        }

        return returnhighScoresList;
    }
    //till here

    void OnDestroy()
    {
        // Drops the references to the score, friend, hint and picture-holder collections when the
        // component is destroyed.
        m_friendsHighScoreList          =   null;
        mInGameFriendsList              =   null;
        m_friendsHintList               =   null;
        m_fbProilePicHolders            =   null;
    }

    //for leaderboad slide animation
    private void updateFBLeaderboard(float inValue)
    {
        // Called by iTween.ValueTo on each update with a value from 0 to 1. It fades in the
        // UIPanel that parents the grid.
        UIPanel localpanel              =   m_scrollviewGrid.gameObject.transform.parent.GetComponent<UIPanel>();
        localpanel.alpha                =   inValue;
    }

    /// <summary>
    /// Builds an entry for the player from the locally stored score for the current level. The
    /// empty fbid and the name "Me" let UpdateLeaderboardUI and addUserEntryInLeaderBoard recognise
    /// it. A stored score of 0 means no entry, so null is returned. The rank of 1 is not what is
    /// displayed, because rows are ranked by position.
    /// </summary>
    Dictionary<string, object> getUserPreviousScore()
    {
        int     userScoreForLevel       =   0;

        userScoreForLevel               =   Zalretra.GameManager.CIGameManager.Instance().getUserScoreForLevel(Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel);

        if (userScoreForLevel != 0)
        {
            Dictionary<string, object> me       =   new Dictionary<string, object>();

            me.Add("fbid", string.Empty);
            me.Add("name", "Me");
            me.Add("rank", 1);
            me.Add("score", userScoreForLevel);
            return me;
        }
        
        return null;
    }

    /// <summary>
    /// Hides the down-arrow hint on every grid child that has a LeaderboardCell. centerOnFollowers
    /// hooks it to the scroll view's drag start, so the arrow shown by InvokeFollowerTip disappears
    /// once the player scrolls.
    /// </summary>
    public void disableDownArrowForAll()
    {
        for (int i = 0; i < m_scrollviewGrid.transform.childCount; i++)
        {
            GameObject gameObj                  =   m_scrollviewGrid.transform.GetChild(i).gameObject;
            if (gameObj.GetComponent<LeaderboardCell>() != null)
            {
                gameObj.GetComponent<LeaderboardCell>().setDownArrowVisiblity(false);
            }
        }
    }

    public void centerOnFollowers()
    {
        // Scans grid children in order and stops at the first followers cell whose status is
        // kFollow. If none is found, centerOnIndex stays -1 and nothing is subscribed or centered.
        centerOnIndex       =    -1;
        for (int i = 0; i < m_scrollviewGrid.transform.childCount; i++)
        {
            GameObject gameObj              =   m_scrollviewGrid.transform.GetChild(i).gameObject;
            if (gameObj.GetComponent<FollowersCell>() != null)
            {
                FollowerCellStatus status   =   gameObj.GetComponent<FollowersCell>().getFollowersCellStatus();
                if (status == FollowerCellStatus.kFollow)
                {
                    centerOnIndex           =   i;
                    break;
                }
            }
        }
        if (centerOnIndex >= 0)
        {
            // Each handler is removed before it is added, so repeated calls leave a single
            // subscription from this method.
            m_scrollviewGrid.GetComponent<UICenterOnChild>().onFinished -= InvokeFollowerTip;
            m_scrollviewGrid.GetComponent<UICenterOnChild>().onFinished += InvokeFollowerTip;

            m_scrollview.onDragStarted          -=  disableDownArrowForAll;
            m_scrollview.onDragStarted          +=   disableDownArrowForAll;
            
            // UICenterOnChild fires onFinished after the scroll settles, and InvokeFollowerTip
            // then uses the same centerOnIndex.
            m_scrollviewGrid.GetComponent<UICenterOnChild>().CenterOn(m_scrollviewGrid.transform.GetChild(centerOnIndex).transform);
        }
    }


    /// <summary>
    /// Selection sort by descending score that writes a 1-based "rank" into each entry. It empties
    /// the input list, so the order exists only in the returned list. The &lt;= test lets a later
    /// equal score win. Example: scores 5, 9, 5 give 9 (rank 1), then the last 5 (rank 2), then the
    /// first 5 (rank 3).
    /// </summary>
    public List<object> sortBotsList(List<object> bots)
    {
        int                                     highScore = int.MinValue;
        int                                     index = -1;
        int                                     rank = 1;
        List<object>                            sortedList = new List<object>();
        int                                     botsCount = bots.Count;

        for (int j = 0; j < botsCount; j++)
        {
            highScore   =   Int32.MinValue;
            index       =   -1;

            for (int i = 0; i < bots.Count; i++)
            {
                Dictionary<string, object> d    =   bots[i] as Dictionary<string, object>;

                // Scores go through Convert.ToDecimal because MiniJSON may box numbers as long or
                // double; the cast to int then truncates any fraction.
                if (highScore <= (int)Convert.ToDecimal(d["score"]))
                {
                    index       =   i;
                    highScore   =   (int)Convert.ToDecimal(d["score"]);
                }
                
            }

            if (index >= 0)
            {
                Dictionary<string, object> top   =   bots[index] as Dictionary<string, object>;
                top["rank"]                      =   rank;
                rank++;
                sortedList.Add(top);
                bots.Remove(bots[index]);
            }
        }

        return sortedList;

    }

    /// <summary>
    /// Runs when centering finishes. The tip appears only while the "FirstFollower" preference is
    /// still at its default of 1, the player has no followers, and the current level is a
    /// follower-tip level. It then shows the down arrow on the centered row and asks
    /// CILevelBeginController to show the tip.
    /// </summary>
    void InvokeFollowerTip()
    {
        //showing follower crown tip
        int firstFollower                   =   PlayerPrefs.GetInt("FirstFollower", 1);
        if (firstFollower == 1 && FollowersManager.SharedInstance().getTotalNumberOfFollowers() <= 0 && Zalretra.GameManager.CIGameManager.Instance().IsFollowerTipDisplayLevel(Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel))
        {
            m_scrollviewGrid.transform.GetChild(centerOnIndex).GetComponent<LeaderboardCell>().setDownArrowVisiblity(true);
            gameObject.GetComponent<CILevelBeginController>().showFollowerTip();
        }
        
    }

    void OnEnable()
    {
        // Shows the high-score label outside quests; the quest branch below hides it again.
        if (Zalretra.GamePlayer.CIGamePlayer.Instance().mQuestState == Zalretra.GamePlayer.CIQuestState.eQuestNone)
        {
            m_highscoreLabel.SetActive(true);

        }

        // Every enable starts in online mode; only displayOffLineLeaderBoard sets this back to
        // true.
        isOfflineLeaderBoard                =   false;

        // The spinner is skipped when the current level is at or past the completed-level count,
        // not above the leaderboard-hide level, and there is no session. startLoadingAnimation
        // applies the same test.
        if (Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel >= Zalretra.GameManager.CIGameManager.Instance().getNumberOfLevelsCompleted() &&
            Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel <= Zalretra.GameManager.CIGameManager.Instance().getLeaderBoardHideLevel() &&
            !FacebookInterface.SharedInstance().isSessionValid()) {

        }
        else
        {
            mActivityIndicator.StartAnimating();
        }
        // Old rows are destroyed before any request, so stale cells are never mixed with the new
        // list.
        ClearScrollView();

        //Don't display scores for quest
        if (Zalretra.GamePlayer.CIGamePlayer.Instance().mQuestState != Zalretra.GamePlayer.CIQuestState.eQuestNone)
        {
            // Quests show no scores. The spinner stops, the label hides, the hint count goes back
            // to the default with an empty friend id, and nothing is requested.
            mActivityIndicator.StopAnimating();                      
            m_highscoreLabel.SetActive(false);

            PowerupManager.SharedInstance().TookHintFromFriend(string.Empty, PowerupManager.SharedInstance().getDefaultHintCount());
            return;
        }
        
        // Set to null so GetFriendsHighScoreList(int) serves the file cache until a server
        // response arrives.
        m_friendsHighScoreList  =   null;
            
        if(m_refillButton)
        {
            // Removes any friend picture from the refill button and re-enables its sprite, which
            // FBProfilePicDownlodHandler disables when it applies a texture.
            m_refillButton.SetButtonTexture(null);

            UISprite	sprite  =   m_refillButton.gameObject.GetComponent<UISprite>();

            if (null != sprite)
            {
               
                sprite.enabled  =   true;
            }
                
            UpdateRefillButtonSprite();
        }

        bool sessionIsValid     =   false;
        FacebookInterface fb    =   FacebookInterface.SharedInstance();
        sessionIsValid          =   fb.isSessionValid();

        //loginButton false for quest
		gameObject.GetComponent<CILevelBeginController>().hideLeaderboardIfRequired();

        // With a session, the friends list is fetched first and its ids drive a friends request.
        // Without one, an empty id list goes out as a followers request.
        if(sessionIsValid)
        {
            m_fblogincontainer.SetActive(false);
            GetFacebookFriends();
        }
        else
        {
            GetFriendsHighScoreFromServer(new List<string>(), true);
        }
        
        // Each handler is removed before it is added, so repeated enables leave one subscription
        // each; OnEnable is also called directly after a successful login.
        FBProfilePicTextureCache.OnFBProfilePicDownloded   -=   FBProfilePicDownlodHandler;
        IAPDialog.IAPDialogVisibilityChanged            -=   HandleIAPDialogVisibilityChanged;
        VCPDialog.VCPDialogVisibilityChanged            -=   HandleIAPDialogVisibilityChanged;
        AlertController.AlertVisibilityChanged          -=   HandleAlertVisibilityChanged;
        
        FBProfilePicTextureCache.OnFBProfilePicDownloded   +=   FBProfilePicDownlodHandler;
        IAPDialog.IAPDialogVisibilityChanged            +=   HandleIAPDialogVisibilityChanged;
        VCPDialog.VCPDialogVisibilityChanged            +=   HandleIAPDialogVisibilityChanged;
        AlertController.AlertVisibilityChanged          +=   HandleAlertVisibilityChanged;

        PowerupManager pm       =   PowerupManager.SharedInstance();
        // If PowerupManager has no hint friend yet, the default hint count is assigned with an
        // empty friend id.
        if (pm.GetHintFriendId() == null)
        {
            PowerupManager.SharedInstance().TookHintFromFriend(string.Empty, PowerupManager.SharedInstance().getDefaultHintCount());
        }
        
        if(m_refillButton)
        {
            // The same button id is reapplied in OnApplicationPause and in UpdateFriendHintUI.
            m_refillButton.SetButtonId(107);
        }

        // The layout calls are wrapped so an exception from the grid or scroll view cannot abort
        // enabling.
        try
        {
            m_scrollviewGrid.Reposition();
            m_scrollview.ResetPosition();
        }
        catch
        {

        }
        
    }

    private void OnDisable()
    {
        
        // Forgets the waiting picture holders, whose cells are destroyed on the next enable. The
        // handlers are then removed, so downloads and dialog events no longer reach this hidden
        // grid.
        m_fbProilePicHolders.Clear();
        FBProfilePicTextureCache.OnFBProfilePicDownloded    -=  FBProfilePicDownlodHandler;
        VCPDialog.VCPDialogVisibilityChanged                -=  HandleIAPDialogVisibilityChanged;
        IAPDialog.IAPDialogVisibilityChanged                -=  HandleIAPDialogVisibilityChanged;
        AlertController.AlertVisibilityChanged              -=  HandleAlertVisibilityChanged;
    }

    void showFbLoginPermissionFailedAlert()
    {
        // Prepares a simple alert without showing it. addBlurBackground is given postShowFbBonus
        // as its callback, and that method calls Show.
        AlertController alert           =   AlertController.SharedInstance();
        if (null != alert)
        {

            string str                  =   Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("fb_app_permission_denied");
            string title                =   Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("permission_denied");
            string okText               =   Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("ok");

            alert.Init(title, str, null, null, okText, AlertCloseButtonStatus.kDisplayClose);
            alert.m_alertType                   =   AlertType.kAlertTypeSimple;
            CIScreenshotGrab.SharedInstance().addBlurBackground(postShowFbBonus, 1001);

        }
    }

    void showFbLoginFailedNoNetworkAlert()
    {
        // Same deferred pattern as the permission alert, with the no-network login texts.
        AlertController alert           =   AlertController.SharedInstance();
        if (null != alert)
        {

            string str                  =   Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("login_failed_no_network");
            string title                =   Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("login_failed");
            string okText               =   Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("ok");

            alert.Init(title, str, null, null, okText, AlertCloseButtonStatus.kDisplayClose);
            alert.m_alertType                   =   AlertType.kAlertTypeSimple;
            CIScreenshotGrab.SharedInstance().addBlurBackground(postShowFbBonus, 1001);

        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // On resume (pauseStatus false), the cached list is dropped, the refill button and the
        // default hints are refreshed, and the login container follows the session. The grid
        // itself is not rebuilt here.
        if(!pauseStatus)
        {
            m_friendsHighScoreList              =   null;
            if(m_refillButton != null)
            {
                m_refillButton.SetButtonId(107);
                UpdateRefillButtonSprite();
            }

            PowerupManager pm                   =   PowerupManager.SharedInstance();
            if (pm.GetHintFriendId() == null)
            {
                PowerupManager.SharedInstance().TookHintFromFriend(string.Empty, PowerupManager.SharedInstance().getDefaultHintCount());
            }

            bool sessionIsValid                 =   false;
            FacebookInterface fb                =   FacebookInterface.SharedInstance();
            sessionIsValid                      =   fb.isSessionValid();

            //login false for quest
			gameObject.GetComponent<CILevelBeginController>().hideLeaderboardIfRequired();

            if(sessionIsValid)
            {
                m_fblogincontainer.SetActive(false);
            }
            else
            {
                m_fblogincontainer.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Installed friends arrive asynchronously in FBFriendsHandler. Without a session, only the
    /// hint assignment is refreshed and no scores are requested.
    /// </summary>
    public void GetFacebookFriends()
    {
        FacebookInterface fb                =   FacebookInterface.SharedInstance();

        if (fb.isSessionValid())
        {
            fb.GetInstalledFriends(FBFriendsHandler);
        }
        else
        {
            UpdateFriendHintUI();
        }
    }

    /// <summary>
    /// Both branches request the current level's leaderboard for the given ids; the flag only
    /// chooses which handler processes the response.
    /// </summary>
    public void GetFriendsHighScoreFromServer(List<string> friendsList, bool isFollowersList = false)
    {
        int level                    =   Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel;
        if (isFollowersList == true)
        {
            ServerInterface.SharedInstance().GetLeaderBoard(level, friendsList, FollowersHighScoreHandler, true);
        }
        else
        {
            ServerInterface.SharedInstance().GetLeaderBoard(level, friendsList, FriendsHighScoreHandler, true);
        }
    }

    /// <summary>
    /// Searches m_friendsHighScoreList for the entry whose fbid equals the current user's id and
    /// returns its position, or -1.
    /// </summary>
    int getUserIndex(List<object> highScoreList)
    {
        int                 userIndex   =   -1;
        string              userId      =   FacebookInterface.SharedInstance().getCurrentUser().m_id;

        userIndex                       =   m_friendsHighScoreList.FindIndex((item) =>
        {
            Dictionary<string, object> currentItem = item as Dictionary<string, object>;
            string id = currentItem["fbid"] as string;
            return id == userId;
        });

        return userIndex;
    }

    /// <summary>
    /// Invoked by iTween as the fade's onstart. The condition matches the one in OnEnable, so the
    /// spinner stays off for hidden-leaderboard levels without a session.
    /// </summary>
    void startLoadingAnimation()
    {
        if (Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel >= Zalretra.GameManager.CIGameManager.Instance().getNumberOfLevelsCompleted() &&
            Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel <= Zalretra.GameManager.CIGameManager.Instance().getLeaderBoardHideLevel() &&
            !FacebookInterface.SharedInstance().isSessionValid())
        {

        }
        else
        {
            mActivityIndicator.StartAnimating();
        }
    }

    void stopLoadingAnimation()
    {
        mActivityIndicator.StopAnimating();
    }
    /// <summary>
    /// iTween's oncomplete for the fade. It stops the spinner and, under the same first-follower
    /// conditions as InvokeFollowerTip, scrolls to the first followable cell.
    /// </summary>
    void leaderboardUpdateCompleted()
    {
        stopLoadingAnimation();

        //showing follower crown tip
        int firstFollower           =  PlayerPrefs.GetInt("FirstFollower", 1);
        if (firstFollower == 1 && FollowersManager.SharedInstance().getTotalNumberOfFollowers() <= 0 && Zalretra.GameManager.CIGameManager.Instance().IsFollowerTipDisplayLevel(Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel))
        {
            centerOnFollowers();
        }
    }

    /// <summary>
    /// Rebuilds the rows from m_friendsHighScoreList and expects ClearScrollView to have run. An
    /// optional login row comes first, then one cell per entry in list order, ranked by position +
    /// 1. An exception stops adding rows but still stops the spinner and lays out the grid. After
    /// the try, the crown state for the level is settled.
    /// </summary>
    public void UpdateLeaderboardUI()
    {
        try
        {
            Transform mGrid                     =   m_scrollviewGrid.transform;

            // Hands loginToFacebookAction to the followers leaderboard, so its login control runs
            // the same flow.
            mFollowersLeaderBoard.loginToFacebook(loginToFacebookAction);

            // The label is hidden for an empty list, and also for a quest when the list has
            // entries.
            if (m_friendsHighScoreList != null && 0 < m_friendsHighScoreList.Count)
            {
                //Don't display scores for quest
                if (Zalretra.GamePlayer.CIGamePlayer.Instance().mQuestState != Zalretra.GamePlayer.CIQuestState.eQuestNone)
                {
                    m_highscoreLabel.SetActive(false);
                }
            }
            else
            {
                m_highscoreLabel.SetActive(false);
            }

            // Fades the panel from 0 to 1 over 0.1 s. iTween calls onstart, onUpdate and
            // oncomplete by method name on this GameObject: startLoadingAnimation,
            // updateFBLeaderboard and leaderboardUpdateCompleted.
            Hashtable args = new Hashtable();

            //Enabling for leaderboad slide june22
            args["from"] = 0.0f;
            args["to"] = 1.0f;
            args["time"] = 0.1f;
            args["onUpdate"] = "updateFBLeaderboard";
            args["oncomplete"] = "leaderboardUpdateCompleted";
            args["oncompletetarget"] = this.gameObject;
            args["onstart"]             =   "startLoadingAnimation";
            args["onstarttarget"]       =   this.gameObject;
                
            iTween.ValueTo(this.gameObject, args);

            {
                string userId           =   FacebookInterface.SharedInstance().getCurrentUser().m_id;

                // The player's row is the first entry whose fbid is the current user id, "-" or
                // empty; the empty case matches the local "Me" entry. A null list makes FindIndex
                // throw, and the catch below handles it.
                mUserIndex              = -1;
                mUserIndex              =   m_friendsHighScoreList.FindIndex((item) =>
                {
                    Dictionary<string, object> currentItem = item as Dictionary<string, object>;
                    string id = currentItem["fbid"] as string;
                    return id == userId || id == "-" || id == string.Empty;
                });
            }

            bool sessionIsValid             =   false;
            FacebookInterface fb            =   FacebookInterface.SharedInstance();
            sessionIsValid                  =   fb.isSessionValid();

            // Without a session, a login row becomes the first grid child, which is why the crown
            // methods add 1 to row indices.
            if (!sessionIsValid)
            {
                GameObject loginButtonPrefab                    = Instantiate(Resources.Load("Prefabs/Facebook", typeof(GameObject))) as GameObject;
                loginButtonPrefab.transform.parent              = mGrid;
                loginButtonPrefab.transform.localPosition       = Vector3.zero;
                loginButtonPrefab.transform.localScale          = Vector3.one;

                UIButton loginButton           =   loginButtonPrefab.transform.GetChild(0).gameObject.GetComponent<UIButton>();

                // The row's first child carries the UIButton that starts login.
                EventDelegate.Add(loginButton.onClick, loginToFacebookAction);
            }

            int count                       =   0;
            if (m_friendsHighScoreList != null)
            {
                count                   =    m_friendsHighScoreList.Count;
            }

            for (int i = 0; i < count; i++)
            {
                Dictionary<string, object> d            = m_friendsHighScoreList[i] as Dictionary<string, object>;
                GameObject leaderBoardCellPrefab        = Instantiate(Resources.Load("Prefabs/leaderboard_cell", typeof(GameObject))) as GameObject;
                leaderBoardCellPrefab.transform.parent  = mGrid;
                leaderBoardCellPrefab.transform.localPosition       = Vector3.zero;
                leaderBoardCellPrefab.transform.localScale          = Vector3.one;
           
                LeaderboardCell leaderScript            = leaderBoardCellPrefab.GetComponent<LeaderboardCell>();
                FollowersCell followersScript           = leaderBoardCellPrefab.GetComponent<FollowersCell>();
                //Follower aaded only for followersCell
                int     follower                        =   -1;
                // A missing or non-numeric "follower" value is logged and leaves -1.
                try
                {
                    follower                            =   (int)Convert.ToDecimal(d["follower"]);
                }
                catch(Exception e)
                {
                    string error                        =   e.Message;
                    DebugUtility.Log("Some Exception occured" + error);
                }

                string name                             =   d["name"] as string;
                // One prefab carries both a FollowersCell and a LeaderboardCell. The follower
                // state goes to the first, and name, rank, score and picture go to the second.
                followersScript.setFollowersStatus(d["fbid"] as string, name, follower);

                followersScript.setFollowersLeaderBoard(mFollowersLeaderBoard);
                // A crown is possible only with a session or at least one follower.
                bool canHaveCrown                       =   FacebookInterface.SharedInstance().isSessionValid()
                                                    || FollowersManager.SharedInstance().getTotalNumberOfFollowers() > 0;
                    
                    

                // Example: on a crowned level with the player at index 2, no crown is placed here,
                // and moveCrown moves it after the loop. Otherwise row 0 gets the crown when
                // online and eligible. The one-time first-crown alert is queued, guarded by the
                // "firstCrown" preference, only when that row is the player's and this object is
                // active.
                if (Zalretra.GamePlayer.CIGamePlayer.Instance().isCrownedLevel(Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel) && mUserIndex > 0)
                {
                    //Nothing todo. Already existing.
                }
                else if (i == 0 && !isOfflineLeaderBoard && canHaveCrown)
                {
                    if (PlayerPrefs.GetInt("firstCrown", 0) == 0 && 0 == mUserIndex && gameObject.activeSelf == true)
                    {
                        PlayerPrefs.SetInt("firstCrown", 1);
                        CIScreenshotGrab.SharedInstance().addBlurBackground(showFirstCrownAlert, -100);
                    }
    
                    leaderScript.SetCrown(true);
                }
                // Split(null) splits on whitespace, so only the first word is shown; for example,
                // "Ann Lee" becomes "Ann".
                string[] nameSub                        =   name.Split(null);
                if (null != nameSub && nameSub.Length > 0)
                {
                    name    =   nameSub[0];
                }

                leaderScript.SetName(name);

                int rank                                =   i + 1;
                leaderScript.SetRank(rank.ToString());

                int score                               =   (int)Convert.ToDecimal(d["score"]);
                leaderScript.SetScore(score, 0);

                // The picture is cleared first. DisplayFBProfilePicture fills it at once when the
                // texture is cached, or later through the download event.
                leaderScript.SetPicture(null);
                string fbid                             =   d["fbid"] as string;
                DisplayFBProfilePicture(fbid, leaderScript);
            }
                
            mActivityIndicator.StopAnimating();
            m_scrollviewGrid.Reposition();
            m_scrollview.ResetPosition();
        }
        catch(Exception e)
        {
            string error                    =   e.Message;
            DebugUtility.Log(error);

            mActivityIndicator.StopAnimating();
            m_scrollviewGrid.Reposition();
            m_scrollview.ResetPosition();
        }

        // Uses the mUserIndex found in this pass. On a crowned level where the player is no longer
        // first, setCrownToLevel is cleared and the level's "hasCrown" flag is set to false (added
        // if absent) before the crown animates upward.
        if (Zalretra.GamePlayer.CIGamePlayer.Instance().isCrownedLevel(Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel) && mUserIndex > 0)
        {
            //Move the golden crown
            Dictionary<string, object> data         =   Zalretra.GamePlayer.CIGamePlayer.Instance().mLevelProgress["levelprogress"] as Dictionary<string, object>;
            Zalretra.GamePlayer.CIGamePlayer.Instance().setCrownToLevel(Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel, false);

            if (data.ContainsKey("level" + Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel))
            {
                Dictionary<string, object> l        =   (Dictionary<string, object>)data["level" +Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel ];

                if (l.ContainsKey("hasCrown"))
                {
                    l["hasCrown"]                   =   false;
                }
                else
                {
                    l.Add("hasCrown", false);
                }
            }

            moveCrown();
        }
        else if (!isOfflineLeaderBoard && mUserIndex == 0)
        {
            //2nd highscore starts here
            Dictionary<string, object> data     =   Zalretra.GamePlayer.CIGamePlayer.Instance().mLevelProgress["levelprogress"] as Dictionary<string, object>;
            // With the player first on an online list, the level-progress entry keyed "level" +
            // number (no underscore, unlike the cache keys) gets "hasCrown" true. Nothing is
            // written when that entry is missing.
            Zalretra.GamePlayer.CIGamePlayer.Instance().setCrownToLevel(Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel, false);

            if (data.ContainsKey("level" + Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel))
            {
                Dictionary<string, object> l    =   (Dictionary<string, object>)data["level" +Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel ];

                if (l.ContainsKey("hasCrown"))
                {
                    l["hasCrown"]               =   true;
                }
                else
                {
                    l.Add("hasCrown", true);
                }
            }
        }
    }
    
    /// <summary>
    /// Registers the cell as a holder before looking in the cache. A miss starts a download whose
    /// completion event fills every holder for the id; a hit fills them at once. An empty id gets
    /// no picture and no holder.
    /// </summary>
    public void DisplayFBProfilePicture(string userId, LeaderboardCell cell)
    {
        if (userId != string.Empty)
        {
            AddFBProfilePicHolder(userId, cell);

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
    }

    /// <summary>
    /// Takes hints from the first eligible friend in the hint list. With a session any listed
    /// friend counts; without one only current followers do, and CanTakeHintFromFriend must allow
    /// it. The list is cleared after the scan. If no friend was used, the powerup value is reset to
    /// the default hint count.
    /// </summary>
    public void UpdateFriendHintUI()
    {
        FacebookInterface fb    =   FacebookInterface.SharedInstance();
        PowerupManager pm       =   PowerupManager.SharedInstance();
        bool tookHint           =   false;

        if (fb.isSessionValid() || FollowersManager.SharedInstance().getTotalNumberOfFollowers() > 0)
        {
            m_friendsHintList   =   PowerupManager.SharedInstance().getFriendsHintList(FollowersManager.SharedInstance().getNewlyAddedFollowersIds());
            if (m_friendsHintList.Count != 0)
            {
                for (int i = 0; i < m_friendsHintList.Count; i++)
                {
                    Dictionary<string, object> fbFriend     =   m_friendsHintList[i] as Dictionary<string, object>;
                    string                      friendId    =   fbFriend["fbid"] as string;

                    if (fb.isSessionValid() || FollowersManager.SharedInstance().getCurrentFollowersId().Contains(friendId))
                    {
                        if (pm.CanTakeHintFromFriend(friendId))
                        {
                            int hint    =   (int)Convert.ToDecimal(fbFriend["hints"]);

                            pm.TookHintFromFriend(friendId, hint);
                            tookHint        =   true;
                            break;
                        }
                    }
                }

                m_friendsHintList.Clear();

                // Shows the picture of whichever friend PowerupManager now reports. When no hint
                // was taken in this pass, that can be a friend assigned earlier.
                if (pm.GetHintFriendId() != null)
                {
                    DisplayFBProfilePictureOnRefillButton(pm.GetHintFriendId());
                }
            }
        }


        //Player dosen't have friend always give the default hints
        if (!tookHint)
        {
            pm.SetPowerupValue(PowerupType.kPowerupTypeStratergizer, 7, PowerupParam.kPowerupParamValue, pm.getDefaultHintCount());
        }

        if(m_refillButton != null)
        {
            m_refillButton.SetButtonId(107);
        }
    }

    /// <summary>
    /// Returns the live list when it has entries, otherwise the cached list for the given level or
    /// an empty list. In both cases the list is shared, not copied.
    /// </summary>
    public List<object> GetFriendsHighScoreList(int level)
    {
        List<object> highScoreList  =   new List<object>();

        if (m_friendsHighScoreList != null && m_friendsHighScoreList.Count > 0)
        {
            highScoreList  =   m_friendsHighScoreList;
        }
        else
        //Added code for saving file
        {
            highScoreList      =   getLeaderBoardFromFileForLevel(level);
        }

        return highScoreList;
    }

    public List<object> GetFriendsHighScoreList()
    {
        // Returns the live field, which is null from OnEnable until a response arrives.
        return m_friendsHighScoreList;
    }

    public List<object> GetInGameFriendsList()
    {
        if (!isOfflineLeaderBoard)
        {
            return mInGameFriendsList;
        }
        return null;
    }

    /// <summary>
    /// Unity also invokes a MonoBehaviour method with this name in the editor when the component is
    /// added or reset.
    /// </summary>
    private void Reset()
    {
        m_friendsHighScoreList  =   new List<object>();
        mInGameFriendsList      =   new List<object>();
        m_friendsHintList       =   new List<object>();
        m_fbProilePicHolders    =   new Dictionary<string, object>();
    }

    private void ClearScrollView()
    {
        Transform mGrid                     =   m_scrollviewGrid.transform;
        // Each child is detached before Destroy because Destroy takes effect at the end of the
        // frame. Without detaching, childCount would not drop and the loop would never end.
        while (mGrid.childCount > 0)
        {
            Transform child                 =   mGrid.GetChild(0);
            DebugUtility.Log(child.gameObject.name);
            child.parent                    =   null;
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Same holder-then-cache flow as DisplayFBProfilePicture, applied to the refill button.
    /// FBProfilePicDownlodHandler then hides its sprite.
    /// </summary>
    public void DisplayFBProfilePictureOnRefillButton(string userId)
    {
        DebugUtility.Log("**** DisplayFBProfilePictureOnRefillButton");
        if(null != m_refillButton)
        {
            AddFBProfilePicHolder(userId, m_refillButton);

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
    }

    /// <summary>
    /// Child 4 of a row serves as its crown object. The player's row is mUserIndex + 1 when a login
    /// row sits first. Its crown is shown, then moved over 2 s, after 0.1 s, to the world position
    /// of the top data row's crown. Example: no session and mUserIndex 2, so grid child 3 animates
    /// toward child 1.
    /// </summary>
    private void moveCrown()
    {
        int idx             =   0;
        if (FacebookInterface.SharedInstance().isSessionValid() == false)
        {
            idx =   1;
        }


        m_scrollviewGrid.gameObject.transform.GetChild(mUserIndex + idx).gameObject.transform.GetChild(4).gameObject.SetActive(true);


        Hashtable moveCrown                 =   new Hashtable();

        moveCrown["position"]               =   m_scrollviewGrid.gameObject.transform.GetChild(idx).gameObject.transform.GetChild(4).gameObject.transform.position;
        moveCrown["delay"]                  =   0.1f;
        moveCrown["time"]                   =   2.0f;
        moveCrown["oncomplete"]             =   "moveCrownAnimationEnded";
        moveCrown["oncompletetarget"]       =   this.gameObject;
        iTween.MoveTo(m_scrollviewGrid.gameObject.transform.GetChild(mUserIndex + idx).gameObject.transform.GetChild(4).gameObject, moveCrown);
    }

    private void moveCrownAnimationEnded()
    {
        // Shows the top data row's crown and hides the one that moved. Missing children throw
        // inside the try, and the exception is ignored.
        int idx             =   0;
        if (FacebookInterface.SharedInstance().isSessionValid() == false)
        {
            idx =   1;
        }

        try
        {
            m_scrollviewGrid.gameObject.transform.GetChild(idx).gameObject.transform.GetChild(4).gameObject.SetActive(true);
            m_scrollviewGrid.gameObject.transform.GetChild(mUserIndex + idx).gameObject.transform.GetChild(4).gameObject.SetActive(false);
        }
        catch
        {
            
        }
        
    }

    /// <summary>
    /// Hides the crown on grid child mUserIndex, without the login-row offset, and shows the crown
    /// on the top data row.
    /// </summary>
    private void resetCrownPosition()
    {
        int idx             =   0;
        if(FacebookInterface.SharedInstance().isSessionValid() == false)
        {
            idx             =   1;
        }

        m_scrollviewGrid.gameObject.transform.GetChild(mUserIndex).gameObject.transform.GetChild(4).gameObject.SetActive(false);
        m_scrollviewGrid.gameObject.transform.GetChild(idx).gameObject.transform.GetChild(4).gameObject.SetActive(true);
    }

    /// <summary>
    /// Several holders per id are kept, and the same holder added twice is kept twice. Holders stay
    /// registered until OnDisable.
    /// </summary>
    void AddFBProfilePicHolder(string fbId, object holder)
    {
        if (m_fbProilePicHolders.ContainsKey(fbId))
        {
            List<object> holders   =   m_fbProilePicHolders[fbId] as List<object>;
            holders.Add(holder);
        }
        else
        {
            m_fbProilePicHolders.Add(fbId, new List<object> { holder });
        }
    }

    /// <summary>
    /// Chooses the refill art with a session and the invite-friends art without. Both callers check
    /// m_refillButton for null first.
    /// </summary>
    void UpdateRefillButtonSprite()
    {
        bool sessionIsValid     =   false;
        FacebookInterface fb    =   FacebookInterface.SharedInstance();
        sessionIsValid          =   fb.isSessionValid();

        if (sessionIsValid)
        {
            string normalSprite     =   kRefillHints   +    kNormalSuffix; //"refill_normal";
            string pressedSprite    =   kRefillHints   +    kPressedSuffix; //"refill_press";

            m_refillButton.SetPowerupButtonNormalSprite(normalSprite);
            m_refillButton.SetPowerupButtonPressedSprite(pressedSprite);
        }
        else
        {
            string normalSprite     =   kRefillInviteFriends    +   kNormalSuffix;
            string pressedSprite    =   kRefillInviteFriends    +   kPressedSuffix;

            m_refillButton.SetPowerupButtonNormalSprite(normalSprite);
            m_refillButton.SetPowerupButtonPressedSprite(pressedSprite);
        }
    }


    /// <summary>
    /// A null result switches to the cached leaderboard. Otherwise the ids of all friends plus the
    /// current user's own id go out as a friends request rather than a followers request, so the id
    /// list always has at least one element.
    /// </summary>
    private void FBFriendsHandler(object fbFriends)
    {
        List<string> friendsId  =   null;

        if (fbFriends != null)
        {
            friendsId                                       =   new List<string>();
            Dictionary<string, object> fbFriendsResult      =   fbFriends as Dictionary<string, object>;
            FacebookUser[] friends                          =   fbFriendsResult["AllFriends"] as FacebookUser[];

            foreach(FacebookUser f in friends)
            {
                friendsId.Add(f.m_id);
            }

            friendsId.Add(FacebookInterface.SharedInstance().getCurrentUser().m_id);

            if (friendsId != null && friendsId.Count > 0)
            {
                DebugUtility.Log("LevelBeginLeaderBoardController: requesting high scores from server");
                GetFriendsHighScoreFromServer( friendsId );
            }
        }
        else
        {
            displayOffLineLeaderBoard();
        }

    }

    /// <summary>
    /// Merges the local score into the list. The first entry matching the current user id, the name
    /// "Me", an empty or "-" id, or the "PlayerFbId" preference gets its score replaced; if none
    /// matches, the "Me" entry is appended. Without a stored local score, nothing changes.
    /// </summary>
    void addUserEntryInLeaderBoard()
    {
        int             localUserIndex  =   -1;
        Dictionary<string, object> me   =   getUserPreviousScore();

        if (me != null)
        {
            if (m_friendsHighScoreList!= null)
            {
                localUserIndex              =   m_friendsHighScoreList.FindIndex((item) =>
                {
                    Dictionary<string, object> currentItem = item as Dictionary<string, object>;
                    string itemfbId = currentItem["fbid"] as string;
                    string itemName=   currentItem["name"] as string;

                    return (itemfbId.Equals(FacebookInterface.SharedInstance().getCurrentUser().m_id) || itemName.Equals("Me") || itemfbId.Equals(1) || itemfbId.Equals(string.Empty) || itemfbId.Equals("-") || itemfbId.Equals(PlayerPrefs.GetString("PlayerFbId", "1")));
                });
            }

            if (localUserIndex != -1)
            {
                Dictionary<string, object>
                currentItem     = m_friendsHighScoreList[localUserIndex] as Dictionary<string, object>;
                currentItem["score"]    =   me["score"];
            }
            else if (me!=null)
            {
                if (null == m_friendsHighScoreList)
                {
                    m_friendsHighScoreList  =   new List<object>();
                }
                m_friendsHighScoreList.Add(me);
            }
        }
    }


    private void displayOffLineLeaderBoard()
    {
        // Fallback path: the cached list for the level, marked offline, merged with the local
        // score, ordered and rendered. Because the cached list is shared, appending the local
        // entry also changes the in-memory cache.
        m_friendsHighScoreList      =   getLeaderBoardFromFileForLevel(Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel);
        isOfflineLeaderBoard        =   true;
        addUserEntryInLeaderBoard();
        SortMyScoreInHighScores();
        UpdateLeaderboardUI();
    }

    /// <summary>
    /// Handles the response to the followers request. Entries below the level's target score are
    /// removed. So is the player's own entry when the server gives it follower 0 and its id equals
    /// the "PlayerFbId" preference. The rest is filtered and cached, and then the local "Me" entry
    /// is appended before ordering and rendering.
    /// </summary>
    private void FollowersHighScoreHandler(ServerResponse response)
    {
        if (response.m_status == eResponseStatus.Success)
        {
            Dictionary<string, object> responseData =   response.m_data as Dictionary<string, object>;
            m_friendsHighScoreList                  =   responseData["scores"] as List<object>;

            //Temporary fix for FB scores versus actual scores
            if (m_friendsHighScoreList != null)
            {
                // Example: with a target of 5000, entries scoring 4999 or less are removed, and
                // 5000 and above are kept.
                int maxScore                        =   Zalretra.GameManager.CIGameManager.Instance().getTargetScoreForLevel(Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel);
                for (int i = 0; i < m_friendsHighScoreList.Count; i++)
                {
                    Dictionary<string, object> bs   =   m_friendsHighScoreList[i] as Dictionary<string, object>;
                    //Follower added only for LeaderboardCell (i.e. For Followers leaderboard)
                    int follower                    =   -1;
                    try
                    {
                        follower                    =   (int)Convert.ToDecimal(bs["follower"]);
                    }
                    catch (Exception e)
                    {
                        string error                =   e.Message;
                        DebugUtility.Log("Some Exception occured" + error);
                    }

                    string inFBId                   =   bs["fbid"] as string;

                    int score                       =   (int)Convert.ToDecimal(bs["score"]);

                    //Greater cuttoff condition for followers but lesser for current ID(+0)
                    if ((score < maxScore) || ((follower == 0) && (PlayerPrefs.GetString("PlayerFbId", "Invalid")) == inFBId))
                    {
                        // Removing at i and stepping i back re-examines the entry that shifted
                        // into slot i.
                        m_friendsHighScoreList.RemoveAt(i);
                        i--;
                    }
                }
            }

            // The file is written before the local "Me" entry is appended, but the appended entry
            // still reaches the in-memory cache because the list is shared.
            m_friendsHighScoreList          =   filterFriendsHighScore(m_friendsHighScoreList,   Zalretra.GamePlayer.CIGamePlayer.Instance().getFollowersLeaderBoardLimit());

            //Added code for saving file
            saveCurrentLeaderBoard(Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel);
            //till here
            Dictionary<string, object> me   =   getUserPreviousScore();
            if (me != null)
            {
                m_friendsHighScoreList.Add(me);
            }

            SortMyScoreInHighScores();
            UpdateLeaderboardUI();
        }
        else
        {
            displayOffLineLeaderBoard();
        }


    }

    /// <summary>
    /// Sorts the input in place by descending score, then builds the result in two passes. The
    /// first pass keeps every installed friend and every current follower, counting followers. The
    /// second pass adds other entries that unfollowed at this level or carry follower 0, only while
    /// the count is below the limit. Null input gives an empty list.
    /// </summary>
    public List<object> filterFriendsHighScore(List<object> inList, int limit)
    {
        
        int                     followersCount      =   0;
        List<object>            returnList          =   new List<object>();

        if (null != inList)
        {
            inList.Sort(
                delegate(object p1, object p2)
                {
                    Dictionary<string, object> p1Dict       =   (Dictionary<string, object>)p1;
                    Dictionary<string, object> p2Dict       =   (Dictionary<string, object>)p2;
                    return Convert.ToDecimal(p2Dict["score"]).CompareTo(Convert.ToDecimal(p1Dict["score"]));
                }
                );

            List<string>        fbFriendsIds    =   FacebookInterface.SharedInstance().getInstalledFriendsIds();
            List<string>        currentFollowers=   FollowersManager.SharedInstance().getCurrentFollowersId();
            List<string>        unFollowers     =   FollowersManager.SharedInstance().getCurrentUnFollowersIdForLevel(Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel);

            for (int i = 0; i < inList.Count; i++)
            {
                Dictionary<string, object> item =   inList[i] as Dictionary<string, object>;
            
                string fbid                     =   item["fbid"] as string;

                // Friends are not counted against the limit, only followers are.
                if(fbFriendsIds.Contains(fbid))
                {
                    returnList.Add(item);
                }
                else if (currentFollowers.Contains(fbid))
                {
                    returnList.Add(item);
                    followersCount++;
                }
            }

            // Example: a limit of 3 with two followers kept in the first pass lets in only one
            // more entry. The limit never removes anyone from the first pass, and the result is
            // grouped by pass rather than fully sorted.
            for (int i = 0; i < inList.Count && followersCount < limit; i++)
            {
                Dictionary<string, object> item =   inList[i] as Dictionary<string, object>;

                string fbid                     =   item["fbid"] as string;

                if (fbFriendsIds.Contains(fbid) || currentFollowers.Contains(fbid))
                {
                    //Nothing to do because already added in previous step
                }
                else if (unFollowers.Contains(fbid))
                {
                    returnList.Add(item);
                    followersCount++;
                }
                else
                {
                    int follower           =   -1;
                    try
                    {
                        follower           =   (int)Convert.ToDecimal(item["follower"]);
                    }
                    catch (Exception e)
                    {
                        string error                =   e.Message;
                        DebugUtility.Log("Some Exception occured" + error);
                    }
                    if (follower == 0)
                    {
                        returnList.Add(item);
                        followersCount++;
                    }
                }
            }
        }

        return returnList;
    }
    /// <summary>
    /// Same flow as the followers handler, except that it removes only entries below the target
    /// score and does not append the local entry.
    /// </summary>
    private void FriendsHighScoreHandler(ServerResponse response)
    {
        if (response.m_status == eResponseStatus.Success)
        {
            Dictionary<string, object> responseData =   response.m_data as Dictionary<string, object>;
            m_friendsHighScoreList                  =   responseData["scores"] as List<object>;

            //Temporary fix for FB scores versus actual scores
            if (m_friendsHighScoreList != null)
            {
                int maxScore                        =   Zalretra.GameManager.CIGameManager.Instance().getTargetScoreForLevel(Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel);
                for (int i = 0; i < m_friendsHighScoreList.Count; i++)
                {
                    Dictionary<string, object>
                    bs                              =   m_friendsHighScoreList[i] as Dictionary<string, object>;
                    int score                       =   (int)Convert.ToDecimal(bs["score"]);
                    if (score < maxScore)
                    {
                        m_friendsHighScoreList.RemoveAt(i);
                        i--;
                    }
                }
            }

            m_friendsHighScoreList          =   filterFriendsHighScore(m_friendsHighScoreList, Zalretra.GamePlayer.CIGamePlayer.Instance().getFollowersLeaderBoardLimit());

            saveCurrentLeaderBoard(Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel);

            SortMyScoreInHighScores();
            UpdateLeaderboardUI();
        }
        else
        {
            displayOffLineLeaderBoard();
        }
    }

    //Added code for saving file
    private void saveCurrentLeaderBoard(int level)
    {
        // Stores the list itself, not a copy, under "level_N", then rewrites the whole file.
        string currentLevel             =   "level_" + level.ToString();

        mLeaderBoardFile[currentLevel]  =   (object)m_friendsHighScoreList;
        saveLeaderBoardToFile();
    }
    //till here

    private void SortMyScoreInHighScores()
    {

        // When the current user's id is in the list, a bubble sort by descending score keeps track
        // of the player's position so the player wins ties. Otherwise List.Sort orders by
        // descending score, and equal scores keep no particular order. Either way,
        // mInGameFriendsList is refilled from the result.
        if (m_friendsHighScoreList != null)
        {
            int                     userIndex                   =   -1;
            string                  userId                      =   FacebookInterface.SharedInstance().getCurrentUser().m_id;

            userIndex                                           =   m_friendsHighScoreList.FindIndex((item) =>
            {
                Dictionary<string, object> currentItem          =   item as Dictionary<string, object>;
                string                     CIid     =   currentItem["fbid"] as string;
                return CIid == userId;
            });

            if (userIndex >= 0)
            {
                int                     currentListSize             =   m_friendsHighScoreList.Count;
                int                     newListSize                 =   0;

                // Each pass ends at the last swap position, so the range shrinks and the loop
                // ends. Example: A 10, Me 10, B 5 becomes Me, A, B in one pass, and the next pass
                // has nothing left to compare.
                do
                {
                    newListSize                                     =   0;
                    for (int i = 1; i <= currentListSize-1; i++)
                    {
                        Dictionary<string, object> listItem         =   m_friendsHighScoreList[i - 1] as Dictionary<string, object>;
                        Dictionary<string, object> listItemPlus     =   m_friendsHighScoreList[i] as Dictionary<string, object>;
                        int                        lesserScore      =   (int)Convert.ToDecimal(listItem["score"]);
                        int                        greaterScore     =   (int)Convert.ToDecimal(listItemPlus["score"]);
                        if (lesserScore <= greaterScore)
                        {
                            // An equal neighbour below the player is never swapped above it, while
                            // an equal neighbour above the player is swapped behind it. Equal
                            // scores between other entries may change order.
                            if (((i - 1) == userIndex) && (lesserScore == greaterScore))
                            {
                                continue;
                            }
                            if ((i - 1) == userIndex) 
                            {
                                userIndex   =   i;
                            }
                            else if (i == userIndex)
                            {
                                userIndex   =   (i - 1);
                            }
                            m_friendsHighScoreList[i - 1]   =   listItemPlus;
                            m_friendsHighScoreList[i]       =   listItem;
                            newListSize     =   i;
                        }

                    }
                    currentListSize     =   newListSize;
                } while (currentListSize > 0);
            }
            else
            {
                m_friendsHighScoreList.Sort(
                    delegate (object p1, object p2)
                    {
                        Dictionary<string, object>      p1Dict = (Dictionary<string, object>)p1;
                        Dictionary<string, object>      p2Dict = (Dictionary<string, object>)p2;
                        return Convert.ToDecimal(p2Dict["score"]).CompareTo(Convert.ToDecimal(p1Dict["score"]));
                    }
                );
            }
        }

        if (null == mInGameFriendsList)
        {
            mInGameFriendsList  =   new List<object>();
        }

        mInGameFriendsList.Clear();

        if (null != m_friendsHighScoreList)
        {
            mInGameFriendsList.AddRange(m_friendsHighScoreList);
        }
    }

    /// <summary>
    /// Moves the player's entry up past equal scores directly above it and stops at the first
    /// different score. The index is looked up in m_friendsHighScoreList and used on highScoreList,
    /// so both must hold the same order. Example: 8, 10, 10, Me 10 becomes 8, Me, 10, 10. An entry
    /// already first is left alone.
    /// </summary>
    private void SortMyScoreInHighScores(List<object> highScoreList)
    {
        if (highScoreList != null)
        {
            int                     userIndex                   =   -1;
            string                  userId                      =   FacebookInterface.SharedInstance().getCurrentUser().m_id;

            userIndex                                           =   m_friendsHighScoreList.FindIndex((item) =>
            {
                Dictionary<string, object> currentItem          =   item as Dictionary<string, object>;
                string BSid           =   currentItem["fbid"] as string;
                return BSid == userId;
            });

            if (userIndex > 0)
            {
                Dictionary<string, object> userItem = highScoreList[userIndex] as Dictionary<string, object>;
                int myScore = (int)Convert.ToDecimal(userItem["score"]);


                int currentIndex = userIndex - 1;
                int currentScore = 0;
                do
                {
                    Dictionary<string, object> listItem = highScoreList[currentIndex] as Dictionary<string, object>;

                    currentScore = (int)Convert.ToDecimal(listItem["score"]);
                    if (currentScore != myScore)
                    {
                        break;
                    }
                    else
                    {
                        highScoreList[currentIndex] = userItem;
                        highScoreList[userIndex] = listItem;

                        userIndex = currentIndex;

                        currentIndex--;
                    }
                } while (currentIndex >= 0);
            }
        }
    }

    /// <summary>
    /// Applies a texture to every holder registered for the id. Buttons take it as their texture
    /// with the sprite hidden; cells take it as their picture. Null textures and unknown ids are
    /// ignored, and exceptions thrown while applying are swallowed.
    /// </summary>
    private void FBProfilePicDownlodHandler(string fbId, Texture2D texture)
    {
        try
        {
            if (null != texture && m_fbProilePicHolders.ContainsKey(fbId))
            {
                List<object> holders    =   m_fbProilePicHolders[fbId] as List<object>;

                for (int i = 0; i < holders.Count; i++)
                {
                    object obj                  =   holders[i];

                    if (obj is PowerupButton)
                    {
                        PowerupButton   btn     =   obj as PowerupButton;
                        btn.SetButtonTexture(texture);

                        UISprite    sprite      =   btn.gameObject.GetComponent<UISprite>();

                        if (null != sprite)
                        {
                            sprite.enabled      =   false;
                        }
                    }
                    else if (obj is LeaderboardCell)
                    {
                        LeaderboardCell lc      =   obj as LeaderboardCell;
                        lc.SetPicture(texture);
                    }
                    else
                    {
                        DebugUtility.Log("LevelBeginLeaderboardController: Unknown holder type!!");
                    }
                }
            }
        }
        catch
        {

        }
    }

    /// <summary>
    /// Registered for both the IAP and VCP dialogs. It hides the grid while a dialog is visible and
    /// shows it and lays it out again when the dialog closes.
    /// </summary>
    private void HandleIAPDialogVisibilityChanged(bool isVisible)
    {
        m_scrollviewGrid.gameObject.SetActive(!isVisible);      
        m_scrollviewGrid.Reposition();
    }

    /// <summary>
    /// Same hide-and-restore behaviour for alerts shown through AlertController.
    /// </summary>
    private void HandleAlertVisibilityChanged(bool isVisible)
    {
        m_scrollviewGrid.gameObject.SetActive(!isVisible);
        m_scrollviewGrid.Reposition();
    }

    /// <summary>
    /// Does nothing when a session already exists. On success, OnEnable is called directly to
    /// rebuild the leaderboard with the new session, the login is logged, and firstTimeLogin may
    /// grant a bonus. Permission-denied and no-network failures each show their own alert; other
    /// failures only log.
    /// </summary>
    public void loginToFacebookAction()
    {
        CIMainController.Instance().playClickSound();

        FacebookInterface fb            =   FacebookInterface.SharedInstance();

        if(!fb.isSessionValid())
        {
            fb.login(
            (obj) =>
            {
                FbLoginState    status  =   (FbLoginState) obj;

                if(status == FbLoginState.LoginSuccessfull)
                {
                    OnEnable();

                    Dictionary<string, string>  FLurryParam     =   new Dictionary<string, string>();
                    FLurryParam.Add("LOGIN", "Facebook");

                    FacebookInterface FLurryfb                  =   FacebookInterface.SharedInstance();
                    FLurryfb.LogEvent(FacebookEventType.kFbEventWithParameter, FacebookEvent.kFbLoggedIn, FLurryParam);

                    firstTimeLogin();
                    DebugUtility.Log(" FB Login Successful");
                }
                else
                {
                    if (status == FbLoginState.LoginFailedPermissionDenied)
                    {
                        showFbLoginPermissionFailedAlert();
                    }
                    else if (status == FbLoginState.LoginFailedNoNetwork)
                    {
                        showFbLoginFailedNoNetworkAlert();
                    }
                    //fb login failed
                    DebugUtility.Log(" FB Login Failed");
                }
            }
            , true);
        }
    }

    /// <summary>
    /// The bonus is granted only when CIUtilities reports the login offer as available. The
    /// "fbLogin" preference is set to 1 before the bonus is given.
    /// </summary>
    void firstTimeLogin()
    {
        m_scrollviewGrid.Reposition();
        m_scrollview.ResetPosition();

        if (Zalretra.Utilities.CIUtilities.isFbLoginOfferAvailable())
        {
            LogFacebookLoginEvent();

            PlayerPrefs.SetInt("fbLogin", 1);
            fbBonus();
        }
    }

    private void fbBonus()
    {
        // Only the first entry of the "fb_login_bonus" setting is used. An empty list grants
        // nothing.
        List<object> bonusList              =   (List<object>)Zalretra.GameEngine.CIGameEngine.Instance().mGameSettings["fb_login_bonus"];

        if (bonusList.Count > 0)
        {
            Dictionary<string, object> d    =   (Dictionary<string, object>)bonusList[0];

            string  productId               =   d["pack_id"] as string;

            int     puid                    =   PowerupManager.SharedInstance().GetPowerupWithProductId(productId);

            // Proceeds when the pack maps to a powerup or its id contains "bolts". For bolts with
            // no powerup, the id stays -1 and no bonus event is logged.
            if (puid != -1 || productId.Contains("bolts"))
            {
                int     count               =   Convert.ToInt32(d["count"]);

                showFbBonus(puid, count);

                if (puid != -1) LogLoginBonusEvent(puid);
            }
        }
    }

    /// <summary>
    /// Reads the same first settings entry again to choose between a bolt bonus and a powerup
    /// bonus. A missing or unconvertible "is_bolt_offer" counts as false, and a pack id containing
    /// "bolts" forces true. The reward is credited before the alert appears.
    /// </summary>
    private void showFbBonus(int id, int count)
    {
        List<object>                        fbLoginList     =   (List<object>)Zalretra.GameEngine.CIGameEngine.Instance().mGameSettings["fb_login_bonus"];
        Dictionary<string, object>          d               =   (Dictionary<string, object>)fbLoginList[0];
     
        bool                                boltOffer       =   false;
        string                              product         =   d["pack_id"] as string;

        try
        {
            boltOffer       =   Convert.ToBoolean(d["is_bolt_offer"]);
        }
        catch
        {
            boltOffer       =   false;
        }

        if(product.Contains("bolts"))
        {
            boltOffer       =   true;
        }

        string              str             =   null;
        string              title           =   Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("login_bonus");
        string              okText          =   Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("continue");; 
        string              imageName;
        string              imageTitle      =   null;

        if(boltOffer)
        {
            string          message         =   Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("fb_login_message");

            str                             =   string.Format(message, count.ToString(), Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("Bolts"));
            imageTitle                      =   "Bolts_header";
            imageName                       =   "bolt";

            int balance                     =   Zalretra.GamePlayer.CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);

            // Example: a balance of 40 and a count of 10 store 50 in "cash_balance".
            Zalretra.GamePlayer.CIGamePlayer.Instance().SetIntInProgress("cash_balance", balance + count);
            Zalretra.GamePlayer.CIGamePlayer.Instance().mCreditFBBonus                =    true;
        }
        else
        {
            PowerupManager                  pm              =   PowerupManager.SharedInstance();
            imageTitle                                      =   pm.GetPowerupValue(id, PowerupParam.kPowerupParamName) as string;
            string                          image           =   pm.GetPowerupValue(id, PowerupParam.kPowerupParamImage) as string;

            // The alert image is the powerup's image name plus kNormalSuffix, matching the sprite
            // naming used for the refill button.
            imageName                                       =   image + kNormalSuffix;

            string                          szMessage       =   Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("fb_login_message");

            str                                             =   string.Format(szMessage, count.ToString(), Zalretra.LocalizationManager.CILocalizationManager.Instance().Get(imageTitle));

            pm.AddPowerup(id, count);
            Zalretra.GamePlayer.CIGamePlayer.Instance().mCreditFBBonus                =    true;
        }

        AlertController alert           =   AlertController.SharedInstance();

        if (null != alert)
        {
            alert.InitAlertWithImage(title, str, imageName, Zalretra.LocalizationManager.CILocalizationManager.Instance().Get(imageTitle), showFbBonusComplete, null, okText, null, count, AlertCloseButtonStatus.kDisplayClose);
            alert.m_alertType                   =   AlertType.kAlertTypeWithImage;
            CIScreenshotGrab.SharedInstance().addBlurBackground(postShowFbBonus, 1001);
        }
    }

    /// <summary>
    /// Blur callback shared by both login-failure alerts and the bonus alert. It shows whatever the
    /// shared AlertController was last initialised with.
    /// </summary>
    private void postShowFbBonus()
    {
        AlertController alert           =   AlertController.SharedInstance();
        alert.Show();
    }

    private void showFbBonusComplete(AlertCloseStatus closeStatus)
    {
        DebugUtility.Log("BONUS COMPLETED");
    }

    private void LogLoginBonusEvent(int puId)
    {
        FlurryInterface fli         =   FlurryInterface.SharedInstance();
        int  lvl                    =   Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel;

        // FlurryDict is shared, so it is cleared before one pair is added: the level name padded
        // to three digits (level 7 gives "Level 007") mapped to the lower-cased powerup name.
        Dictionary<string, string> param    =   fli.FlurryDict;
        param.Clear();

        string lvlName              =   "Level " + lvl.ToString("000");

        string puName               =   PowerupManager.SharedInstance().GetPowerupValue(puId, PowerupParam.kPowerupParamName) as string;
        puName                      =   puName.ToLower();

        param.Add(lvlName, puName);
        fli.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEFacebookLoginBonus, lvl, false);

    }

    private void LogFacebookLoginEvent()
    {
        FlurryInterface fli         =   FlurryInterface.SharedInstance();
        // Same shared dictionary, cleared and given a single "Level_Start" entry holding the
        // padded level name.
        Dictionary<string, string> param       =   fli.FlurryDict;
        param.Clear();

        int lvl                     =   Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel;
        string lvlName              =   "Level " + lvl.ToString("000");
        param.Add("Level_Start", lvlName);

        fli.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEFacebookLogin, false);
    }
}
