/*
 * Lets the player pick a seasonal menu background by centring one of four grid items. On enable it
 * reloads the background atlases, shows the current season sprite and fades the second child panel
 * in after one second. Each time the grid's centring spring finishes, PerformActionForCenter saves
 * the centred item as background_value and marks that item. If the saved value changed, the
 * background is then dimmed, its sprite swapped and the colour raised again.
 */
using UnityEngine;
using System.Collections.Generic;

using Zalretra.GamePlayer;
using Zalretra.Utilities;

public class UIBackGroundChanger : MonoBehaviour {
	
	public GameObject panelGrid;
	
	public UISprite mMenuBackground;
	
	/// <summary>
	/// Saved background_value (0 to 3); BringToCenter uses it to choose which item to centre.
	/// </summary>
	int oldSeasonValue;
	
	void OnEnable()
	{
		oldSeasonValue = PlayerPrefs.GetInt("background_value", 0);
		
		CIMainController.Instance().loadAllBackgroundAtlast();
		
		string newSpriteName = CIUtilities.Instance().getBackgroundSpriteForSeason();
		
		if(!mMenuBackground.spriteName.Equals(newSpriteName))
		{
			mMenuBackground.spriteName = newSpriteName;
		}
		
		// The second child must carry a UIPanel; its alpha stays 0 until enableAfterDelay tweens
		// it to 1.
		gameObject.transform.GetChild(1).GetComponent<UIPanel>().alpha = 0;
		
		Invoke("enableAfterDelay",1);
	}
	
