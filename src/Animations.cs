/*
 * Plays two iTween-driven NGUI effects. CISpecialCellCombineAnimations shows a sprite that grows
 * by half while fading out, with an optional tinted particle burst, and then hides itself.
 * CIStickyNoteUnit ties a note to an unlock level. Its sprite and a wobble show whether the note
 * is unlocked and unread, a click chooses locked or trivia text, and rotating the spin object
 * opens or closes the panel. The panel state changes only in the tween completion callbacks, which
 * also refresh the sprite.
 */
using UnityEngine;
using System.Collections;
using Zalretra.GameManager;
public class CISpecialCellCombineAnimations:MonoBehaviour
{
	public ParticleSystem  mParticleSys;
	private float mFadeOutTime = 0.6f;
	public void animateFadeOut(string spriteName ,bool inAnimateParticle =false)
	{
		// Stopping any running tween and resetting first makes every call start at scale 1 and
		// alpha 1; resetTile leaves the object inactive, which is why the object is activated
		// after it.
		iTween.Stop(gameObject);
		resetTile();
		gameObject.SetActive(true);
		gameObject.GetComponent<UISprite>().spriteName=spriteName;
		// The value runs from 1 to 0 into scaleIt; resetTile at the end hides the tile and the
		// particles again.
		iTween.ValueTo(gameObject,iTween.Hash("from",1f,"to",0f,"time",mFadeOutTime,"onUpdate","scaleIt","oncomplete","resetTile","oncompletetarget",gameObject));
		if(inAnimateParticle)
		{
			mParticleSys.gameObject.SetActive(true);
			mParticleSys.startColor=CIGameManager.Instance().getColorForWordScore();
			mParticleSys.Emit(10);
			
		}
	}
	private void resetTile()
	{
		gameObject.transform.localScale = Vector3.one;
		gameObject.SetActive(false);
		gameObject.GetComponent<UISprite>().alpha=1;
		mParticleSys.gameObject.SetActive(false);
		
	}
	/// <summary>
	/// Alpha follows the tween value while scale is 1.5 minus half of it: value 1 gives scale 1,
	/// 0.5 gives 1.25 and 0 gives 1.5, so the sprite grows as it fades.
	/// </summary>
	private void scaleIt (float value)
	{
		gameObject.GetComponent<UISprite>().alpha = value;
		gameObject.transform.localScale = new Vector3 (1.5f-(value*0.5f), 1.5f-(value*0.5f),1);
	}
}


public class CIStickyNoteUnit:MonoBehaviour{
	private int mUnlockLevel;
	private string mTriviaLabel;

