/*
 * Shows and hides an aGUIPannel while fading a background sprite between transparent and the alpha
 * it had at Awake. The panel starts hidden. SlideIn and SlideOut stop any running fade before
 * starting the opposite one, so at most one fade runs. Without a background renderer, they only
 * switch the panel.
 */
using UnityEngine;
using System.Collections;

//Activate and DeActivate GameObject and fade in/out some graphics
[RequireComponent (typeof(aGUIPannel))]
public class aGUIInGameSlideMenu : MonoBehaviour {
	
	[HideInInspector]
	public aGUIPannel pannel;
	
	public SpriteRenderer backgroundRenederer;
	public float transitionTime = 0.7f;
	private float backgroundAlpha;
	
	void Awake() {
		pannel = GetComponent<aGUIPannel>();
		pannel.InstantDeActivate();
		// Captured once, this alpha is the fully shown target for every fade.
		if(backgroundRenederer != null) backgroundAlpha = backgroundRenederer.color.a;

	}
	
	public void SlideIn() {
		if(backgroundRenederer != null) {
			StopAllCoroutines();
			StartCoroutine(FadeOutGame());
		}
		
		pannel.Activate(true);
	}
	
	public void SlideOut() {
		if(backgroundRenederer != null) {
			StopAllCoroutines();
			StartCoroutine(FadeInGame());
		}
		
		pannel.DeActivate(true);
	}
	
	//so FADE an alpha value from background sprite render ... 
	public IEnumerator FadeOutGame () {
		float destApha = backgroundAlpha;
		Color coolor = backgroundRenederer.color;
		
		float elapsed = 0;
		
		// The renderer is enabled before the fade so the rising alpha is visible. FadeInGame
		// disables it at the end.
		backgroundRenederer.enabled = true;
		while (elapsed < transitionTime) {
			// The fade starts from zero rather than the current alpha, so interrupting the other
			// fade makes the alpha jump.
			coolor.a = Mathf.Lerp(0,destApha, elapsed /transitionTime);
			backgroundRenederer.color = coolor;
			elapsed +=Time.deltaTime;
			yield return 0;
		}
		
		coolor.a = destApha;
		
		backgroundRenederer.color = coolor;
		
		yield break;
	}

	public IEnumerator FadeInGame () {
		float origApha = backgroundAlpha;
		Color coolor = backgroundRenederer.color;
		
		float elapsed = 0;
		
		while (elapsed < transitionTime) {
			coolor.a = Mathf.Lerp(origApha,0, elapsed /transitionTime);
			backgroundRenederer.color = coolor;
			elapsed +=Time.deltaTime;
			yield return 0;
		}
		
		coolor.a = origApha;
		
		// Alpha is restored after disabling so the next fade-in still reads the captured target
		// colour.
		backgroundRenederer.enabled = false;	
		backgroundRenederer.color = coolor;
		
		yield break;
	}
}
