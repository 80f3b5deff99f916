using UnityEngine;
			 
#region
/// <summary>
/// Hides / activates the specified target when the button is clicked.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Activate")]
public class UIButtonActivate : MonoBehaviour
{
	/// <summary>
	/// GameObject to be activated.
	/// </summary>

	public GameObject target;

	/// <summary>
	/// Whether the target object will be set active or inactive.
	/// </summary>

	public bool state = true;

	void OnClick ()
	{
		// A missing target is ignored; state false hides it.
		if (target != null)
		NGUITools.SetActive(target, state);
	}
}
#endregion