	public GameObject mPanelObject;
	public GameObject mPanelObjectIphone;
	public GameObject mDescriptionObject;
	public GameObject mDescriptionObjectIphone;
	public GameObject mNoteSprite;
	public GameObject mSpinObject;
	private bool stickyAnimating =false;
	private enum ePanelState{
		ePanelOpen,
		ePanelClose,
	}
	private ePanelState mPanelState;
	public bool isStickyNoteClosed()
	{
		// Any state but open counts as closed, even while an opening rotation is still running.
		return (mPanelState == ePanelState.ePanelOpen) ? false : true;
	}
	public void setStickyNoteAttribute(int inLevel,string inDesc,bool isIphone){
		if(isIphone)
		{
			mPanelObjectIphone.SetActive(true);
			mPanelObject.SetActive(false);
		}
		else
		{
			mPanelObjectIphone.SetActive(false);
			mPanelObject.SetActive(true);
		}
		mUnlockLevel = inLevel;
		mTriviaLabel = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get(inDesc);
		string lockedDescription = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("trivia_locked_description");
		// The localized text is used as a format string, with the unlock level as its first
		// argument.
		mDescriptionObject.GetComponent<UILabel>().text = string.Format(lockedDescription,mUnlockLevel);
		mDescriptionObjectIphone.GetComponent<UILabel>().text = string.Format(lockedDescription,mUnlockLevel);
		mPanelState = ePanelState.ePanelClose;
		mSpinObject.transform.localRotation = new Quaternion(0.7f,0,0,0.7f);
		setSpriteForNote();
		
	}
	private void setSpriteForNote(){
		// Stopping the tween on the note's parent ends any wobble started earlier, for example
		// once the note has been read.
		iTween.Stop(mNoteSprite.transform.parent.gameObject);
		string spriteName = string.Empty;
		// The note is unlocked if it was already read (its trivia_ key exists) or if enough levels
		// are completed; only an unlocked, unread note wobbles.
		if(PlayerPrefs.HasKey("trivia_"+mUnlockLevel.ToString()) ||CIGameManager.Instance().getNumberOfLevelsCompleted()>=mUnlockLevel)			
		{
			spriteName = "sticky_normal";
			if(!PlayerPrefs.HasKey("trivia_"+mUnlockLevel.ToString())){
				stickyNoteAnimation();
			}
		}
		else
		{
			spriteName ="sticky_disabled";
		}
		mNoteSprite.GetComponent<UISprite>().spriteName = spriteName;
		mNoteSprite.GetComponent<UIButton>().normalSprite = spriteName;
	}
	public void OnStickyNoteClick()
	{
		// A zero unlock level never shows trivia; reading the note stores the trivia_ key, which
		// ends the wobble at the next setSpriteForNote.
		if(CIGameManager.Instance().getNumberOfLevelsCompleted()>=mUnlockLevel&&mUnlockLevel!=0)
		{
			PlayerPrefs.SetInt("trivia_"+mUnlockLevel.ToString(),1);
			mDescriptionObject.GetComponent<UILabel>().text = mTriviaLabel;
			mDescriptionObjectIphone.GetComponent<UILabel>().text = mTriviaLabel;
		}
		else
		{
			string lockedDescription = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("trivia_locked_description");
			mDescriptionObject.GetComponent<UILabel>().text = string.Format(lockedDescription,mUnlockLevel);
			mDescriptionObjectIphone.GetComponent<UILabel>().text = string.Format(lockedDescription,mUnlockLevel);
		}
		if(mPanelState ==ePanelState.ePanelClose)
		{
			openPanelAnimation();
		}
		else
		{
			closePanelAnimation();
		}
	}
	private void openPanelAnimation(){
		CIMainController.Instance().playClickSound();
		mSpinObject.transform.localRotation = new Quaternion(0.7f, 0, 0, 0.7f);
		Hashtable inParams = new Hashtable ();
		inParams ["time"] = 0.8f;
		inParams ["oncomplete"] = "openPanelAnimationCompleted";
		inParams ["oncompletetarget"] = gameObject;
		inParams ["x"] = 0f;
		inParams ["easetype"] = iTween.EaseType.easeOutBounce;
		stickyAnimating = true;
		iTween.RotateTo (mSpinObject, inParams);
		
	}
	private void openPanelAnimationCompleted(){
		stickyAnimating = false;
		mSpinObject.transform.localRotation = new Quaternion(0, 0, 0, 1);
		setSpriteForNote();
		mPanelState = ePanelState.ePanelOpen;
	}
	private void closePanelAnimationCompleted(){
		stickyAnimating = false;
		mSpinObject.transform.localRotation = new Quaternion(0.7f, 0, 0, 0.7f);
		setSpriteForNote();
		mPanelState = ePanelState.ePanelClose;
	}
	private void stickyNoteAnimation(){
		
		Hashtable inParams = new Hashtable ();
		inParams ["time"] = 0.8f;
		inParams ["z"] = 10f;
		inParams ["looptype"] = iTween.LoopType.pingPong;
		iTween.PunchRotation (mNoteSprite.transform.parent.gameObject, inParams);
	}
	public void closePanelAnimation(){
		// Only an open panel that is not mid-tween closes; it rotates to 90 on x over 0.4 s and
		// finishes in closePanelAnimationCompleted.
		if(mPanelState ==ePanelState.ePanelOpen &&!stickyAnimating){
			stickyAnimating = true;
			CIMainController.Instance().playClickSound();
			mSpinObject.transform.localRotation = new Quaternion(0, 0, 0, 1);
			Hashtable inParams = new Hashtable ();
			inParams ["time"] = 0.4f;
			inParams ["oncomplete"] = "closePanelAnimationCompleted";
			inParams ["oncompletetarget"] = gameObject;
			inParams ["x"] = 90f;
			inParams ["easetype"] = iTween.EaseType.linear;
			iTween.RotateTo (mSpinObject, inParams);
		}
	}
}
