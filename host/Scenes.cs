// The scene table: for each scene that the game loads, the root objects and the components each
// holds, and the references between them that a scene would wire. Every other empty reference of a
// built component gets a blank placeholder of its own, under the object of the component; no scene
// content beyond that is written.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Zalretra.GameEngine;
using Zalretra.NGUI;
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
			new[] { typeof(CIMenuController), typeof(UICamera), typeof(CIScreenshotGrab), typeof(CIBackKeyController), typeof(CameraSetup) },
			new[] { typeof(CISettingsController) }, new[] { typeof(CIAchievementsController) }, new[] { typeof(AlertController) }, new[] { typeof(DailyBonusController) },
			new[] { typeof(VCStoreController) }, new[] { typeof(CIFreeBoltCreditUI) }, new[] { typeof(IAPDialog) }, new[] { typeof(VCPDialog) },
			new[] { typeof(BoosterOfferIAPDialog) }, new[] { typeof(PushNotificationAnimation) }, new[] { typeof(UIBoosterTutorial) } } },
		{ "CIGameScreen", new[] {
			new[] { typeof(CIGameScreen), typeof(UICamera), typeof(CIScreenshotGrab), typeof(CIBackKeyController), typeof(CameraSetup), typeof(CIWeatherEffectsManager) },
			new[] { typeof(CILevelMapController) }, new[] { typeof(ZoomScrollRect), typeof(ScrollRectEnsureVisible) }, new[] { typeof(CILevelZodiacsView) },
			new[] { typeof(CILevelBeginController), typeof(LevelBeginLeaderBoardController) }, new[] { typeof(CILevelCompleteController), typeof(LevelCompleteLeaderboardController) },
			new[] { typeof(CILevelFailController) }, new[] { typeof(CILevelPreFailureController) }, new[] { typeof(CIQuestController) }, new[] { typeof(UnlockMoreLevelsUIController) },
			new[] { typeof(AlertController) }, new[] { typeof(CIAchievementsController) }, new[] { typeof(IAPDialog) }, new[] { typeof(VCPDialog) },
			new[] { typeof(BoosterOfferIAPDialog) }, new[] { typeof(VCStoreController) }, new[] { typeof(VCOutOfLivesController) }, new[] { typeof(CIFreeBoltCreditUI) },
			new[] { typeof(DailyBonusController) }, new[] { typeof(GiftMovesController) }, new[] { typeof(MyMessagesController) }, new[] { typeof(AskFriendsDialog) },
			new[] { typeof(PaywallAskFriendsController) }, new[] { typeof(CIInvertBoardUI) }, new[] { typeof(PushNotificationAnimation) }, new[] { typeof(CITutorialController) },
			new[] { typeof(CIPowerupTutorial) }, new[] { typeof(CIPowerupUsageHintController) }, new[] { typeof(CIGameEffectsManager) }, new[] { typeof(UIFbSyncScript) },
			new[] { typeof(UIBoosterTutorial) } } },
	};

	/// <summary>What a GameObject field points at: the root object that holds a type, or the object of
	/// another root's field ("Type.field"). Looked up by "scene:Type.field", "Type.field", then the
	/// field's name; a target that the scene doesn't hold leaves the field empty.</summary>
	static readonly Dictionary<string, object> sLinks = new Dictionary<string, object>
	{
		{ "mLevelMapObject", typeof(CILevelMapController) }, { "m_levelMapObject", typeof(CILevelMapController) }, { "mLevelMap", typeof(CILevelMapController) },
		{ "mLevelMapHolder", typeof(ZoomScrollRect) }, { "scrollPanel", typeof(ScrollRectEnsureVisible) },
		{ "mSettingsObject", typeof(CISettingsController) }, { "mTropiesObject", typeof(CIAchievementsController) }, { "mTropiesGameScreenObject", typeof(CIAchievementsController) },
		{ "mLevelBegin", typeof(CILevelBeginController) }, { "mLevelBeginObject", typeof(CILevelBeginController) },
		{ "mLevelComplete", typeof(CILevelCompleteController) }, { "mLevelCompleteObject", typeof(CILevelCompleteController) },
		{ "mLevelFail", typeof(CILevelFailController) }, { "mLevelFailObject", typeof(CILevelFailController) },
		{ "mLevelPreFail", typeof(CILevelPreFailureController) }, { "mPreLevelFailObject", typeof(CILevelPreFailureController) },
		{ "mRotateBoardUI", typeof(CIInvertBoardUI) }, { "mRotateBoardDialogue", typeof(CIInvertBoardUI) },
		{ "mPushNotificationPanel", typeof(PushNotificationAnimation) }, { "mPushNotificationUI", typeof(PushNotificationAnimation) },
		{ "mPushNotificationUIObject", typeof(PushNotificationAnimation) }, { "mNotificatonUI", typeof(PushNotificationAnimation) },
		{ "mQuestObject", typeof(CIQuestController) }, { "mQuestControllerObject", typeof(CIQuestController) },
		{ "mUnlockMoreLevelObject", typeof(UnlockMoreLevelsUIController) }, { "mUnlockMoreLevels", typeof(UnlockMoreLevelsUIController) },
		{ "mAskFriendsObject", typeof(PaywallAskFriendsController) }, { "mQuestAskFriendsObject", typeof(PaywallAskFriendsController) },
		{ "mMyMessagesObject", typeof(MyMessagesController) }, { "mMyMessagesPanelObject", typeof(MyMessagesController) },
		{ "mFreeBoltCreditUI", typeof(CIFreeBoltCreditUI) }, { "mFreeBoltsUIDialogue", typeof(CIFreeBoltCreditUI) },
		{ "mFBSynch", typeof(UIFbSyncScript) }, { "mFbSyncUIObject", typeof(UIFbSyncScript) },
		{ "mGameScreenObject", "CIGameScreen.mGameScreen" }, { "MenuFBButtonViewController.m_bonusLabel", "CIMenuController.mBonuslabel" },
		{ "MenuFBButtonViewController.mSinglePlayerButton", "CIMenuController.mPlayButton" },
		{ "CIPowerupUsageHintController.mGameGrid", "CIGameScreen.mGridObject" }, { "CILevelBeginController.mMiddleBoosterPanel", "CILevelBeginController.mPowerupButtonController" },
		{ "CISettingsController.mTutorialObject", "CIMenuController.mTutorialObject" }, { "CISettingsController.mTutorialGrid", "CIMenuController.mTutorialGrid" },
		// The back key sees the objects of its own scene; those of the other scene stay empty.
		{ "CIMainMenu:CIBackKeyController.mMenuObject", "CIMenuController.mMenuObject" }, { "CIMainMenu:CIBackKeyController.mAboutObject", "CIMenuController.mAboutObject" },
		{ "CIMainMenu:CIBackKeyController.mTutorialObject", "CIMenuController.mTutorialObject" }, { "CIMainMenu:CIBackKeyController.mSettingsObject", typeof(CISettingsController) },
		{ "CIMainMenu:CIBackKeyController.mTropiesObject", typeof(CIAchievementsController) }, { "CIMainMenu:CIBackKeyController.mMenuBoosterTutorial", typeof(UIBoosterTutorial) },
		{ "CIMainMenu:CIBackKeyController.mAlertMenuController", typeof(AlertController) },
		{ "CIBackKeyController.mTropiesObject", null }, { "CIBackKeyController.mSettingsObject", null },
		{ "CIBackKeyController.mAskFriendsObject", typeof(AskFriendsDialog) }, { "CIBackKeyController.mLevelPauseObject", "CIGameScreen.mPauseScreen" },
		{ "CIBackKeyController.mIAPDialogueObject", "IAPDialog.m_dialogWidget" }, { "CIBackKeyController.mVCPDialogueObject", typeof(VCPDialog) },
		{ "CIBackKeyController.mVCStoreObject", typeof(VCStoreController) }, { "CIBackKeyController.mBoosterOfferDialogueObject", typeof(BoosterOfferIAPDialog) },
		{ "CIBackKeyController.mGiftMovesObject", typeof(GiftMovesController) }, { "CIBackKeyController.mVCOutOfLifeAlertObject", typeof(VCOutOfLivesController) },
		{ "CIBackKeyController.mOutOfLifePanelObject", typeof(VCOutOfLivesController) }, { "CIBackKeyController.mPowerUpTutorialObject", typeof(CIPowerupTutorial) },
		{ "CIBackKeyController.mZodiacViewObject", typeof(CILevelZodiacsView) }, { "CIBackKeyController.mDailyBonusUIObject", typeof(DailyBonusController) },
		{ "CIBackKeyController.mGameScreenTutorialObject", "CIGameScreen.mTutorialObject" }, { "CIBackKeyController.mGameSceneBoosterTutorial", typeof(UIBoosterTutorial) },
		{ "CIBackKeyController.mAlertGameScreenController", typeof(AlertController) }, { "CIBackKeyController.mINGameTutorialController", "CITutorialController.mTutorialScreen" },
		{ "CIBackKeyController.mLevelMapObject", typeof(CILevelMapController) },
	};

	/// <summary>Roots that sit inside another root's object: the chapter map inside the level map.</summary>
	static readonly Dictionary<Type, Type> sNested = new Dictionary<Type, Type> { { typeof(ZoomScrollRect), typeof(CILevelMapController) } };

	/// <summary>The tags that the code finds scene objects by.</summary>
	static readonly Dictionary<Type, string> sTags = new Dictionary<Type, string>
	{
		{ typeof(CIGameScreen), "MainCamera" }, { typeof(CIMenuController), "MainCamera" }, { typeof(CILevelMapController), "levelMap" }, { typeof(CILevelCompleteController), "levelComplete" }, { typeof(CILevelFailController), "levelFailure" },
	};

	/// <summary>Roots (by type) and fields (by "Type.field" or name) that the code only ever shows: they
	/// start hidden. A hidden field's object hangs right under its component's object, before the rest.</summary>
	static readonly HashSet<string> sHidden = new HashSet<string>
	{
		"CILevelMapController", "CILevelBeginController", "CILevelCompleteController", "CILevelFailController", "CILevelPreFailureController", "CISettingsController",
		"CIAchievementsController", "PushNotificationAnimation", "MyMessagesController", "AskFriendsDialog", "CIQuestController",
		"UnlockMoreLevelsUIController", "PaywallAskFriendsController", "CILevelZodiacsView", "UIFbSyncScript", "CIInvertBoardUI",
		"m_widget", "m_dialogWidget", "m_dialogBackground", "m_alertBackground", "mAboutObject", "mTutorialObject", "mTutorialScreen", "mPauseScreen",
		"CIGameScreen.mGameScreen", "mReplaceSelectGridPanel", "UIBoosterTutorial.mBoosterContent", "UIBoosterTutorial.mBackground",
		"CIMainController.mBackgroundMusic", "CIMainController.mGameMusic", "CIMainController.mLevelMapMusic",
	};

	/// <summary>Parts that sit inside another field's object: every part of a component (by type), or
	/// one field's object (by "Type.field").</summary>
	static readonly Dictionary<string, string> sContainers = new Dictionary<string, string>
	{
		{ "CIGameScreen", "mGameScreen" }, { "UIBoosterTutorial", "mBoosterContent" }, { "CIPowerupTutorial.mReplaceSelectGrid", "mReplaceSelectGridPanel" },
		{ "CIPowerupTutorial.mReplaceSelectGridPanel", "mTutorialScreen" },
		{ "CITutorialController", "mTutorialScreen" }, { "CIPowerupUsageHintController", "mTutorialScreen" }, { "VCPDialog", "m_dialogWidget" },
		{ "CIPowerupTutorial", "mTutorialScreen" }, { "BoosterOfferIAPDialog", "m_dialogWidget" }, { "VCStoreController", "m_widget" }, { "CIFreeBoltCreditUI", "m_dialogWidget" },
	};

	/// <summary>Grids of cells that the code wires once it starts: the cells' name and count, and what
	/// each cell's child 0 holds.</summary>
	static readonly Dictionary<string, Tuple<string, int, Type>> sGrids = new Dictionary<string, Tuple<string, int, Type>>
	{
		{ "CIGameScreen.mGridObject", Tuple.Create("tile", 49, typeof(UIGridButton)) },
		{ "CIPowerupTutorial.mReplaceSelectGrid", Tuple.Create("letter", 25, typeof(UIGridButton)) },
		{ "CITutorialController.mGridObject", Tuple.Create("tutorial", 49, typeof(UIGridButton)) },
	};

	/// <summary>Parts (by "Type.field" or name) that hold a component of the game's besides the one
	/// their field names: the dim backgrounds of the blurred pop-ups, the menu's Facebook buttons,
	/// the gift moves list.</summary>
	static readonly Dictionary<string, Type> sParts = new Dictionary<string, Type>
	{
		{ "m_dialogBackground", typeof(CIBackgroundBlur) }, { "m_alertBackground", typeof(CIBackgroundBlur) },
		{ "CIPowerupUsageHintController.mBoosterIntroContatiner", typeof(CIBackgroundBlur) },
		{ "CIMenuController.mButtonsContainer", typeof(MenuFBButtonViewController) }, { "GiftMovesController.m_widget", typeof(GiftMovesWidget) },
	};

	/// <summary>The buttons that a panel ("Type.field", or the component's own object by "Type")
	/// wires to handlers of its component (or of "Type.handler"): each an object named after its handler.</summary>
	static readonly Dictionary<string, string[]> sButtons = new Dictionary<string, string[]>
	{
		{ "CIMenuController.mButtonsContainer", new[] { "singlePlayerAction" } }, { "MenuFBButtonViewController.m_fbButton", new[] { "CIMenuController.loginToFacebookAction" } },
		{ "CIMenuController.mBottomButtonsContainer", new[] { "tropiesAction", "settingsAction" } },
		{ "CIGameScreen.mPauseScreen", new[] { "levelPause", "replayLevel", "onBackClick" } },
		{ "CILevelCompleteController", new[] { "nextLevelAction", "retryAction" } }, { "CILevelFailController", new[] { "retryAction", "levelFailCloseAction" } },
		{ "CILevelPreFailureController", new[] { "playOnAction", "endGameAction" } }, { "IAPDialog.m_dialogWidget", new[] { "PurchaseAction", "CloseAction" } },
		{ "VCPDialog.m_dialogWidget", new[] { "PurchaseAction", "CloseAction" } }, { "BoosterOfferIAPDialog.m_dialogWidget", new[] { "PurchaseAction", "CloseAction" } },
		{ "UIFbSyncScript", new[] { "loginToFacebookAction", "closeAction" } }, { "CITutorialController.mTutorialScreen", new[] { "tapAnyWhereToSkipTutorial" } },
		{ "UnlockMoreLevelsUIController", new[] { "questButtonAction", "askFriendsAction", "purchaseAction", "Close" } },
		{ "CIQuestController.mContinue", new[] { "levelBeginAction" } }, { "CIQuestController", new[] { "questCloseAction" } },
	};

	/// <summary>The alert's children by index: its background, and the widget of each AlertType with
	/// the component that the code asks of it (AlertController.AnimateShow, AlertWidget, CIBackKeyController).</summary>
	static readonly object[] sAlertChildren = { null, "m_alertBackground", AlertType.kAlertTypeSimple, AlertType.kAlertTypeWithImage, null, null,
		AlertType.KAlertTypeRateNow, AlertType.KAlertTypeAlertWithLifeIndicator, AlertType.KAlertTypeInviteFriends, AlertType.KAlertTypeLikeUs,
		AlertType.KAlertTypeAchievementUnlock, AlertType.kAlertTypeFollower, AlertType.kAlertTypeRewardVideo };
	static readonly Dictionary<AlertType, Type> sAlertComponents = new Dictionary<AlertType, Type>
	{
		{ AlertType.KAlertTypeRateNow, typeof(CIRateUSAnimation) }, { AlertType.KAlertTypeInviteFriends, typeof(InviteFriendAlertAnimation) },
		{ AlertType.KAlertTypeLikeUs, typeof(LikeUsAnimation) }, { AlertType.KAlertTypeAchievementUnlock, typeof(boltAnimationOnPurchase) },
	};

	static readonly Dictionary<Type, Component> sRoots = new Dictionary<Type, Component>();
	static string sScene = "";
	static readonly HashSet<Component> sWired = new HashSet<Component>();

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
			while (parent.childCount <= index) NewPlaceholder(parent.name + "." + parent.childCount, parent);
			return parent.GetChild(index);
		};
		Resources.PrefabBuilder = (path, prefab) =>
		{
			// A booster tutorial cell: its picture and its name, no component of its own (its grid's centring is found above it).
			if (path == "Prefabs/booster_tutorial_cell") { NewPlaceholder("sprite", prefab.transform); NewPlaceholder("name", prefab.transform); return; }
			prefab.AddComponent<Placeholder>();
			if (path.StartsWith("ZodiacPrefabs/")) ChapterMap(path.Substring(14), prefab);
		};
	}

	/// <summary>One component on a root object of its own, wired as a scene wires it and started,
	/// outside any scene of the table.</summary>
	public static T Add<T>() where T : MonoBehaviour
	{
		Wiring();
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

	/// <summary>Builds a scene: its root objects are made inactive, wired, then activated (but those
	/// that start hidden), so that Awake finds every reference in place.</summary>
	public static void Build(string name)
	{
		Console.WriteLine("Scene: " + name);
		sScene = name;
		sRoots.Clear();
		sWired.Clear();
		List<GameObject> roots = new List<GameObject>();
		foreach (Type[] types in sTable[name])
		{
			GameObject go = new GameObject(types[0].Name);
			go.SetActive(false);
			go.AddComponent<Placeholder>();
			if (sTags.TryGetValue(types[0], out string tag)) go.tag = tag;
			foreach (Type type in types) sRoots[type] = go.AddComponent(type);
			roots.Add(go);
		}
		foreach (var nested in sNested) if (sRoots.ContainsKey(nested.Key)) sRoots[nested.Key].transform.parent = sRoots[nested.Value].transform;
		foreach (Component c in sRoots.Values.ToArray()) Wire(c);
		foreach (GameObject go in roots) go.SetActive(!go.GetComponents<MonoBehaviour>().Any(c => sHidden.Contains(c.GetType().Name)));
	}

	/// <summary>Fills the empty serialized references of a component; a string reads "" as Unity
	/// serializes it.</summary>
	static void Wire(Component c)
	{
		if (!sWired.Add(c)) return;
		List<FieldInfo> fields = new List<FieldInfo>();
		for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
		string[] containers = sContainers.Values.ToArray();
		foreach (FieldInfo field in fields.OrderBy(x => !containers.Contains(x.Name)).ThenBy(x => !IsHidden(x)))
		{
			bool serialized = field.IsPublic ? !field.IsDefined(typeof(NonSerializedAttribute), false) : field.IsDefined(typeof(SerializeField), false);
			object value = field.GetValue(c);
			if (!serialized || field.IsInitOnly || field.IsDefined(typeof(HideInInspector), false) || (value is Object o ? (bool)o : value != null)) continue;
			if (field.FieldType == typeof(string)) { field.SetValue(c, ""); continue; }
			if (field.DeclaringType.Assembly != typeof(Initializer).Assembly) continue;
			string container = sContainers.TryGetValue(field.DeclaringType.Name + "." + field.Name, out string f) || sContainers.TryGetValue(field.DeclaringType.Name, out f) && f != field.Name && !IsHidden(field) ? f : null;
			GameObject owner = container != null ? (GameObject)c.GetType().GetField(container).GetValue(c) : c.gameObject;
			object blank = Blank(field.FieldType, field, owner);
			if (blank != null) field.SetValue(c, blank);
		}
		foreach (FieldInfo field in fields)
			if ((sParts.TryGetValue(field.DeclaringType.Name + "." + field.Name, out Type part) || sParts.TryGetValue(field.Name, out part)) && field.GetValue(c) is Object o && o)
				Engine.AddComponent(o as GameObject ?? ((Component)o).gameObject, part, Wire);
		foreach (var panel in sButtons.Where(b => b.Key.Split('.')[0] == c.GetType().Name))
		{
			object holder = panel.Key.Contains('.') ? c.GetType().GetField(panel.Key.Split('.')[1]).GetValue(c) : c.gameObject;
			Buttons(holder as GameObject ?? ((Component)holder).gameObject, c, panel.Value);
		}
		if (c is CIGameScreen screen) Panel(screen.mGameScreen, PowerupConfigType.kPowerupConfigInGame, new[] { screen.mPowerUp1Object, screen.mPowerUp2Object, screen.mPowerUp3Object, screen.mPowerUp4Object, screen.mHintPowerUpObject });
		if (c is AlertController alert) Alert(alert);
		// The level-begin panel's combo offer button, for the offer location that the panel stands for.
		if (c is CILevelBeginController begin) Engine.AddComponent(begin.mCombopackObject, typeof(ComboPackButton), b => { ((ComboPackButton)b).mOfferLocation = OfferLocation.kOfferLocationLevelIntro; Wire(b); });
	}

	static bool IsHidden(FieldInfo field)
	{
		return sHidden.Contains(field.DeclaringType.Name + "." + field.Name) || sHidden.Contains(field.Name);
	}

	/// <summary>A booster panel: the controller for its screen and its buttons, the level-begin ones
	/// toggled on and off before play.</summary>
	static Component Panel(GameObject panel, PowerupConfigType type, GameObject[] buttons)
	{
		return Engine.AddComponent(panel, typeof(PowerupButtonController), c =>
		{
			PowerupButtonController controller = (PowerupButtonController)c;
			controller.m_type = type;
			controller.m_buttons = buttons.Select(b => b.GetComponent<PowerupButton>()).ToArray();
			foreach (PowerupButton button in controller.m_buttons) button.m_isToggleButton = type == PowerupConfigType.kPowerupConfigLevelBegin;
			Wire(c);
		});
	}

	/// <summary>A panel's buttons, each wired to its handler.</summary>
	static void Buttons(GameObject panel, Component owner, string[] handlers)
	{
		foreach (string handler in handlers)
		{
			string[] parts = handler.Split('.');
			MonoBehaviour target = (MonoBehaviour)(parts.Length > 1 ? sRoots.Values.First(r => r.GetType().Name == parts[0]) : owner);
			Engine.AddComponent(NewPlaceholder(parts.Last(), panel.transform), typeof(UIButton), b => ((UIButton)b).onClick.Add(new EventDelegate(target, parts.Last())));
		}
	}

	/// <summary>Lays the alert's widgets out at the child indexes the code names, hidden until shown.</summary>
	static void Alert(AlertController alert)
	{
		alert.m_alertBackground.transform.parent = null;	// a hidden part, right under the alert: taken out to be laid again
		Transform[] holders = alert.transform.Cast<Transform>().ToArray();
		for (int i = 0; i < sAlertChildren.Length; i++)
		{
			object slot = sAlertChildren[i];
			GameObject go = slot is AlertType type ? alert.m_alertWidgets[(int)type].gameObject : slot != null ? alert.m_alertBackground.gameObject : NewPlaceholder("alert." + i, null);
			go.transform.parent = alert.transform;
			if (slot != null) go.SetActive(false);
			if (slot is AlertType t && sAlertComponents.TryGetValue(t, out Type extra)) Engine.AddComponent(go, extra, Wire);
			if (slot is AlertType) Buttons(go, alert, new[] { "OtherAction", "CancelAction" });
		}
		foreach (Transform holder in holders) Object.DestroyImmediate(holder.gameObject);
	}

	static object Blank(Type type, FieldInfo field, GameObject owner)
	{
		string name = field.Name;
		if (type == typeof(GameObject))
		{
			if (Link(field, out object target)) return Resolve(target);
			return Place(field, owner);
		}
		if (type == typeof(UIAtlas)) return Resources.Load("Atlases/" + name, type);	// an atlas is a prefab, shared by name
		if (typeof(Component).IsAssignableFrom(type))
		{
			Component root = sRoots.Values.FirstOrDefault(c => c && type.IsInstanceOfType(c));
			if (root != null || IsRootType(type)) return root;
			GameObject go = Place(field, owner);
			// The booster panel that a field names is the level-begin one, with its three buttons.
			if (type == typeof(PowerupButtonController))
				return Panel(go, PowerupConfigType.kPowerupConfigLevelBegin, Enumerable.Range(0, 3).Select(i => NewPlaceholder("booster" + i, go.transform)).ToArray());
			return Engine.AddComponent(go, type, Wire);
		}
		if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
		{
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}
		Type element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
		if (element == null || !typeof(Object).IsAssignableFrom(element)) return null;
		if (!type.IsArray && (element == typeof(GameObject) || typeof(Component).IsAssignableFrom(element))) return Activator.CreateInstance(type);	// scene parts the code lists itself
		IList list = type.IsArray ? Array.CreateInstance(element, 9) : (IList)Activator.CreateInstance(type);
		for (int i = 0; i < 9; i++)
		{
			object item = Blank(element, field, owner);
			if (item is Component part) part.name = name + i;
			else if (item is GameObject go) go.name = name + i;
			if (type.IsArray) list[i] = item; else list.Add(item);
		}
		return list;
	}

	static bool Link(FieldInfo field, out object target)
	{
		string key = field.DeclaringType.Name + "." + field.Name;
		if (sLinks.TryGetValue(sScene + ":" + key, out target) || sLinks.TryGetValue(key, out target) || sLinks.TryGetValue(field.Name, out target)) return true;
		return field.DeclaringType == typeof(CIBackKeyController);	// the back key has links only
	}

	/// <summary>The object a link names in this scene, or null where the scene doesn't hold it.</summary>
	static GameObject Resolve(object target)
	{
		if (target is Type type) return sRoots.TryGetValue(type, out Component root) ? root.gameObject : null;
		if (!(target is string path)) return null;
		string[] parts = path.Split('.');
		Component owner = sRoots.Values.FirstOrDefault(c => c.GetType().Name == parts[0]);
		if (owner == null) return null;
		Wire(owner);
		object part = owner.GetType().GetField(parts[1]).GetValue(owner);
		return part is Component component ? component.gameObject : part as GameObject;
	}

	/// <summary>A field's placeholder: a hidden one right under its component's object, any other
	/// under a parent of its own there, so that the code may switch that parent off alone. A grid
	/// gets its cells at once.</summary>
	static GameObject Place(FieldInfo field, GameObject owner)
	{
		bool hidden = IsHidden(field);
		GameObject go = NewPlaceholder(field.Name, hidden ? owner.transform : NewPlaceholder(field.Name, owner.transform).transform);
		if (hidden) go.SetActive(false);
		if (sGrids.TryGetValue(field.DeclaringType.Name + "." + field.Name, out var grid)) Cells(go, grid.Item1, grid.Item2, grid.Item3);
		return go;
	}

	static void Cells(GameObject grid, string name, int count, Type button)
	{
		for (int i = 0; i < count; i++)
		{
			GameObject cell = NewPlaceholder(name + i, grid.transform);
			if (button != null) Engine.AddComponent(NewPlaceholder(name + i + ".0", cell.transform), button, Wire);
		}
	}

	/// <summary>A chapter's map prefab: two anchors, then the holder of the level grid (a cell for
	/// each of its levels and gates, and the next chapter's first level, as generateLevelNumber lays them out), the joins, the next chapter and the sticky notes.</summary>
	static void ChapterMap(string chapter, GameObject prefab)
	{
		Dictionary<string, object> info = CIGameEngine.Instance().mZodiacConfig.OfType<Dictionary<string, object>>().FirstOrDefault(z => chapter.Equals(z["name"]));
		if (info == null) return;
		int from = Convert.ToInt32(info["from"]), to = Convert.ToInt32(info["to"]);
		Cells(prefab.transform.GetChild(2).GetChild(0).gameObject, "cell", to - from + 1 + PaywallManager.SharedInstance().GetNumberOfPaywallBefore(from, to, to), null);
	}

	static GameObject NewPlaceholder(string name, Component parent)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.AddComponent<Placeholder>();
		return go;
	}

	/// <summary>A placeholder answers GetComponent with a new component of the type asked for, as the
	/// scene object it stands for would hold one (a widget, where any widget or panel will do); a
	/// scene's root types are only wired, never made.</summary>
	static Component Fallback(GameObject go, Type type)
	{
		if (type == typeof(UIRect)) type = typeof(UIWidget);
		if (go.GetComponents<Placeholder>().Length == 0 || type.IsAbstract || !typeof(Component).IsAssignableFrom(type) || type == typeof(Placeholder)) return null;
		return IsRootType(type) ? null : Engine.AddComponent(go, type, Wire);
	}

	static bool IsRootType(Type type)
	{
		return sTable.Values.Any(scene => scene.Any(root => root.Contains(type)));
	}

	/// <summary>Delivers a tap on a handler, as a button that the scene wires to it would: calls the
	/// handler on the first active component of the named type, with an optional argument.</summary>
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
		Touch(target.gameObject, () =>
		{
			object[] args = argument == null ? null : new[] { Convert.ChangeType(argument, handler.GetParameters()[0].ParameterType) };
			handler.Invoke(target, args);
		});
		return true;
	}

	/// <summary>A tap on a named object, as NGUI delivers it: the object is touched, pressed, released
	/// and clicked, and its components' handlers run.</summary>
	public static bool Tap(string name)
	{
		GameObject go = Object.FindObjectsOfType(typeof(GameObject)).OfType<GameObject>().Where(g => g.name == name).OrderBy(g => !IsButton(g)).FirstOrDefault();
		if (go == null)
		{
			Console.WriteLine("Nothing named " + name);
			return false;
		}
		// The tutorial's screen covers the board: the step's cells are its own.
		if (sRoots.TryGetValue(typeof(CITutorialController), out Component tutorial) && ((CITutorialController)tutorial).mTutorialScreen.activeInHierarchy
			&& InGrid(go, ((CIGameScreen)sRoots[typeof(CIGameScreen)]).mGridObject))
		{
			Console.WriteLine("Under the tutorial: " + name);
			return false;
		}
		// The Replacer's picker scrolls: a tap on a cell that is not centred centres it, as a drag that ends on it would.
		if (sRoots.TryGetValue(typeof(CIPowerupTutorial), out Component picker) && InGrid(go, ((CIPowerupTutorial)picker).mReplaceSelectGrid))
		{
			UICenterOnChild centring = ((CIPowerupTutorial)picker).mReplaceSelectGrid.GetComponent<UICenterOnChild>();
			if (centring.centeredObject != go.transform.parent.gameObject)
			{
				centring.CenterOn(go.transform.parent);
				return true;
			}
		}
		Touch(go, () =>
		{
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		});
		return true;
	}

	static void Touch(GameObject go, Action action)
	{
		UICamera.currentTouch = new UICamera.MouseOrTouch { current = go };
		UICamera.current = Object.FindObjectOfType(typeof(UICamera)) as UICamera;
		Engine.Protect(() =>
		{
			try { action(); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		});
		UICamera.currentTouch = null;
	}

	/// <summary>Whether a tap on the object does something: a button with handlers, or a component
	/// that takes clicks.</summary>
	static bool IsButton(GameObject go)
	{
		return go.GetComponents<MonoBehaviour>().Any(m => m.enabled && (m is UIButton b ? b.onClick.Count > 0 || b is UIGridButton
			: m.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null));
	}

	/// <summary>Prints what the screen holds: on the game screen the board's letters, score and moves
	/// or time; then the active buttons by name, each with the texts beside it, and the other texts.</summary>
	public static void Show()
	{
		Console.WriteLine("Screen: " + Application.loadedLevelName);
		// The panels and dialogs that are up: those that start hidden, shown now.
		Console.WriteLine("Open: " + string.Join(", ", sRoots.Values.Where(IsOpen).Select(c => c.GetType().Name).Distinct()));
		CIGameScreen screen = Object.FindObjectOfType(typeof(CIGameScreen)) as CIGameScreen;
		if (screen != null && screen.mGameScreen.activeInHierarchy)
		{
			Console.WriteLine("Level " + Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel);
			Transform grid = screen.mGridObject.transform;
			// Where the tutorial hides a letter of the board, its own grid shows it.
			CITutorialController tutorial = (CITutorialController)sRoots[typeof(CITutorialController)];
			Transform overlay = tutorial.mTutorialScreen.activeInHierarchy ? tutorial.mGridObject.transform : null;
			for (int row = 0; row < 7; row++)
				Console.WriteLine("  " + string.Join(" ", Enumerable.Range(row * 7, 7).Select(i =>
				{
					string letter = Letter(grid.GetChild(i));
					return letter[0] == '.' && overlay != null && overlay.GetChild(i).GetChild(0).gameObject.activeSelf ? Letter(overlay.GetChild(i)) : letter;
				})));
			Console.WriteLine("Score " + Text(screen.mScoreObject) + (screen.mTimeObject.activeInHierarchy ? "  Time " + Text(screen.mTimeObject) : "  Moves " + Text(screen.mMoveObject)) + "  Word " + Text(screen.mWordObject));
		}
		// The Replacer's letter picker: each cell's button with its letter; a tap on the centred one takes it.
		CIPowerupTutorial picker = Object.FindObjectOfType(typeof(CIPowerupTutorial)) as CIPowerupTutorial;
		if (picker != null && picker.mReplaceSelectGridPanel.activeInHierarchy)
		{
			GameObject centred = picker.mReplaceSelectGrid.GetComponent<UICenterOnChild>().centeredObject;
			Console.WriteLine("Picker: " + string.Join(", ", picker.mReplaceSelectGrid.transform.Cast<Transform>().Select(cell => cell.GetChild(0).name + " "
				+ cell.GetChild(1).gameObject.GetComponent<UISprite>().spriteName.ToUpperInvariant() + (cell.gameObject == centred ? " (centred)" : ""))));
		}
		HashSet<UILabel> told = new HashSet<UILabel>();
		List<string> buttons = new List<string>();
		foreach (GameObject go in Object.FindObjectsOfType(typeof(GameObject)).OfType<GameObject>().Where(IsButton))
		{
			if (screen != null && InGrid(go, screen.mGridObject)) continue;
			IEnumerable<Transform> siblings = go.transform.parent != null ? go.transform.parent.Cast<Transform>().Where(t => t != go.transform && t.gameObject.activeSelf) : Enumerable.Empty<Transform>();
			List<UILabel> labels = Labels(go.transform).Concat(siblings.SelectMany(t => t.gameObject.GetComponents<UILabel>())).Where(l => l.enabled && l.text.Length > 0).ToList();
			told.UnionWith(labels);
			// A level's stars are sprites beside its button.
			int stars = siblings.SelectMany(t => t.gameObject.GetComponents<UISprite>()).Count(x => x.enabled && x.spriteName == "star_normal");
			List<string> texts = labels.Select(l => l.text).Concat(stars > 0 ? new[] { stars + (stars > 1 ? " stars" : " star") } : new string[0]).ToList();
			buttons.Add(go.name + (texts.Count > 0 ? " (" + string.Join(", ", texts) + ")" : ""));
		}
		Console.WriteLine("Buttons: " + string.Join("; ", buttons));
		Console.WriteLine("Texts: " + string.Join(" | ", Object.FindObjectsOfType(typeof(UILabel)).OfType<UILabel>().Where(l => l.enabled && l.text.Length > 0 && !told.Contains(l)).Select(l => l.text)));
	}

	static bool IsOpen(Component c)
	{
		if (!c || !c.gameObject.activeInHierarchy) return false;
		if (sHidden.Contains(c.GetType().Name)) return true;
		foreach (FieldInfo f in c.GetType().GetFields())
		{
			Object part = f.GetValue(c) as Object;
			GameObject go = part is Component p ? p.gameObject : part as GameObject;
			if (IsHidden(f) && go && go.activeInHierarchy) return true;
		}
		return false;
	}

	static IEnumerable<UILabel> Labels(Transform t)
	{
		if (!t.gameObject.activeInHierarchy) return Enumerable.Empty<UILabel>();
		return t.gameObject.GetComponents<UILabel>().Concat(t.Cast<Transform>().SelectMany(Labels));
	}

	static string Text(GameObject go)
	{
		return go.GetComponents<UILabel>().Select(l => l.text).FirstOrDefault() ?? "";
	}

	/// <summary>True for a part of one of a grid's cells (a cell's children are what a tap reaches), as
	/// of the board or the Replacer's picker.</summary>
	static bool InGrid(GameObject go, GameObject grid)
	{
		return go.transform.parent != null && go.transform.parent.parent == grid.transform;
	}

	/// <summary>The marks of the tiles whose sprite (CIGameManager.getGraphicsForCellType) is not a
	/// plain one, by the start of the sprite's name or its end.</summary>
	static readonly string[][] sMarks = { new[] { "green_cell", "+" }, new[] { "gold_cell", "$" }, new[] { "super_cell", "!" }, new[] { "timed_cell", "~" }, new[] { "_blocker", "#" }, new[] { "ingredient_", "@" } };

	static string Letter(Transform cell)
	{
		UISprite letter = cell.childCount > 2 ? cell.GetChild(2).gameObject.GetComponents<UISprite>().FirstOrDefault() : null;
		UISprite tile = cell.childCount > 0 ? cell.GetChild(0).gameObject.GetComponents<UISprite>().FirstOrDefault() : null;
		if (tile != null && tile.spriteName == "wild_cell") return "*";	// CIGameManager's sprite of a wildcard tile
		string sprite = tile != null ? tile.spriteName ?? "" : "";
		string[] mark = sMarks.FirstOrDefault(m => sprite.StartsWith(m[0]) || sprite.EndsWith(m[0]));
		bool glazed = cell.childCount > 6 && cell.GetChild(6).gameObject.activeSelf;	// CIGameScreen's glaze over the cell
		return (letter == null || letter.alpha <= 0f || string.IsNullOrEmpty(letter.spriteName) ? "." : letter.spriteName.ToUpperInvariant()) + (mark != null ? mark[1] : "") + (glazed ? "=" : "");
	}
}
