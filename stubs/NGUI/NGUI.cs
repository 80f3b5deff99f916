// Stand-in for the NGUI asset's widgets and panels: the members that the game's code calls. Nothing
// is drawn; each widget keeps its values (text, sprite, colour, alpha, size, depth, fill) for the
// game to read back.
using UnityEngine;

/// <summary>Base of widgets and panels.</summary>
public abstract class UIRect : MonoBehaviour
{
	public Transform cachedTransform { get { return transform; } }
	public GameObject cachedGameObject { get { return gameObject; } }

	public abstract float alpha { get; set; }

	/// <summary>The nearest widget or panel above this one.</summary>
	public UIRect parent { get { Transform t = transform.parent; return (t != null) ? NGUITools.FindInParents<UIRect>(t) : null; } }
}

/// <summary>The list NGUI keeps geometry in: the first <c>size</c> entries of buffer are in use.</summary>
public class BetterList<T>
{
	public T[] buffer = new T[0];
	public int size = 0;
}

/// <summary>The vertices and texture coordinates a widget would draw; empty, since nothing is drawn.</summary>
public class UIGeometry
{
	public BetterList<Vector3> verts = new BetterList<Vector3>();
	public BetterList<Vector2> uvs = new BetterList<Vector2>();
}

public class UIWidget : UIRect
{
	public delegate bool HitCheck(Vector3 worldPos);

	public HitCheck hitCheck;
	public UIGeometry geometry = new UIGeometry();
	public int depth = 0;
	public int width = 100;
	public int height = 100;

	Color mColor = Color.white;
	Texture mTexture;

	public Color color { get { return mColor; } set { mColor = value; } }

	/// <summary>The alpha of the widget's colour, kept within 0..1.</summary>
	public override float alpha { get { return mColor.a; } set { mColor.a = Mathf.Clamp01(value); } }

	public virtual Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}

public class UIBasicSprite : UIWidget
{
	float mFillAmount = 1f;

	/// <summary>How much of a filled sprite shows, kept within 0..1.</summary>
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	public string spriteName;
}

public class UITexture : UIBasicSprite { }

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	public Overflow overflowMethod = Overflow.ShrinkContent;
	public int fontSize = 16;
	public Font trueTypeFont;

	string mText = "";

	/// <summary>The label's text; null is kept as the empty string.</summary>
	public string text { get { return mText; } set { mText = value ?? ""; } }
}

/// <summary>Holds the clipping modes of a panel.</summary>
public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None, SoftClip }
}

public class UIPanel : UIRect
{
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	/// <summary>Centre x, y and size z (width), w (height) of the visible area, in the panel's space.</summary>
	public Vector4 baseClipRegion = new Vector4(0f, 0f, 300f, 200f);
	/// <summary>How far the visible area is moved against the panel's own movement when it scrolls.</summary>
	public Vector2 clipOffset;
	float mAlpha = 1f;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	public float width { get { return baseClipRegion.z; } }

	/// <summary>The visible area's corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
	public Vector3[] worldCorners
	{
		get
		{
			float x0 = baseClipRegion.x + clipOffset.x - baseClipRegion.z * 0.5f;
			float y0 = baseClipRegion.y + clipOffset.y - baseClipRegion.w * 0.5f;
			float x1 = x0 + baseClipRegion.z;
			float y1 = y0 + baseClipRegion.w;
			Transform t = cachedTransform;
			return new Vector3[] {
				t.TransformPoint(new Vector3(x0, y0, 0f)), t.TransformPoint(new Vector3(x0, y1, 0f)),
				t.TransformPoint(new Vector3(x1, y1, 0f)), t.TransformPoint(new Vector3(x1, y0, 0f)) };
		}
	}
}

/// <summary>An atlas of sprites; a reference atlas points at the atlas it stands for through replacement.</summary>
public class UIAtlas : MonoBehaviour
{
	public UIAtlas replacement;
}

/// <summary>The top of a UI hierarchy and how it scales to the screen.</summary>
public class UIRoot : MonoBehaviour
{
	public enum Scaling { Flexible, Constrained, ConstrainedOnMobiles }

	public Scaling scalingStyle = Scaling.Flexible;
	public int manualWidth = 1280;
	public int manualHeight = 720;
}
