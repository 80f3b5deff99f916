using UnityEngine;
using System.Collections;

/// <summary>
/// Attaching this script to a child of the table will center the draggable panel it's in on click.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Center Scroll View on Click")]
public class LevelCompleteCenterOnClick : MonoBehaviour
{
	/// <summary>
	/// Centers this child through a LevelCompleteCenterOnChild above it when there is one, and a
	/// click on the already centered child does nothing. Otherwise a clipped parent panel springs
	/// straight to this child.
	/// </summary>
	void OnClick ()
	{
		LevelCompleteCenterOnChild cent1 = NGUITools.FindInParents<LevelCompleteCenterOnChild>(gameObject);

		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		if (cent1 != null)
		{
            if (cent1.enabled && !cent1.isObjectIsAtCenter(transform))
            {
                cent1.CenterOn(transform);

                Hashtable animationData = new Hashtable();
                animationData["rounds"] = 2;
                animationData["delay"] = 0.8f;
            }
		}
		else if (panel != null && panel.clipping != UIDrawCall.Clipping.None)
		{
			// Auto-locate the scroll view
			UIScrollView sv = panel.GetComponent<UIScrollView>();

			// Figure out the difference between the panel's position and this object's position
			Vector3 offset = -panel.cachedTransform.InverseTransformPoint(transform.position);

            // Axes that cannot scroll keep the panel's current position, so the spring moves it
            // only along its scroll axis.
            if (!sv.canMoveHorizontally)
			    offset.x = panel.cachedTransform.localPosition.x;
            
            if (!sv.canMoveVertically)
			    offset.y = panel.cachedTransform.localPosition.y;

			// Spring the panel to this calculated position
			SpringPanel.Begin(panel.cachedGameObject, offset, 6f);
		}
	}
}
