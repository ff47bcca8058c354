/*
 * Builds a flat triangle-fan disc mesh: one centre vertex ringed by evenly spaced rim vertices.
 */
using UnityEngine;

public class ProceduralGeometry {	
	public static Mesh CreateCircle (float radius) {
		

		// Vertex 0 is the centre, leaving 79 rim vertices.
		int steps = 80;
		Mesh m = new Mesh();
		Vector3[] verticies = new Vector3[steps];
		Vector2[] uv = new Vector2[steps];
		int[] triangles = new int[steps * 3];

		verticies[0] = Vector3.zero;
		uv[0] = new Vector2(.5f, .5f);

		// Rim angles run from 0 to 78 steps, stopping one step short of 360 so no vertex repeats.
		float step = 360.0f / (steps - 1);

		for (int i = 1; i < steps; i++) {
			verticies[i] = Quaternion.AngleAxis(step * (i - 1), Vector3.back) * Vector3.up;
			// Maps rim coordinates from -1..1 to 0..1 so the texture's centre sits on vertex 0.
			float u = (verticies[i].x + 1) * .5f;
			float v = (verticies[i].y + 1) * .5f;
			uv[i] = new Vector2(u, v);
			verticies[i] *= radius;
		}

		for (int i = 0; i + 2 < steps; i++) {
			int pos = i * 3;
			triangles[pos] = 0;
			triangles[pos + 1] = i + 1;
			triangles[pos + 2] = i + 2;
		}
		// The final triangle joins the last rim vertex back to vertex 1, closing the fan.
		int lastPos = triangles.Length - 3;
		triangles[lastPos] = 0;
		triangles[lastPos + 1] = steps - 1;
		triangles[lastPos + 2] = 1;

		m.vertices = verticies;
		m.triangles = triangles;
		m.uv = uv;
		m.RecalculateNormals();
		return m;
	}
}
