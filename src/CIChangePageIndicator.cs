/*
 * Lights one of seven page dots from the value of the UIScrollBar on this object each time show is
 * called. The value range is split into seven equal bands: the dot for the band holding the value
 * gets the active sprite and the other six get the inactive one.
 */
using UnityEngine;

public class CIChangePageIndicator : MonoBehaviour {
	/// <summary>
	/// The dots run from the lowest scroll bar values (dot1) to the highest (dot7), and all seven
	/// must be assigned because every branch writes to each of them.
	/// </summary>
	public GameObject dot1;
	public GameObject dot2;
	public GameObject dot3;
	public GameObject dot4;
	public GameObject dot5;
	public GameObject dot6;
	public GameObject dot7;

	public void show()
	{
		// The UIScrollBar must sit on this same object.
		UIScrollBar scrollBar = transform.gameObject.transform.GetComponent<UIScrollBar>();
		float f = scrollBar.value;
	
		// Each bound is a multiple of one seventh and they are tested in rising order, so the
		// first bound the value does not exceed wins. For example, 0.3 passes 1/7 and 2/7 (0.2857)
		// and lights dot3, and any value at or below zero lights dot1.
		if(f <= 0.14285715f)
		{
			// Every dot is rewritten on each call, so the result does not depend on what was shown
			// before.
			dot1.GetComponent<UISprite>().spriteName = "active_dot";
			dot2.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot3.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot4.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot5.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot6.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot7.GetComponent<UISprite>().spriteName = "inactive_dot";
		}
		else if(f <= 0.2857143f)
		{
			dot1.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot2.GetComponent<UISprite>().spriteName = "active_dot";
			dot3.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot4.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot5.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot6.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot7.GetComponent<UISprite>().spriteName = "inactive_dot";
		}
		else if(f <= 0.42857143f)
		{
			dot1.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot2.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot3.GetComponent<UISprite>().spriteName = "active_dot";
			dot4.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot5.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot6.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot7.GetComponent<UISprite>().spriteName = "inactive_dot";
		}
		else if(f <= 0.5714286f)
		{
			dot1.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot2.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot3.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot4.GetComponent<UISprite>().spriteName = "active_dot";
			dot5.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot6.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot7.GetComponent<UISprite>().spriteName = "inactive_dot";
		}
		else if(f <= 0.71428573f)
		{
			dot1.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot2.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot3.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot4.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot5.GetComponent<UISprite>().spriteName = "active_dot";
			dot6.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot7.GetComponent<UISprite>().spriteName = "inactive_dot";
		}
		else if(f <= 0.85714287f)
		{
			dot1.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot2.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot3.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot4.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot5.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot6.GetComponent<UISprite>().spriteName = "active_dot";
			dot7.GetComponent<UISprite>().spriteName = "inactive_dot";
		}
		else if(f <= 1f)
		{
			dot1.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot2.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot3.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot4.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot5.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot6.GetComponent<UISprite>().spriteName = "inactive_dot";
			dot7.GetComponent<UISprite>().spriteName = "active_dot";
		}
	}
}
