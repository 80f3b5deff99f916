// Stand-in for the game's remote server (the host game-server.example of ServerInterface's URL) and
// for the network check (GET http://www.google.com), registered with the engine stand-in's WWW by
// GameServerStandIn.Register(). The server stores nothing and computes nothing: every message type
// answers with success and the empty lists and objects that the game's reader of that reply needs.
// A request whose common block asks for "gz" compression is answered with raw gzip bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;

public static class GameServerStandIn
{
	const int kStatusSuccess = 1;	// eResponseStatus.Success in the game's ServerInterface

	public static void Register()
	{
		WWW.RegisterHandler("game-server.example", Answer);
		WWW.RegisterHandler("www.google.com", (url, form) => Encoding.UTF8.GetBytes("<html></html>"));
	}

	static byte[] Answer(string url, Dictionary<string, string> form)
	{
		if (form == null || !form.ContainsKey("message_type"))
			return null;

		Dictionary<string, object> request = form.ContainsKey("data") ? MiniJSON.Json.Deserialize(form["data"]) as Dictionary<string, object> : null;
		Dictionary<string, object> common = request != null ? request["common"] as Dictionary<string, object> : null;
		Dictionary<string, object> messageData = request != null && request.ContainsKey("message_data") ? request["message_data"] as Dictionary<string, object> : null;
		bool compressed = common != null && common.ContainsKey("compression") && "gz".Equals(common["compression"]);

		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply.Add("status", kStatusSuccess);
		switch (Convert.ToInt32(form["message_type"]))
		{
		case 5:		// GetLeaderboard
			reply.Add("scores", new List<object>());
			break;
		case 9:		// GetDailyBonusDetails: no streak
			reply.Add("login_bonus", 0);
			reply.Add("time", 0);
			break;
		case 18:	// GameSettingsOptimized: a config download, or the fingerprint with nothing new
			if (messageData != null && messageData.ContainsKey("required_configs"))
			{
				reply.Add("game_config", new Dictionary<string, object>());
			}
			else
			{
				reply.Add("abtest_type", null);
				reply.Add("abtest_case", null);
				reply.Add("credit_infos", new List<object>());
				reply.Add("fingerprint", new Dictionary<string, object>());
			}
			break;
		case 20:	// GetGameData
			reply.Add("profile_data", new Dictionary<string, object>());
			break;
		case 21:	// GetPlayersHints
		case 22:	// GetFollowersHints
			reply.Add("player_hints", new List<object>());
			break;
		case 23:	// GetPlayersProgressNew
			reply.Add("progress", new List<object>());
			reply.Add("crown", new List<object>());
			break;
		case 24:	// GetFollowersProgress
			reply.Add("progress", new List<object>());
			break;
		case 25:	// GetItems
			reply.Add("items", new List<object>());
			break;
		case 28:	// SocialItemCount: nothing saved on the server, nothing waiting
			reply.Add("ietms_count", 0);
			reply.Add("paywall_helps", 0);
			reply.Add("max_level", 0);
			reply.Add("same_device", true);
			break;
		case 29:	// GetFriendsActivity
			reply.Add("fb_activity", new List<object>());
			break;
		case 35:	// RedeemOffer
			reply.Add("benefits", new List<object>());
			break;
		}

		byte[] body = Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(new Dictionary<string, object> { { "message_data", reply } }));
		if (!compressed)
			return body;

		using (MemoryStream memory = new MemoryStream())
		{
			using (GZipStream gzip = new GZipStream(memory, CompressionMode.Compress, true))
				gzip.Write(body, 0, body.Length);
			return memory.ToArray();
		}
	}
}
