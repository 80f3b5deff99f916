using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using Zalretra.GamePlayer;

/// <summary>
/// Readers of FbLoginState and AlertCloseStatus were pointed at the names their producers send
/// (LoginSuccessfull, kAlertCloseStatusOk): the values that FacebookInterface and AlertController
/// send reach the branches their callers meant.
/// </summary>
public class NameTests
{
	static NameTests()
	{
		TestGame.Load();
	}

	/// <summary>
	/// The shared alert as the scene holds it: the simple alert's widget (no life indicator) among
	/// the alert's children, the button and message labels under the objects their widget code
	/// reaches, and the UI camera and blurred background that alerts are shown over.
	/// </summary>
	internal static AlertController WiredAlert()
	{
		AlertController alert = Scenes.Add<AlertController>();
		AlertWidget widget = Scenes.Add<AlertWidget>();
		widget.mLifeUpdater = null;
		widget.gameObject.AddComponent<UIWidget>();
		widget.m_messageLabel = widget.m_messageLabel.transform.GetChild(0).GetComponent<UILabel>();
		widget.m_otherButtonLabel = widget.m_otherButtonLabel.transform.GetChild(0).GetComponent<UILabel>();
		widget.m_otherButtonLabel.transform.parent.gameObject.AddComponent<UIButton>();
		for (int i = 0; i < 13; i++)
		{
			(i == 2 ? widget.gameObject : new GameObject("AlertChild" + i)).transform.parent = alert.transform;
		}
		alert.m_alertWidgets = new AlertWidget[] { widget };
		GameObject camera = new GameObject("Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<UICamera>();
		GameObject blur = new GameObject("Blur");
		blur.AddComponent<UISprite>();
		CIScreenshotGrab grab = new GameObject("CIScreenshotGrab").AddComponent<CIScreenshotGrab>();
		grab.mBlurTexture = blur.AddComponent<UITexture>();
		return alert;
	}

	/// <summary>
	/// A server that knows the player's game has the config manager offer a Facebook login: the
	/// alert's close button declines it, its OK button logs the local player in, and the login's
	/// success marks the next launch and play as the first ones after login.
	/// </summary>
	[Fact]
	public void HasGameAlertOkLogsInAndCloseDeclines()
	{
		AlertController alert = WiredAlert();
		GameConfigManager config = GameConfigManager.SharedInstance();
		FacebookInterface.SharedInstance().logout();
		CIGamePlayer.Instance().setAnimating(false);
		PlayerPrefs.DeleteKey("isFirstPlay");
		var fingerPrint = (Dictionary<string, object>)typeof(GameConfigManager).GetField("m_fingerPrintDict", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(config);
		fingerPrint["has_game"] = true;
		int faults = Engine.ExceptionCount;

		PlayerPrefs.SetInt("has_game", 0);
		config.showFacebookLogin();
		Engine.Run(0.2f);
		Assert.True(alert.m_isVisible);
		alert.CancelAction();
		Engine.Run(1);
		Assert.False(alert.m_isVisible);
		Assert.False(FacebookInterface.SharedInstance().isSessionValid());
		Assert.Equal(1, PlayerPrefs.GetInt("has_game"));

		PlayerPrefs.SetInt("has_game", 0);
		config.showFacebookLogin();
		Engine.Run(0.2f);
		alert.OtherAction();
		Engine.Run(1);
		Assert.True(FacebookInterface.SharedInstance().isSessionValid());
		Assert.Equal(1, PlayerPrefs.GetInt("isFirstPlay"));
		Assert.Equal(faults, Engine.ExceptionCount);
	}
}
