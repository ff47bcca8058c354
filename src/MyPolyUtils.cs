using UnityEngine;
using System.IO;
using System.Collections.Generic;
using Poly2Tri;

// Conversions between Poly2Tri points and Unity vectors, and the binary form of a polygon set:
// an int32 polygon count, then each polygon as an int32 point count, its points as float x and y,
// an int32 hole count and each hole in the same form. The form ends by itself, so a reader stops
// after the set even when more bytes follow.
public static class MyPolyUtils {
	public static Vector2 ToVector2(this TriangulationPoint point) {
		return new Vector2((float)point.X, (float)point.Y);
	}

	public static PolygonPoint ToPolygonPointPoint(this Vector2 point) {
		return new PolygonPoint(point.x, point.y);
	}

	public static void WriteToStream(this PolygonSet pSet, Stream stream) {
		List<Polygon> polygons = new List<Polygon>(pSet.Polygons);
		WriteInt(stream, polygons.Count);
		foreach(Polygon p in polygons)
			WritePolygon(p, stream);
	}

	static void WritePolygon(Polygon polygon, Stream stream) {
		WriteInt(stream, polygon.Points.Count);
		foreach(TriangulationPoint p in polygon.Points) {
			stream.Write(System.BitConverter.GetBytes((float)p.X), 0, 4);
			stream.Write(System.BitConverter.GetBytes((float)p.Y), 0, 4);
		}
		WriteInt(stream, polygon.Holes == null ? 0 : polygon.Holes.Count);
		if(polygon.Holes != null)
			foreach(Polygon hole in polygon.Holes)
				WritePolygon(hole, stream);
	}

	static void WriteInt(Stream stream, int value) {
		stream.Write(System.BitConverter.GetBytes(value), 0, 4);
	}

	public static PolygonSet ReadPolygonSet(this Stream stream) {
		PolygonSet result = new PolygonSet();
		int count = stream.ReadInt32Whole();
		for(int i = 0; i < count; i++)
			result.Add(ReadPolygon(stream));
		return result;
	}

	// Poly2Tri's Polygon does not link its points, so Next and Previous are set here on each ring.
	static Polygon ReadPolygon(Stream stream) {
		int count = stream.ReadInt32Whole();
		List<PolygonPoint> points = new List<PolygonPoint>(count);
		for(int i = 0; i < count; i++) {
			float x = stream.ReadSingleWhole();
			points.Add(new PolygonPoint(x, stream.ReadSingleWhole()));
		}
		for(int i = 0; i < count; i++) {
			points[i].Next = points[(i + 1) % count];
			points[i].Previous = points[(i + count - 1) % count];
		}
		Polygon polygon = new Polygon(points);
		int holes = stream.ReadInt32Whole();
		for(int i = 0; i < holes; i++)
			polygon.AddHole(ReadPolygon(stream));
		return polygon;
	}
}
