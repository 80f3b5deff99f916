/*
 * Configures a set of powerup buttons when the object is enabled, according to m_type: it fills
 * buttons from the engine's powerup list, restores or saves toggle states for the level-begin
 * screen, and sets up an optional combo-pack offer button. PowerupButtonConfigFromServer does the
 * shared work of assigning ids and hiding unused buttons; the in-game list is first reordered by
 * unlock level. After level-begin or in-game setup, the static PowerupButtonConfigDone event is
 * raised so listeners know the buttons are ready. Showing a combo-pack offer also logs two
 * analytics events through a shared parameter dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Zalretra.GamePlayer;
using Zalretra.GameEngine;

public class PowerupButtonController : MonoBehaviour
{
    /// <summary>
    /// Chooses which setup path OnEnable runs and is also written into each configured button's
    /// m_location.
    /// </summary>
    public PowerupConfigType m_type;
    public delegate void OnPowerupButtonConfigDone();
    /// <summary>
    /// Static, so every subscriber hears about every controller instance finishing its setup.
    /// </summary>
    public static event OnPowerupButtonConfigDone PowerupButtonConfigDone;

	public PowerupButton[] m_buttons;
    public PowerupButton m_comboPackButton;

	public void OnEnable () 
	{
		switch(m_type) 
		{
		case PowerupConfigType.kPowerupConfigLevelBegin:
			LevelBeginPowerupButtonConfig();
			break;
		
		case PowerupConfigType.kPowerupConfigInGame:
			InGamePowerupButtonConfig();
			break;
		
		case PowerupConfigType.kPowerupConfigLevelLost:
			LevelLostPowerupButtonConfig();
			break;
		
		default:
			DebugUtility.Log("Invalid PowerupConfigType!!");
			break;
		}

        if (m_comboPackButton != null)
        {
        	// Only the first offer in the list is used, and it is read as a dictionary carrying a
        	// "pack_id" entry.
        	List<object> list = GameConfigManager.SharedInstance().GetComboPackOffers(OfferLocation.kOfferLocationGameScreen);
            bool isComboPackAvailable = false;
            if (list.Count > 0)
            {
                // The button's object is deactivated in both branches; here it is still given the
                // offer's id, location and enabled state.
                m_comboPackButton.gameObject.SetActive(false);
                BoosterOfferIAPDialog.SharedInstance().mShow = true;
                Dictionary<string, object> comboPackDict = (Dictionary<string, object>)list[0];
                // Going through Convert.ToDecimal accepts any boxed numeric type the config holds
                // before truncating to int.
                int comboType = (int)Convert.ToDecimal(comboPackDict["pack_id"]);
                isComboPackAvailable = true;
                m_comboPackButton.SetIsEnabled(isComboPackAvailable);
                m_comboPackButton.m_location = PowerupConfigType.kPowerupConfigComboPack;
                m_comboPackButton.SetButtonId(comboType);

                LogOfferPackShownEvent(comboType);
            }
            else
            {
                m_comboPackButton.gameObject.SetActive(false);
            }
        }
    }

    void OnDisable()
    {
        // Only the level-begin screen persists toggles, and only the first three buttons, so
        // m_buttons must have at least three entries.
        if(m_type == PowerupConfigType.kPowerupConfigLevelBegin)
        {
            for (int i = 0; i < 3; i++)
            {
                if (m_buttons[i].m_isToggleButton && m_buttons[i].IsEnabled())
                {
                    int state = (int)m_buttons[i].GetToggleButtonState();
                    //NOTE: If the toggle button key (is_lb_pwrup_btn) changes, we need to 
                    //      modify PowerupButtonController.LevelBeginPowerupButtonConfig()
                    string key = string.Format("is_lb_pwrup_btn{0}_pressed", m_buttons[i].GetButtonId().ToString());
                    // Stores the toggle state per button id, for example id 5 gives
                    // "is_lb_pwrup_btn5_pressed", which LevelBeginPowerupButtonConfig reads back.
                    PlayerPrefs.SetInt(key, state);
                }
            }
        }
    }

    #region private methods

	/// <summary>
	/// Configures nothing and, unlike the other two setups, does not raise PowerupButtonConfigDone.
	/// </summary>
	void LevelLostPowerupButtonConfig()
	{
	}

	void LevelBeginPowerupButtonConfig()
	{
		// Buttons must receive their ids first, because the toggle keys below are built from
		// GetButtonId.
		PowerupButtonConfigFromServer(0, 3);

		for (int i = 0; i < 3; i++)
		{
			if (m_buttons[i].m_isToggleButton && m_buttons[i].IsEnabled())
			{
				//NOTE: If the toggle button key (is_lb_pwrup_btn) changes, we need to 
				//      modify PowerupButtonController.OnDisable()
				string key = string.Format("is_lb_pwrup_btn{0}_pressed", m_buttons[i].GetButtonId().ToString());
				// A missing key defaults to 1, so a toggle button starts pressed until a different
				// state has been saved.
				int state = PlayerPrefs.GetInt(key, 1);
				if (state == 1)
				{
					m_buttons[i].ToggleOnStartUp();
				}
			}
		}

		NotifyConfigDone();
	}

	void InGamePowerupButtonConfig()
	{
		PowerupButtonConfigFromServer(0, m_buttons.Length);

		NotifyConfigDone();
    }

    /// <summary>
    /// Bubble-sorts the ids in place by the unlock level of their absolute value, with id 107
    /// forced to level 2000. Swapping only on a strictly greater level keeps equal levels in their
    /// original order. Each pass remembers its last swap position, so later passes stop there.
    /// Example with levels [5, 2000, 3]: pass one swaps the last pair to give [5, 3, 2000] and
    /// stops at 2; pass two gives [3, 5, 2000] and stops at 1; the third pass makes no swaps and
    /// ends the loop.
    /// </summary>
    private List<object> sortedInGameBoosterList(List<object> inList)
    {
        int count = inList.Count;
        int newn = 0;
        do
        {
            newn = 0;
            for (int i = 1; i <= count - 1; i++)
            {
                int prev = (int)Convert.ToDecimal(inList[i - 1]);
                prev = Math.Abs(prev);
                int prevObjectLevel = PowerupManager.SharedInstance().GetUnlockLevelForPowerup(prev);

                if (prev == -107 || prev == 107)
                {
                    prevObjectLevel = 2000;
                }
                
                int cur = (int)Convert.ToDecimal(inList[i]);
                cur = Math.Abs(cur);
                int curObjectLevel = PowerupManager.SharedInstance().GetUnlockLevelForPowerup(cur);
                
                if (cur == -107 || cur == 107)
                {
                    curObjectLevel = 2000;
                }
                
                if(prevObjectLevel > curObjectLevel)
                {
                    // swap them
                    object tmp = inList[i-1];
                    inList[i-1] = inList[i];
                    inList[i] = tmp;
                    newn = i;
                }
            }
            count = newn;
        } while(count > 0);
        
        return inList;
    }

	void PowerupButtonConfigFromServer(int startIndex, int buttonCount)
	{
		List<object> powerups = CIGameEngine.Instance().getPowerupConfig(m_type);
        if (m_type == PowerupConfigType.kPowerupConfigInGame) powerups = sortedInGameBoosterList(powerups); 
		// Fills buttons from startIndex and stops at whichever runs out first: powerups, buttons
		// or the requested count.
		for (int i = startIndex; (i < powerups.Count && i < m_buttons.Length && i < startIndex + buttonCount); i++)
		{
			int powerupId = (int)Convert.ToDecimal(powerups[i]);
			m_buttons[i].gameObject.SetActive(true);
			m_buttons[i].SetIsEnabled(true);
			m_buttons[i].m_location = m_type;
			m_buttons[i].SetButtonId(powerupId);
		}

		//Disable left-over buttons
		if (powerups.Count < startIndex + buttonCount && m_buttons.Length >= startIndex + buttonCount)
		{
			for (int i = powerups.Count; i < startIndex + buttonCount; i++)
			{
				int powerupId = 1021;
				m_buttons[i].gameObject.SetActive(false);
				m_buttons[i].SetIsEnabled(false);
				m_buttons[i].m_location = m_type;
				m_buttons[i].SetButtonId(powerupId);
			}
		}
	}

	/// <summary>
	/// Coroutine that waits the given seconds and then calls a method by name on this object;
	/// DontRequireReceiver means a missing method is not reported as an error.
	/// </summary>
	IEnumerator InvokeAfterDelay(string methodName, int parameter, float delay)
	{
		yield return new WaitForSeconds(delay);
		SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
	}
	
	void NotifyConfigDone()
	{
		if (PowerupButtonConfigDone != null)
		{
			PowerupButtonConfigDone();
		}
	}

    /// <summary>
    /// Sends two analytics events that reuse the interface's shared FlurryDict, so it is cleared
    /// before each fill. The level key is padded to three digits, for example level 7 gives "Level
    /// 007". The second event swaps key and value, putting the lower-cased offer description in the
    /// key.
    /// </summary>
    private void LogOfferPackShownEvent(int comboType)
    {
        //log flurry event 
        FlurryInterface flurryInstance = FlurryInterface.SharedInstance();
        int _level = CIGamePlayer.Instance().mCurrentLevel;
        Dictionary<string, string> logDict = flurryInstance.FlurryDict;
        logDict.Clear();
        string key = "Level " + _level.ToString("000");
        string val = PowerupManager.SharedInstance().GetFlurryParameterForComboPack(comboType);
        val += BoosterOfferIAPDialog.SharedInstance().getOfferSegment();
        val = val.ToLower();
        logDict.Add(key, val);
        flurryInstance.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEOfferPackShown, _level, false);

        //log new flurry event 
        val = PowerupManager.SharedInstance().GetFlurryParameterForComboPack(comboType);
        val += PowerupManager.SharedInstance().getOffersForFlurry();
        val += PowerupManager.SharedInstance().GetPowerupValue(BoosterOfferIAPDialog.SharedInstance().getOfferID(), PowerupParam.kPowerupParamPrice);
        val += BoosterOfferIAPDialog.SharedInstance().getOfferSegment();
        val += BoosterOfferIAPDialog.SharedInstance().getOfferLocationString();
        val = val.ToLower();
        logDict.Clear();
        logDict.Add(val, key);
        flurryInstance.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter,
                                          FlurryEvent.kFEN_Offer_Pack_Shown, _level, false);
    }
    #endregion
}
