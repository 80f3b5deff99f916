// Stand-in for the Unity engine (UnityEngine.dll): WWW and WWWForm. A request goes to the handler
// registered for its URL's host and completes on the next frame; any other host answers with an
// error, as a phone with no network would.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly Dictionary<string, Func<string, Dictionary<string, string>, byte[]>> sHandlers =
			new Dictionary<string, Func<string, Dictionary<string, string>, byte[]>>(StringComparer.OrdinalIgnoreCase);

		/// <summary>The handler gets the URL and the posted form fields (null for a GET) and returns
		/// the response body, or null to answer with an error.</summary>
		public static void RegisterHandler(string host, Func<string, Dictionary<string, string>, byte[]> handler) { sHandlers[host] = handler; }

		readonly string mUrl;
		byte[] mBytes;
		Texture2D mTexture;

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form)
		{
			mUrl = url;
			Dictionary<string, string> fields = form == null ? null : new Dictionary<string, string>(form.mFields);
			Engine.sNextFrame.Add(() => Complete(fields));
		}

		void Complete(Dictionary<string, string> fields)
		{
			string host;
			try { host = new Uri(mUrl).Host; }
			catch (UriFormatException) { host = mUrl; }
			if (sHandlers.TryGetValue(host, out var handler))
			{
				try { mBytes = handler(mUrl, fields); }
				catch (Exception e) { Debug.LogError("WWW handler for " + host + ": " + e.Message); }
				if (mBytes == null) error = "500 Internal Server Error";
			}
			else error = "Couldn't resolve host '" + host + "'";
			isDone = true;
		}

		public bool isDone { get; private set; }
		public string error { get; private set; }
		public byte[] bytes { get { return isDone && mBytes != null ? mBytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture { get { return mTexture ?? (mTexture = new Texture2D(2, 2)); } }
		public void Dispose() { }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString((s ?? "").Replace('+', ' ')); }
	}

	public sealed class WWWForm
	{
		internal readonly Dictionary<string, string> mFields = new Dictionary<string, string>();
		public void AddField(string fieldName, string value) { mFields[fieldName] = value; }
		public void AddField(string fieldName, int i) { mFields[fieldName] = i.ToString(); }
	}
}
