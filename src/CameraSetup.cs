/*
 * Switches the NGUI camera between mouse and touch input. Touches select touch mode, while mouse
 * movement or GUI mouse events select mouse mode and restart a short timer; once the mouse stays
 * still long enough, the camera falls back to touch.
 */
using UnityEngine;

public class CameraSetup : MonoBehaviour
{
	/// <summary>
	/// typical time between the first respond to mouse moment a click
	/// </summary>
	const float TIME_TO_WAIT_FOR_MOUSE_MOVEMENT = 0.1f;

	UICamera uiCamera;
	
	Vector3 lastMousePosition;
	float timeSinceLastMouseMovement;

	private void Awake()
	{
		uiCamera = GetComponent<UICamera>();
		uiCamera.useTouch = false;
		uiCamera.useMouse = true;
		lastMousePosition = Input.mousePosition;
	}

	private void Update()
	{
		float mouseMovement = Vector3.Distance(lastMousePosition, Input.mousePosition);
		lastMousePosition = Input.mousePosition;

		if (Input.touchCount > 0)
		{
			if (!uiCamera.useTouch)
			{
				uiCamera.useTouch = true;
				uiCamera.useMouse = false;
			}
		} 
		else if (mouseMovement > 0)
		{
			timeSinceLastMouseMovement = TIME_TO_WAIT_FOR_MOUSE_MOVEMENT;
			if (!uiCamera.useMouse)
			{
				uiCamera.useTouch = false;
				uiCamera.useMouse = true;
				uiCamera.StopHover();
			}
		}
		else 
		{
			// The check runs before the decrement, so touch mode begins on the frame after the
			// timer drops below zero.
			if (timeSinceLastMouseMovement < 0 && !uiCamera.useTouch)
			{
				uiCamera.useTouch = true;
				uiCamera.useMouse = false;
				uiCamera.StopHover();
			}

			timeSinceLastMouseMovement -= Time.deltaTime;
		}
	}

	private void OnGUI()
	{
		if(Event.current.isMouse)
			timeSinceLastMouseMovement = TIME_TO_WAIT_FOR_MOUSE_MOVEMENT;
	}
}
