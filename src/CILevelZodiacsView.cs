/*
 * Builds a horizontally scrolling, snap-to-center picker of zodiac signs from the engine's zodiac
 * config, shows each sign as locked or unlocked, and lets the player pick one to open its level
 * map. Awake creates one cell per config entry, and OnEnable re-reads the config, refreshes the
 * lock icons and centers the saved sign. Drag callbacks update a page counter and snap to the
 * nearest cell. The center callback swaps the background atlas with a fade and shows a lock
 * description. Picking a centered, unlocked sign saves its name, swaps the map background and
 * closes the view with an animation whose completion callback brings back the level map.
 */
using UnityEngine;
using Zalretra.LocalizationManager;
using Zalretra.GameManager;
using Zalretra.GameEngine;
using Zalretra.GamePlayer;
using System;
using System.Collections.Generic;

public class CILevelZodiacsView : MonoBehaviour {

	public GameObject mZodiacGrid;
	public GameObject mZodiacSignPrefab;
	private List<object> mZodiacConfigList = null;
	public GameObject mLevelMap;
	public GameObject mPageIndex;
	public GameObject mPanel;
	public GameObject mDescriptionLabel;
	private bool isIPhone = false;
	public GameObject mBackgroundObject;
	/// <summary>
	/// Index of the grid child nearest the panel center. setIndex writes it during drags and
	/// centerOnNearestObject reads it when a drag ends; it starts at the fifth child.
	/// </summary>
	private int mCenteredObjIndex = 4;


	/// <summary>
	/// Cells are built only here, while OnEnable only refreshes them, so grid child order matches
	/// config order from this point on.
	/// </summary>
	void Awake(){
		mZodiacConfigList = CIGameEngine.Instance().mZodiacConfig;
		setGridCellWidth();
		initAllGridCell();
	}

	void OnEnable () {
		mZodiacGrid.GetComponent<UICenterOnChild>().onFinished = this.backgroundChanged;
		// Removing the handler before adding it keeps it registered once, even when the view is
		// enabled many times.
		mPanel.GetComponent<UIScrollView>().onDragFinished -=  this.centerOnNearestObject;
		mPanel.GetComponent<UIScrollView>().onDragFinished +=  this.centerOnNearestObject;

		mZodiacConfigList = CIGameEngine.Instance().mZodiacConfig;
		mZodiacGrid.GetComponent<UIWrapContent>().enabled = false;
		refreshGridCell();
		mPanel.GetComponent<UIScrollView>().onDragging -= this.setIndex;
		mPanel.GetComponent<UIScrollView>().onDragging += this.setIndex;
	}
	
	void centerOnNearestObject(){
		// Snaps to the cell that setIndex last recorded rather than computing a new one.
		Transform trans = mZodiacGrid.transform.GetChild(mCenteredObjIndex).transform;
		mZodiacGrid.GetComponent<UICenterOnChild>().CenterOn(trans);
	}

	/// <summary>
	/// Runs on drag updates but acts only while the scroll view reports dragging. It hides the
	/// description and shows a 1-based counter, e.g. index 3 with 12 children reads "4/12".
	/// </summary>
	void setIndex(){
		if(mPanel.GetComponent<UIScrollView>().isDragging){
			mDescriptionLabel.SetActive(false);
			mPageIndex.GetComponent<UILabel>().alpha = 1f;
			mCenteredObjIndex = indexOfCenteredObject();
			int j = mCenteredObjIndex +1;
			mPageIndex.GetComponent<UILabel>().text = j.ToString()+"/"+mZodiacGrid.gameObject.transform.childCount.ToString();
		}
	}

