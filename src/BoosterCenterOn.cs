using UnityEngine;

/// <summary>
/// Attaching this script to an object will center the UIScrollView on the child item that is closest to the panel's center.
/// And if scaling is turned on, it'll set that object's scale as desired.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Booster Center On")]
public class BoosterCenterOn : MonoBehaviour
{
	/// <summary>
	/// Centres the scroll view on the child nearest the panel centre. With ScaleOnCenter, it also
	/// enlarges that child and moves and enlarges its caption.
	/// </summary>
	public delegate void OnCenterCallback(GameObject centeredObject);
	
	public float ScaleWidth=1f;
	
	public float ScaleHeight=1f;
	
	public bool ScaleOnCenter=false;
    
	
	public float springStrength = 8f;
   
   
	public float nextPageThreshold = 0f;

	public SpringPanel.OnFinished onFinished;

	public OnCenterCallback onCenter;

	UIScrollView mScrollView;
	GameObject mCenteredObject;
	

    public GameObject centeredObject { get { return mCenteredObject; } }
    
	/// <summary>
	/// Automatically find the scroll view and determine the constraint.
	/// </summary>

	void Start () { Recenter(); }

	/// <summary>
	/// Reclaims the centring slot on the scroll view when re-enabled. OnDisable clears
	/// centerOnChild, not centerOnBooster.
	/// </summary>
	void OnEnable () { if (mScrollView) { mScrollView.centerOnBooster = this; Recenter(); } }

	void OnDisable () { if (mScrollView) mScrollView.centerOnChild = null; }

	/// <summary>
	/// Detect horizontal / vertical drag events.
	/// </summary>

	void OnDragFinished ()
    { 
       if (enabled) Recenter();
    }

	/// <summary>
	/// The threshold is kept non-negative because both signs of the drag are compared against it.
	/// </summary>
	void OnValidate () { nextPageThreshold = Mathf.Abs(nextPageThreshold); }

	/// <summary>
	/// Recenter the draggable list on the center-most child.
	/// </summary>
	[ContextMenu("Execute")]
	public void Recenter ()
	{
		if (mScrollView == null)
		{
			// The first call finds the scroll view and hooks drag-finished events on it and on its
			// scroll bars. If none is found, the component disables itself.
			mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);

			if (mScrollView == null)
			{
				Debug.LogWarning(GetType() + " requires " + typeof(UIScrollView) + " on a parent object in order to work", this);
				enabled = false;
				return;
			}
			else if (mScrollView)
			{
				mScrollView.centerOnBooster = this;
				mScrollView.onDragFinished += OnDragFinished;
			}
			
			if (mScrollView.horizontalScrollBar != null)
			{
				mScrollView.horizontalScrollBar.onDragFinished += OnDragFinished;
			}

			if (mScrollView.verticalScrollBar != null)
			{
				mScrollView.verticalScrollBar.onDragFinished += OnDragFinished;
			}
		}

		// If there is no panel, there is nothing to do.
		if (mScrollView.panel == null) return;
		
		// Determine what the visible area looks like.
		Vector3[] corners = mScrollView.panel.worldCorners;
		Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
		
		Vector3 pickingPoint = panelCenter;

		// Determine offset based on the scroll momentum
		Vector3 co = mScrollView.currentMomentum * mScrollView.momentumAmount;
		// Momentum is dampened so a fling picks an item a little ahead of where the view is now.
		Vector3 dampenedOffset = NGUIMath.SpringDampen(ref co, 9f, 2f);

		// Offset the picking center by the same amount the scroll view has already moved
		pickingPoint -= dampenedOffset * 0.01f;

		// Get the list of items to work with
		Transform trans = transform;

        // With no children there is nothing to centre, and mCenteredObject is left unchanged.
        if (trans.childCount == 0) return;
        
		// Find the most centered object
		float min = float.MaxValue;
		Transform closest = null;
		int closestIdx = 0;
		int closestItemIdx = 0;
		// trnsIndex counts only active children, so it indexes the grid list, while closestIdx
		// indexes all children.
		int trnsIndex = 0;
		int childCount = trans.childCount;

		for (int i = 0; i < childCount; ++i)
		{
			Transform t = trans.GetChild(i);

			// disabled object don't matter
			if (!t.gameObject.activeInHierarchy) continue;

			// Calculate the distance to the pivot point
			float sqrDist = Vector3.SqrMagnitude(t.position - pickingPoint);

			// If this item is closer than the last one, remember it

			if (sqrDist < min)
			{
				min = sqrDist;
				closest = t;
				closestIdx = i;
				closestItemIdx = trnsIndex;
			}

			++trnsIndex;
		}
		
