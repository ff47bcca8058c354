/*
 * Component list button whose SelectMe call makes its componentID the editor's selected component.
 */
using UnityEngine;
using UnityEngine.UI;

public class SE_ComponentButtonBehaviour : MonoBehaviour {

    [HideInInspector]
    public int componentID;

    public Image image;
    public void SelectMe()
    {
        ShapeEditorManager.SelectedComponentID = componentID;
    }
}
