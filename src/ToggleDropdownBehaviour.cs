/*
 * Drives Animator triggers for a Toggle that opens a dropdown when clicked while it is already on.
 * HandleValueChange records when isOn last changed. HandleClick ignores a click that arrives
 * within one frame's deltaTime of that change, and otherwise alternates between OpenDropDown and
 * Pressed. Turning the toggle off fires Unselect and marks the dropdown closed. A pointer up or
 * exit after a press fires a trigger only while the toggle is off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class ToggleDropdownBehaviour : MonoBehaviour {

    private Toggle myToggle;

    private bool previousValue;

    private bool dropDownExtended;
    private bool pointerIsDown;

    private DateTime lastValueChangeTime;

    void Awake()
    {
        myToggle = GetComponent<Toggle>();
    }

    public void HandleValueChange(bool newVal)
    {
        // Compares against the stored value rather than newVal, so the timestamp updates only when
        // isOn actually changed.
        if (myToggle.isOn != previousValue)
        {
            lastValueChangeTime = DateTime.Now;
            previousValue = myToggle.isOn;
        }

        if (!myToggle.isOn)
        {
            GetComponent<Animator>().SetTrigger("Unselect");
            if (dropDownExtended)
            {
                dropDownExtended = false;
            }
        }
    }

    public void HandleClick(BaseEventData bED)
    {
        if (myToggle.isOn)
        {
            // Compares wall-clock seconds since the last change with the last frame's duration,
            // about 0.016 s at 60 frames per second.
            if ((DateTime.Now - lastValueChangeTime).TotalSeconds > Time.deltaTime)
            {
                if (!dropDownExtended)
                {
                    GetComponent<Animator>().SetTrigger("OpenDropDown");
                }
                else
                {
                    GetComponent<Animator>().SetTrigger("Pressed");
                }

                dropDownExtended = !dropDownExtended;
            }
        }
    }

    public void PointerExit(BaseEventData bED)
    {
        if (pointerIsDown)
        {
            pointerIsDown = false;
            if (!myToggle.isOn)
            {
                GetComponent<Animator>().SetTrigger("PointerExit");
            }
        }
    }

    public void PointerDown(BaseEventData bED)
    {
        pointerIsDown = true;
    }

    public void PointerUp(BaseEventData bED)
    {
        if (pointerIsDown)
        {
            pointerIsDown = false;
            if (!myToggle.isOn)
            {
                GetComponent<Animator>().SetTrigger("PointerUp");
            }
        }
    }
}
