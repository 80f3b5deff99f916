// Stand-in for the Unity engine (UnityEngine.dll): Object, GameObject, Component and Behaviour, with
// the implicit "alive" test, tags, components, activation, Destroy and Instantiate that clones a hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string mName;
		internal bool mDestroyed;
		static int sNextId;
		readonly int mId = ++sNextId;

		public virtual string name { get { return mName; } set { mName = value; } }
		public override string ToString() { return (name ?? "null") + " (" + GetType().FullName + ")"; }

		// As in Unity, a component made with new, on no GameObject, counts as null too.
		internal static bool IsDead(Object o) { return ReferenceEquals(o, null) || o.mDestroyed || o is Component c && c.mGameObject == null; }
		public static implicit operator bool(Object o) { return !IsDead(o); }
		public static bool operator ==(Object a, Object b)
		{
			if (IsDead(a) || IsDead(b)) return IsDead(a) && IsDead(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsDead(this); }
		public override int GetHashCode() { return mId; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!IsDead(obj)) Engine.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (!IsDead(obj)) Engine.DestroyNow(obj); }
		/// <summary>
		/// The flag is ignored, so an asset is destroyed like any other object. Unity refuses to
		/// destroy an asset unless the flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.mKeepOnLoad = true;
		}

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation); }

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
				found.AddRange(go.mComponents.Where(c => type.IsInstanceOfType(c)));
			}
			return found.ToArray();
		}

		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal Transform mTransform;
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActiveSelf = true;
		internal bool mActiveCached;	// activeInHierarchy as last announced to the components
		internal bool mIsAsset;			// a prefab or other loaded asset: never in the scene, never awake
		internal bool mKeepOnLoad;
		string mTag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			mIsAsset = asset;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			if (!asset) Engine.Register(this);
			mActiveCached = activeInHierarchy;
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag here. Unity rejects a tag that is not defined in the
		/// project.
		/// </summary>
		public string tag { get { return mTag; } set { mTag = value; } }

		public bool activeSelf { get { return mActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (!mActiveSelf || mDestroyed) return false;
				Transform p = mTransform.mParent;
				return p == null ? !mIsAsset : p.gameObject.activeInHierarchy;
			}
		}
		internal bool inScene { get { return !mTransform.root.gameObject.mIsAsset; } }
		public void SetActive(bool value)
		{
			if (mActiveSelf == value) return;
			mActiveSelf = value;
			Engine.RefreshActivation(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className)
		{
			Type type = Engine.FindComponentType(className);
			if (type == null)
			{
				Debug.LogError("AddComponent: '" + className + "' is not a known component type");
				return null;
			}
			return AddComponent(type);
		}
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return mTransform;
			if (type == typeof(RectTransform)) return mTransform as RectTransform ?? ReplaceTransform();
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (needed != null && GetComponent(needed) == null) AddComponent(needed);
			return Engine.CreateComponent(type, this, true);
		}
		RectTransform ReplaceTransform()
		{
			Transform old = mTransform;
			var rt = new RectTransform { mGameObject = this };
			rt.mLocalPosition = old.mLocalPosition; rt.mLocalRotation = old.mLocalRotation; rt.mLocalScale = old.mLocalScale;
			rt.mParent = old.mParent;
			if (old.mParent != null) old.mParent.mChildren[old.mParent.mChildren.IndexOf(old)] = rt;
			foreach (Transform c in old.mChildren) { c.mParent = rt; rt.mChildren.Add(c); }
			old.mChildren.Clear();
			old.mDestroyed = true;
			mComponents[mComponents.IndexOf(old)] = rt;
			mTransform = rt;
			return rt;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return mComponents.FirstOrDefault(c => !c.mDestroyed && type.IsInstanceOfType(c)) ?? Engine.ComponentFallback?.Invoke(this, type); }
		public Component GetComponent(string type) { return mComponents.FirstOrDefault(c => !c.mDestroyed && c.GetType().Name == type) ?? (Engine.FindComponentType(type) is Type t ? Engine.ComponentFallback?.Invoke(this, t) : null); }
		public T[] GetComponents<T>() { return mComponents.Where(c => !c.mDestroyed).OfType<T>().ToArray(); }

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (MonoBehaviour mb in mComponents.OfType<MonoBehaviour>().ToArray())
				if (!mb.mDestroyed) received |= Engine.CallByName(mb, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
		}

		/// <summary>
		/// Only the whole name is compared. Unity also reads a name containing '/' as a path down
		/// the hierarchy, but here such a name matches only an object named exactly that.
		/// </summary>
		public static GameObject Find(string name)
		{
			return Engine.SceneObjects().FirstOrDefault(go => go.activeInHierarchy && go.name == name);
		}
		/// <summary>
		/// A tag that is not defined just finds nothing and gives null in this stub, unlike Unity,
		/// which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			return Engine.SceneObjects().FirstOrDefault(go => go.activeInHierarchy && go.mTag == tag);
		}
	}

	public class Component : Object
	{
		internal GameObject mGameObject;
		public Component() { mGameObject = Engine.TakeConstructingObject(); }

		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject?.transform; } }
		public override string name { get { return mGameObject?.name; } set { if (mGameObject != null) mGameObject.name = value; } }

		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return mGameObject.GetComponent(type); }

		public void SendMessage(string methodName, object value, SendMessageOptions options) { mGameObject.SendMessage(methodName, value, options); }

		// Unity 4 shortcuts
		public Camera camera { get { return GetComponent<Camera>(); } }
	}

	public class Behaviour : Component
	{
		bool mEnabled = true;
		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value) return;
				mEnabled = value;
				if (this is MonoBehaviour mb) Engine.RefreshBehaviour(mb);
			}
		}
	}

	/// <summary>Instantiate: clones a GameObject hierarchy with its components, as Unity copies a
	/// prefab's serialized data, and points references inside the copied hierarchy at the copies.</summary>
	static class Cloner
	{
		static readonly HashSet<Type> sEngineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsDead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				// A copy made by MemberwiseClone shares every reference field with the original
				// and keeps its id, so it has the same hash code. Unity gives the new object its
				// own instance ID.
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CopyStructure(source, null, map, pairs);
			root.name = source.name + "(Clone)";
			foreach (var pair in pairs) CopyFields(pair.Key, pair.Value, map);
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			Engine.RefreshActivation(root);
			return map[original];
		}

		static GameObject CopyStructure(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(source.name, false) { tag = source.tag };
			go.mActiveSelf = source.mActiveSelf;
			go.mActiveCached = false;
			map[source] = go;
			foreach (Component c in source.mComponents.ToArray())
			{
				if (c.mDestroyed) continue;
				Component copy;
				if (c is Transform t)
				{
					copy = t is RectTransform ? go.AddComponent(typeof(RectTransform)) : go.transform;
					Transform ct = (Transform)copy;
					ct.mLocalPosition = t.mLocalPosition; ct.mLocalRotation = t.mLocalRotation; ct.mLocalScale = t.mLocalScale;
					if (parent != null) { ct.mParent = parent; parent.mChildren.Add(ct); }
				}
				else copy = Engine.CreateComponent(c.GetType(), go, false);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
				if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
			}
			foreach (Transform child in source.transform.mChildren.ToArray())
				CopyStructure(child.gameObject, go.transform, map, pairs);
			return go;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
		{
			for (Type t = from.GetType(); t != null && !sEngineBases.Contains(t) && t != typeof(object); t = t.BaseType)
			{
				bool engineType = t.Namespace != null && t.Namespace.StartsWith("UnityEngine") && t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					object value;
					if (TryCopyValue(f.GetValue(from), f.FieldType, map, depth, out value)) f.SetValue(to, value);
				}
			}
		}

		static bool Serializable(Type t)
		{
			return t.IsPrimitive || t.IsEnum || t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType && t.Assembly != typeof(object).Assembly);
		}

		static bool TryCopyValue(object value, Type type, Dictionary<Object, Object> map, int depth, out object copy)
		{
			copy = value;
			if (type.IsArray)
			{
				Type element = type.GetElementType();
				if (type.GetArrayRank() != 1 || !Serializable(element)) return false;
				if (value == null) return true;
				var source = (Array)value;
				var array = Array.CreateInstance(element, source.Length);
				for (int i = 0; i < source.Length; i++) { TryCopyValue(source.GetValue(i), element, map, depth, out object e); array.SetValue(e, i); }
				copy = array;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type element = type.GetGenericArguments()[0];
				if (!Serializable(element)) return false;
				if (value == null) return true;
				var list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) { TryCopyValue(item, element, map, depth, out object e); list.Add(e); }
				copy = list;
				return true;
			}
			if (!Serializable(type)) return false;
			if (value is Object o) { copy = map.TryGetValue(o, out Object mapped) ? mapped : o; return true; }
			if (value == null || type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
			if (depth >= 7) return false;
			Type actual = value.GetType();
			object instance = actual.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(actual, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(actual);
			CopyFields(value, instance, map, depth + 1);
			copy = instance;
			return true;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
	}
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	public sealed class ExecuteInEditMode : Attribute { }
	public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
