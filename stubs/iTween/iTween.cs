// Stand-in for the iTween asset: the calls that the game's code makes. Each tween is an iTween
// component on the object it moves. After its delay it takes its start and end values, changes
// the object over its time in Update (by Time.deltaTime; unscaled with "ignoretimescale"), and sends its onstart / onupdate /
// oncomplete messages by name to their targets (the tweened object unless a *target is given),
// with the *params value (ValueTo's onupdate gets the current value). A loop or ping-pong sends
// oncomplete at the end of every run; otherwise the tween ends there. Every ease type is linear.
// Hash keys are read in any case, and numbers may be int, float or double.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { easeInQuad, easeOutQuad, easeInCubic, easeOutCubic, easeInExpo, easeOutExpo, easeInOutExpo, linear, spring, easeInBounce, easeOutBounce, easeInBack, easeOutBack }
	public enum LoopType { none, loop, pingPong }

	enum Kind { MoveTo, MoveFrom, MoveBy, ScaleTo, ScaleFrom, RotateTo, RotateFrom, ValueTo, PunchPosition, PunchScale, PunchRotation, ShakePosition, ShakeScale, ShakeRotation, Fade }

	static GameObject cameraFade;

	Kind mKind;
	Hashtable mArgs;
	string mName;
	float mTime;
	float mDelay;
	float mElapsed;
	LoopType mLoop;
	bool mStarted;
	bool mStopped;
	bool mReverse;
	bool mLocal;
	bool mRealTime;
	// Vector tweens run from mFrom to mTo (along mPath when there is one); punches and shakes move
	// about mFrom by up to mTo; ValueTo runs from mValueFrom to mValueTo.
	Vector3 mFrom;
	Vector3 mTo;
	Vector3[] mPath;
	object mValueFrom;
	object mValueTo;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveTo); }
	public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveFrom); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleTo); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleFrom); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateTo); }
	public static void RotateFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateFrom); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ValueTo); }
	public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchPosition); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchScale); }
	public static void PunchRotation(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchRotation); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, Kind.ShakePosition); }
	public static void ShakeScale(GameObject target, Hashtable args) { Launch(target, args, Kind.ShakeScale); }
	public static void ShakeRotation(GameObject target, Hashtable args) { Launch(target, args, Kind.ShakeRotation); }

	/// <summary>Plays a clip after a delay; nothing is heard here, so the call is accepted.</summary>
	public static void Stab(GameObject target, AudioClip audioclip, float delay) { }

	/// <summary>Adds the screen-fade object (nothing is drawn) that CameraFadeTo tweens.</summary>
	public static GameObject CameraFadeAdd()
	{
		if (cameraFade == null) cameraFade = new GameObject("iTween Camera Fade");
		return cameraFade;
	}

	/// <summary>Runs the fade's timing and messages on the fade object, when CameraFadeAdd has made one.</summary>
	public static void CameraFadeTo(Hashtable args)
	{
		if (cameraFade != null) Launch(cameraFade, args, Kind.Fade);
	}

	/// <summary>Ends every tween, with no oncomplete.</summary>
	public static void Stop()
	{
		foreach (UnityEngine.Object tween in FindObjectsOfType(typeof(iTween))) ((iTween)tween).Dispose();
	}

	/// <summary>Ends the object's tweens, with no oncomplete.</summary>
	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>()) tween.Dispose();
	}

	public static void Stop(GameObject target, bool includechildren)
	{
		Stop(target);
		if (!includechildren) return;
		foreach (Transform child in target.transform) Stop(child.gameObject, true);
	}

	/// <summary>Ends the tweens given this "name".</summary>
	public static void StopByName(string name)
	{
		foreach (UnityEngine.Object tween in FindObjectsOfType(typeof(iTween)))
		{
			if (((iTween)tween).mName == name) ((iTween)tween).Dispose();
		}
	}

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		Hashtable clean = new Hashtable();
		// Doubles become floats, as the game's handlers take floats (e.g. "oncompleteparams", 0.8).
		foreach (DictionaryEntry entry in args) clean[entry.Key.ToString().ToLowerInvariant()] = (entry.Value is double) ? (object)Convert.ToSingle(entry.Value) : entry.Value;
		iTween tween = target.AddComponent<iTween>();
		tween.mKind = kind;
		tween.mArgs = clean;
		tween.mName = clean["name"] as string;
		tween.mTime = Number(clean, "time", 1f);
		tween.mDelay = Number(clean, "delay", 0f);
		tween.mLocal = clean["islocal"] is bool && (bool)clean["islocal"];
		tween.mRealTime = clean["ignoretimescale"] is bool && (bool)clean["ignoretimescale"];
		object loop = clean["looptype"];
		if (loop is LoopType) tween.mLoop = (LoopType)loop;
		else if (loop is string) Enum.TryParse<LoopType>((string)loop, true, out tween.mLoop);
	}

	static float Number(Hashtable args, string key, float fallback)
	{
		return args.Contains(key) ? Convert.ToSingle(args[key]) : fallback;
	}

	void Dispose()
	{
		mStopped = true;
		Destroy(this);
	}

	void Update()
	{
		if (mStopped) return;
		float delta = mRealTime ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!mStarted)
		{
			mDelay -= delta;
			if (mDelay > 0f) return;
			mStarted = true;
			TakeValues();
			Callback("onstart", null);
			if (mStopped) return;
		}
		mElapsed += delta;
		float t = (mTime > 0f) ? Mathf.Clamp01(mElapsed / mTime) : 1f;
		object value = Apply(mReverse ? 1f - t : t);
		Callback("onupdate", value);
		if (t < 1f || mStopped) return;
		if (mLoop == LoopType.none) mStopped = true;
		Callback("oncomplete", null);
		if (mLoop == LoopType.none) Destroy(this);
		else
		{
			mElapsed = 0f;
			if (mLoop == LoopType.pingPong) mReverse = !mReverse;
		}
	}

	/// <summary>Sends the message named by args[name] to args[name + "target"] (or this object).</summary>
	void Callback(string name, object value)
	{
		string method = mArgs[name] as string;
		if (string.IsNullOrEmpty(method)) return;
		GameObject target = mArgs[name + "target"] as GameObject;
		if (target == null) target = gameObject;
		if (value == null) value = mArgs[name + "params"];
		target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
	}

	Vector3 Position { get { return mLocal ? transform.localPosition : transform.position; } set { if (mLocal) transform.localPosition = value; else transform.position = value; } }

	Vector3 Rotation { get { return mLocal ? transform.localEulerAngles : transform.eulerAngles; } set { if (mLocal) transform.localEulerAngles = value; else transform.eulerAngles = value; } }

	/// <summary>The vector the hash gives under key (a Vector3, or a Transform's), with x, y, z replacing its parts.</summary>
	Vector3 Target(string key, Vector3 current, Func<Transform, Vector3> ofTransform)
	{
		object given = mArgs[key];
		if (given is Vector3) current = (Vector3)given;
		else if (given is Transform) current = ofTransform((Transform)given);
		if (mArgs.Contains("x")) current.x = Number(mArgs, "x", 0f);
		if (mArgs.Contains("y")) current.y = Number(mArgs, "y", 0f);
		if (mArgs.Contains("z")) current.z = Number(mArgs, "z", 0f);
		return current;
	}

	/// <summary>The start and end values, taken when the tween starts (after its delay).</summary>
	void TakeValues()
	{
		Vector3 amount = Target("amount", Vector3.zero, t => t.position);
		switch (mKind)
		{
		case Kind.MoveTo:
		case Kind.MoveFrom:
			mFrom = Position;
			mTo = Target("position", mFrom, t => t.position);
			if (mArgs["path"] is Vector3[])
			{
				Vector3[] points = (Vector3[])mArgs["path"];
				mPath = new Vector3[points.Length + 1];
				mPath[0] = mFrom;
				points.CopyTo(mPath, 1);
				mTo = mPath[points.Length];
			}
			break;
		case Kind.MoveBy:
			mLocal = false;
			mFrom = Position;
			mTo = mFrom + amount;
			break;
		case Kind.ScaleTo:
		case Kind.ScaleFrom:
			mFrom = transform.localScale;
			mTo = Target("scale", mFrom, t => t.localScale);
			break;
		case Kind.RotateTo:
		case Kind.RotateFrom:
			mFrom = Rotation;
			mTo = Target("rotation", mFrom, t => t.eulerAngles);
			break;
		case Kind.PunchPosition:
		case Kind.ShakePosition:
			mLocal = false;
			mFrom = Position;
			mTo = amount;
			break;
		case Kind.PunchScale:
		case Kind.ShakeScale:
			mFrom = transform.localScale;
			mTo = amount;
			break;
		case Kind.PunchRotation:
		case Kind.ShakeRotation:
			mFrom = Rotation;
			mTo = amount;
			break;
		case Kind.ValueTo:
			mValueFrom = mArgs["from"];
			mValueTo = mArgs["to"];
			break;
		}
		if (mKind == Kind.MoveFrom || mKind == Kind.ScaleFrom || mKind == Kind.RotateFrom)
		{
			Vector3 start = mTo;
			mTo = mFrom;
			mFrom = start;
		}
	}

	/// <summary>Sets the object at point t (0..1) of the tween; ValueTo returns its value instead.</summary>
	object Apply(float t)
	{
		Vector3 v = Vector3.Lerp(mFrom, mTo, t);
		if (mPath != null)
		{
			float along = t * (mPath.Length - 1);
			int i = Mathf.Min((int)along, mPath.Length - 2);
			v = Vector3.Lerp(mPath[i], mPath[i + 1], along - i);
		}
		else if (mKind >= Kind.PunchPosition && mKind <= Kind.PunchRotation)
		{
			// A punch swings twice about its start and dies away.
			v = mFrom + mTo * (Mathf.Sin(t * Mathf.PI * 4f) * (1f - t));
		}
		else if (mKind >= Kind.ShakePosition && mKind <= Kind.ShakeRotation)
		{
			// A shake jumps about its start by less and less, and settles there.
			Vector3 jump = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
			v = mFrom + Vector3.Scale(mTo, jump) * (1f - t);
		}
		switch (mKind)
		{
		case Kind.MoveTo: case Kind.MoveFrom: case Kind.MoveBy: case Kind.PunchPosition: case Kind.ShakePosition:
			Position = v;
			break;
		case Kind.ScaleTo: case Kind.ScaleFrom: case Kind.PunchScale: case Kind.ShakeScale:
			transform.localScale = v;
			break;
		case Kind.RotateTo: case Kind.RotateFrom: case Kind.PunchRotation: case Kind.ShakeRotation:
			Rotation = v;
			break;
		case Kind.ValueTo:
			return Value(t);
		}
		return null;
	}

	object Value(float t)
	{
		if (mValueFrom is Vector2) return Vector2.Lerp((Vector2)mValueFrom, (Vector2)mValueTo, t);
		if (mValueFrom is Vector3) return Vector3.Lerp((Vector3)mValueFrom, (Vector3)mValueTo, t);
		if (mValueFrom is Color) return Color.Lerp((Color)mValueFrom, (Color)mValueTo, t);
		float from = Convert.ToSingle(mValueFrom);
		return from + (Convert.ToSingle(mValueTo) - from) * t;
	}
}
