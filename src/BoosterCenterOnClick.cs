/*
 * Centres the enclosing scroll view on the clicked object.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Booster Center on Click")]
public class BoosterCenterOnClick : MonoBehaviour
{
	void OnClick ()
	{
		BoosterCenterOn bco = NGUITools.FindInParents<BoosterCenterOn>(gameObject);
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);

		// A BoosterCenterOn parent takes precedence even when it is disabled, and in that case the
		// click does nothing.
		if (bco != null)
		{
			if (bco.enabled) bco.CenterOn(transform);
		}
		else if (panel != null && panel.clipping != UIDrawCall.Clipping.None)
		{
			UIScrollView sv = panel.GetComponent<UIScrollView>();
			// Negating the item's panel-local position moves the item to the panel origin, and an
			// axis the scroll view cannot move keeps its current value.
			Vector3 offset = -panel.cachedTransform.InverseTransformPoint(transform.position);
			if (sv != null && !sv.canMoveHorizontally) offset.x = panel.cachedTransform.localPosition.x;
			if (sv != null && !sv.canMoveVertically) offset.y = panel.cachedTransform.localPosition.y;
			SpringPanel.Begin(panel.cachedGameObject, offset, 6f, true);
		}
	}
}
