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
		set {
			if(value != recordingEnabled) {
				recordingEnabled = value;
				PlayerPrefs.SetInt(RecordingKey, value ? 1 : 0);
				if(onRecordingEnabledChange != null) onRecordingEnabledChange();
			}
		}
	}

	public bool SoundEnabled {
		get { return soundEnabled; }
		set {
			if(value != soundEnabled) {
				soundEnabled = value;
				PlayerPrefs.SetInt(SoundKey, value ? 1 : 0);
				if(onSoundEnabledChange != null) onSoundEnabledChange();
			}
		}
	}

	public bool MusicEnabled {
		get { return musicEnabled; }
		set {
			if(value != musicEnabled) {
				musicEnabled = value;
				PlayerPrefs.SetInt(MusicKey, value ? 1 : 0);
				ApplyMusic();
				if(onMusicEnabledChange != null) onMusicEnabledChange();
			}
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
