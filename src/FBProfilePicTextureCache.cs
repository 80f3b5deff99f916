/*
 * Keeps one Facebook profile picture per user id and downloads missing ones in a coroutine. A
 * download reports to every subscriber of OnFBProfilePicDownloded, including on failure with a
 * null texture.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FBProfilePicTextureCache : MonoBehaviour {
	public delegate void FBProfilePicDownlodHandler(string fbId, Texture2D texture);
	public static event FBProfilePicDownlodHandler OnFBProfilePicDownloded;
	/// <summary>
	/// Placeholder value stored while a download runs; GetTextureInCache returns null for it
	/// because it is not a Texture2D.
	/// </summary>
	private const string m_downloadingString = "downloading";
	static FBProfilePicTextureCache s_globalRef = null;
	private Dictionary<string, object> m_cacheDict;
	
	void Awake()
	{
		// AddComponent in SharedInstance runs this at once, so the reference and dictionary exist
		// before SharedInstance returns.
		s_globalRef = this;
		m_cacheDict = new Dictionary<string, object>();
	}
	
	public static FBProfilePicTextureCache SharedInstance()
	{
		if (s_globalRef == null)
		{
			GameObject parent = InterfaceUtility.GetInterfaceUtilityParent();
			GameObject newObject = new GameObject("FBProfilePicTextureCache");
			newObject.transform.parent = parent.transform;
			s_globalRef = newObject.AddComponent<FBProfilePicTextureCache>();
		}
		return s_globalRef;
	}
	
	/// <summary>
	/// The placeholder blocks duplicate fetches. A failed download leaves it in place, so the id is
	/// not fetched again until ClearCache.
	/// </summary>
	public void AddTextureToCache(string fbId)
	{
		if(false == ContainsTexture(fbId))
		{
			m_cacheDict.Add(fbId, m_downloadingString);
			StartCoroutine(FetchFBProfilePicRoutine(fbId));
		}
	}
	
	public bool ContainsTexture(string fbId)
	{
		bool containsTexture = false;
		if(m_cacheDict.ContainsKey(fbId))
		{
			containsTexture = true;
		}
		return containsTexture;
	}
	
	public void ClearCache()
	{
		m_cacheDict.Clear();
	}
	
	public Texture2D GetTextureInCache(string key)
	{
		Texture2D texture = null;
		if (m_cacheDict.ContainsKey(key))
		{
			texture = m_cacheDict[key] as Texture2D;
		}
		return texture;
	}
	
	private void NotifyTextureDownload(string fbId, Texture2D texture)
	{
		if (null != OnFBProfilePicDownloded)
		{
			OnFBProfilePicDownloded(fbId, texture);
		}
	}
	
	IEnumerator FetchFBProfilePicRoutine(string userId)
	{
		Texture2D fbProfilePic = null;
		// The longer screen side picks the size: 1200 pixels or more asks for height 160, anything
		// smaller for height 100.
		int resolutionFactor = (Screen.width > Screen.height) ? Screen.width : Screen.height;
		int SHDResolutionCutOff = 1200;
		string imageLink = "http://graph.facebook.com/{0}/picture?height=160";
		if(resolutionFactor >= SHDResolutionCutOff)
		{
			imageLink = "http://graph.facebook.com/{0}/picture?height=160";
		}
		else
		{
			imageLink = "http://graph.facebook.com/{0}/picture?height=100";
		}
		string url = string.Format(imageLink, userId);
		
		WWW imageFetcher = new WWW(url);
		yield return imageFetcher;
		if(false == string.IsNullOrEmpty(imageFetcher.error))
		{
			DebugUtility.Log("FBProfilePicTextureCache: Download Error " + imageFetcher.error);
		}
		else
		{
			fbProfilePic = imageFetcher.texture;
		}
		
		if(null != fbProfilePic)
		{
			SetTextureInCache(userId, fbProfilePic);
		}
		
		// Subscribers are notified even when the download failed and the texture is null.
		NotifyTextureDownload(userId, fbProfilePic);
	}
	
	private void SetTextureInCache(string key, Texture2D value)
	{
		if(m_cacheDict.ContainsKey(key))
		{
			m_cacheDict[key] = value;
		}
		else
		{
			m_cacheDict.Add(key, value);
		}
	}
}
