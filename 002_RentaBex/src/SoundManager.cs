// Sound of the game: there is no audio device here, so it holds the volumes (kept in Options) and
// plays nothing.
using UnityEngine;

public static class SoundManager
{
	/// <summary>Sound effect volume, 0..1, saved with the options.</summary>
	public static float LinearAudioVolume
	{
		get { return Options.audioVolume.Value; }
		set { Options.audioVolume.Value = Mathf.Clamp01(value); }
	}

	/// <summary>Music volume, 0..1, saved with the options.</summary>
	public static float LinearMusicVolume
	{
		get { return Options.musicVolume.Value; }
		set { Options.musicVolume.Value = Mathf.Clamp01(value); }
	}

	/// <summary>Turns sound on at start-up (no device to open).</summary>
	public static void Enable() { }

	/// <summary>A UI or chat sound (not played).</summary>
	public static void Play(AudioClip clip) { }

	/// <summary>An effect's sound (not played).</summary>
	public static void FXSound(AudioClip clip) { }

	/// <summary>A voice-over line (not played).</summary>
	public static void PlayVO(AudioClip clip) { }

	/// <summary>The next music track (not played).</summary>
	public static void PlayNextTrack() { }
}
