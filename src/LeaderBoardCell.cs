/*
 * Drives one leaderboard row: it shows a name, rank, picture, formatted score and up to three
 * stars, and can play an animation chain built from iTween callbacks named by string.
 * animateProfilePic starts the chain: the score counts up by the bonus, the filled outline sweeps
 * in, the stars pop one by one, then animationCompleted shows the high-score badge or the crown
 * and flips the picture to the rank face and back before the stored callback runs. Each step
 * starts the next through an oncomplete method name on this GameObject, so those methods must keep
 * their names. Shared flags keep button-triggered flips from overlapping a running sequence, and
 * animationAbruptlyCompleted stops every tween and forces the end state.
 */
using System.Collections;

using UnityEngine;

using Zalretra;
using Zalretra.Utilities;
using Zalretra.LocalizationManager;
using Zalretra.GamePlayer;
using Zalretra.GameManager;

/// <summary>
/// Parameterless callback run when a cell's animation sequence ends, either at the end of the flip
/// or when the sequence is cut short.
/// </summary>
public delegate void LeaderboardDelegate();

public class LeaderboardCell : MonoBehaviour
{
	/// <summary>
	/// Seconds for the outline sweep (and the star fill in animateStars); the next field is the
	/// seconds for the score count-up.
	/// </summary>
	private float mOutlineFillTime = 1.0f;
	private float mScoreIncrementTime = 1.0f;
	
	public UILabel m_name;
	public UILabel m_score;
	public UILabel m_rank;
	
	public UITexture m_picture;
	
	public GameObject mStar1;
	public GameObject mStar2;
	public GameObject mStar3;
	
	public GameObject mFilledOutLineObject;
	public GameObject mHighScoreBadge;
	
	public GameObject mEmptyOutLineObject;

	public Font mThinFont;
	public Font mNormalFont;
	
	public GameObject mRankHolder;
	
	/// <summary>
	/// Scale restored on children 0 and 2 by animationAbruptlyCompleted; animateProfilePic
	/// overwrites it with child 0's scale, so 1.8 is used only if the sequence is cut short before
	/// any start.
	/// </summary>
	private Vector3 mPreviousScale = new Vector3(1.8f,1.8f,1.8f);
	
	/// <summary>
	/// Called once at the end of a full sequence, or by animationAbruptlyCompleted, or straight
	/// away when flipProfilePic's level gate blocks the flip.
	/// </summary>
	public LeaderboardDelegate mCallBack;
	
	/// <summary>
	/// Amount the displayed score counts up by; mScore is the total including that bonus and
	/// decides the star count.
	/// </summary>
	private int mBonusScore;
	private int mScore;
	
	public AudioClip mBonusSFX;
	public AudioClip mBadgeSFX;
	public AudioClip mStar1SFX;
	public AudioClip mStar2SFX;
	public AudioClip mStar3SFX;
	public AudioClip mRingSFX;
	
	/// <summary>
	/// Make sure each star's sound plays only once per run of updateFillAmount; animateProfilePic
	/// clears them.
	/// </summary>
	private bool mStar1Filled = false;
	private bool mStar2Filled = false;
	private bool mStar3Filled = false;
	
	/// <summary>
	/// isAnimating blocks onButtonPressed; flipValue is true while the picture face is showing, so
	/// the next flip rotates the picture; flipAnimationRunning stops a second rotation from
	/// starting mid-flip.
	/// </summary>
	private bool isAnimating = false;
	private bool flipValue = true;
	private bool flipAnimationRunning = false;
	
	public UILabel mRanktext;

	public GameObject mCrown;
	/// <summary>
	/// Set when a crown should appear after the score sequence; it routes the badge and completion
	/// steps through animateCrown.
	/// </summary>
	private bool isCrownExist = false;

	public GameObject mDownArrow;

	/// <summary>
	/// Shows or hides the crown at once; the flag is kept only when a crown object is assigned.
	/// </summary>
	public void SetCrown(bool value)
	{
		if(mCrown != null)
		{
			isCrownExist = value;
			mCrown.SetActive(value);
		}
	}

