/*
 * Loops a flip between two labels: a wait tween whose length comes from BoosterOfferIAPDialog,
 * then an mFadeTime-second fade that passes alpha from one label to the other, then the wait
 * again. iTween calls flipLabels and setActiveLabel by name when each tween completes, and
 * mFlipValue, toggled between 0 and 1, picks the fade direction.
 */
using UnityEngine;

public class OfferPackFlipLabelAction : MonoBehaviour
{
	public GameObject mLabelObject;
	public GameObject mTimeObject;
	int mFlipValue = 0;
	float mFadeTime = 1f;
	
	void OnEnable ()
	{
		iTween.Stop (gameObject);
		mFlipValue = 0;
		mLabelObject.GetComponent<UILabel> ().alpha = 1;
		mTimeObject.GetComponent<UILabel> ().alpha = 1;
		
		mLabelObject.SetActive (true);
		mTimeObject.SetActive (false);
		startAnimation ();
	}
	
	void startAnimation ()
	{
		float time = BoosterOfferIAPDialog.SharedInstance ().getFlipTimeForLabel ();
		iTween.ValueTo (gameObject, iTween.Hash (
				"from", 0, 
				"to", 1, 
				"time", time, 
				"OnUpdate", "changeValue", 
				"oncomplete", "flipLabels",
				"oncompletetarget", gameObject));
	}
	
	/// <summary>
	/// Stops running tweens and restores the starting state of flip value 0, both alphas 1 and only
	/// the main label active, so a later OnEnable begins again from the first wait.
	/// </summary>
	void OnDisable ()
	{
		iTween.Stop (gameObject);
		mFlipValue = 0;
		mLabelObject.GetComponent<UILabel> ().alpha = 1;
		mTimeObject.GetComponent<UILabel> ().alpha = 1;
		mLabelObject.SetActive (true);
		mTimeObject.SetActive (false);
	}
	
	void changeValue (float value)
	{
	}
	
	void setActiveLabel ()
	{
		if (mFlipValue == 0) {
			mLabelObject.SetActive (true);
			mTimeObject.SetActive (true);
		} else if (mFlipValue == 1) {
			mLabelObject.SetActive (true);
			mTimeObject.SetActive (true);
		}
		startAnimation ();
	}
	
	void flipLabels ()
	{
		mFlipValue = (mFlipValue + 1) % 2;
		iTween.ValueTo (gameObject, iTween.Hash (
				"from", 0,
				"to", 1,
				"time", mFadeTime,
				"onUpdate", "changeAlpha",
				"oncomplete", "setActiveLabel",
				"oncompletetarget", gameObject));
	}
	
	/// <summary>
	/// At flip value 1 the time label fades in and the main label out, and at 0 the reverse; for
	/// example, value 0.25 with flip 1 gives alphas 0.25 and 0.75.
	/// </summary>
	void changeAlpha (float value)
	{
		if (mFlipValue == 0) {
			mLabelObject.GetComponent<UILabel> ().alpha = value;
			mTimeObject.GetComponent<UILabel> ().alpha = 1 - value;
		} else if (mFlipValue == 1) {
			mTimeObject.GetComponent<UILabel> ().alpha = value;
			mLabelObject.GetComponent<UILabel> ().alpha = 1 - value;
		}
	}
}
