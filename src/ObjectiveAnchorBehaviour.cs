/*
 * Keeps a marker sprite at a fixed share of its parent sprite's width and cancels the parent's
 * non-uniform scaling, both in the editor and in play.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ObjectiveAnchorBehaviour : MonoBehaviour
{

    public float toParentRatio = 0.20f;
    public float baseLocalScale;


    private float aspect;
    private Vector3 newScale;
    SpriteRenderer myRenderer;
    SpriteRenderer parentRenderer;



    void Awake()
    { 
        myRenderer  = GetComponent<SpriteRenderer>();
        parentRenderer = transform.parent.GetComponent<SpriteRenderer>();
        
        // With a ratio of 0.2, a child 1 unit wide and a parent 4 wide, the scale is 0.2 / 0.25 =
        // 0.8.
        baseLocalScale = toParentRatio / 
                    (myRenderer.sprite.bounds.size.x / parentRenderer.sprite.bounds.size.x);
    }

    void Update()
    { 
        // When the parent's x scale is zero or negative, the previous local scale is kept.
        if(transform.parent.lossyScale.x > 0)
        {
            aspect = transform.parent.lossyScale.x / transform.parent.lossyScale.y;
            newScale = baseLocalScale * Vector2.one;
            // A parent scaled 2×1 gives an aspect of 2 and a local scale of (0.4, 0.8), so both
            // world sizes come to 0.8.
            if (aspect > 1.0f)
            {
                newScale.x = newScale.y / aspect;
            }
            else
            {
                newScale.y = newScale.x * aspect;
            }
            transform.localScale = newScale;

        }
    }
}
