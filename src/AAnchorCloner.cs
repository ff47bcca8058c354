/*
 * Copies the horizontal or the vertical anchor pair of remoteRefference onto this RectTransform,
 * keeping the other axis as it was, whenever the shared constraint pass applies it.
 */
using UnityEngine;

public class AAnchorCloner : CustomUIConstraint 
{
	public RectTransform remoteRefference;
	public CustomUIConstraint.Direction direction;

	public override void ApplyCustomConstraint ()
	{
		if(direction == Direction.Horizontal)
		{
			rTrans.anchorMin = new Vector2(remoteRefference.anchorMin.x, rTrans.anchorMin.y);
			rTrans.anchorMax = new Vector2(remoteRefference.anchorMax.x, rTrans.anchorMax.y);
		}
		else if(direction == Direction.Vertical)
		{
			rTrans.anchorMin = new Vector2(rTrans.anchorMin.x, remoteRefference.anchorMin.y);
			rTrans.anchorMax = new Vector2(rTrans.anchorMax.x, remoteRefference.anchorMax.y);
		}
	}
}
