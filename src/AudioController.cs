/*
 * Keeps global lists of sound-stream and music AudioSources and applies per-group enabled flags
 * and volumes that persist in PlayerPrefs. Init loads saved settings and creates both lists, so it
 * has to run before any Play, Pause, Stop or volume call. PlayStream and PlayMusic register
 * sources, while StopStream, StopMusic and Release unregister them. Volume and pause changes reach
 * only registered sources.
 */
using UnityEngine;
using System.Collections.Generic;

public static class AudioController
{
	static List<AudioSource> streams;
	static List<AudioSource> musics;

	static bool sounds_enabled = true;
	static bool music_enabled  = true;

	static float sounds_volume = 1.0f;
	static float music_volume  = 1.0f;

	public static void Init()
	{
		// Missing keys keep the defaults of enabled and full volume; the flags are stored as 1 or
		// 0.
		if (PlayerPrefs.HasKey("music_enabled"))    music_enabled    = PlayerPrefs.GetInt("music_enabled")   == 1;
		if (PlayerPrefs.HasKey("sounds_enabled"))   sounds_enabled   = PlayerPrefs.GetInt("sounds_enabled")  == 1;
		if (PlayerPrefs.HasKey("music_volume"))     music_volume     = PlayerPrefs.GetFloat("music_volume");
		if (PlayerPrefs.HasKey("sounds_volume"))    sounds_volume    = PlayerPrefs.GetFloat("sounds_volume");

		streams = new List<AudioSource>();
		musics  = new List<AudioSource>();
	}

	public static void Release()
	{
		ReleaseSources(streams);
		ReleaseSources(musics);
	}

	static void ReleaseSources(List<AudioSource> sources)
	{
		foreach (AudioSource source in sources) source.Stop();
		sources.Clear();
	}

	public static bool IsSoundsEnabled()
	{
		return sounds_enabled;
	}

	public static bool IsMusicEnabled()
	{
		return music_enabled;
	}

	public static void EnableSounds(bool enable)
	{
		sounds_enabled = enable;
		// Reapplying the stored volume is how the flag takes effect: disabling silences every
		// registered stream without touching sounds_volume, so re-enabling restores the old level.
		SetSoundsVolume(sounds_volume);

		PlayerPrefs.SetInt("sounds_enabled", enable ? 1 : 0);
		PlayerPrefs.Save();
	}

	public static void EnableMusic(bool enable)
	{
		music_enabled = enable;
		SetMusicVolume(music_volume);

		PlayerPrefs.SetInt("music_enabled", enable ? 1 : 0);
		PlayerPrefs.Save();
	}

	public static void SetSoundsVolume(float volume = 1.0f)
	{
		sounds_volume = volume;
		// Effective volume is the level times 1 or 0, e.g. 0.6 gives 0 while disabled; the
		// unscaled level is what gets saved.
		SetVolume(streams, sounds_volume * (sounds_enabled ? 1 : 0));

		PlayerPrefs.SetFloat("sounds_volume", volume);
		PlayerPrefs.Save();
	}

	public static void SetMusicVolume(float volume = 1.0f)
	{
		music_volume = volume;
		SetVolume(musics, music_volume * (music_enabled ? 1 : 0));

		PlayerPrefs.SetFloat("music_volume", volume);
		PlayerPrefs.Save();
	}

	static void PauseSources(List<AudioSource> sources, bool pause, bool enabled)
	{
		foreach (AudioSource source in sources)
		{
			// Unpausing calls Play on every listed source of an enabled group, including ones
			// paused singly by PauseStream or PauseMusic and finished ones that were never
			// stopped; a disabled group stays paused.
			if      (pause)   source.Pause();
			else if (enabled) source.Play();
		}
	}

	public static void PauseStreams(bool pause)
	{
		PauseSources(streams, pause, sounds_enabled);
	}

	public static void PauseMusics(bool pause)
	{
		PauseSources(musics, pause, music_enabled);
	}

	public static void Pause(bool pause)
	{
		PauseStreams(pause);
		PauseMusics(pause);
	}

	static void SetVolume(List<AudioSource> sources, float volume)
	{
		foreach (AudioSource source in sources) source.volume = volume;
	}

	static void AddStream(AudioSource stream)
	{
		if (!ExistsStream(stream)) streams.Add(stream);
	}

	static bool ExistsStream(AudioSource stream)
	{
		return streams.Contains(stream);
	}

	static void RemoveStream(AudioSource stream)
	{
		if (ExistsStream(stream)) streams.Remove(stream);
	}

	public static void PlayStream(AudioSource stream, AudioClip clip = null, bool loop = false)
	{
		if (clip != null) stream.clip = clip;
		stream.loop   = loop;
		// A disabled group still plays and registers the source at volume 0, so a later enable
		// makes it audible.
		stream.volume = sounds_volume * (sounds_enabled ? 1 : 0);

		stream.Play();

		AddStream(stream);
	}

	public static void PauseStream(AudioSource stream)
	{
		stream.Pause();
	}

	public static void StopStream(AudioSource stream)
	{
		stream.Stop();
		RemoveStream(stream);
	}

	static void AddMusic(AudioSource music)
	{
		if (!ExistsMusic(music)) musics.Add(music);
	}

	static bool ExistsMusic(AudioSource music)
	{
		return musics.Contains(music);
	}

	static void RemoveMusic(AudioSource music)
	{
		if (ExistsMusic(music)) musics.Remove(music);
	}

	public static void PlayMusic(AudioSource music, AudioClip clip = null, bool loop = true)
	{
		if (clip != null) music.clip = clip;
		music.volume = music_volume * (music_enabled ? 1 : 0);
		music.loop   = loop;

		music.Play();

		AddMusic(music);
	}

	public static void PauseMusic(AudioSource music)
	{
		music.Pause();
	}

	public static void StopMusic(AudioSource music)
	{
		music.Stop();
		RemoveMusic(music);
	}

	public static void PlaySound(AudioClip clip, Vector3 point = new Vector3())
	{
		// One-shot clips are never registered, so later volume, enable and pause calls do not
		// reach them.
		if (sounds_enabled) AudioSource.PlayClipAtPoint(clip, point, sounds_volume);
	}
}
