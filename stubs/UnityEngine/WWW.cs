// Stand-in for Unity's engine: WWW really fetches http:// and file:// URLs; a coroutine that yields it waits until it is done.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		Task<string> _task;
		AudioClip _audioClip;

		public WWW(string url)
		{
			if (!url.StartsWith("file://"))
			{
				_task = _client.GetStringAsync(url);
				return;
			}
			try
			{
				_task = Task.FromResult(File.ReadAllText(url.Substring("file://".Length)));
			}
			catch (Exception e)
			{
				_task = Task.FromException<string>(e);
			}
		}

		public bool isDone { get { return _task.IsCompleted; } }

		public string text { get { return _task.IsCompletedSuccessfully ? _task.Result : ""; } }

		public string error
		{
			get
			{
				if (!_task.IsCompleted || _task.IsCompletedSuccessfully) return null;
				return _task.Exception != null ? _task.Exception.GetBaseException().Message : "cancelled";
			}
		}

		public AudioClip audioClip
		{
			get
			{
				if (_audioClip == null) _audioClip = new AudioClip(this);
				return _audioClip;
			}
		}

		public AudioClip GetAudioClip(bool threeD)
		{
			return audioClip;
		}
	}

	// A clip is ready to play once its file is loaded; nothing is played
	public class AudioClip : Object
	{
		readonly WWW _www;

		internal AudioClip(WWW www)
		{
			_www = www;
		}

		public bool isReadyToPlay { get { return _www.isDone; } }
	}
}