	public void SetName(string name)
	{
		m_name.text = name;
	}
	public void setDownArrowVisiblity(bool value)
	{
		if(mDownArrow != null)
		{
			mDownArrow.SetActive(value);
		}
	}
	/// <summary>
	/// Hides the crown now but records whether animateCrown should drop it in later in the
	/// sequence.
	/// </summary>
	public void SetCrownAndAnimate(bool value)
	{
		mCrown.SetActive(false);
		isCrownExist = value;
	}
	 
	/// <summary>
	/// Drops the crown in from 50 units above its resting local position with a spring ease, then
	/// starts a two-round flip after 0.8 s that ends with the callback.
	/// </summary>
	private void animateCrown () {
		CIUtilities.PlaySound(mBadgeSFX);
		mCrown.SetActive(true);
		Hashtable inHash= new Hashtable();
		Hashtable outHash = new Hashtable();
		outHash["rounds"]=2;
		outHash["delay"]= 0.8f;
		outHash["AnimationCompleted"]=true;
		Vector3 temp = mCrown.transform.localPosition;
		temp.y += 50;
		inHash["time"]=0.3f;
		inHash["position"]=temp;
		inHash["easetype"]=iTween.EaseType.spring;
		inHash["islocal"]=true;
		inHash["oncompletetarget"] = this.gameObject;
		inHash["oncomplete"] = "flipProfilePic";
		inHash["oncompleteparams"]= outHash;
		iTween.MoveFrom(mCrown,inHash);
	}
	
	public int GetScore()
	{
		return mScore;
	}
	/// <summary>
	/// Hides the badge each time the cell is enabled so it only appears through animateBadge, and
	/// fills the rank caption with localized text.
	/// </summary>
	public void OnEnable()
	{
		if(this.mHighScoreBadge != null)
		{
			mHighScoreBadge.SetActive(false);
		}
		if(mRanktext != null)
		{
			mRanktext.text = CILocalizationManager.Instance().Get("rank");
		}
	}

	/// <summary>
	/// Pops the badge down from 2.5x scale, then after 1.2 s wobbles it about z; with value true
	/// the wobble's completion continues the chain in shrinkTheBadge.
	/// </summary>
	private void animateBadge(bool value)
	{
		CIUtilities.PlaySound(mBadgeSFX);
		// The badge is toggled off and back on with scale reset to 1 so a repeat run starts from a
		// clean state.
		mHighScoreBadge.SetActive(false);
		mHighScoreBadge.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		mHighScoreBadge.SetActive(true);
		Hashtable scaleHash = (Hashtable)new Hashtable();
		scaleHash["x"] = 2.5f;
		scaleHash["y"] = 2.5f;
		scaleHash["time"] = 0.6f;
		scaleHash["easetype"] = iTween.EaseType.easeInOutExpo;
		
		iTween.ScaleFrom(mHighScoreBadge, scaleHash);

		Hashtable table = (Hashtable)new Hashtable();
		table["z"] = 10;
		table["time"] = 1.0f;
		table["delay"] = 1.2f;
		if(value)
		{
			table["oncomplete"] = "shrinkTheBadge";
			table["oncompletetarget"] = this.gameObject;
		}
		iTween.PunchRotation(mHighScoreBadge, table);
	}
	
	/// <summary>
	/// Grows the badge from zero scale back to full size over 0.6 s.
	/// </summary>
	private void enlargeTheBadge()
	{
		mHighScoreBadge.transform.localScale = new Vector3(0f, 0f, 0f);

		Hashtable scaleHash = (Hashtable)new Hashtable();
		
		scaleHash["x"] = 1.0f;
		scaleHash["y"] = 1.0f;
		scaleHash["time"] = 0.6f;
		scaleHash["easetype"] = iTween.EaseType.easeInOutExpo;
		
		iTween.ScaleTo(mHighScoreBadge, scaleHash);
	}

