using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
///  Plays music, sound effects and ambient loops, and replaces audio clips with sound files found on disk
/// </summary>
public class SoundPlayer : MonoBehaviour {
	const int _airLoopId = 0;
	const int _waterLoopId = 1;
	const int _spaceLoopId = 2;
	const int _swimLoopId = 3;
	const int _boostLoopId = 4;
	const int _hyperSpaceLoopId = 5;
	
	private string absolutePath = "./";
	private float WATER_LOOP_VOLUME = 0.7f;
	private float AIR_LOOP_VOLUME = 1;
	private float SPACE_LOOP_VOLUME = 1;
	private float SWIM_LOOP_VOLUME = 1;
	private float BOOST_LOOP_VOLUME = 1;
	private float HYPER_SPACE_LOOP_VOLUME = 0.5f;
	
	private FileInfo[] files;	
	
	
	public GameObject _soundPlayerGameObject;
	public GameObject soundPlayerGameObject { set { _soundPlayerGameObject = value; } get { return _soundPlayerGameObject; } }
	
	AudioSource _soundSource;
	/// <summary>
	/// The slots are indexed by the loop id constants 0 to 5, so the array size must stay at six.
	/// </summary>
	AudioObject[] _audioObjectsAmbient = new AudioObject[6];
	
	string[] fileTypes = new string[] {"ogg", "wav"};
	
	float _airLoopVolume;
	float _waterLoopVolume;
	float _spaceLoopVolume;
	float _swimLoopVolume;
	float _boostLoopVolume;
	float _hyperSpaceLoopVolume;
	
	static SoundPlayer _instance = null;
	public static SoundPlayer instance {
		get {
			// A destroyed Unity object compares as false, so a destroyed instance is recreated on
			// a new GameObject. Init is not called here.
			if (!_instance) {
				GameObject soundPlayerGameObject = new GameObject("SoundPlayer");
				
				_instance = soundPlayerGameObject.AddComponent< SoundPlayer >();
				_instance.soundPlayerGameObject = soundPlayerGameObject;
			}
			return _instance;
		}
	}
	
	public void Init()
	{
		// Init adds a new AudioSource and AudioListener on each call.
		_soundSource = _soundPlayerGameObject.AddComponent< AudioSource >();
		AudioListener listener = _soundPlayerGameObject.AddComponent< AudioListener >();
		
		bool disabled = _soundSource.enabled;
		disabled = !disabled;
		
		// In the editor, sound files are read from the project's Assets folder. Otherwise they are
		// read from the working directory.
		if (UnityEngine.Application.isEditor)
			absolutePath = "Assets/";
		
		ReloadSounds();
	}
	
	private void ReloadSounds()
	{
		DirectoryInfo info = new DirectoryInfo(absolutePath);
		files = info.GetFiles();
	
		foreach(FileInfo file in files)
		{
			if (ValidFileType(file.FullName))
			{
				Debug.Log("Start loading " + file.FullName);
				StartCoroutine(loadFile(file.FullName));
			}
		}
	}
	
	private bool ValidFileType(string filename)
	{
		foreach(string filetype in fileTypes)
		{
			// Any path containing ".meta" anywhere is rejected, even when it also ends in ".ogg"
			// or ".wav".
			if (filename.IndexOf(".meta") > -1)
				return false;
			
			if (filename.EndsWith("." + filetype))
				return true;
		}
		return false;
	}
	
	private bool IsInt(string str)
	{
		int retNum;
	    bool isNum = Int32.TryParse(str, out retNum);
		return isNum;
	}
	
