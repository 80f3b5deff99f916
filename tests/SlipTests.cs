using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;
using Xunit;
using Zalretra.GameManager;
using Zalretra.GamePlayer;
using Zalretra.Utilities;

/// <summary>
/// Plain slips outside the board rules, each through the job it sits in: what the game server is
/// asked and credits, the followers file and the bot ids of the leaderboards.
/// </summary>
public class SlipTests
{
	static SlipTests()
	{
		TestGame.Load();
		GameServerStandIn.Register();
		new GameObject("Bootstrap").AddComponent<Initializer>();
		Engine.Frame();
	}

	/// <summary>
	/// Answers the game server's requests with answer(message type, request data) until the
	/// stand-in is registered again; null is a server error. Gzipped where the request asks for it.
	/// </summary>
	static void Serve(Func<int, Dictionary<string, object>, Dictionary<string, object>> answer)
	{
		WWW.RegisterHandler("game-server.example", (url, form) =>
		{
			Dictionary<string, object> data = MiniJSON.Json.Deserialize(form["data"]) as Dictionary<string, object>;
			Dictionary<string, object> reply = answer(Convert.ToInt32(form["message_type"]), data);
			if (reply == null)
				return null;
			byte[] body = Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(new Dictionary<string, object> { { "message_data", reply } }));
			if (!((Dictionary<string, object>)data["common"]).ContainsKey("compression"))
				return body;
			using (MemoryStream memory = new MemoryStream())
			{
				using (GZipStream gzip = new GZipStream(memory, CompressionMode.Compress, true))
					gzip.Write(body, 0, body.Length);
				return memory.ToArray();
			}
		});
	}

	[Fact]
	public void LeaderboardRequestRatesThisLevelsScoreAndNamesTheDevice()
	{
		int target = CIGameManager.Instance().getTargetScoreForLevel(2);
		CIGamePlayer.Instance().mLevelProgress["levelprogress"] = new Dictionary<string, object> {
			{ "level2", new Dictionary<string, object> { { "Score", 2 * target }, { "Stars", 1 } } } };
		Dictionary<string, object> sent = null;
		Serve((type, data) => { sent = data; return null; });
		try
		{
			ServerInterface.SharedInstance().GetLeaderBoard(2, new List<string>(), response => { });
			Engine.Frame();
		}
		finally
		{
			GameServerStandIn.Register();
		}
		Assert.Equal(1.0, Convert.ToDouble(((Dictionary<string, object>)sent["message_data"])["percentage"]));
		Assert.Equal(SystemInfo.deviceName, ((Dictionary<string, object>)sent["common"])["device_name"]);
	}

	/// <summary>
	/// A reply that is not the server's JSON still answers the caller, as an empty one does.
	/// </summary>
	[Fact]
	public void ReplyThatIsNotTheServersJsonStillAnswersTheCaller()
	{
		ServerResponse answer = null;
		WWW.RegisterHandler("game-server.example", (url, form) => Encoding.UTF8.GetBytes("<html>Service Unavailable</html>"));
		try
		{
			ServerInterface.SharedInstance().GetLeaderBoard(2, new List<string>(), response => answer = response);
			Engine.Frame();
		}
		finally
		{
			GameServerStandIn.Register();
		}
		Assert.NotNull(answer);
		Assert.NotEqual(eResponseStatus.Success, answer.m_status);
	}

	/// <summary>
	/// The fingerprint reply lists an unknown product before a known powerup; once the server takes
	/// the acknowledgement, the powerup is granted once.
	/// </summary>
	[Fact]
	public void ServerCreditGrantsAPowerupOnce()
	{
		PowerupManager powerups = PowerupManager.SharedInstance();
		int count = Convert.ToInt32(powerups.GetPowerupValue(101, PowerupParam.kPowerupParamValue));
		List<object> credits = new List<object> {
			new Dictionary<string, object> { { "iap_id", "com.garvitra.zalretra.unknown_pack" }, { "value", 3 } },
			new Dictionary<string, object> { { "iap_id", "com.garvitra.zalretra." + powerups.GetPowerupValue(101, PowerupParam.kPowerupParamProductID) }, { "value", 3 } } };
		Serve((type, data) => type != 18 ? new Dictionary<string, object> { { "status", 1 } } : new Dictionary<string, object> {
			{ "status", 1 }, { "abtest_type", 1 }, { "abtest_case", 1 }, { "credit_infos", credits }, { "fingerprint", new Dictionary<string, object>() } });
		try
		{
			GameConfigManager.SharedInstance().UpdateGameConfigIfRequired();
			Engine.Run(2);
		}
		finally
		{
			GameServerStandIn.Register();
		}
		Assert.Equal(count + 3, Convert.ToInt32(powerups.GetPowerupValue(101, PowerupParam.kPowerupParamValue)));
	}

	[Fact]
	public void RefollowAfterUnfollowKeepsOneEntryAndTheFileMarksItUnsent()
	{
		FollowersManager followers = (FollowersManager)Activator.CreateInstance(typeof(FollowersManager), true);
		followers.followFid("123456789012", "Ann Lee");
		followers.unFollowFid("123456789012", "Ann Lee");
		followers.followFid("123456789012", "Ann Lee");
		Assert.Single(followers.getCurrentFollowersId().FindAll(id => id == "123456789012"));

		byte[] saved = CIUtilities.Load(Path.Combine(Application.persistentDataPath, "Followers.json"));
		Dictionary<string, object> file = MiniJSON.Json.Deserialize(Encoding.UTF8.GetString(saved)) as Dictionary<string, object>;
		Assert.Equal(1, Convert.ToInt32(file["dirtyBit"]));
	}

	/// <summary>
	/// An id unfollowed on a level, whether followed before or not, is at once among that level's
	/// unfollowed ids that the level-begin leaderboard asks for.
	/// </summary>
	[Fact]
	public void UnfollowedIdIsAmongItsLevelsUnfollowedIdsAtOnce()
	{
		FollowersManager followers = (FollowersManager)Activator.CreateInstance(typeof(FollowersManager), true);
		CIGamePlayer.Instance().mCurrentLevel = 4;
		followers.followFid("210987654321", "Bo Kim");
		followers.unFollowFid("210987654321", "Bo Kim");
		followers.unFollowFid("310987654321", "Cy Park");
		Assert.Contains("210987654321", followers.getCurrentUnFollowersIdForLevel(4));
		Assert.Contains("310987654321", followers.getCurrentUnFollowersIdForLevel(4));
	}

	[Fact]
	public void BothBotListsHoldElevenBots()
	{
		GameObject holder = new GameObject("Leaderboard");
		holder.SetActive(false);
		LevelCompleteLeaderboardController leaderboard = holder.AddComponent<LevelCompleteLeaderboardController>();
		for (long bot = 100000000000001; bot <= 100000000000011; bot++)
		{
			Assert.True(CIUtilities.isBotId(bot.ToString()));
			Assert.True(leaderboard.isBotId(bot.ToString()));
		}
		UnityEngine.Object.Destroy(holder);
	}
}