		//Check for back slide
		if (nextPageThreshold > 0f &&
			UICamera.currentTouch != null && mCenteredObject != null &&
			mCenteredObject.transform == trans.GetChild(closestIdx))
		{
			Vector2 totalDelta = UICamera.currentTouch.totalDelta;
			float totalDeltaFloat = 0f;

			switch (mScrollView.movement)
			{
				case UIScrollView.Movement.Horizontal:
					totalDeltaFloat = totalDelta.x;
					break;
				case UIScrollView.Movement.Vertical:
					totalDeltaFloat = totalDelta.y;
					break;
				default:
					totalDeltaFloat = totalDelta.magnitude;
					break;
			}

			if (Mathf.Abs(totalDeltaFloat) > nextPageThreshold)
			{
				UIGrid grid = GetComponent<UIGrid>();
				if (grid != null && grid.sorting != UIGrid.Sorting.None)
				{
					var childList = grid.GetChildList();
					// A positive drag goes to the previous item and a negative drag to the next.
					// Both clamp at the ends of the list.
					if (totalDeltaFloat > nextPageThreshold)
					{
						if (closestItemIdx > 0)
						{
							closest = childList[closestItemIdx - 1];
						}
						else
						{
							closest = childList[0];
						}
					}
					else if (totalDeltaFloat < -nextPageThreshold)
					{
						if (closestItemIdx < childList.Count - 1)
						{
							closest = childList[closestItemIdx + 1];
						}
						else
						{
							closest = childList[childList.Count - 1];
						}
					}
				}
                else
				{
					Debug.LogWarning("Next Page Threshold requires a sorted UIGrid in order to work properly", this);
				}
			}
		}
		
		// Center the panel over the most centered object
		CenterOn(closest, panelCenter);
	}

	/// <summary>
	/// Center the panel over the specified target.
	/// </summary>
	
	void CenterOn (Transform target, Vector3 panelCenter)
	{
		if (target != null && mScrollView != null && mScrollView.panel != null)
		{
			Transform panelTrans = mScrollView.panel.cachedTransform;
			
 			// Scale 1 is the resting size. Z is 0 because iTween here is only given x and y.
 			Vector3 temp_localScale=new Vector3(1, 1, 0);
			// Figure out the difference between the chosen child and the panel's center in local coordinates
			
			if (ScaleOnCenter && mCenteredObject!=null && mCenteredObject!=target.gameObject)
			{
				
				Vector3 tempPosition=new Vector3(0,0,0);
				
				tempPosition=mCenteredObject.transform.GetChild(1).transform.localPosition;
			
				tempPosition.y=-60;

           		mCenteredObject.transform.GetChild(1).transform.localPosition=tempPosition;

                mCenteredObject.transform.GetChild(1).GetComponent<UILabel>().fontSize=20;
                
            	iTween.ScaleTo(mCenteredObject.transform.GetChild(0).gameObject,iTween.Hash("x",temp_localScale.x,"y",temp_localScale.y,"time",0.2f,"easetype","linear"));
			}

			if (mCenteredObject!=target.gameObject)
   			{
	    		mCenteredObject = target.gameObject;
        
				if (ScaleOnCenter)
				{
					temp_localScale.x = ScaleWidth;
        		
					temp_localScale.y = ScaleHeight;
				
					Vector3 tempPosition=new Vector3(0,0,0);
					
					tempPosition=mCenteredObject.transform.GetChild(1).transform.localPosition;
				
					// The newly centred item has its caption moved to y -110 at size 25 while its
					// art scales up over 0.2 seconds.
					tempPosition.y=-110;
	
	           		mCenteredObject.transform.GetChild(1).transform.localPosition=tempPosition;

                    mCenteredObject.transform.GetChild(1).GetComponent<UILabel>().fontSize=25;
                
                	iTween.ScaleTo(mCenteredObject.transform.GetChild(0).gameObject,iTween.Hash("x",temp_localScale.x,"y",temp_localScale.y,"time",0.2f,"easetype","linear"));
				}	
    		}
			
			Vector3 targetLocalPos = panelTrans.InverseTransformPoint(target.position);
			Vector3 panelLocalPos = panelTrans.InverseTransformPoint(panelCenter);
			Vector3 offset = targetLocalPos - panelLocalPos;
			
			
            // Spring the panel to this calculated position
			if (!mScrollView.canMoveHorizontally) offset.x = 0f;
			if (!mScrollView.canMoveVertically) offset.y = 0f;
			offset.z = 0f;

			SpringPanel.Begin(mScrollView.panel.cachedGameObject, panelTrans.localPosition - offset, springStrength, true).onFinished = onFinished;
		}
		else mCenteredObject = null;
	}

	/// <summary>
	/// Center the panel over the specified target.
	/// </summary>

	public void CenterOn (Transform target)
	{
		// Finds and hooks the scroll view here because this can run before Recenter has cached it.
		if (mScrollView == null)
		{
			mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);

			if (mScrollView != null)
			{
				mScrollView.centerOnBooster = this;
				mScrollView.onDragFinished += OnDragFinished;
				if (mScrollView.horizontalScrollBar != null) mScrollView.horizontalScrollBar.onDragFinished += OnDragFinished;
				if (mScrollView.verticalScrollBar != null) mScrollView.verticalScrollBar.onDragFinished += OnDragFinished;
			}
		}

		if (mScrollView != null && mScrollView.panel != null)
		{
			Vector3[] corners = mScrollView.panel.worldCorners;
			Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
			CenterOn(target, panelCenter);
		}
	}
}
