/*
 * On wake, gives its UISprite the current season's background and a mostly opaque black tint; each
 * time it is enabled it sets the screenshot blur one depth below that sprite.
 */
using UnityEngine;

public class CIBackgroundBlur : MonoBehaviour 
{
	private UISprite mSprite;

	void Awake()
	{
		if(mSprite == null)
		{
			mSprite = gameObject.GetComponent<UISprite>();
		}

		if(mSprite)
		{
			mSprite.spriteName = Zalretra.Utilities.CIUtilities.Instance().getBackgroundSpriteForSeason();
			mSprite.color = new Color(0.0f,0.0f,0.0f,0.74509804f);
		}
	}

	void OnEnable()
	{
		if(mSprite)
		{
			CIScreenshotGrab.SharedInstance().setBlurBackgroundDepth(mSprite.depth - 1);
		}
	}
}