	private IEnumerator loadFile(string path)
    {
        var www = new WWW("file://" + path);
		AudioClip myAudioClip = www.audioClip;
		
		// This waits on the request until the clip is ready or an error is set. A failed load then
		// ends without replacing anything.
		while(!myAudioClip.isReadyToPlay && www.error == null)
		{
			yield return www;
		}
		
		if(www.error != null)
			yield break;

		AudioClip clip = www.GetAudioClip(false);
		
		// The clip name is cut from the path in steps. For "...\Assets/Turtle_Hit_1.ogg" the steps
		// give "Assets/Turtle_Hit_1.ogg", then "Assets/Turtle_Hit_1", then "Turtle_Hit_1", then
		// the parts "Turtle", "Hit" and "1".
		string [] parts = path.Split('\\');
		
		clip.name = parts[parts.Length-1];
		parts = clip.name.Split('.');
		// Only files accepted by ValidFileType reach this point, so the name has at least one dot
		// and Length-2 is in range. For a name with several dots, this keeps only the segment
		// before the extension.
		clip.name = parts[parts.Length-2];
		parts = clip.name.Split('/');
		clip.name = parts[parts.Length-1];
		parts = clip.name.Split('_');
		
		//0_1_0  where _0 is the subitem
		int number = 0;
		string name = null;
		// With three or more parts, a numeric last part becomes the sub-item index. For example,
		// "Turtle_Hit_1" gives item "Turtle_Hit" and sub-item 1. Otherwise the whole name is the
		// item and the sub-item is 0.
		if (parts.Length > 2)
		{
			if(IsInt(parts[parts.Length-1]))
			{
				number = Convert.ToInt32(parts[parts.Length-1]);	
			}
			
			name = IsInt(parts[parts.Length-1]) ? clip.name.Substring(0, clip.name.LastIndexOf('_')) : clip.name;
			
			Debug.Log("Replacing audio item: " + name + "_" + number);
		}
		else if (parts.Length > 1)
		{
			if(IsInt(parts[parts.Length-1]))
			{
				number = Convert.ToInt32(parts[parts.Length-1]);
				name = parts[parts.Length-2];
				
				Debug.Log("Replacing audio item: " + name + "_" + number);
			}
			else
			{
				name = parts[parts.Length-2] + "_" + parts[parts.Length-1];
				
				Debug.Log("Replacing audio item: " + name );
			}


		}
		else
		{
			number = 0;
			name = parts[parts.Length-1];
			
			Debug.Log("Replacing audio item: " + name );
		}
		
		AudioItem audioItem = AudioController.GetAudioItem(name);
		
		if (audioItem != null)
		{
			if (number < audioItem.subItems.Length)
			{
				audioItem.subItems[number].Clip = clip;
				Debug.Log ("Replacement succesful!");
			}	
			else
			{
				Debug.Log("Can't find sub item: " + number);	
			}
		}
		else
		{
			// If no item has the stripped name, the full name is tried and its first sub-item is
			// replaced. "Jump_2" can then replace item "Jump_2" when no "Jump" item exists.
			audioItem = AudioController.GetAudioItem(name + "_" + number);
			if (audioItem != null)
			{
				audioItem.subItems[0].Clip = clip;
				Debug.Log ("Replacement succesful!");
			}
			else
			{
				Debug.Log ("Can't find audio item: " + name);
			}
		}
		
    }
	 
	/// <summary>
	/// Sets the volume of a category, while also chaging the volume of currently playing audio objects which are a part of that category.
	/// </summary>
	/// <param name="categoryId">
	/// The unique identifier of the category to set. <see cref="System.String"/>
	/// </param>
	/// <param name="volume">
	/// The new volume for the category <see cref="System.Single"/>
	/// </param>
	public void SetVolume(string categoryId, float volume)
	{
		AudioController.SetCategoryVolume(categoryId, volume);
	}
	
	/// <summary>
	///  Calculates the volume of a sound given our fishy fish's position (fieldX, fieldY)
	/// </summary>
	/// <param name="fish"> Our fishy fish </param>
	/// <param name="x"> Game X position of sound source </param>
	/// <param name="y"> Game Y position of sound source </param>
	/// <returns> Clamped volume </returns>
	public float CalcVolume(Fry fish, float x, float y)
	{
		// The volume falls off linearly with vertical distance and reaches 0 at one full water
		// depth. A distance of half the depth gives 0.5.
		float volume = 1.0f - (Mathf.Abs(fish.fieldY - y) / -Defines.WATER_DEPTH);
		
		return Mathf.Clamp01(volume);
	}
	
	/// <summary> Pause audio </summary>
	public void Pause()
	{
		AudioController.PauseAll(0.5f);
	}
	
	/// <summary> Resume audio </summary>
	public void Resume()
	{
		AudioController.UnpauseAll(0.5f);
	}
	
	/// <summary> Start playing music </summary>
	public void PlayMusic(string soundId, float delay = 0.0f)
	{
		AudioController.PlayMusic(soundId, 1.0f, delay, 0.0f);
	}
	
	/// <summary> Pause music </summary>
	public void PauseMusic()
	{
		AudioController.PauseMusic(0.5f);
	}
	
	/// <summary> Resume music </summary>
	public void ResumeMusic()
	{
		AudioController.UnpauseMusic(0.5f);
	}
	
	/// <summary> Stop music </summary>
	public void StopMusic()
	{
		AudioController.StopMusic(0.5f);
	}
	
	/// <summary> Play sound effect </summary>
	/// <param name="soundId"> Name of sound file </param>
	public void PlaySound(string soundId)
	{
		AudioController.Play(soundId);
	}
	
	/// <summary> Play sound effect </summary>
	/// <param name="soundId"> Name of sound file </param>
	public void PlaySound(string soundId, float pitch, float volume = 1f)
	{
		AudioObject audio = AudioController.Play(soundId);
		if (audio!=null)
		{
			audio.pitch = pitch;
			audio.volume = volume;
		}
	}
	
