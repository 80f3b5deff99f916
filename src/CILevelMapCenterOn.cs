/*
 * Scrolls a ScrollRect so a target item lines up with the centre of a reference panel. Awake sizes
 * that panel from the screen's aspect ratio and caches the scroll components. CenterOnItem maps
 * both centres into the view's local space and turns their offset into a normalizedPosition
 * change. It clamps that position unless movement is unrestricted and applies it only when mSnap
 * is set.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class CILevelMapCenterOn : MonoBehaviour 
{
	public bool mSnap = false;
	public RectTransform mPanelForCentering;
	
	
	ScrollRect mScrollRect;
	RectTransform mScrollTransform;
	RectTransform mContent;
	
	void Awake()
	{
		adjustTheScrollPanel();
		mScrollRect = GetComponent<ScrollRect>();
		mScrollTransform = transform as RectTransform;
		mContent = mScrollRect.content;
	}

	public void CenterOnItem (RectTransform target)
	{
		
		Vector3 targetLocalPos = GetWorldPointInWidget (mScrollTransform, GetWidgetWorldPoint (target));
		Vector3 panelLocalPos = GetWorldPointInWidget (mScrollTransform, GetWidgetWorldPoint (mPanelForCentering));
		// Panel centre minus target centre in view space; a target 100 units above the panel gives
		// y = -100.
		Vector3 pos = panelLocalPos - targetLocalPos;
		
		pos.z = 0f;

		// Clamp the scroll position
		if (!mScrollRect.horizontal) pos.x = 0f;
		if (!mScrollRect.vertical) pos.y = 0f;
		
		
		DebugUtility.Log ("Difference: " + pos);


		// Calculate the normalized position
		Vector2 normalizedPosition;
		try {
			// Divides by the scrollable range: content 2000 tall in an 800 viewport gives 1200, so
			// an offset of 300 becomes 0.25.
			normalizedPosition = new Vector2 (pos.x / (mContent.rect.size.x - mScrollTransform.rect.size.x), pos.y / (mContent.rect.size.y - mScrollTransform.rect.size.y));
		}
		catch {
			normalizedPosition = Vector3.zero;
		}


		DebugUtility.Log ("Normalized difference: " + normalizedPosition);
		Vector2 newNormPos = mScrollRect.normalizedPosition - normalizedPosition;
		DebugUtility.Log ("New normalized position: " + newNormPos);


		// Clamp the scroll position
		if (mScrollRect.movementType != ScrollRect.MovementType.Unrestricted)
		{
			newNormPos.x = Mathf.Clamp01 (newNormPos.x);
			newNormPos.y = Mathf.Clamp01 (newNormPos.y);
			DebugUtility.Log ("Clamped normalized position: " + newNormPos);
		}
		
		if(mSnap)
		{
			mScrollRect.normalizedPosition = newNormPos;
		}
		else
		{
		}
	}
	
	
	private Vector3 GetWidgetWorldPoint (RectTransform target)
	{
		// Calculate the target's world-space corner (we assume it's centered on the target)
		
		
		Vector3 pivotOffset = new Vector3 ((0.5f - target.pivot.x) * target.rect.size.x, (0.5f - target.pivot.y) * target.rect.size.y, 0f);
		// pivotOffset moves from pivot to centre: pivot 0 on a 200-wide rect adds 100, so centres
		// are compared whatever the pivot.
		Vector3 localPos = target.localPosition + pivotOffset;
		return target.parent.TransformPoint (localPos);
		
	}
	
	
	private Vector3 GetWorldPointInWidget (RectTransform target, Vector3 worldPoint)
	{
		
		return target.InverseTransformPoint (worldPoint);
		// Move the checked target into the panel's local coordinate system
		
	}

	/// <summary>
	/// Adjusts the scroll panel heightwise.
	/// </summary>
	void adjustTheScrollPanel()
	{
		// Short side over long side gives the same ratio in portrait and landscape; 1080x1920
		// gives 0.5625, below 0.6, so the panel becomes 500x500, while ratios of 0.7 and up get
		// 770x799.
		int width  = (Screen.width > Screen.height) ? Screen.height : Screen.width;
		int height = (Screen.width > Screen.height) ? Screen.width  : Screen.height;

		float ratio = (float)width / (float)height;

		if(ratio < 0.6f)
		{
			mPanelForCentering.sizeDelta = new Vector2(500f, 500f);
		}
		else if(ratio < 0.7f)
		{
			mPanelForCentering.sizeDelta = new Vector2(500f, 500f);
		}
		else
		{
			mPanelForCentering.sizeDelta = new Vector2(770f, 799f);
		}
	}
}
