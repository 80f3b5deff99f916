/*
 * Writes log messages only in development builds.
 */
using UnityEngine;

public class DebugUtility : MonoBehaviour{
	
	public static void Log(string str)
	{
		if(Debug.isDebugBuild)
		{
			Debug.Log (str);
		}
	}

}
