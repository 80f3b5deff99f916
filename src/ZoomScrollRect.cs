/*
 * Adds pinch and double-tap zoom to a scrollable level map by scaling the first child of
 * scrollPanel between minScale and maxScale. Each frame Update calls CheckPinch, which reads the
 * touches. Two moving fingers step the scale through Zoom and lock ScrollRect panning; when there
 * is no touch, panning is restored. A double tap raycasts to the level cell nearest the tap and
 * stores its number in nearestCellNumber, then tweens the scale through updateValue toward
 * whichever bound is farther from the current scale. The zoom-in branch also runs a tween whose
 * updateScroll callback centres the map on that cell, so OnEnable must first set minScale and fill
 * mLevelCells.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
public class ZoomScrollRect : MonoBehaviour, System.IDisposable {

    public GameObject scrollPanel;
    public CILevelMapController mLevelMapController;
    public float maxScale = 1.5f;
    public float minScale = 1f;

    /// <summary>
    /// A finger must move more than this many screen pixels in one frame for a pinch step to count,
    /// so small jitter of resting fingers is ignored.
    /// </summary>
    float movementThreshold = 1f;

    /// <summary>
    /// Level number read from the label of the cell nearest the last double tap; zoomToCurrentLevel
    /// centres on it, and it keeps its old value when a raycast hits nothing.
    /// </summary>
    int nearestCellNumber;

    /// <summary>
    /// Direct children of the level map grid, rebuilt on every enable and searched linearly by
    /// ClosestTo.
    /// </summary>
    public List<Transform> mLevelCells;

    void OnEnable()
    {
        // Runs before any zoom so that minScale already reflects the root scale when the first
        // clamp happens.
        adjustTheScrollPanel();

        mLevelCells = new List<Transform>();
        initLevelCellList(mLevelMapController.mLevelMapGrid.transform);

    }

    void Update()
    {
        CheckPinch();
    }

    // http://unity3d.com/learn/tutorials/projects/2d-ufo-tutorial/pinch-zoom?playlist=20081
    void Zoom(float direction, bool pinching)
    {
        ScrollRect scroll = scrollPanel.GetComponent<ScrollRect>();

        // The zoomed content is always child 0 of scrollPanel; every scale read and write in this
        // class targets that child.
        GameObject panelItem = scrollPanel.transform.GetChild(0).gameObject;


        // Only the sign of direction matters: each call moves the scale by a fixed 0.2, or by 0.06
        // while pinching. For example, pinching out at 1.0 gives 1.06, and at 1.48 gives 1.54,
        // which is clamped to 1.5. A direction of 0 leaves the scale unchanged.
        if (direction > 0)
        {
            RectTransform rt = panelItem.GetComponent <RectTransform>();
            rt.localScale = rt.localScale + Vector3.one*0.2f*1 * (pinching ? 0.3f : 1);

            // The clamp tests x only and then resets all three axes, so the scale stays uniform.
            if (panelItem.GetComponent<RectTransform>().localScale.x > maxScale)
            {
                scrollPanel.transform.GetChild(0).GetComponent<RectTransform>().localScale = (Vector3.one * maxScale);
            }
        }

        else if (direction < 0)
        {
            RectTransform rtd =  panelItem.GetComponent<RectTransform>();
            rtd.localScale = rtd.localScale + Vector3.one*0.2f*-1 * (pinching ? 0.3f : 1);

            // For example, with minScale 1 a pinch-in from 1.03 gives 0.97, which is reset to 1.
            if (panelItem.GetComponent<RectTransform>().localScale.x < minScale)
            {
                scrollPanel.transform.GetChild(0).GetComponent<RectTransform>().localScale = (Vector3.one * minScale);
            }
        }
    }



    void CheckPinch()
    {
        // All touch input is ignored while the player reports an animation, so a running
        // double-tap tween is not disturbed.
        if (!Zalretra.GamePlayer.CIGamePlayer.Instance().isAnimating())
        {
            ScrollRect scroll = scrollPanel.GetComponent<ScrollRect>();

            GameObject panel = scrollPanel.transform.GetChild(0).gameObject;

            // Taken before any change in this frame; the double-tap branch uses it to choose
            // between zooming in and zooming out.
            float currentScale = scrollPanel.transform.GetChild(0).GetComponent<RectTransform>().localScale.x;

            // A pinch needs at least two touches and no next-level map animation, and only the
            // first two touches are used.
            if ((Input.touchCount >= 2) && 
                (Zalretra.GamePlayer.CIGamePlayer.Instance().mShowNextLevelAnim == Zalretra.GamePlayer.LevelMapState.eNone))
            {
                // Store both touches.
                Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);

                // Find the position in the previous frame of each touch.
                Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                // Two fingers held still leave the scroll axes as they are.
                if ((touchZero.deltaPosition.magnitude > movementThreshold) || 
                    (touchOne.deltaPosition.magnitude > movementThreshold))
                {
                    // Both axes are turned off so the ScrollRect does not pan while fingers pinch;
                    // the final else branch turns them back on once no touch is present.
                    if (scroll.horizontal)
                        scroll.horizontal = false;
                    if (scroll.vertical)
                        scroll.vertical = false;

                    // Find the magnitude of the vector (the distance) between the touches in each frame.
                    float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                    float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                    // Find the difference in the distances between each frame.
                    float deltaMagnitudeDiff = touchDeltaMag - prevTouchDeltaMag;


                    Zoom(deltaMagnitudeDiff, true);
                }
            } 
            else if (Input.touchCount == 1)
            {
                Touch touch = Input.GetTouch(0);
                // Re-enables the ScrollRect that the zoom-in branch below turned off.
                scroll.enabled = true;

                // Fires only on the Began phase of a second or third tap, so it triggers once per
                // double or triple tap and not every frame.
                bool doubleTap = (touch.tapCount > 1 && touch.tapCount < 4) && 
                    (Zalretra.GamePlayer.CIGamePlayer.Instance().mShowNextLevelAnim == Zalretra.GamePlayer.LevelMapState.eNone) && 
                        (touch.phase == TouchPhase.Began) && !(touch.phase == TouchPhase.Ended);

                if (doubleTap)
                {
                    // Runs before the tweens so that nearestCellNumber is current when
                    // updateScroll centres the map.
                    castRay();
                    // The threshold is the midpoint of the range. With min 1 and max 1.5 it is
                    // 1.25: a scale of 1.3 zooms out to 1 and a scale of 1.0 zooms in to 1.5.
                    if(currentScale >  (minScale + (maxScale-minScale)/2))
                    {
                        Zalretra.GamePlayer.CIGamePlayer.Instance().setAnimating(true);
                        // iTween interpolates from currentScale to minScale over 0.8 s and calls
                        // updateValue on this object with each intermediate value.
                        iTween.ValueTo(this.gameObject, iTween.Hash(
                            "from", currentScale,
                            "to", minScale,
                            "time", .8f,
                            "onUpdate", "updateValue",
                            "easetype", iTween.EaseType.easeOutCubic)                      
                        );
                        Zalretra.GamePlayer.CIGamePlayer.Instance().setAnimating(false);


                    } else {
                        // Turned off so dragging does not fight the zoom-in; the next single-touch
                        // frame turns it on again.
                        scroll.enabled = false;
                        iTween.ValueTo(this.gameObject, iTween.Hash(
                            "from", currentScale,
                            "to", maxScale,
                            "time", .8f,
                            "onUpdate", "updateValue",
                            "easetype", iTween.EaseType.easeOutCubic)                       );

                        // A second tween on the panel only drives updateScroll on this object,
                        // which ignores the value and re-centres on nearestCellNumber on every
                        // update of the zoom.
                        iTween.ValueTo(panel, iTween.Hash(
                            "from", currentScale,
                            "to",  maxScale,
                            "time", .8f,
                            "onUpdate", "updateScroll",
                            "onupdatetarget", this.gameObject,
                            "easetype", iTween.EaseType.easeOutCubic)
                        );
                    }
                }
            }
            else
            {
                // Covers zero touches, and two touches during a level animation.
                if (!scroll.horizontal)
                    scroll.horizontal = true;
                if (!scroll.vertical)
                    scroll.vertical = true;
            }
        }
        
    }

    void scrollComplete()
    {
        zoomToCurrentLevel();
    }

    /// <summary>
    /// Enables snapping on ScrollRectEnsureVisible, disables manual scrolling, asks the map
    /// controller to centre on nearestCellNumber, and clears the player's animating flag.
    /// </summary>
    void zoomToCurrentLevel()
    {
        scrollPanel.GetComponent<ScrollRectEnsureVisible>()._Snap = true;
        scrollPanel.GetComponent<ScrollRect>().enabled = false;
        mLevelMapController.centerScroll(nearestCellNumber);
        Zalretra.GamePlayer.CIGamePlayer.Instance().setAnimating(false);
    }
    /// <summary>
    /// minScale changes only when the root scale is not exactly 1. It becomes 0.4, or 0.5 when the
    /// stored zodiac name is "Aries", which is also the default when none is stored. Otherwise
    /// minScale keeps its inspector value.
    /// </summary>
    public void adjustTheScrollPanel()
    {
        UIRootAdjustment mRoot = NGUITools.FindInParents<UIRootAdjustment>(this.gameObject);

        if(mRoot.mScale != 1.0f)
        {
            minScale= 0.4f;
            string zodicname =PlayerPrefs.GetString ("currentZodiacName", "Aries");
            if(zodicname.Equals("Aries")){
                minScale= 0.5f;
            }
            
        }
    }

    /// <summary>
    /// iTween update callback; sets a uniform scale directly, with no clamping.
    /// </summary>
    void updateValue(float value)
    {
        scrollPanel.transform.GetChild(0).GetComponent<RectTransform>().localScale = new Vector3(value, value, value);
    }

    void updateScroll(float value)
    {
        zoomToCurrentLevel();
    }

    /// <summary>
    /// Uses the first touch in the Began phase whose ray from the main camera hits a 3D collider
    /// within 100 units, and stops at the first hit.
    /// </summary>
    void castRay()
    {
        foreach(Touch touch in Input.touches)
        {
            if(touch.phase == TouchPhase.Began)
            {
                if(touch.phase != TouchPhase.Ended)
                {
                    Ray ray = Camera.main.ScreenPointToRay (touch.position);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit, 100f))
                    {
                        nearestTarget(hit.point);
                        break;
                    }
                }
            }
        }
    }
   

    /// <summary>
    /// Only direct children are added, in hierarchy order; the list is cleared first so that
    /// repeated calls do not duplicate entries.
    /// </summary>
    public void initLevelCellList(Transform inLevelGrid)

    {

        mLevelCells.Clear();

        foreach (Transform child in inLevelGrid)
        {
            mLevelCells.Add(child);
        }
    }


    void nearestTarget(Vector3 target){

        // The cell's level number is parsed from the UILabel on its ninth child (index 8), so that
        // label's text must be an integer string.
        nearestCellNumber = System.Convert.ToInt32(ClosestTo(mLevelCells, target).gameObject.transform.GetChild(8).GetComponent<UILabel>().text);	
		Debug.Log(nearestCellNumber);
    }



    /// <summary>
    /// Linear scan where -1 means "nothing found yet"; on equal distances the earlier element wins,
    /// and an empty collection returns null. For example, cells at distances 3, 1 and 1 give the
    /// second cell.
    /// </summary>
    Transform ClosestTo(List<Transform> collection, Vector3 target)
    {
        // NB Infinity would be a better initial value
        float closestDistance = -1f;
        Transform closest = null;
        foreach (Transform t in collection)
        {
            float distance = Vector3.Distance(target, t.position);
            if (distance < closestDistance || closestDistance == -1f)
            {
                closestDistance = distance;
                closest = t;
            }
        }
        return closest;
    }



    /// <summary>
    /// Clears and drops the list; the next OnEnable allocates a new one.
    /// </summary>
    public void Dispose()
    {
        mLevelCells.Clear();
        mLevelCells = null;
    }
}