	/// <summary>
	/// Shrinks the badge to zero, then hands off to the crown drop if a crown is pending, otherwise
	/// straight to a two-round flip flagged to run the callback at the end.
	/// </summary>
	private void shrinkTheBadge()
	{
		Hashtable tempTable = new Hashtable();
		tempTable["rounds"] = 2;

		Hashtable scaleHash = (Hashtable)new Hashtable();
		scaleHash["x"] = 0.0f;
		scaleHash["y"] = 0.0f;
		scaleHash["time"] = 0.6f;
		scaleHash["easetype"] = iTween.EaseType.easeInOutExpo;
		if(isCrownExist)
		{
			scaleHash["oncomplete"] = "animateCrown";
			scaleHash["oncompletetarget"] = this.gameObject;
		}
		else
		{
			scaleHash["oncomplete"] = "flipProfilePic";
			scaleHash["oncompletetarget"] = this.gameObject;
			// No delay key is set here, so flipProfilePic falls back to a delay of 0.
			tempTable["AnimationCompleted"]=true;
			scaleHash["oncompleteparams"] = tempTable;
		}
		
		iTween.ScaleTo(mHighScoreBadge, scaleHash);
	}

	public void setStarsVisibility(bool value)
	{
		mStar1.SetActive(value);
		mStar2.SetActive(value);
		mStar3.SetActive(value);
	}

	public void SetOutLineVisibility(bool value)
	{
		mEmptyOutLineObject.SetActive(value);
	}
	
	/// <summary>
	/// Entry point of the post-level sequence; SetScore must already hold the total including the
	/// bonus, since the count-up starts from mScore minus score.
	/// </summary>
	public void animateProfilePic(int score, LeaderboardDelegate callback = null)
	{
		mCrown.SetActive(false);
		isAnimating = true;
		mStar1Filled = false;
		mStar2Filled = false;
		mStar3Filled = false;

		// Saved so animationAbruptlyCompleted can put the picture child's scale back if tweens are
		// stopped mid-way.
		mPreviousScale = gameObject.transform.GetChild(0).gameObject.transform.localScale;

		mBonusScore = score;

		// A null callback keeps whatever callback was stored before.
		if(callback != null)
		{
			mCallBack = callback;
		}

		// With no bonus the empty outline stays and animateOutLine skips the sweep straight to the
		// stars.
		if(score > 0)
		{
			mEmptyOutLineObject.SetActive(false);
			mFilledOutLineObject.SetActive(true);
		}
		else
		{
			mEmptyOutLineObject.SetActive(true);
			mFilledOutLineObject.SetActive(false);
		}

		if(mThinFont != null)
		{
			m_score.trueTypeFont = mThinFont;
		}
		zoomInObject();
	}
	
	private void zoomInObject()
	{
		DebugUtility.Log("SCORE IS" + mScore.ToString());
		DebugUtility.Log("Display score is" + m_score.text);

		animateScore();
	}
	
	/// <summary>
	/// Tweens 0 to 1 feeding scoreAnimation each frame; completion moves on to animateOutLine.
	/// </summary>
	private void animateScore()
	{
		if(mBonusScore > 0)
		{
			CIUtilities.PlaySound(mBonusSFX);
		}

		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", mScoreIncrementTime, "onUpdate", "scoreAnimation", "oncomplete", "animateOutLine", "oncompletetarget", this.gameObject));
	}
	
	private void zoomOutObject()
	{
		animationCompleted();
	}
	
	/// <summary>
	/// Reached after the last star pop (or at once with no stars); restores the resting outline and
	/// font, then branches: best score plays the badge chain, a pending crown plays the crown drop,
	/// otherwise a two-round flip with the callback at the end.
	/// </summary>
	private void animationCompleted()
	{
		mFilledOutLineObject.GetComponent<UISprite>().fillAmount = 0.0f;
		mFilledOutLineObject.SetActive(false);
		
		mEmptyOutLineObject.SetActive(true);

		if(mNormalFont != null)
		{
			m_score.trueTypeFont = mNormalFont;
		}

		if(CIGamePlayer.Instance().mBestScore)
		{
			animateBadge(true);
		}
		else if(isCrownExist)
		{
			animateCrown();
		}
		else
		{
			Hashtable tempTable = new Hashtable();
			tempTable["rounds"] = 2;
			tempTable["delay"] = 0.0f;
			tempTable["AnimationCompleted"]=true;
			flipProfilePic(tempTable);
		}
			
		// Re-applies the final star sprites so they match the score even though the pops only
		// touched the child sprites.
		SetStars(CIGamePlayer.Instance().getStarForScore(mScore));
	}

