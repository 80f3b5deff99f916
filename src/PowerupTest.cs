/*
 * Debug screen whose first three IMGUI buttons log the product id that PowerupManager holds for
 * three powerup types. The fourth button calls BuyPowerup.
 */
using UnityEngine;

public class PowerupTest : MonoBehaviour 
{
	// Use this for initialization
	void Awake () 
	{
		// Both singletons are touched in Awake so they exist before any button uses them.
		PowerupManager.SharedInstance();
		IAPInterface.SharedInstance();
	}

	void OnGUI ()
	{
		if(GUI.Button(new Rect(10, 10, 100, 100), "GetBoosterVal"))
		{
			// The "as string" cast gives null when the stored value is not a string, and that null
			// is what gets logged.
			string powerupValue1 = PowerupManager.SharedInstance().GetPowerupValue(PowerupType.kPowerupTypeBooster, 2, PowerupParam.kPowerupParamProductID) as string;
			DebugUtility.Log(powerupValue1);
		}
		
		if(GUI.Button(new Rect(10, 120, 100, 100), "GetStratergizerVal"))
		{
			string powerupValue2 = PowerupManager.SharedInstance().GetPowerupValue(PowerupType.kPowerupTypeStratergizer, 1, PowerupParam.kPowerupParamProductID) as string;
			DebugUtility.Log(powerupValue2);
		}
		
		if(GUI.Button(new Rect(10, 230, 100, 100), "GetStratergizerVal"))
		{
			string powerupValue3 = PowerupManager.SharedInstance().GetPowerupValue(PowerupType.kPowerupTypeSaveMe, 4, PowerupParam.kPowerupParamProductID) as string;
			DebugUtility.Log(powerupValue3);
		}
		
		if(GUI.Button(new Rect(10, 340, 100, 100), "Purchase"))
		{
			PowerupManager.SharedInstance().BuyPowerup(PowerupType.kPowerupTypeSaveMe, 3, 1, null);
		}
	}
}
