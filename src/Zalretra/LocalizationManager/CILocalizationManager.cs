/*
 * Lazily created singleton for localized text. Get reads the table for mLanguage from the game
 * engine's localization details, decodes a found entry from Base64, and otherwise returns the key
 * itself. assignLocalizedString writes that result into a UILabel and reports whether a
 * translation was found.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


namespace Zalretra.LocalizationManager
{
	public class CILocalizationManager : IDisposable
	{
		private string mLanguage = "english";
		private CILocalizationManager()
		{

		}

		static CILocalizationManager instance = null;
		
		public static CILocalizationManager Instance()
		{
			if(instance == null)
			{
				instance = new CILocalizationManager();
			}
			
			return instance;
		}

		public void Dispose ()
		{
		}

		public void setCurrentLanguage(string inLanguage)
		{
			Localization.language = inLanguage;
		}

		public void setDetails(string inLanguage, Dictionary<string, string> inDict)
		{
			Localization.Set(inLanguage,inDict);
		}

		public string Get(string inKey)
		{
			// A missing key returns the key text unchanged.
			string value = inKey;
			// Keyed by mLanguage, which only the language property changes; setCurrentLanguage
			// sets the separate Localization.language.
			Dictionary<string, object> current = Zalretra.GameEngine.CIGameEngine.Instance().mLocalizationDetails[mLanguage] as Dictionary<string, object>;

			if(current.ContainsKey(inKey))
			{
				string returnedValue = current[inKey] as string;
				value = ServerInterface.ConvertFromBase64(returnedValue);
			}

			return value;
		}

		/// <summary>
		/// Sets or Gets the current language.
		/// </summary>
		/// <value>The language.</value>
		public string language
		{
			set
			{
				mLanguage = value;
			}

			get
			{
				return mLanguage;
			}
		}

		public bool assignLocalizedString(GameObject inObject, string inKey)
		{
			UILabel lbl = inObject.GetComponent<UILabel>();
			bool retVal = false;
			// True when the label text differs from the key, meaning an entry was found and
			// decoded to something else.
			if((lbl.text = Get(inKey)) != inKey)
			{
				retVal = true;
			}

			return retVal;
		}
	}
}
