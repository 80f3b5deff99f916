// Stand-in for NGUI's layout and scrolling: UIGrid, UIScrollView, UICenterOnChild, SpringPanel and
// UIWrapContent, with the members that the game's code calls. Grids really lay their children out,
// and a spring really moves its panel over the frames, then reports that it has finished.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Lays its children out in cells, row by row (or column by column), maxPerLine to a line.</summary>
public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	/// <summary>Cells to a line; 0 puts every cell on one line.</summary>
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Inactive children take no cell.</summary>
	public bool hideInactive = true;

	/// <summary>Setting it true has the grid lay itself out again on its next Update.</summary>
	public bool repositionNow { set { if (value) enabled = true; } }

	/// <summary>The children that take cells, in cell order.</summary>
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		Transform t = transform;
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			if (!hideInactive || child.gameObject.activeSelf) list.Add(child);
		}
		if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		else if (sorting == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else if (sorting == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		return list;
	}

	public Transform GetChild(int index)
	{
		List<Transform> list = GetChildList();
		return index < list.Count ? list[index] : null;
	}

	/// <summary>Puts each child at its cell: x grows to the right, y downwards from the grid's origin.</summary>
	public virtual void Reposition()
	{
		int x = 0;
		int y = 0;
		foreach (Transform t in GetChildList())
		{
			float z = t.localPosition.z;
			t.localPosition = (arrangement == Arrangement.Horizontal) ?
				new Vector3(cellWidth * x, -cellHeight * y, z) :
				new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}

	/// <summary>Lays out once, then rests until it is enabled again.</summary>
	protected virtual void Start() { Reposition(); enabled = false; }

	protected virtual void Update() { Reposition(); enabled = false; }
}

/// <summary>A panel whose content is dragged; here it holds the scroll state that its helpers read and set.</summary>
[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public float momentumAmount = 35f;
	public Vector3 currentMomentum = Vector3.zero;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;
	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	public OnDragNotification onDragging;
	/// <summary>The centring helper that works on this view.</summary>
	public UICenterOnChild centerOnChild;
	/// <summary>The game's booster centring helper that works on this view.</summary>
	public MonoBehaviour centerOnBooster;

	UIPanel mPanel;
	bool mStartKept;
	Vector3 mStartPosition;
	Vector2 mStartClipOffset;

	/// <summary>The panel on the same object.</summary>
	public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }

	public bool isDragging { get; protected set; }

	public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }

	public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }

	void Start() { KeepStart(); }

	void KeepStart()
	{
		if (mStartKept || panel == null) return;
		mStartKept = true;
		mStartPosition = panel.cachedTransform.localPosition;
		mStartClipOffset = panel.clipOffset;
	}

	/// <summary>Brings the content back to where it started, and stops it.</summary>
	public void ResetPosition()
	{
		KeepStart();
		currentMomentum = Vector3.zero;
		if (panel == null) return;
		SpringPanel spring = GetComponent<SpringPanel>();
		if (spring != null) spring.enabled = false;
		panel.cachedTransform.localPosition = mStartPosition;
		panel.clipOffset = mStartClipOffset;
	}
}

/// <summary>Moves a panel to a target position over the frames, then calls onFinished.</summary>
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	/// <summary>
	/// Springs the panel on go to pos; without animation it is put there at once, and it finishes on
	/// its next Update. onFinished starts empty, for the caller to set.
	/// </summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength, bool animation = true)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		if (!animation) sp.MoveTo(pos);
		sp.enabled = true;
		return sp;
	}

	/// <summary>Moves the panel; its visible area stays where it was, so the content scrolls.</summary>
	void MoveTo(Vector3 pos)
	{
		Vector3 before = transform.localPosition;
		transform.localPosition = pos;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) panel.clipOffset -= new Vector2(pos.x - before.x, pos.y - before.y);
	}

	void Update()
	{
		Vector3 pos = Vector3.Lerp(transform.localPosition, target, 1f - Mathf.Exp(-strength * Time.deltaTime));
		bool done = (pos - target).sqrMagnitude < 0.01f;
		MoveTo(done ? target : pos);
		if (!done) return;
		enabled = false;
		if (onFinished != null) onFinished();
	}
}

/// <summary>Centres its scroll view on one of its children by springing the panel.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;
	public SpringPanel.OnFinished onFinished;

	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void Start() { Recenter(); }

	/// <summary>Centres on the active child nearest the middle of the panel.</summary>
	void Recenter()
	{
		UIScrollView view = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (view == null || view.panel == null) return;
		view.centerOnChild = this;
		Vector3[] corners = view.panel.worldCorners;
		Vector3 center = (corners[2] + corners[0]) * 0.5f;
		Transform closest = null;
		float min = float.MaxValue;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			float distance = (t.position - center).sqrMagnitude;
			if (distance < min) { min = distance; closest = t; }
		}
		if (closest != null) CenterOn(closest);
	}

	/// <summary>
	/// Makes target the centred child and springs the scroll view's panel until target sits in its
	/// middle; the spring then calls onFinished. Without a scroll view nothing moves.
	/// </summary>
	public void CenterOn(Transform target)
	{
		mCenteredObject = (target != null) ? target.gameObject : null;
		UIScrollView view = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (target == null || view == null || view.panel == null) return;
		Transform panelTrans = view.panel.cachedTransform;
		Vector3[] corners = view.panel.worldCorners;
		Vector3 center = (corners[2] + corners[0]) * 0.5f;
		Vector3 offset = panelTrans.InverseTransformPoint(target.position) - panelTrans.InverseTransformPoint(center);
		if (!view.canMoveHorizontally) offset.x = 0f;
		if (!view.canMoveVertically) offset.y = 0f;
		offset.z = 0f;
		SpringPanel.Begin(view.panel.cachedGameObject, panelTrans.localPosition - offset, springStrength).onFinished = onFinished;
	}
}

/// <summary>Recycles the children of a long scrolling list; the game only turns it off.</summary>
public class UIWrapContent : MonoBehaviour { }