	/// <summary>
	/// Cuts the sequence short and jumps to its end state; the callback fires here, not at the end
	/// of a flip.
	/// </summary>
	public void animationAbruptlyCompleted()
	{
		// Stops tweens on this object and its children, so no further oncomplete step of the chain
		// fires after this.
		iTween.Stop(gameObject, true);
		if(mCallBack != null)
		{
			mCallBack();
		}
		if(isCrownExist)
		{
			mCrown.transform.localPosition = new Vector3(-10.0f, 40.0f, 0.0f);
			mCrown.SetActive(true);
		}

		if(mNormalFont != null)
		{
			m_score.trueTypeFont = mNormalFont;
		}

		mHighScoreBadge.SetActive(false);
		mFilledOutLineObject.GetComponent<UISprite>().fillAmount = 0.0f;
		mFilledOutLineObject.SetActive(false);
		
		mEmptyOutLineObject.SetActive(true);

		// Children 0 and 2 both get the scale saved from child 0 at the start of
		// animateProfilePic.
		gameObject.transform.GetChild(0).gameObject.transform.localScale = mPreviousScale;
		gameObject.transform.GetChild(2).gameObject.transform.localScale = mPreviousScale;
		gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		// Shows the player's total with no bonus subtracted, so the count-up is skipped.
		SetScore(CIGamePlayer.Instance().mTotalScore, 0);

		mStar1.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		mStar2.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		mStar3.transform.localScale = new Vector3(1.0f,1.0f,1.0f);

		mStar1.transform.GetChild(0).gameObject.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		mStar2.transform.GetChild(0).gameObject.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		mStar3.transform.GetChild(0).gameObject.transform.localScale = new Vector3(1.0f,1.0f,1.0f);

		flipAnimationRunning = false;
		isAnimating = false;
	}

	/// <summary>
	/// Sets both the base and the overlay child of each star to the empty sprite, with the overlay
	/// fully filled.
	/// </summary>
	public void resetStars()
	{
		mStar1.GetComponent<UISprite>().spriteName = "empty_star";
		mStar1.transform.GetChild(0).gameObject.GetComponent<UISprite>().spriteName = "empty_star";
		mStar1.transform.GetChild(0).gameObject.GetComponent<UISprite>().fillAmount = 1f;

		mStar2.GetComponent<UISprite>().spriteName = "empty_star";
		mStar2.transform.GetChild(0).gameObject.GetComponent<UISprite>().spriteName = "empty_star";
		mStar2.transform.GetChild(0).gameObject.GetComponent<UISprite>().fillAmount = 1f;

		mStar3.GetComponent<UISprite>().spriteName = "empty_star";
		mStar3.transform.GetChild(0).gameObject.GetComponent<UISprite>().spriteName = "empty_star";
		mStar3.transform.GetChild(0).gameObject.GetComponent<UISprite>().fillAmount = 1f;
	}

	/// <summary>
	/// Rotates one face of the profile (picture or rank holder) 180 degrees about y;
	/// flipAnimeComplete swaps the faces and calls back here until the rounds run out.
	/// </summary>
	public void flipProfilePic(Hashtable inHash = null){

		// While the current level is between the completed-level count and the leaderboard hide
		// level and there is no valid Facebook session, no flip happens and the callback runs at
		// once.
		if(CIGamePlayer.Instance().mCurrentLevel >= CIGameManager.Instance().getNumberOfLevelsCompleted() && CIGamePlayer.Instance().mCurrentLevel <= CIGameManager.Instance().getLeaderBoardHideLevel() && !FacebookInterface.SharedInstance().isSessionValid())
		{
			if(mCallBack !=null)
			{
				mCallBack();
			}
			isAnimating = false;
			return;
		}

		isAnimating = true;

		int numberOfRounds=0;
		float durations=0;
		bool value = false;

		// Each key is read on its own; a null table or missing key throws and falls back to false,
		// 0 rounds or 0 delay.
		try
		{
			value = System.Convert.ToBoolean(inHash["AnimationCompleted"]);
		}
		catch
		{
		}
		try
		{
			numberOfRounds=System.Convert.ToInt32(inHash["rounds"]);
		}
		catch
		{
			numberOfRounds=0;
		}
		
		try
		{
			// Unboxing needs a float; a missing key or a value stored as another type throws and
			// gives a delay of 0.
			durations=(float)inHash["delay"];
		}
		catch
		{
			durations=0;
		}
		
		if(mRankHolder != null)
		{
			Hashtable hash = new Hashtable();
			
			m_picture.gameObject.transform.localRotation = Quaternion.identity;
			mRankHolder.transform.localRotation = Quaternion.identity;
			
			Hashtable tempTable = new Hashtable();

			// Trace with rounds 2: this call passes 1 on and rotates the picture;
			// flipAnimeComplete sees 1 and calls back, which passes 0 and rotates the rank holder
			// after 1 s; the next completion sees 0 and ends, so the picture is showing again.
			numberOfRounds--;
			hash["rounds"]=numberOfRounds;
			hash["AnimationCompleted"]=value;
			
			tempTable["time"]=0.2f;
			// Every flip after the first waits 1 s, which keeps the rank face on screen for a
			// moment.
			if(numberOfRounds >=0) 
			{
				hash["delay"] = 1f;
			}
			
			tempTable["delay"]=durations;
			
			tempTable["y"]=180.0f;
			tempTable["oncomplete"]="flipAnimeComplete";
			tempTable["oncompletetarget"]=gameObject;
			tempTable["oncompleteparams"]=hash;
			tempTable["easetype"]=iTween.EaseType.linear;

			// A request arriving mid-rotation is dropped, though isAnimating was already set
			// above.
			if(!flipAnimationRunning)
			{
				flipAnimationRunning = true;
				if(flipValue)
				{
					iTween.RotateTo(m_picture.gameObject,tempTable);
				}
				else
				{
					iTween.RotateTo(mRankHolder.gameObject,tempTable);
				}
			}

		}
	}
	