	/// <summary>
	/// Invoked 0.2 s after backgroundChanged. An unlocked cell is recognized by "unlocked" in its
	/// sprite name, as set by refreshGridCell, and then the label is hidden. For a locked sign the
	/// localized locked text gets the sign's "from" level as its first format argument. The page
	/// counter is hidden in both cases.
	/// </summary>
	void setDescription(){
		string texttoSet =CILocalizationManager.Instance().Get("default_zodiac_desc");
		GameObject trans = mZodiacGrid.GetComponent<UICenterOnChild>().centeredObject;
		mDescriptionLabel.SetActive(true);
		string spriteName = trans.transform.GetChild(0).GetComponent<UISprite>().spriteName;
		Dictionary<string,object> tempDictionary =  getZodiacInfo(trans.name);
		if(spriteName.Contains("unlocked")){
			mDescriptionLabel.SetActive(false);
		}else{
			int leveltoUnlock = Convert.ToInt32(tempDictionary["from"]);
			texttoSet = CILocalizationManager.Instance().Get("zodiac_locked_description");
			texttoSet = string.Format(texttoSet,leveltoUnlock);
		}
		mDescriptionLabel.GetComponent<UILabel>().text = texttoSet;
		mPageIndex.GetComponent<UILabel>().alpha = 0f;
	}


	/// <summary>
	/// Takes the panel center from world corners 0 and 2 and shifts it against the current
	/// momentum, scaled by momentumAmount times 0.1, so the pick leads in the drag direction. It
	/// then returns the index of the child with the smallest squared distance to that point.
	/// Returns -1 with no panel and 0 with no children.
	/// </summary>
	public int indexOfCenteredObject() {
		UIScrollView mObject = mPanel.GetComponent<UIScrollView>();
		if (mObject.panel == null) return -1;
		Vector3[] corners = mObject.panel.worldCorners;
		Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
		Vector3 pickingPosition = panelCenter - mObject.currentMomentum * (mObject.momentumAmount * 0.1f);
		// Side effect: calling this stops the scroll view from coasting.
		mObject.currentMomentum = Vector3.zero;
		float min = float.MaxValue;
		Transform mTrans = mZodiacGrid.transform;
		int mIndex = 0;
		for (int i = 0, imax = mTrans.childCount; i < imax; ++i) {
			Transform t = mTrans.GetChild(i);
			float sqrDist = Vector3.SqrMagnitude(t.position - pickingPosition);
			if (sqrDist < min) {
				min = sqrDist;
				mIndex = i;
			}
		}
		DebugUtility.Log("Centered object index "+mIndex);
		return mIndex;
	}

	/// <summary>
	/// For each config entry, instantiates the prefab under the grid and names it after the entry's
	/// "name", which getZodiacInfo and centerTheCurrentZodiac later match on. Child 1 gets the
	/// name, child 2 gets the localized subheader, and child 0's button is wired to
	/// selectTheZodiac, so the prefab must keep that child order.
	/// </summary>
	void initAllGridCell(){
		int itemCounter = 0;
		int gameLevel;
		
		if( CIGamePlayer.Instance().mCurrentLevel > 0 ){
			gameLevel = CIGamePlayer.Instance().mCurrentLevel;
		} else {
			gameLevel = CIGameManager.Instance().getNumberOfLevelsCompleted();
		}
		
		
		if(mZodiacConfigList.Count != 0){
			foreach (object obj in mZodiacConfigList) {
				GameObject child = NGUITools.AddChild(mZodiacGrid, mZodiacSignPrefab);
				Dictionary<string,object> zodiact = mZodiacConfigList[itemCounter] as Dictionary<string,object>;
				int from = Convert.ToInt32(zodiact["from"]);
				child.name = zodiact["name"].ToString();
				child.transform.GetChild(1).GetComponent<UILabel>().text = zodiact["name"].ToString();
				// The catch covers an entry with no "subheader" key or a null value, falling back
				// to the localized "None".
				try{
					child.transform.GetChild(2).GetComponent<UILabel>().text = CILocalizationManager.Instance().Get(zodiact["subheader"].ToString());
				}catch{
					child.transform.GetChild(2).GetComponent<UILabel>().text = CILocalizationManager.Instance().Get("None");
					
				}
				UIButton tempButtonComp = child.transform.GetChild(0).GetComponent<UIButton>();
				EventDelegate.Add(tempButtonComp.onClick,selectTheZodiac);
				child.SetActive(true);
				itemCounter += 1;
			}
			
		}
		// Lays out the cells once all of them exist.
		mZodiacGrid.GetComponent<UIGrid>().Reposition();
	}

