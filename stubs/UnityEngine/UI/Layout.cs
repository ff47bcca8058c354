// Engine stand-in: uGUI layout hooks (ILayout* interfaces, LayoutRebuilder run at once, DrivenRectTransformTracker).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum DrivenTransformProperties
	{
		AnchorMinX = 256, AnchorMinY = 512, AnchorMaxX = 1024, AnchorMaxY = 2048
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
	public interface ILayoutSelfController : ILayoutController { }

	// Unity queues the rebuild for the next canvas update; the stand-in runs it at once: from the
	// rect (there are no layout groups), every enabled ILayoutController, self controllers first,
	// horizontally over the tree and then vertically.
	public class LayoutRebuilder
	{
		public static void MarkLayoutForRebuild(RectTransform rect) { ForceRebuildLayoutImmediate(rect); }
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
			Perform(layoutRoot, c => c.SetLayoutHorizontal());
			Perform(layoutRoot, c => c.SetLayoutVertical());
		}
		static void Perform(RectTransform rect, Action<ILayoutController> action)
		{
			if (rect == null) return;
			List<ILayoutController> cs = Controllers(rect);
			if (cs.Count == 0) return;
			foreach (ILayoutController c in cs) if (c is ILayoutSelfController) action(c);
			foreach (ILayoutController c in cs) if (!(c is ILayoutSelfController)) action(c);
			for (int i = 0; i < rect.childCount; i++) Perform(rect.GetChild(i) as RectTransform, action);
		}
		static List<ILayoutController> Controllers(RectTransform rect)
		{
			List<ILayoutController> list = new List<ILayoutController>();
			foreach (Component c in rect.GetComponents<Component>())
			{
				Behaviour b = c as Behaviour;
				if (c is ILayoutController && (b == null || b.isActiveAndEnabled))
					list.Add((ILayoutController)c);
			}
			return list;
		}
	}
}
