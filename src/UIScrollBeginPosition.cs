using UnityEngine;

/// <summary>
/// Center scroll view on child game object.
/// </summary>
[AddComponentMenu("NGUI/Interaction/Center Scroll View on Click")]
public class UIScrollBeginPosition : MonoBehaviour
{
	void OnEnable()
	{
		BringToCenter();
	}

	/// <summary>
	/// Bring this object to the center of the scroll view.
	/// </summary>

	void BringToCenter ()
	{
		string bgName = null;
		// Only values 0 to 3 map to an item name; any other value leaves bgName null and nothing
		// is centred.
		switch(PlayerPrefs.GetInt("background_value"))
		{
		case 0:
			bgName = "bg1";
			break;
		case 1:
			bgName = "bg2";
			break;
		case 2:
			bgName = "bg3";
			break;
		case 3:
			bgName = "bg4";
			break;
		}
		// Is there a center on child component?
		if (gameObject.name.Equals(bgName))
		{
			UICenterOnChild center = NGUITools.FindInParents<UICenterOnChild>(gameObject);
			UIPanel sv = NGUITools.FindInParents<UIPanel>(gameObject);

			if (center != null)
			{
				// A disabled UICenterOnChild blocks the spring fallback as well.
				if (center.enabled) center.CenterOn(transform);
			}
			else if (sv != null && sv.clipping != UIDrawCall.Clipping.None)
			{
				// No centering on child -- zero out the drag
				UIScrollView dr = sv.GetComponent<UIScrollView>();
				// The panel is offset by minus this child's local position, which puts the child
				// at the centre; axes that cannot scroll keep their current position.
				Vector3 offset = -sv.cachedTransform.InverseTransformPoint(transform.position);
				if (!dr.canMoveHorizontally) offset.x = sv.cachedTransform.localPosition.x;
				if (!dr.canMoveVertically) offset.y = sv.cachedTransform.localPosition.y;
				// Strength 6 controls how fast SpringPanel eases toward the target.
				SpringPanel.Begin(sv.cachedGameObject, offset, 6f, true);
			}
		}
	}
}