	void enableAfterDelay()
	{
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1.0f, "time", 1.0, "onUpdate", "updateAlpha"));
	}
	
	void Start()
	{
		// Both Invokes are scheduled in the same frame, so centring at 0.7 seconds happens before
		// the panel fade-in starts at 1 second.
		Invoke("BringToCenter",0.7f);
		
		// The callback fires after each centring spring settles, so every swipe that comes to rest
		// reruns the selection.
		panelGrid.GetComponent<UICenterOnChild>().onFinished = PerformActionForCenter;
	}
	
	void updateAlpha(float inValue)
	{
		gameObject.transform.GetChild(1).GetComponent<UIPanel>().alpha = inValue;
	}
	
    public void PerformActionForCenter()
    {   
		GameObject centeredObject = panelGrid.GetComponent<UICenterOnChild>().centeredObject;
		
		string season=null;
		
		oldSeasonValue = PlayerPrefs.GetInt("background_value", 0);

		if(centeredObject!=null)
		{               
	            // Names bg1 to bg4 map to values 0 to 3. The matching grid child (0 to 3 in the
	            // same order) has its child at index 2 shown and the other three hidden. Any other
	            // name changes nothing.
	            if (centeredObject.name.Equals("bg1"))
				{
					panelGrid.transform.GetChild(0).GetChild(2).gameObject.SetActive(true);
						
						panelGrid.transform.GetChild(1).GetChild(2).gameObject.SetActive(false);
						panelGrid.transform.GetChild(2).GetChild(2).gameObject.SetActive(false);
						panelGrid.transform.GetChild(3).GetChild(2).gameObject.SetActive(false);
						
						PlayerPrefs.SetInt("background_value",0);
						
						season = "Autumn";
				}
				else if (centeredObject.name.Equals("bg2"))
				{
					panelGrid.transform.GetChild(0).GetChild(2).gameObject.SetActive(false);
					
						panelGrid.transform.GetChild(1).GetChild(2).gameObject.SetActive(true);
						
						panelGrid.transform.GetChild(2).GetChild(2).gameObject.SetActive(false);
						panelGrid.transform.GetChild(3).GetChild(2).gameObject.SetActive(false);
						
						PlayerPrefs.SetInt("background_value",1);
					
					season = "Spring";
				}
				else if (centeredObject.name.Equals("bg3"))
				{
					panelGrid.transform.GetChild(0).GetChild(2).gameObject.SetActive(false);
						panelGrid.transform.GetChild(1).GetChild(2).gameObject.SetActive(false);
					
					panelGrid.transform.GetChild(2).GetChild(2).gameObject.SetActive(true);
					
					panelGrid.transform.GetChild(3).GetChild(2).gameObject.SetActive(false);
						
						PlayerPrefs.SetInt("background_value",2);
					
					season = "Summer";
				}
				else if (centeredObject.name.Equals("bg4"))
				{
					panelGrid.transform.GetChild(0).GetChild(2).gameObject.SetActive(false);
						panelGrid.transform.GetChild(1).GetChild(2).gameObject.SetActive(false);
						panelGrid.transform.GetChild(2).GetChild(2).gameObject.SetActive(false);
						
						panelGrid.transform.GetChild(3).GetChild(2).gameObject.SetActive(true);
														
						PlayerPrefs.SetInt("background_value",3);
						season = "Winter";
				}
				
				// The fade runs only when the value differs from the one read at the top of this
				// call, so re-centring on the saved item logs no event.
				if(oldSeasonValue!=PlayerPrefs.GetInt("background_value", 0))
				{  					
					CIGamePlayer.Instance().setAnimating(true);
					// Dims the background from 255 to 125 over 0.4 seconds; onUpdateComplete then
					// swaps the sprite.
					iTween.ValueTo(gameObject,iTween.Hash("from",255,"to",125,"time",0.4,"onUpdate","updateBackground","oncomplete","onUpdateComplete","oncompletetarget",gameObject,"easetype","linear"));
					LogBackgroundChangeEvent(season);
				}
			
			}
    }
	
	void onUpdateComplete()
	{
		CIUtilities.Instance().AssignSeasonFromMonth();
		
		string newSpriteName = CIUtilities.Instance().getBackgroundSpriteForSeason();
		
		if(!mMenuBackground.spriteName.Equals(newSpriteName))
		{	
			mMenuBackground.spriteName = newSpriteName;
			UIWidget mColor = mMenuBackground.gameObject.GetComponent<UIWidget>();
							
			// 0.490196 is 125/255, the grey the dimming tween ended on, set again before the
			// brightening tween starts from 125.
			mColor.color = new Color(0.490196f,0.490196f,0.490196f,1);
			
			iTween.Stop(gameObject);
			iTween.ValueTo(gameObject,iTween.Hash("from",125,"to",255,"time",0.4,"onUpdate","updateBackground","easetype","linear"));
		}
		
	// Cleared when the dimming ends, whether or not the sprite changed and without waiting for the
	// brightening tween.
	CIGamePlayer.Instance().setAnimating(false);
	}
	
	void updateBackground(int inValue)
	{
		 UIWidget mColor = mMenuBackground.gameObject.GetComponent<UIWidget>();
						
		 // inValue runs from 0 to 255, so 125 gives about 0.49 on each channel at full opacity.
		 mColor.color = new Color((inValue/255f),(inValue/255f),(inValue/255f),1);
	}
	
	private void BringToCenter()
	{                           
		string seasonName=null;
		
		 switch( oldSeasonValue )
           {
           		case 0:                 
                seasonName = "bg1";
                break;
                
          		case 1:
                seasonName = "bg2";
                break;
			
				case 2:                 
                seasonName = "bg3";
                break;
                
          		case 3:
                seasonName = "bg4";
                break;
				           
           }
		   
		   if(seasonName!=null)
		   {
		   		// GameObject.Find searches the whole scene by name, so these item names must be
		   		// unique.
		   		GameObject currentSlot = GameObject.Find( seasonName);
			
				UICenterOnChild bco = NGUITools.FindInParents<UICenterOnChild>(currentSlot);

				if (bco != null)
				{
					bco.CenterOn(currentSlot.transform);			
					// Runs the selection at once instead of waiting for the spring; onFinished
					// calls it again when the spring settles.
					PerformActionForCenter();
				}
		   }
	}
	
	private void LogBackgroundChangeEvent(string seasonBackground)
    {
		FlurryInterface _instance = FlurryInterface.SharedInstance();
		
	   Dictionary<string, string> lDict = _instance.FlurryDict;

		// The shared dictionary is cleared so that only the Background parameter goes with this
		// event.
		lDict.Clear();

		string key = "Background";
		string value = seasonBackground;
		        
        value = value.ToLower();
        
		lDict.Add(key, value);

		_instance.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kThemes, false);
    }
}
