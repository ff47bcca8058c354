/*
 * Drives an Animator from pointer events and a Toggle's value, firing named triggers for press,
 * release, leaving while pressed, select, unselect and reselect. Pointer down is ignored while
 * isSelected is set, so a selected button gets no press or release triggers. ToggleValueChanged
 * compares the toggle with the cached isSelected to choose between Select/Unselect and ReSelect.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

//Button Interface for animator driven Three State Button 
[RequireComponent (typeof(Animator))]
public class ThreeStateButtonAnimatorInterface : UIBehaviour, IPointerUpHandler, IPointerDownHandler, IPointerExitHandler {
	
	[SerializeField]
	private bool pointerIsDown;
	
	[SerializeField]
	private Animator myAnimator;
	private bool isSelected;
	
	private Toggle toggle;
	
	/// <summary>
	/// Also silences animator warnings in the editor whenever serialized values change.
	/// </summary>
	void OnValidate()
	{
		if(myAnimator != null) myAnimator.logWarnings = false;
	}

	void Reset()
	{
		myAnimator = GetComponent<Animator>();
	}
	
	void Awake ()
	{
		//otherwise we get the missing animator warning - isNameHashInLayer hell ...etc. 
		if(myAnimator != null)
		{
			myAnimator.logWarnings = false;
		}
		
		// The Toggle is looked up on this same object.
		toggle = GetComponent<Toggle>();
	}
	
	void Start () {
	}

	#region IPointerExitHandler implementation		
	public virtual void OnPointerExit (PointerEventData eventData)
	{
		if(pointerIsDown) {
			pointerIsDown = false;
			
			myAnimator.SetTrigger("PointerExit");
		}
	}
	#endregion

	#region IPointerDownHandler implementation
	public virtual void OnPointerDown (PointerEventData eventData)
	{
		if(	! isSelected) {
			pointerIsDown = true;
		
			myAnimator.SetTrigger("PointerDown");
		}
	}
	#endregion
	
	#region IPointerUpHandler implementation
	public virtual void OnPointerUp (PointerEventData eventData)
	{
		if(pointerIsDown){
			pointerIsDown = false;
			myAnimator.SetTrigger("PointerUp");
		}
	}
	#endregion
	
	public void ToggleValueChanged(){
		if(toggle.isOn != isSelected) {
			if(toggle.isOn) {
				myAnimator.SetTrigger("Select");
			}
			else {
				myAnimator.SetTrigger("Unselect");
			}
			
			isSelected = toggle.isOn;
		}
		else {
			if(toggle.isOn) {
				myAnimator.SetTrigger("ReSelect");
			}
		}
		
	}
}
