/*
 * Turns a launch link into a one-time reward. Awake and each resume read the launch URL from
 * FacebookInterface and pass it to HandleAppLink. HandleAppLink takes a numeric reward id from the
 * link and skips ids already in the player's "redeem_offers" progress list. Otherwise it asks the
 * server to redeem the id, and RedeemOfferHandler grants each returned benefit. Bolts go into
 * "cash_balance" and other packs go to PowerupManager. The id is then recorded in "redeem_offers",
 * a congratulation alert is shown and an analytics event is logged.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Zalretra.LocalizationManager;
using Zalretra.GamePlayer;

public class AppLinkInterface : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so the most recently woken instance replaces any earlier one.
	/// </summary>
	static AppLinkInterface s_globalRef = null;

	/// <summary>
	/// An empty launch URL means the app was not opened from a link, so nothing is redeemed.
	/// </summary>
	void Awake() {
		s_globalRef = this;
		DontDestroyOnLoad(this);
		string message = FacebookInterface.SharedInstance().getLaunchUrl ();
		if (!message.Equals (string.Empty)) {
			HandleAppLink(message);
		}
	}

	/// <summary>
	/// Runs only on resume (pauseStatus false). A link that arrives while the app is in the
	/// background is handled here, and repeats are stopped only by the redeemed-offers check in
	/// HandleAppLink.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {
		if (!pauseStatus) {
			string message = FacebookInterface.SharedInstance().getLaunchUrl ();
			if (!message.Equals (string.Empty)) {
				HandleAppLink(message);
			}
		}
	}

	// each reward can be used only once
	public void HandleAppLink (string message) {
		DebugUtility.Log("!@#$ Applink " + message);
		int rewardId = 0;
		//break the passed message in to dictionary
		Dictionary<string, object> eventData = MiniJSON.Json.Deserialize(WWW.UnEscapeURL(message)) as Dictionary<string, object>;

		// Only the text after the first '=' and before the next '&' is used, whatever the key is
		// called. For example, "reward=12&src=fb" splits into ["reward", "12&src", "fb"], which
		// gives "12" and rewardId 12.
		string decodeUrl = WWW.UnEscapeURL (message);
		String [] idInfo = decodeUrl.Split (new String[]{"="}, StringSplitOptions.None);
		if (idInfo.Length > 1) {
			string restInfo = idInfo [1];
			string rId = restInfo.Split (new String[]{"&"}, StringSplitOptions.None)[0];
			// Non-numeric text leaves rewardId at 0, and the rewardId > 0 check below then blocks
			// any server call.
			if (!int.TryParse (rId, out rewardId)) {
				rewardId = 0;
			}
			DebugUtility.Log("reward id from url scheme is " + rId.ToString());
		}

		bool bOfferRedeemed = false;

		// The list is null until a reward has been stored under "redeem_offers", so a missing list
		// counts as not redeemed.
		List<object> rewardedOffersList = CIGamePlayer.Instance().GetListInProgress("redeem_offers");
		if (rewardedOffersList != null) {
			if (rewardedOffersList.Contains (rewardId)) {
				bOfferRedeemed = true;
			}
		}

		if (rewardId > 0 && !bOfferRedeemed) {
			ServerInterface.SharedInstance().RedeemOffer(rewardId, 
							res => {RedeemOfferHandler(res, rewardId);});
		}
	}
	
	/// <summary>
	/// Splits the part after the first '?' on '&amp;' and then on '='. Pairs without '=' are
	/// dropped, and a URL with no '?' returns null. For example, "p?a=1&amp;b" gives {a:1}, so
	/// asking for "b" returns null. A key that appears twice makes ToDictionary throw
	/// ArgumentException.
	/// </summary>
	string GetValueForKeyInURL(string url, string key) {
		string returnValue = null;
		string[] urlParts = url.Split(new char[]{'?'});
		if (urlParts.Length < 2) {
			return returnValue;
		}
		Dictionary<string, string> dictionary = urlParts[1].Split(new char[]{'&'})
				.Select(x => x.Split(new char[]{'='})).Where(y => y.Length > 1).ToDictionary(y => y[0], y => y[1]);
		
		if (dictionary.ContainsKey(key)) {
			returnValue = dictionary[key];
		}
		
		return returnValue;
	}

	/// <summary>
	/// On a failed response nothing is recorded, so the same reward can be tried again when the
	/// link is seen next time.
	/// </summary>
	void RedeemOfferHandler(ServerResponse response, int rewardId) {
		if(response.m_status == eResponseStatus.Success)
		{
			DebugUtility.Log("Redeeming Offer");
			Dictionary<string, object> responseData = response.m_data as Dictionary<string, object>;
			List<object> benefitsLst = responseData["benefits"] as List<object>;
			for (int i=0; i < benefitsLst.Count; i++) {
				Dictionary<string, object> benefitData = benefitsLst [i] as Dictionary<string, object>;
				string packId = benefitData ["pack_id"] as string;
				// Going through Convert.ToDecimal accepts any boxed numeric type from the parsed
				// response, such as a long 5 or a double 5.0, before the cast to int.
				int count = (int)Convert.ToDecimal (benefitData ["count"]);
				PowerupManager pwrMgr = PowerupManager.SharedInstance ();

				int id = pwrMgr.GetPowerupWithProductId (packId);
				// Any pack id that contains "bolts" takes this branch even if a powerup id exists.
				// Other packs are granted only when PowerupManager knows the id (not -1), and
				// unknown packs are skipped without being recorded.
				if (packId.Contains ("bolts")) {
					// The reward id is added once for each granted benefit, not once per response.
					CIGamePlayer.Instance ().AddItemToListInProgress("redeem_offers", rewardId);
					ShowCongratulationAlertForBolts (count);
				}
				else if ( id != -1) { // bolts will not fall here
					DebugUtility.Log(String.Format("DeepLink Spl Offer: {0} : {1}", id.ToString(), count.ToString()));
					pwrMgr.AddPowerup(id, count);
					CIGamePlayer.Instance ().AddItemToListInProgress("redeem_offers", rewardId);
					ShowCongratulationAlert(id, count);
				}
			}
			
			LogFBOfferEvent(rewardId);
		}
		
	}

	/// <summary>
	/// The bolts are credited to "cash_balance" before the alert is built, so they are granted even
	/// when no AlertController is available.
	/// </summary>
	void ShowCongratulationAlertForBolts(int count) {
		int currentCashBalance = CIGamePlayer.Instance ().GetIntInProgress ("cash_balance", 0);
		CIGamePlayer.Instance ().SetIntInProgress ("cash_balance", currentCashBalance + count);
		
		AlertController alert = AlertController.SharedInstance();
		
		if (null != alert) {
			string tag = "bolt";
			string actualAlertContent = CILocalizationManager.Instance().Get("fb_login_message");
			string msgStr = String.Format(actualAlertContent, count, CILocalizationManager.Instance().Get("Bolts"));
			string titleStr = CILocalizationManager.Instance().Get("congrats");
			string okStr = CILocalizationManager.Instance().Get("ok");
			
			string normalImgName ="Bolts_header";
			
			// boltCredited is passed as the close callback, so the level map's bolt label
			// refreshes after the player dismisses the alert.
			alert.InitAlertWithImage(titleStr, msgStr, tag, CILocalizationManager.Instance().Get(normalImgName),
			                         boltCredited, null, okStr, null, count, AlertCloseButtonStatus.kDisplayClose);
			
			alert.m_alertType = AlertType.kAlertTypeWithImage;
			alert.Show();
		}
	}
	
	/// <summary>
	/// Looks the level map up by its "levelMap" tag and does nothing when that object or its
	/// controller is absent, for example outside the map scene.
	/// </summary>
	void boltCredited(AlertCloseStatus status) {
		GameObject levelMap = GameObject.FindGameObjectWithTag ("levelMap");
		if (levelMap != null) {
			CILevelMapController levelMapController = levelMap.GetComponent<CILevelMapController> ();
			if (levelMapController != null) {
				levelMapController.UpdateBoltNumberLabel ();
			}
		}
	}

	void ShowCongratulationAlert(int id,int count)
	{
		PowerupManager pwrMgr = PowerupManager.SharedInstance();
		string name = pwrMgr.GetPowerupValue(id, PowerupParam.kPowerupParamName) as string;
		string image = pwrMgr.GetPowerupValue(id, PowerupParam.kPowerupParamImage) as string;		
		// The alert image name is the powerup's image name with "_normal" appended.
		string imageName = image + "_normal";
		
		AlertController alert= AlertController.SharedInstance ();
		if(null != alert)
		{
			string actualAlertContent = CILocalizationManager.Instance ().Get ("fb_login_message");
			string msgStr = String.Format(actualAlertContent, count, CILocalizationManager.Instance ().Get (name));
			string titleStr = CILocalizationManager.Instance ().Get ("congrats");
			string okStr = CILocalizationManager.Instance().Get("ok");
			alert.InitAlertWithImage (titleStr, msgStr, imageName, CILocalizationManager.Instance().Get(name),
			                          null, null, okStr, null, count, AlertCloseButtonStatus.kDisplayClose);
			alert.m_alertType = AlertType.kAlertTypeWithImage;
			alert.Show();
		}
	}
	
	/// <summary>
	/// Reuses the analytics interface's shared dictionary, so it is cleared first. The key is the
	/// zero-padded level, so level 7 becomes "Level 007", and the value is the offer id.
	/// </summary>
	void LogFBOfferEvent(int offerId)
	{
		FlurryInterface flurryInterface = FlurryInterface.SharedInstance ();
		int levelNumber =  CIGamePlayer.Instance().mCurrentLevel;
		Dictionary<string,string> dict = flurryInterface.FlurryDict;
		dict.Clear();
		string key = "Level " + levelNumber.ToString("000");
		string value = offerId.ToString();
		
		// decoration for A/B testing
		if (GameConfigManager.SharedInstance().GetABTestType() == ABTestType.kTypeB) {
			// In variant B the value gets "_vc" appended; for example, offer 12 is logged as
			// "12_vc".
			value = value+"_vc";
		}
		
		//convert all to lower case
		value = value.ToLower();
		
		dict.Add(key,value);
		flurryInterface.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter,
		                                   FlurryEvent.kFEFacebookOffer,
		                                   levelNumber,
		                                   false);
	}
}
