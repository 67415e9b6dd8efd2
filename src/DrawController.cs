using System.Collections.Generic;
using Five;
using UnityEngine;

namespace Water
{
	/// <summary>
	/// Turns the pointer into lines while drawing is enabled. A line comes from the Spawner with one
	/// box collider per segment and spends the level's ink by its length; letting go of the first
	/// line starts the simulation.
	/// </summary>
	public class DrawController : SceneSingleton<DrawController>
	{
		public enum DrawMode
		{
			Enabled,
			Disabled
		}

		public const float MinSegmentLength = 0.1f;
		public const float LineWidth = 0.2f;

		public Line linePrefab;
		public BoxCollider2D colliderPrefab;
		public LineRenderer hintLine;

		private DrawMode drawMode = DrawMode.Enabled;
		private Line currentLine;

		public List<Line> Lines { get; } = new List<Line>();
		public float InkUsed { get; private set; }
		public bool IsHintShown { get; private set; }

		private float InkLeft
		{
			get
			{
				LevelController.LevelMetadata metadata = LevelController.Instance.Metadata;
				return (metadata == null ? 0 : metadata.data.ink) - InkUsed;
			}
		}

		public void SetDrawMode(DrawMode mode)
		{
			drawMode = mode;
		}

		private void Update()
		{
			if (drawMode == DrawMode.Disabled || GameController.Instance.IsCompleted)
			{
				FinishLine();
				return;
			}
			Vector3 point = CameraEx.Instance.Camera.ScreenToWorldPoint(Input.mousePosition);
			point.z = 0;
			if (Input.GetMouseButtonDown(0))
			{
				StartLine(point);
			}
			else if (Input.GetMouseButton(0) && currentLine != null)
			{
				ExtendLine(point);
			}
			else if (Input.GetMouseButtonUp(0))
			{
				FinishLine();
			}
		}

		private void StartLine(Vector3 point)
		{
			if (InkLeft <= 0)
			{
				return;
			}
			currentLine = Spawner.Instance.Spawn(linePrefab.gameObject).GetComponent<Line>();
			currentLine.Init();
			currentLine.rb.isKinematic = true;
			currentLine.lineRenderer.startColor = currentLine.lineRenderer.endColor = Cosmetics.GetUsedPencil().inkColor;
			currentLine.lineRenderer.positionCount = 1;
			currentLine.lineRenderer.SetPosition(0, point);
		}

		/// <summary>
		/// Adds a segment towards the point, cut short where the ink runs out.
		/// </summary>
		private void ExtendLine(Vector3 point)
		{
			LineRenderer lineRenderer = currentLine.lineRenderer;
			Vector3 last = lineRenderer.GetPosition(lineRenderer.positionCount - 1);
			float length = Vector3.Distance(last, point);
			float inkLeft = InkLeft;
			if (length < MinSegmentLength || inkLeft <= 0)
			{
				return;
			}
			if (length > inkLeft)
			{
				point = last + (point - last) * (inkLeft / length);
				length = inkLeft;
			}
			lineRenderer.positionCount++;
			lineRenderer.SetPosition(lineRenderer.positionCount - 1, point);

			BoxCollider2D segment = Spawner.Instance.Spawn(colliderPrefab.gameObject).GetComponent<BoxCollider2D>();
			segment.transform.SetParent(currentLine.transform);
			segment.transform.position = (last + point) * 0.5f;
			segment.transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(point.y - last.y, point.x - last.x) * Mathf.Rad2Deg);
			segment.size = new Vector2(length, LineWidth);
			currentLine.colliders.Add(segment);
			InkUsed += length;
		}

		/// <summary>
		/// Lets go of the line being drawn: it falls from now on. A line with no segment is dropped.
		/// </summary>
		private void FinishLine()
		{
			if (currentLine == null)
			{
				return;
			}
			Line line = currentLine;
			currentLine = null;
			if (line.colliders.Count == 0)
			{
				Spawner.Instance.UnSpawn(line.gameObject);
				return;
			}
			line.rb.isKinematic = false;
			Lines.Add(line);
			LevelController.Instance.StartSimulation();
		}

		/// <summary>
		/// Shows the line that solves the level.
		/// </summary>
		public void Hint()
		{
			Vector2[] path = LevelController.Instance.Metadata.data.hint;
			hintLine.positionCount = path.Length;
			for (int i = 0; i < path.Length; i++)
			{
				hintLine.SetPosition(i, path[i]);
			}
			IsHintShown = true;
		}

		public void ClearHints()
		{
			hintLine.positionCount = 0;
			IsHintShown = false;
		}

		/// <summary>
		/// Returns every drawn line and its colliders to the pool.
		/// </summary>
		public void ClearLines()
		{
			foreach (Line line in Lines)
			{
				if (line.gameObject.activeSelf)
				{
					line.ClearColliders();
					Spawner.Instance.UnSpawn(line.gameObject);
				}
			}
			Lines.Clear();
		}
	}
}
