/*
 * Shows the splash scene for mWaitTime seconds (2 by default), loading its atlas in Awake, and
 * then switches to the scene named mLevelName.
 */
using UnityEngine;
using System.Collections;
using Zalretra.ResolutionSwitchController;

public class CISplashScreen : MonoBehaviour {
	
	public string mLevelName;
	public float mWaitTime = 2f;
	
	void Awake()
	{
		CIResolutionSwitchController.SharedInstance().loadSplashSceneAtlas(false);
	}
	
	// Use this for initialization
	void Start () 
	{
		StartCoroutine(WaitForSeconds ());
	}
	
	IEnumerator WaitForSeconds()
	{
		yield return new WaitForSeconds(mWaitTime);
		CIMainController.SwitchScene(mLevelName, true);
	}
}
