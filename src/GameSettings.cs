using UnityEngine;

// The player's recording, sound and music settings, kept in PlayerPrefs (all on at first). Each
// change is stored and then announced through its event; music off mutes SceneManager's
// AudioSource, which plays the music.
public class GameSettings {
	public static System.Action onRecordingEnabledChange;
	public static System.Action onSoundEnabledChange;
	public static System.Action onMusicEnabledChange;

	const string RecordingKey = "RecordingEnabled";
	const string SoundKey = "SoundEnabled";
	const string MusicKey = "MusicEnabled";

	private bool recordingEnabled;
	private bool soundEnabled;
	private bool musicEnabled;

	public GameSettings() {
		recordingEnabled = PlayerPrefs.GetInt(RecordingKey, 1) != 0;
		soundEnabled = PlayerPrefs.GetInt(SoundKey, 1) != 0;
		musicEnabled = PlayerPrefs.GetInt(MusicKey, 1) != 0;
		ApplyMusic();
	}

	public bool RecordingEnabled {
		get { return recordingEnabled; }
		set { Store(ref recordingEnabled, value, RecordingKey, onRecordingEnabledChange); }
	}

	public bool SoundEnabled {
		get { return soundEnabled; }
		set { Store(ref soundEnabled, value, SoundKey, onSoundEnabledChange); }
	}

	public bool MusicEnabled {
		get { return musicEnabled; }
		set { Store(ref musicEnabled, value, MusicKey, onMusicEnabledChange, ApplyMusic); }
	}

	// Stores a changed setting, applies it, then announces it.
	static void Store(ref bool setting, bool value, string key, System.Action onChange, System.Action apply = null) {
		if(value != setting) {
			setting = value;
			PlayerPrefs.SetInt(key, value ? 1 : 0);
			if(apply != null) apply();
			if(onChange != null) onChange();
		}
	}

	void ApplyMusic() {
		if(SceneManager.Instance == null)
			return;
		AudioSource music = SceneManager.Instance.GetComponent<AudioSource>();
		if(music != null)
			music.mute = !musicEnabled;
	}
}
