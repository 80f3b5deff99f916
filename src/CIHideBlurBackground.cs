/*
 * Removes the blurred background each time this object is enabled.
 */
using UnityEngine;
using Zalretra.Utilities;

public class CIHideBlurBackground : MonoBehaviour {

	private void OnEnable()
	{
		CIScreenshotGrab.SharedInstance().removeBlurBackground();
	}
}
