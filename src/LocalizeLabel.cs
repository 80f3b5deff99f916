/*
 * In Awake, replaces the text of this object's UILabel with the localized string for key. An empty
 * key or a missing label leaves the text unchanged.
 */
using UnityEngine;
using Zalretra.LocalizationManager;

public class LocalizeLabel : MonoBehaviour
{
	public string key;
	
	void Awake()
	{
		if (!string.IsNullOrEmpty(key)){
			UILabel lbl = gameObject.GetComponent<UILabel>();
			if(lbl != null) lbl.text = CILocalizationManager.Instance().Get(key);
		}
	}	
}
