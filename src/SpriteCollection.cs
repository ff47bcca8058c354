/*
 * Holds an inspector-assigned list of sprites on an object that also requires a SpriteRenderer.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof(SpriteRenderer))]
public class SpriteCollection : MonoBehaviour {

	public List<Sprite> spriteList;
	
}
