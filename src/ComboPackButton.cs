/*
 * Drives a button for the first combo pack offer at a location. Start and setComboPackVariable
 * read that offer's pack_id, pass it through ValidateButtonId and store it together with the combo
 * pack config type for the click. Every frame, Update copies the offer's remaining time into the
 * label; once the dialog reports that the offer should not show, it shrinks the button and
 * deactivates it. A click opens the purchase dialog for the stored id unless the player is
 * animating.
 */
using UnityEngine;
using Zalretra.GamePlayer;

public class ComboPackButton : MonoBehaviour
{
	/// <summary>
	/// Stays 0 when no offer exists at the location, because neither setter assigns it in that
	/// case.
	/// </summary>
	private int m_powerupId;
	public UILabel mTimeRemaining;
	public PowerupConfigType m_location;

    public OfferLocation mOfferLocation;

	void Start()
	{
        BoosterOfferIAPDialog.SharedInstance().setOfferLocation(mOfferLocation);
        System.Collections.Generic.List<object>     offers              = GameConfigManager.SharedInstance().GetComboPackOffers(mOfferLocation);

		if (offers.Count > 0)
    	{
			System.Collections.Generic.Dictionary<string, object>   comboPackDictionary     = offers[0] as System.Collections.Generic.Dictionary<string, object>;
			// The value goes through decimal and is truncated to int, so a pack_id of 12.9 becomes
			// 12.
			int                                                     packID                  = (int)System.Convert.ToDecimal(comboPackDictionary["pack_id"]);
			m_location      = PowerupConfigType.kPowerupConfigComboPack;
			m_powerupId     = ValidateButtonId(packID);
    	}
	}
	
	public int setComboPackVariable(OfferLocation location)
	{
		System.Collections.Generic.List<object>     offers              = GameConfigManager.SharedInstance().GetComboPackOffers(location);

		if (offers.Count > 0)
    	{
			System.Collections.Generic.Dictionary<string, object>   comboPackDictionary     = offers[0] as System.Collections.Generic.Dictionary<string, object>;
			int                                                     packID                  = (int)System.Convert.ToDecimal(comboPackDictionary["pack_id"]);
			m_location      = PowerupConfigType.kPowerupConfigComboPack;
			m_powerupId     = ValidateButtonId(packID);
    	}
		// With no offers this returns whatever the field already held, which is 0 if nothing was
		// assigned before.
		return m_powerupId;
	}
	
	void Update()
	{
		if (gameObject.activeSelf)
		{
			bool _shouldShow = false;
			
			mTimeRemaining.text = BoosterOfferIAPDialog.SharedInstance().getOfferRemainingTime(ref _shouldShow);
			
			if(_shouldShow)
			{
				gameObject.SetActive(true);
				gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
			}
			else
				_shouldShow = false;
			
			if(!_shouldShow)
			{
				// hideComboPack runs when the scale reaches zero and deactivates the object, which
				// ends these per-frame checks.
				iTween.ScaleTo(gameObject, iTween.Hash("x", 0, "y", 0, "time", 0.8, "oncomplete", "hideComboPack", "oncompletetarget", gameObject));
			}
		}
	}
	
	private void hideComboPack()
	{
		gameObject.SetActive(false);
	}
	
	private int ValidateButtonId( int buttonId )
	{
		int         returnId = buttonId;
		
		// Check for locked power-ups
		if (buttonId != 1021 && buttonId < 0)
		{
			// Only negative ids reach here. For -7 the key is powerup_7_unlock: a stored 1 turns
			// the id into 7, otherwise -7 is returned unchanged.
			string      powerupUnlockKey    = string.Format("powerup_{0}_unlock", Mathf.Abs(buttonId).ToString());
	
			if (PlayerPrefs.GetInt(powerupUnlockKey, 0) == 1)
			{
				returnId = Mathf.Abs(buttonId);
			}
		}
		return returnId;
	}
	
	public void OnClick()
	{
		if(CIGamePlayer.Instance().isAnimating())
			return;
		
		ComboPackHandler();
	}

	private void ComboPackHandler() {
		BoosterOfferIAPDialog.SharedInstance().mShow = true;
		PowerupManager.SharedInstance().ShowBuyDialogForPowerup(m_powerupId, m_location, null);
	}
}
