/*
 * Drives the invite-friends alert: on enable it fills the bonus label from the invite offer, and
 * on request it plays a chained scale-in animation. resetInviteFriendsSprites sets the three
 * sprites to zero scale so that animateInviteFriendsSprite can grow them back to full size. The
 * centered sprite scales first, then the left and right sprites together, then the OK button
 * starts a looping wobble. The player's animating flag is set to true at the start of the chain
 * and cleared when the last step runs.
 */
using System;
using UnityEngine;
using System.Collections;
using Zalretra.Utilities;
using Zalretra.GameEngine;
using Zalretra.LocalizationManager;
using Zalretra.GamePlayer;
using System.Collections.Generic;

public class InviteFriendAlertAnimation : MonoBehaviour
{
	public GameObject mCenteredSprite;
	public GameObject mLeftSprite;
	public GameObject mRightSprite;
	public GameObject mOkButton;
	public GameObject mInviteBonusLabel;
    public GameObject mBolts;
    public GameObject mBoltCount;

    public void OnEnable()
    {
        // Runs each time the alert is enabled, so the label reflects the offer as it stands when
        // the alert opens.
        if(CIUtilities.isInviteFriendsOfferAvailable())
        {
			string boltsCountString = CIUtilities.getInviteFriendsBonusCount().ToString();
            string bonusMessage = CILocalizationManager.Instance().Get("invite_bonus_message2");
			
            // The bonus count is substituted into the localized template through string.Format,
            // and the same count string is shown beside the bolts icon.
            mInviteBonusLabel.GetComponent<UILabel>().text = string.Format(bonusMessage, boltsCountString);
            mBolts.SetActive(true);
            mBoltCount.GetComponent<UILabel>().text = boltsCountString;
        }
        else
        {
            mBolts.SetActive(false);
            // With no offer, the bolts icon is hidden and a fixed localized label is shown
            // instead.
            mInviteBonusLabel.GetComponent<UILabel>().text = CILocalizationManager.Instance().Get("default_inviteBonusLabel");
        }
    }

    string getInviteBonusDesc()
    {
        string inviteBonusDesc = string.Empty;

        // Only the first entry of the invite_bonus list in the game settings is read.
        List<object> inviteBonusList = (List<object>)CIGameEngine.Instance().mGameSettings["invite_bonus"];
        if(inviteBonusList.Count > 0)
        {
            Dictionary<string, object> bonusDict = (Dictionary<string, object>)inviteBonusList[0];

            string productID = bonusDict["pack_id"] as string;
            // A result of -1 marks a product id that maps to no powerup.
            int powerupID = PowerupManager.SharedInstance().GetPowerupWithProductId(productID);
            // Builds a text only for bolt packs or known powerups; any other pack leaves the
            // result empty. For example, count 5 on a pack id containing "bolts" yields "5 "
            // followed by the localized "Bolts".
            if(powerupID != -1 || productID.Contains("bolts"))
            {
                int offerCount = Convert.ToInt32(bonusDict["count"]);
                if(productID.Contains("bolts"))
                    inviteBonusDesc = offerCount + " "  + CILocalizationManager.Instance().Get("Bolts");
                else
                {
                    string powerupName = PowerupManager.SharedInstance().GetPowerupValue(powerupID, PowerupParam.kPowerupParamName) as string;
                    inviteBonusDesc = offerCount + " " + CILocalizationManager.Instance().Get(powerupName);
                }

            }
        }

        return inviteBonusDesc;
    }

	public void animateInviteFriendsSprite()
	{
		CIGamePlayer.Instance().setAnimating(true);
		animateCenteredSprite();
	}

	void animateCenteredSprite()
	{
		Hashtable args = new Hashtable();
		args["time"] = 0.8f;
		args["delay"] = 0.1f;
		args["x"] = 1.0f;
		args["y"] = 1.0f;
		// iTween calls the completion method by its name on this object, so renaming
		// animateOtherTwoSprites breaks the chain.
		args["oncomplete"] = "animateOtherTwoSprites";
		args["oncompletetarget"] = gameObject;
		
		iTween.ScaleTo(mCenteredSprite, args);
	}
	
	void animateOtherTwoSprites()
	{
		Hashtable args = new Hashtable();
		args["time"] = 0.8f;
		args["x"] = 1.0f;
		args["y"] = 1.0f;
		args["oncomplete"] = "inviteFriendsAnimationCompleted";
		args["oncompletetarget"] = gameObject;
		
		iTween.ScaleTo(mLeftSprite, args);
		// Both side sprites share one args table, so each tween sends its own completion message.
		iTween.ScaleTo(mRightSprite, args);
	}

	void inviteFriendsAnimationCompleted()
	{
		// The OK button's punch rotation loops ping-pong, so it keeps wobbling after the chain
		// ends.
		iTween.PunchRotation(mOkButton, iTween.Hash("z", 5, "time", 1.5, "looptype", "pingPong", "delay", 0.2f));
		CIGamePlayer.Instance().setAnimating(false);
	}

	public void resetInviteFriendsSprites()
	{
		// Call this before animateInviteFriendsSprite, because the ScaleTo tweens only show growth
		// when they start from zero.
		mCenteredSprite.transform.localScale = new Vector3(0,0,0);
		mLeftSprite.transform.localScale = new Vector3(0,0,0);
        mRightSprite.transform.localScale = new Vector3(0,0,0);
	}
}
