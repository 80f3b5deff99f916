/*
 * Scrolls a ScrollRect so that a target comes into view, either at once when _Snap is set or
 * through an iTween value tween that calls tweenScroll on each update. One CenterOnItem path maps
 * a world position into the box spanned by two anchor objects; the other maps a RectTransform
 * through its sibling index and the mask's centre. OnEnable must run first so the cached
 * ScrollRect and its RectTransform exist.
 */
using UnityEngine;

[RequireComponent (typeof(UnityEngine.UI.ScrollRect))]
public class ScrollRectEnsureVisible : MonoBehaviour {
	
	public bool _Snap;
	public RectTransform _MaskTransform;
	
	
	UnityEngine.UI.ScrollRect mScrollRect;
	RectTransform mScrollTransform;
	GameObject[] mParentGameObj;
	float minX;
    float minY;
	float maxX;
    float maxY;
	float DistanceX;
	float DistanceY;
	
	/// <summary>
	/// Animation duration.
	/// </summary>
	public float _AnimTime = 0.15f;

	void OnEnable () {
		mScrollRect = GetComponent<UnityEngine.UI.ScrollRect> ();
		mScrollTransform = mScrollRect.GetComponent<RectTransform> ();
	}

    void getMinMaxValues (out float minX, out float minY, out float maxX, out float mayY)
    {
        // Starting from the infinities means the first anchor always sets all four bounds; the out
        // parameter named mayY fills maxY.
        minX = Mathf.Infinity;
        minY = Mathf.Infinity;
        maxX = Mathf.NegativeInfinity;
        mayY = Mathf.NegativeInfinity;
        int length = mParentGameObj.Length;
        GameObject gameObject;
        Vector3 position;
        for (int i = 0; i < length; i++) {
            gameObject = mParentGameObj [i];
            position = gameObject.transform.position;
            if (minX > position.x) {
                minX = position.x;
            }
            if (minY > position.y) {
                minY = position.y;
            }
            if (maxX < position.x) {
                maxX = position.x;
            }
            if (mayY < position.y) {
                mayY = position.y;
            }
        }
    }

	public void CenterOnItem(GameObject levelCell, GameObject topLeftAnchor, GameObject bottomRightAnchor )
	{
		CenterOnItem( levelCell.transform.position, topLeftAnchor, bottomRightAnchor );
	}
	
	
	
	
	
