/*
 * Wraps gzip compression and decompression of strings. On iOS each call goes to a native function
 * linked into the app; elsewhere, compress and base64-decompress go through a static Java class
 * that InitializeAndroidGZip must load first.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class GZip : MonoBehaviour
{
	[DllImport("__Internal")]
	private static extern string _Test(string raw);
	[DllImport("__Internal")]
	private static extern string _Compress(string raw);
	[DllImport("__Internal")]
	private static extern string _Decompress(string gzip);
	[DllImport("__Internal")]
	private static extern string _DecompressBase64(string gzip);
	[DllImport("__Internal")]
	private static extern void _DebugLog(string str);

	/// <summary>
	/// Stays null until InitializeAndroidGZip runs, so calling Compress or DecompressBase64 off iOS
	/// before that throws.
	/// </summary>
	static AndroidJavaClass	pluginGZAndroidJavaClass;

	//initialize android plugin
	public static void		InitializeAndroidGZip()
	{
		AndroidJavaClass unityPlayer		= new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	    
	    // Attaches the calling thread to the Java VM so the class lookup below can run from it.
	    AndroidJNI.AttachCurrentThread();
	    
		pluginGZAndroidJavaClass			= new AndroidJavaClass("com.ZaldaLia.zalretra.GZPluginAndroid");
	}

	//compress
	public static string	Compress(string raw)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return _Compress(raw);
		}

		// Calls the static Java method GZcompress with the raw string as its only argument.
		return pluginGZAndroidJavaClass.CallStatic<string>("GZcompress", new object[]{raw});
	}
	
	//decompress
	public static string	DecompressBase64(string gzip)
	{		
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return _DecompressBase64(gzip);
		}

		return pluginGZAndroidJavaClass.CallStatic<string>("GZdecompress", new object[]{gzip});
	}

	public static string	Decompress(string gzip)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return _Decompress(gzip);
		}

		// There is no non-iOS path, so callers get null outside iOS; Test does the same and Log
		// does nothing.
		return null;
	}

	public static string	Test(string raw)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			string release		= _Test(raw);			
			Debug.Log("Native plugin test output "+release);
			return release;
		}

		return null;
	}

    public static	void	Log(string str)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			_DebugLog(str);
		}
	}
}
