using UnityEngine;
using System.Collections;

/**
 * Script to animate stars and create a feather effect
 */
public class CIRateUSAnimation : MonoBehaviour {
	
	/** GameObject of a star which is at top and at the center of the dialog */
	public GameObject rateUsStar1;
	
	/** GameObject of a star which is at left OR right of the star rateUsStar1 of the dialog */
	public GameObject rateUsStar2;
	
	/** GameObject of a star which is at left OR right of the star rateUsStar1 of the dialog */
	public GameObject rateUsStar3;
	
	/** GameObject of star 4 */
	public GameObject rateUsStar4;
	
	/** GameObject of star 5 */
	public GameObject rateUsStar5;
	
	/** Play star 1 SFX at this clip */
	public AudioClip mStar1SFX;
	
	/** Play star 2 SFX at this clip */
	public AudioClip mStar2SFX;
	
	/** Play star 3 SFX at this clip */
	public AudioClip mStar3SFX;

	/** GameObject of a collider */
	public GameObject mDialogCollider;
	
	/** A flag to track each star */
	private enum eStarAnimations {
		/// <summary>
		/// Each value names the step to run next: star 3, then stars 2 and 4, then eAnimateStar1n3,
		/// which lights stars 1 and 5.
		/// </summary>
		eAnimateStar3,
		eAnimateStar2n4,
		eAnimateStar1n3,
		eAnimateNone
	};
	
	/** A variable to track each star */
	private eStarAnimations animationState;
	
	/** Called on enable this gameobject */
	void OnEnable () {
		// The collider stays on while the sequence plays and is turned off once the final state is
		// reached.
		mDialogCollider.GetComponent<BoxCollider>().enabled = true;
		animationState = eStarAnimations.eAnimateStar3;
		rateUsStar1.GetComponent<UISprite>().alpha = 0.0f;
		rateUsStar2.GetComponent<UISprite>().alpha = 0.0f;
		rateUsStar3.GetComponent<UISprite>().alpha = 0.0f;
		rateUsStar4.GetComponent<UISprite>().alpha = 0.0f;
		rateUsStar5.GetComponent<UISprite>().alpha = 0.0f;
		// The first step runs after 0.8 s. Later steps are chained from each punch tween's
		// oncomplete, so they are about 1 s apart.
		Invoke("animateStars",0.8f);
	}
	
	/**
	 * Function to animate all the stars.First star 3 then star 2 & 4 then star 1 & 5 at last.
	 */
	void animateStars()
	{
		switch(animationState)
		{
		case eStarAnimations.eAnimateStar3:
			rateUsStar3.GetComponent<UISprite>().alpha = 1.0f;
			tweenScale(rateUsStar3);
			animationState = eStarAnimations.eAnimateStar2n4;
			Zalretra.Utilities.CIUtilities.PlaySound(mStar1SFX);
			break;
		case eStarAnimations.eAnimateStar2n4:
			rateUsStar2.GetComponent<UISprite>().alpha = 1.0f;
			rateUsStar4.GetComponent<UISprite>().alpha = 1.0f;
			tweenScale(rateUsStar2);
			// Only star 2's punch calls animateStars when it completes, so this pair triggers one
			// further call.
			iTween.PunchScale(rateUsStar4, iTween.Hash("x", 1.2f, "y", 1.2f, "time", 1.0f, "easetype", iTween.EaseType.linear));
			animationState = eStarAnimations.eAnimateStar1n3;
			Zalretra.Utilities.CIUtilities.PlaySound(mStar2SFX);
			break;
		case eStarAnimations.eAnimateStar1n3:
			rateUsStar1.GetComponent<UISprite>().alpha = 1.0f;
			rateUsStar5.GetComponent<UISprite>().alpha = 1.0f;
			tweenScale(rateUsStar1);
			tweenScale(rateUsStar5);
			animationState = eStarAnimations.eAnimateNone;
			Zalretra.Utilities.CIUtilities.PlaySound(mStar3SFX);
			break;
		// Final state. Every star is shown at full alpha and scale 1 with its tweens stopped, so
		// calling this at any point jumps to the end.
		case eStarAnimations.eAnimateNone:
			rateUsStar1.GetComponent<UISprite>().alpha = 1.0f;
			rateUsStar2.GetComponent<UISprite>().alpha = 1.0f;
			rateUsStar3.GetComponent<UISprite>().alpha = 1.0f;
			rateUsStar4.GetComponent<UISprite>().alpha = 1.0f;
			rateUsStar5.GetComponent<UISprite>().alpha = 1.0f;
			animationState = eStarAnimations.eAnimateNone;
			// Drops the pending 0.8 s call when the end is reached before it fires.
			CancelInvoke("animateStars");
			
			iTween.Stop(rateUsStar1);
			iTween.Stop(rateUsStar2);
			iTween.Stop(rateUsStar3);
			iTween.Stop(rateUsStar4);
			iTween.Stop(rateUsStar5);
			
			Vector3 newScale = new Vector3(1.0f, 1.0f, 1.0f);
			rateUsStar1.transform.localScale = newScale;
			rateUsStar2.transform.localScale = newScale;
			rateUsStar3.transform.localScale = newScale;
			rateUsStar4.transform.localScale = newScale;
			rateUsStar5.transform.localScale = newScale;
			Zalretra.Utilities.CIUtilities.PlaySound(mStar3SFX);
			
			mDialogCollider.GetComponent<BoxCollider>().enabled = false;
			break;
		}
	}
	
