using UnityEngine;

// A balloon around a wrapped text, its tail on the left; no wider than maxWidth
public class SpeechBalloon : FSpacer
{
	private FSliceSprite _balloon;
	private FSprite _tail;

	public SpeechBalloon(string text, float maxWidth) : base(FSpacerType.Horizontal)
	{
		marginLeft = marginRight = marginTop = marginBottom = Defines.GUI_SPACING * 2;

		FLabelWrap label = new FLabelWrap("Font_Small", text, maxWidth - marginLeft - marginRight);
		label.color = Defines.TEXT_COLOR;
		AddChild(label);

		_balloon = new FSliceSprite("Speech_Balloon", width, height, 10, 10, 10, 10);
		AddStaticChild(_balloon);
		_balloon.MoveToBack();

		_tail = new FSprite("Speech_Balloon_Tail");
		_tail.anchorX = 1;
		_tail.x = -halfWidth;
		AddStaticChild(_tail);
	}
}
