// Stand-in for the Unity engine (UnityEngine.dll): assets (textures, clips, fonts) as blank
// placeholders, and the built-in components (Camera, colliders, particles) with no
// renderer or physics behind them.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }
	public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		Color[] mPixels;
		Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			mPixels = new Color[Math.Max(0, width * height)];
		}
		public Color GetPixel(int x, int y) { return mPixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			var block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) block[j * blockWidth + i] = GetPixel(x + i, y + j);
			return block;
		}
		public void SetPixels(Color[] colors) { Array.Copy(colors, mPixels, Math.Min(colors.Length, mPixels.Length)); }
		/// <summary>
		/// Does nothing, since the pixels live only in this array; Unity uploads them to the GPU.
		/// </summary>
		public void Apply() { }
		/// <summary>Nothing is rendered: the pixels read from the screen are blank (black).</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = Math.Max(0, destY); y < Math.Min(height, destY + (int)source.height); y++)
				for (int x = Math.Max(0, destX); x < Math.Min(width, destX + (int)source.width); x++) mPixels[y * width + x] = Color.black;
		}

		/// <summary>A real PNG of the texture's pixels (8-bit RGBA).</summary>
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color c = mPixels[y * width + x];
					for (int k = 0; k < 4; k++) raw.WriteByte((byte)Mathf.RoundToInt(Mathf.Clamp01(c[k]) * 255f));
				}
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var header = new MemoryStream();
			WriteInt(header, width); WriteInt(header, height);
			header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
			WriteChunk(png, "IHDR", header.ToArray());
			var packed = new MemoryStream();
			using (var z = new ZLibStream(packed, CompressionLevel.Fastest, true)) raw.WriteTo(z);
			WriteChunk(png, "IDAT", packed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void WriteInt(Stream s, int v) { s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4); }
		static void WriteChunk(Stream s, string type, byte[] data)
		{
			WriteInt(s, data.Length);
			byte[] body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
			data.CopyTo(body, 4);
			s.Write(body, 0, body.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			WriteInt(s, (int)~crc);
		}
	}

	public class RenderTexture : Texture
	{
		RenderTexture() { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }
		public static RenderTexture active { get; set; }
		/// <summary>
		/// No texture is allocated, and Create always answers true.
		/// </summary>
		public bool Create() { return true; }
		public void Release() { }
	}

	public sealed class AudioClip : Object
	{
		AudioClip() { }
	}

	public class Font : Object { }

	public sealed class Camera : Behaviour
	{
		/// <summary>The first enabled camera of an active object tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.SceneObjects())
					if (go.activeInHierarchy && go.tag == "MainCamera" && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
				return null;
			}
		}
		public float orthographicSize { get; set; } = 1f;
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public void Render() { }

		// An orthographic camera whose view is orthographicSize high on each side of its position.
		float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }
		/// <summary>
		/// Unlike Unity, the camera's rect plays no part here. A world point on the camera's axis
		/// maps to (320, 568), the screen centre.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 local = transform.InverseTransformPoint(p);
			return new Vector3(local.x / UnitsPerPixel + Screen.width / 2f, local.y / UnitsPerPixel + Screen.height / 2f, local.z);
		}
		Vector3 ScreenToWorldPoint(Vector3 p)
		{
			return transform.TransformPoint(new Vector3((p.x - Screen.width / 2f) * UnitsPerPixel, (p.y - Screen.height / 2f) * UnitsPerPixel, p.z));
		}
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(p), transform.forward); }
	}

	public sealed class BoxCollider : Component
	{
		public bool enabled { get; set; } = true;
		public Vector3 center { get; set; }
	}

	public sealed class ParticleSystem : Component
	{
		public Color startColor { get; set; } = Color.white;
		/// <summary>
		/// Emits nothing, since no particles are simulated here.
		/// </summary>
		public void Emit(int count) { }
	}
}
