/*
 * Chooses sprite atlases at one of two resolutions and plugs them into fixed reference atlases
 * through their replacement field, so the scene keeps its reference atlases while the real
 * textures swap. The longer screen side is compared with SHDResolutionCutOff: 1334x750 gives 1334
 * and loads the Sprite2x set, while 1280x720 gives 1280 and loads Sprite1x. Awake resets
 * replacements and loads the general, grid, level select, menu, zodiac background and zodiac
 * selection atlases. Other screens call a load method to bring in their atlas and call the same
 * method with unload true to drop it.
 */
using UnityEngine;
using System.Collections.Generic;
using Zalretra.Utilities;
using Zalretra.Constants;
using Zalretra.GameEngine;
namespace Zalretra.ResolutionSwitchController {
public class CIResolutionSwitchController: MonoBehaviour
{
	public UIAtlas                      AchievementReferenceAtlas;
	public UIAtlas                      FbsyncReferenceAtlas;
	public UIAtlas                      GeneralReferenceAtlas;
	public UIAtlas                      GridAtlasReferenceAtlas;
	public UIAtlas                      LevelSelectReferenceAtlas;
	public UIAtlas                      LocationSceneReferenceAtlas;
	public UIAtlas                      MenuReferenceAtlas;
	public UIAtlas                      MenuSettingReferenceAtlas;
    public UIAtlas                      PushNotificationReferenceAtlas;
    public UIAtlas                      TutorialsReferenceAtlas;
    public UIAtlas                      ZodiacReferenceAtlas;
    public UIAtlas                      BakgroundReferenceAtlas;
    public UIAtlas                      SplashSceneReferenceAtlas;
    private UIAtlas                     mOldBakgroundReferenceAtlas;
    public UIAtlas                      mZodiacSignsReferenceAtlas;
    public UIAtlas                      mDailyBonusReferenceAtlas;
    /// <summary>
    /// Pixel threshold on the longer screen side: at or above it the 2x atlases load, below it the
    /// 1x atlases load. Being public, a value set in the Inspector replaces the 1300 default.
    /// </summary>
    public int                          SHDResolutionCutOff = 1300;
	
	private static CIResolutionSwitchController s_globalRef = null;
	
	/// <summary>
	/// Returns the instance registered by Awake. If there is none yet, it creates a GameObject
	/// under the interface utility parent and adds this component, and Unity runs Awake inside
	/// AddComponent, so atlas loading happens before the reference is returned.
	/// </summary>
	public static CIResolutionSwitchController SharedInstance() 
	{
		if (s_globalRef == null) 
		{			
			GameObject parent = InterfaceUtility.GetInterfaceUtilityParent();
			
			var gameObject = new GameObject("CIResolutionSwitchController");
			gameObject.transform.parent = parent.transform;
			s_globalRef = gameObject.AddComponent<CIResolutionSwitchController>();
		}
		return s_globalRef;
	}
	
