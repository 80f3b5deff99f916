// Stand-in for the Prime31 plugins' shared code: Prime31.Json.encode, Prime31.Utils.logObject,
// JsonObject and the P31Error that the plugins' failure events carry. The namespaces P31 and
// P31.Integration are imported by the game's code and hold nothing it uses.
using System.Collections.Generic;

namespace Prime31
{
	public static class Json
	{
		public static string encode(object obj)
		{
			return MiniJSON.Json.Serialize(obj);
		}
	}

	public static class Utils
	{
		public static void logObject(object obj)
		{
			UnityEngine.Debug.Log(Json.encode(obj));
		}
	}

	/// <summary>A parsed JSON object as a plugin may hand it over; ToString gives its JSON text.</summary>
	public class JsonObject : Dictionary<string, object>
	{
		public override string ToString()
		{
			return Json.encode(this);
		}
	}
}

namespace P31 { class Namespace { } }
namespace P31.Integration { class Namespace { } }

/// <summary>The error of a failed plugin request; code 0 is a cancel, 2 a refused permission.</summary>
public class P31Error : System.Exception
{
	public int code;

	public P31Error(string message, int code) : base(message)
	{
		this.code = code;
	}
}
