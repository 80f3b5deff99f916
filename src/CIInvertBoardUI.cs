/*
 * Shows a dialog that animates in when enabled and, 0.6 s later, starts rocking mIPADdevice. Each
 * 3 s rotation's oncomplete calls animateDeviceRotation again, which flips anim between the left
 * (z = -180) and right (z = 0) targets, so the rotation keeps alternating. closeAction stores a
 * PlayerPrefs flag and animates the dialog out. When that animation completes, closeInvertBoard
 * deactivates the dialog, runs the optional callback and loads the notification atlas.
 */
using System.Collections;
using UnityEngine;
public class CIInvertBoardUI : MonoBehaviour
{
	public GameObject mIPADdevice;
	public NotificationDelegate currentCallback;
	enum AnimationStates
	{
		eAnimatePunchToLeft,
		eAnimateRotateLeft,
		eAnimateRotateRight,
		eAnimatePunchToRight,
	}
	
	AnimationStates anim = AnimationStates.eAnimateRotateLeft;
	
	void OnEnable ()
	{
		gameObject.transform.localScale = Vector3.one;
		Zalretra.GameManager.CIGameManager.Instance ().animateDialog (gameObject, iTween.Hash ("x", 1, "time", 0.8));
		anim = AnimationStates.eAnimateRotateLeft;
		Invoke ("animateDeviceRotation", .6f);
		return;
	}
	
	private float mDelay;
	
	void animateDeviceRotation ()
	{
		Hashtable hash = new Hashtable ();
		// Stopping first keeps a re-enable from stacking a second rotation tween on the device.
		iTween.Stop (mIPADdevice);
		switch (anim) {
		case AnimationStates.eAnimateRotateLeft: 
			hash ["z"] = -180;
			hash ["time"] = 3.0f;
			hash ["oncomplete"] = "animateDeviceRotation";
			hash ["oncompletetarget"] = gameObject;
			iTween.RotateTo (mIPADdevice, hash);
			anim = AnimationStates.eAnimateRotateRight;
			animateArrow ();
			break;
		case AnimationStates.eAnimateRotateRight: 
			hash ["z"] = 0;
			hash ["time"] = 3.0f;
			hash ["oncomplete"] = "animateDeviceRotation";
			hash ["oncompletetarget"] = gameObject;
			iTween.RotateTo (mIPADdevice, hash);
			anim = AnimationStates.eAnimateRotateLeft;
			mDelay = 0.0f;
			animateArrow ();
			break;
		}
	}
	
	void animateArrow ()
	{
	}
	
	public void closeAction ()
	{
		CIMainController.Instance ().playClickSound ();
		PlayerPrefs.SetInt ("showedTheInvertBoardUI", 1);
		Zalretra.GameManager.CIGameManager.Instance ().animateCloseDialog (gameObject, iTween.Hash ("x", 1, "time", 0.8, "oncomplete", "closeInvertBoard", "oncompletetarget", gameObject));
		return;
	}
	
	private void closeInvertBoard ()
	{
		gameObject.SetActive (false);
		if (null != currentCallback) {
			currentCallback ();
		}
		Zalretra.ResolutionSwitchController.CIResolutionSwitchController.SharedInstance ().loadPushNotificationAtlas (true);
	}
}
