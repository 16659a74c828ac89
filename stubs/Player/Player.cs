// The start: plays Unity's part for Small Fry. It builds the scene (one GameObject with Futile and FishMain),
// runs the engine's frame loop at 60 frames a second of simulated time, and reads commands, one a line:
//   wait S                  let S seconds pass
//   tap X Y                 touch the screen at X, Y and let go
//   hold X Y S              touch at X, Y, keep the finger there S seconds, let go
//   swipe X1 Y1 X2 Y2       touch at X1, Y1, move to X2, Y2 in a tenth of a second, let go
//   back                    the Android back key
//   pause, resume           the app goes to the background and comes back
//   screen                  print what is on the screen
//   quit                    the app quits (so does the end of the input)
// X and Y are screen points from the centre, y up, as `screen` prints them.
using System;
using System.Globalization;
using UnityEngine;

public static class Player
{
	public static void Main()
	{
		Console.Error.WriteLine("Small Fry: wait S | tap X Y | hold X Y S | swipe X1 Y1 X2 Y2 | back | pause | resume | screen | quit");

		GameObject main = new GameObject("Main");
		main.AddComponent<Futile>();
		main.AddComponent<FishMain>();

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;

			float[] numbers = new float[words.Length - 1];
			for (int i = 1; i < words.Length; i++) float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i - 1]);

			switch (words[0])
			{
			case "wait":
				Wait(numbers[0]);
				break;
			case "tap":
				Touch(numbers[0], numbers[1]);
				Engine.Frame();
				Release();
				break;
			case "hold":
				Touch(numbers[0], numbers[1]);
				Wait(numbers[2]);
				Release();
				break;
			case "swipe":
				Touch(numbers[0], numbers[1]);
				Engine.Frame();
				for (int i = 1; i <= 6; i++)
				{
					Touch(numbers[0] + (numbers[2] - numbers[0]) * i / 6f, numbers[1] + (numbers[3] - numbers[1]) * i / 6f);
					Engine.Frame();
				}
				Release();
				break;
			case "back":
				Input.PressKey(KeyCode.Escape);
				Engine.Frame();
				break;
			case "pause":
				Engine.Pause(true);
				break;
			case "resume":
				Engine.Pause(false);
				Engine.Frame();
				break;
			case "screen":
				Console.WriteLine(Futile.DescribeScreen());
				break;
			case "quit":
				Engine.Quit();
				return;
			default:
				Console.Error.WriteLine("unknown command: " + words[0]);
				break;
			}
		}
		Engine.Quit();
	}

	static void Wait(float seconds)
	{
		for (int frame = 0; frame < Math.Round(seconds / Engine.FRAME_TIME); frame++) Engine.Frame();
	}

	// A point from the screen's centre, in pixels from its bottom left, as the device gives it
	static void Touch(float x, float y)
	{
		Input.TouchDown(new Vector2(x * Futile.displayScale + Screen.width / 2f, y * Futile.displayScale + Screen.height / 2f));
	}

	static void Release()
	{
		Input.TouchUp();
		Engine.Frame();
	}
}
