using UnityEngine;

#region 

/// <summary>
/// This script accompanies a UIPopupList button, and controls which localization file the game will load at start up.
/// </summary>

[RequireComponent(typeof(UIPopupList))]
[AddComponentMenu("NGUI/Interaction/Language Selection")]
public class LanguageSelection : MonoBehaviour
{
	UIPopupList mList;

	// get the UIPopupList component attached to the button
	void Awake ()
	{
		mList = GetComponent<UIPopupList>();
		// Filling the list in Awake means the items exist before Start adds the change handler.
		Refresh();
	}

	// add the reactive delegate function to the UIPopList button
	void Start ()
	{
		EventDelegate.Add(mList.onChange, () =>
		{
			// UIPopupList.current is the list that raised the change.
			Localization.language = UIPopupList.current.value;
		});
	}

	// refresh which languages the reactive button has listed based on which language files are in the resource folder
	public void Refresh ()
	{
		// With no known languages the existing items stay untouched.
		if (mList != null && Localization.knownLanguages != null)
		{
			mList.items.Clear();

			for (int i = 0, imax = Localization.knownLanguages.Length; i < imax; ++i)
			mList.items.Add(Localization.knownLanguages[i]);
			mList.value = Localization.language;
		}
	}
}


#endregion
