// Stand-in for the game's remote server (the host game-server.example of ServerInterface's URL) and
// for the network check (GET http://www.google.com), registered with the engine stand-in's WWW by
// GameServerStandIn.Register(). Every message type answers with success and the empty lists and
// objects that the game's reader of that reply needs, except what the server keeps for a player:
// - the date of the last acknowledged login bonus, per device (the common block's unique_id, as the
//   daily bonus messages name no player), which dates the daily bonus answer;
// - the profile that the game uploads, per player (message_data's fbid, "-" when logged out), with
//   the device that saved it last and the name that the player's scores are posted under, which the
//   message count, the profile download and the leaderboard (a row per kept player asked for, with
//   the level's score of the kept progress) answer from;
// - the credits waiting for a device, which the fingerprint answer offers until they are acknowledged;
// - the config files placed for download, whose versions (a hash of the file) the fingerprint answers.
// It relays nothing between players and computes nothing beyond these answers. It keeps them in the
// folder that the environment variable GAME_SERVER_FOLDER names (default: zalretra-game-server in
// the temp folder), shared by all data folders: login_bonus.json (unique_id -> "yyyy-MM-dd"),
// profiles.json (fbid -> {device, profile_data, name}), credits.json (unique_id -> [{iap_id, value,
// from, to}]) and game_config/<config key>.json. The fingerprint answer offers the sign-in bonus.
// A request whose common block asks for "gz" compression is answered with raw gzip bytes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class GameServerStandIn
{
	const int kStatusSuccess = 1;	// eResponseStatus.Success in the game's ServerInterface
	const string kLoginBonusFile = "login_bonus.json";
	const string kProfilesFile = "profiles.json";
	const string kCreditsFile = "credits.json";
	const string kConfigFolder = "game_config";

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
		int type = Convert.ToInt32(form["message_type"]);
		string device = common != null ? Convert.ToString(common["unique_id"]) : "";
		string player = messageData != null && messageData.ContainsKey("fbid") && !"-".Equals(messageData["fbid"]) ? Convert.ToString(messageData["fbid"]) : null;
		// What is kept for this request: the login bonus dates or the credits by device, or the profiles by player.
		Dictionary<string, object> kept = Load(type == 9 || type == 10 ? kLoginBonusFile : type == 18 || type == 30 ? kCreditsFile : kProfilesFile);
		Dictionary<string, object> profile = player != null && kept.ContainsKey(player) ? (Dictionary<string, object>)kept[player] : null;
		Dictionary<string, object> parts = profile != null ? (Dictionary<string, object>)profile["profile_data"] : new Dictionary<string, object>();

		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply.Add("status", kStatusSuccess);
		switch (type)
		{
		case 5:		// GetLeaderboard: the player and each friend asked for whose kept progress has the level
			List<object> scores = new List<object>();
			foreach (string id in new HashSet<string>(((List<object>)messageData["friends"]).ConvertAll(Convert.ToString)) { Convert.ToString(messageData["fbid"]) })
			{
				Dictionary<string, object> other = kept.ContainsKey(id) ? (Dictionary<string, object>)kept[id] : null;
				Dictionary<string, object> levels = other != null ? Levels((Dictionary<string, object>)other["profile_data"]) : null;
				if (levels != null && levels.TryGetValue("level" + messageData["level"], out object level))
					scores.Add(new Dictionary<string, object> { { "fbid", id }, { "name", other.ContainsKey("name") ? other["name"] : "" },
						{ "score", ((Dictionary<string, object>)level)["Score"] }, { "follower", 0 } });
			}
			reply.Add("scores", scores);
			break;
		case 9:		// GetDailyBonusDetails: 1 on the first day and the day after the last acknowledged bonus,
					// 0 on its day, 2 (streak broken) later; time is today (this machine's date), in seconds since 1970
			int days = kept.ContainsKey(device) ? (DateTime.Today - DateTime.ParseExact((string)kept[device], "yyyy-MM-dd", CultureInfo.InvariantCulture)).Days : 1;
			reply.Add("login_bonus", days <= 0 ? 0 : days == 1 ? 1 : 2);
			reply.Add("time", (long)(DateTime.Today - new DateTime(1970, 1, 1)).TotalSeconds);
			break;
		case 10:	// LoginBonusAcknowledgement: today's bonus is taken
			kept[device] = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
			Save(kLoginBonusFile, kept);
			break;
		case 15:	// SetLeaderboardNew: the name that the player's scores are posted under
			if (player == null)
				break;
			kept[player] = profile = profile ?? new Dictionary<string, object> { { "device", device }, { "profile_data", parts } };
			profile["name"] = messageData["name"];
			Save(kProfilesFile, kept);
			break;
		case 18:	// GameSettingsOptimized: a config download (each placed file asked for, base64 gzip), or the
					// fingerprint: the device's credits and a version of each placed config file
			string configs = Path.Combine(Folder(), kConfigFolder);
			if (messageData != null && messageData.ContainsKey("required_configs"))
			{
				Dictionary<string, object> download = new Dictionary<string, object>();
				foreach (string key in (List<object>)messageData["required_configs"])
				{
					string file = Path.Combine(configs, key + ".json");
					if (File.Exists(file))
						download.Add(key, Convert.ToBase64String(Zip(File.ReadAllBytes(file))));
				}
				reply.Add("game_config", download);
			}
			else
			{
				Dictionary<string, object> fingerprint = new Dictionary<string, object>();
				foreach (string file in Directory.Exists(configs) ? Directory.GetFiles(configs, "*.json") : new string[0])
					fingerprint.Add(Path.GetFileNameWithoutExtension(file), Convert.ToHexString(MD5.HashData(File.ReadAllBytes(file))));
				reply.Add("abtest_type", null);
				reply.Add("abtest_case", null);
				reply.Add("credit_infos", kept.ContainsKey(device) ? kept[device] : new List<object>());
				reply.Add("fingerprint", fingerprint);
				reply.Add("fb_bonus", true);
			}
			break;
		case 19:	// SetGameData: the parts uploaded (gzip, base64, URL-escaped) replace the kept ones
			if (player == null)
				break;
			foreach (KeyValuePair<string, object> part in (Dictionary<string, object>)MiniJSON.Json.Deserialize(Unzip(WWW.UnEscapeURL((string)messageData["profile_data"]))))
				parts[part.Key] = part.Value;
			kept[player] = profile = profile ?? new Dictionary<string, object>();
			profile["device"] = device;
			profile["profile_data"] = parts;
			Save(kProfilesFile, kept);
			break;
		case 20:	// GetGameData: the kept profile
			reply.Add("profile_data", parts);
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
		case 28:	// SocialItemCount: nothing waiting; the levels of the kept progress, and whether this
					// device saved it last
			reply.Add("ietms_count", 0);
			reply.Add("paywall_helps", 0);
			reply.Add("max_level", Levels(parts)?.Count ?? 0);
			reply.Add("same_device", profile == null || device.Equals(profile["device"]));
			break;
		case 29:	// GetFriendsActivity
			reply.Add("fb_activity", new List<object>());
			break;
		case 30:	// CreditAcknowledge: the device's credits acknowledged are granted once, so they go
			if (kept.ContainsKey(device))
			{
				((List<object>)kept[device]).RemoveAll(credit => ((List<object>)messageData["credit_infos"]).Contains(((Dictionary<string, object>)credit)["iap_id"]));
				Save(kCreditsFile, kept);
			}
			break;
		case 35:	// RedeemOffer
			reply.Add("benefits", new List<object>());
			break;
		}

		byte[] body = Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(new Dictionary<string, object> { { "message_data", reply } }));
		return compressed ? Zip(body) : body;
	}

	// The levels of a profile's kept progress, or null.
	static Dictionary<string, object> Levels(Dictionary<string, object> parts)
	{
		Dictionary<string, object> progress = parts.ContainsKey("progress_data") ? parts["progress_data"] as Dictionary<string, object> : null;
		return progress != null && progress.ContainsKey("levelprogress") ? (Dictionary<string, object>)progress["levelprogress"] : null;
	}

	static byte[] Zip(byte[] body)
	{
		using (MemoryStream memory = new MemoryStream())
		{
			using (GZipStream gzip = new GZipStream(memory, CompressionMode.Compress, true))
				gzip.Write(body, 0, body.Length);
			return memory.ToArray();
		}
	}

	static string Folder()
	{
		return Environment.GetEnvironmentVariable("GAME_SERVER_FOLDER") ?? Path.Combine(Path.GetTempPath(), "zalretra-game-server");
	}

	static Dictionary<string, object> Load(string name)
	{
		string path = Path.Combine(Folder(), name);
		return (File.Exists(path) ? MiniJSON.Json.Deserialize(File.ReadAllText(path)) as Dictionary<string, object> : null) ?? new Dictionary<string, object>();
	}

	static void Save(string name, Dictionary<string, object> kept)
	{
		Directory.CreateDirectory(Folder());
		File.WriteAllText(Path.Combine(Folder(), name), MiniJSON.Json.Serialize(kept));
	}

	static string Unzip(string base64)
	{
		using (GZipStream gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(base64)), CompressionMode.Decompress))
		using (StreamReader reader = new StreamReader(gzip, Encoding.UTF8))
			return reader.ReadToEnd();
	}
}
