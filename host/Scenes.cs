// The scene table: for each scene that the game loads, the root objects and the components each
// holds, and the references between them that a scene would wire. Every other empty reference of a
// built component gets a blank placeholder; no scene content beyond that is written.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Scenes
{
	/// <summary>Marks a blank placeholder: it gains whatever component the game asks it for.</summary>
	public class Placeholder : Component { }

	static readonly Dictionary<string, Type[][]> sTable = new Dictionary<string, Type[][]>
	{
		{ "Bootstrap", new[] { new[] { typeof(Zalretra.ResolutionSwitchController.CIResolutionSwitchController), typeof(Initializer), typeof(CIMainController) } } },
		{ "CISplashScene", new[] { new[] { typeof(CISplashScreen) } } },
		{ "CILoadingScene", new[] { new[] { typeof(SceneLoader) }, new[] { typeof(PushNotificationAnimation) } } },
		{ "CIMainMenu", new[] {
			new[] { typeof(CIMenuController), typeof(UICamera), typeof(CIScreenshotGrab) }, new[] { typeof(CISettingsController) }, new[] { typeof(CIAchievementsController) },
			new[] { typeof(AlertController) }, new[] { typeof(CIBackKeyController) }, new[] { typeof(UIFbSyncScript) }, new[] { typeof(DailyBonusController) },
			new[] { typeof(VCStoreController) }, new[] { typeof(CIFreeBoltCreditUI) }, new[] { typeof(IAPDialog) }, new[] { typeof(VCPDialog) },
			new[] { typeof(BoosterOfferIAPDialog) }, new[] { typeof(PushNotificationAnimation) } } },
		{ "CIGameScreen", new[] {
			new[] { typeof(CIGameScreen), typeof(UICamera), typeof(CIScreenshotGrab) }, new[] { typeof(PowerupButtonController) }, new[] { typeof(CILevelMapController) },
			new[] { typeof(ZoomScrollRect), typeof(ScrollRectEnsureVisible) }, new[] { typeof(CILevelZodiacsView) }, new[] { typeof(CILevelBeginController), typeof(LevelBeginLeaderBoardController) },
			new[] { typeof(CILevelCompleteController), typeof(LevelCompleteLeaderboardController) }, new[] { typeof(CILevelFailController) },
			new[] { typeof(CILevelPreFailureController) }, new[] { typeof(CIQuestController) }, new[] { typeof(UnlockMoreLevelsUIController) },
			new[] { typeof(AlertController) }, new[] { typeof(CIBackKeyController) }, new[] { typeof(CIAchievementsController) },
			new[] { typeof(IAPDialog) }, new[] { typeof(VCPDialog) }, new[] { typeof(BoosterOfferIAPDialog) }, new[] { typeof(VCStoreController) },
			new[] { typeof(VCOutOfLivesController) }, new[] { typeof(CIFreeBoltCreditUI) }, new[] { typeof(DailyBonusController) },
			new[] { typeof(GiftMovesController) }, new[] { typeof(MyMessagesController) }, new[] { typeof(AskFriendsDialog) },
			new[] { typeof(PaywallAskFriendsController) }, new[] { typeof(CIInvertBoardUI) }, new[] { typeof(PushNotificationAnimation) },
			new[] { typeof(CITutorialController) }, new[] { typeof(CIPowerupTutorial) }, new[] { typeof(CIPowerupUsageHintController) },
			new[] { typeof(CIWeatherEffectsManager) }, new[] { typeof(CIGameEffectsManager) } } },
	};

	/// <summary>GameObject fields that point at the root object holding a type, where the code asks
	/// that object for the type's component.</summary>
	static readonly Dictionary<string, Type> sLinks = new Dictionary<string, Type>
	{
		{ "CIMenuController.mSettingsObject", typeof(CISettingsController) }, { "CIMenuController.mTropiesObject", typeof(CIAchievementsController) },
		{ "CIAchievementsController.mLevelMap", typeof(CILevelMapController) }, { "CILevelZodiacsView.mLevelMap", typeof(CILevelMapController) },
		{ "CIGameScreen.mGameScreen", typeof(PowerupButtonController) }, { "CIGameScreen.mLevelMapObject", typeof(CILevelMapController) },
		{ "CIGameScreen.mLevelBegin", typeof(CILevelBeginController) }, { "CIGameScreen.mLevelComplete", typeof(CILevelCompleteController) },
		{ "CIGameScreen.mLevelFail", typeof(CILevelFailController) }, { "CIGameScreen.mLevelPreFail", typeof(CILevelPreFailureController) },
		{ "CILevelFailController.mLevelMapObject", typeof(CILevelMapController) }, { "CILevelFailController.mRotateBoardUI", typeof(CIInvertBoardUI) },
		{ "CILevelFailController.mPushNotificationPanel", typeof(PushNotificationAnimation) },
		{ "CILevelMapController.mLevelMapHolder", typeof(ZoomScrollRect) }, { "CILevelMapController.mQuestObject", typeof(CIQuestController) },
		{ "CILevelMapController.mUnlockMoreLevelObject", typeof(UnlockMoreLevelsUIController) },
		{ "CILevelPreFailureController.mLevelFailObject", typeof(CILevelFailController) }, { "CILevelPreFailureController.mPreLevelFailObject", typeof(CILevelPreFailureController) }, { "CILevelPreFailureController.mLevelMapObject", typeof(CILevelMapController) },
		{ "CIQuestController.mUnlockMoreLevels", typeof(UnlockMoreLevelsUIController) },
		{ "GiftMovesController.m_levelMapObject", typeof(CILevelMapController) }, { "MyMessagesController.m_levelMapObject", typeof(CILevelMapController) },
		{ "SceneLoader.mPushNotificationUI", typeof(PushNotificationAnimation) },
		{ "UnlockMoreLevelsUIController.mLevelMapObject", typeof(CILevelMapController) }, { "UnlockMoreLevelsUIController.mQuestObject", typeof(CIQuestController) },
		{ "VCStoreController.mFreeBoltCreditUI", typeof(CIFreeBoltCreditUI) }, { "ZoomScrollRect.scrollPanel", typeof(ScrollRectEnsureVisible) },
	};

	/// <summary>The tags that the code finds scene objects by.</summary>
	static readonly Dictionary<Type, string> sTags = new Dictionary<Type, string>
	{
		{ typeof(CIGameScreen), "MainCamera" }, { typeof(CIMenuController), "MainCamera" }, { typeof(CILevelMapController), "levelMap" }, { typeof(CILevelCompleteController), "levelComplete" }, { typeof(CILevelFailController), "levelFailure" },
	};

	/// <summary>Panels that the code shows by activating their object: they start inactive.</summary>
	static readonly Type[] sHidden = { typeof(CILevelBeginController), typeof(CILevelCompleteController), typeof(CILevelFailController),
		typeof(CILevelPreFailureController), typeof(CISettingsController), typeof(CIAchievementsController) };

	static readonly Dictionary<Type, Component> sRoots = new Dictionary<Type, Component>();
	static GameObject sReferences;	// holds the current scene's placeholders
	static readonly HashSet<Type> sWiring = new HashSet<Type>();	// types being wired, to stop a cycle

	/// <summary>Points the engine at the data folders and the stand-in server, and builds the first scene.</summary>
	public static void Start(string dataPath)
	{
		Application.persistentDataPath = dataPath;
		Resources.RootPath = FindResources(AppContext.BaseDirectory) ?? Resources.RootPath;
		GameServerStandIn.Register();
		Wiring();
		Application.SceneBuilder = Build;
		Build("Bootstrap");
	}

	/// <summary>Lets blank placeholders gain the components and children the game asks them for.</summary>
	static void Wiring()
	{
		Engine.ComponentFallback = Fallback;
		Engine.ChildFallback = (parent, index) =>
		{
			if (parent.gameObject.GetComponents<Placeholder>().Length == 0) throw new ArgumentOutOfRangeException(nameof(index));
			while (parent.childCount <= index) NewPlaceholder(parent.name + parent.childCount, parent);
			return parent.GetChild(index);
		};
		Resources.PrefabBuilder = (path, prefab) => prefab.AddComponent<Placeholder>();
	}

	/// <summary>One component on a root object of its own, wired as a scene wires it and started,
	/// outside any scene of the table.</summary>
	public static T Add<T>() where T : MonoBehaviour
	{
		Wiring();
		if (!sReferences)
		{
			sReferences = new GameObject("references");
			sReferences.AddComponent<Placeholder>();
		}
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		go.AddComponent<Placeholder>();
		T component = go.AddComponent<T>();
		sRoots[typeof(T)] = component;
		Wire(component);
		go.SetActive(true);
		Engine.Frame();
		return component;
	}

	/// <summary>Takes the host's hooks off the engine again.</summary>
	public static void Stop()
	{
		Engine.ComponentFallback = null;
		Engine.ChildFallback = null;
		Resources.PrefabBuilder = null;
		Application.SceneBuilder = null;
	}

	static string FindResources(string dir)
	{
		for (; dir != null; dir = Path.GetDirectoryName(dir))
			if (Directory.Exists(Path.Combine(dir, "src", "Resources"))) return Path.Combine(dir, "src", "Resources");
		return null;
	}

	/// <summary>Builds a scene: its root objects are made inactive, wired, then activated, so that
	/// Awake finds every reference in place.</summary>
	public static void Build(string name)
	{
		Console.WriteLine("Scene: " + name);
		sRoots.Clear();
		sReferences = new GameObject(name + " references");
		sReferences.SetActive(false);
		sReferences.AddComponent<Placeholder>();
		if (name == "Bootstrap") Object.DontDestroyOnLoad(sReferences);
		List<GameObject> roots = new List<GameObject> { sReferences };
		foreach (Type[] types in sTable[name])
		{
			GameObject go = new GameObject(types[0].Name);
			go.SetActive(false);
			go.AddComponent<Placeholder>();
			if (sTags.TryGetValue(types[0], out string tag)) go.tag = tag;
			foreach (Type type in types) sRoots[type] = go.AddComponent(type);
			roots.Add(go);
		}
		foreach (Component c in sRoots.Values.ToArray()) Wire(c);
		foreach (GameObject go in roots) go.SetActive(!go.GetComponents<MonoBehaviour>().Any(c => sHidden.Contains(c.GetType())));
	}

	/// <summary>Fills the empty serialized references of a component; a string reads "" as Unity
	/// serializes it.</summary>
	static void Wire(Component c)
	{
		if (!sWiring.Add(c.GetType())) return;
		for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				bool serialized = field.IsPublic ? !field.IsDefined(typeof(NonSerializedAttribute), false) : field.IsDefined(typeof(SerializeField), false);
				object value = field.GetValue(c);
				if (!serialized || field.IsInitOnly || field.IsDefined(typeof(HideInInspector), false) || (value is Object o ? (bool)o : value != null)) continue;
				object blank = field.FieldType == typeof(string) ? "" : t.Assembly != typeof(Initializer).Assembly ? null : Blank(field.FieldType, t.Name + "." + field.Name, field.Name);
				if (blank != null) field.SetValue(c, blank);
			}
		sWiring.Remove(c.GetType());
	}

	static object Blank(Type type, string key, string name)
	{
		if (type == typeof(GameObject))
		{
			if (sLinks.TryGetValue(key, out Type linked) && sRoots.TryGetValue(linked, out Component root)) return root.gameObject;
			return NewPlaceholder(name, sReferences.transform);
		}
		if (type == typeof(UIAtlas)) return Resources.Load("Atlases/" + name, type);	// an atlas is a prefab, shared by name
		if (typeof(Component).IsAssignableFrom(type))
		{
			Component root = sRoots.Values.FirstOrDefault(c => c && type.IsInstanceOfType(c));
			if (root != null || sWiring.Contains(type) || IsRootType(type)) return root;
			return Engine.AddComponent(NewPlaceholder(name, sReferences.transform), type, Wire);
		}
		if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
		{
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}
		Type element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
		if (element == null || !typeof(Object).IsAssignableFrom(element)) return null;
		IList list = type.IsArray ? Array.CreateInstance(element, 9) : (IList)Activator.CreateInstance(type);
		for (int i = 0; i < 9; i++)
		{
			object item = Blank(element, key, name + i);
			if (type.IsArray) list[i] = item; else list.Add(item);
		}
		return list;
	}

	static GameObject NewPlaceholder(string name, Component parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.AddComponent<Placeholder>();
		return go;
	}

	/// <summary>A placeholder answers GetComponent with a new component of the type asked for, as the
	/// scene object it stands for would hold one; a scene's root types are only wired, never made.</summary>
	static Component Fallback(GameObject go, Type type)
	{
		if (go.GetComponents<Placeholder>().Length == 0 || type.IsAbstract || !typeof(Component).IsAssignableFrom(type) || type == typeof(Placeholder)) return null;
		return IsRootType(type) ? null : Engine.AddComponent(go, type, Wire);
	}

	static bool IsRootType(Type type)
	{
		return sTable.Values.Any(scene => scene.Any(root => root.Contains(type)));
	}

	/// <summary>Delivers a tap, as NGUI would: calls the handler on the first active component of the
	/// named type, with an optional argument.</summary>
	public static bool Tap(string typeName, string method, string argument)
	{
		Type type = typeof(Initializer).Assembly.GetType(typeName);
		MonoBehaviour target = type == null ? null : Object.FindObjectsOfType(type).OfType<MonoBehaviour>().FirstOrDefault(mb => mb.gameObject.activeInHierarchy);
		MethodInfo handler = target == null || method == null ? null : type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			.FirstOrDefault(m => m.Name == method && m.GetParameters().Length == (argument == null ? 0 : 1));
		if (handler == null)
		{
			Console.WriteLine("No handler " + typeName + " " + method);
			return false;
		}
		UICamera.currentTouch = new UICamera.MouseOrTouch { current = target.gameObject };
		UICamera.current = Object.FindObjectOfType(typeof(UICamera)) as UICamera;
		try
		{
			object[] args = argument == null ? null : new[] { Convert.ChangeType(argument, handler.GetParameters()[0].ParameterType) };
			handler.Invoke(target, args);
		}
		catch (Exception e)
		{
			Console.WriteLine("Exception: " + (e.InnerException ?? e));
		}
		UICamera.currentTouch = null;
		return true;
	}
}
