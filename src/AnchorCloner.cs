/*
 * Makes this RectTransform's anchors follow a referenced RectTransform on one or both axes, as a
 * layout self-controller that also runs in the editor. Unity's layout rebuild calls
 * SetLayoutHorizontal, which does all the copying for both axes, and Awake calls it once directly.
 * The driven-property tracker marks the copied anchor components as controlled by this component,
 * and OnDisable releases them.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[ExecuteInEditMode]
public class AnchorCloner : UIBehaviour, ILayoutSelfController
{
	public enum Direction
	{
		Horizontal,
		Vertical,
		Both,
	}

	public Direction direction;
	DrivenRectTransformTracker drivenPropTracker;

	[NonSerialized]
	private RectTransform m_Rect;
	private RectTransform rectTransform
	{
		get
		{
			if (m_Rect == null)
				m_Rect = GetComponent<RectTransform>();
			return m_Rect;
		}
	}

	[HideInInspector] [SerializeField] private RectTransform remoteRefference;
	public RectTransform RemoteRefference
	{
		get { return remoteRefference; }
		set
		{
			// Only a real change marks the layout dirty, so assigning the same reference again
			// queues no rebuild.
			if (remoteRefference != value)
			{
				remoteRefference = value;
				SetDirty();
			}
		}
	}

	void Awake()
	{
		SetLayoutHorizontal();
	}

	public virtual void SetLayoutHorizontal()
	{
		if (remoteRefference!= null && direction != Direction.Vertical)
		{
			drivenPropTracker.Clear();
			rectTransform.anchorMin = new Vector2( remoteRefference.anchorMin.x, rectTransform.anchorMin.y);
			rectTransform.anchorMax = new Vector2( remoteRefference.anchorMax.x ,rectTransform.anchorMax.y);
			drivenPropTracker.Add(this, rectTransform, DrivenTransformProperties.AnchorMinX);
			drivenPropTracker.Add(this, rectTransform, DrivenTransformProperties.AnchorMaxX);
		}
		// With Both, this block runs after the horizontal one, so all four anchor components end
		// up copied.
		if (remoteRefference != null &&  direction != Direction.Horizontal)
		{
			rectTransform.anchorMin = new Vector2(rectTransform.anchorMin.x, remoteRefference.anchorMin.y);
			rectTransform.anchorMax = new Vector2(rectTransform.anchorMax.x, remoteRefference.anchorMax.y);
			drivenPropTracker.Add(this, rectTransform, DrivenTransformProperties.AnchorMinY);
			drivenPropTracker.Add(this, rectTransform, DrivenTransformProperties.AnchorMaxY);
		}
	}

	public virtual void SetLayoutVertical()
	{
	}

	protected void SetDirty()
	{
		if (!IsActive())
			return;

		LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
	}

	protected override void OnEnable()
	{
		SetDirty();
	}

	protected override void OnDisable()
	{
		drivenPropTracker.Clear();
	}
}