	/**
	 * Function to start the animation sequence on tap of the dialog
	 */
	public void OnTap()
	{
		mDialogCollider.GetComponent<BoxCollider>().enabled = false;
		// A tap skips straight to the final state.
		animationState = eStarAnimations.eAnimateNone;
		animateStars();
	}
	
	/**
	 * Function to trigger the event on click of button.
	 * Opens up E-Mail client to send an email to the support team.
	 */
	public void NotEnjoying()
	{
		CIMainController.Instance().playClickSound();
		System.Collections.Generic.Dictionary<string, object> progressDetail = Zalretra.GamePlayer.CIGamePlayer.Instance().mLevelProgress["levelprogress"] as System.Collections.Generic.Dictionary<string, object>;
		// The number of level-progress entries is used as the last level played.
		int lastLevelPlayed = progressDetail.Count;

		// Stays empty when there is no valid Facebook session.
		string session = "";
		if(FacebookInterface.SharedInstance().isSessionValid())
		{
			session = FacebookInterface.SharedInstance().loggedInUser.m_id;
		}
		// The localized template must take eleven placeholders, {0} to {10}, in this argument
		// order.
		string emailBody = string.Format(Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("email_message")
		                                 ,"SpellUp","1.0.2",SystemInfo.operatingSystem,SystemInfo.deviceName,SystemInfo.deviceModel
		                                 ,lastLevelPlayed,Screen.width,Screen.height,Application.systemLanguage,session,Zalretra.Utilities.CIUtilities.Instance().GetDeviceIdentifier());
		string subject = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("not_enjoying_spellup");
		MailComposer.compose("support@studio.example",subject,emailBody);
	}
	
	/**
	 * Function to start the animation of stars by tweening their scale
	 * @param gObject GameObject of a star
	 */
	void tweenScale(GameObject gObject)
	{
		// Punches scale by 1.2 on x and y over 1 s. oncompletetarget sends the callback to this
		// dialog, not to the star.
		System.Collections.Hashtable tweenScaleArgs = new System.Collections.Hashtable();
		tweenScaleArgs["x"] = 1.2f;
		tweenScaleArgs["y"] = 1.2f;
		tweenScaleArgs["time"] = 1.0f;
		tweenScaleArgs["easetype"] = iTween.EaseType.linear;		
		tweenScaleArgs["oncomplete"] = "animateStars";
		tweenScaleArgs["oncompletetarget"] = gameObject;
		iTween.PunchScale(gObject, tweenScaleArgs);
	}
}
