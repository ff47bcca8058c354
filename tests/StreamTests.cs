using System.Collections.Generic;
using System.IO;
using System.Linq;
using Poly2Tri;
using UnityEngine;
using Xunit;

// The level and shape streams, and the mesh <-> polygon set conversion they rest on.
public class StreamTests
{
	static PolygonSet SquareWithHole()
	{
		var outer = new Polygon(new[] { new PolygonPoint(0, 0), new PolygonPoint(4, 0), new PolygonPoint(4, 4), new PolygonPoint(0, 4) });
		outer.AddHole(new Polygon(new[] { new PolygonPoint(1, 1), new PolygonPoint(1, 3), new PolygonPoint(3, 3), new PolygonPoint(3, 1) }));
		return new PolygonSet(outer);
	}

	[Fact]
	public void PersonalLevelReadsBackEqual()
	{
		var level = new CommunityLevel
		{
			startZonePosition = new Vector2(1, 2), startZoneScale = new Vector2(3, 4),
			endZonePosition = new Vector2(5, 6), endZoneScale = new Vector2(7, 8),
			props = new List<CommunityPropData> { new CommunityPropData { pSet = SquareWithHole(), position = new Vector2(-2, 1), scale = new Vector2(2, 1), rotation = 30 } },
			levelCogTypes = new List<ToolType> { ToolType.ObjectiveRect },
			levelCogPositions = new List<Vector3> { new Vector3(3, -1, 0) },
			levelCogScales = new List<Vector3> { new Vector3(2, 2, 1) },
		};
		var stream = new MemoryStream();
		level.WriteToStream(stream);
		stream.Position = 0;
		CommunityLevel back = stream.ReadComunityLevel();

		Assert.Equal(stream.Length, stream.Position);
		Assert.Equal(level.startZonePosition, back.startZonePosition);
		Assert.Equal(level.startZoneScale, back.startZoneScale);
		Assert.Equal(level.endZonePosition, back.endZonePosition);
		Assert.Equal(level.endZoneScale, back.endZoneScale);
		var prop = Assert.Single(back.props);
		Assert.Equal<Vector2>(new Vector2(-2, 1), prop.position);
		Assert.Equal<Vector2>(new Vector2(2, 1), prop.scale);
		Assert.Equal(30f, prop.rotation);
		var polygon = Assert.Single(prop.pSet.Polygons);
		Assert.Equal(4, polygon.Points.Count);
		Assert.Equal(4, Assert.Single(polygon.Holes).Points.Count);
		Assert.Equal(ToolType.ObjectiveRect, Assert.Single(back.levelCogTypes));
		Assert.Equal<Vector2>(new Vector2(3, -1), back.levelCogPositions[0]);
		Assert.Equal<Vector2>(new Vector2(2, 2), back.levelCogScales[0]);
	}

	[Fact]
	public void ShapeReadsBackWithEveryRingLinked()
	{
		var stream = new MemoryStream();
		SquareWithHole().WriteToStream(stream);
		stream.Position = 0;
		PolygonSet back = stream.ReadPolygonSet();

		var polygon = Assert.Single(back.Polygons);
		foreach (var ring in new[] { polygon, polygon.Holes[0] })
		{
			var points = ring.Points.Cast<PolygonPoint>().ToList();
			for (int i = 0; i < points.Count; i++)
			{
				Assert.Same(points[(i + 1) % points.Count], points[i].Next);
				Assert.Same(points[(i + points.Count - 1) % points.Count], points[i].Previous);
			}
		}
		Assert.Equal(new Vector2(1, 1), polygon.Holes[0].Points[0].ToVector2());
	}

	[Fact]
	public void MeshWithHoleBecomesOnePolygonWithOneHoleAndBack()
	{
		// a 4x4 square ring around a 2x2 hole, as eight triangles
		var mesh = new Mesh
		{
			vertices = new[] { new Vector3(0, 0), new Vector3(4, 0), new Vector3(4, 4), new Vector3(0, 4), new Vector3(1, 1), new Vector3(3, 1), new Vector3(3, 3), new Vector3(1, 3) },
			triangles = new[] { 0, 4, 1, 1, 4, 5, 1, 5, 2, 2, 5, 6, 2, 6, 3, 3, 6, 7, 3, 7, 0, 0, 7, 4 },
		};
		PolygonSet set = PoligonBuilder.Mesh2PolySet(mesh);
		var polygon = Assert.Single(set.Polygons);
		Assert.Equal(4, polygon.Points.Count);
		Assert.Equal(4, Assert.Single(polygon.Holes).Points.Count);

		Mesh back = PoligonBuilder.PolySetToMesh(set);
		Assert.Equal(8, back.triangles.Length / 3);
		float area = 0;
		int[] t = back.triangles; Vector3[] v = back.vertices;
		for (int i = 0; i < t.Length; i += 3)
			area += Mathf.Abs(Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]).z) / 2;
		Assert.Equal(12f, area, 3);
	}
}
