using Five;
using UnityEngine;

namespace Water
{
	/// <summary>
	/// The camera that draws the water, in the colour of the used water.
	/// </summary>
	public class WaterCamera : SceneSingleton<WaterCamera>
	{
		public Color Color { get; private set; }

		public void SetColor(Color color)
		{
			Color = color;
		}
	}
}
