// Stand-in for Unity's engine: the keys and touches of the device, set by the host.
namespace UnityEngine
{
	public enum KeyCode
	{
		Escape
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	public static class Input
	{
		static bool _keyPressed;
		static bool _keyUp;
		static bool _fingerDown;
		static bool _wasFingerDown;
		static Vector2 _fingerPosition;
		static Vector2 _lastPosition;

		public static Touch[] touches { get; private set; } = new Touch[0];

		public static bool GetKeyUp(KeyCode key)
		{
			return _keyUp;
		}

		// The host presses and releases a key (Escape is Android's back key): GetKeyUp is true for the next frame
		public static void PressKey(KeyCode key)
		{
			_keyPressed = true;
		}

		// The host puts a finger on the screen at a position in pixels, from the bottom left
		public static void TouchDown(Vector2 position)
		{
			_fingerDown = true;
			_fingerPosition = position;
		}

		public static void TouchUp()
		{
			_fingerDown = false;
		}

		internal static void NextFrame()
		{
			_keyUp = _keyPressed;
			_keyPressed = false;

			if (_fingerDown || _wasFingerDown)
			{
				Touch touch = new Touch();
				touch.position = _fingerPosition;
				touch.deltaPosition = _wasFingerDown ? new Vector2(_fingerPosition.x - _lastPosition.x, _fingerPosition.y - _lastPosition.y) : new Vector2(0, 0);
				touch.deltaTime = Engine.FRAME_TIME;
				touch.tapCount = 1;
				if (!_wasFingerDown) touch.phase = TouchPhase.Began;
				else if (!_fingerDown) touch.phase = TouchPhase.Ended;
				else if (touch.deltaPosition.x != 0 || touch.deltaPosition.y != 0) touch.phase = TouchPhase.Moved;
				else touch.phase = TouchPhase.Stationary;
				touches = new Touch[] { touch };
			}
			else
			{
				touches = new Touch[0];
			}
			_wasFingerDown = _fingerDown;
			_lastPosition = _fingerPosition;
		}

		internal static void Reset()
		{
			_keyPressed = _keyUp = _fingerDown = _wasFingerDown = false;
			touches = new Touch[0];
		}
	}

	// The simulated device's screen in pixels: a landscape phone
	public static class Screen
	{
		public static int width = 1136;
		public static int height = 640;
	}
}
