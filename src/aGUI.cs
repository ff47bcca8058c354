/*
 * Static helpers for a world-space GUI seen through an orthographic camera. They move objects so a
 * chosen edge or the centre of their combined renderer bounds lands on a viewport point. They also
 * measure hierarchy bounds and draw immediate-mode buttons and text fields over world bounds.
 * Alignment converts the screen-space gap into world units using the camera's orthographic size,
 * aspect and screen size. The bounds-based controls build a GUI rect with y flipped and, as
 * immediate-mode GUI, belong inside OnGUI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class aGUI {
	public enum HAlign { None, Left, Center, Right };
	public enum VAlign { None, Top, Center, Bottom };
	
	/// <summary>
	/// Counts timed lerp alignments in progress; non-parallel lerps wait until it reaches zero.
	/// </summary>
	public static int LearpAlignVisualGUIObject_count = 0;
	public static AudioClip clickClip;
		
	public static void AlignVisualObjectToCamera(GameObject gO, Camera cam, aGUI.HAlign hAlign, aGUI.VAlign vAlign, Vector2 viewPortPoint) {
		Vector3 screenDesto = cam.ViewportToScreenPoint(viewPortPoint);
		
		bool objectHasRenderers = false;
		Bounds objBounds = GetHierachyBounds(gO, ref objectHasRenderers);
		if(! objectHasRenderers) {
			//we don't wanna fuck around with yhe object, it has no renderers
			return;
		}

		Vector3 delta = Vector3.zero;
		
		// World units per screen pixel: orthographic size 5 and aspect 16/9 on a 1920-wide screen
		// give 5*1.778*2/1920 ≈ 0.00926.
		float widthRatio = (cam.orthographicSize * cam.aspect * 2)/ Screen.width;
		float heightRatio =(cam.orthographicSize * 2) / Screen.height;
		
		// Starts from the bounds centre. Left/Right and Bottom/Top replace one axis with an edge,
		// while None or Center keep the centre.
		Vector3 worlPoint = objBounds.center;
		switch(hAlign) {
			case HAlign.Left : 
				worlPoint.x = objBounds.min.x;
				break;
				
			case HAlign.Right: 
				worlPoint.x = objBounds.max.x;
				break;
		}
		
		switch(vAlign) {
			case VAlign.Bottom : 
				worlPoint.y = objBounds.min.y;
				break;
				
			case VAlign.Top: 
				worlPoint.y = objBounds.max.y;
				break;
		}
		
		Vector3 trueScreenPoint =cam.WorldToScreenPoint(worlPoint);
		
		// An axis set to None is not moved at all.
		delta.x = hAlign == HAlign.None ? 0 : widthRatio *  (screenDesto.x - trueScreenPoint.x) ;
		delta.y = vAlign == VAlign.None ? 0 : heightRatio * (screenDesto.y -  trueScreenPoint.y) ;

		gO.transform.position +=  delta;
	}
	
	
	/// <summary>
	/// Measures the gap from gO but moves every object in objectHolders by it. The move runs over
	/// duration seconds, or in one step when duration is zero or less.
	/// </summary>
	public static IEnumerator LerpAlignVisualGUIObject(GameObject gO, List<GameObject> objectHolders, Camera cam, aGUI.HAlign hAlign, aGUI.VAlign vAlign, Vector2 viewPortPoint, float duration, bool paralel = true) {
		Vector3 screenDesto = cam.ViewportToScreenPoint(viewPortPoint);
		
		bool objectHasRenderers = false;
		Vector3 delta = Vector3.zero;
		
		float widthRatio = (cam.orthographicSize * cam.aspect * 2)/ Screen.width;
		float heightRatio =(cam.orthographicSize * 2) / Screen.height;
		
		// Bounds are measured after this wait, so they reflect positions left by earlier lerps.
		if(duration > 0 && ! paralel) {
			while(LearpAlignVisualGUIObject_count > 0){
				yield return 0;
				//wait for each other to complete their lerp aligments
			}
		}
		
		Bounds objBounds = GetHierachyBounds(gO, ref objectHasRenderers);
		if(! objectHasRenderers) {
			//we don't wanna fuck around with yhe object, it has no renderers
			yield break;
		}

		Vector3 worlPoint = objBounds.center;
		
		switch(hAlign) {
			case HAlign.Left : 
				worlPoint.x = objBounds.min.x;
				break;
				
			case HAlign.Right: 
				worlPoint.x = objBounds.max.x;
				break;
		}
		
		switch(vAlign) {
			case VAlign.Bottom : 
				worlPoint.y = objBounds.min.y;
				break;
				
			case VAlign.Top: 
				worlPoint.y = objBounds.max.y;
				break;
		}
		
		Vector3 screenPoint = cam.WorldToScreenPoint(worlPoint);
		
		//just interpolate between screen desto and screen origin ... 
		
		delta.x = hAlign == HAlign.None ? 0 : widthRatio *  (screenDesto.x  - screenPoint.x) ;
		delta.y = vAlign == VAlign.None ? 0 : heightRatio * (screenDesto.y -  screenPoint.y) ;
		
		if(duration > 0) {
			Vector3[] startPos = new Vector3[objectHolders.Count];
			Vector3[] endPos = new Vector3[objectHolders.Count];
			float progress = 0;
		
			LearpAlignVisualGUIObject_count++;
			
			
			for(int i = 0; i < objectHolders.Count; i++) {
				startPos[i] = objectHolders[i].transform.position;
				endPos[i] = startPos[i] + delta;
			}
			
			// progress/duration can exceed 1 on the last frame, but Vector3.Lerp clamps it, so
			// each holder ends exactly at its end position.
			while(progress < duration) {
				progress += Time.deltaTime;
			
				for(int i = 0; i < objectHolders.Count; i++) {
				
					objectHolders[i].transform.position = Vector3.Lerp(startPos[i], endPos[i], progress/duration);
				}
				yield return 0;
			}
			
			LearpAlignVisualGUIObject_count--;
		}
		else {
			for(int i = 0; i < objectHolders.Count; i++) {
				objectHolders[i].transform.position +=   delta;
			}
		}
		
	}
	
	/// <summary>
	/// Seeds hasAny from the root renderer, but the overload overwrites it, so only the recursive
	/// result counts.
	/// </summary>
	public static Bounds GetHierachyBounds(GameObject obj) {
		bool hasAny = obj.renderer != null;
		
		return GetHierachyBounds(obj, ref hasAny);
	}

	/// <summary>
	/// Recursively merges renderer bounds across the active hierarchy, reporting through hasAny
	/// whether any renderer was found. An inactive object returns empty bounds and false, which
	/// also drops its children.
	/// </summary>
	public static Bounds GetHierachyBounds(GameObject obj, ref bool hasAny) {
		Bounds bounds = new Bounds();
		
		if(! obj.activeInHierarchy) {
			hasAny = false;
			return bounds;
		}
			
		bool hasBounds = obj.renderer != null;
		bool childHasBounds = false;
		
		if (hasBounds) {
			bounds = obj.renderer.bounds;
		}
		
		Bounds childBounds;
		for (int c = 0; c < obj.transform.childCount; c++) {
			childBounds = GetHierachyBounds(obj.transform.GetChild(c).gameObject, ref childHasBounds);
			if(childHasBounds)
			{
				// The first child with bounds replaces the empty default bounds so that the world
				// origin is not pulled into the result.
				if (hasBounds) {
					bounds.Encapsulate(childBounds.min);
					bounds.Encapsulate(childBounds.max);
				} else {
					hasBounds = true;
					bounds = childBounds;
				}
			}
		}
		
		hasAny = hasBounds;
		return bounds;
	}
	
	/// <summary>
	/// A click button over the screen area of world bounds. When sound is enabled, it plays the
	/// click clip at the main camera's position with z set to 0.
	/// </summary>
	public static bool BoundsBasedButton(Camera myCamera, Bounds bounds) {
		bool value;
		
		Vector2 screenMin = myCamera.WorldToScreenPoint(bounds.min);
		Vector2 screenMax = myCamera.WorldToScreenPoint(bounds.max);
		
		float width = screenMax.x - screenMin.x;
		float height = screenMax.y - screenMin.y;
		
		// GUI y runs from the top, so the top edge is Screen.height minus the screen max y; height
		// 1080 with max y 900 gives 180.
		Rect tmpRect = new Rect(screenMin.x, Screen.height - screenMax.y, width, height);
		
		value = GoodButton(tmpRect, string.Empty);
		if(value && SceneManager.Instance != null &&  SceneManager.Settings.SoundEnabled && clickClip != null) {
			Vector3 playPosition = Camera.main.transform.position;
			playPosition.z = 0;
			AudioSource.PlayClipAtPoint(clickClip, playPosition);
		}
		return value;
	}
	
	public static string BoundsBasedTextField(string oldString, Camera myCamera, Bounds bounds) {
		Vector2 screenMin = myCamera.WorldToScreenPoint(bounds.min);
		Vector2 screenMax = myCamera.WorldToScreenPoint(bounds.max);
		
		float width = screenMax.x - screenMin.x;
		float height = screenMax.y - screenMin.y;
		
		Rect tmpRect = new Rect(screenMin.x, Screen.height - screenMax.y, width, height);
		
		string ret;
		
		// Skin colours are saved and restored around the field so only this text field gets an
		// invisible cursor and selection.
		Color oldCursorColor = GUI.skin.settings.cursorColor;
		Color oldSelectionColor = GUI.skin.settings.selectionColor;
		
		GUIStyle invisibleTextStyle = new GUIStyle();
		Color invizibleColor = new Color(0,0,0,0);
		//change label color
		invisibleTextStyle.normal.textColor = invizibleColor;
		//change cursor color
		GUI.skin.settings.cursorColor = invizibleColor;
		//change selection color
		GUI.skin.settings.selectionColor = invizibleColor;
		
		ret = GUI.TextField(tmpRect, oldString, invisibleTextStyle);
		
		GUI.skin.settings.cursorColor = oldCursorColor;
		GUI.skin.settings.selectionColor = oldSelectionColor;
		
		return ret;
	}
	
	/// <summary>
	/// Returns true only on the mouse-up that ends a press begun inside the rect, and only if the
	/// pointer is still inside on release.
	/// </summary>
	public static bool GoodButton(Rect bounds, string caption) {
		GUIStyle style = GUI.skin.FindStyle("button");
	    int controlID = GUIUtility.GetControlID(bounds.GetHashCode(), FocusType.Passive);
	 	
	    bool hover = bounds.Contains(Event.current.mousePosition);
	    bool active = GUIUtility.hotControl == controlID;
	    // While another control holds the mouse, this one shows no hover and cannot take a press.
	    if(GUIUtility.hotControl != 0 && ! active) {
	      	hover = false;
		}
	        
	    if (Event.current.type == EventType.Repaint) {
		    style.Draw(bounds, new GUIContent(caption), hover, active, false, false);
	    }
	         
	    switch (Event.current.GetTypeForControl(controlID)) {
	    	case EventType.MouseDown:
				if(hover) {
					GUIUtility.hotControl = controlID;
				}
				
			  	break;
		
			case EventType.MouseUp:
			  	if (active) {
					GUIUtility.hotControl = 0;
					return hover;
			  	}
			  	break;
	    }
	    return false;
  	}
	
}
