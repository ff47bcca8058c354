/*
 * Holds a theme's assets, all set in the inspector: sprites for wheels, beams, objectives, the
 * anchor, rating stars and UI buttons, along with a background texture, prefabs for props and
 * start and end zones, and tint and selection colours. It also holds click and hinge sounds, game
 * and menu music, a font and a notification object. It has no behaviour of its own.
 */
using UnityEngine;

public class ThemeContainer : MonoBehaviour 
{
	public Sprite[] wheelSprites;
	public Sprite[] wheelNoRotationSprites;
	public Sprite[] waterBeamSprites;
	public Sprite solidBeamSprite;

	public Texture2D backgroundTexture;
	public GameObject propPrefab;

	public GameObject startZonePrefab;
	public GameObject endZonePrefab;

	public Sprite objectiveWheelSprite;
	public Sprite objectiveRectangleSprite;

	public Sprite anchorSprite;

	public Color hintTint;

	public AudioClip clickSound;
	public AudioClip hingeConnectSound;
	
	public AudioClip gameMusic;
	public AudioClip menuMusic;

	
	public Sprite ratingStartEmpty;
	public Sprite ratingStartFull;

	public Sprite waterBeamUISprite;
	public Sprite solidBeamUISprite;
	public Sprite moveUISprite;
	public Sprite deleteUISprite;
	public Color selectedUIColor;
	public Color unselectedUIColor;
	public Sprite playUISprite;
	public Sprite stopUIsprite;

	public Font font;

	public GameObject notificationWaitingCustomization;
}
