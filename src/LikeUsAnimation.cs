/*
 * When enabled, fills the like-us bonus label from the configured bonus count and starts a looping
 * scale punch on the like button.
 */
using UnityEngine;
using System.Collections;
using Zalretra.Utilities;
using Zalretra.LocalizationManager;

public class LikeUsAnimation : MonoBehaviour {
	
	public GameObject mLikeUsButton;
	
	public GameObject bonusLabelObject;
	
	void OnEnable()
	{

		updateBonusLabel();
        
      	animateLikeUsButton();
	}
	
	void updateBonusLabel(){
		string boltsCountString = CIUtilities.getLikeUsBonusCount().ToString();
		
		// A count of zero shows the fixed default label instead of the formatted bonus message.
		if(CIUtilities.getLikeUsBonusCount() != 0)
		{
			string bonusMessage = CILocalizationManager.Instance().Get("like_us_bonus_message");
			bonusLabelObject.GetComponent<UILabel>().text = string.Format(bonusMessage, boltsCountString);
		}
		else
		{
			bonusLabelObject.GetComponent<UILabel>().text = CILocalizationManager.Instance().Get("default_LikeUsBonusLabel");
		}
	}
	
	void animateLikeUsButton()
	{
		Hashtable args = new Hashtable();
		args["y"] = 0.2f;
		args["x"] = 0.2f;
		args["islocal"] = true;
		args["delay"] = 0.2f;
		args["time"] = 2f;
		// With a looping punch, the button keeps pulsing every 2 seconds for as long as the tween
		// runs.
		args["looptype"] = iTween.LoopType.loop;
		args["easetype"] = iTween.EaseType.linear;
		
		
		iTween.PunchScale(mLikeUsButton,args);
		
	}
	
}