	/// <summary>
	/// Completed levels are clamped to at least 1. A sign shows unlocked when that count is at
	/// least from-1, the paywall does not lock from, and from differs from the last entry's from.
	/// With 9 completed levels, from 10 is unlocked (9 &gt;= 9) and from 11 is locked, and the last
	/// entry always shows locked. Ends by centering the saved sign.
	/// </summary>
	void refreshGridCell(){
		int gameLevel = CIGameManager.Instance().getNumberOfLevelsCompleted();
		gameLevel = gameLevel > 0? gameLevel:1;
		Dictionary<string,object> lastZodiac = CIGameEngine.Instance().mZodiacConfig[CIGameEngine.Instance().mZodiacConfig.Count-1] as Dictionary<string,object>;
		int lastFromLevel = Convert.ToInt32(lastZodiac["from"]);
		Dictionary<string,object> tempDict;

		for(int i = 0;i < mZodiacGrid.transform.childCount ;i++){
			GameObject childObj = mZodiacGrid.transform.GetChild(i).gameObject;
			// Relies on grid child i matching config entry i, as created in Awake.
			tempDict = mZodiacConfigList[i] as Dictionary<string,object>;
			int from = Convert.ToInt32(tempDict["from"]);
			bool isLocked = PaywallManager.SharedInstance().isLevelLocked(from);
			if(gameLevel >= from-1 && !isLocked && from != lastFromLevel){
				childObj.transform.GetChild(0).GetComponent<UISprite>().spriteName = childObj.name.ToLower() + "_unlocked_icon";
				childObj.transform.GetChild(0).GetComponent<UIButton>().normalSprite = childObj.name.ToLower() + "_unlocked_icon";
			}else{
				childObj.transform.GetChild(0).GetComponent<UISprite>().spriteName = childObj.name.ToLower() + "_locked_icon";
				childObj.transform.GetChild(0).GetComponent<UIButton>().normalSprite = childObj.name.ToLower() + "_locked_icon";
				
			}
		}
		centerTheCurrentZodiac();
	}

	/// <summary>
	/// An empty name means the name saved under "currentZodiacName" is used, defaulting to Aries.
	/// showLevelZodiacView passes an empty string here through iTween when it is given no name.
	/// Centers only if the matching cell is not already centered, and hides the page counter.
	/// </summary>
	void centerTheCurrentZodiac(string zodiacName = ""){
		string currentZodSign = "Aries";
		if(zodiacName == string.Empty){
			currentZodSign = PlayerPrefs.GetString("currentZodiacName","Aries");
		}else{
			currentZodSign = zodiacName.ToString();
		}

		List<Transform> tempList = mZodiacGrid.GetComponent<UIGrid>().GetChildList();
		foreach (Transform child in tempList) {
				if(child.gameObject.name.Equals(currentZodSign) && 
				   mZodiacGrid.GetComponent<UICenterOnChild>().centeredObject != child.gameObject){
					mZodiacGrid.GetComponent<UICenterOnChild>().CenterOn(child);
					mPageIndex.GetComponent<UILabel>().alpha = 0f;	
				}
		}
	}

