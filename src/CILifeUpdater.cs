/*
 * Tweens a life meter's fill amount toward a level looked up in a fixed table by the current
 * save-me powerup value.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CILifeUpdater : MonoBehaviour {
	private List<float> mLifeValues = new List<float>();
	
	/// <summary>
	/// Six fill levels indexed by the powerup value, so only values 0 to 5 map to an entry; e.g. 2
	/// gives 0.327.
	/// </summary>
	private CILifeUpdater()
	{
		mLifeValues.Add(0f);
		mLifeValues.Add((float)0.112);
		mLifeValues.Add((float)0.327);
		mLifeValues.Add((float)0.542);
		mLifeValues.Add((float)0.757);
		mLifeValues.Add((float)1.0);
	}
	
	private int getLifeValue(){
		int mLifeVal = (int)(Convert.ToDecimal (
				PowerupManager.SharedInstance().
				GetPowerupValue(PowerupType.kPowerupTypeSaveMe,
					(int)PowerupId.kPowerupId_SaveMe,
					PowerupParam.kPowerupParamValue)));
		return mLifeVal;
	}
	
	/// <summary>
	/// Tweens child 1's sprite fill from the given amount to the table value over 0.8 s, applied
	/// through updateLifeProgress.
	/// </summary>
	public void updateLifeSprites(float fromFillValue)
	{
		float toFillValue = mLifeValues[getLifeValue()];
		iTween.ValueTo(this.gameObject,iTween.Hash(
			"from", fromFillValue,
			"to",toFillValue, 
			"time",0.8, 
			"onUpdate", "updateLifeProgress"));
	}

	void updateLifeProgress(float inValue){
		this.gameObject.transform.GetChild(1).GetComponent<UISprite>().fillAmount = inValue;
	}
	
}
