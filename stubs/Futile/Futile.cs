// Stands in for Futile (the 2D framework the game is written on): the Futile behaviour, its screen and stages.
// The engine's frame loop drives it: each frame it dispatches the touches, then runs the nodes' update
// callbacks. Nothing is rendered; DescribeScreen lists in text what would be seen.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Futile : MonoBehaviour
{
	public delegate void FutileUpdateDelegate();

	public static Futile instance;
	public static FScreen screen;
	public static FAtlasManager atlasManager;
	public static FTouchManager touchManager;
	public static FStage stage;
	public static FAtlasElement whiteElement;

	// Pixels per point of the simulated screen
	public static float displayScale = 1;

	internal static List<FStage> _stages = new List<FStage>();

	public bool shouldTrackNodesInRXProfiler;

	List<FNode> _updateNodes = new List<FNode>();

	void Awake()
	{
		instance = this;
	}

	// The resolution level is the smallest whose maxLength holds the screen's long side (else the largest)
	public void Init(FutileParams futileParams)
	{
		float length = Mathf.Max(Screen.width, Screen.height);
		List<FResolutionLevel> levels = futileParams._resLevels.OrderBy(level => level.maxLength).ToList();
		FResolutionLevel chosen = levels.FirstOrDefault(level => level.maxLength >= length) ?? levels.Last();
		displayScale = chosen.displayScale;

		screen = new FScreen();
		screen.width = Screen.width / displayScale;
		screen.height = Screen.height / displayScale;
		screen.halfWidth = screen.width * 0.5f;
		screen.halfHeight = screen.height * 0.5f;

		atlasManager = new FAtlasManager();
		whiteElement = atlasManager.GetElementWithName("Futile_White");
		touchManager = new FTouchManager();
		_stages = new List<FStage>();
		AddStage(stage = new FStage("Futile.stage"));
	}

	public static void AddStage(FStage stageToAdd)
	{
		_stages.Add(stageToAdd);
		stageToAdd._stage = stageToAdd;
		stageToAdd.HandleAddedToStage();
	}

	public void ForceGarbageCollectionNextUpdate()
	{
	}

	internal void AddUpdateNode(FNode node)
	{
		if (!_updateNodes.Contains(node)) _updateNodes.Add(node);
	}

	internal void RemoveUpdateNode(FNode node)
	{
		_updateNodes.Remove(node);
	}

	void Update()
	{
		touchManager.Update();
		foreach (FNode node in _updateNodes.ToArray()) node.RunUpdate();
	}

	// What is visible on the stages (not hidden, not transparent, not scaled to nothing), a line each, from the top of the screen down, then left to right, at
	// whole points from the screen's centre: e.g. label "DISTANCE 12m" at (-250, 140), button "PLAY" at
	// (0, -120), sprite Fish_Body at (10, -40). A button shows its label's text (or its picture's name).
	public static string DescribeScreen()
	{
		List<KeyValuePair<Vector2, string>> items = new List<KeyValuePair<Vector2, string>>();
		foreach (FStage stageToDescribe in _stages) Describe(stageToDescribe, items);

		return string.Join("\n", items.OrderByDescending(item => item.Key.y).ThenBy(item => item.Key.x)
			.Select(item => item.Value + " at (" + (int)item.Key.x + ", " + (int)item.Key.y + ")"));
	}

	static void Describe(FNode node, List<KeyValuePair<Vector2, string>> items)
	{
		if (!node.isVisible || node.alpha <= 0 || node.scaleX == 0 || node.scaleY == 0) return;

		FButton button = node as FButton;
		FSliceButton sliceButton = node as FSliceButton;
		FLabel label = node as FLabel;
		FSprite sprite = node as FSprite;
		FLabel buttonLabel = button != null ? button.label : (sliceButton != null ? sliceButton.label : null);
		FSprite buttonSprite = button != null ? button.sprite : (sliceButton != null ? sliceButton.sprite : null);

		string what = null;
		if (buttonSprite != null) what = "button " + (buttonLabel != null ? "\"" + buttonLabel.text + "\"" : buttonSprite.element.name);
		else if (label != null && !string.IsNullOrWhiteSpace(label.text)) what = "label \"" + label.text + "\"";
		else if (sprite != null) what = "sprite " + sprite.element.name;

		Vector2 position = node.LocalToGlobal(Vector2.zero);
		// The same text again within a few points (a label's shadow) reads as one
		bool repeated = items.Exists(item => item.Value == what && Mathf.Abs(item.Key.x - position.x) <= 4 && Mathf.Abs(item.Key.y - position.y) <= 4);
		if (what != null && !repeated && Mathf.Abs(position.x) <= screen.halfWidth && Mathf.Abs(position.y) <= screen.halfHeight)
		{
			items.Add(new KeyValuePair<Vector2, string>(new Vector2((float)Math.Round(position.x), (float)Math.Round(position.y)), what));
		}

		FContainer container = node as FContainer;
		if (container == null) return;
		for (int i = 0; i < container.GetChildCount(); i++)
		{
			FNode child = container.GetChildAt(i);
			if (child != buttonLabel && child != buttonSprite) Describe(child, items);
		}
	}
}

public class FutileParams
{
	internal List<FResolutionLevel> _resLevels = new List<FResolutionLevel>();
	public int targetFrameRate = 60;

	public FutileParams(bool supportsLandscapeLeft, bool supportsLandscapeRight, bool supportsPortrait, bool supportsPortraitUpsideDown)
	{
	}

	public FResolutionLevel AddResolutionLevel(float maxLength, float displayScale, float resourceScale, string resourceSuffix)
	{
		FResolutionLevel level = new FResolutionLevel();
		level.maxLength = maxLength;
		level.displayScale = displayScale;
		_resLevels.Add(level);
		return level;
	}
}

public class FResolutionLevel
{
	public float maxLength;
	public float displayScale;
}

// The screen in points
public class FScreen
{
	public delegate void ScreenResizeDelegate(bool wasOrientationChange);

	public event ScreenResizeDelegate SignalResize;

	public float width;
	public float height;
	public float halfWidth;
	public float halfHeight;
}
