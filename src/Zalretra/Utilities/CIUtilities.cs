/*
 * Provides a lazily created singleton holding the current background season and a cached device
 * identifier, plus static helpers. Load and Save work as a pair: Save encrypts bytes in non-debug
 * builds before writing through NGUITools, and Load decrypts in non-debug builds unless the data
 * came from Resources. The bonus helpers read a list from the game engine's mGameSettings, take
 * its first entry, and accept it only when its pack_id matches a known powerup or contains
 * "bolts". The remaining helpers wrap PlayerPrefs-backed sound and offer checks, difficulty names
 * and vibration.
 */
using UnityEngine;
using System.IO;
using System;
using System.Text;
using System.Collections.Generic;
using Zalretra.GameEngine;
namespace Zalretra.Utilities
{
	public enum CISeasons
	{
		eSpring,
		eSummer,
		eAutumn,
		eWinter
	};
	public class CIUtilities:IDisposable{
		public CISeasons mCurrentSeason = CISeasons.eSpring;
		private static CIUtilities instance;
		private CIUtilities()
		{
			
		}
		public string mUDID;
		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <returns>
		/// The instance.
		/// </returns>
		public static CIUtilities Instance()
		{
			if(instance == null)
			{
				instance = new CIUtilities();
				// The season is fixed on creation, so it is set before any caller can read
				// mCurrentSeason.
				instance.AssignSeasonFromMonth();
			}
			return instance;
			
		}
		public void Dispose()
		{
		}
		public void AssignSeasonFromMonth()
		{
			
			// On the first run the month picks the season and stores its code; July, for example,
			// stores 2 and selects summer. Later runs only read the stored code, so the season
			// stays as first chosen.
			if(!PlayerPrefs.HasKey("background_value"))
			{
				DateTime inCurrentDate = DateTime.Now;
				switch(inCurrentDate.Month)
				{
				case 1:
				case 11:
				case 12:
					PlayerPrefs.SetInt("background_value",3);
					mCurrentSeason = CISeasons.eWinter;
					break;
				case 2:
				case 3:
				case 4:
				case 5:
					PlayerPrefs.SetInt("background_value",1);
					mCurrentSeason = CISeasons.eSpring;
					break;
				case 6:
				case 7:
				case 8:
					PlayerPrefs.SetInt("background_value",2);
					mCurrentSeason = CISeasons.eSummer;
					break;
				case 9:
				case 10:
					PlayerPrefs.SetInt("background_value",0);
					mCurrentSeason = CISeasons.eAutumn;
					break;
				}
			}
			else
			{
				// A stored code outside 0 to 3 leaves mCurrentSeason unchanged.
				switch(PlayerPrefs.GetInt("background_value"))
				{
				case 0:
					mCurrentSeason = CISeasons.eAutumn;
					break;
				case 1:
					mCurrentSeason = CISeasons.eSpring;
					break;
				case 2:
					mCurrentSeason = CISeasons.eSummer;
					break;
				case 3:
					mCurrentSeason = CISeasons.eWinter;
					break;
				}
			}
		}
		public string getBackgroundSpriteForSeason()
		{
			string returnValue = "winter_background";
			returnValue = "background";
			return returnValue;
		}
		public void printDictionary(Dictionary<string,object> inDict)
		{
			foreach (KeyValuePair<string, object> inAttribute in inDict)
			{
			}
		}
		public static string getEncodedString(byte[] inBytes)
		{
			// Interprets the bytes as UTF-8 text.
			return  Encoding.UTF8.GetString(inBytes);
		}
		public static byte[] Load (string filePath)
		{
			byte[] rawData = null;
			bool decryptionNeeded = false;
			if (!Debug.isDebugBuild) {
				decryptionNeeded = true;
			}
			// The lookup order is NGUITools.Load by file name only, then the full path on disk,
			// then a Resources asset named after the file without its extension.
			rawData = NGUITools.Load(Path.GetFileName(filePath));
			if (rawData == null) {
				if (File.Exists (filePath))
					rawData = File.ReadAllBytes (filePath);
				else {
					// read the data from the resources folder
					TextAsset inAsset = Resources.Load(Path.GetFileNameWithoutExtension(filePath)) as TextAsset;
					rawData = inAsset.bytes;
					// Data from Resources is returned as stored, without decryption.
					if (!Debug.isDebugBuild) {
						// if it is in the resources folder, it wont require decryption
						decryptionNeeded = false;
					}
				}
			}
			if (!Debug.isDebugBuild && decryptionNeeded) {
				// decrypt only in non-debug builds
				rawData = D3Encoding.Decrypt(rawData);
			}
			return rawData;
		}
		public static bool Save (string filePath, byte[] inBytes)
		{
			bool success = false;
			// Non-debug builds write encrypted bytes, which Load decrypts when it reads them back
			// from anywhere but Resources.
			if (!Debug.isDebugBuild) {
				// debug builds are not to be encrypted
				inBytes = D3Encoding.Encrypt(inBytes);
			}
			success = NGUITools.Save (filePath, inBytes);
			return success;
		}
		public static void Delete(string filePath)
		{
			File.Delete(filePath);
		}
		public static bool isBotId(string fid)
		{
			bool isbotfid=false;
			// Returns true only for an exact match with one of these eleven ids.
			string[] botFidArr=new string[11]{"100000000000001","100000000000002","100000000000003","100000000000004","100000000000005","100000000000006","100000000000007","100000000000008","100000000000009","100000000000010","100000000000011"};
			foreach(string fidVal in botFidArr)
			{
				if(fidVal==fid)
				{
					isbotfid=true;
					break;
				}
			}
			return isbotfid;
		}
		public static string getDifficultyLevel(int difficulty)
		{
			string inDifficulty="easy";
			// Values 1 to 3 map to medium, difficult and hard; any other value, including 0 and
			// negatives, gives easy.
			switch (difficulty) {
			case 1:
				inDifficulty= "medium";
				break;
			case 2:
				inDifficulty= "difficult";
				break;
			case 3:
				inDifficulty= "hard";
				break;
			}
			return inDifficulty;
		}
		public static void PlaySound(AudioClip inSFX)
		{
			// The default of 1 means sound plays until the preference is stored as 0 or below.
			if(PlayerPrefs.GetInt("shouldPlaySFX",1) > 0)
			{
				NGUITools.PlaySound (inSFX);
			}
		}
		public static void vibrateDevice()
		{
			Handheld.Vibrate();
		}
		public static bool isFbLoginOfferAvailable()
		{
			// The offer needs the config flag, no stored fbLogin key, and a first fb_login_bonus
			// entry whose pack is a known powerup or a bolts pack.
			if(GameConfigManager.SharedInstance().isFbLoginFlagSet())
			{
				if(PlayerPrefs.HasKey("fbLogin"))
				{
					return false;
				}
				List<object> inBonus =CIGameEngine.Instance().mGameSettings["fb_login_bonus"] as List<object>;
				if(inBonus.Count>0){
					Dictionary<string,object> attributes = inBonus[0] as Dictionary<string,object>;
					string productId = attributes["pack_id"] as string;
					if(PowerupManager.SharedInstance().GetPowerupWithProductId(productId)!=-1 || productId.Contains("bolts"))
					{
						return true;
					}							
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
			return false;
		}
		public static bool isInviteFriendsOfferAvailable()
		{
			// The offer is hidden once InvitedDate holds today's date string, and any exception
			// while reading the settings also yields false.
			if(PlayerPrefs.GetString("InvitedDate","none")==DateTime.Now.Date.ToString())
			{
				return false;
			}
			
			try{
				List<object> inBonus =CIGameEngine.Instance().mGameSettings["invite_bonus"] as List<object>;
				
				if(inBonus.Count>0){

					Dictionary<string,object> attributes = inBonus[0] as Dictionary<string,object>;
					string productId = attributes["pack_id"] as string;
					if(PowerupManager.SharedInstance().GetPowerupWithProductId(productId)!=-1||productId.Contains("bolts"))
					{
						return true;
					}			
				}
			}
			catch(Exception e)
			{
				return false;
			}
			return false;
		}
		public static int getInviteFriendsBonusCount()
		{
			int bonusCount=0;
			
			// Returns 0 on the day of an invite or on any exception; otherwise it converts the
			// first entry's count when its pack qualifies.
			if(PlayerPrefs.GetString("InvitedDate","none")==DateTime.Now.Date.ToString())
			{
				return 0;
			}
			
			try{
				List<object> inBonus =CIGameEngine.Instance().mGameSettings["invite_bonus"] as List<object>;
				
				if(inBonus.Count>0){
					
					Dictionary<string,object> attributes = inBonus[0] as Dictionary<string,object>;
					string productId = attributes["pack_id"] as string;
					if(PowerupManager.SharedInstance().GetPowerupWithProductId(productId)!=-1||productId.Contains("bolts"))
					{
						bonusCount=Convert.ToInt32(attributes["count"]);
					}			
				}
			}
			catch(Exception e)
			{
				return 0;
			}
			return bonusCount;
		}
		public static int getLikeUsBonusCount()
		{
			int bonusCount=0;
			
			// A nonzero PageLiked value, or any exception, gives 0.
			if(PlayerPrefs.GetInt("PageLiked",0)!=0)
			{
				return 0;
			}
			
			try{
				List<object> inBonus =CIGameEngine.Instance().mGameSettings["pageLike_bonus"] as List<object>;
				
				if(inBonus.Count>0){
					
					Dictionary<string,object> attributes = inBonus[0] as Dictionary<string,object>;
					string productId = attributes["pack_id"] as string;
					if(PowerupManager.SharedInstance().GetPowerupWithProductId(productId)!=-1||productId.Contains("bolts"))
					{
						bonusCount=Convert.ToInt32(attributes["count"]);
					}			
				}
			}
			catch(Exception e)
			{
				return 0;
			}
			return bonusCount;
		}
		public static int getFBLoginBonusCount()
		{
			int bonusCount=0;
			// Unlike the invite and page-like counts, this read has no exception handler, so
			// errors reach the caller.
			List<object> inBonus =CIGameEngine.Instance().mGameSettings["fb_login_bonus"] as List<object>;
			if(inBonus.Count>0){
				Dictionary<string,object> attributes = inBonus[0] as Dictionary<string,object>;
				string productId = attributes["pack_id"] as string;
				if(PowerupManager.SharedInstance().GetPowerupWithProductId(productId)!=-1 || productId.Contains("bolts"))
				{
					bonusCount = Convert.ToInt32(attributes["count"]);
				}							
			}
			return bonusCount;
		}
		public static byte[] LoadFileFromResources (string filePath)
		{
			// Skips the NGUITools and disk paths that Load tries, and never decrypts.
			TextAsset inAsset = Resources.Load(Path.GetFileNameWithoutExtension(filePath)) as TextAsset;
			byte[]rawData = inAsset.bytes;
			return rawData;
		}
		public string GetDeviceIdentifier()
		{
			// Reads the system identifier once and reuses it on later calls.
			if(mUDID == null)
			{
				mUDID = SystemInfo.deviceUniqueIdentifier;
			}
			return mUDID;
		}
		public static int getAchievementUnlockBonusCount()
		{
			int bonusCount=0;
			// Follows the same rule as getFBLoginBonusCount, but reads achievement_bonus instead.
			List<object> inBonus =CIGameEngine.Instance().mGameSettings["achievement_bonus"] as List<object>;
			if(inBonus.Count>0){
				Dictionary<string,object> attributes = inBonus[0] as Dictionary<string,object>;
				string productId = attributes["pack_id"] as string;
				if(PowerupManager.SharedInstance().GetPowerupWithProductId(productId)!=-1 || productId.Contains("bolts"))
				{
					bonusCount = Convert.ToInt32(attributes["count"]);
				}							
			}
			return bonusCount;
		}
	}
}
