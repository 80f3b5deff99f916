/*
 * Shows the push-notification prompt. On enable it activates the panel, animates it in, and starts
 * a bell that swings left and right in turn, each swing's completion starting the next. Both
 * buttons animate the dialog out, ending in closeNotifications, which hides it, runs
 * currentCallback and asks for the push-notification atlas to load. The enable button also stores
 * the enableRemoteNotification preference and logs an event carrying mPushEventName.
 */
using UnityEngine;
using System.Collections;
using Zalretra.GameEngine;
using Zalretra.GameManager;
using Zalretra.ResolutionSwitchController;

public delegate void NotificationDelegate();

public class PushNotificationAnimation : MonoBehaviour {
	
	//Gameobjects for Animation.
	public GameObject mPNDialoguePanel; //The dialogue 
	public GameObject mBell; //The Bell
	public GameObject mBellRings; //The ringing animation.
	public AudioClip mBellSound;

	//On first user launch, the bell animation is sequenced.
	enum AnimationStates {
		eAnimateBellLeft,
		eAnimateBellRight,
		eAnimateRings,
		eAnimateAll
	};
	
	/// <summary>
	/// animateBellRinging toggles this between the left and right states; the other two states are
	/// not handled there.
	/// </summary>
	private	AnimationStates	anim	=	AnimationStates.eAnimateBellLeft;

//Called to initialize the dialogue
	void OnEnable() {
		
		//Set the scale to one.
		NGUITools.SetActive(mPNDialoguePanel, true);
		transform.localScale = Vector3.one;

		//Animate the panel coming in
		CIGameManager.Instance().animateDialog(gameObject, iTween.Hash("x", 1, "time", 0.8));
			
		//Animate the bell going left and right
		Invoke("animateBellRinging", 0.4f );
		// The bell sound plays after 0.4 seconds, the same delay Invoke uses for the first swing.
		iTween.Stab( gameObject, mBellSound, 0.4f );

	}

	//Triggered from the UI
	public void enableNotificationAction() {
		CIMainController.Instance().playClickSound();
        NotificationInterface ni        =   NotificationInterface.SharedInstance();
        LocalNotificationInterface.SharedInstance();
		PlayerPrefs.SetInt("enableRemoteNotification", 1);

		//Log an event to flurry.
		LogPushNotificationEventToFlurry();
		// oncomplete with oncompletetarget makes the close animation call closeNotifications on
		// this object when it ends.
		CIGameManager.Instance().animateCloseDialog(gameObject, iTween.Hash("x", 1, "time", 0.8, "oncomplete", "closeNotifications", "oncompletetarget", gameObject));
	}

	//Triggered from the UI
	public void closeNotificationAction() {
		CIMainController.Instance().playClickSound();
		CIGameManager.Instance().animateCloseDialog(gameObject, iTween.Hash("x", 1, "time", 0.8, "oncomplete", "closeNotifications", "oncompletetarget", gameObject));
	}

	
	void closeNotifications() {
		gameObject.SetActive(false);
        if (currentCallback != null)
            currentCallback();
		CIResolutionSwitchController.SharedInstance().loadPushNotificationAtlas(true);
	}
	
	void animateBellRinging()
	{
		// Each swing is a 2-second punch rotation whose oncomplete calls this method again, so the
		// bell keeps alternating between -60 and 60 degrees on z. The rings are punched on every
		// swing.
		switch(anim)
		{
		case AnimationStates.eAnimateBellLeft:
			RotateTheBellLeft( mBell, iTween.Hash( "time", 2)) ;	
			anim	=	AnimationStates.eAnimateBellRight;	
			aimateRings();
			break;
		case AnimationStates.eAnimateBellRight:
			RotateTheBellRight(mBell, iTween.Hash( "time", 2));
			anim = AnimationStates.eAnimateBellLeft;
			aimateRings();
			break;
		}
    }

	void RotateTheBellRight( GameObject inObject, Hashtable inArgs)
	{
		inArgs["z"]					= 60;
		inArgs["oncomplete"]		= "animateBellRinging";
		inArgs["oncompletetarget"]	= gameObject;
        
		iTween.PunchRotation(inObject, inArgs);
	}
	
	void RotateTheBellLeft( GameObject inObject, Hashtable inArgs)
	{
		inArgs["z"]					= -60;
		inArgs["oncomplete"]		= "animateBellRinging";
		inArgs["oncompletetarget"]	= gameObject;
		
		iTween.PunchRotation(inObject, inArgs);
	}
	
	void aimateRings()
	{
		iTween.PunchPosition( mBellRings, iTween.Hash("x", 0.2f ,"time", 0.3) );
	}
	
	void LogPushNotificationEventToFlurry()
	{
		FlurryInterface fi							=	FlurryInterface.SharedInstance();
		
		System.Collections.Generic.Dictionary<string,string> dict	=	fi.FlurryDict;
		dict.Clear ();
		
		// mPushEventName is sent under Enabled and cleared after each event, so a caller must set
		// it again before the next one.
		dict.Add("Enabled", mPushEventName);
		
	    fi.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEPushNotificationDialogue, false);
		mPushEventName								=	null;
	}

	public void logOnLaunchEvent()
	{
        FlurryInterface fi                          =   FlurryInterface.SharedInstance();
        System.Collections.Generic.Dictionary<string,string> dict   =   fi.FlurryDict;
        dict.Clear();
        
		// Logs the same dialogue event with Impressions set to On Launch, and also clears
		// mPushEventName.
		dict.Add("Impressions", "On Launch");
		
		fi.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEPushNotificationDialogue, false);
        mPushEventName                              =   null;
	}
	
    public      NotificationDelegate    currentCallback;
	public		string					mPushEventName;
}