	/// <summary>
	/// Ignored while the player is animating. A click on a cell that is not centered only centers
	/// it; a click on the centered cell selects it. Selection needs the paywall not to lock from,
	/// and completed levels (clamped to 1) of at least from-1 or the sign Aries. It then sets the
	/// animating flag, saves the name, swaps the map background, sets the current level to from,
	/// logs the tap and closes the view.
	/// </summary>
	public void selectTheZodiac(){

		if(CIGamePlayer.Instance().isAnimating()){
			return;
		}
		CIMainController.Instance().playClickSound();
		// The button is child 0 of the cell, so its parent's name is the sign name.
		string buttonZodiacName = UIButton.current.transform.parent.gameObject.name;
		string lockedZodiacName = mZodiacGrid.GetComponent<UICenterOnChild>().centeredObject.name;
		if(lockedZodiacName == buttonZodiacName){
			Dictionary<string,object> currentClickedZoodicSign = getZodiacInfo(buttonZodiacName);
			
			if(currentClickedZoodicSign != null){
				int from = Convert.ToInt32(currentClickedZoodicSign["from"]);
				int gameLevel = CIGameManager.Instance().getNumberOfLevelsCompleted();
				gameLevel = gameLevel > 0? gameLevel:1;
				bool isLocked = PaywallManager.SharedInstance().isLevelLocked(from);

				if(!isLocked){
					if (gameLevel >= from-1 || buttonZodiacName.Equals("Aries")) {
						CIGamePlayer.Instance().setAnimating(true);
						PlayerPrefs.SetString("currentZodiacName",buttonZodiacName);
						updateLevelMap(buttonZodiacName);
						CIGamePlayer.Instance().mCurrentLevel = Convert.ToInt32(currentClickedZoodicSign["from"]);

						LogZodiacButtonTapsEvent(buttonZodiacName);
						setLevelZodiacView(false);
					}
				}
			}
		}else{
			mZodiacGrid.GetComponent<UICenterOnChild>().CenterOn(UIButton.current.transform.parent.gameObject.transform);
		}
	}
	
