/*
 * Orients this object to match the board. OnEnableD stores the device orientation in the game
 * manager only when it is landscape left or right, and then rotates the object when the board is
 * inverted.
 */
using UnityEngine;
using Zalretra.GameManager;
using Zalretra.GamePlayer;
using Zalretra.Utilities;
using Zalretra.Constants;
using Zalretra.GameEngine;
using Zalretra.ResolutionSwitchController;

public class CIScreenRotationController : MonoBehaviour {
	
	void OnEnable()
	{
	}
	
	void OnEnableD()
	{ 
		if(Input.deviceOrientation == DeviceOrientation.LandscapeLeft ||
			Input.deviceOrientation == DeviceOrientation.LandscapeRight)
		{
			if (CIGameManager.Instance().mCurrentOrientation != Input.deviceOrientation) 
			{
				CIGameManager.Instance().mCurrentOrientation = Input.deviceOrientation;
			}
		}
		
		if(CIGameManager.Instance().isInvertedBoard())
		{
			Quaternion rotatation = new Quaternion ();
			// The quaternion (0,0,1,0) is a 180-degree turn about the Z axis, which turns the view
			// upside down.
			rotatation.Set(0,0,1,0);
			gameObject.transform.rotation =rotatation;
			
		}
		else
		{
			Quaternion rotatation = new Quaternion ();
			rotatation.Set(0,0,0,0);
			gameObject.transform.rotation = rotatation;
		}
		
		
	}
	

	
	public void rotateScreen()
	{
		OnEnable();
	}
	
	public void setDefaultOrientation()
	{
		
	}
}
