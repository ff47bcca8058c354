// Engine stand-in: uGUI layout hooks (ILayout* interfaces, LayoutRebuilder run at once, DrivenRectTransformTracker).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum DrivenTransformProperties
	{
		None = 0, All = ~0, AnchoredPositionX = 2, AnchoredPositionY = 4, AnchoredPositionZ = 8, Rotation = 16,
		ScaleX = 32, ScaleY = 64, ScaleZ = 128, AnchorMinX = 256, AnchorMinY = 512, AnchorMaxX = 1024, AnchorMaxY = 2048,
		SizeDeltaX = 4096, SizeDeltaY = 8192, PivotX = 16384, PivotY = 32768,
		AnchoredPosition = AnchoredPositionX | AnchoredPositionY, AnchoredPosition3D = AnchoredPosition | AnchoredPositionZ,
		Scale = ScaleX | ScaleY | ScaleZ, AnchorMin = AnchorMinX | AnchorMinY, AnchorMax = AnchorMaxX | AnchorMaxY,
		Anchors = AnchorMin | AnchorMax, SizeDelta = SizeDeltaX | SizeDeltaY, Pivot = PivotX | PivotY
	}

	// Only marks properties as driven in the editor: nothing to do at run time.
	public struct DrivenRectTransformTracker
	{
		public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) { }
		public void Clear() { }
	}
}

namespace UnityEngine.UI
{
	public interface ILayoutController { void SetLayoutHorizontal(); void SetLayoutVertical(); }
	public interface ILayoutGroup : ILayoutController { }
	public interface ILayoutSelfController : ILayoutController { }

	// Unity queues the rebuild for the next canvas update; the stand-in runs it at once: from the
	// layout root (the topmost parent chain of layout groups), every enabled ILayoutController,
	// self controllers first, horizontally over the tree and then vertically.
	public class LayoutRebuilder
	{
		public static void MarkLayoutForRebuild(RectTransform rect)
		{
			if (rect == null) return;
			RectTransform root = rect;
			for (RectTransform p = rect.parent as RectTransform; p != null && Controllers(p, true).Count > 0; p = p.parent as RectTransform) root = p;
			ForceRebuildLayoutImmediate(root);
		}
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
			Perform(layoutRoot, c => c.SetLayoutHorizontal());
			Perform(layoutRoot, c => c.SetLayoutVertical());
		}
		static void Perform(RectTransform rect, Action<ILayoutController> action)
		{
			if (rect == null) return;
			List<ILayoutController> cs = Controllers(rect, false);
			if (cs.Count == 0) return;
			foreach (ILayoutController c in cs) if (c is ILayoutSelfController) action(c);
			foreach (ILayoutController c in cs) if (!(c is ILayoutSelfController)) action(c);
			for (int i = 0; i < rect.childCount; i++) Perform(rect.GetChild(i) as RectTransform, action);
		}
		static List<ILayoutController> Controllers(RectTransform rect, bool groupsOnly)
		{
			List<ILayoutController> list = new List<ILayoutController>();
			foreach (Component c in rect.GetComponents<Component>())
			{
				Behaviour b = c as Behaviour;
				if (c is ILayoutController && (!groupsOnly || c is ILayoutGroup) && (b == null || b.isActiveAndEnabled))
					list.Add((ILayoutController)c);
			}
			return list;
		}
	}
}