	void Awake()
	{
		// Registering first makes the SharedInstance calls at the end of Awake return this object
		// instead of creating a second controller.
		s_globalRef = this;
		int iMaxAxisResolution;
        if( Screen.width > Screen.height ){ 
			iMaxAxisResolution = Screen.width;
		}else{
			iMaxAxisResolution = Screen.height;
		}
		
		// The zodiac, background, splash and zodiac selection replacements are not cleared here.
		// As a result, loadZodiacSelectionAtlas keeps a selection atlas that is already set, and a
		// splash atlas stays loaded until it is unloaded explicitly.
		AchievementReferenceAtlas.replacement = null;
		FbsyncReferenceAtlas.replacement = null;
		mDailyBonusReferenceAtlas.replacement = null;
		GeneralReferenceAtlas.replacement = null;
		GridAtlasReferenceAtlas.replacement = null;
		LevelSelectReferenceAtlas.replacement = null;
		LocationSceneReferenceAtlas.replacement = null;
		MenuReferenceAtlas.replacement = null;
		MenuSettingReferenceAtlas.replacement = null;
        PushNotificationReferenceAtlas.replacement = null;
        TutorialsReferenceAtlas.replacement = null;
		// Clearing the replacements before this call drops this controller's references, so
		// earlier atlases that nothing else uses can be freed before the new ones load.
		Resources.UnloadUnusedAssets();
		if(iMaxAxisResolution >= SHDResolutionCutOff)
		{
			// Resources.Load followed by "as GameObject" yields null for a missing resource, and
			// GetComponent on it then throws a NullReferenceException that these load calls do not
			// catch.
			GeneralReferenceAtlas.replacement = (Resources.Load("Atlases/Sprite2x/general2x", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
			GridAtlasReferenceAtlas.replacement = (Resources.Load("Atlases/Sprite2x/grid_atlas2x", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
			LevelSelectReferenceAtlas.replacement = (Resources.Load("Atlases/Sprite2x/level_select2x", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
			MenuReferenceAtlas.replacement = (Resources.Load("Atlases/Sprite2x/Menu Atlas2x", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
		}
		else
		{
			GeneralReferenceAtlas.replacement = (Resources.Load("Atlases/Sprite1x/general1x", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
			GridAtlasReferenceAtlas.replacement = (Resources.Load("Atlases/Sprite1x/grid_atlas1x", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
			LevelSelectReferenceAtlas.replacement = (Resources.Load("Atlases/Sprite1x/levelSelect1x", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
			MenuReferenceAtlas.replacement = (Resources.Load("Atlases/Sprite1x/menuAtlas1x", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
		}
		
		// Loading selected zodiac background atlas
		CIResolutionSwitchController.SharedInstance().loadZodiacBackgroundAtlas();
		
        // Loading zodiac selection atlas
        CIResolutionSwitchController.SharedInstance().loadZodiacSelectionAtlas();
	}
	
	/// <summary>
	/// Every atlas load method follows this pattern. With unload true, it clears the replacement
	/// and frees unused assets only when a replacement is set, so repeated unloads do nothing. With
	/// unload false, it loads only when no replacement is set, so repeated loads keep the first
	/// atlas. Resolution is chosen at load time, so a loaded atlas keeps its resolution until it is
	/// unloaded.
	/// </summary>
	public void loadAchievementAtlas(bool unload = false)
	{
		if(unload == true)
		{
			if(AchievementReferenceAtlas.replacement != null)
			{
				AchievementReferenceAtlas.replacement = null;
				Resources.UnloadUnusedAssets();
			}
		}
		else
		{
			if(AchievementReferenceAtlas.replacement == null)
			{
				int iMaxAxisResolution;
		        if( Screen.width > Screen.height ){ 
					iMaxAxisResolution = Screen.width;
				}else{
					iMaxAxisResolution = Screen.height;
				}
				
		        if(iMaxAxisResolution >= SHDResolutionCutOff){
		            AchievementReferenceAtlas.replacement = (Resources.Load("Atlases/Sprite2x/acheivement atlas2x", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
		        }else{
		        	AchievementReferenceAtlas.replacement = (Resources.Load("Atlases/Sprite1x/achievementAtlas1x", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
		        }
			}
		}
	}
	
    public void loadTutorialsAtlas(bool unload = false)
    {
        if (unload == true)
        {
            if (TutorialsReferenceAtlas.replacement != null)
            {
                TutorialsReferenceAtlas.replacement = null;
                Resources.UnloadUnusedAssets();
            }
        }
        else
        {
            if (TutorialsReferenceAtlas.replacement == null)
            {
                int iMaxAxisResolution;
                if (Screen.width > Screen.height)
                {
                    iMaxAxisResolution = Screen.width;
                }
                else
                {
                    iMaxAxisResolution = Screen.height;
                }

                if (iMaxAxisResolution >= SHDResolutionCutOff)
                {
                }
                else
                {
                }
            }
        }
    }
	
    /// <summary>
    /// Loads or unloads the push notification atlas using the same guard pattern, picking
    /// Push_NotificationAtlas2x or Push_NotificationAtlas1x by resolution.
    /// </summary>
    public void loadPushNotificationAtlas(bool unload = false)
    {
        if(unload == true)
        {
            if(PushNotificationReferenceAtlas.replacement != null)
            {
                PushNotificationReferenceAtlas.replacement = null;
                Resources.UnloadUnusedAssets();
            }
        }
        else
        {
            if(PushNotificationReferenceAtlas.replacement == null)
            {
                int iMaxAxisResolution;
                if( Screen.width > Screen.height ){ 
                    iMaxAxisResolution = Screen.width;
                }else{
                    iMaxAxisResolution = Screen.height;
                }
                
                if(iMaxAxisResolution >= SHDResolutionCutOff){
                    PushNotificationReferenceAtlas.replacement = (Resources.Load("Atlases/Sprite2x/Push_NotificationAtlas2x", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
                }else{
                    PushNotificationReferenceAtlas.replacement = (Resources.Load("Atlases/Sprite1x/Push_NotificationAtlas1x", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
                }
            }
        }
    }
    
	/// <summary>
	/// Loads or unloads the menu settings atlas using the same guard pattern.
	/// </summary>
	public void loadMenuSettingsAtlas(bool unload = false)
	{
		if(unload == true)
		{
			if(MenuSettingReferenceAtlas.replacement != null)
			{
				MenuSettingReferenceAtlas.replacement = null;
				Resources.UnloadUnusedAssets();
			}
		}
		else
		{
			if(MenuSettingReferenceAtlas.replacement == null)
			{
				int iMaxAxisResolution;
		        if( Screen.width > Screen.height ){ 
					iMaxAxisResolution = Screen.width;
				}else{
					iMaxAxisResolution = Screen.height;
				}
				
		        if(iMaxAxisResolution >= SHDResolutionCutOff){
		            MenuSettingReferenceAtlas.replacement = (Resources.Load("Atlases/Sprite2x/MenuSettingsAtlas2x", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
		        }else{
		        	MenuSettingReferenceAtlas.replacement = (Resources.Load("Atlases/Sprite1x/MenuSettingsAtlas1x", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
		        }
			}
		}
	}
	
	/// <summary>
	/// Loads or unloads the location scene atlas using the same guard pattern. The 1x and 2x
	/// resource names differ in spelling, so each branch has its own path.
	/// </summary>
	public void loadLocationSceneAtlas(bool unload = false)
	{
		if(unload == true)
		{
			if(LocationSceneReferenceAtlas.replacement != null)
			{
				LocationSceneReferenceAtlas.replacement = null;
				Resources.UnloadUnusedAssets();
			}
		}
		else
		{
			if(LocationSceneReferenceAtlas.replacement == null)
			{
				int iMaxAxisResolution;
		        if( Screen.width > Screen.height ){ 
					iMaxAxisResolution = Screen.width;
				}else{
					iMaxAxisResolution = Screen.height;
				}
				
		        if(iMaxAxisResolution >= SHDResolutionCutOff){
		            LocationSceneReferenceAtlas.replacement = (Resources.Load("Atlases/Sprite2x/location_scene2x", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
		        }else{
		        	LocationSceneReferenceAtlas.replacement = (Resources.Load("Atlases/Sprite1x/locationScene1x", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
		        }
			}
		}
	}
	
    /// <summary>
    /// Awake calls this method. Because Awake does not clear this replacement, a selection atlas
    /// set earlier is kept rather than reloaded.
    /// </summary>
    public void loadZodiacSelectionAtlas(bool unload = false)
    {
        if(unload == true)
        {
            if(mZodiacSignsReferenceAtlas.replacement != null)
            {
                mZodiacSignsReferenceAtlas.replacement = null;
                Resources.UnloadUnusedAssets();
            }
        }
        else
        {
            if(mZodiacSignsReferenceAtlas.replacement == null)
            {
                int iMaxAxisResolution;
                if( Screen.width > Screen.height ){ 
                    iMaxAxisResolution = Screen.width;
                }else{
                    iMaxAxisResolution = Screen.height;
                }
                
                if(iMaxAxisResolution >= SHDResolutionCutOff){
                    mZodiacSignsReferenceAtlas.replacement = (Resources.Load("Atlases/Sprite2x/ZodiacSignAtlas_2x", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
                }else{
                    mZodiacSignsReferenceAtlas.replacement = (Resources.Load("Atlases/Sprite1x/ZodiacSignAtlas_all", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
                }
            }
        }
    }
	
	/// <summary>
	/// Loads or unloads the FB sync atlas using the same guard pattern.
	/// </summary>
	public void loadFBSyncAtlas(bool unload = false)
	{
		if(unload == true)
		{
			if(FbsyncReferenceAtlas.replacement != null)
			{
				FbsyncReferenceAtlas.replacement = null;
				Resources.UnloadUnusedAssets();
			}
		}
		else
		{
			if(FbsyncReferenceAtlas.replacement == null)
			{
				int iMaxAxisResolution;
		        if( Screen.width > Screen.height ){ 
					iMaxAxisResolution = Screen.width;
				}else{
					iMaxAxisResolution = Screen.height;
				}
				
		        if(iMaxAxisResolution >= SHDResolutionCutOff){
		            FbsyncReferenceAtlas.replacement = (Resources.Load("Atlases/Sprite2x/fb_sync2x", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
		        }else{
		        	FbsyncReferenceAtlas.replacement = (Resources.Load("Atlases/Sprite1x/FbSync1x", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
		        }
			}
		}
	}
	
    /// <summary>
    /// Awake never clears or loads this replacement, so the splash atlas stays in memory until this
    /// method is called with unload true.
    /// </summary>
    public void loadSplashSceneAtlas(bool unload = false)
    {
        if(unload == true)
        {
            if(SplashSceneReferenceAtlas.replacement != null)
            {
                SplashSceneReferenceAtlas.replacement = null;
                Resources.UnloadUnusedAssets();
            }
        }
        else
        {
            if(SplashSceneReferenceAtlas.replacement == null)
            {
                int iMaxAxisResolution;
                if( Screen.width > Screen.height ){ 
                    iMaxAxisResolution = Screen.width;
                }else{
                    iMaxAxisResolution = Screen.height;
                }
                
                if(iMaxAxisResolution >= SHDResolutionCutOff){
                    SplashSceneReferenceAtlas.replacement = (Resources.Load("Atlases/Sprite2x/SplashScene2x", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
                }else{
                    SplashSceneReferenceAtlas.replacement = (Resources.Load("Atlases/Sprite1x/SplashScene1x", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
                }
            }
        }
    }
	
	/// <summary>
	/// Awake clears this replacement, so the daily bonus atlas has to be loaded again through this
	/// method after every Awake.
	/// </summary>
	public void loadUnloadDailyBonusAtlas(bool unload = false)
	{
		if(unload == true)
		{
			if(mDailyBonusReferenceAtlas.replacement != null)
			{
				mDailyBonusReferenceAtlas.replacement = null;
				Resources.UnloadUnusedAssets();
			}
		}
		else
		{
			if(mDailyBonusReferenceAtlas.replacement == null)
			{
				int iMaxAxisResolution;
		        if( Screen.width > Screen.height ){ 
					iMaxAxisResolution = Screen.width;
				}else{
					iMaxAxisResolution = Screen.height;
				}
				
		        if(iMaxAxisResolution >= SHDResolutionCutOff){
		            mDailyBonusReferenceAtlas.replacement = (Resources.Load("Atlases/Sprite2x/DailyBonusAtlas2x", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
		        }else{
		        	mDailyBonusReferenceAtlas.replacement = (Resources.Load("Atlases/Sprite1x/DailyBonusAtlas1x", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
		        }
			}
		}
	}
	
	/// <summary>
	/// Drops the zodiac replacement at once but leaves the background replacement set. When a
	/// background replacement exists, UnloadUnusedAssets runs two seconds later. If only the zodiac
	/// replacement was set, nothing is freed here. The checks use Unity's object truth test, which
	/// is false for null or destroyed atlases.
	/// </summary>
	public void unloadCurrentZodiacSignAtlas()
	{
		if(ZodiacReferenceAtlas.replacement)
		{
			ZodiacReferenceAtlas.replacement = null;
		}
		if(BakgroundReferenceAtlas.replacement)
		{
			// Invoke finds deleteOldBackground by name, so renaming that method silently stops the
			// delayed unload.
			this.Invoke("deleteOldBackground",2);
		}
	}
	
	void deleteOldBackground()
	{
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Unlike unloadCurrentZodiacSignAtlas, this method frees unused assets immediately and never
	/// touches the background atlas.
	/// </summary>
	public void unloadOnlyCurrentZodiacSignAtlas()
	{
		if(ZodiacReferenceAtlas.replacement)
		{
			ZodiacReferenceAtlas.replacement = null;
			Resources.UnloadUnusedAssets();
		}
	}
	
	/// <summary>
	/// Returns false and changes nothing when atlasName is empty. atlasName must not be null,
	/// because Equals is called on it outside the try. Otherwise it unloads the current zodiac
	/// atlas, loads the path Atlases/ZodiacAtlases/&lt;zodiacName&gt;/&lt;atlasName&gt;1x, and
	/// returns true even when the Taurus fallback was used.
	/// </summary>
	public bool loadZodiacSignAtlas(string atlasName, string zodiacName)
	{
		bool retValue = false;
		if (!atlasName.Equals(string.Empty)) {
		// unload current atlas before loading the new one
			unloadCurrentZodiacSignAtlas();
			var maxAxisResolution = (Screen.width > Screen.height) ? Screen.width : Screen.height;
			try {
				// load sprite atlas
				if (maxAxisResolution >= SHDResolutionCutOff) {
					ZodiacReferenceAtlas.replacement = (Resources.Load("Atlases/ZodiacAtlases/"+ zodiacName+"/"+atlasName+ "1x", typeof (GameObject)) as GameObject).GetComponent<UIAtlas>();
				} else {
					// load 1X assets
					ZodiacReferenceAtlas.replacement = (Resources.Load("Atlases/ZodiacAtlases/"+ zodiacName+"/"+atlasName+ "1x", typeof (GameObject)) as GameObject).GetComponent<UIAtlas>();
				}
				
				
			} catch ( System.Exception ) {
				
				// A missing resource arrives here as the NullReferenceException from GetComponent
				// on null. The fallback replaces both the background and the zodiac atlas with the
				// Taurus ones, whereas the success path leaves the background unchanged.
				BakgroundReferenceAtlas.replacement = (Resources.Load("Atlases/ZodiacAtlases/Taurus/background_atlasTaurus", typeof (GameObject)) as GameObject).GetComponent<UIAtlas>();
				ZodiacReferenceAtlas.replacement = (Resources.Load("Atlases/ZodiacAtlases/Taurus/atlasTaurus1x", typeof (GameObject)) as GameObject).GetComponent<UIAtlas>();
				// default to Taurus
			}
			retValue = true;
		}
		
		return retValue;

	}
	
    /// <summary>
    /// Looks up the sign saved under the currentZodiacName PlayerPrefs key, defaulting to Aries, in
    /// the engine's zodiac config. Each config entry must be a Dictionary&lt;string,object&gt; with
    /// name and atlas_name keys. A match loads
    /// Atlases/ZodiacAtlases/&lt;name&gt;/background_&lt;atlas_name&gt;; for example, name Leo and
    /// atlas_name atlasLeo give Atlases/ZodiacAtlases/Leo/background_atlasLeo. It returns true only
    /// when that load succeeds.
    /// </summary>
    public bool loadZodiacBackgroundAtlas()
    {
        // load selected background atlas
    	bool retValue = false;
		string selectedZodiacName = PlayerPrefs.GetString("currentZodiacName", "Aries");
		var zodiacConfig = CIGameEngine.Instance().mZodiacConfig;
		if(zodiacConfig.Count != 0)
		{
			// The loop does not stop at a match, so if names are duplicated the last matching
			// entry sets the background. An empty config or no match leaves the background as it
			// was and returns false.
			for(int loop=0;loop<zodiacConfig.Count;loop++)
			{
				var data = zodiacConfig[loop] as Dictionary<string,object>;
				var names = data["name"].ToString();
				var zodiacAtlasName = data["atlas_name"].ToString();
				
					if(names.Equals(selectedZodiacName))// load only the selected zodiac to optimise memory
					{
						try {
							BakgroundReferenceAtlas.replacement = (Resources.Load("Atlases/ZodiacAtlases/"+ names +"/background_"+zodiacAtlasName, typeof (GameObject)) as GameObject).GetComponent<UIAtlas>();
							retValue = true;
						} catch(System.Exception) {
							BakgroundReferenceAtlas.replacement = (Resources.Load("Atlases/ZodiacAtlases/Taurus/background_atlasTaurus", typeof (GameObject)) as GameObject).GetComponent<UIAtlas>();
						}
					}
			}
		}
		return retValue;
    }
}}
