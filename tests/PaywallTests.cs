using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;
using Zalretra.GameManager;
using Zalretra.GamePlayer;

/// <summary>
/// The level gates of inapp_details, on the progress that CIGamePlayer keeps: a gate locks the
/// level it stands before until the player unlocks it.
/// </summary>
public class PaywallTests
{
	static PaywallTests()
	{
		TestGame.Load();
	}

	/// <summary>
	/// The first gate, as the config gives it, with the levels before it completed.
	/// </summary>
	static PaywallType FreshGate(out int level)
	{
		PaywallManager paywalls = PaywallManager.SharedInstance();
		paywalls.RestorePaywallData(new Dictionary<string, object> { { "pay_walls", new List<object>() } });
		PaywallType gate = (PaywallType)0;
		level = Convert.ToInt32(paywalls.GetPaywallValue(gate, PaywallParam.kPaywallParamAfterLevel));
		CIGamePlayer.Instance().mLevelProgress["levelprogress"] = new Dictionary<string, object>();
		CIGamePlayer.Instance().unlockLevelsFromTo(1, level - 1);
		paywalls.mCurrentPaywall = gate;
		return gate;
	}

	[Fact]
	public void GateOpensForBoltsButNotForUnpaidMoney()
	{
		PaywallManager paywalls = PaywallManager.SharedInstance();
		PaywallType gate = FreshGate(out int level);
		Assert.Equal(level - 1, CIGameManager.Instance().getNumberOfLevelsCompleted());
		Assert.False(paywalls.isLevelLocked(level - 1));
		Assert.True(paywalls.isLevelLocked(level));

		bool bought = true;
		paywalls.BuyPaywall(gate, success => bought = success);
		Assert.False(bought);
		int price = Convert.ToInt32(paywalls.GetPaywallValue(gate, PaywallParam.kPaywallParamVirtualPrice));
		CIGamePlayer.Instance().SetIntInProgress("cash_balance", price - 1);
		paywalls.BuyPaywallUsingVirtualCurrency(gate, success => bought = success);
		Assert.False(bought);
		Assert.True(paywalls.isLevelLocked(level));

		CIGamePlayer.Instance().SetIntInProgress("cash_balance", price + 5);
		paywalls.BuyPaywallUsingVirtualCurrency(gate, success => bought = success);
		Assert.True(bought);
		Assert.Equal(5, CIGamePlayer.Instance().GetIntInProgress("cash_balance"));
		Assert.False(paywalls.isLevelLocked(level));
		// The next run reads the gate's state from the save file.
		Assert.False(((PaywallManager)Activator.CreateInstance(typeof(PaywallManager), true)).isLevelLocked(level));
	}

	[Fact]
	public void GateOpensWhenThreeQuestLevelsAreWon()
	{
		PaywallManager paywalls = PaywallManager.SharedInstance();
		PaywallType gate = FreshGate(out int level);
		UnlockMoreLevelsUIController panel = Scenes.Add<UnlockMoreLevelsUIController>();
		panel.mQuestObject = Scenes.Add<CIQuestController>().gameObject;

		for (int won = 0; won < 3; won++)
		{
			panel.questButtonAction();
			Assert.True(panel.mQuestObject.activeSelf);
			Assert.True(paywalls.isLevelLocked(level));
			// A quest level won: the level map's questEndButtonAction.
			paywalls.setQuestProgress(gate, paywalls.getQuestProgress(gate) + 1);
			paywalls.setQuestTimeStamp(gate, DateTime.Now.Ticks);
		}
		panel.questButtonAction();
		Assert.False(paywalls.isLevelLocked(level));
	}

	/// <summary>
	/// Signed in, the quest's unlock asks the game server to drop the gate's help requests and
	/// gives no handler for the answer; the answer comes with no fault.
	/// </summary>
	[Fact]
	public void SignedInTheQuestUnlockEndsWithoutAFault()
	{
		PaywallManager paywalls = PaywallManager.SharedInstance();
		PaywallType gate = FreshGate(out int level);
		GameServerStandIn.Register();
		new GameObject("Bootstrap").AddComponent<Initializer>();
		FacebookInterface.SharedInstance().login(state => { }, true);
		Engine.Run(1);
		UnlockMoreLevelsUIController panel = Scenes.Add<UnlockMoreLevelsUIController>();
		panel.mQuestObject = Scenes.Add<CIQuestController>().gameObject;
		paywalls.setQuestProgress(gate, 3);
		int faults = Engine.ExceptionCount;
		try
		{
			panel.questButtonAction();
			// The server's answer, before the dialog's own timers run.
			Engine.Frame();
			Engine.Frame();
			Assert.False(paywalls.isLevelLocked(level));
			Assert.Equal(faults, Engine.ExceptionCount);
		}
		finally
		{
			FacebookInterface.SharedInstance().logout();
			// The dialog's timers are not left for the next test.
			Engine.Reset();
			Scenes.Stop();
		}
	}

