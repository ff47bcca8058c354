/*
 * Moves a panel between a shown and a hidden placement by starting aGUI.LerpAlignVisualGUIObject
 * with either the active or the hidden alignment and anchor. Activate and DeActivate pass .7f and
 * let the caller choose parallel; the Instant variants pass 0f and always pass parallel as true.
 */
using UnityEngine;
using System.Collections.Generic;

public class aGUIPannel : MonoBehaviour 
{
	public bool pannelActive;

	public List<GameObject> interactiveAreas;

	public Camera GUICam;

	public List<GameObject> pannelHolders;

	public aGUI.HAlign onActiveHAlign;
	public aGUI.VAlign onActiveVAlign;
	/// <summary>
	/// Anchor passed along with the active alignment; hiddenAnchor plays the same role for the
	/// hidden placement.
	/// </summary>
	public Vector2 viewPortAnchor;

	public aGUI.HAlign onHiddenHAlign;
	public aGUI.VAlign onHiddenVAlign;
	public Vector2 hiddenAnchor;

	public void Activate(bool parallel = true)
	{
		StartCoroutine(aGUI.LerpAlignVisualGUIObject(gameObject, pannelHolders, GUICam, 
		                                             onActiveHAlign, onActiveVAlign, viewPortAnchor, 
		                                             .7f, parallel));
		// The flag is set right after the coroutine starts, independent of how far the movement
		// has got.
		pannelActive = true;
	}

	public void InstantActivate()
	{
		StartCoroutine(aGUI.LerpAlignVisualGUIObject(gameObject, pannelHolders, GUICam,
		                                             onActiveHAlign, onActiveVAlign, viewPortAnchor,
		                                             0f, true));
		pannelActive = true;
	}

	public void DeActivate(bool parallel = true)
	{
		StartCoroutine(aGUI.LerpAlignVisualGUIObject(gameObject, pannelHolders, GUICam, 
		                                             onHiddenHAlign, onHiddenVAlign, hiddenAnchor, 
		                                             .7f, parallel));
		pannelActive = false;
	}

	public void InstantDeActivate()
	{
		StartCoroutine(aGUI.LerpAlignVisualGUIObject(gameObject, pannelHolders, GUICam,
		                                             onHiddenHAlign, onHiddenVAlign, hiddenAnchor,
		                                             0f, true));
		pannelActive = false;
	}

}
