// Stand-in for UnityEngine.UI: the components keep what they are given; nothing draws them.
namespace UnityEngine.UI
{
	public class Image : MonoBehaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class RawImage : MonoBehaviour
	{
		public Texture texture;
	}

	public class Slider : MonoBehaviour
	{
		float current;
		public float maxValue = 1f;

		/// <summary>Kept between 0 and maxValue, as in Unity.</summary>
		public float value { get => current; set => current = Mathf.Clamp(value, 0, maxValue); }
	}

	public class ScrollRect : MonoBehaviour
	{
		public float verticalNormalizedPosition = 1f;
	}

	public class Button : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class GridLayoutGroup : MonoBehaviour
	{
		public int constraintCount = 2;
	}
}
