/*
 * Keeps a lazily created shared instance, and when Unity calls Start on a scene instance it stores
 * 10 under the Score PlayerPrefs key.
 */
using UnityEngine;

namespace Zalretra.SaveManager {
public class CISaveManager : MonoBehaviour
{
	private static CISaveManager instance;
   	CISaveManager()
	{
	}
    
	public static CISaveManager Instance()
	{
		if(instance == null ){
			instance = new CISaveManager ();
		}	
		return instance;
		
	}
	// Use this for initialization
	void Start () {
        PlayerPrefs.SetInt("Score",10);
		
	}
}}
