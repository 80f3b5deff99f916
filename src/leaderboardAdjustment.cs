/*
 * Every frame while mContainer is active, sets this UIPanel's clip width to mContainer's widget
 * width and sets the first child's x to minus half that width plus 150, so a 600-wide container
 * puts the child at -150.
 */
using UnityEngine;

public class leaderboardAdjustment : MonoBehaviour
{
    public GameObject mContainer;

	// Use this for initialization
	void Start () {
	
	}

    // Update is called once per frame
    void Update()
    {
        if (mContainer.activeSelf)
        {
            UIPanel thisContainer = gameObject.GetComponent<UIPanel>();
            Vector4 clipRegion = thisContainer.baseClipRegion;

            clipRegion.z = this.mContainer.GetComponent<UIWidget>().width;
            thisContainer.baseClipRegion = clipRegion;

            Transform theChildContainer = gameObject.transform.GetChild(0);

            Vector3 newPos = theChildContainer.localPosition;
            newPos.x = -(clipRegion.z / 2) + 150;
            theChildContainer.localPosition = newPos;
        }
    }
}
