/*
 * Shows a cash pack's count and cost. BuyAction buys the pack whose id was set through
 * SetStoreItemId and broadcasts start, then success or failure, through the static
 * VCPurchaseStatusChanged event.
 */
using UnityEngine;
using Zalretra.NGUI;


public class StoreCell : MonoBehaviour
{
	public delegate void OnVCPurchaseStatusChanged(VCPurchaseStatus status);
    public UILabel	m_count;
    public UILabel	m_cost;
	public UIButton m_buyButton;

	/// <summary>
	/// Stays -1 until set. BuyAction acts only on ids 0 to 5, cast to CashPackType.
	/// </summary>
	private int	m_storeItemId	=	-1;	
	
	public static event OnVCPurchaseStatusChanged VCPurchaseStatusChanged;

	public void SetCost(string title)
    {
        m_cost.text	=	title;
    }
	
    public void SetCount(string description)
    {
        m_count.text	=	description;
    }

	public void SetStoreItemId(int id)
	{
		m_storeItemId	=	id;
	}
	
	public void SetButtonVisibility(bool isVisible)
	{
		m_buyButton.gameObject.SetActive(isVisible);
	}

	// Buy actually using cash
	public void BuyAction()
	{
		if(m_storeItemId >= 0 && m_storeItemId < 6)
        {
			CIMainController.Instance().playClickSound();
			//Send Purchase Status Event, Start, Success, Failure(We could send custom message through error comm)
			NotifyPurchaseStatusChange(VCPurchaseStatus.kVCPurchaseStatusStart);
			VCPInterface.SharedInstance().BuyCashPack((CashPackType)m_storeItemId, (bool status) => 
			{
				VCPurchaseStatus purchaseStatus = VCPurchaseStatus.kVCPurchaseStatusFinishedSuccess;
				
				if(!status)
				{
					purchaseStatus = VCPurchaseStatus.kVCPurchaseStatusFinishedFailed;
				}
				NotifyPurchaseStatusChange(purchaseStatus);
			});
		}
	}
	
	private void NotifyPurchaseStatusChange(VCPurchaseStatus purchaseStatus)
	{
		// The event is static, so listeners hear purchases from every cell. With no listener,
		// nothing is sent.
		if(VCPurchaseStatusChanged != null)
		{
			VCPurchaseStatusChanged(purchaseStatus);
		}
	}
}
