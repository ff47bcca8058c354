/*
 * Stands in for the Math3D geometry helper library (a static class of line, segment and triangle
 * tests). Written from the game's calls: real geometry, in world units, on Vector3 (Vector2
 * arguments convert implicitly) except PointToSegmentDistance, which works in the plane as the 2D
 * game does. Sums are done in double so nearly parallel lines stay exact.
 */
using UnityEngine;

public static class Math3D
{
	/// <summary>Distance in the plane from point to the segment a-b (to a when the segment has no
	/// length); depth is left out, as props lie in front of the cogs.</summary>
	public static float PointToSegmentDistance(Vector2 point, Vector2 a, Vector2 b)
	{
		Vector2 ab = b - a;
		float len2 = Vector2.Dot(ab, ab);
		float t = len2 > 0f ? Mathf.Clamp01(Vector2.Dot(point - a, ab) / len2) : 0f;
		return (point - (a + ab * t)).magnitude;
	}

	/// <summary>The foot of the perpendicular from point onto the line through linePoint along lineVec.</summary>
	public static Vector3 ProjectPointOnLine(Vector3 linePoint, Vector3 lineVec, Vector3 point)
	{
		float len2 = Vector3.Dot(lineVec, lineVec);
		return len2 > 0f ? linePoint + lineVec * (Vector3.Dot(point - linePoint, lineVec) / len2) : linePoint;
	}

	/// <summary>For a point on the line through a and b: 0 when it lies on the segment or at b,
	/// 1 when it lies at a or beyond it, 2 when it lies beyond b.</summary>
	public static int PointOnWhichSideOfLineSegment(Vector3 a, Vector3 b, Vector3 point)
	{
		Vector3 ab = b - a;
		float along = Vector3.Dot(point - a, ab);
		if (along <= 0f) return 1;
		return along > Vector3.Dot(ab, ab) ? 2 : 0;
	}

	/// <summary>True when the closest points of the two lines lie on both segments a1-a2 and b1-b2:
	/// segments that cross, seen along the depth axis (parallel segments never cross).</summary>
	public static bool AreLineSegmentsCrossing(Vector3 a1, Vector3 a2, Vector3 b1, Vector3 b2)
	{
		double s, t;
		return LineParameters(a1, a2 - a1, b1, b2 - b1, out s, out t) && s >= 0 && s <= 1 && t >= 0 && t <= 1;
	}

	/// <summary>The two points, one on each line, where the lines come closest. False for parallel
	/// lines: then closestPointLine1 is linePoint1 and closestPointLine2 its projection on line 2.</summary>
	public static bool ClosestPointsOnTwoLines(out Vector3 closestPointLine1, out Vector3 closestPointLine2,
		Vector3 linePoint1, Vector3 lineVec1, Vector3 linePoint2, Vector3 lineVec2)
	{
		double s, t;
		if (!LineParameters(linePoint1, lineVec1, linePoint2, lineVec2, out s, out t))
		{
			closestPointLine1 = linePoint1;
			closestPointLine2 = ProjectPointOnLine(linePoint2, lineVec2, linePoint1);
			return false;
		}
		closestPointLine1 = linePoint1 + lineVec1 * (float)s;
		closestPointLine2 = linePoint2 + lineVec2 * (float)t;
		return true;
	}

	/// <summary>Where two lines (point and direction each) meet. False, with zero, when they are
	/// parallel or do not meet (skew lines in 3D).</summary>
	public static bool LineLineIntersection(out Vector3 intersection, Vector3 linePoint1, Vector3 lineVec1,
		Vector3 linePoint2, Vector3 lineVec2)
	{
		Vector3 p1, p2;
		intersection = Vector3.zero;
		if (!ClosestPointsOnTwoLines(out p1, out p2, linePoint1, lineVec1, linePoint2, lineVec2))
			return false;
		if ((p1 - p2).magnitude > 1e-5f * (1f + p1.magnitude))
			return false;
		intersection = p1;
		return true;
	}

	/// <summary>True when the three points lie on one line (within a relative tolerance; coincident
	/// points count as colinear).</summary>
	public static bool PointsAreColinear(Vector3 a, Vector3 b, Vector3 c)
	{
		Vector3 ab = b - a, ac = c - a;
		return Vector3.Cross(ab, ac).magnitude <= 1e-4f * ab.magnitude * ac.magnitude;
	}

	/// <summary>True when point lies inside triangle a-b-c or on its edges (either winding; the point
	/// is taken in the triangle's plane).</summary>
	public static bool PointIsInsideTriangle(Vector3 point, Vector3 a, Vector3 b, Vector3 c)
	{
		double[] v0 = D(c - a), v1 = D(b - a), v2 = D(point - a);
		double d00 = Dot(v0, v0), d01 = Dot(v0, v1), d02 = Dot(v0, v2), d11 = Dot(v1, v1), d12 = Dot(v1, v2);
		double den = d00 * d11 - d01 * d01;
		if (den <= 1e-12 * d00 * d11)
			return false;
		double u = (d11 * d02 - d01 * d12) / den, v = (d00 * d12 - d01 * d02) / den;
		return u >= 0 && v >= 0 && u + v <= 1;
	}

	/// <summary>Dot of vectorB with vectorA turned 90 degrees about normal (normal x vectorA):
	/// positive when B lies counter-clockwise of A about the normal, negative when clockwise.</summary>
	public static float SignedDotProduct(Vector3 vectorA, Vector3 vectorB, Vector3 normal)
	{
		return Vector3.Dot(Vector3.Cross(normal, vectorA), vectorB);
	}

	/// <summary>Angle in degrees from referenceVector to otherVector, positive when the turn is
	/// counter-clockwise about normal (right-hand rule).</summary>
	public static float SignedVectorAngle(Vector3 referenceVector, Vector3 otherVector, Vector3 normal)
	{
		float angle = Vector3.Angle(referenceVector, otherVector);
		return Vector3.Dot(normal, Vector3.Cross(referenceVector, otherVector)) < 0f ? -angle : angle;
	}

	// Line parameters s, t of the closest points p1 + s*v1 and p2 + t*v2; false when parallel.
	static bool LineParameters(Vector3 p1, Vector3 v1, Vector3 p2, Vector3 v2, out double s, out double t)
	{
		double[] d1 = D(v1), d2 = D(v2), r = D(p1 - p2);
		double a = Dot(d1, d1), b = Dot(d1, d2), c = Dot(d1, r), e = Dot(d2, d2), f = Dot(d2, r);
		double den = a * e - b * b;
		s = t = 0;
		if (a == 0 || e == 0 || den <= 1e-10 * a * e)
			return false;
		s = (b * f - c * e) / den;
		t = (a * f - b * c) / den;
		return true;
	}

	static double[] D(Vector3 v) { return new double[] { v.x, v.y, v.z }; }
	static double Dot(double[] a, double[] b) { return a[0] * b[0] + a[1] * b[1] + a[2] * b[2]; }
}
