using Five;
using UnityEngine;

namespace Water
{
	/// <summary>
	/// Takes the picture of the drawn lines that becomes the level's thumbnail.
	/// </summary>
	public class ThumbnailCapturer : SceneSingleton<ThumbnailCapturer>
	{
		/// <summary>
		/// Crops the line camera's texture to the bounds of the drawn lines, with a line's width
		/// around them.
		/// </summary>
		public void Capture(System.Action<Texture2D> callback)
		{
			Bounds bounds = new Bounds();
			bool isEmpty = true;
			foreach (Line line in DrawController.Instance.Lines)
			{
				for (int i = 0; line.gameObject.activeSelf && i < line.lineRenderer.positionCount; i++)
				{
					Vector3 point = line.lineRenderer.GetPosition(i);
					if (isEmpty)
					{
						bounds = new Bounds(point, Vector3.zero);
						isEmpty = false;
					}
					bounds.Encapsulate(point);
				}
			}
			bounds.Expand(DrawController.LineWidth);
			LineCamera.Instance.Crop(bounds, callback);
		}
	}
}