	public void CenterOnItem(Vector3 inPos, GameObject topLeftAnchor, GameObject bottomRightAnchor)
    {
		if (mParentGameObj == null) {
			mParentGameObj = new GameObject[2];
		}
		mParentGameObj [0] = topLeftAnchor;
		mParentGameObj [1] = bottomRightAnchor;
		getMinMaxValues (out minX, out minY, out maxX, out maxY);
		// If both anchors share an x or y, the distance is zero and the division in
		// getNormalizedValues gives infinity or NaN.
		DistanceX = Mathf.Abs (maxX - minX);
		DistanceY = Mathf.Abs (maxY - minY);
		var normalizedValue = getNormalizedValues (inPos);
		// x -= 0.5 - x equals 2x - 0.5, so a value of 0.3 becomes 0.1, 0.5 stays 0.5 and 1 becomes
		// 1.5; nothing clamps it.
		normalizedValue.x -= (0.5f - normalizedValue.x);
		normalizedValue.y -= (0.5f - normalizedValue.y);

		if (_Snap) {
			// Elasticity and inertia are turned off so the scroll rect does not pull or drift away
			// from the new position; resetElasticity restores them.
			mScrollRect.elasticity = 0f;
			mScrollRect.inertia = false;
			mScrollRect.normalizedPosition = normalizedValue;
			resetElasticity ();	
		}
		else
		{
			mScrollRect.elasticity = 0f;
			mScrollRect.inertia = false;
			
			// Tweens over one second, writing each step through tweenScroll, then calls
			// resetElasticity on this object when done.
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", mScrollRect.normalizedPosition, "to", normalizedValue, 
	   			"time", 1.0f, "onUpdate", "tweenScroll", 
				"oncomplete", "resetElasticity", "oncompletetarget", gameObject));
		}
	}
	
	
	void resetElasticity ()
    {
		// Restores the scroll behaviour 0.1 seconds later instead of at once.
		Invoke ("resetElasticityInvoke", 0.1f);
	}
	
	void resetElasticityInvoke ()
    {
		mScrollRect.inertia = true;
		// Inertia and elasticity are set to these fixed values, whatever they were before the
		// move.
		mScrollRect.elasticity = 0.135f;	
	}
			
	Vector2 getNormalizedValues(Vector3 v)
    {
		// Reads minX, minY, DistanceX and DistanceY as set by CenterOnItem, so it must run after
		// getMinMaxValues. Abs makes a point below the minimum map to the same value as one the
		// same distance above it.
		var retVal = new Vector2 (0, 0);
		var value = Mathf.Abs (v.x - minX);
		retVal.x = value / DistanceX;
		value = Mathf.Abs (v.y - minY);
		retVal.y = value / DistanceY;
		
		return retVal;
	}

    public void CenterOnItem (RectTransform target, int y)
    {
	    // Both centres are expressed in the scroll rect's local space, so their difference is the
	    // offset from the target to the mask centre.
	    Vector3 scroll = GetWorldPointInWidget (mScrollTransform, GetWidgetWorldPoint (target));
	    Vector3 mask = GetWorldPointInWidget (mScrollTransform, GetWidgetWorldPoint (_MaskTransform));
		
		//	get the distance from center
	    Vector3 offset = mask - scroll;
	    offset.z = 0f;
		
	    //  storing content component from the scrollrect
	    RectTransform content = mScrollRect.content;

		//	get the unit from the child position, and not the distance in between
		var slotWidth = ((float) target.gameObject.transform.GetSiblingIndex () / (float) mScrollRect.content.GetChild(0).GetChild(0).childCount);
		
		// slotWidth is sibling index over child count, e.g. index 3 of 12 gives 0.25; index 0
		// gives 0, in which case the divisions below are skipped and the unit stays zero.
		Vector2 percentPerSlot = Vector2.zero;
	    
	    //  getting the unit per slot
	    if (slotWidth > 0f)
	    	percentPerSlot = new Vector2 (offset.x / slotWidth, offset.y / slotWidth);
		
		//  getting the slot size
		Vector2 slotSize = new Vector2 (slotWidth, slotWidth);
		
		//  getting ending normalized position
		Vector2 normalizedEndPosition = mScrollRect.normalizedPosition - percentPerSlot - slotSize;
	    
		//  clamp if not unrestricted
		if (mScrollRect.movementType != UnityEngine.UI.ScrollRect.MovementType.Unrestricted)
		{
			// Keeps the result inside the 0 to 1 range the scroll rect can show.
			normalizedEndPosition.x = Mathf.Clamp01 (normalizedEndPosition.x);
			normalizedEndPosition.y = Mathf.Clamp01 (normalizedEndPosition.y);
		}
		
	    //  iTween / instant animation call
	    if (_Snap) {
			mScrollRect.normalizedPosition = normalizedEndPosition;
		}
		else
		{
			// Unlike the anchor-based path, this path never turns off elasticity or inertia, so it
			// needs no reset.
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", mScrollRect.normalizedPosition, "to", normalizedEndPosition,
	   			"time", 1.0f, "onUpdate", "tweenScroll"));	
		}
    }
	void tweenScroll (Vector2 value)
	{
		mScrollRect.normalizedPosition = value;
	}
	   
						   
	Vector3 GetWidgetWorldPoint (RectTransform target)
	{
        //  pivot position + item size has to be included
		Vector3 pivotConvertion = new Vector3 ((0.5f - target.pivot.x) * target.rect.size.x, (0.5f - target.pivot.y) * target.rect.size.y, 0f);
		Vector3 localPosition = target.localPosition + pivotConvertion;
		return target.parent.TransformPoint (localPosition);
	}
    
	Vector3 GetWorldPointInWidget (RectTransform target, Vector3 worldPoint)
	{
		return target.InverseTransformPoint (worldPoint);	
	}
}
