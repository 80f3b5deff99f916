/*
 * Holds the UI for one offer in the store: discounted and actual prices, item count and purchase
 * status. A buy tap is passed to a callback set through SetBuyCallback. PurchaseAction hides the
 * buy button and starts the loading indicator after that callback has run. StopAnimating hides the
 * indicator again, so the purchase flow is expected to call it when it finishes. Until a callback
 * is set, taps do nothing.
 */
using UnityEngine;

public class OfferStoreCell : MonoBehaviour
{
	public delegate void PurchaseActionDelegate();
	public UILabel m_discountedPriceLabel;
	public UILabel m_actualPriceLabel;
	public UILabel m_count;
	public UILabel m_status;
	public GameObject mButton;
	public GameObject mOfferBanner;
	public ActivityIndicator mLoading;
	
	private PurchaseActionDelegate	mPurchaseCallBack = null;

	public void SetDiscountedPrice(string title)
    {
		m_discountedPriceLabel.gameObject.SetActive(true);
        m_discountedPriceLabel.text	=	title;
    }

	public void SetActualPrice(string title)
    {
		m_actualPriceLabel.gameObject.SetActive(true);
        m_actualPriceLabel.text	=	title;
    }

    public void SetCount(string description)
    {
        m_count.text	=	description;
    }

	public void StopAnimating()
	{
		mLoading.gameObject.SetActive(false);
		mLoading.StopAnimating();
	}

	/// <summary>
	/// Only true changes the layout: the button moves to x 135, this cell's sprite widens to 420,
	/// and the banner moves to (-180, 10) with its z kept. False leaves everything as it is.
	/// </summary>
	public void ChangeScale(bool value)
	{
		if (value)
		{
			Vector3 	v3 	= new Vector3(0,0,0);
			
			v3 = mButton.transform.localPosition;
			v3.x = 135;
			mButton.transform.localPosition = v3;
			
			(gameObject.GetComponent<UISprite> () as UISprite).width = 420;
			
			v3 = mOfferBanner.transform.localPosition;
			v3.x = -180;
			v3.y = 10;
			mOfferBanner.transform.localPosition = v3;
		}
	}
	
	/// <summary>
	/// With hideOtherLabel both price labels are hidden. SetDiscountedPrice or SetActualPrice turns
	/// them back on.
	/// </summary>
	public void SetPurchaseStatus(string status, bool hideOtherLabel = false)
	{
		if (hideOtherLabel)
		{
			m_actualPriceLabel.gameObject.SetActive(false);
			m_discountedPriceLabel.gameObject.SetActive(false);
		}
		m_status.text = status;
	}
	
	public void SetBuyCallback(PurchaseActionDelegate callback)
	{
		mPurchaseCallBack = callback;
	}
	
	// Buy actually using cash
	public void PurchaseAction()
	{
        if(null != mPurchaseCallBack)
        {
		CIMainController.Instance().playClickSound();
		// Nothing in this class turns the button back on once a purchase has started.
		mButton.SetActive(false);
        mPurchaseCallBack();
		mLoading.gameObject.SetActive(true);
		mLoading.StartAnimating();
        }
	}
}