	//shut down splash when exiting to space
	public void PlaySpaceSplash()
	{
		// This starts "Splash_Out" at half volume and stops it with a 0.25 second fade, so only a
		// short part of it is heard.
		AudioObject space = AudioController.Play("Splash_Out", 0.5f, 0f, 0f);
		if (space!=null)
		{
			space.Stop(0.25f);
		}
	}
	
	/// <summary> Play sound effect after delay </summary>
	/// <param name="soundId"> Name of sound file </param>
	/// <param name="delay"> Delay (in seconds) before sound is played </param>
	public void PlaySoundDelayed(string soundId, float delay)
	{
		AudioController.Play(soundId, 1.0f, delay, 0.0f);	
	}
	
	public void PlayJump(uint combo)
	{
		switch (combo)
		{
		case 0: case 1:
			AudioController.Play("Jump_0");
			break;
		case 2:
			AudioController.Play("Jump_1");
			break;
		default:
			// From combo 3 onward, the combo is capped at 7. This puts the pitch between 1.1
			// (combo 3) and 1.5 (combo 7 or more). The subtraction cannot underflow the uint
			// because combo is at least 3 here.
			combo = Math.Min(7, combo);
			AudioObject audio = AudioController.Play("Jump_2");
			if (audio!=null)
			{
				audio.pitch = 1.0f + ((combo-2) * 0.1f);
			}
			break;
		}
		if (combo>1 && !AudioController.IsPlaying("Voice_Fry_Happy") && NMRandom.Int(10)<4)
		{
			// Combo was capped to 7 in the default branch, so the threshold for the happy voice
			// grows from 2 at combo 4 to at most 5.
			if (combo>3 && NMRandom.Int(20)<(combo-2))
			{
				AudioController.Play("Voice_Fry_Happy");
			}
			else
			{
				AudioController.Play("Voice_Fry_Jump");
			}
		}
	}
	
	public void PlayTurtleHit(uint combo)
	{
		switch (combo)
		{
		case 0: case 1:
			AudioController.Play("Turtle_Hit_0");
			break;
		case 2:
			AudioController.Play("Turtle_Hit_1");
			break;
		default:
			combo = Math.Min(7, combo);
			AudioObject audio = AudioController.Play("Turtle_Hit_2");
			if (audio!=null)
			{
				audio.pitch = 1.0f + ((combo-2) * 0.1f);
			}
			break;
		}	
	}
	
	/// <summary> Stop the ambient loops </summary>
	public void StopAmbientLoops()
	{
		for (int i=0; i<_audioObjectsAmbient.Length; ++i)
		{
			if (_audioObjectsAmbient[i] != null)
			{
				_audioObjectsAmbient[i].Stop(0.5f);
				_audioObjectsAmbient[i] = null;
			}
		}
	}
	
	/// <summary>
	/// SetAmbientVolume will set the Volume of the loopId and start looping if the current volume is larger than 0 
	/// and not looping yet. But it will also stop the loop if the New volume is 0 and is looping.
	/// </summary>
	/// <param name='loopId'>The loopId which is being played</param>
	/// <param name='volume'>The new volume of the loop</param>
	private void SetAmbientVolume(int loopId, float volume)
	{
		// A loop is started on the first positive volume and stopped on a volume of zero or less.
		// Its slot is cleared so the next positive volume starts it again.
		if (volume > 0)
		{
			// check whether the loop has not started playing yet
			if (_audioObjectsAmbient[loopId] == null)
			{
				switch (loopId)
				{
				case _waterLoopId : 	 _audioObjectsAmbient[loopId] = AudioController.Play("Water");		break;
				case _swimLoopId : 		 _audioObjectsAmbient[loopId] = AudioController.Play("Bubble_Loop"); break;
				case _airLoopId : 		 _audioObjectsAmbient[loopId] = AudioController.Play("Air"); 		break;
				case _spaceLoopId : 	 _audioObjectsAmbient[loopId] = AudioController.Play("Space"); 		break;
				case _boostLoopId : 	 _audioObjectsAmbient[loopId] = AudioController.Play("Boost"); 		break;
				case _hyperSpaceLoopId : _audioObjectsAmbient[loopId] = AudioController.Play("Hyper_Space_Loop"); 	break;
				}
			}
			
			// if the loop id is found in our list of playing loops, then set the volume
			if (_audioObjectsAmbient[loopId] != null)
				_audioObjectsAmbient[loopId].volume = volume;
		}
		else 
		{
			// if the loop is in our list of playing loops, 
			// then since the volume is zero, we need to stop it and remove it from the list
			if (_audioObjectsAmbient[loopId] != null)
			{
				_audioObjectsAmbient[loopId].Stop();
				_audioObjectsAmbient[loopId] = null;
			}
		}
	}
	
