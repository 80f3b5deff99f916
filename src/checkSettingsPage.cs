/*
 * Hides the panel while this component is enabled, then shows it on disable and repositions the
 * grid on its first child.
 */
using UnityEngine;

public class checkSettingsPage : MonoBehaviour 
{
	
	#region Globals
	public GameObject panel;
	#endregion
	
	#region Call Backs
	void OnEnable()
	{
		panel.SetActive(false);
	}
	
	void OnDisable()
	{
		
		panel.SetActive(true);
		// A missing first child or grid throws, and the catch logs an error.
		try
		{
			panel.gameObject.transform.GetChild(0).transform.gameObject.GetComponent<UIGrid>().Reposition();
		}
		catch
		{
			Debug.LogError("probably child not found");
		}
	}
	#endregion
}
