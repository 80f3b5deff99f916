/*
 * Shows how many of one powerup the player holds on a label and sprite, and hides both when the
 * count is below one. A fresh count is fetched when the id is set and whenever PowerupManager
 * reports a change for that id.
 */
using UnityEngine;
using System;

[RequireComponent (typeof (UILabel))]
public class PowerupTag : MonoBehaviour 
{
	public UILabel m_label;
	public UISprite m_sprite;
	
	private int m_powerupId = 0;

	// Use this for initialization
	void Start ()
	{
		if(null == m_label)
		{
			m_label = gameObject.GetComponent<UILabel>();
		}
		
		if(null == m_sprite)
		{
			m_sprite = gameObject.GetComponent<UISprite>();
		}
	}
	
	void OnEnable ()
	{
		PowerupManager.PowerupCountChanged += OnPowerupCountChanged;
	}
	
	void OnDisable ()
	{
		PowerupManager.PowerupCountChanged -= OnPowerupCountChanged;
	}

	public void UpdateTag ()
	{
		// Start is run again so the label and sprite are resolved even if this is called before
		// Unity has run Start.
		Start();

		// Id 1021 and negative ids hide the tag without asking the manager.
		if((1021 == m_powerupId) || (0 > m_powerupId))
		{
			SetIsVisible(false);	
		}
		else
		{
			// The stored value goes through decimal and is truncated to int, so 2.7 would show as
			// 2.
			int powerupFromDb = (int)Convert.ToDecimal(PowerupManager.SharedInstance().GetPowerupValue(Mathf.Abs(m_powerupId), PowerupParam.kPowerupParamValue));
	
			if(1 > powerupFromDb)
			{
				SetIsVisible(false);
			}
			else
			{
				SetIsVisible(true);
				m_label.text = powerupFromDb.ToString();
			}
		}
	}

	public void SetButtonId (int id)
	{
		m_powerupId = id;
		UpdateTag();
	}

	public void SetIsVisible (bool isVisible)
	{
		if(isVisible)
		{	
			m_label.enabled = true;
			m_sprite.enabled = true;
		}
		else
		{
			m_label.enabled = false;
			m_sprite.enabled = false;
		}
	}
	
	public void OnPowerupCountChanged (int powerupId, int newValue)
	{
		if(m_powerupId == powerupId)
		{
			UpdateTag();
		}
	}
}
