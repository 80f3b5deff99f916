// Stand-in for NGUI's tweens (UITweener, TweenPosition, TweenScale, TweenColor): the members that
// the game's code calls. A tween runs in Update over Time.deltaTime from its start value to its end
// value, sets the end value, turns itself off and runs its onFinished list. Every method eases
// linearly.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }

	public Method method = Method.Linear;
	public float duration = 1f;
	/// <summary>Runs each time the tween reaches its end; entries stay for the next run.</summary>
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor = 0f;

	/// <summary>Sets the tweened value at factor 0 (start) .. 1 (end).</summary>
	protected abstract void OnUpdate(float factor);

	/// <summary>Restarts the tween of type T on go (added if missing) to run for duration seconds.</summary>
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mFactor = 0f;
		comp.duration = duration;
		comp.enabled = true;
		return comp;
	}

	/// <summary>A tween of no duration takes its end value at once, without running onFinished.</summary>
	protected void EndIfInstant()
	{
		if (duration > 0f) return;
		mFactor = 1f;
		OnUpdate(1f);
		enabled = false;
	}

	void Update()
	{
		mFactor += (duration > 0f) ? Time.deltaTime / duration : 1f;
		if (mFactor < 1f)
		{
			OnUpdate(mFactor);
			return;
		}
		mFactor = 1f;
		OnUpdate(1f);
		enabled = false;
		EventDelegate.Execute(onFinished);
	}
}

/// <summary>Moves the object's local position.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = go.transform.localPosition;
		comp.to = pos;
		comp.EndIfInstant();
		return comp;
	}
}

/// <summary>Scales the object's local scale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = go.transform.localScale;
		comp.to = scale;
		comp.EndIfInstant();
		return comp;
	}
}

/// <summary>Changes the colour of the widget on the object.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float factor)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) widget.color = Color.Lerp(from, to, factor);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		UIWidget widget = go.GetComponent<UIWidget>();
		comp.from = (widget != null) ? widget.color : Color.white;
		comp.to = color;
		comp.EndIfInstant();
		return comp;
	}
}
