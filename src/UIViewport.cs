using UnityEngine;

/// <summary>
/// Helper script that allows NGUI panels to easily be used to show 3D objects.
/// Attach this script to a camera and point "topLeft" and "bottomRight" references to two game objects ("anchors").
/// This script will then modify the camera's viewport rectangle's to show the exact region within those two objects' boundaries.
/// This is an incredibly handy way to render mini-portraits, or show item models as entries in the scroll bars.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Screen y grows upward, so the bottom-right anchor gives the rect's bottom edge. At
			// 800x600, tl (100,500) and br (300,200) give x 0.125, y 0.333, width 0.25, height
			// 0.5.
			Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height,
				(br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);

			// Scaling by the height fraction keeps world units per pixel equal to a full-screen
			// camera of size fullSize.
			float ratio = fullSize * rect.height;

			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != ratio) mCam.orthographicSize = ratio;
		}
	}
}
