// Stand-in for TextMesh Pro's UI text: it keeps its text; nothing draws it.
using UnityEngine;

namespace TMPro
{
	public class TextMeshProUGUI : MonoBehaviour
	{
		public string text = string.Empty;
	}
}
