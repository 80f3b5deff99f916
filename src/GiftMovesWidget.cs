/*
 * Forwards enable and disable of this object to the GiftMovesController on its parent, which
 * builds and tears down the gift list.
 */
using UnityEngine;

public class GiftMovesWidget : MonoBehaviour 
{
    GiftMovesController m_giftController;

    /// <summary>
    /// Looks up the controller once and caches it for both callbacks.
    /// </summary>
    void GetGiftController()
    {
        if (null == m_giftController)
        {
            GameObject giftWidget = transform.parent.gameObject;
            m_giftController = giftWidget.GetComponent<GiftMovesController>();
        }
    }

	void OnEnable()
	{
        GetGiftController();
		if(m_giftController != null)
		{
			m_giftController.OnEnableHandler();
		}
	}
	
	void OnDisable()
	{
        GetGiftController();
		if(m_giftController != null)
		{
			m_giftController.OnDisableHandler();
		}
	}
} // GiftMovesWidget
