using System;
using System.Collections.Generic;
using UnityEngine;
using Zalretra.Utilities;

namespace Zalretra.DictionaryAPI
{
	/// <summary>
	/// The general word list. Words are lower case and kept in ordinal order, so a word and a
	/// prefix are both found by binary search. The list is filled by loadWordList and only read
	/// after that, so the word generator's worker threads can share it.
	/// </summary>
	public class CIDictionaryAPI
	{
		public List<string> m_GeneralWordList;
		/// <summary>
		/// The word that the last legal isWordLegal call matched, with each '*' filled in.
		/// </summary>
		public string mLastValidWord = string.Empty;
		private static readonly CIDictionaryAPI instance = new CIDictionaryAPI();

		private CIDictionaryAPI()
		{
			m_GeneralWordList = new List<string>();
		}

		public static CIDictionaryAPI Instance()
		{
			return instance;
		}

		/// <summary>
		/// Reads a JSON array of lower-case words through CIUtilities.Load: a copy in
		/// persistentDataPath first, else the Resources TextAsset of the same name.
		/// </summary>
		public void loadWordList(string inFileName)
		{
			List<object> words = (List<object>)MiniJSON.Json.Deserialize(CIUtilities.getEncodedString(CIUtilities.Load(Application.persistentDataPath + "/" + inFileName)));
			List<string> wordList = new List<string>(words.Count);
			foreach (object word in words)
			{
				wordList.Add((string)word);
			}
			wordList.Sort(string.CompareOrdinal);
			m_GeneralWordList = wordList;
		}

		/// <summary>
		/// True when the list holds inWord, each '*' standing for any one letter. A 'q' tile
		/// comes in as "qu". After a true answer mLastValidWord holds the match; of several, the
		/// first in alphabetical order, so "c*t" gives "cat".
		/// </summary>
		public bool isWordLegal(string inWord)
		{
			string match = findMatch(inWord);
			if (match != null)
			{
				mLastValidWord = match;
			}
			return match != null;
		}

		/// <summary>
		/// Fills the first '*' with a..z, going on only with letters that begin some word.
		/// </summary>
		private string findMatch(string inWord)
		{
			int star = inWord.IndexOf('*');
			if (star < 0)
			{
				return containsWord(inWord) ? inWord : null;
			}
			for (char letter = 'a'; letter <= 'z'; letter++)
			{
				string candidate = inWord.Substring(0, star) + letter + inWord.Substring(star + 1);
				if (hasPrefix(candidate.Substring(0, star + 1)))
				{
					string match = findMatch(candidate);
					if (match != null)
					{
						return match;
					}
				}
			}
			return null;
		}

		public bool containsWord(string inWord)
		{
			return m_GeneralWordList.BinarySearch(inWord, StringComparer.Ordinal) >= 0;
		}

		/// <summary>
		/// True when some word starts with inPrefix, the word itself included.
		/// </summary>
		public bool hasPrefix(string inPrefix)
		{
			List<string> wordList = m_GeneralWordList;
			int index = wordList.BinarySearch(inPrefix, StringComparer.Ordinal);
			if (index >= 0)
			{
				return true;
			}
			index = ~index;
			return index < wordList.Count && wordList[index].StartsWith(inPrefix, StringComparison.Ordinal);
		}
	}
}
