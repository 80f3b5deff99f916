/*
 * Ping-pongs this object's x position toward 0.25 and back, linearly and endlessly, with each leg
 * taking 15 seconds.
 */
using UnityEngine;


public class UIBackgroundAccelerator : MonoBehaviour {
	
	float xAmount = 0.25f;
	float duration = 15.0f;
	
	void Start()
	{
		iTween.MoveTo(gameObject ,iTween.Hash("x",xAmount,"time",duration,"looptype","pingPong","easetype","linear"));
	}
}
