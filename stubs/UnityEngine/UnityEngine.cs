// Stand-in for the Unity engine (UnityEngine.dll): the members that the game's code calls.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Object { }
	public class GameObject : Object { }
	public class Component : Object { }
	public class Transform : Component, IEnumerable { IEnumerator IEnumerable.GetEnumerator() { return null; } }
	public class RectTransform : Transform { }
	public class Behaviour : Component { }
	public class MonoBehaviour : Behaviour { }
	public class Camera : Behaviour { }
	public class Renderer : Component { }
	public class ParticleSystem : Component { }
	public class AudioClip : Object { }
	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class RenderTexture : Texture { }
	public class Font : Object { }
	public class Material : Object { }
	public class TextAsset : Object { }
	public class AsyncOperation : YieldInstruction { }
	public class YieldInstruction { }
	public class WWW { }
	public class WWWForm { }
	public class AndroidJavaObject { }
	public class AndroidJavaClass : AndroidJavaObject { }
	public struct Vector2 { }
	public struct Vector3 { }
	public struct Color { }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type t) { } }
	public class AddComponentMenu : Attribute { public AddComponentMenu(string s) { } }
	public class HideInInspector : Attribute { }
	public class ExecuteInEditMode : Attribute { }
	public class ContextMenu : Attribute { public ContextMenu(string s) { } }
	public class RangeAttribute : Attribute { public RangeAttribute(float a, float b) { } }
}
namespace UnityEngine.UI
{
	public class ScrollRect : MonoBehaviour { }
}
