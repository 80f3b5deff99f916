/*
 * Builds the backdrop shown behind paused overlays. addBlurBackground pauses the game, turns on
 * the camera blur when there is a Pro license, and starts a coroutine. The coroutine captures the
 * UI camera into a render texture, or shows a seasonal sprite when image effects or render
 * textures are unsupported. Overlays stack by pushing depths with setBlurBackgroundDepth and
 * popping them with revertBlurBackgroundDepth, and popping the last one resumes the game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zalretra.Utilities;
using Zalretra.GamePlayer;
using Zalretra.GameManager;
using Zalretra.GameEngine;

public class CIScreenshotGrab : MonoBehaviour {

	public UITexture mBlurTexture;
	public delegate void ScreenCaptureDelegate();
	
	public ScreenCaptureDelegate m_callback;
	private RenderTexture mScreenshotRenderTexture;
	private List<int> mPreviousDepths;
	public CIGameScreen mGameScreen;
	
	private static CIScreenshotGrab s_globalRef = null;
	void Awake()
	{
		s_globalRef = this;
		mPreviousDepths = new List<int>();
	}
	
	public static CIScreenshotGrab SharedInstance() 
	{
		return s_globalRef;
	}
	
	public bool isBlurBackgroundAvailable()
	{
		return mScreenshotRenderTexture != null;
	}

	public void addBlurBackground(ScreenCaptureDelegate func = null, int inDepth = -100)
	{
		CIGamePlayer.Instance().mGamePaused = true;
		
		// enable blur effect if pro
		BlurEffect effect = UICamera.mainCamera.GetComponent< BlurEffect >();
		if( Application.HasProLicense() ) {
			effect.enabled = true;
		}
		
		m_callback = func;
		mBlurTexture.mainTexture = null;
		StartCoroutine(takeBlurBackground());
	}
	
	IEnumerator takeBlurBackground() {
		BlurEffect effect = UICamera.mainCamera.GetComponent< BlurEffect >();
		yield return new WaitForEndOfFrame();
		
		// Releases the previous capture and hides its fallback sprite before a new capture is
		// taken.
		if(mScreenshotRenderTexture != null)
		{
			mScreenshotRenderTexture.Release();
			mScreenshotRenderTexture = null;
			mBlurTexture.gameObject.GetComponent<UISprite>().enabled = false;
		}
		
		if (SystemInfo.supportsImageEffects && SystemInfo.supportsRenderTextures && UICamera.mainCamera != null)
		{
			mScreenshotRenderTexture = getRenderTextureForBlurBackground();
			// One more end-of-frame wait passes before the texture is assigned, so mBlurTexture
			// shows the capture a frame later.
			yield return new WaitForEndOfFrame(); 
			mBlurTexture.mainTexture = mScreenshotRenderTexture;
		}
		else
		{
			string spritename = CIUtilities.Instance().getBackgroundSpriteForSeason();
			mBlurTexture.gameObject.GetComponent<UISprite>().spriteName = spritename;
			mBlurTexture.gameObject.GetComponent<UISprite>().enabled = true;
		}
		
		// disable blur effect if pro
		if( Application.HasProLicense() ) {
			effect.enabled = false;
		}
		
		// The callback runs once the backdrop is ready, after the blur is switched off and before
		// alpha is raised to 1.
		if( m_callback != null )
		{
			m_callback();
		}
		mBlurTexture.gameObject.GetComponent<UIWidget>().alpha = 1;
	}

	void updateBlurBackground(float inValue) {
		mBlurTexture.gameObject.GetComponent<UIWidget>().alpha = inValue;
	}
	
	public void removeBlurBackground()
	{
		deleteBlurBackground();
	}
	
	/// <summary>
	/// Does not unpause the game. It clears the depth stack, so a later revertBlurBackgroundDepth
	/// takes the empty-stack branch.
	/// </summary>
	public void deleteBlurBackground() {
		
		if(mScreenshotRenderTexture != null)
		{
			mScreenshotRenderTexture.Release();
			mScreenshotRenderTexture = null;
		}
		mBlurTexture.mainTexture = null;
		mBlurTexture.gameObject.GetComponent<UIWidget>().depth = -100;
		mBlurTexture.gameObject.GetComponent<UISprite>().depth = -100;
		mPreviousDepths.Clear();
		
		mBlurTexture.gameObject.GetComponent<UIWidget>().alpha = 0;
	}
	
	/// <summary>
	/// Renders the UI camera once into a new screen-sized ARGB32 texture with no depth buffer, then
	/// restores the camera target and the active render texture. The caller owns the texture and
	/// must Release it, as takeBlurBackground and deleteBlurBackground do.
	/// </summary>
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
	
	/// <summary>
	/// Pushes the current depth before setting the new one. For example, starting at -100 and
	/// setting 10 and then 20 leaves the stack as [-100, 10] with depth 20.
	/// </summary>
	public void setBlurBackgroundDepth(int inDepth) {
		int prevDepth = mBlurTexture.gameObject.GetComponent<UIWidget>().depth;
		mPreviousDepths.Add(prevDepth);
		
		mBlurTexture.gameObject.GetComponent<UIWidget>().depth = inDepth;
		mBlurTexture.gameObject.GetComponent<UISprite>().depth = inDepth;
	}
	
	public int getBlurBackgroundDepth() {
		return mBlurTexture.gameObject.GetComponent<UISprite>().depth;
	}
	
	/// <summary>
	/// Pops the last pushed depth. From the stack [-100, 10], one revert restores 10. A second
	/// revert restores -100, and because that pop emptied the stack it resumes time and unpauses
	/// when mGameScreen is set. With an empty stack the depth falls back to -100.
	/// </summary>
	public void revertBlurBackgroundDepth() {
		int count = mPreviousDepths.Count;
		int lastIndex = count-1;
		
		if (lastIndex >= 0) {
			int prevDepth = mPreviousDepths[lastIndex];
			mBlurTexture.gameObject.GetComponent<UIWidget>().depth = prevDepth;
			mBlurTexture.gameObject.GetComponent<UISprite>().depth = prevDepth;
			mPreviousDepths.RemoveAt(lastIndex);
			
			// restore game time and game play state if all backgrounds removed
			if (mGameScreen && lastIndex == 0) {
				mGameScreen.resumeTime();
				CIGamePlayer.Instance().mGamePaused = false;
			}
		} else {
			mBlurTexture.gameObject.GetComponent<UIWidget>().depth = -100;
			mBlurTexture.gameObject.GetComponent<UISprite>().depth = -100; 
			DebugUtility.Log("revertBlurBackgroundDepth");
		}
	}
}
