/*
 * Encrypts and decrypts values with Rijndael, using PKCS7 padding and a key and IV built from the
 * ASCII bytes of the two static fields. The int and float helpers turn numbers into text and back.
 * The string methods encrypt that text as UTF-16 bytes and carry the result as Base64, while the
 * static byte-array methods work on raw bytes with no Base64. Every method sets up the cipher the
 * same way, so anything encrypted by one method decrypts with its counterpart of the same kind.
 * Changing k1 or k2 makes previously stored values unreadable.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

public class D3Encoding : MonoBehaviour {
	
	/// <summary>
	/// Used as the IV, so it must stay exactly 16 ASCII characters to match Rijndael's default
	/// 128-bit block.
	/// </summary>
	static string k1 = "1234567812345678";
	/// <summary>
	/// Used as the key, so its length must be one Rijndael accepts: 16, 24 or 32 bytes.
	/// </summary>
	static string k2 = "12345678123456781234567812345678";
	
	public string SetFloat(float value)
	{
		// Convert.ToString and float.Parse in GetFloat both use the current culture, so a stored
		// value reads back correctly only under a culture with the same decimal separator.
		return Encrypt(System.Convert.ToString(value));
	}
	
	/// <summary>
	/// A null or empty input returns 0 instead of throwing. Any other text that does not decrypt to
	/// a number throws.
	/// </summary>
	public float GetFloat(string enValue)
	{
		if(!String.IsNullOrEmpty(enValue))
			return float.Parse(this.Decrypt(enValue));
		else
			return 0;
	}
	
	public string SetInt(int value)
	{
		// For example, 42 becomes "42", which is 4 UTF-16 bytes. Padding brings it to 16 bytes,
		// and Base64 turns that into a 24-character string.
		return Encrypt(value.ToString());
	}
	
	public int GetInt(string enValue)
	{
		if(!String.IsNullOrEmpty(enValue))
			return System.Convert.ToInt32(Decrypt(enValue));
		else
			return 0;
	}
	
	public string Encrypt(string data)
	{
		if(string.IsNullOrEmpty(data))
			return string.Empty;
		
		Rijndael rijndael = Rijndael.Create();
		rijndael.Padding = PaddingMode.PKCS7;
		rijndael.IV = ASCIIEncoding.ASCII.GetBytes(k1);
		rijndael.Key = ASCIIEncoding.ASCII.GetBytes(k2);
		
		// Encoding.Unicode is UTF-16, so Decrypt must decode with the same encoding; ASCII or
		// UTF-8 would give a garbled result.
		byte[] buf = System.Text.ASCIIEncoding.Unicode.GetBytes(data);
		MemoryStream ms = new MemoryStream();
		CryptoStream stream = new CryptoStream(ms, rijndael.CreateEncryptor(),
		                                       CryptoStreamMode.Write);
		stream.Write(buf, 0, buf.Length);
		// FlushFinalBlock writes the padded last block; without it the output would be short and
		// would fail to decrypt.
		stream.FlushFinalBlock();
		stream.Close();
		byte[] encoded = ms.ToArray();
		ms.Close();
		return Convert.ToBase64String(encoded);
	}
	
	public string Decrypt(string data)
	{
		if(string.IsNullOrEmpty(data))
			return string.Empty;
		
		byte[] rawData = System.Convert.FromBase64String(data);
		// Valid ciphertext is always a whole number of 16-byte blocks, so anything shorter than 8
		// bytes is rejected here. Other malformed data fails later, in FlushFinalBlock.
		if(rawData.Length < 8)
			throw new System.ArgumentException("Invalid input data");
		
		Rijndael rijndael = Rijndael.Create();
		rijndael.Padding = PaddingMode.PKCS7;
		rijndael.IV = ASCIIEncoding.ASCII.GetBytes(k1);
		rijndael.Key = ASCIIEncoding.ASCII.GetBytes(k2);
		
		MemoryStream ms = new MemoryStream();
		CryptoStream stream = new CryptoStream(ms, rijndael.CreateDecryptor(),
		                                       CryptoStreamMode.Write);
		stream.Write(rawData, 0, rawData.Length);
		stream.FlushFinalBlock();
		stream.Close();
		byte[] decoded = ms.ToArray();
		ms.Close();
		return System.Text.ASCIIEncoding.Unicode.GetString(decoded);
	}
	
	/// <summary>
	/// Unlike the string version, a null input returns null rather than an empty result. An empty
	/// array still comes back as one full block of padding.
	/// </summary>
	public static byte[] Encrypt(byte[] rawData)
	{
		if( rawData == null )
			return null;
		
		Rijndael rijndael = Rijndael.Create();
		rijndael.Padding = PaddingMode.PKCS7;
		rijndael.IV = ASCIIEncoding.ASCII.GetBytes(k1);
		rijndael.Key = ASCIIEncoding.ASCII.GetBytes(k2);
		
		MemoryStream ms = new MemoryStream();
		CryptoStream stream = new CryptoStream(ms, rijndael.CreateEncryptor(),
		                                       CryptoStreamMode.Write);
		stream.Write(rawData, 0, rawData.Length);
		stream.FlushFinalBlock();
		stream.Close();
		
		byte[] encoded = ms.ToArray();
		ms.Close();
		return encoded;
	}
	
	/// <summary>
	/// Null in gives null out, and fewer than 8 bytes throws ArgumentException.
	/// </summary>
	public static byte[] Decrypt(byte[] rawData)
	{
		if( rawData == null)
			return null;
		
		if (rawData.Length < 8)
			throw new System.ArgumentException("Invalid input data");
		
		Rijndael rijndael = Rijndael.Create();
		rijndael.Padding = PaddingMode.PKCS7;
		rijndael.IV = ASCIIEncoding.ASCII.GetBytes(k1);
		rijndael.Key = ASCIIEncoding.ASCII.GetBytes(k2);
		
		MemoryStream ms = new MemoryStream();
		CryptoStream stream = new CryptoStream(ms, rijndael.CreateDecryptor(),
		                                       CryptoStreamMode.Write);
		stream.Write(rawData, 0, rawData.Length);
		stream.FlushFinalBlock();
		stream.Close();
		
		byte[] decoded = ms.ToArray();
		ms.Close();
		return decoded;
	}
}