	/// <summary>
	/// Called by iTween when a rotation ends, with the table built in flipProfilePic.
	/// </summary>
	void flipAnimeComplete(Hashtable inHash){

		int numberOfRounds;
		bool value = false;

		try
		{
			value = System.Convert.ToBoolean(inHash["AnimationCompleted"]);
		}
		catch
		{
		}

		flipAnimationRunning = false;
		try
		{
			numberOfRounds=System.Convert.ToInt32(inHash["rounds"]);
		}
		catch
		{
			numberOfRounds=0;
		}

		// Only one face is active at a time; flipValue records which.
		flipValue = !flipValue;	

		m_picture.gameObject.SetActive(flipValue);
		mRankHolder.gameObject.SetActive(!flipValue);
		
		if(numberOfRounds > 0)
		{
			flipProfilePic(inHash);	
		}
		else
		{
			// Only sequences whose table carries AnimationCompleted true run the callback, so
			// button flips never do.
			if(value)
			{
				if(mCallBack != null)
				{
					mCallBack();
				}
			}

			isAnimating = false;
		}
	}
	/// <summary>
	/// Tap handler: plays a two-round flip showing the rank and back, unless the same level gate as
	/// flipProfilePic applies or a level-up or this cell's own animation is running.
	/// </summary>
	public void onButtonPressed()
	{
		if(CIGamePlayer.Instance().mCurrentLevel >= CIGameManager.Instance().getNumberOfLevelsCompleted() && CIGamePlayer.Instance().mCurrentLevel <= CIGameManager.Instance().getLeaderBoardHideLevel() && !FacebookInterface.SharedInstance().isSessionValid())
		{
			return;
		}

		if(CIGamePlayer.Instance().mLevelUpAnimationRunning || isAnimating)
		{
			return;
		}

		Hashtable hash = new Hashtable();

		hash["rounds"] = 2;

		flipProfilePic(hash);
	}
	
	/// <summary>
	/// Plays the ring sound and sweeps the filled outline from 0 to 1 through changeFillAmount when
	/// there is a bonus, then moves on to the star pops.
	/// </summary>
	private void animateOutLine()
	{
		if(mBonusScore > 0)
		{
			CIUtilities.PlaySound(mRingSFX);
		}

		if(mBonusScore > 0)
		{
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", mOutlineFillTime, "onUpdate", "changeFillAmount", "oncomplete", "starsPunchAnimation", "oncompletetarget", this.gameObject));
		}
		else
		{
			starsPunchAnimation();
		}
	}

