/*
 * Sets local scale to the width and height factors when the root scale exceeds 1.
 */
using UnityEngine;
public class CIUIScaler : MonoBehaviour {
	public UIRootAdjustment mRoot;
	public float height = 0.88f,width = 0.88f;
	private void Awake()
	{
		if(mRoot.mScale > 1)
		{
			Vector3 inScale = new Vector3(width,height,1);
			gameObject.transform.localScale = inScale;
		}
	}
}
