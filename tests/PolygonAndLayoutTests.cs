/*
 * Tests drive the game through Play's scene start and command lines, then read state from live
 * components, private fields fetched by reflection, and meshes whose area is summed triangle by
 * triangle. Two tests build meshes directly and check the static conversion from a mesh's outlines
 * to a PolygonSet and back. The area helper lets a triangulation be checked by one number,
 * whatever the winding or count of its triangles.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Poly2Tri;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Job 28 (the polygon builder, scene 3), job 23 (the UI layout helpers and the world's markers), and
// the geometry they rest on: outlines of a mesh to polygons.
public class PolygonAndLayoutTests
{
	/// <summary>
	/// Reads an instance field, public or not, by name, so private builder state such as polySet
	/// can be checked.
	/// </summary>
	static T F<T>(object o, string field) { return (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o); }
	/// <summary>
	/// Adds half the absolute z of each triangle's edge cross product, so both windings count as
	/// positive area.
	/// </summary>
	static float Area(Mesh m)
	{
		float a = 0;
		int[] t = m.triangles; Vector3[] v = m.vertices;
		for (int i = 0; i < t.Length; i += 3) a += Mathf.Abs(Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]).z) / 2;
		return a;
	}
	// A quad wound clockwise, as Unity's meshes are.
	static Mesh Quad(float x0, float y0, float x1, float y1)
	{
		return new Mesh { vertices = new[] { new Vector3(x0, y0), new Vector3(x1, y0), new Vector3(x1, y1), new Vector3(x0, y1) }, triangles = new[] { 0, 2, 1, 0, 3, 2 } };
	}
	/// <summary>
	/// Merges the meshes with identity transforms, giving one mesh with their outlines as they were
	/// placed.
	/// </summary>
	static Mesh Combine(params Mesh[] meshes)
	{
		var m = new Mesh();
		m.CombineMeshes(meshes.Select(x => new CombineInstance { mesh = x, transform = Matrix4x4.identity }).ToArray());
		return m;
	}

	[Fact]
	public void PolygonBuilderTriangulatesClicksAndConvertsTheMesh()
	{
		Play.Start(3);
		var pb = Play.Live<PoligonBuilder>();
		System.Func<Mesh> mesh = () => pb.result.sharedMesh;
		System.Func<PolygonSet> set = () => F<PolygonSet>(pb, "polySet");
		// Two points make no outline, so no mesh exists yet.
		Play.Do("clickw -3 -3", "clickw 3 -3");
		Assert.Null(mesh());
		Assert.DoesNotContain("Exception", Play.Do("gui Mesh To PolySet", "frames 1"));   // no outline yet
		// The third click closes a right triangle with 6 by 6 legs: 6 * 6 / 2 = 18.
		Play.Do("clickw 3 3");
		Assert.Equal(18f, Area(mesh()), 3);
		// The fourth click makes the 6 by 6 square (36), and the hole triangle with base 2 and
		// height 2 takes off 2, giving 34.
		Play.Do("clickw -3 3", "gui Add new Hole", "frames 1", "clickw -1 -1", "clickw 1 -1", "clickw 0 1");
		Assert.Equal(34f, Area(mesh()), 3);
		// Undo drops the hole's last point; a two-point hole cuts nothing, so the full 36 is back.
		Play.Do("gui Undo", "frames 1");
		Assert.Equal(36f, Area(mesh()), 3);
		// Re-adding the point restores the hole, so the set holds one polygon with one hole and
		// converts back to the same 34.
		Play.Do("clickw 0 1", "gui Mesh To PolySet", "frames 1");
		Assert.Single(Assert.Single(set().Polygons).Holes);
		Play.Do("gui PolySet to Mesh", "frames 1");
		Assert.Equal(34f, Area(mesh()), 3);

		// Contouring splits the outline into two polygons, each drawn as its own submesh.
		Play.Do("gui Mesh To Contour PolySet", "frames 1", "gui PolySet to Submesh", "frames 1");
		Assert.Equal(2, set().Polygons.Count());
		Assert.Equal(2, mesh().subMeshCount);
		Play.Do("gui Showing mesh polygon: 0", "frames 1");
		float holeBand = Area(mesh());   // polygon 1: the band inside the hole
		Assert.InRange(holeBand, .1f, 2f);
		Play.Do("gui Showing mesh polygon: 1", "frames 1");
		// A band 0.1 wide on each side of the 6 by 6 outline covers 6.2 * 6.2 - 36 = 2.44; the
		// hole's band adds to that.
		Assert.Equal(6.2f * 6.2f - 36 + holeBand, Area(mesh()), 2);   // all: with the band around the outline
		Play.Do("gui Reshape", "frames 1");
		// After reshaping, vertices lie past the outline's edge at x = 3.
		Assert.True(mesh().vertices.Max(v => v.x) > 3.15f);
		string log = Play.Do("gui Next Intersection", "gui Show PolySet", "frames 1");
		Assert.DoesNotContain("Exception", log);
		Assert.True(F<bool>(pb, "showpolySetwithGizmos"));

		// the slider beneath the buttons (the eighth row, 20 px each) sets the contour width
		Play.Do("mouse 20 570", "press 0", "frames 1", "mouse 400 570", "frames 1", "release 0", "frames 1");
		Assert.Equal(0.25f, F<float>(pb, "contourWidth"), 4);

		// Groups the children's local positions by the flag, one list per DrawPoints; ToDictionary
		// fails if two share a flag value.
		var layouts = Object.FindObjectsOfType<DrawPoints>().ToDictionary(d => d.useBadQuation, d => d.transform.Cast<Transform>().Select(t => t.localPosition).ToList());
		Assert.Equal(20, layouts[false].Count);
		Assert.Equal(21, layouts[true].Count);
		// Every point lies on the unit circle at or above y = 0.
		Assert.All(layouts.Values.SelectMany(p => p), p => { Assert.Equal(1f, p.magnitude, 3); Assert.True(p.y > -0.001f); });
	}

	[Fact]
	public void MenuLayoutFollowsTheScreenAndButtonsAnimate()
	{
		Play.Start();
		RectTransform logo = Play.Live<RectAutoScaler>().rTrans;
		// The expected widths are three times a quarter of the shorter screen side: 720 gives 540,
		// 1000 gives 750.
		Assert.Equal(3 * 180f, logo.rect.width, 2);
		Play.Do("screen 1000 1000", "frames 1");
		Assert.Equal(3 * 250f, logo.rect.width, 2);
		AAnchorCloner aCloner = Play.Live<AAnchorCloner>();
		Assert.Equal(aCloner.remoteRefference.anchorMin.x, aCloner.rTrans.anchorMin.x);
		Assert.Equal(aCloner.remoteRefference.anchorMax.x, aCloner.rTrans.anchorMax.x);
		var cloner = (RectTransform)Play.Live<AnchorCloner>().transform;
		Assert.Equal(.35f, cloner.anchorMin.x, 4);
		Play.Do("set AnchorCloner.RemoteRefference Logo");
		// With Logo as its reference, the cloner takes Logo's anchors, 0.3 and 0.7, in place of
		// 0.35.
		Assert.Equal(new Vector2(.3f, .7f), new Vector2(cloner.anchorMin.x, cloner.anchorMax.x));
		TextFontSizeCopyer copyer = Play.Live<TextFontSizeCopyer>();
		Assert.Equal(40, copyer.GetComponent<Text>().fontSize);   // the campaign label's best fit

		Play.Do("call ThreeStateButtonAnimatorInterface.OnPointerDown", "call ThreeStateButtonAnimatorInterface.OnPointerUp",
			"call ThreeStateButtonAnimatorInterface.OnPointerDown", "call ThreeStateButtonAnimatorInterface.OnPointerExit",
			"set InGameUIManager.placementToggle.isOn true");
		InGameUIManager igm = Play.Live<InGameUIManager>();
		// Each pointer call adds one trigger, in call order.
		Assert.Equal(new[] { "PointerDown", "PointerUp", "PointerDown", "PointerExit" }, igm.camModeToggle.GetComponent<Animator>().triggerLog);
		Assert.Equal(new[] { "Select" }, igm.placementToggle.GetComponent<Animator>().triggerLog);

		// the drop-down opens on a click that comes later than the one that selected the toggle
		Play.Do("set InGameUIManager.wheelsToggle.isOn true");
		// The pause puts the later clicks after the one that selected the toggle in time.
		System.Threading.Thread.Sleep(50);
		Play.Do("call ToggleDropdownBehaviour.HandleClick", "call ToggleDropdownBehaviour.HandleClick", "call ToggleDropdownBehaviour.PointerDown",
			"call ToggleDropdownBehaviour.PointerUp", "set InGameUIManager.beamToggle.isOn true", "call ToggleDropdownBehaviour.PointerDown",
			"call ToggleDropdownBehaviour.PointerExit");
		Assert.Equal(new[] { "OpenDropDown", "Pressed", "Unselect", "PointerExit" }, igm.wheelsToggle.GetComponent<Animator>().triggerLog);

		Play.Do("call aPopupNotification.DisplayMessage Loading false");
		Transform spinner = Object.FindObjectsOfType<PermaSpinElment>().Single(p => p.name.StartsWith("WaitingSpinner")).transform;
		var angles = new List<float>();
		// 24 frames at 1/60 s cover 0.4 s.
		for (int i = 0; i < 24; i++) { Play.Do("frames 1"); angles.Add(spinner.eulerAngles.z); }
		var steps = angles.Zip(angles.Skip(1), (a, b) => b - a).Where(d => d != 0).ToList();
		Assert.InRange(steps.Count, 3, 4);   // a tick every 0.1 s, 18 degrees each after the first
		Assert.All(steps.Skip(1), d => Assert.Equal(18f, d, 2));
	}

	[Fact]
	public void MarkersKeepTheirShapeCollidersFollowMeshesAndTheShapeBarDrags()
	{
		Play.Start();
		Play.Do("call Th4_UIManager.OpenCampaignMenu", "set SceneManager.CurrentLevelID 1", "set InGameUIManager.beamToggle.isOn true",
			"clickw -3 -2", "clickw 3 -2", "set ObjectiveCog.transform.localScale 2,1,1", "frames 1");
		foreach (Component marker in new Component[] { Play.Live<BeamAnchorBehaviour>(), Play.Live<ObjectiveAnchorBehaviour>() })
		{
			Assert.NotEqual(1f, marker.transform.parent.lossyScale.x);
			Assert.Equal(marker.transform.lossyScale.y, marker.transform.lossyScale.x, 3);
		}
		var floor = Play.Live<MeshCollider2D>().GetComponent<PolygonCollider2D>();
		Assert.Equal(4, Assert.Single(Enumerable.Range(0, floor.pathCount).Select(floor.GetPath)).Length);

		Play.Do("scene 2", "mousew -6 4.5", "press 0", "frames 1", "mouse 400 700", "frames 1", "mouse 600 700", "frames 1", "release 0", "frames 1");
		Assert.Equal(5.44f, Play.Live<aGUIHorizontalButtonBar>().transform.position.x, 1);
	}

	[Fact]
	public void CrossingOutlinesJoinAndApartOnesStaySeparate()
	{
		// The first two quads overlap by a 1 by 1 square, so their union has 8 corners and area 4
		// + 4 - 1 = 7; the far quad stays a 4-point polygon of area 1.
		PolygonSet set = PoligonBuilder.Mesh2PolySet(Combine(Quad(2, 2, 4, 4), Quad(3, 3, 5, 5), Quad(7, 2, 8, 3)));
		Assert.Equal(new[] { 8, 4 }, set.Polygons.Select(p => p.Points.Count).OrderByDescending(n => n));
		Assert.All(set.Polygons, p => Assert.Null(p.Holes));
		Assert.Equal(7f + 1f, Area(PoligonBuilder.PolySetToMesh(set)), 3);
	}

	[Fact]
	public void AnIslandInAHoleIsAPolygonOfItsOwn()
	{
		// A 6 by 6 square with a 4 by 4 hole, built from eight triangles around the gap; its area
		// is 36 - 16 = 20.
		var ring = new Mesh
		{
			vertices = new[] { new Vector3(0, 0), new Vector3(6, 0), new Vector3(6, 6), new Vector3(0, 6), new Vector3(1, 1), new Vector3(5, 1), new Vector3(5, 5), new Vector3(1, 5) },
			triangles = new[] { 0, 4, 1, 1, 4, 5, 1, 5, 2, 2, 5, 6, 2, 6, 3, 3, 6, 7, 3, 7, 0, 0, 7, 4 },
		};
		// The 2 by 2 island sits inside the hole and touches nothing, so it becomes a second
		// polygon and adds 4 to the area.
		PolygonSet set = PoligonBuilder.Mesh2PolySet(Combine(ring, Quad(2, 2, 4, 4)));
		Assert.Equal(2, set.Polygons.Count());
		Assert.Single(set.Polygons.Single(p => p.Points.Count == 4 && p.Holes != null).Holes);
		Assert.Equal(36f - 16f + 4f, Area(PoligonBuilder.PolySetToMesh(set)), 3);
	}
}
