// Stand-in for the Unity engine's UI (UnityEngine.UI.dll): the ScrollRect that the level map uses,
// holding its settings and scroll position (nothing is drawn or dragged).
namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
	public class ScrollRect : EventSystems.UIBehaviour
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }

		public RectTransform content;
		public bool horizontal = true;
		public bool vertical = true;
		public MovementType movementType = MovementType.Elastic;
		public float elasticity = 0.1f;
		public bool inertia = true;
		public Vector2 normalizedPosition { get; set; }
	}
}