	/// <summary>
	/// Continues the pops: with two or more stars it pops star 2 and chains on, otherwise the
	/// sequence goes to its end step.
	/// </summary>
	private void star1AnimationCompleted()
	{
		int stars = CIGamePlayer.Instance().getStarForScore(mScore);

		if(stars > 1)
		{
			mStar2.transform.GetChild(0).gameObject.GetComponent<UISprite>().fillAmount = 1.0f;
			mStar2.transform.GetChild(0).gameObject.GetComponent<UISprite>().spriteName = "star_normal";
			mStar2.transform.GetChild(0).gameObject.SetActive(true);
			iTween.ScaleFrom(mStar2.transform.GetChild(0).gameObject, iTween.Hash("x", 2.5f, "y", 2.5f, "time", 0.6, "easetype", iTween.EaseType.easeOutExpo, "oncomplete", "star2AnimationCompleted", "oncompletetarget", this.gameObject, "onstart", "playSFXforStar2", "onstarttarget",this.gameObject));
		}
		else
		{
			zoomOutObject();
		}
	}

	/// <summary>
	/// With three stars it sets both remaining overlays and pops star 3, whose completion ends the
	/// sequence.
	/// </summary>
	private void star2AnimationCompleted()
	{
		int stars = CIGamePlayer.Instance().getStarForScore(mScore);

		if(stars > 2)
		{
			mStar2.transform.GetChild(0).gameObject.GetComponent<UISprite>().fillAmount = 1.0f;
			mStar2.transform.GetChild(0).gameObject.GetComponent<UISprite>().spriteName = "star_normal";

			mStar3.transform.GetChild(0).gameObject.GetComponent<UISprite>().fillAmount = 1.0f;
			mStar3.transform.GetChild(0).gameObject.GetComponent<UISprite>().spriteName = "star_normal";

			mStar2.transform.GetChild(0).gameObject.SetActive(true);
			mStar3.transform.GetChild(0).gameObject.SetActive(true);
			iTween.ScaleFrom(mStar3.transform.GetChild(0).gameObject, iTween.Hash("x", 2.5f, "y", 2.5f, "time", 0.6, "easetype", iTween.EaseType.easeOutExpo, "oncomplete", "zoomOutObject", "oncompletetarget", this.gameObject, "onstart", "playSFXforStar3", "onstarttarget",this.gameObject));
		}
		else
		{
			zoomOutObject();
		}
	}

	/// <summary>
	/// Starts the star pops; each pop scales the overlay down from 2.5x, plays the star's sound as
	/// it starts and chains to the next star's check.
	/// </summary>
	private void starsPunchAnimation()
	{
		int stars = CIGamePlayer.Instance().getStarForScore(mScore);

		// Cases 1 to 3 all start with the same star 1 pop; the count is checked again in each
		// completion step. Zero or any other count goes straight to the end step.
		if(stars == 1)
		{
			mStar1.transform.GetChild(0).gameObject.GetComponent<UISprite>().fillAmount = 1.0f;
			mStar1.transform.GetChild(0).gameObject.GetComponent<UISprite>().spriteName = "star_normal";
			mStar1.transform.GetChild(0).gameObject.SetActive(true);
			iTween.ScaleFrom(mStar1.transform.GetChild(0).gameObject, iTween.Hash("x", 2.5f, "y", 2.5f, "time", 0.6, "easetype", iTween.EaseType.easeOutExpo, "oncomplete", "star1AnimationCompleted", "oncompletetarget", this.gameObject, "onstart", "playSFXforStar1", "onstarttarget",this.gameObject));
		}
		else if(stars == 2)
		{
			mStar1.transform.GetChild(0).gameObject.GetComponent<UISprite>().fillAmount = 1.0f;
			mStar1.transform.GetChild(0).gameObject.GetComponent<UISprite>().spriteName = "star_normal";
			mStar1.transform.GetChild(0).gameObject.SetActive(true);

			iTween.ScaleFrom(mStar1.transform.GetChild(0).gameObject, iTween.Hash("x", 2.5f, "y", 2.5f, "time", 0.6, "easetype", iTween.EaseType.easeOutExpo, "onstart", "playSFXforStar1", "onstarttarget",this.gameObject, "oncomplete", "star1AnimationCompleted", "oncompletetarget", this.gameObject));

		}
		else if(stars == 3)
		{
			mStar1.transform.GetChild(0).gameObject.GetComponent<UISprite>().fillAmount = 1.0f;
			mStar1.transform.GetChild(0).gameObject.GetComponent<UISprite>().spriteName = "star_normal";
			mStar1.transform.GetChild(0).gameObject.SetActive(true);

			iTween.ScaleFrom(mStar1.transform.GetChild(0).gameObject, iTween.Hash("x", 2.5f, "y", 2.5f, "time", 0.6, "easetype", iTween.EaseType.easeOutExpo, "onstart", "playSFXforStar1", "onstarttarget",this.gameObject, "oncomplete", "star1AnimationCompleted", "oncompletetarget", this.gameObject));
		}
		else
		{
			zoomOutObject();
		}
	}
	
