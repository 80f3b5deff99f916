/*
 * Captures the UI camera's current view into a screen-sized render texture, shows it on
 * mBlurTexture and animates it with iTween. The image scales up to 1.3 over 0.5 seconds while its
 * alpha fades from 1 to 0.3 over 0.4 seconds, and then the texture is released and hidden.
 * addScaleScreenshotEffect starts this sequence through a coroutine. The shared instance is
 * whichever component ran Awake last.
 */
using UnityEngine;
using System.Collections;

public class CIScaleScreenshotEffect : MonoBehaviour {

	public UITexture mBlurTexture;
	private RenderTexture mScreenshotRenderTexture;
	
	private static CIScaleScreenshotEffect s_globalRef = null;
	void Awake()
	{
		s_globalRef = this;
	}
	
	public static CIScaleScreenshotEffect SharedInstance() 
	{
		return s_globalRef;
	}
	
	public void addScaleScreenshotEffect()
	{
		mBlurTexture.mainTexture = null;
		StartCoroutine(takeBlurBackground());
	}

	/// <summary>
	/// Waits for the end of the frame so the capture holds the finished frame, and releases any
	/// texture left from an earlier run before creating a new one.
	/// </summary>
	IEnumerator takeBlurBackground() {
		yield return new WaitForEndOfFrame();
		if(mScreenshotRenderTexture != null)
		{
			mScreenshotRenderTexture.Release();
			mScreenshotRenderTexture = null;
		}
			
		mScreenshotRenderTexture = getRenderTextureForBlurBackground();
		mBlurTexture.mainTexture = mScreenshotRenderTexture;
			
		mBlurTexture.gameObject.GetComponent<UIWidget>().alpha = 1;
		mBlurTexture.transform.localScale = new Vector3(1,1,1);
		// iTween calls deleteScaleBlurBackground and updateScaleBlurBackground by method name, so
		// renaming either stops the hide or the fade without a compile error.
		iTween.ScaleTo(mBlurTexture.gameObject, 
					iTween.Hash("x", 1.3f, "y", 1.3f, "time", 0.5, "oncomplete", "deleteScaleBlurBackground", "oncompletetarget", gameObject)); 
		iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0.3f, "time", 0.4, 
						"onupdate", "updateScaleBlurBackground"));
	}

	void updateScaleBlurBackground(float inValue) {
		mBlurTexture.gameObject.GetComponent<UIWidget>().alpha = inValue;
	}
	
	public void deleteScaleBlurBackground() 
	{
		if(mScreenshotRenderTexture != null)
		{
			mScreenshotRenderTexture.Release();
			mScreenshotRenderTexture = null;
		}
		mBlurTexture.mainTexture = null;
		mBlurTexture.gameObject.GetComponent<UIWidget>().alpha = 0;
	}
	
	RenderTexture getRenderTextureForBlurBackground() {	
		
		RenderTexture tex = new RenderTexture(Screen.width,Screen.height,0,RenderTextureFormat.ARGB32);
		tex.Create();
		
		// move current render texture to tex
		RenderTexture prevRenderTexture = RenderTexture.active;
		RenderTexture.active = tex;
		UICamera.mainCamera.targetTexture = tex;
		UICamera.mainCamera.Render();
		UICamera.mainCamera.targetTexture = null;
		RenderTexture.active = prevRenderTexture;
		return tex;
	}
}
