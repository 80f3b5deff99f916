using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     Faciliates automatic scaling of the number of pixels in consideration of device DPI.
///     Also checks (if unity version allows) for pixel perfect scaling UI.
/// </summary>
public class PixelPerfectDPIScaler : MonoBehaviour
{
	/// <summary>
	///     All of the <see cref="UIRoot" /> prefabs this script will fix.
	/// </summary>
	public UIRoot[] uiRoots;
	
	/// <summary>
	///     All of the <see cref="UIAtlas" /> prefabs whose <see cref="UIAtlas.replacement"/> property will allows
	///     best scaling across the different DPI.
	/// </summary>
	public UIAtlas[] referenceAtlases;
	/// <summary>
	///     Caches the original <see cref="UIAtlas.replacement"/> values of <see cref="referenceAtlases"/>.
	/// </summary>
	private Dictionary<UIAtlas, UIAtlas> atlasReferences;
	
	/// <summary>
	///     The baseline display DPI to which all sizing will be based off of.
	/// </summary>
	public int baseDPI = 160;
	
	/// <summary>
	///     The scale level to use in the Unity editor only.
	/// </summary>
	[Range(1, 4)]
	public int editorScale = 1;
	
	/// <summary>
	/// Outside the editor this rounds the DPI ratio and never goes below 1. For example, 320 dpi
	/// over 160 gives 2, and 200 dpi gives 1.
	/// </summary>
	public int GetScale()
	{
		return Application.isEditor
				? editorScale
				: Mathf.Max(1, Mathf.RoundToInt(Screen.dpi / baseDPI));
	}
	
	public void Awake()
	{
		// Caching must run before UpdateReferenceAtlases changes the replacements, so that
		// quitting can put back the values the atlases had before.
		if (Application.isEditor) CacheAtlasReferences();
		UpdateReferenceAtlases();
		UpdateUIRoots();
	}
	
	public void OnApplicationQuit()
	{
		// Restore original atlas references so any changes do not stay persisted
		if (Application.isEditor) RestoreAtlasReferences();
	}
	
	public void Update()
	{
		// Runs every frame so that a change in resolution or orientation keeps manualHeight
		// matched.
		UpdateUIRoots();
	}
	
	private void UpdateReferenceAtlases()
	{
		int scale = GetScale();
		foreach (UIAtlas atlas in referenceAtlases)
		{
			string atlasName = string.Empty;
			// Tries the largest image set first, then falls back. At scale 3 it tries "name@3x",
			// then "@2x", then "@1x". If the current replacement already has that name, it stops
			// without loading.
			for (int trys = scale; trys >= 1; --trys)
			{
				atlasName = string.Format("{0}@{1}x",atlas.name,trys);
				
				if(atlas.replacement!=null && atlas.replacement.name == atlasName )
				{
					break;
				}
				
				UIAtlas scaledAtlas = Resources.Load<UIAtlas>(atlasName);
			
				if (scaledAtlas)
				{
					atlas.replacement = scaledAtlas;
					break;
				}
			}
			
			// This only logs; the atlas is left without a replacement.
			if (atlas.replacement == null) 
				Debug.LogError(string.Format("Cannot find atlas '{0}' in any 'Resources' folder", atlasName), this);
		}
	}
	
	private void UpdateUIRoots()
	{
		int scale = GetScale();
		
		// Basic sanity checks
		if (Screen.width % scale != 0 || Screen.height % scale != 0)
		{
			string warning = string.Format("Scaling is not pixel-perfect for {0}x{1} display @{2}x", 
				Screen.width, Screen.height, scale);
			Debug.LogWarning(warning, this);			
		}
		
		// The standard height divided by the screen height gives us our "native" screen height (i.e. "X pixels tall")
		int height = Mathf.RoundToInt(Screen.height / scale);
		
		// All of the given UIRoots under this scaler will use the new scaling
		foreach (UIRoot root in uiRoots)
		{
			// Each root is written only when its value differs from the target.
			if (root.scalingStyle != UIRoot.Scaling.Flexible)
			{
				// This scaling style is required
				root.scalingStyle = UIRoot.Scaling.Flexible;
			}

			if (root.manualHeight != height)
			{
				root.manualHeight = height;
			}
		}
	}
	
	/// <summary>
	///     Only persist atlas references in Unity Editor since they're modified for each device.
	/// </summary>
	private void CacheAtlasReferences()
	{
		atlasReferences = new Dictionary<UIAtlas, UIAtlas>();
		foreach (UIAtlas atlas in referenceAtlases) 
			atlasReferences[atlas] = atlas.replacement;
	}
	
	/// <summary>
	///     Restore all <see cref="UIAtlas.replacement"/> references to their original values.
	/// </summary>
	private void RestoreAtlasReferences()
	{
		foreach (var kvp in atlasReferences) kvp.Key.replacement = kvp.Value;
	}
}
