/*
 * Stands in for Vectrosity.VectorLine (a line renderer drawing polylines over the scene).
 * Plain: it keeps its draw transform; nothing is drawn.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public class VectorLine
	{
		/// <summary>The transform whose position, rotation and scale the points are drawn with.</summary>
		public Transform drawTransform;

		public VectorLine(string name, Vector3[] points, Material material, float width) { }

		/// <summary>Picks the camera lines are drawn for (the main one); nothing to set up here.</summary>
		public static void SetCamera() { }

		public void SetColor(Color color) { }

		/// <summary>Redraws the line from its points through drawTransform; nothing is drawn here.</summary>
		public void Draw() { }

		/// <summary>Removes the lines' renderings; there are none here.</summary>
		public static void Destroy(List<VectorLine> lines) { }
	}
}