	/// <summary>
	/// Also switches the base sprite so the star looks filled once its pop begins.
	/// </summary>
	private void playSFXforStar1()
	{
		CIUtilities.PlaySound(mStar1SFX);
		mStar1.GetComponent<UISprite>().spriteName = "star_normal";
	}
	private void playSFXforStar2()
	{
		CIUtilities.PlaySound(mStar2SFX);
		mStar2.GetComponent<UISprite>().spriteName = "star_normal";
	}

	private void playSFXforStar3()
	{
		CIUtilities.PlaySound(mStar3SFX);
		mStar3.GetComponent<UISprite>().spriteName = "star_normal";
	}

	/// <summary>
	/// Per-frame target of the outline sweep; value runs from 0 to 1.
	/// </summary>
	public void changeFillAmount(float value)
	{
		mFilledOutLineObject.GetComponent<UISprite>().fillAmount = value;
	}

	/// <summary>
	/// Example: mScore 1500, bonus 300, value 0.5 gives 150, so 1350 is shown, grouped by the
	/// current culture (1,350 in English); at value 1 the full 1500 shows.
	/// </summary>
	void scoreAnimation(float value)
	{
		int tempScore = (int)Mathf.CeilToInt(value * mBonusScore);
		m_score.text = string.Format("{0:#,###0}",(mScore-mBonusScore)+tempScore);
	}
	
	/// <summary>
	/// A score that cannot be parsed becomes 0; a bonus string is subtracted only from the shown
	/// number, while stars use the full score.
	/// </summary>
	public void SetScore(string score, string inBonusScore = null)
	{
		try
		{
			mScore = System.Convert.ToInt32(score);
		}
		catch
		{
			mScore = 0;
		}
		
		int dispScore = mScore;

		if(inBonusScore != null)
		{
			dispScore = dispScore - System.Convert.ToInt32(inBonusScore);
		}
		m_score.text = string.Format("{0:#,###0}",dispScore);
		SetStars(CIGamePlayer.Instance().getStarForScore(mScore));
	}
	
	/// <summary>
	/// Same as the string overload with numbers: the shown value is score minus bonus, stars come
	/// from the full score.
	/// </summary>
	public void SetScore(int score, int inBonusScore = 0)
	{
		mScore = score;
		int dispScore = mScore - inBonusScore;
		SetStars(CIGamePlayer.Instance().getStarForScore(mScore));
		
		m_score.text = string.Format("{0:#,###0}",dispScore);
	}
	
	public void SetRank(string rank)
	{
		m_rank.text = rank;
	}

	/// <summary>
	/// Counts other than 1 to 3, such as 0, leave the current sprites as they are; nothing happens
	/// unless all three stars are assigned.
	/// </summary>
	private void SetStars(int stars)
	{
		if(mStar1 != null && mStar2 != null && mStar3 != null)
		{
			switch(stars)
			{
			case 1:
				mStar1.GetComponent<UISprite>().spriteName = "star_normal";
				mStar2.GetComponent<UISprite>().spriteName = "empty_star";
				mStar3.GetComponent<UISprite>().spriteName = "empty_star";
				break;
			case 2:
				mStar1.GetComponent<UISprite>().spriteName = "star_normal";
				mStar2.GetComponent<UISprite>().spriteName = "star_normal";
				mStar3.GetComponent<UISprite>().spriteName = "empty_star";
				break;
			case 3:
				mStar1.GetComponent<UISprite>().spriteName = "star_normal";
				mStar2.GetComponent<UISprite>().spriteName = "star_normal";
				mStar3.GetComponent<UISprite>().spriteName = "star_normal";
				break;
			}
		}
	}
	