	/// <summary>
	/// The map puts a gate's buy button where a level's number minus its slot equals the chapter's
	/// from minus the gates before it: on each level's first slot, never on the doubled one.
	/// </summary>
	[Fact]
	public void GatesBeforeALevelMatchTheMapSlots()
	{
		PaywallManager paywalls = PaywallManager.SharedInstance();
		int level = Convert.ToInt32(paywalls.GetPaywallValue((PaywallType)0, PaywallParam.kPaywallParamAfterLevel));
		int from = level - 2;
		int to = level + 3;
		object map = RuntimeHelpers.GetUninitializedObject(typeof(CILevelMapController));
		int[] slots = (int[])typeof(CILevelMapController).GetMethod("generateLevelNumber", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(map, new object[] { from, to });

		Assert.Contains(slots, slot => Array.IndexOf(slots, slot) != Array.LastIndexOf(slots, slot));
		for (int i = 0; i < slots.Length; i++)
		{
			bool firstSlot = (i == 0 || slots[i - 1] != slots[i]);
			Assert.Equal(firstSlot, slots[i] - i == from - paywalls.GetNumberOfPaywallBefore(from, to, slots[i]));
		}
	}
}

/// <summary>
/// When the lives run out, the out-of-lives dialog sells lives for bolts; money that the store
/// does not take buys none.
/// </summary>
public class OutOfLivesTests
{
	static OutOfLivesTests()
	{
		TestGame.Load();
	}

	/// <summary>
	/// In the game scene as the host builds it, a level lost with the last life leaves the player
	/// at the level-fail panel; its retry opens the out-of-lives dialog, whose lives cost bolts,
	/// which unpaid money does not buy, and a purchase with bolts restarts the level.
	/// </summary>
	[Fact]
	public void RetryWithNoLivesOpensTheDialogWhereLivesCostBoltsNotUnpaidMoney()
	{
		try
		{
			TestGame.StartGameScreen();
			Assert.Equal("CIGameScreen", Application.loadedLevelName);
			int faults = Engine.ExceptionCount;
			PowerupManager powerups = PowerupManager.SharedInstance();
			while (Convert.ToInt32(powerups.GetPowerupValue(204, PowerupParam.kPowerupParamValue)) > 1)
			{
				powerups.AddPowerup(PowerupType.kPowerupTypeSaveMe, 4, -1);
			}
			CIGamePlayer.Instance().mCurrentLevel = 1;
			CIGameScreen game = UICamera.mainCamera.GetComponent<CIGameScreen>();
			game.levelBegin();
			Engine.Run(2);
			// The level is lost, as Update finds it: the pre-fail offer is declined, and the fail
			// costs the last life.
			game.Invoke("levelPreFail", 0.8f);
			Engine.Run(2);
			CILevelPreFailureController preFail = (CILevelPreFailureController)UnityEngine.Object.FindObjectOfType(typeof(CILevelPreFailureController));
			CIGamePlayer.Instance().setAnimating(false);
			preFail.endGameAction();
			Engine.Run(2);
			Assert.False(powerups.CanUsePowerup(204));
			CIGamePlayer.Instance().setAnimating(false);
			((CILevelFailController)UnityEngine.Object.FindObjectOfType(typeof(CILevelFailController))).retryAction();
			Engine.Run(1);
			VCOutOfLivesController dialog = VCOutOfLivesController.SharedInstance();
			Assert.True(dialog.isVisible());

			// No bolts: the store opens, and its bolts cost money that the billing does not take.
			CIGamePlayer.Instance().SetIntInProgress("cash_balance", 0);
			dialog.PurchaseAction();
			bool paid = true;
			VCPInterface.SharedInstance().BuyCashPack(CashPackType.kCashPackType1, success => paid = success);
			Assert.False(paid);
			Assert.False(powerups.CanUsePowerup(204));
			Assert.True(dialog.isVisible());

			CIGamePlayer.Instance().SetIntInProgress("cash_balance", Convert.ToInt32(powerups.GetPowerupValue(204, PowerupParam.kPowerupParamVirtualPrice)));
			dialog.PurchaseAction();
			Engine.Run(1);
			Assert.True(powerups.CanUsePowerup(204));
			Assert.Equal(0, CIGamePlayer.Instance().GetIntInProgress("cash_balance"));
			Assert.False(dialog.isVisible());
			Assert.Equal(faults, Engine.ExceptionCount);
		}
		finally
		{
			Engine.Reset();
			Scenes.Stop();
		}
	}
}
