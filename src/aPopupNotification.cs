/*
 * Shows a modal message window with an optional OK button, built entirely in code on first use as
 * a lazily created singleton. DisplayMessage fills in the text and handler and activates the
 * hidden root; the OK button calls CloseNotification, which hides it and then runs the handler.
 * When no button is shown, a coroutine waits timeoutInSeconds and replaces the message with a
 * timeout notice that has a button. An optional prefab from Init is shown in place of the button
 * while waiting.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class aPopupNotification : MonoBehaviour
{
	private static aPopupNotification m_instance;
	static aPopupNotification Instance
	{
		get
		{
			if(m_instance == null)
			{
				var notificationObject = new GameObject("PopupNotification");
				// The root, and the camera on it, sits a random 1000 to 2000 units up the Y axis.
				notificationObject.transform.position = Vector3.up * Random.Range(1000, 2000);
				m_instance = notificationObject.AddComponent<aPopupNotification>();
				m_instance.notificationCamera = notificationObject.AddComponent<Camera>();
				m_instance.notificationCamera.orthographic = true;
				// Clearing nothing and depth 50 make this camera draw on top of whatever cameras
				// with lower depth already rendered.
				m_instance.notificationCamera.clearFlags = CameraClearFlags.Nothing;
				m_instance.notificationCamera.depth = 50;

				//Setup Canvas
				var canvasObject = new GameObject("CanvasObject");
				canvasObject.transform.parent = notificationObject.transform;
				canvasObject.transform.localPosition = Vector3.forward *-1;
				m_instance.canvasComponent = canvasObject.AddComponent<Canvas>();
				canvasObject.AddComponent<GraphicRaycaster>();
				m_instance.canvasComponent.renderMode = RenderMode.ScreenSpaceCamera;
				m_instance.canvasComponent.worldCamera = m_instance.notificationCamera;

				var windowObject = new GameObject("window");
				windowObject.transform.parent = canvasObject.transform;
				m_instance.windowImageComponent = windowObject.AddComponent<Image>();

				m_instance.windowImageComponent.color = new Color32(239,239,239,255);

				RectTransform windowRect = (RectTransform)windowObject.transform;
				// Zero offsets with anchors at 0.2 to 0.8 make the window cover the middle 60% of
				// the canvas on each axis.
				windowRect.anchorMin = new Vector2(.2f, .2f);
				windowRect.anchorMax = new Vector2(.8f, .8f);
				windowRect.offsetMin = Vector3.zero;
				windowRect.offsetMax = Vector3.zero;

				var textObject = new GameObject("TextObject");
				textObject.transform.parent = windowObject.transform;
				m_instance.textComponent = textObject.AddComponent<Text>();              
				m_instance.textComponent.color = Color.black;
				m_instance.textComponent.resizeTextForBestFit = true;
				m_instance.textComponent.alignment = TextAnchor.MiddleCenter;

				RectTransform textRect = (RectTransform)textObject.transform;
				textRect.anchorMin = new Vector2(.2f, .5f);
				textRect.anchorMax = new Vector2(.8f, .9f);
				textRect.offsetMin = Vector3.zero;
				textRect.offsetMax = Vector3.zero;

				var buttonObject = new GameObject("ButtonObject");
				buttonObject.transform.parent = windowObject.transform;
				m_instance.buttonImageComponent = buttonObject.AddComponent<Image>();
				m_instance.buttonImageComponent.color = Color.white;

				Shadow buttonShadow = buttonObject.AddComponent<Shadow>();
				buttonShadow.effectDistance = new Vector2(5,-5);
				buttonShadow.effectColor = new Color32(0,0,0,26);

				((RectTransform)buttonObject.transform).SetGraphicsRect(.33f, .1f, .66f, .3f);
				m_instance.acknowledgeButtonComponent = buttonObject.AddComponent<Button>();
				m_instance.acknowledgeButtonComponent.onClick.AddListener(CloseNotification);

				var buttonTextObject = new GameObject("ButtonText");
				buttonTextObject.transform.parent = buttonObject.transform;
				m_instance.buttonTextComponent = buttonTextObject.AddComponent<Text>();
				m_instance.buttonTextComponent.text = "OK";
				m_instance.buttonTextComponent.color = Color.black;
				m_instance.buttonTextComponent.resizeTextForBestFit = true;
				((RectTransform)buttonTextObject.transform).SetGraphicsRect(0,0,1,1);
				m_instance.buttonTextComponent.alignment = TextAnchor.MiddleCenter;

				// Created inactive, so nothing shows until DisplayMessage activates it.
				notificationObject.SetActive(false);
			}
			return m_instance;
		}
	}

	private Text textComponent, buttonTextComponent;
	Button acknowledgeButtonComponent;

	Camera notificationCamera;
	Canvas canvasComponent;
	Image windowImageComponent, buttonImageComponent;

	private System.Action confirmationHandler;

	GameObject customWaitingContent;

	/// <summary>
	/// Reading this builds the singleton if it does not exist yet.
	/// </summary>
	public static bool Active{ get{ return Instance.gameObject.activeSelf;}}

	/// <summary>
	/// Call before the first message so both text components get the font; the optional prefab is
	/// parented to the window and its offsets zeroed so it fills its anchor box.
	/// </summary>
	public static void Init(Font reqFont, GameObject customWaitingPrefab = null)
	{
		Instance.textComponent.font = reqFont;
		Instance.buttonTextComponent.font = reqFont;

		if(customWaitingPrefab != null)
		{
			Instance.customWaitingContent = Instantiate(customWaitingPrefab) as GameObject;
			Instance.customWaitingContent.transform.parent = Instance.windowImageComponent.transform;

			((RectTransform)Instance.customWaitingContent.transform).offsetMin = Vector2.zero;
			((RectTransform)Instance.customWaitingContent.transform).offsetMax = Vector2.zero;
		}
	}

	public static void DisplayMessage(string message, bool showAcknowledgeButton = true, System.Action okHandler = null)
	{
		Instance.textComponent.text = message;
		Instance.acknowledgeButtonComponent.gameObject.SetActive(showAcknowledgeButton);
		Instance.confirmationHandler = okHandler;
		if(Instance.customWaitingContent != null)
		{
			Instance.customWaitingContent.SetActive(!showAcknowledgeButton);
		}

		Instance.gameObject.SetActive(true);

		// A pending timeout from an earlier waiting message is stopped and the flag cleared so a
		// new one can start; stopping by name matches the string-started coroutine.
		if(waitingForTimeout)
		{
			Instance.StopCoroutine("WaitForTimeout");
			waitingForTimeout = false;
		}
		if(!showAcknowledgeButton)
		{
			Instance.StartCoroutine("WaitForTimeout");
		}
	}

	public static void CloseNotification()
	{
		// Hiding comes first, so a handler that calls DisplayMessage again reopens the window.
		// Deactivating also stops a running WaitForTimeout, leaving waitingForTimeout true until
		// the next DisplayMessage clears it.
		Instance.gameObject.SetActive(false);
		if(Instance.confirmationHandler != null)
		{
			Instance.confirmationHandler();
		}
	}


	private float timeoutInSeconds = 30;
	private static bool waitingForTimeout;

	IEnumerator WaitForTimeout()
	{
		if(waitingForTimeout)yield break;

		waitingForTimeout = true;
		yield return new WaitForSeconds(timeoutInSeconds);

		// The flag is cleared before calling DisplayMessage, and the timeout message keeps the
		// default button, so it starts no further timeout.
		waitingForTimeout = false;
		DisplayMessage(defaultTimeoutMessage);
	}

	static string defaultTimeoutMessage = "Timed-out Waiting for action to complete.";
}
