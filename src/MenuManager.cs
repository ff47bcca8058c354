/*
 * Holds menu panel, camera and fade references for other code; it has no behaviour of its own.
 */
using UnityEngine;

public class MenuManager : MonoBehaviour
{
	[HideInInspector]
	public Camera menuCam;

    public aGUIPannel mainMenu_Left;
    public aGUIPannel mainMenu_Right;
	public aGUIPannel mainMenu;

	public aGUIPannel communityButton;
	public aGUIPannel levelsToComunityButton;

	public LevelGUIManager lvlGUIManager;

	public SpriteRenderer fadeFrom;
}
