/*
 * Builds the level-complete leaderboard grid for the current level. It takes its score entries
 * from the list already held by the level-begin leaderboard, from the server, or from a file as
 * the offline fallback. Server requests send Facebook friends' ids when a session is valid and an
 * empty id list otherwise. Each path ends in UpdateLeaderboardUI, which inserts or updates the
 * player's own entry with the current total score, moves that entry into place by score, updates
 * crown flags in level progress, and instantiates one cell per entry. Profile pictures arrive
 * asynchronously: cells are registered per id in a holder map, and the texture cache's download
 * event fills them in. Init must run, through fetchDetailsForGrid or RefreshGridOnceLoggedIn,
 * before the other methods, because it creates the collections they read and that OnDisable
 * clears.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Zalretra.GameManager;
using Zalretra.GamePlayer;
using System.Linq;

public class LevelCompleteLeaderboardController : MonoBehaviour
{
    /// <summary>
    /// Parent of every instantiated cell. UpdateLeaderboardUI builds cells only while it has no
    /// children, so its child count also marks whether the grid is already built.
    /// </summary>
    public UIGrid m_scrollviewGrid;
    public UIScrollView m_scrollview;
    public GameObject m_highscoreLabel;
    public LevelBeginLeaderBoardController m_levelBeginLeaderboard;
    public GameObject m_fblogincontainer;
    /// <summary>
    /// Each entry is a Dictionary&lt;string, object&gt; read through the keys "fbid", "name" and
    /// "score"; some paths also carry "rank" or "follower". Once sorted, list position is rank
    /// minus one.
    /// </summary>
    private List <object> m_friendsHighScoreList;
    /// <summary>
    /// Maps a Facebook id to a List&lt;object&gt; of cells waiting for that id's picture. One id
    /// can have several cells.
    /// </summary>
    private Dictionary<string,object> m_fbProilePicHolders;
    public int m_maxUsersInLeaderboard = 11;
    public GameObject mLeaderBoard;
    public GameObject mdivider;
    public GameObject mShare;
    /// <summary>
    /// Zero-based position of the player's own entry. SortMyScoreInHighScores keeps it current
    /// while entries move, and getUserIndex writes -1 when the player is not found.
    /// </summary>
    private int mUserIndex;
    /// <summary>
    /// Id given to the player's own entry when no Facebook name is known. Every lookup of "my
    /// entry" treats this id as the player.
    /// </summary>
    private string mInvalidFbid = "1";
    /// <summary>
    /// Ids of installed friends whose scores the player has just passed. It is rebuilt by
    /// generateListOfBeatenFBIds.
    /// </summary>
    public List<string> mNotifyUsersList;
    /// <summary>
    /// True when the shown scores come from file, or when the level lies in the range that
    /// fetchDetailsForGrid treats as offline. It suppresses crown awarding and the crown animation.
    /// </summary>
    bool isOfflineLeaderBoard;

    void Awake ()
    {
           
    }

    void OnDestroy( )
    {
        m_friendsHighScoreList = null;
        m_fbProilePicHolders = null;
        mNotifyUsersList = null;
    }

    /// <summary>
    /// Fades every cell at once by setting the alpha of the UIPanel that is the grid's parent.
    /// </summary>
    void updateFBLeaderboard( float inValue ) {
        UIPanel currentPanel  = m_scrollviewGrid.gameObject.transform.parent.GetComponent<UIPanel>();
        currentPanel.alpha  = inValue;
    }

    /// <summary>
    /// Fallback used after failed requests: loads the stored list for the current level, marks it
    /// offline so no crown is granted, and rebuilds the grid.
    /// </summary>
    void displayOffLineLeaderBoard( ) {
        m_friendsHighScoreList = m_levelBeginLeaderboard.getLeaderBoardFromFileForLevel( Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel );
        isOfflineLeaderBoard = true;
        UpdateLeaderboardUI();
    }

    public void leaderboardExceptionHandling( ) {
        displayOffLineLeaderBoard();
    }

    /// <summary>
    /// Requests scores for the current level and sorts them by descending score in place, but never
    /// calls UpdateLeaderboardUI, so the grid itself does not change. With a session it sends
    /// friend ids plus the player's own id; without one it sends an empty list.
    /// </summary>
    void getLeaderBoardFromServer( ) {
        bool bConnected;
        bConnected = FacebookInterface.SharedInstance().isSessionValid();
        if ( bConnected ) {
            FacebookInterface.SharedInstance().GetInstalledFriends ( ( System.Object fbFriends ) => 
                {
                    List <string> allFriends = null;
                    if ( null != fbFriends) {
                        allFriends = new List<string>();
                        Dictionary <string, object> friends = fbFriends as Dictionary <string, object>;
                        foreach(FacebookUser user in friends["AllFriends"] as FacebookUser[])
                        {
                            allFriends.Add(user.m_id);
                        }
                        // Adds the player's own id so that the player's server score comes back
                        // along with the friends' scores.
                        allFriends.Add(FacebookInterface.SharedInstance().getCurrentUser().m_id);
                        if (null != allFriends && allFriends.Count > 0)
                        {
                            int currentlevel = Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel;
                            ServerInterface.SharedInstance().GetLeaderBoard( currentlevel, allFriends, ( ServerResponse response ) => 
                                {
                                    if( response.m_status == eResponseStatus.Success ) 
                                    {
                                        Dictionary <string, object> friendshighscores = response.m_data as Dictionary <string, object>;
                                        m_friendsHighScoreList = friendshighscores["scores"] as List<object>;
                                        if(null != m_friendsHighScoreList && m_friendsHighScoreList.Count > 0)
                                        {
                                            m_friendsHighScoreList.Sort( (p1, p2) => 
                                                { 
                                                    Dictionary <string, object> priorhighscore = (Dictionary <string, object>)p1;
                                                    Dictionary <string, object> futurehighscore = (Dictionary <string, object>)p2;
                                                    // Comparing p2 with p1 orders higher scores first:
                                                    // entries scoring 50 and 80 end up as 80 then 50.
                                                    return Convert.ToDecimal(futurehighscore["score"]).CompareTo(Convert.ToDecimal(priorhighscore["score"]));
                                                });
                                        }
                                    }
                                    else
                                    {
                                        m_friendsHighScoreList.Sort( (p1, p2) => 
                                            { 
                                                Dictionary <string, object> priorhighscore = (Dictionary <string, object>)p1;
                                                Dictionary <string, object> futurehighscore = (Dictionary <string, object>)p2;
                                                return Convert.ToDecimal(futurehighscore["score"]).CompareTo(Convert.ToDecimal(priorhighscore["score"]));
                                            });
                                    }
                                }, true);
                        }
                    }
                    else
                    {
                        m_friendsHighScoreList.Sort( (p1, p2) => 
                            { 
                                Dictionary <string, object> priorhighscore = (Dictionary <string, object>)p1;
                                Dictionary <string, object> futurehighscore = (Dictionary <string, object>)p2;
                                return Convert.ToDecimal(futurehighscore["score"]).CompareTo(Convert.ToDecimal(priorhighscore["score"]));
                            });
                    }
                });
        }
        else
        {
            int currentlevel = Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel;
            ServerInterface.SharedInstance().GetLeaderBoard( currentlevel, new List<string>(), ( ServerResponse response ) => 
                {
                    if( response.m_status == eResponseStatus.Success ) 
                    {
                        Dictionary <string, object> friendshighscores = response.m_data as Dictionary <string, object>;
                        m_friendsHighScoreList = friendshighscores["scores"] as List<object>;
                        if(null != m_friendsHighScoreList && m_friendsHighScoreList.Count > 0)
                        {
                            m_friendsHighScoreList.Sort( (p1, p2) => 
                                { 
                                    Dictionary <string, object> priorhighscore = (Dictionary <string, object>)p1;
                                    Dictionary <string, object> futurehighscore = (Dictionary <string, object>)p2;
                                    return Convert.ToDecimal(futurehighscore["score"]).CompareTo(Convert.ToDecimal(priorhighscore["score"]));
                                });
                        }
                    }
                    else
                    {
                        m_friendsHighScoreList.Sort( (p1, p2) => 
                            { 
                                Dictionary <string, object> priorhighscore = (Dictionary <string, object>)p1;
                                Dictionary <string, object> futurehighscore = (Dictionary <string, object>)p2;
                                return Convert.ToDecimal(futurehighscore["score"]).CompareTo(Convert.ToDecimal(priorhighscore["score"]));
                            });
                    }
                }, true);
        }
    }
     
    /// <summary>
    /// Main entry point when the panel opens. It clears the login callback so UpdateLeaderboardUI
    /// skips the reposition and callback step, resets the collections, subscribes to picture
    /// downloads and empties the grid before choosing a data source.
    /// </summary>
    public void fetchDetailsForGrid()
    {
        mCallBack = null;
        Init();

        this.isOfflineLeaderBoard = false;
        FBProfilePicTextureCache.OnFBProfilePicDownloded += FBProfilePicDownlodHandler;
        ClearScrollView();
        m_friendsHighScoreList = null;
        bool bConnected;
        FacebookInterface fbInterface = FacebookInterface.SharedInstance();
        bConnected = fbInterface.isSessionValid();

        bool isOfflineLeaderBoard = false;
        // The level counts as offline when it lies between the completed-level count and the hide
        // level, inclusive. With 10 levels completed and a hide level of 15, current level 12 is
        // offline and level 16 is not.
        if (CIGamePlayer.Instance().mCurrentLevel >= CIGameManager.Instance().getNumberOfLevelsCompleted() &&
            CIGamePlayer.Instance().mCurrentLevel <= CIGameManager.Instance().getLeaderBoardHideLevel())
        {
            isOfflineLeaderBoard = true;
            this.isOfflineLeaderBoard = true;
        }
        // The list is null at this point, so addUserEntryInLeaderBoard creates a list holding only
        // the player's own entry and the grid shows that single row.
        if (isOfflineLeaderBoard && !bConnected )
        {
            UpdateLeaderboardUI();
        }
        else
        {
            m_friendsHighScoreList = m_levelBeginLeaderboard.GetFriendsHighScoreList();
            // Reuses the level-begin list only when it has more than one entry and did not come
            // from file. Otherwise the data is fetched again.
            if (null != m_friendsHighScoreList && m_friendsHighScoreList.Count > 1  && !m_levelBeginLeaderboard.isOfflineLeaderBoard )
            {
                UpdateLeaderboardUI();
            }
            else if ( !bConnected )
            {
                // Without a session the server is asked with an empty id list, and the reply goes
                // through the followers handler.
                GetFriendsHighScoreFromServer( new List<string>(), true);
            }
            else if(bConnected)
            {
                GetFacebookFriends();
            }
        }
    }

    /// <summary>
    /// Set only by RefreshGridOnceLoggedIn. While it is non-null, UpdateLeaderboardUI repositions
    /// the grid and invokes it at the end.
    /// </summary>
    System.Action mCallBack;
    /// <summary>
    /// Rebuilds the grid from Facebook friends after a login. It does not subscribe to picture
    /// downloads itself, so cell pictures depend on the subscription made in fetchDetailsForGrid.
    /// </summary>
    public void RefreshGridOnceLoggedIn( System.Action callback )
    {
        mCallBack = callback;
        Init();
        ClearScrollView();
        
        m_friendsHighScoreList = null;
        GetFacebookFriends();
    }

    /// <summary>
    /// Rank is one-based, so rank 1 reads index 0. An out-of-range rank, a null list or a missing
    /// key all return an empty string through the catch.
    /// </summary>
    public string getFBIdByRank(int rank) {
        string fbid = string.Empty;
        try {
            Dictionary<string, object> userData  =m_friendsHighScoreList[rank - 1] as Dictionary<string,object>;
            fbid = userData["fbid"].ToString();
        }
        catch {

        }

        return fbid;


    }
    /// <summary>
    /// Linear search that returns the name of the first entry whose id matches. It returns an empty
    /// string when there is no match or when the lookup fails.
    /// </summary>
    public string getFriendNameByFBId(string fid) {
        string friendname = string.Empty;
        try {
            for (int i=0; i<m_friendsHighScoreList.Count; i++) {
                Dictionary <string, object> data = m_friendsHighScoreList[i] as Dictionary<string, object>;
                if (data["fbid"].ToString()==fid) {
                    friendname = data["name"].ToString();
                    break;
                }

            }
        }

        catch{
        }

        return friendname;


    }

    /// <summary>
    /// Exact string comparison against a fixed list of ids. Any id not in the list, including null,
    /// returns false.
    /// </summary>
    public bool isBotId(string fid)
    {
        bool isBot = false;
        string[] botIds = { "100000000000001","100000000000002","100000000000003","100000000000004","100000000000005","100000000000006","100000000000007","100000000000008","100000000000009","100000000000010"
            ,"100000000000011" };
        foreach (string botId in botIds)
        {
            if (botId == fid)
            {
                isBot = true;
                break;
            }
        }
        return isBot;
    }

    /// <summary>
    /// Returns the one-based rank of the first matching id, or -1. There is no catch here, so the
    /// list must be non-null.
    /// </summary>
    public int getRankByFBId(string fbid) {
        int rank = -1;
        for (int i=0; i<m_friendsHighScoreList.Count; i++) {
            Dictionary <string, object> data = m_friendsHighScoreList[i] as Dictionary<string, object>;
            string userid =  data["fbid"].ToString();
            if (userid == fbid) {
                rank = i+1;
                break;
            }

        }
        return rank;

    }

    /// <summary>
    /// While a quest is active, the high-score label stays hidden.
    /// </summary>
    void OnEnable( )
    {
        if ( CIGamePlayer.Instance().mQuestState != CIQuestState.eQuestNone ) {
            m_highscoreLabel.SetActive ( false );
            return;
        }
    }

    /// <summary>
    /// Requires Init to have run, because the holder map is created there. Clearing the map drops
    /// every pending picture target before the event handler is removed.
    /// </summary>
    void OnDisable()
    {
        m_scrollviewGrid.gameObject.SetActive ( false );

        m_fbProilePicHolders.Clear();
        FBProfilePicTextureCache.OnFBProfilePicDownloded -= FBProfilePicDownlodHandler;
    }

    /// <summary>
    /// Replaces the collections rather than clearing them, so each fetch starts from empty state.
    /// </summary>
    void Init()
    {
        m_friendsHighScoreList = new List<object>();
        m_fbProilePicHolders = new Dictionary<string, object>();
        mNotifyUsersList = new List<string>();
    }

    /// <summary>
    /// Always takes child 0 until none remain. An empty grid is the condition UpdateLeaderboardUI
    /// checks before it builds cells.
    /// </summary>
    public void ClearScrollView()
    {
        Transform scrollViewRoot = m_scrollviewGrid.transform;
        while( scrollViewRoot.childCount > 0 )
        {
            Transform child = scrollViewRoot.GetChild( 0 );
            DebugUtility.Log( child.gameObject.name );
            child.parent = null;
            GameObject.DestroyImmediate( child.gameObject );
        }
    }

    /// <summary>
    /// Does nothing without a valid session. Otherwise it shows or hides the scroll view and always
    /// hides the high-score label.
    /// </summary>
    public void hideUnhideLeadrboard(bool inShow)
    {
        bool bConnected = false;
        FacebookInterface fbInterface = FacebookInterface.SharedInstance();
        bConnected = fbInterface.isSessionValid();
        if (!bConnected)
        {
            return;
        }
        m_scrollview.gameObject.SetActive(inShow);
        m_highscoreLabel.SetActive(false);
    }

    /// <summary>
    /// The call is asynchronous; the friends result arrives in FBFriendsHandler.
    /// </summary>
    void GetFacebookFriends()
    {
        FacebookInterface fbInterface = FacebookInterface.SharedInstance();
        fbInterface.GetInstalledFriends ( FBFriendsHandler );
    }

    /// <summary>
    /// Applies a finished texture to every cell registered for that id. A null texture or an
    /// unregistered id is ignored, and any exception is swallowed.
    /// </summary>
    void FBProfilePicDownlodHandler( string fbId, Texture2D texture )
    {
        try {
            if( null != texture && m_fbProilePicHolders.ContainsKey( fbId ))
            { 
                List<object> holders = m_fbProilePicHolders[fbId] as List<object>;
                for( int i = 0; i < holders.Count; ++i ) {
                    object holder = holders[i];
                    if( holder is LeaderboardCell)
                    {
                        LeaderboardCell cell = holder as LeaderboardCell;
                        cell.SetPicture( texture );
                    }
                    else
                    {
                        DebugUtility.Log ( "LevelCompleteLeaderboardController: Unknown holder type!!" );
                    }
                }
            }
        }
        catch{

        }
    }
 
    /// <summary>
    /// Both branches request the same data; the flag only chooses the handler. The followers
    /// handler additionally removes the player's own follower-0 entry.
    /// </summary>
    public void GetFriendsHighScoreFromServer( List<string> friendsList, bool isFollowersList = false)
    {
        int currentlevel = CIGamePlayer.Instance().mCurrentLevel;
        if(isFollowersList)
        {
            ServerInterface.SharedInstance().GetLeaderBoard( currentlevel, friendsList, FollowersHighScoreHandler , true );
        }
        else
        {
            ServerInterface.SharedInstance().GetLeaderBoard( currentlevel, friendsList, FriendsHighScoreHandler, true );
        }
    }

    /// <summary>
    /// On success, removes the player's own entry when its follower value is 0, trims the list to
    /// the followers limit and rebuilds the grid. On failure, the offline list is shown instead.
    /// </summary>
    private void FollowersHighScoreHandler( ServerResponse response )
    {
        if( response.m_status == eResponseStatus.Success ) 
        {
            Dictionary <string, object> friendshighscores = response.m_data as Dictionary <string, object>;
            m_friendsHighScoreList = friendshighscores["scores"] as List<object>;
            if(null != m_friendsHighScoreList)
            {
                for(int i=0; i< m_friendsHighScoreList.Count; i++)
                {
                    Dictionary <string, object> hiscore = m_friendsHighScoreList[i] as Dictionary <string, object>;
                    int ifollower = -1;
                    try
                    {
                        // An entry without a numeric "follower" value keeps -1 and is never
                        // removed.
                        ifollower = (int)Convert.ToDecimal(hiscore["follower"]);                       
                    }
                    catch
                    {
                    }
                    string fbId = hiscore["fbid"] as string;
                    if(ifollower == 0)
                    {
                        // Compares against the stored player id, which defaults to "Invalid" so
                        // that nothing matches when no id is stored.
                        if(PlayerPrefs.GetString("PlayerFbId", "Invalid") == fbId)
                        {
                            // Stepping i back means the entry that shifts into slot i is checked
                            // next. Removing index 2 of 5 leaves i at 1, so the next pass examines
                            // the new index 2.
                            m_friendsHighScoreList.RemoveAt(i--);
                        }
                    }
                }
            }                
            m_friendsHighScoreList = m_levelBeginLeaderboard.filterFriendsHighScore(m_friendsHighScoreList, CIGamePlayer.Instance().getFollowersLeaderBoardLimit());
            UpdateLeaderboardUI();
        }
        else
        {
            displayOffLineLeaderBoard();
        }
    }

    void UpdateLeaderboardUI()
    {
        // Update score that you have beaten
        addUserEntryInLeaderBoard();

        // Cells are built only for a non-null list and an empty grid. A second call without
        // ClearScrollView adds no duplicate rows, but it still updates the player's score and runs
        // the callback.
        if( null != m_friendsHighScoreList && m_scrollviewGrid.transform.childCount <= 0) {
            // Get my score
            SortMyScoreInHighScores();
            int userIndex = mUserIndex;
            // True with a Facebook session or at least one follower. It only gates the crown
            // animation on the first cell.
            bool bConnected =  FacebookInterface.SharedInstance().isSessionValid() || FollowersManager.SharedInstance().getTotalNumberOfFollowers() > 0;
            {
                // Per-level progress dictionaries are keyed "level" plus the level number, for
                // example "level12".
                Dictionary <string, object> levelProgress = CIGamePlayer.Instance().mLevelProgress["levelprogress"] as Dictionary<string, object>;
                if ( 0 == userIndex ) {
                    // Unlock crown if i am first
                    if ((m_levelBeginLeaderboard.isOfflineLeaderBoard||isOfflineLeaderBoard) == false && levelProgress.ContainsKey("level" + CIGamePlayer.Instance().mCurrentLevel))
                    {
                        // The crown flag is written into the in-memory progress dictionary only;
                        // nothing here saves it.
                        Dictionary<string, object> thisLevelProgress = (Dictionary<string, object>)levelProgress["level" + CIGamePlayer.Instance().mCurrentLevel];
                        if(thisLevelProgress.ContainsKey("hasCrown"))
                        {
                            thisLevelProgress["hasCrown"] = true;
                        }else
                        {
                            thisLevelProgress.Add("hasCrown",true);
                        }
                    }
                }
                // Makes sure every played level has a "hasCrown" key, defaulting it to false,
                // before fetchCrownedLevelsFromFile runs.
                if (levelProgress.ContainsKey("level" + CIGamePlayer.Instance().mCurrentLevel))
                {
                    Dictionary<string, object> thisLevelData = (Dictionary<string, object>)levelProgress["level" + CIGamePlayer.Instance().mCurrentLevel];
                    if(thisLevelData.ContainsKey("hasCrown") == false)
                    {
                        thisLevelData.Add("hasCrown",false);
                    }
                    // check hascrown
                    CIGamePlayer.Instance().fetchCrownedLevelsFromFile();

                }
            }            

            var listGridTransform = m_scrollviewGrid.transform;

            // update UIScrollView
            if( 0 < m_friendsHighScoreList.Count ) {
                m_highscoreLabel.SetActive( false );
            } else {
                m_highscoreLabel.SetActive( false );
            }


            int count = m_maxUsersInLeaderboard;
            if (count < userIndex + 1)
            {
                count = userIndex + 1;
            }

            if (m_friendsHighScoreList.Count < count)
            {
                count = m_friendsHighScoreList.Count;
            }

            // One cell per entry in the whole list, with the player's row included in sorted
            // order.
            for( int cellCount = 0; cellCount < m_friendsHighScoreList.Count; ++cellCount )
            {
                Dictionary<string,object> highScoreData = m_friendsHighScoreList[cellCount] as Dictionary<string,object>;
                // The cell prefab is loaded from Resources on each iteration and then
                // instantiated.
                GameObject cellInstance = GameObject.Instantiate( Resources.Load("Prefabs/levelcomplete_leaderboard_cell", typeof(GameObject)) ) as GameObject;
                // Cells are parented under the grid and given an identity local position and scale
                // so that the grid's layout places them.
                cellInstance.transform.parent = listGridTransform;
                cellInstance.transform.localPosition = Vector3.zero;
                cellInstance.transform.localScale = Vector3.one;
                LeaderboardCell leaderboardCell = cellInstance.GetComponent<LeaderboardCell>();

                string friendName = highScoreData["name"] as string;
                // Split(null) splits on whitespace and returns at least one element, so "Ann Lee"
                // is shown as "Ann".
                string[] splittedFriendName = friendName.Split(null);
                if(null != splittedFriendName && 0 < splittedFriendName.Length)
                {
                    friendName = splittedFriendName[0];
                }
                    
                
                // Only the top row can show the crown, and only when neither leaderboard is
                // offline and the player is connected or has followers.
                if (cellCount == 0)
                {
                    if ((m_levelBeginLeaderboard.isOfflineLeaderBoard || isOfflineLeaderBoard) == false && bConnected)
                    {
                        leaderboardCell.SetCrownAndAnimate(true);
                    }
                }
                    leaderboardCell.SetName( friendName );

                DebugUtility.Log ( "Added cell " + highScoreData["name"] );
                leaderboardCell.SetRank( (cellCount + 1).ToString() );
                // Going through decimal accepts a number stored as long, double or numeric string;
                // the fractional part is then truncated to an int.
                int scoreValue = (int)Convert.ToDecimal(highScoreData["score"]);
                leaderboardCell.SetScore( scoreValue, 0 );
                // Clears the picture until a cached or downloaded texture is applied to the cell.
                leaderboardCell.SetPicture ( null );

                string userid =  highScoreData["fbid"] as string;
                // Ids of four characters or fewer, such as "1", "-" or an empty string, get no
                // picture request.
                if ( userid.Length > 4 )
                {
                    DisplayFBProfilePicture( userid, leaderboardCell );
                }
            }
        }
        // Runs whether or not cells were rebuilt in this call, so the login callback always fires
        // once the data is processed.
        if (null != mCallBack)
        {
            m_scrollviewGrid.Reposition();
            mCallBack();
        }
    }

    public bool isLeaderBoardOffline()
    {
        return isOfflineLeaderBoard;
    }

    /// <summary>
    /// Registers the cell before checking the cache, so a download that finishes later still finds
    /// its target. A cached texture is applied at once through the same handler.
    /// </summary>
    void DisplayFBProfilePicture( string userId, LeaderboardCell cell )
    {
        AddFBProfilePicHolder( userId, cell );

        Texture2D  texture = FBProfilePicTextureCache.SharedInstance().GetTextureInCache( userId );
        if( null == texture )
        {
            FBProfilePicTextureCache.SharedInstance().AddTextureToCache( userId );
        }
        else
        {
            FBProfilePicDownlodHandler( userId, texture );
        }
    }

    /// <summary>
    /// Appends to the existing holder list for the id, or starts a new one-element list.
    /// </summary>
    void AddFBProfilePicHolder( string fbId, object holder )
    {
        if( m_fbProilePicHolders.ContainsKey (fbId)) {
            List<object> holders = m_fbProilePicHolders[fbId] as List<object>;
            holders.Add ( holder );
        } else {
            m_fbProilePicHolders.Add ( fbId,new List < object > { holder } );
        }
    }

    /// <summary>
    /// The player's entry is the first one whose id equals the current Facebook id, the placeholder
    /// id "1", an empty string, "-" or the stored player id, or whose name is "Me". A found entry
    /// first produces the beaten-friends list from its old score and then has its score overwritten
    /// with the current total, even when that total is lower.
    /// </summary>
    private void addUserEntryInLeaderBoard()
    {
        int index = -1;
        if (null != m_friendsHighScoreList)
        {
            index = m_friendsHighScoreList.FindIndex((item) =>
                {
                    Dictionary<string, object> data = item as Dictionary<string, object>;
                    string _fbId = data["fbid"] as string;
                    string _name = data["name"] as string;
                    return (_fbId.Equals(FacebookInterface.SharedInstance().getCurrentUser().m_id)) || 
                        (_name.Equals("Me")) || 
                            (_fbId.Equals(mInvalidFbid)) || 
                            (_fbId.Equals(string.Empty)) || 
                            (_fbId.Equals("-")) || 
                        _fbId.Equals(PlayerPrefs.GetString("PlayerFbId", "1"));
                });
        }

        if (index != -1)
        {
            Dictionary<string, object> existingUserData = m_friendsHighScoreList[index] as Dictionary<string, object>;
            generateListOfBeatenFBIds((int)Convert.ToDecimal(existingUserData["score"]), CIGamePlayer.Instance().mTotalScore, FacebookInterface.SharedInstance().getCurrentUser().m_id);
            existingUserData["score"] = CIGamePlayer.Instance().mTotalScore;
        }
        else
        {
            Dictionary<string,object> newUserData = new Dictionary<string, object>();
            newUserData["fbid"] = 1;
            string userName = "-";
            // A current user whose name is "-" counts as having no Facebook identity. That entry
            // gets the placeholder id and the name "Me", and no beaten-friends list is built for
            // it.
            newUserData["fbid"] = FacebookInterface.SharedInstance().getCurrentUser().m_id;
            userName = FacebookInterface.SharedInstance().getCurrentUser().m_name;
            if(userName == "-")
            {
                newUserData["fbid"] = mInvalidFbid;
                userName = "Me";
            }
            else
            {
                generateListOfBeatenFBIds(0, CIGamePlayer.Instance().mTotalScore, FacebookInterface.SharedInstance().getCurrentUser().m_id);
            }
            newUserData["name"] = userName;
            newUserData["score"] = CIGamePlayer.Instance().mTotalScore;
            newUserData["rank"] = 1;
            // Creating the list here means the grid always has at least the player's row.
            if(null == m_friendsHighScoreList)
            {
                m_friendsHighScoreList = new List<object>();
            }
            m_friendsHighScoreList.Add(newUserData);
        }
    }

    /// <summary>
    /// Clears the notify list, then stops unless the score went up. Each installed friend other
    /// than the player whose score lies in [previous, current] is added. With previous 100 and
    /// current 250, friends at 100, 180 and 250 are added, and one at 260 is not. An error is
    /// logged and leaves the list as far as it got.
    /// </summary>
    private void generateListOfBeatenFBIds (int previousscore, int currentscore, string userId){

        try {
            mNotifyUsersList.Clear();
            if(previousscore >= currentscore)
            {
                return;
            }

            int count = m_friendsHighScoreList.Count;
            for (int i=0; i<count; i++) {
                Dictionary <string, object> data = m_friendsHighScoreList[i] as Dictionary<string, object>;
                int score  = (int) Convert.ToDecimal ( data["score"]);
                string friendsId = data["fbid"] as string;
                if (userId != friendsId &&
                    FacebookInterface.SharedInstance().getInstalledFriendsIds().Contains(friendsId) && 
                    score >= previousscore && 
                    score <= currentscore ){
                    //well that means you have beaten this user
                    mNotifyUsersList.Add (friendsId);
                }
            }
        }
        catch{
            DebugUtility.Log ("Something went wrong is levelComplete leaderboard ");
        }
    }

    /// <summary>
    /// Finds the player by current Facebook id, by placeholder id or by the name "Me". It stores
    /// the result, including -1 when nothing matches, and shows the leaderboard object. With a null
    /// list it returns the last stored index unchanged.
    /// </summary>
    public int getUserIndex ()
    { 
        if(null != m_friendsHighScoreList)
        {
            int index = -1;
            string userId = mInvalidFbid;
            userId = FacebookInterface.SharedInstance().getCurrentUser().m_id;
            index = m_friendsHighScoreList.FindIndex ( (item) => 
                {                   
                    Dictionary<string, object> data = item as Dictionary<string, object>;
                    string _fbId = data["fbid"] as string;
                    string _name = data["name"] as string;
                    bool isUser = false;
                    isUser = (_fbId == userId || _fbId == mInvalidFbid || _name == "Me");
                    return isUser;
                });
            if (index > -1)
            {
                mUserIndex = index;
            }
            mLeaderBoard.SetActive(true);
            mUserIndex = index;
        }

        return mUserIndex;
    }

    /// <summary>
    /// Returns the index stored by the last sort or by getUserIndex, without recomputing it.
    /// </summary>
    public int getUserPositionInGrid()
    {
        return mUserIndex;
    }

    /// <summary>
    /// Finds the player's entry, first by Facebook id and then by placeholder id or the name "Me".
    /// It then bubble-sorts the list by descending score while tracking where that entry moves.
    /// Nothing is sorted if the player is not found.
    /// </summary>
    void SortMyScoreInHighScores()
    {
        if(null != m_friendsHighScoreList)
        {
            int index = -1;
            string userId = FacebookInterface.SharedInstance().getCurrentUser().m_id;
            index = m_friendsHighScoreList.FindIndex( (item ) => { 
                Dictionary<string, object> data = item as Dictionary<string, object>;
                string _fbId = data["fbid"] as string;
                return (_fbId == userId);
            });
            if (index < 0)
            {
                index = m_friendsHighScoreList.FindIndex((item) =>
                    {
                        Dictionary<string, object> data = item as Dictionary<string, object>;
                        string _fbId = data["fbid"] as string;
                        string _name = data["name"] as string;
                        bool isUser = false;
                        isUser = (_fbId == mInvalidFbid || _name == "Me");
                        return isUser;
                    });
            }
            if (index > -1)
            {
                mUserIndex = index;
            }
            if (index >= 0)
            {
                int i;
                int iNumberOfEntries = 0;
                int j = 0;
                iNumberOfEntries = m_friendsHighScoreList.Count;
                do
                {
                    j = 0;
                    // Each pass stops at the last swap of the previous pass, so the range shrinks
                    // and the loop ends after a pass with no swaps.
                    for (i = 1; i <= iNumberOfEntries - 1; i++)
                    {
                        Dictionary<string, object> priorhighscore = m_friendsHighScoreList[i - 1] as Dictionary<string, object>;
                        Dictionary<string, object> futurehighscore = m_friendsHighScoreList[i] as Dictionary<string, object>;

                        // compare then relocate
                        int currientscore = (int)Convert.ToDecimal(priorhighscore["score"]);
                        int incomingscore = (int)Convert.ToDecimal(futurehighscore["score"]);

                        // Equal scores are swapped too, so a player whose entry sits below a tied
                        // friend moves above it. With [80 A, 90 me, 70 B], the first pass swaps at
                        // i=1, giving [90 me, 80 A, 70 B] with index 0, and the second pass has
                        // nothing to compare.
                        if (currientscore <= incomingscore)
                        {
                            // When the player is above an equal score, the pair stays put, so ties
                            // keep the player higher.
                            if ((i - 1) == index && currientscore == incomingscore)
                            {
                                continue;
                            }
                            if ((i - 1) == index)
                            {
                                index = i;
                                mUserIndex = index;
                            }
                            else if (i == index)
                            {
                                index = i - 1;
                                mUserIndex = index;
                            }
                            m_friendsHighScoreList[i - 1] = futurehighscore;
                            m_friendsHighScoreList[i] = priorhighscore;
                            j = i;
                        }
                    }
                    iNumberOfEntries = j;
                } while (iNumberOfEntries > 0);
            }
        }
    }

    /// <summary>
    /// Collects the ids of all installed friends plus the player's own id and requests scores
    /// through the friends handler. A null result or an exception falls back to the offline list.
    /// </summary>
    void FBFriendsHandler ( System.Object fbFriends )
    {
        List <string> allFriends = null;
        try
        {
            if ( null != fbFriends)
            {
                allFriends = new List<string>();
                Dictionary <string, object> friends = fbFriends as Dictionary <string, object>;
                // Assumes the result holds a FacebookUser[] under "AllFriends"; any other shape
                // throws and lands in the catch.
                foreach(FacebookUser user in friends["AllFriends"] as FacebookUser[])
                {
                    allFriends.Add(user.m_id);
                }
                allFriends.Add(FacebookInterface.SharedInstance().getCurrentUser().m_id);
                if (null != allFriends && allFriends.Count > 0)
                {
                    GetFriendsHighScoreFromServer(allFriends);
                }
                else
                {
                    UpdateLeaderboardUI();
                }
            }
            else
            {
                displayOffLineLeaderBoard();
            }
        }
        catch
        {
            displayOffLineLeaderBoard();
        }
    }
    /// <summary>
    /// Unlike the followers handler, no entries are removed before the list is trimmed to the
    /// followers limit. A failed request shows the offline list.
    /// </summary>
    private void FriendsHighScoreHandler( ServerResponse response )
    {
        if( response.m_status == eResponseStatus.Success ) 
        {
            Dictionary <string, object> friendshighscores = response.m_data as Dictionary <string, object>;
            m_friendsHighScoreList = friendshighscores["scores"] as List<object>;    
            m_friendsHighScoreList = m_levelBeginLeaderboard.filterFriendsHighScore(m_friendsHighScoreList, CIGamePlayer.Instance().getFollowersLeaderBoardLimit());
            UpdateLeaderboardUI();
        }
        else
        {
            displayOffLineLeaderBoard();
        }
    }

    /// <summary>
    /// Starts a login only when no session is valid. The outcome is only logged, and refreshing the
    /// grid is left to RefreshGridOnceLoggedIn.
    /// </summary>
    public  void loginToFacebookAction()
    {
        FacebookInterface fbInterface = FacebookInterface.SharedInstance();
        if ( !fbInterface.isSessionValid() )
        {
            fbInterface.login ( ( System.Object obj ) =>
                { 
                    // The login callback delivers the state as a boxed int, which is unboxed
                    // before being converted to the enum.
                    FbLoginState loginState = (FbLoginState)(int)obj;
                    if(loginState == FbLoginState.LoginSuccessfull)
                    {
                        DebugUtility.Log(" FB Login Successful");
                    }
                    else
                    {
                        DebugUtility.Log(" FB Login Failed");
                    }
                }, true);
        }
    }

    /// <summary>
    /// On resume, shows the Facebook login container only when the session is no longer valid.
    /// </summary>
    void OnApplicationPause(bool pauseStatus){
        if (!pauseStatus)
        {
            bool bConnected = false;
            FacebookInterface fbInterface = FacebookInterface.SharedInstance();
            bConnected = fbInterface.isSessionValid();
            if (bConnected)
            {
                m_fblogincontainer.SetActive(false);
            }
            else
            {
                m_fblogincontainer.SetActive(true);
            }
        }
    }
}