	/// <summary>
	/// Loads the prefab at "Atlases/ZodiacAtlases/&lt;name&gt;/background_atlas&lt;name&gt;". If
	/// that returns null, calling GetComponent on it throws, and the catch falls back to the Taurus
	/// atlas.
	/// </summary>
	void updateLevelMap(string clickedZodiacName){
		try{
			mLevelMap.GetComponent<CILevelMapController>().BakgroundReferenceAtlas.replacement = (Resources.Load("Atlases/ZodiacAtlases/"+clickedZodiacName+"/background_atlas"+clickedZodiacName, typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
		}catch {
			mLevelMap.GetComponent<CILevelMapController>().BakgroundReferenceAtlas.replacement = (Resources.Load("Atlases/ZodiacAtlases/"+"Taurus"+"/background_atlas"+"Taurus", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
		}
	}

	/// <summary>
	/// The close animation ends in postCloseFunc. setLevelZodiacView below plays no click sound and
	/// ends in postSetZodiac instead.
	/// </summary>
	public void closeLevelZodiacView(bool openStatus = false){
		CIMainController.Instance().playClickSound();
		CIGameManager.Instance().animateCloseDialog (this.gameObject, iTween.Hash ("oncomplete", "postCloseFunc", "oncompletetarget", this.gameObject));
	}

	public void setLevelZodiacView(bool openStatus = false){
		CIGameManager.Instance().animateCloseDialog (this.gameObject, iTween.Hash ("oncomplete", "postSetZodiac", "oncompletetarget", this.gameObject));
	}
	
	/// <summary>
	/// UICenterOnChild calls this when centering finishes. When not dragging, it loads
	/// "background_&lt;atlas_name&gt;" from the centered sign's folder. If that atlas exists and
	/// differs from the current one, it fades the tint from 255 to 180 over 0.2 s after a 0.1 s
	/// delay, and onUpdateComplete then swaps the atlas. The description update is scheduled either
	/// way.
	/// </summary>
	public void backgroundChanged(){
		string zodiacName = mZodiacGrid.GetComponent<UICenterOnChild>().centeredObject.name;
		Dictionary<string,object> zodDicry = getZodiacInfo(zodiacName);
		string zodiacOriginalName =  zodDicry["name"].ToString();
		string atlasName = zodDicry["atlas_name"].ToString(); 
		if(!mPanel.GetComponent<UIScrollView>().isDragging){
			UIAtlas newBackgrounAtlas = null;
			try{
				newBackgrounAtlas = (Resources.Load("Atlases/ZodiacAtlases/"+zodiacOriginalName+"/background_"+atlasName, typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
			}catch {
				//atlas not exists
				newBackgrounAtlas= null;
			}
			if((newBackgrounAtlas != null) && (!newBackgrounAtlas.Equals(mBackgroundObject.GetComponent<UISprite>().atlas) )){
				iTween.ValueTo(this.gameObject,iTween.Hash(
					"from", 255,
					"to", 180,
					"delay", 0.1f, 
					"time",0.2, 
					"onUpdate","updateBackground",
					"oncomplete","onUpdateComplete",
					"oncompletetarget",this.gameObject,
					"easetype", iTween.EaseType.linear,
					"oncompleteparams", newBackgrounAtlas));
			}
		}
		base.Invoke("setDescription",0.2f);
	}

	/// <summary>
	/// Swaps the atlas at brightness 125, darker than the fade-out's end of 180, then fades back to
	/// 255 over 0.6 s and clears the player's animating flag.
	/// </summary>
	void onUpdateComplete(object newAtlas){
		mBackgroundObject.GetComponent<UISprite>().atlas = (UIAtlas)newAtlas;
		updateBackground(125);		
		iTween.ValueTo(this.gameObject,iTween.Hash(
			"from", 125,
			"to", 255,
			"time", 0.6, 
			"onUpdate","updateBackground",
			"easetype", iTween.EaseType.linear));
		CIGamePlayer.Instance().setAnimating(false);
	}
	
	/// <summary>
	/// Maps a 0–255 value to an opaque grey tint; e.g. 180 gives about 0.706 per channel.
	/// </summary>
	void updateBackground(float inValue){
		UISprite bgSprite = mBackgroundObject.GetComponent<UISprite>();
		bgSprite.color	= new Color(inValue/255,inValue/255,inValue/255,1);
	}

	/// <summary>
	/// Hides the view, clears the animation flags and chooses the current level from the map's
	/// current sign range [from, to). A completed count from from-1 to to-2 becomes the current
	/// level; e.g. with from 10 and to 20, counts 9 through 18 are accepted. Otherwise the current
	/// level is reset to from only if it lies outside [from, to).
	/// </summary>
	void postCloseFunc () {
		this.gameObject.SetActive(false);
		CIGamePlayer.Instance().setAnimating(false);
		CIGamePlayer.Instance().mShowNextLevelAnim = LevelMapState.eNone;
		int gameLevel = CIGameManager.Instance().getNumberOfLevelsCompleted();
		CILevelMapController temp_map_script = mLevelMap.GetComponent<CILevelMapController>();
			
		int from = Convert.ToInt32(temp_map_script.mCurrentZodiacSignInfo["from"]);
		int to = Convert.ToInt32(temp_map_script.mCurrentZodiacSignInfo["to"]);
			
		bool validLevel = gameLevel >= from-1 && gameLevel < to-1;
		if(validLevel){
			CIGamePlayer.Instance().mCurrentLevel = gameLevel;
		}else if(CIGamePlayer.Instance().mCurrentLevel < from || CIGamePlayer.Instance().mCurrentLevel >= to){
				//set level to first of the zodiac sign
			CIGamePlayer.Instance().mCurrentLevel = from;
		}

		mLevelMap.SetActive(true);
	}
	
	void delayedShowLevelMap(){
		mLevelMap.GetComponent<CILevelMapController>().showLevelMap(false, false, true);	
	}
	
	void delayedAnimateShowLevelMap(){
		mLevelMap.GetComponent<CILevelMapController>().showLevelMap(false, true, false);	
	}
	
	/// <summary>
	/// Sets the map's alpha to 0 before activating it, so that 0.05 s later
	/// delayedAnimateShowLevelMap can animate it in.
	/// </summary>
	void postSetZodiac () {
		this.gameObject.SetActive(false);
		int gameLevel = CIGameManager.Instance().getNumberOfLevelsCompleted();
		CIGamePlayer.Instance().setAnimating(false);
		CIGamePlayer.Instance().mShowNextLevelAnim = LevelMapState.eNone;
		mLevelMap.GetComponent<CILevelMapController>().mZodiacLevelMap.alpha = 0;
		mLevelMap.GetComponent<CILevelMapController>().gameObject.SetActive(true);
		base.Invoke("delayedAnimateShowLevelMap",0.05f);
	}
	
	/// <summary>
	/// Re-reads the config from the engine on each call, searches it linearly by "name" and returns
	/// the first match, or null when nothing matches.
	/// </summary>
	Dictionary<string,object> getZodiacInfo(string zodiacSignName) {
		Dictionary<string,object> zodiact = null;
		mZodiacConfigList = CIGameEngine.Instance().mZodiacConfig;
		for(int i = 0;i < mZodiacConfigList.Count;i++){
			Dictionary<string,object> zodiacElem = mZodiacConfigList[i] as Dictionary<string,object>;
			string strName = zodiacElem["name"].ToString();
			if(strName.Equals( zodiacSignName))	{
				zodiact = zodiacElem;
				break;
			}
		}
		return zodiact;
	}

	/// <summary>
	/// The aspect ratio is shorter side over longer side. Below 0.70 the cell width is 180,
	/// otherwise 230. For example 1080x1920 gives 0.5625 and 180, while 768x1024 gives 0.75 and
	/// 230.
	/// </summary>
	void setGridCellWidth(){
		int minScreenDimension = (Screen.width>Screen.height) ? Screen.height : Screen.width;
		int maxScreenDimension = (Screen.width>Screen.height) ? Screen.width : Screen.height;
		float aspectRatio = (float)minScreenDimension/(float)maxScreenDimension;
		if(aspectRatio < 0.60)
		{
			mZodiacGrid.GetComponent<UIGrid>().cellWidth = 180;
			isIPhone = true;
		}else if(aspectRatio < 0.70){
			mZodiacGrid.GetComponent<UIGrid>().cellWidth = 180;
			isIPhone = true;
		}else{
			//768x1024 aspect ratio 0.75 
			mZodiacGrid.GetComponent<UIGrid>().cellWidth = 230;
			isIPhone = false;
		}
	}
	
	/// <summary>
	/// Clears the shared Flurry parameter dictionary before adding its one entry, so earlier
	/// events' parameters are not resent. The value pads the level to three digits, e.g. 7 becomes
	/// "Level007".
	/// </summary>
	void LogLevelMapButtonTapsEvent()
	{
		FlurryInterface flurry = FlurryInterface.SharedInstance();
		Dictionary<string,string> FlurryDict = flurry.FlurryDict;
		
		FlurryDict.Clear();
		string key = @"Taps";
		string value = "Level" + CIGamePlayer.Instance().mCurrentLevel.ToString("000");
		FlurryDict.Add(key, value);
		flurry.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kLevelMapTaps, false);
	}
	
	/// <summary>
	/// Same pattern, keyed by the sign name. selectTheZodiac sets the current level to the sign's
	/// from before calling this.
	/// </summary>
	void LogZodiacButtonTapsEvent(string name)
	{
		FlurryInterface flurry = FlurryInterface.SharedInstance();
		Dictionary<string,string> FlurryDict = flurry.FlurryDict;
		
		FlurryDict.Clear();
		string key = name;
		string value = "Level" + CIGamePlayer.Instance().mCurrentLevel.ToString("000");
		FlurryDict.Add(name, value);
		flurry.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kZodiacButtonTaps, false);
	}

	/// <summary>
	/// Hides the level map and shows this view with an animation that ends in
	/// centerTheCurrentZodiac. A null name becomes an empty string so that the saved sign is used.
	/// </summary>
	public void showLevelZodiacView(string zodiacName = null){
		LogLevelMapButtonTapsEvent();
		mLevelMap.SetActive (false);
		this.gameObject.SetActive(true);
		if(zodiacName == null){
			zodiacName = string.Empty;
		}
		CIGameManager.Instance().animateDialog (this.gameObject, iTween.Hash ("x", 0.6, "time", 0.8, "oncomplete", "centerTheCurrentZodiac", "oncompletetarget",this.gameObject, "oncompleteparams",zodiacName));
	}



}