	/// <summary>
	/// Sets the volumes of all ambient loops.
	/// </summary>
	/// <param name='fish'>The Fish</param>
	/// <param name='time'>Elapsed time used to fade the loops</param>
	public void SetAmbientVolumes(Fry fish, float time)
	{
		if(fish.fieldY < 0)
		{
			// Underwater, fieldY and WATER_DEPTH share a sign, so the ratio runs from 0 at the
			// surface to 1 at full depth.
			float waterFrac = fish.fieldY/Defines.WATER_DEPTH;
			waterFrac = Mathf.Clamp01(waterFrac);
			_waterLoopVolume = NMMath.EaseOutExpo(waterFrac) * WATER_LOOP_VOLUME;
		}    	
		else
		{
			_waterLoopVolume = NMMath.Merge(_waterLoopVolume, 0.0f, time * 5.0f);
		}
		
		// Left of the screen edge, the water loop fades out at ten times the rate it uses above
		// water.
		if(fish.x < -Futile.screen.halfWidth) 
		{
			_waterLoopVolume = NMMath.Merge(_waterLoopVolume, 0.0f, time * 50.0f);
		}
		SetAmbientVolume(_waterLoopId, _waterLoopVolume);
		
		// Swim Loop
		if (fish.fieldY < 0)
		{
			float swimFrac = NMMath.EaseInExpo(fish.speedFrac * SWIM_LOOP_VOLUME);
			_swimLoopVolume = NMMath.Merge(_swimLoopVolume, swimFrac, time * 2.5f);
		}
		else
		{
			_swimLoopVolume = NMMath.Merge(_swimLoopVolume, 0.0f, time * 5.0f);
		}
		SetAmbientVolume(_swimLoopId, _swimLoopVolume);
        
		if (fish.boosting && fish.doBoostTrail)
		{
			_boostLoopVolume = NMMath.Merge(_boostLoopVolume, BOOST_LOOP_VOLUME, time * 5.0f);
		}
        else
		{
			_boostLoopVolume = NMMath.Merge(_boostLoopVolume, 0.0f, time * 2.5f);
		}
        	
		SetAmbientVolume(_boostLoopId, _boostLoopVolume);
		
		if(fish.fieldY > 0.0f && fish.airTime > 0.0f)
		{
			// air loop
			float airF = fish.fieldY / Defines.SKY_HEIGHT;
			airF = Mathf.Clamp01(airF);
			float airFrac = NMMath.EaseInOutQuad(airF) * AIR_LOOP_VOLUME;
			_airLoopVolume = NMMath.Merge(_airLoopVolume, airFrac, time);
		}
		else
		{
			_airLoopVolume = NMMath.Merge(_airLoopVolume, 0.0f, time);
		}
		SetAmbientVolume(_airLoopId, _airLoopVolume);
		
		if (fish.fieldY > Defines.SKY_HEIGHT && fish.spaceTime > 0.0f) 
		{
			// space loop
			_spaceLoopVolume = NMMath.Merge(_spaceLoopVolume, SPACE_LOOP_VOLUME, time);
		}
		else
		{
			_spaceLoopVolume = NMMath.Merge(_spaceLoopVolume, 0.0f, time);
		}
		SetAmbientVolume(_spaceLoopId, _spaceLoopVolume);
		
		if(fish.ufoTime > 0.0f)
		{
			// hyperspace loop: "You are traveling really fast in space, loop"
			_hyperSpaceLoopVolume = NMMath.Merge(_hyperSpaceLoopVolume, HYPER_SPACE_LOOP_VOLUME, time);
		}
		else
		{
			_hyperSpaceLoopVolume = NMMath.Merge(_hyperSpaceLoopVolume, 0.0f, time);
		}
		SetAmbientVolume(_hyperSpaceLoopId, _hyperSpaceLoopVolume);
	}
	
	/// <summary>
	/// Sets the volume of the sound fx category and Voices category.
	/// </summary>
	/// <param name="volume">
	/// A <see cref="System.Single"/>
	/// </param>
	public void SetSoundVolume(float volume)
	{		
		AudioController.SetCategoryVolume("Sound FXs", volume);
		AudioController.SetCategoryVolume("Voices", volume);
	}
	
	/// <summary>
	/// Sets the volume of the Music category.
	/// </summary>
	/// <param name="volume">
	/// A <see cref="System.Single"/>
	/// </param>
	public void SetMusicVolume(float volume)
	{
		AudioController.SetCategoryVolume("Music", volume);
	}
}
