/*
 * Base for constraints that adjust a RectTransform, plus a static pass that applies every
 * constraint in the scene parent-first. ApplyAllCustomConstraints optionally clears the
 * constrainedApplied flags, sorts the constraints, then keeps sweeping the list. It applies each
 * constraint once no ancestor still holds an enabled constraint whose flag is unset, and
 * ApplyConstraint sets that flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(RectTransform))]
public abstract class CustomUIConstraint : MonoBehaviour 
{
	public enum Direction
	{
		Horizontal,
		Vertical
	}

	[HideInInspector]
	public bool constrainedApplied = false;

	[HideInInspector]
	RectTransform m_rTrans;

	public RectTransform rTrans
	{
		get
		{
			if(m_rTrans == null)
			{
				m_rTrans = (RectTransform)transform;
			}
			return m_rTrans;
		}
	}

	/// <summary>
	/// Every concrete subclass found in the scene needs an entry here, since the sort indexes this
	/// dictionary directly.
	/// </summary>
	public static Dictionary<Type, int> contraintPriorities = new Dictionary<Type, int>()
	{
		{typeof(RectAutoScaler), 10},
		{typeof(AAnchorCloner), 9}
	};

	#region Ancestor Scaling Check
	Transform ancestor;
	List<CustomUIConstraint> ancestorConstraints;
	public bool AncestorsScaled
	{
		get
		{
			ancestor = transform.parent;
			
			while(ancestor != null)
			{
				ancestorConstraints = new List<CustomUIConstraint>(ancestor.GetComponents<CustomUIConstraint>());
				if(ancestorConstraints.Count > 0)
				{

					int index = ancestorConstraints.FindIndex(x=>x.enabled && !x.constrainedApplied);

					if(index >= 0)
					{
						return false;
					}
				}

				ancestor = ancestor.parent;
			}

			return true;
		}
	}
	#endregion

	public void ApplyConstraint()
	{
		ApplyCustomConstraint();
		constrainedApplied = true;
	}

	public abstract void ApplyCustomConstraint();

	public static void ApplyAllCustomConstraints(bool resetFlags = true)
	{
		List<CustomUIConstraint> remainingConstraints = new List<CustomUIConstraint>(FindObjectsOfType<CustomUIConstraint>());

		if(resetFlags)
		{
			foreach(var UIconstraint in remainingConstraints)
			{
				UIconstraint.constrainedApplied = false;
			}
		}

		// On one GameObject the hash terms cancel, so RectAutoScaler (10) sorts ahead of
		// AAnchorCloner (9); the backward loop below then applies the anchor cloner first.
		remainingConstraints.Sort
		(
			(x,y)=> 
			{
				return
				y.gameObject.GetHashCode() + contraintPriorities[y.GetType()] 
				- x.gameObject.GetHashCode() - contraintPriorities[x.GetType()];
			}
		);

		while(remainingConstraints.Count > 0)
		{
			for (int i = remainingConstraints.Count - 1; i >= 0 ; i--) 
			{
				if(remainingConstraints[i].AncestorsScaled)
				{                
					if(remainingConstraints[i].enabled)
					{
						remainingConstraints[i].ApplyConstraint();
					}
					// Disabled constraints are dropped unapplied; AncestorsScaled ignores them, so
					// they never block descendants.
					remainingConstraints.RemoveAt(i);
                
				}
			}
		}
	}
}
