/*
 * Sets one side of the rect from the other: with Horizontal the width becomes the height times
 * ratioToOtherDirection, otherwise the height becomes the width times the ratio. RuntimeRescale
 * waits frame by frame until AncestorsScaled holds before applying.
 */
using UnityEngine;
using System.Collections;

public class RectAutoScaler : CustomUIConstraint 
{
	public Direction direction;

	float deltaWidth, deltaHeight, width, height;

	Vector2 oldPos;

	float baseWidth;
	float baseHeight;

	public float ratioToOtherDirection = 1;


	void Awake()
	{
		constrainedApplied = false;
	}

	void Start()
	{
	}

	IEnumerator RuntimeRescale()
	{
		while(!AncestorsScaled)
		{
			yield return 0;
		}
		ApplyConstraint();
	}

	public override void ApplyCustomConstraint ()
	{
		if(direction == CustomUIConstraint.Direction.Horizontal)
		{
			height = transform.GetComponent<RectTransform>().rect.size.y;
			width = height * ratioToOtherDirection;
			baseWidth = (rTrans.anchorMax.x - rTrans.anchorMin.x) * (rTrans.parent as RectTransform).rect.size.x;
			// sizeDelta is added to the anchor span: parent width 800 with anchors 0.25 to 0.75
			// gives baseWidth 400; height 100 with ratio 2 wants 200, so sizeDelta.x becomes -200.
			deltaWidth = width - baseWidth;
			deltaHeight = transform.GetComponent<RectTransform>().sizeDelta.y;
		}
		else
		{
			width = transform.GetComponent<RectTransform>().rect.size.x;
			height = width * ratioToOtherDirection;
			baseHeight = (rTrans.anchorMax.y - rTrans.anchorMin.y) * (rTrans.parent as RectTransform).rect.size.y;
			deltaHeight = height - baseHeight;
			deltaWidth = transform.GetComponent<RectTransform>().sizeDelta.x;
		}
		transform.GetComponent<RectTransform>().sizeDelta = new Vector2(deltaWidth, deltaHeight);
	}
}
