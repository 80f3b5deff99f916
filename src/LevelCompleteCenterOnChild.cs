/*
 * Snaps an NGUI scroll view so that its child nearest the panel center ends up centered, using a
 * SpringPanel after each drag. Recenter finds the parent UIScrollView lazily and hooks its
 * drag-finished callbacks. It picks the target, optionally pages one child on a long drag, and
 * passes it to CenterOn. With ScaleOnCenter, CenterOn also shrinks and restyles the cell that was
 * centered and enlarges the new one. This relies on a fixed child layout at indexes 0 to 3 and on
 * a LeaderboardCell and a UIButton on each cell. When the enlarge tween finishes, the cell's
 * button is enabled and a profile-picture flip is scheduled after 0.8 seconds, unless the
 * first-time flag is still set.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// This script will center the nearest child of the panel on the spring panel drag finished.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Center Scroll View on Child")]
public class LevelCompleteCenterOnChild : MonoBehaviour
{
	/// <summary>
	/// When true, centering restyles cells: the old one shrinks to scale 1 and the new one grows to
	/// ScaleWidth by ScaleHeight.
	/// </summary>
	public bool ScaleOnCenter = false;

	/// <summary>
	/// This is the drag distance beyond which a drag that ends on the already centered child moves
	/// to its neighbor; 0 turns paging off.
	/// </summary>
	public float nextPageThreshold = 0f;

	public float ScaleWidth = 1f;

	public float ScaleHeight = 1f;

	/// <summary>
	/// Passed as the strength to every SpringPanel that CenterOn starts.
	/// </summary>
	public float springStrength = 8f;

    [HideInInspector]
    bool isCenterOnHappeningForFirstTime = true;

    public void setFirstTimeCenterOn(bool value)
    {
        isCenterOnHappeningForFirstTime = value;
    }
	
	/// <summary>
	/// Assigned to each SpringPanel as it starts, so it fires when the panel settles.
	/// </summary>
	public SpringPanel.OnFinished onFinished;

	public GameObject centeredObject { get { return mCenteredObject; } }

	
	/// <summary>
	/// Stays null until Recenter finds it, and the public CenterOn methods do nothing while it is
	/// null.
	/// </summary>
	UIScrollView mScrollView;
	GameObject mCenteredObject = null;
	
	void OnEnable() { }
	
	void Start ()
	{		
		// Snaps the initial layout and does the first scroll-view lookup.
		Recenter();
	}
	
	/// <summary>
	/// Notification triggered by the drag scroll view.
	/// </summary>
	
	void OnDragFinished() { if (enabled) Recenter(); }
	
	void OnValidate ()
	{

		// Keeps the threshold non-negative, because the paging test compares against both
		// +threshold and -threshold.
		nextPageThreshold = Mathf.Abs(nextPageThreshold);
	}
	
	/// <summary>
	/// Center the nearest child on the panel.
	/// </summary>
	
	public void Recenter()
	{
	    if (mScrollView == null)
		{
			// Assigning the callbacks replaces any handler already set on the scroll view and its
			// scroll bars.
			mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);

			if (mScrollView == null)
			{
				Debug.LogWarning(GetType() + " requires " + typeof(UIScrollView) + " on a parent object in order to work", this);
				// Without a scroll view the component disables itself, so OnDragFinished will no
				// longer recenter.
				enabled = false;
				return;
			}

			mScrollView.onDragFinished = OnDragFinished;

			if (mScrollView.horizontalScrollBar != null)
				mScrollView.horizontalScrollBar.onDragFinished = OnDragFinished;

			if (mScrollView.verticalScrollBar != null)
				mScrollView.verticalScrollBar.onDragFinished = OnDragFinished;
		}
        if (mScrollView.panel == null) return;
		
		Vector3[] corners = mScrollView.panel.worldCorners;
		// NGUI's worldCorners holds the bottom-left corner at index 0 and the top-right corner at
		// index 2, so their midpoint is the panel center.
		Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;

		// Shifting the picking point against the current momentum selects the child a fling is
		// carrying toward the center. For example, momentum (10,0,0) with momentumAmount 35 moves
		// the point 35 units left of center.
		Vector3 pickingPoint = panelCenter - mScrollView.currentMomentum*(mScrollView.momentumAmount*0.1f);
		
		// Momentum is cleared so the scroll view stops drifting while the spring takes over.
		mScrollView.currentMomentum = Vector3.zero;
		
		float min = float.MaxValue;
		Transform closestChild = null;
		Transform myTransform = transform;
		
		int pickingIndex = 0;
		for (int i = 0, imax = myTransform.childCount; i < imax; i++)
		{
			Transform t = myTransform.GetChild(i);
			// Children without a LeaderboardCell throw here, and the exception is swallowed; every
			// other child gets its stars shown.
			try{	
				myTransform.GetChild(i).gameObject.GetComponent<LeaderboardCell>().setStarsVisibility(true);	
			}
			catch{
				
			}
			// Squared distance keeps the same ordering as distance without a square root.
			float sqrDist = Vector3.SqrMagnitude(t.position - pickingPoint);
			
			if (sqrDist < min)
			{
		
				min = sqrDist;
				closestChild = t;
				pickingIndex = i;
			}
		}

		if(nextPageThreshold > 0 && UICamera.currentTouch != null){

			// Paging applies only when the nearest child is still the centered one, that is, when
			// the drag did not move far enough to change it.
			if(mCenteredObject != null && mCenteredObject.transform == myTransform.GetChild(pickingIndex)){
								
				Vector2 totalDelta = UICamera.currentTouch.totalDelta;
				
				float totalMovement = 0f;
				switch (mScrollView.movement)
				{
				case UIScrollView.Movement.Horizontal:
					totalMovement = totalDelta.x;break;
				case UIScrollView.Movement.Vertical:
					totalMovement = totalDelta.y;break;
				default:
					totalMovement = totalDelta.magnitude;break;
				}
				
				// A positive drag selects the previous child and a negative drag the next one,
				// within bounds. For example, with a threshold of 50, a horizontal totalDelta.x of
				// 80 on child 3 centers child 2.
				if(totalMovement > nextPageThreshold)
				{
					if(pickingIndex > 0)
						closestChild = myTransform.GetChild(pickingIndex-1);
				}
				else if(totalMovement < -nextPageThreshold && pickingIndex < (myTransform.childCount-1))
				{
				  closestChild = myTransform.GetChild(pickingIndex+1);
				}
			}
		}

		// With no children, closestChild is null, and CenterOn then clears the centered object.
		CenterOn(closestChild,panelCenter);
	}

	/// <summary>
	/// Center the panel on the child that was selected via the UIButton script above.
	/// </summary>

	void CenterOn (Transform target, Vector3 panelCenter, bool animation=true)
	{
		if (target != null && mScrollView != null && mScrollView.panel != null)
		{
			Transform panelTrans = mScrollView.panel.cachedTransform;
			// (1,1,0) is the resting scale given back to the previously centered cell.
			Vector3 manualScaleVector = new Vector3(1,1,0);
			
        	GameObject previousCenteredObject = mCenteredObject;
			
			// The old cell's labels move back and shrink to size 16, its child 0 tweens down to
			// scale 1, and its extra children under child 1 are hidden.
			if(ScaleOnCenter && mCenteredObject != null && mCenteredObject != target.gameObject)
			{
					GameObject childOfCenteredObject = mCenteredObject.transform.GetChild(0).gameObject;
					
					mCenteredObject.GetComponent<LeaderboardCell>().setStarsVisibility(true);
					
					GameObject labelsHolderObj = mCenteredObject.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject;
					GameObject bottomLabelHolderObj = mCenteredObject.transform.GetChild(1).gameObject.transform.GetChild(1).gameObject;
					
					Vector3 labelPosition = new Vector3(0,0,0);
					
					labelPosition = bottomLabelHolderObj.transform.localPosition;
					labelPosition.y = -20f;
					
					bottomLabelHolderObj.transform.localPosition = labelPosition;
					
					labelsHolderObj.GetComponent<UILabel>().fontSize = 16;
					bottomLabelHolderObj.GetComponent<UILabel>().fontSize = 16;		
					
					Hashtable args = new Hashtable();

					args["x"] = manualScaleVector.x;
					args["y"] = manualScaleVector.y;
					
					args["time"] = 0.2f;
					args["easetype"] = iTween.EaseType.linear;
					// The old cell's button is disabled, and only scalingCompleted enables a
					// button again, on the newly centered cell.
					previousCenteredObject.GetComponent<UIButton>().enabled = false;
					
					iTween.ScaleTo(childOfCenteredObject, args);
					
					GameObject anotherChildOfScaleObject = mCenteredObject.transform.GetChild(2).gameObject;
					// Child 2 snaps to the new scale at once instead of tweening.
					anotherChildOfScaleObject.transform.localScale = new Vector3(manualScaleVector.x,manualScaleVector.y,manualScaleVector.z);
					
					Vector3 widgetLabelsLocalPosition = new Vector3(0,0,0);
					
					widgetLabelsLocalPosition = mCenteredObject.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject.transform.localPosition;
					widgetLabelsLocalPosition.y = -10f;
					mCenteredObject.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject.transform.localPosition = widgetLabelsLocalPosition;
					
					widgetLabelsLocalPosition = mCenteredObject.transform.GetChild(3).gameObject.transform.GetChild(1).gameObject.transform.localPosition;
					widgetLabelsLocalPosition.y = -10f;
					mCenteredObject.transform.GetChild(3).gameObject.transform.GetChild(1).gameObject.transform.localPosition = widgetLabelsLocalPosition;

					widgetLabelsLocalPosition = mCenteredObject.transform.GetChild(3).gameObject.transform.GetChild(2).gameObject.transform.localPosition;
					widgetLabelsLocalPosition.y = -10f;
					mCenteredObject.transform.GetChild(3).gameObject.transform.GetChild(2).gameObject.transform.localPosition = widgetLabelsLocalPosition;
					
					mCenteredObject.transform.GetChild(1).gameObject.transform.GetChild(2).gameObject.SetActive(false);
					mCenteredObject.transform.GetChild(1).gameObject.transform.GetChild(3).gameObject.SetActive(false);
			}
			
		
			

        	// Re-centering on the same child skips the restyling, but the panel is still sprung
        	// below.
        	if(mCenteredObject != target.gameObject)
			{
				mCenteredObject = target.gameObject;
				
				if(ScaleOnCenter)
				{
					manualScaleVector.x = ScaleWidth;
					manualScaleVector.y = ScaleHeight;
					
					mCenteredObject.GetComponent<LeaderboardCell>().setStarsVisibility(true);
					
					GameObject LabelObj = mCenteredObject.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject;
					GameObject bottomLabelObj = mCenteredObject.transform.GetChild(1).gameObject.transform.GetChild(1).gameObject;
					Vector3 labelPosition = new Vector3(0,0,0);
					
					labelPosition = LabelObj.transform.localPosition;
					labelPosition.y = 20f;
					
					LabelObj.transform.localPosition = labelPosition;
					
					labelPosition = bottomLabelObj.transform.localPosition;
					labelPosition.y = -60f;
					
					bottomLabelObj.transform.localPosition = labelPosition;
					
					LabelObj.GetComponent<UILabel>().fontSize = 30;
					bottomLabelObj.GetComponent<UILabel>().fontSize = 30;
					
					Hashtable args = new Hashtable();
					
					args["x"] = manualScaleVector.x;
					args["y"] = manualScaleVector.y;
					
					args["time"] = 0.4f;
					args["easetype"] = iTween.EaseType.linear;
					// A new enlarge tween cancels any pending flip when it starts; on completion
					// it calls scalingCompleted(true), which enables the button and schedules the
					// next flip.
					args["oncomplete"] = "scalingCompleted";
					args["onstart"] = "cancelFlipInvoke";
					args["onstarttarget"] = gameObject;
					args["oncompleteparams"] = true;
					args["oncompletetarget"] = gameObject;
					
					iTween.ScaleTo(mCenteredObject.transform.GetChild(0).gameObject, args);
					
					GameObject anotherChildOfScaleObject = mCenteredObject.transform.GetChild(2).gameObject;
					// Child 2 takes the enlarged scale immediately, while child 0 animates to it
					// over 0.4 seconds.
					anotherChildOfScaleObject.transform.localScale = new Vector3(manualScaleVector.x,manualScaleVector.y,manualScaleVector.z);


					Vector3 widgetLabelsLocalPosition = new Vector3(0,0,0);
					
					widgetLabelsLocalPosition = mCenteredObject.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject.transform.localPosition;
					widgetLabelsLocalPosition.y = -50f;
					mCenteredObject.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject.transform.localPosition = widgetLabelsLocalPosition;
					
					widgetLabelsLocalPosition = mCenteredObject.transform.GetChild(3).gameObject.transform.GetChild(1).gameObject.transform.localPosition;
					widgetLabelsLocalPosition.y = -50f;
					mCenteredObject.transform.GetChild(3).gameObject.transform.GetChild(1).gameObject.transform.localPosition = widgetLabelsLocalPosition;

					widgetLabelsLocalPosition = mCenteredObject.transform.GetChild(3).gameObject.transform.GetChild(2).gameObject.transform.localPosition;
					widgetLabelsLocalPosition.y = -50f;
					mCenteredObject.transform.GetChild(3).gameObject.transform.GetChild(2).gameObject.transform.localPosition = widgetLabelsLocalPosition;

					// These two children under child 1 are shown only on the centered cell.
					mCenteredObject.transform.GetChild(1).gameObject.transform.GetChild(2).gameObject.SetActive(true);
					mCenteredObject.transform.GetChild(1).gameObject.transform.GetChild(3).gameObject.SetActive(true);

				}

			 }
			
			Vector3 targetLocalPos = panelTrans.InverseTransformPoint(target.position);
			Vector3 panelCenterLocalPos = panelTrans.InverseTransformPoint(panelCenter);
			// The offset is measured in panel-local space, and subtracting it from the panel
			// position brings the target to the center. For example, target x 300 and center x 100
			// give an offset of 200, so the panel moves 200 left.
			Vector3 offset = targetLocalPos - panelCenterLocalPos;
			
			if (!mScrollView.canMoveHorizontally) offset.x = 0f;
			if (!mScrollView.canMoveVertically) offset.y = 0f;
			// Axes the scroll view cannot move along are zeroed so the spring does not shift the
			// panel along them.
			offset.z = 0f;
			
			// Spring the panel to this calculated position
			SpringPanel.Begin(mScrollView.panel.cachedGameObject,
			    panelTrans.localPosition - offset, springStrength, animation).onFinished = onFinished;
		}
		else
		{
			mCenteredObject = null;
		}
	}

    void cancelFlipInvoke()
    {
        // Cancelling the pending flip keeps a quick re-center from flipping a cell whose enlarge
        // tween was superseded.
        CancelInvoke("invokeFlipAnimation");
    }

    void invokeFlipAnimation()
    {
        if (!isCenterOnHappeningForFirstTime)
        {
            Hashtable animationData = new Hashtable();
            animationData["rounds"] = 2;
            // Two rounds are requested from the cell's flip animation.
            mCenteredObject.GetComponent<LeaderboardCell>().flipProfilePic(animationData);
        }
    }

    void scalingCompleted(bool value)
    {
        mCenteredObject.GetComponent<UIButton>().enabled = value;
        // The flip starts 0.8 seconds after scaling ends, unless another enlarge tween cancels it
        // first.
        Invoke("invokeFlipAnimation", 0.8f);
    }

	public bool isObjectIsAtCenter(Transform target)
	{
		bool result = false;
		if (target.gameObject == mCenteredObject)
		{
			result = true;
		}
		
		return result;
	}
  
	/// <summary>
	/// Center the panel on the child that was selected via the UIButton script above.
	/// </summary>
	
	public void CenterOn (Transform target)
	{	
		// This is a no-op until Recenter, normally from Start, has found the scroll view.
		if (mScrollView != null && mScrollView.panel != null)
		{
			Vector3[] corners = mScrollView.panel.worldCorners;
			Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
			this.CenterOn(target, panelCenter);
		}
	}
	
	public void CenterOnWithOutAnimation (Transform target)
	{	
		if (mScrollView != null && mScrollView.panel != null)
		{
			Vector3[] corners = mScrollView.panel.worldCorners;
			Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
			// Passing false makes SpringPanel.Begin jump to the position instead of animating.
			this.CenterOn(target, panelCenter, false);
		}
	}
}
