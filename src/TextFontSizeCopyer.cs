/*
 * Copies the best-fit font size of a reference Text onto this Text once this text's canvas is
 * enabled and the frame has ended.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TextFontSizeCopyer : MonoBehaviour {
	public Text refferenceText;
	private Text myText;
	
	void Awake() {
		myText = GetComponent<Text>();
	}
	
	IEnumerator Start () {
		if (refferenceText.cachedTextGenerator == null)
		{
			Debug.Log("TextFontSizeCopyer.Start foudn that refferenceText.cachedTextGenerator is null");
		}

		while (! myText.canvas.enabled) {
			yield return 0;
		}

		// Waiting for the frame to end gives the reference text time to be generated before its
		// best-fit size is read.
		yield return new WaitForEndOfFrame();
		myText.fontSize = refferenceText.cachedTextGenerator.fontSizeUsedForBestFit;
	}
}