	/// <summary>
	/// Hides the texture for a null picture but still hands both to the Facebook display helper.
	/// </summary>
	public void SetPicture(Texture picture)
	{
		if(null == picture)
		{
			m_picture.enabled = false;
		}
		else
		{
			m_picture.enabled = true;
		}
		
		FacebookInterface.SharedInstance().DisplayFBPicOnSquareUITexture(picture, m_picture);
	}

	/// <summary>
	/// Clears the star overlays and tweens a value from 0 to the star count, which updateFillAmount
	/// turns into star-by-star filling.
	/// </summary>
	private void animateStars()
	{
		mStar1.transform.GetChild(0).gameObject.GetComponent<UISprite>().fillAmount = 0.0f;
		mStar2.transform.GetChild(0).gameObject.GetComponent<UISprite>().fillAmount = 0.0f;
		mStar3.transform.GetChild(0).gameObject.GetComponent<UISprite>().fillAmount = 0.0f;

		mStar1.GetComponent<UISprite>().spriteName = "empty_star";
		mStar2.GetComponent<UISprite>().spriteName = "empty_star";
		mStar3.GetComponent<UISprite>().spriteName = "empty_star";
		
		mStar1.SetActive(true);
		mStar2.SetActive(true);
		mStar3.SetActive(true);

		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", CIGamePlayer.Instance().getStarForScore(mScore), "time", mOutlineFillTime, "onUpdate", "updateFillAmount"));

	}

	/// <summary>
	/// The integer part of value picks the star being filled and the fraction is its fill. Example:
	/// 1.4 marks star 1 full (its sound once) and fills star 2's overlay to 0.4 on the copper
	/// sprite.
	/// </summary>
	private void updateFillAmount(float value)
	{
		if(value < 1.0f)
		{
			mStar1.GetComponent<UISprite>().spriteName = "copper_empty_star";
			mStar1.transform.GetChild(0).gameObject.GetComponent<UISprite>().fillAmount = value;
		}
		else if(value >= 1.0f && value < 2.0f)
		{
			// To check sound which stars are filled and then fill only those stars sound
			if(!mStar1Filled)
			{
				CIUtilities.PlaySound(mStar1SFX);
				mStar1Filled = true;
			}
			mStar1.GetComponent<UISprite>().spriteName = "star_normal";
			mStar1.transform.GetChild(0).gameObject.GetComponent<UISprite>().fillAmount = 1.0f;
			mStar2.GetComponent<UISprite>().spriteName = "copper_empty_star";
			mStar2.transform.GetChild(0).gameObject.GetComponent<UISprite>().fillAmount = value - 1.0f;
		}
		else if(value >= 2.0f && value < 3.0f)
		{
			// To check sound which stars are filled and then fill only those stars sound
			if(!mStar2Filled)
			{
				CIUtilities.PlaySound(mStar2SFX);
				mStar2Filled = true;
			}
			mStar1.GetComponent<UISprite>().spriteName = "star_normal";
			mStar1.transform.GetChild(0).gameObject.GetComponent<UISprite>().fillAmount = 1.0f;
			mStar2.GetComponent<UISprite>().spriteName = "star_normal";
			mStar2.transform.GetChild(0).gameObject.GetComponent<UISprite>().fillAmount = 1.0f;
			mStar3.GetComponent<UISprite>().spriteName = "copper_empty_star";
			mStar3.transform.GetChild(0).gameObject.GetComponent<UISprite>().fillAmount = value - 2.0f;
		}
		else if(value >= 3.0f)
		{
			// To check sound which stars are filled and then fill only those stars sound
			if(!mStar3Filled)
			{
				CIUtilities.PlaySound(mStar3SFX);
				mStar3Filled = true;
			}
			mStar1.GetComponent<UISprite>().spriteName = "star_normal";
			mStar1.transform.GetChild(0).gameObject.GetComponent<UISprite>().fillAmount = 1.0f;
			mStar2.GetComponent<UISprite>().spriteName = "star_normal";
			mStar2.transform.GetChild(0).gameObject.GetComponent<UISprite>().fillAmount = 1.0f;
			mStar3.GetComponent<UISprite>().spriteName = "star_normal";
			mStar3.transform.GetChild(0).gameObject.GetComponent<UISprite>().fillAmount = 1.0f;
		}
	}
}
