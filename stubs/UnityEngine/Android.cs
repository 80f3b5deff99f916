// Stand-in for the Unity engine (UnityEngine.dll): the Android bridge. Calls on a Java class go to a
// replacement object registered under the class name (its public method or field of that name, by
// reflection); any other Java class answers default values. The game's GZip plugin class is
// registered by default with a replacement that really compresses.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		static readonly Dictionary<string, object> sReplacements = new Dictionary<string, object>
		{
			{ "com.ZaldaLia.zalretra.GZPluginAndroid", new GZPluginAndroid() },
		};

		/// <summary>Calls on the Java class javaClassName go to the replacement's public members.</summary>
		public static void Register(string javaClassName, object replacement) { sReplacements[javaClassName] = replacement; }

		readonly string mClassName;
		public AndroidJavaObject(string className, params object[] args) { mClassName = className; }

		public void Call(string methodName, params object[] args) { Invoke(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return Convert<T>(Invoke(methodName, args)); }
		public T CallStatic<T>(string methodName, params object[] args) { return Convert<T>(Invoke(methodName, args)); }
		public T GetStatic<T>(string fieldName) { return Convert<T>(Read(fieldName)); }
		public void Dispose() { }

		object Replacement { get { sReplacements.TryGetValue(mClassName, out object r); return r; } }

		object Invoke(string methodName, object[] args)
		{
			object target = Replacement;
			args = args ?? new object[0];
			MethodInfo m = target?.GetType().GetMethods().FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
			if (m == null) return null;
			try { return m.Invoke(m.IsStatic ? null : target, args); }
			catch (TargetInvocationException e) { throw e.InnerException; }
		}

		object Read(string fieldName)
		{
			object target = Replacement;
			if (target == null) return null;
			Type t = target.GetType();
			FieldInfo f = t.GetField(fieldName);
			if (f != null) return f.GetValue(f.IsStatic ? null : target);
			PropertyInfo p = t.GetProperty(fieldName);
			return p?.GetValue(target);
		}

		// An unknown Java object answers as one more object that accepts every call.
		static T Convert<T>(object value)
		{
			if (value is T t) return t;
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("java.lang.Object");
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
	}

	/// <summary>The replacement of the game's Java class com.ZaldaLia.zalretra.GZPluginAndroid: gzip
	/// of the UTF-8 text, as Base64, and the reverse.</summary>
	sealed class GZPluginAndroid
	{
		public string GZcompress(string raw)
		{
			var packed = new MemoryStream();
			using (var gzip = new GZipStream(packed, CompressionMode.Compress))
			{
				byte[] bytes = Encoding.UTF8.GetBytes(raw ?? "");
				gzip.Write(bytes, 0, bytes.Length);
			}
			return System.Convert.ToBase64String(packed.ToArray());
		}

		/// <summary>Null for input that is not base64 gzip, which the caller then uses as it is.</summary>
		public string GZdecompress(string gzip)
		{
			var text = new MemoryStream();
			try
			{
				using (var unpack = new GZipStream(new MemoryStream(System.Convert.FromBase64String(gzip)), CompressionMode.Decompress))
					unpack.CopyTo(text);
			}
			catch (Exception e) when (e is FormatException || e is InvalidDataException || e is ArgumentNullException)
			{
				return null;
			}
			return Encoding.UTF8.GetString(text.ToArray());
		}
	}
}
