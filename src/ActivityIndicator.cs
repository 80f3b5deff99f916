using UnityEngine;

/// <summary>
/// ACTIVITY INDICATOR.
/// This script is used to animate a UISprite as a rotation sprite.
/// 
/// It is nothing more than a class that is attached to UISprite that does rotation!
/// </summary>
[RequireComponent(typeof(UISprite))]
public class ActivityIndicator : MonoBehaviour {
	
	////GLOBALS////
	/// <summary>
	/// The animation speed.
	/// </summary>
	private float m_animationSpeed 		= 600f;

	/// <summary>
	/// The cached transform.
	/// </summary>
	public Transform m_transform;

	/// <summary>
	/// The m_indicator.
	/// </summary>
	public UISprite m_indicator;

	/// <summary>
	/// The m is animating.
	/// </summary>
	private bool m_isAnimating = false;

	#region UNITY METHODS
	
	
	/// <summary>
	/// Start this instance.
	/// Caches the transform.
	/// Fetches the sprite and holds it for future reference.
	/// </summary>
	void Start () 
	{
		// These fields are reassigned in Start; StartAnimating called before Start runs relies on
		// the values set in the inspector.
		m_transform 	= transform;
		m_indicator 	= gameObject.GetComponent<UISprite> ();
	}

	/// <summary>
	/// Any state of aplication!
	/// Update this instance.
	/// rotates sprite along the forward axis!
	/// </summary>
	void Update () 
	{
	
		if ( m_isAnimating == true )
		{
			//Round the object for particular time!
			//Speed is given by display frame timing between last and current frame!
			m_transform.RotateAround( m_transform.position, -m_transform.forward, Time.deltaTime * m_animationSpeed );
		}
	}
	#endregion
	
	#region Start/Stop
	
	/// <summary>
	/// Starts the animating.
	/// Activates indication!
	/// </summary>
	public void StartAnimating()
	{
		m_isAnimating = true;
		m_indicator.enabled = true;
	}
	
	/// <summary>
	/// Stops the animating.
	/// Disables indication!
	/// </summary>
	public void StopAnimating()
	{
		m_indicator.enabled = false;
		m_isAnimating = false;
	}
	
	/// <summary>
	/// Determines whether this instance is animating.
	/// </summary>
	/// <returns><c>true</c> if this instance is animating; otherwise, <c>false</c>.</returns>
	public bool IsAnimating()
	{
		return m_isAnimating;
	}
	#endregion
}
