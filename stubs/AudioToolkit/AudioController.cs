// Stand-in for ClockStone's Audio Toolkit (AudioController): there is no sound device here, so nothing is heard.
// It keeps what the game asks of it (the music and the sounds playing or paused, the categories' volumes, music on
// or off) and answers from that. The items' catalogue was scene data and is not here: every id plays, and
// GetAudioItem finds no item. A sound at a category's volume of 0 does not play (Play returns null).
using UnityEngine;
using System;
using System.Collections.Generic;

public class AudioController
{
	// A one-shot sound counts as playing this long (simulated seconds); the loops and the music play until stopped
	const float SOUND_LENGTH = 1.0f;
	static readonly string[] _loops = { "Water", "Bubble_Loop", "Air", "Space", "Boost", "Hyper_Space_Loop" };

	static List<AudioObject> _sounds = new List<AudioObject>();
	static AudioObject _music;
	static Dictionary<string, float> _categoryVolumes = new Dictionary<string, float>();
	static bool _musicEnabled = true;

	public static AudioObject Play(string audioID)
	{
		return Play(audioID, 1.0f, 0.0f, 0.0f);
	}

	public static AudioObject Play(string audioID, float volume, float delay, float startTime)
	{
		_sounds.RemoveAll(sound => !sound.isPlaying && !sound.paused);
		if (!IsAudible(audioID.StartsWith("Voice_") ? "Voices" : "Sound FXs")) return null;

		bool loop = Array.IndexOf(_loops, audioID) >= 0;
		AudioObject sound = new AudioObject(audioID, volume, loop ? float.MaxValue : Time.realtimeSinceStartup + delay + SOUND_LENGTH);
		_sounds.Add(sound);
		return sound;
	}

	// One track at a time; while music is off it is kept paused
	public static AudioObject PlayMusic(string audioID, float volume, float delay, float startTime)
	{
		StopMusic(0.0f);
		if (!IsAudible("Music")) return null;

		_music = new AudioObject(audioID, volume, float.MaxValue);
		_music.paused = !_musicEnabled;
		return _music;
	}

	public static bool StopMusic(float fadeOut)
	{
		if (_music == null) return false;
		_music.Stop(fadeOut);
		_music = null;
		return true;
	}

	public static bool PauseMusic(float fadeOut)
	{
		if (_music == null) return false;
		_music.paused = true;
		return true;
	}

	public static bool UnpauseMusic(float fadeIn)
	{
		if (_music == null) return false;
		_music.paused = !_musicEnabled;
		return true;
	}

	public static void PauseAll(float fadeOut)
	{
		foreach (AudioObject sound in _sounds) sound.paused = true;
		PauseMusic(fadeOut);
	}

	public static void UnpauseAll(float fadeIn)
	{
		foreach (AudioObject sound in _sounds) sound.paused = false;
		UnpauseMusic(fadeIn);
	}

	// Playing = would be heard: not stopped, not paused, and (a one-shot) not over yet
	public static bool IsPlaying(string audioID)
	{
		if (_music != null && _music.audioID == audioID && _music.isPlaying) return true;
		return _sounds.Exists(sound => sound.audioID == audioID && sound.isPlaying);
	}

	public static void SetCategoryVolume(string name, float volume)
	{
		_categoryVolumes[name] = volume;
	}

	// Music off pauses the current music, music on lets it go on
	public static void EnableMusic(bool b)
	{
		_musicEnabled = b;
		if (_music != null) _music.paused = !b;
	}

	public static AudioItem GetAudioItem(string audioID)
	{
		return null;
	}

	static bool IsAudible(string category)
	{
		float volume;
		return !_categoryVolumes.TryGetValue(category, out volume) || volume > 0;
	}
}
