using UnityEngine;

// Averages the frame rate over windows of sampleSeconds of game time and raises
// AferageFrameRateTooLow after each window whose average is under minimumFrameRate.
public class FrameCounter : MonoBehaviour {
	public static System.Action AferageFrameRateTooLow;

	public float sampleSeconds = 5f;
	public float minimumFrameRate = 20f;

	private int frames;
	private float elapsed;

	void Update() {
		frames++;
		elapsed += Time.deltaTime;
		if(elapsed >= sampleSeconds) {
			float average = frames / elapsed;
			frames = 0;
			elapsed = 0;
			if(average < minimumFrameRate && AferageFrameRateTooLow != null)
				AferageFrameRateTooLow();
		}
	}
}
