using UnityEngine;

/// <summary>
/// Sits on a level map cell's paywall button: CILevelMapController sets the gate the button
/// stands for when it lays the map out, and opens that gate's unlock panel when it is tapped.
/// </summary>
public class PaywallButton : MonoBehaviour
{
	public PaywallType m_paywallType;
}
