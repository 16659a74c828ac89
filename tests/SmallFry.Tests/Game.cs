using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.RegularExpressions;
using UnityEngine;

// Starts the game the way the start (stubs/Player) does, in a fresh process as far as the game can tell: its
// static state is set back to what a new process has, the random numbers are seeded, and the PlayerPrefs are
// a file of the test's own. Then it plays: frames, taps, holds, back, pause and quit, and reads the screen.
public static class Game
{
	public static void Start()
	{
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "smallfry-" + Guid.NewGuid() + ".json");
		Restart();
	}

	// A new start with the PlayerPrefs that the last one left
	public static void Restart()
	{
		Engine.Reset();
		foreach (Type type in typeof(FishMain).Assembly.GetTypes().Where(type => !type.ContainsGenericParameters))
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (!field.IsLiteral && !field.IsInitOnly) field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
			}
			if (type.TypeInitializer == null) continue;
			DynamicMethod initializer = new DynamicMethod("Initialize", null, Type.EmptyTypes, type, true);
			ILGenerator il = initializer.GetILGenerator();
			il.Emit(OpCodes.Call, type.TypeInitializer);
			il.Emit(OpCodes.Ret);
			initializer.Invoke(null, null);
		}
		typeof(NMRandom).GetField("_randomSource", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new System.Random(1));
		PlayerPrefs.path = PlayerPrefs.path;

		GameObject main = new GameObject("Main");
		main.AddComponent<Futile>();
		main.AddComponent<FishMain>();
		Wait(3);
	}

	public static void Wait(float seconds)
	{
		for (int frame = 0; frame < Math.Round(seconds / Engine.FRAME_TIME); frame++) Engine.Frame();
	}

	public static void Hold(float x, float y, float seconds)
	{
		Input.TouchDown(new Vector2(x * Futile.displayScale + UnityEngine.Screen.width / 2f, y * Futile.displayScale + UnityEngine.Screen.height / 2f));
		Wait(seconds);
		Input.TouchUp();
		Engine.Frame();
	}

	public static void Tap(float x, float y)
	{
		Hold(x, y, Engine.FRAME_TIME);
	}

	// Taps the button that shows this text (or this picture), then lets the page change
	public static void Tap(string button, float wait = 2)
	{
		Match match = Regex.Match(Screen(), "^button \"?" + Regex.Escape(button) + "\"? at \\((-?\\d+), (-?\\d+)\\)$", RegexOptions.Multiline);
		if (!match.Success) throw new Exception("no button " + button + " on the screen:\n" + Screen());
		Tap(float.Parse(match.Groups[1].Value), float.Parse(match.Groups[2].Value));
		Wait(wait);
	}

	public static void Back(float wait = 2)
	{
		Input.PressKey(KeyCode.Escape);
		Wait(wait);
	}

	// What the game writes to the console (the stand-ins of the ads, the rating prompt and Google Play games "show" there)
	public static string Logged(Action play)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			play();
		}
		finally
		{
			Console.SetOut(console);
		}
		return log.ToString();
	}

	public static string Screen()
	{
		return Futile.DescribeScreen();
	}

	public static bool Shows(string text)
	{
		return Screen().Contains("\"" + text + "\"");
	}

	public static PageTypes page
	{
		get { return ((Page)typeof(FishMain).GetField("_currentPage", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(FishMain.instance)).type; }
	}
}
