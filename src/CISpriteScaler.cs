/*
 * Shrinks this object's UISprite by the height and width factors, rounded up, when the root scale
 * exceeds 1.
 */
using UnityEngine;
public class CISpriteScaler : MonoBehaviour {
	public UIRootAdjustment mRoot;
	public float height = 0.8f,width = 0.8f;
	private void Awake()
	{
		UISprite inSprite = gameObject.GetComponent<UISprite>();
		if(mRoot.mScale > 1)
		{
			inSprite.height = (int)Mathf.CeilToInt(inSprite.height*height);
			inSprite.width = (int)Mathf.CeilToInt(inSprite.width*width);
		}
	}
}
