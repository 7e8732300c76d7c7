// The game's audio manager: the music of each scene and the sound effects, kept across scene loads.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays one song at a time on the music source and the sounds on the effects source. Clips are
/// named after their song or sound, and one name always gives the same clip.
/// </summary>
public class AudioManager : MonoBehaviour {

	/// <summary>
	/// The farewell song of the game-over story screen.
	/// </summary>
	public static AudioClip SAYBYELULLYBY {
		get { return Clip("SayByeLullaby"); }
	}

	/// <summary>
	/// The current song is music.clip; it is null after ClearMusicState.
	/// </summary>
	public AudioSource music;
	public AudioSource sounds;

	static Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

	void Awake() {
		DontDestroyOnLoad(gameObject);
		music = gameObject.AddComponent<AudioSource>();
		music.loop = true;
		sounds = gameObject.AddComponent<AudioSource>();
	}

	static AudioClip Clip(string clipName) {
		AudioClip clip;
		if (!clips.TryGetValue(clipName, out clip)) {
			clip = new AudioClip { name = clipName };
			clips.Add(clipName, clip);
		}
		return clip;
	}

	//Plays the song of the scene about to load: a generated area plays its area's theme (the
	//stage key up to "Area", e.g. NegaJailTheme), a boss scene the boss theme, any other scene the
	//song named after it (FinalArea, LifeLossScene). The song already playing goes on.
	public void UpdateMusic(string area) {
		string song = area;
		if (area == "FullAreaGenerator") {
			string stage = StateDispatcher.gameModeProvider.GetCurrentStage();
			song = stage.Substring(0, stage.IndexOf("Area")) + "Theme";
		} else if (area.Contains("Boss")) {
			song = "BossTheme";
		}
		PlaySong(Clip(song), false);
	}

	public void PlayMidHall() {
		PlaySong(Clip("MidHall"), false);
	}

	public void PlayFinalAct() {
		PlaySong(Clip("FinalAct"), false);
	}

	//Starts the clip from the top even when it is the song already playing.
	public void ForcePlaySong(AudioClip clip) {
		PlaySong(clip, true);
	}

	void PlaySong(AudioClip clip, bool force) {
		if (!force && music.clip == clip && music.isPlaying) {
			return;
		}
		music.clip = clip;
		music.Play();
	}

	public void PauseMusic() {
		music.Pause();
	}

	//Stops and forgets the current song, so the next song starts fresh.
	public void ClearMusicState() {
		music.Stop();
		music.clip = null;
	}

	//Toggles the sound off and on, music and effects together.
	public void Mute() {
		music.mute = !music.mute;
		sounds.mute = music.mute;
	}

	public void PlayOneShot(string soundName) {
		sounds.PlayOneShot(Clip(soundName));
	}

	//Inspector clips may be left empty; an empty one plays nothing.
	public void PlayOneShot(AudioClip clip) {
		if (clip != null) {
			sounds.PlayOneShot(clip);
		}
	}

	//The player's shout on a jump.
	public void PlayPlayerYa() {
		PlayOneShot("PlayerYa");
	}
}
