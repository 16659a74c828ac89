// Stand-in for ClockStone's Audio Toolkit (AudioItem, AudioSubItem): an item of the audio catalogue and the clips
// it picks from. The catalogue was scene data and is not here, so AudioController.GetAudioItem finds none.
using UnityEngine;

public class AudioItem
{
	public AudioSubItem[] subItems;
}

public class AudioSubItem
{
	public AudioClip Clip;
}
