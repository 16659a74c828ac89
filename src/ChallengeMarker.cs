/*
 * Lays a challenge's badge and texts side by side over a sliced background sized to the finished
 * layout. A small state machine animates the badge: Filling eases the ring to the current
 * fraction, Bump enlarges the badge briefly, and Idle_Full settles it and refreshes the
 * description. SetState starts each state with its progress at zero.
 */
using UnityEngine;

// A challenge on a panel: its badge, title and description
public class ChallengeMarker : FSpacer
{
	private const float TEXT_WIDTH = 200;

	private Challenge _challenge;
	private ChallengeBadge _badge;
	private FSliceSprite _background;
	private FLabelWrap _description;

	private ChallengeMarkerStates _state;
	private float _stateProgress;

	public ChallengeMarker(Challenge challenge, bool inGame, bool showDescription) : base(FSpacerType.Horizontal)
	{
		_challenge = challenge;

		spacing = Defines.GUI_SPACING;
		marginLeft = marginRight = marginTop = marginBottom = Defines.GUI_SPACING;

		_background = new FSliceSprite("Challenge_Marker_Background", 0, 0, 8, 8, 8, 8);
		AddStaticChild(_background);

		_badge = new ChallengeBadge(_challenge, inGame);
		AddChild(_badge);

		FSpacer texts = new FSpacer(FSpacerType.Vertical);
		texts.spacing = Defines.GUI_SPACING;

		FLabel title = new FLabel("Font", _challenge.GetTitle());
		title.color = Defines.HEADER_TEXT_COLOR;
		texts.AddChild(title);

		if (showDescription)
		{
			// The argument is whether the challenge is still open, so the text changes once the
			// challenge completes.
			_description = new FLabelWrap("Font_Small", _challenge.GetDescription(!_challenge.completed), TEXT_WIDTH);
			_description.color = Defines.TEXT_COLOR;
			texts.AddChild(_description);
		}

		// The same width for every marker
		texts.width = Mathf.Max(texts.width, TEXT_WIDTH);
		AddChild(texts);

		// The background is sized after all children are added, so it matches the spacer's final
		// size.
		_background.width = _width;
		_background.height = _height;

		ListenForUpdate(Update);
	}

	public void SetState(ChallengeMarkerStates state)
	{
		_state = state;
		_stateProgress = 0;

		if (_state == ChallengeMarkerStates.Idle_Empty)
		{
			_badge.progress = 0;
		}
		else if (_state == ChallengeMarkerStates.Idle_Full)
		{
			// Idle_Full resets any leftover bump scale and brings the description up to date with
			// the completed flag.
			_badge.progress = Mathf.Clamp01(_challenge.GetCompletionFraction());
			_badge.scale = 1;

			if (_description != null)
			{
				_description.text = _challenge.GetDescription(!_challenge.completed);
			}
		}
	}

	// Time.smoothDeltaTime is the frame time that FishMain.time is set from
	private void Update()
	{
		float time = Time.smoothDeltaTime;

		switch (_state)
		{
		case ChallengeMarkerStates.Filling:
			float fraction = Mathf.Clamp01(_challenge.GetCompletionFraction());
			_badge.progress = NMMath.Merge(_badge.progress, fraction, time);

			// Once the fill catches up, Bump follows and then Idle_Full.
			if (_badge.progress >= fraction)
			{
				SetState(ChallengeMarkerStates.Bump);
			}
			break;
		case ChallengeMarkerStates.Bump:
			// The scale goes from 1 to 1.2 along C_curve, and Bump reaches 1 after half a second.
			_stateProgress += time * 2;
			_badge.scale = NMMath.Lerp(1, 1.2f, NMMath.C_curve(Mathf.Clamp01(_stateProgress)));

			if (_stateProgress >= 1)
			{
				SetState(ChallengeMarkerStates.Idle_Full);
			}
			break;
		}
	}

	public ChallengeBadge badge
	{
		get { return _badge; }
	}
}
