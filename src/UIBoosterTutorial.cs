/*
 * Runs a swipeable booster tutorial dialog. On first enable it builds one grid cell per power-up
 * from the engine's power-up details, sorts the cells by unlock level and parents them to the
 * grid. Each show path refreshes the unlocked or locked sprites, waits for a blur background if
 * none exists, then fades the scroll panel in and animates the dialog open. While the user drags,
 * the page label follows the cell nearest the panel centre; when BoosterCenterOn finishes
 * centring, setDescription fills in the description and fades it in. Cells are named after their
 * product id, and every later lookup depends on that name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zalretra.GameManager;
using Zalretra.GamePlayer;
using Zalretra.Utilities;
using Zalretra.LocalizationManager;

public class UIBoosterTutorial : MonoBehaviour {

	/// <summary>
	/// Power-up id whose cell BringToCenter scrolls to; AnimateShow sets it from its argument and
	/// postAnimateShow sets it to 2.
	/// </summary>
	private int lockedPowerup;
	/// <summary>
	/// Set once a show animation has started and cleared on close, so closeButtonAction only acts
	/// once per show.
	/// </summary>
	private bool m_isVisible;
	public GameObject panel;
	public UIGrid mBoosterGrid;
	public UILabel mPageIndex;
	public UILabel mDescription;
	public UISprite mBackground;
	public GameObject mBoosterContent;
	/// <summary>
	/// Zero-based cell index written by setIndex and BringToCenter; setDescription computes its own
	/// local value instead.
	/// </summary>
	private int mIndex=1;
	/// <summary>
	/// Number of filled slots in mBoosters, which can be smaller than the array length because
	/// setGridChild skips some product ids.
	/// </summary>
	private int count;
	/// <summary>
	/// Built only once, on the first enable; later enables reuse the same cells.
	/// </summary>
	private GameObject[] mBoosters;

	void OnEnable()
	{
		// set Listener
		panel.GetComponent<UIScrollView>().onDragFinished -= centerOnNearestObject;
		panel.GetComponent<UIScrollView>().onDragFinished += centerOnNearestObject;

		panel.GetComponent<UIScrollView>().onDragging -= setIndex;
		panel.GetComponent<UIScrollView>().onDragging += setIndex;

		setGridCellWidth();
		// Once BoosterCenterOn finishes centring a cell, the description for that cell is filled
		// in.
		mBoosterGrid.GetComponent<BoosterCenterOn>().onFinished = setDescription;
		if (mBoosters == null)
			getAllBoosters();
		
		mPageIndex.alpha=0;
		mDescription.alpha=0;
		panel.GetComponent<UIPanel>().alpha=0;
		// Fades the scroll panel alpha from 0 to 1 over 2 seconds of real time through
		// updateAlphaCenteredObject, so it still runs while the game is paused.
		iTween.ValueTo(gameObject, iTween.Hash("from",0, "to",1.0f, "time",2.0f,"ignoretimescale",true, "onUpdate","updateAlphaCenteredObject"));
	}

	void centerOnNearestObject()
	{
	}

	void setIndex()
	{
		// Only reacts to a drag that is in progress: it hides the description and shows a 1-based
		// page label, for example index 2 of 7 cells gives "3/7".
		if(panel.GetComponent<UIScrollView>().isDragging)
		{
			mDescription.alpha = 0;
			mPageIndex.alpha = 1;
			mIndex = indexOfCenteredObject();
			mPageIndex.text=(mIndex+1)+"/"+mBoosterGrid.gameObject.transform.childCount;
		}
	}

	/// <summary>
	/// Returns the index of the grid child closest to the panel centre, shifted against the current
	/// momentum, or -1 if the scroll view has no panel; with no children it returns 0.
	/// </summary>
	public int indexOfCenteredObject()
	{
		// find the scroll view
        UIScrollView scrollView = panel.GetComponent<UIScrollView>();
        if (scrollView.panel == null)
        {
            return -1;
        }

        Vector3[] scrollViewCorners = scrollView.panel.worldCorners;
        // Corners 0 and 2 are opposite corners of the panel, so their midpoint is its world-space
        // centre.
        Vector3 scrollViewCenter = (scrollViewCorners[2] + scrollViewCorners[0]) * 0.5f;
        Vector3 scrollViewTargetPoint = scrollViewCenter - scrollView.currentMomentum * (scrollView.momentumAmount * 0.1f);
        // Clearing the momentum here means each call during a drag also stops any coasting the
        // scroll view had built up.
        scrollView.currentMomentum = Vector3.zero;

        float currentDistance = float.MaxValue;
        Transform currentObject = null;

        Transform t = mBoosterGrid.transform;
        int centeredItemIndex = 0;
        for (int i = 0, imax = t.childCount; i < imax; ++i)
        {
            Transform child = t.GetChild(i);

            // calculate distance of item
            float distance = Vector3.SqrMagnitude(child.position - scrollViewTargetPoint);

            // if it's closer, we want it
            if (distance < currentDistance)
            {
                currentDistance = distance;
                currentObject = child;
                centeredItemIndex = i;
            }
        }
        DebugUtility.Log("Centered object index " + centeredItemIndex);

        return centeredItemIndex;
	}
	void getAllBoosters()
    {
        // Cells are created in the order boosters, strategizers, save-mes, and the array is sized
        // for all three lists even though some entries are skipped.
        count=0;
        Dictionary<string, object> mPowerUpDetails = Zalretra.GameEngine.CIGameEngine.Instance().mPowerUpDetails;
        List<object> stratergizers = mPowerUpDetails["stratergizers"] as List<object>;
        List<object> mine_boosters = mPowerUpDetails["boosters"] as List<object>;
        List<object> save_me = mPowerUpDetails["savemes"] as List<object>;

        mBoosters = new GameObject[save_me.Count + stratergizers.Count + mine_boosters.Count];

        for (int i = 0;i < mine_boosters.Count ;i++ )
        {
            Dictionary<string, object> dict = mine_boosters[i] as Dictionary<string, object>;
            string product_id = dict["product_id"] as string;
            setGridChild(product_id);
        }
        for (int i = 0;i < stratergizers.Count ;i++ )
        {
            Dictionary<string, object> dict = stratergizers[i] as Dictionary<string, object>;
            string product_id = dict["product_id"] as string;
            setGridChild(product_id);
        }

        for (int i = 0;i < save_me.Count ;i++ )
        {
            Dictionary<string, object> dict = save_me[i] as Dictionary<string, object>;
            string product_id = dict["product_id"] as string;
            setGridChild(product_id);
            // sort, which also parents the cells to the grid, runs after the last save-me entry,
            // so it only runs when the save-me list has at least one entry.
            if ( i == (save_me.Count - 1))
            {
            	sort();
            }
        }
    }

	void setGridCellWidth()
	{
		// Uses the short side over the long side, so the ratio is the same in either orientation:
		// 1080x1920 gives 0.5625 and a width of 180, while 1536x2048 gives 0.75 and a width of
		// 230.
		int width = Screen.width > Screen.height ? Screen.height : Screen.width;
		int height = Screen.width > Screen.height ? Screen.width : Screen.height;

		float ratio = (float)width / (float)height;
		if(ratio < 0.6f)
		{
			mBoosterGrid.cellWidth = 180;
		}
		else if(ratio < 0.7f)
		{
			mBoosterGrid.cellWidth = 180;
        }
        else
        {
            mBoosterGrid.cellWidth = 230;
        }
	}

	void Dismiss()
	{
        // Restores the scale to 1 before hiding the content and background.
        gameObject.transform.localScale = new Vector3(1,1,1);
        CIScreenshotGrab.SharedInstance().revertBlurBackgroundDepth();
        mBoosterContent.SetActive(false);
		mBackground.gameObject.SetActive(false);
       
	}
	void DismissWithAnimation()
	{
		// Dismiss runs as the completion callback once the close animation finishes.
		CIGameManager.Instance().animateCloseDialog(gameObject,iTween.Hash("oncomplete", "Dismiss", "oncompletetarget", gameObject));
	}

	IEnumerator AnimateDismiss(float time)
	{
		// Waits in real time, so a time scale of zero does not stall the dismiss.
		float start = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup < (start + time))
			yield return null;

		Dismiss();
	}

	public void closeButtonAction(){
        // Ignores presses while the dialog is not shown or is already closing.
        if (!m_isVisible)
            return;


        CIMainController.Instance().playClickSound();
		DismissWithAnimation();
		m_isVisible = false;
        
    }

    /// <summary>
    /// Opens the dialog and later centres on the booster with the given power-up id, through the
    /// Reposition callback.
    /// </summary>
    public void AnimateShow(int locked)
    {
		lockedPowerup = locked;
		refreshAllBooster();
        // If no blur background exists, showing is deferred until addBlurBackground calls
        // postAnimateShowLocation back; otherwise it proceeds at once.
        if (!CIScreenshotGrab.SharedInstance().isBlurBackgroundAvailable())
        {
            CIScreenshotGrab.SharedInstance().addBlurBackground(postAnimateShowLocation, 1001);
        }
        else
		{
            postAnimateShowLocation();
        }
    }

	void postAnimateShowLocation()
    {
		mPageIndex.alpha=1;
		// The description object stays inactive until enableDescription runs after the first
		// centring.
		mDescription.gameObject.SetActive(false);

		panel.GetComponent<UIPanel>().alpha=0;
		iTween.ValueTo(gameObject, iTween.Hash("from",0, "to",1.0f, "time",2.0f,"ignoretimescale",true, "onUpdate","updateAlphaCenteredObject"));

		mBackground.spriteName = CIUtilities.Instance().getBackgroundSpriteForSeason();
        m_isVisible = true;
        mBackground.gameObject.SetActive(true);

        mBoosterContent.SetActive(true);
        mBoosterContent.GetComponent<UIWidget>().alpha = 1;

        CIGameManager.Instance().animateDialog(mBoosterContent, iTween.Hash("x", 0.3, "time", 0.8, "ignoretimescale",true,
                                                                          "oncompletetarget", gameObject,
                                                                          "oncomplete", "Reposition"));
    }

    public void AnimateAndShow()
    {
        // Does nothing while the player is animating, so no click sound plays and no dialog opens.
        if (CIGamePlayer.Instance().isAnimating())
            return;

        CIMainController.Instance().playClickSound();
        refreshAllBooster();
        CIMenuController menu = UICamera.current.gameObject.GetComponent<CIMenuController>();
        if (menu)
        {
            menu.applyBackgroundChanges();
        }
        if (!CIScreenshotGrab.SharedInstance().isBlurBackgroundAvailable())
        {
            CIScreenshotGrab.SharedInstance().addBlurBackground(postAnimateShow, 1001);
        }
        else
		{
			postAnimateShow();
		}
        
    }

    void postAnimateShow()
    {
		mPageIndex.alpha=0;
		mDescription.alpha=0;
		panel.GetComponent<UIPanel>().alpha=0;
		iTween.ValueTo(gameObject, iTween.Hash("from",0, "to",1.0f, "time",2.0f,"ignoretimescale",true, "onUpdate","updateAlphaCenteredObject"));

		mBackground.spriteName = CIUtilities.Instance().getBackgroundSpriteForSeason();
        m_isVisible = true;
        mBackground.gameObject.SetActive(true);

        mBoosterContent.SetActive(true);
        mBoosterContent.GetComponent<UIWidget>().alpha = 1;
        lockedPowerup = 2;
        // Unlike postAnimateShowLocation, no completion callback is passed, so Reposition and
        // BringToCenter are not triggered from this path.
        CIGameManager.Instance().animateDialog(mBoosterContent, iTween.Hash("x", 0.3, "time", 0.8, "ignoretimescale",true));
    }
    /// <summary>
    /// Creates an unparented cell for one product id and stores it in mBoosters; sort parents it to
    /// the grid later.
    /// </summary>
    void setGridChild(string pack_id)
    {
        PowerupManager manager = PowerupManager.SharedInstance();
        int id = manager.GetPowerupWithProductId(pack_id);
        int completedLevel = CIGameManager.Instance().getNumberOfLevelsCompleted();
        string powerup_name = manager.GetPowerupValue(id, PowerupParam.kPowerupParamName) as string;
        string sprite_name = manager.GetPowerupValue(id, PowerupParam.kPowerupParamImage) as string;
        string unlocked_sprite = sprite_name;
        int unlockLevel = manager.GetUnlockLevelForPowerup(id);
        // Non-save-me power-ups whose unlock level is 1021 get no cell at all.
        if ((manager.GetPowerupType(id) != PowerupType.kPowerupTypeSaveMe && unlockLevel == 1021))
        {
            return;
        }

        if( !pack_id.Equals("refill_ps5") && !pack_id.Equals("newlife_pl3") && !pack_id.Equals("resettimedtiles_pl2"))
        {
            GameObject grid_booster_child = Instantiate(Resources.Load("Prefabs/booster_tutorial_cell", typeof(GameObject))) as GameObject;
            // The "_normal" sprite is used when the power-up is unlocked, is a save-me, or unlocks
            // at or below the completed level count; otherwise the "_press" variant is used.
            if (manager.isPowerupUnlocked(id) || manager.GetPowerupType(id) == PowerupType.kPowerupTypeSaveMe
                || PowerupManager.SharedInstance().GetUnlockLevelForPowerup(Mathf.Abs(id)) <= completedLevel)
            {
                unlocked_sprite += "_normal";
            }
            else
            {
                unlocked_sprite += "_press";
            }
            grid_booster_child.transform.GetChild(0).GetComponent<UISprite>().spriteName = unlocked_sprite;
            grid_booster_child.transform.GetChild(1).GetComponent<UILabel>().text = powerup_name;
            grid_booster_child.transform.localPosition = Vector3.zero;
            grid_booster_child.transform.localScale = Vector3.one;
            // The cell name must stay the product id: refreshAllBooster, setDescription and sort
            // all look the power-up up by this name.
            grid_booster_child.name = pack_id;
            mBoosters[count++]= grid_booster_child;
        }
        
    }

	/// <summary>
	/// Recomputes only the icon sprite of every existing cell, using the same unlock rule as
	/// setGridChild, so progress made since the cells were built is shown; labels are left as they
	/// are.
	/// </summary>
	void refreshAllBooster()
    {
        PowerupManager manager = PowerupManager.SharedInstance();
        for (int i = 0; i < mBoosterGrid.transform.childCount; i++)
        {
            int powerup_id = manager.GetPowerupWithProductId(mBoosterGrid.transform.GetChild(i).gameObject.name);
            int completedLevel = CIGameManager.Instance().getNumberOfLevelsCompleted();
            string powerup_name = manager.GetPowerupValue(powerup_id, PowerupParam.kPowerupParamName) as string;
            string sprite_name = manager.GetPowerupValue(powerup_id, PowerupParam.kPowerupParamImage) as string;
            string unlocked_sprite = sprite_name;

            if (manager.isPowerupUnlocked(powerup_id) || manager.GetPowerupType(powerup_id) == PowerupType.kPowerupTypeSaveMe
               || PowerupManager.SharedInstance().GetUnlockLevelForPowerup(Mathf.Abs(powerup_id)) <= completedLevel)
            {
                unlocked_sprite += "_normal";
            }
            else
            {
                unlocked_sprite += "_press";
            }
            mBoosterGrid.transform.GetChild(i).GetChild(0).GetComponent<UISprite>().spriteName = unlocked_sprite;
        }
    }
	/// <summary>
	/// Called when centring finishes. Both labels are hidden first, then fade in again through
	/// showDescription.
	/// </summary>
	public void setDescription()
	{
		mPageIndex.alpha=0;
		mDescription.alpha = 0;
        PowerupManager manager = PowerupManager.SharedInstance();
        GameObject obj = mBoosterGrid.GetComponent<BoosterCenterOn>().centeredObject;
        int mPowerupId = manager.GetPowerupWithProductId(obj.name);

        string finalText = string.Empty;
        // Save-mes and unlocked power-ups show their localized "<name>_description"; a locked
        // booster shows the lock message formatted with one less than its unlock level, for
        // example 11 gives "10".
        if (!manager.isPowerupUnlocked(mPowerupId))
        {
            if (manager.GetPowerupType(mPowerupId) == PowerupType.kPowerupTypeSaveMe)
            {
                finalText = CILocalizationManager.Instance().Get(obj.name + "_description");
            }
            else
            {
                int level = (manager.GetUnlockLevelForPowerup(mPowerupId) - 1);
                finalText = CILocalizationManager.Instance().Get("boosterlockmessage");
                finalText = string.Format(finalText, level.ToString());
            }
        }
        else
            finalText = CILocalizationManager.Instance().Get(obj.name + "_description");
        mDescription.text = finalText;
        
		int centerPosition = (int)obj.transform.localPosition.x;
		// Derives the page from the cell's x offset, for example x = 460 with a cell width of 230
		// gives 2 + 1 = 3.
		int mIndex = (int)(centerPosition/mBoosterGrid.cellWidth+1);
		mPageIndex.text=mIndex+"/"+mBoosterGrid.gameObject.transform.childCount;
		// Starts the fade-in through Invoke instead of a direct call.
		Invoke("showDescription",0);
	}
	void showDescription()
	{
		// Fades the description in over 0.5 seconds of real time; on completion the description
		// object is activated 1.2 seconds later.
		iTween.ValueTo(gameObject, iTween.Hash("from",0, "to",1.0f, "time",0.5f, "ignoretimescale",true, "onUpdate","updateAlpha",
			"oncomplete","onCompleteupdateAlpha","oncompletetarget",gameObject));
	}
	void onCompleteupdateAlpha()
	{
		Invoke("enableDescription",1.2f);
	}

	void enableDescription()
	{
		mDescription.gameObject.SetActive(true);
	}

	void hidePageIndex(float inValue)
	{
		mPageIndex.alpha = inValue;
	}

	/// <summary>
	/// Centres the scroll view on the cell whose label matches lockedPowerup's display name; if
	/// several labels match, the last one wins.
	/// </summary>
	void BringToCenter()
	{
		PowerupManager manager = PowerupManager.SharedInstance();
		for (int i = 0; i < mBoosterGrid.gameObject.transform.childCount; i++)
        {
			BoosterCenterOn bounce_scale = NGUITools.FindInParents<BoosterCenterOn>(mBoosterGrid.gameObject.transform.GetChild(i));
			string name = mBoosterGrid.gameObject.transform.GetChild(i).transform.GetChild(1).GetComponent<UILabel>().text;
			string powerup = manager.GetPowerupValue(lockedPowerup,PowerupParam.kPowerupParamName) as string;
			if(name.Equals(powerup))
			{
				mIndex=i;
				bounce_scale.CenterOn(mBoosterGrid.gameObject.transform.GetChild(i).transform);
			}
               
            

        }
	}
	void updateAlphaCenteredObject(float inValue)
	{
		panel.GetComponent<UIPanel>().alpha = inValue;
	}

	void updateAlpha(float inValue)
	{
		mDescription.alpha = inValue;
	}

	/// <summary>
	/// Insertion-sorts the filled slots by ascending unlock level, swapping only when the left one
	/// is strictly greater, so ties keep creation order; cells are then parented in that order.
	/// </summary>
	void sort()
    {    
        PowerupManager manager = PowerupManager.SharedInstance();
        for (int i = 1 ; i < count ; i++)
        {
            for (int j = i ;j > 0;j--)
            {
                int jValue = manager.GetUnlockLevelForPowerup(manager.GetPowerupWithProductId(mBoosters[j-1].name));
                int iValue = manager.GetUnlockLevelForPowerup(manager.GetPowerupWithProductId(mBoosters[j].name));
        if (jValue > iValue)
                {
                    GameObject temp = mBoosters[j];
                    mBoosters[j] = mBoosters[j-1];
                    mBoosters[j-1] = temp;
                }
            }
        }
        for (int i = 0 ;i < count ;i++)
        {
            // Parenting in sorted order sets the cells' sibling order under the grid.
            mBoosters[i].transform.parent = mBoosterGrid.transform;
        }
    }

	void Reposition()
	{
		// Enables the grid, then waits 0.1 seconds before centring.
		mBoosterGrid.enabled= true;
		Invoke("BringToCenter",0.1f);
	}

}
