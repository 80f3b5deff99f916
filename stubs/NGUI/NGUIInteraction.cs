// Stand-in for NGUI's input side: EventDelegate lists, buttons, toggles, bars, popup lists and
// UICamera's event state, with the members that the game's code calls. No pointer is read; whoever
// delivers a tap sets UICamera.current / currentTouch and calls the handler (UIButton's OnClick runs
// its onClick list).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>A call to make later: a callback, or a method (without parameters) named on a component.</summary>
public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;
	MonoBehaviour mTarget;
	string mMethodName;

	public EventDelegate(Callback call) { mCallback = call; }

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	/// <summary>Makes the call; a named method is looked up on the target's class and its bases.</summary>
	public void Execute()
	{
		if (mCallback != null) { mCallback(); return; }
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return;
		for (Type t = mTarget.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m != null) { m.Invoke(mTarget, null); return; }
		}
	}

	public override bool Equals(object obj)
	{
		EventDelegate other = obj as EventDelegate;
		if (other == null) return false;
		if (mCallback != null) return mCallback.Equals(other.mCallback);
		return other.mCallback == null && ReferenceEquals(mTarget, other.mTarget) && mMethodName == other.mMethodName;
	}

	public override int GetHashCode() { return mCallback != null ? mCallback.GetHashCode() : (mMethodName ?? "").GetHashCode(); }

	/// <summary>Adds the callback unless the list already holds it.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		EventDelegate ed = new EventDelegate(callback);
		int index = list.IndexOf(ed);
		if (index >= 0) return list[index];
		list.Add(ed);
		return ed;
	}

	/// <summary>Removes the callback; true if the list held it.</summary>
	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		return list != null && list.Remove(new EventDelegate(callback));
	}

	/// <summary>Calls every entry, in order; entries added or removed meanwhile wait for the next run.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate ed in list.ToArray())
		{
			if (ed != null) ed.Execute();
		}
	}
}

public class UIWidgetContainer : MonoBehaviour { }

/// <summary>The colours a button shows in each state.</summary>
public class UIButtonColor : UIWidgetContainer
{
	public enum State { Normal, Hover, Pressed, Disabled }

	public Color defaultColor = Color.white;
	public Color hover = Color.white;
	public Color pressed = Color.white;

	protected State mState = State.Normal;

	public State state { get { return mState; } set { SetState(value); } }

	protected virtual void SetState(State state) { mState = state; }
}

/// <summary>A button: its onClick list runs on a click while it is enabled, and its sprite follows its state.</summary>
public class UIButton : UIButtonColor
{
	/// <summary>The button whose onClick list is running.</summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	string mNormalSprite;
	string mPressedSprite;
	bool mIsEnabled = true;

	/// <summary>Whether the button takes clicks; turning it off shows the Disabled state.</summary>
	public virtual bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set
		{
			mIsEnabled = value;
			SetState(value ? State.Normal : State.Disabled);
		}
	}

	/// <summary>The sprite shown in every state but Pressed; set in the Normal state it shows at once.</summary>
	public string normalSprite
	{
		get { return mNormalSprite; }
		set { mNormalSprite = value; if (mState != State.Pressed) SetSprite(value); }
	}

	public string pressedSprite
	{
		get { return mPressedSprite; }
		set { mPressedSprite = value; if (mState == State.Pressed) SetSprite(value); }
	}

	protected override void SetState(State state)
	{
		base.SetState(state);
		SetSprite(state == State.Pressed ? mPressedSprite : mNormalSprite);
	}

	void SetSprite(string sprite)
	{
		UISprite target = GetComponent<UISprite>();
		if (target != null && !string.IsNullOrEmpty(sprite)) target.spriteName = sprite;
	}

	/// <summary>A click (NGUI sends OnClick to the touched object) runs onClick with current set to this button.</summary>
	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		EventDelegate.Execute(onClick);
		current = null;
	}
}

public class UIToggle : UIWidgetContainer
{
	public bool value;
}

public class UIProgressBar : UIWidgetContainer
{
	public delegate void OnDragFinished();

	public OnDragFinished onDragFinished;

	float mValue = 1f;

	/// <summary>The bar's position, kept within 0..1.</summary>
	public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

public class UIScrollBar : UIProgressBar { }

/// <summary>A list of choices; setting another value runs onChange with current set to this list.</summary>
public class UIPopupList : UIWidgetContainer
{
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	string mValue;

	public string value
	{
		get { return mValue; }
		set
		{
			if (mValue == value) return;
			mValue = value;
			UIPopupList previous = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = previous;
		}
	}
}

/// <summary>The UI camera: the event state of the touch being handled.</summary>
[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	/// <summary>One finger or the mouse.</summary>
	public class MouseOrTouch
	{
		/// <summary>The object under the touch.</summary>
		public GameObject current;
		/// <summary>How far the touch has moved since it went down.</summary>
		public Vector2 totalDelta;
		public bool dragStarted;
	}

	static List<UICamera> mList = new List<UICamera>();

	/// <summary>The UI camera handling the current event.</summary>
	public static UICamera current;
	/// <summary>The touch being handled; null outside of an event.</summary>
	public static MouseOrTouch currentTouch;

	public bool useMouse = true;
	public bool useTouch = true;

	/// <summary>The camera of the first enabled UI camera, or null when there is none.</summary>
	public static Camera mainCamera { get { return mList.Count > 0 ? mList[0].GetComponent<Camera>() : null; } }

	void OnEnable() { mList.Add(this); }

	void OnDisable() { mList.Remove(this); }

	/// <summary>Ends hovering; with no pointer nothing is hovered, so there is nothing to end.</summary>
	public void StopHover() { }
}
