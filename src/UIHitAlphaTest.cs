/*
 * Makes a UIWidget accept clicks only where its texture is opaque enough. Start replaces the
 * widget's hitCheck with HitCheck, which converts the world point into widget-local space and
 * splits each four-vertex quad of the widget geometry into two triangles. CheckTriangle then finds
 * the point's barycentric weights, interpolates the UVs and compares the sampled pixel's alpha
 * with threshold. GetPixel needs a readable Texture2D, so the widget's main texture must be one.
 */
using UnityEngine;

/// <summary>
/// This script makes it possible to click UI elements through transparent parts of the attached texture.
/// </summary>

[RequireComponent(typeof(UIWidget))]
public class UIHitAlphaTest : MonoBehaviour
{
	/// <summary>
	/// Transparency threshold for hit detection.
	/// </summary>

	[Range(0.01f, 1.0f)]
	public float threshold = 0.5f;

	void Start () { GetComponent<UIWidget>().hitCheck = HitCheck; }

	bool HitCheck (Vector3 worldPos)
	{
		var widget = GetComponent<UIWidget>();
		Vector3 localPos = widget.cachedTransform.InverseTransformPoint(worldPos);
		var tex = widget.mainTexture as Texture2D;
		
		// Vertices come four per quad, and triangles (0,2,1) and (0,3,2) cover each quad. The
		// first triangle that passes returns true, and empty geometry means no hit.
		for (int i = 0; i < widget.geometry.verts.size; i += 4)
		{
			// Check the first triangle
			if (CheckTriangle(localPos, 
								widget.geometry.verts.buffer[i + 0], 
								widget.geometry.verts.buffer[i + 2], 
								widget.geometry.verts.buffer[i + 1],
								widget.geometry.uvs.buffer[i + 0], 
								widget.geometry.uvs.buffer[i + 2], 
								widget.geometry.uvs.buffer[i + 1], 
								tex))
				return true;

			// Check the second triangle
			if (CheckTriangle(localPos, 
								widget.geometry.verts.buffer[i + 0], 
								widget.geometry.verts.buffer[i + 3], 
								widget.geometry.verts.buffer[i + 2], 
								widget.geometry.uvs.buffer[i + 0], 
								widget.geometry.uvs.buffer[i + 3], 
								widget.geometry.uvs.buffer[i + 2], 
								tex))
				return true;
		}
		return false;
	}

	bool CheckTriangle(Vector3 pos, Vector3 v1, Vector3 v2, Vector3 v3, Vector2 uv1, Vector2 uv2, Vector2 uv3, Texture2D tex)
	{
		// Calculate the normal of the triangle
		Vector3 side1 = v3 - v1;
		Vector3 side2 = v2 - v1;
		Vector3 normal = Vector3.Cross(side1, side2);

		// A triangle whose cross-product length squared is under 0.01 is treated as degenerate and
		// rejected before normal.normalized divides by a tiny length.
		if (normal.sqrMagnitude < 0.01f)
			return false;

		// Project this position onto the triangle, getting the barycentric coordinate
		pos -= Vector3.Dot(pos - v1, normal.normalized) * normal.normalized;
		float magnitude = normal.magnitude;
		// Each weight is a signed sub-triangle area divided by the full area, measured along the
		// normal. For example, with pos at v1, va is 1 and vb and vc are 0, so tc equals uv1.
		float va = Vector3.Dot(Vector3.Cross(v3 - pos, v2 - pos), normal) / (magnitude * magnitude);
		if (va < 0f || va > 1f) return false;
		float vb = Vector3.Dot(Vector3.Cross(v1 - pos, v3 - pos), normal) / (magnitude * magnitude);
		if (vb < 0f || vb > 1f) return false;
		float vc = 1f - va - vb;
		if (vc < 0f || vc > 1f) return false;

		// Calculate the texture coordinate
		Vector2 tc = uv1 * va + uv2 * vb + uv3 * vc;
		
		// Check the pixel's transparency
		Color pix = tex.GetPixel((int)(tc.x * tex.width), (int)(tc.y * tex.height));
		// The pixel comes from scaling tc by the texture size and truncating, so tc (0.5, 0.25) on
		// a 256×256 texture reads pixel (128, 64). The hit counts when that pixel's alpha is at
		// least threshold.
		return pix.a >= threshold;
	}
	
	bool HitCheckUnity5 (Vector3 worldPos)
	{
		var widget = GetComponent<UIWidget>();
		Vector3 localPos = widget.cachedTransform.InverseTransformPoint(worldPos);
		var tex = widget.mainTexture as Texture2D;
		
		int i = 0;
		{
			if (CheckTriangle(localPos, 
								widget.geometry.verts.buffer[i + 0], 
								widget.geometry.verts.buffer[i + 1], 
								widget.geometry.verts.buffer[i + 2],
								widget.geometry.verts.buffer[i + 3], 
								tex))
				return true;
		}
		return false;
	}
	
	bool CheckTriangle(Vector3 pos, Vector3 v1, Vector3 v2, Vector3 v3, Vector2 v4, Texture2D tex)
	{
		UIWidget widget = GetComponent<UIWidget>();
		Vector2 widthHeight = new Vector2(0, 0);
		widthHeight.x = Vector3.Distance(v1,v4);
		widthHeight.y = Vector3.Distance(v2,v1);
		
		Vector2 tc = new Vector2(0,0);
		tc.x = pos.x;
		tc.y = pos.y;
		tc.x += widthHeight.x / 2;
		tc.y += widthHeight.y / 2;
		
		// Check the pixel's transparency
		Color pix = tex.GetPixel((int)(tc.x), (int)(tc.y));
		return pix.a >= threshold;
	}
}
